/*
 * Brings an existing SQLite database up to the schema the app expects by running raw ALTER TABLE,
 * CREATE TABLE IF NOT EXISTS and INSERT OR IGNORE statements through one AppDbContext, and does
 * nothing for any other provider named in the local config. Each statement has its own try/catch,
 * because SQLite has no ADD COLUMN IF NOT EXISTS: adding a column that is already there fails
 * alone and the remaining statements still run. An outer catch covers config loading and context
 * creation. It ends by writing two rows into __EFMigrationsHistory, so Entity Framework sees those
 * migrations as already applied.
 */
using PrivaNo.Data;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Services;

namespace PrivaNo.Helpers
{
    public static class DatabaseFixer
    {
        /// <summary>
        /// Returns nothing and lets no exception out, so a caller cannot tell which statements took
        /// effect; running it again on an updated database changes nothing, since every statement
        /// either fails and is ignored or is a no-op.
        /// </summary>
        public static void FixSchema()
        {
            try
            {
                var configService = new LocalConfigService();
                // The provider check is an exact, case-sensitive string comparison, so a value
                // such as "sqlite" skips the whole fix.
                var config = configService.LoadConfig();

                // Solo corregimos el esquema si la base de datos es SQLite
                if (config.DatabaseProvider != "SQLite")
                    return;

                // All statements run in sequence on this one context, which is disposed when the
                // using block ends.
                using (var db = new AppDbContext())
                {
                    // 1. Añadir columnas a Productos (si no existen)
                    var alterCommands = new[]
                    {
                        "ALTER TABLE \"Productos\" ADD \"CantidadPromocion\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"Productos\" ADD \"DatoPromocion\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"Productos\" ADD \"OfertaActiva\" INTEGER NOT NULL DEFAULT 0;",
                        "ALTER TABLE \"Productos\" ADD \"PrecioOferta\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"Productos\" ADD \"TienePromocionCantidad\" INTEGER NOT NULL DEFAULT 0;",
                        "ALTER TABLE \"Productos\" ADD \"TipoPromocion\" TEXT NOT NULL DEFAULT '';"
                    };

                    // SQLite only accepts ADD COLUMN with NOT NULL when a non-null DEFAULT is
                    // given, which is why every column here has one; existing rows take that
                    // value, e.g. every product already stored gets OfertaActiva 0 and an empty
                    // TipoPromocion.
                    foreach (var sql in alterCommands)
                    {
                        try { db.Database.ExecuteSqlRaw(sql); }
                        catch { /* Ignorar si ya existe */ }
                    }

                    // 1.2 Añadir columna NumeroCaja a Ventas (si no existe)
                    try { db.Database.ExecuteSqlRaw("ALTER TABLE \"Ventas\" ADD \"NumeroCaja\" INTEGER NOT NULL DEFAULT 1;"); }
                    catch { /* Ignorar si ya existe */ }

                    // 1.4 Añadir columna NumeroCaja a CajaSesiones (si no existe)
                    try { db.Database.ExecuteSqlRaw("ALTER TABLE \"CajaSesiones\" ADD \"NumeroCaja\" INTEGER NOT NULL DEFAULT 1;"); }
                    catch { /* Ignorar si ya existe */ }

                    // 1.5 Crear tabla Cajas (si no existe)
                    try
                    {
                        // Must run before the insert below; if creation fails, that insert fails
                        // too and is ignored. The NumeroCaja value 1 given above to existing
                        // Ventas and CajaSesiones rows matches the Id and NumeroPuntoVenta of the
                        // row inserted next. IF NOT EXISTS leaves an existing Cajas table
                        // untouched, even one with different columns.
                        db.Database.ExecuteSqlRaw(@"
                            CREATE TABLE IF NOT EXISTS ""Cajas"" (
                                ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                                ""Nombre"" TEXT NOT NULL DEFAULT 'Caja 1',
                                ""NumeroPuntoVenta"" INTEGER NOT NULL DEFAULT 1,
                                ""Activa"" INTEGER NOT NULL DEFAULT 1,
                                ""HostnameVinculado"" TEXT NULL
                            );
                        ");
                    }
                    catch { /* Ignorar si ya existe */ }

                    // 1.6 Insertar Caja 1 por defecto (si no existe)
                    try { db.Database.ExecuteSqlRaw(@"
                            INSERT OR IGNORE INTO ""Cajas"" (""Id"", ""Nombre"", ""NumeroPuntoVenta"", ""Activa"")
                            VALUES (1, 'Caja Principal', 1, 1);
                        "); }
                    catch { /* Ignorar */ }

                    // 2. Actualizar tablas adicionales
                    var alterAdditionalCommands = new[]
                    {
                        "ALTER TABLE \"Ventas\" ADD \"MontoInteres\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"Ventas\" ADD \"PorcentajeInteres\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"VentaDetalles\" ADD \"DescuentoOferta\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"VentaDetalles\" ADD \"Observaciones\" TEXT NULL;",
                        "ALTER TABLE \"VentaDetalles\" ADD \"VarianteArticuloId\" INTEGER NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"CuotaActual\" INTEGER NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"Cuotas\" INTEGER NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"EstadoCuota\" TEXT NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"FechaVencimiento\" TEXT NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"MontoCuota\" REAL NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"MontoPagado\" REAL NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"MovimientoPadreId\" INTEGER NULL;",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"SaldoAnterior\" REAL NOT NULL DEFAULT '0.0';",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"TipoMovimiento\" TEXT NOT NULL DEFAULT 'venta';",
                        "ALTER TABLE \"MovimientosCuenta\" ADD \"VentaId\" INTEGER NULL;"
                    };

                    // Nullable columns need no default and read NULL on existing rows; the NOT
                    // NULL ones fill existing rows, e.g. SaldoAnterior 0.0 and TipoMovimiento
                    // 'venta' for every account movement already stored.
                    foreach (var sql in alterAdditionalCommands)
                    {
                        // A table that does not exist also makes the statement fail, and that
                        // failure is dropped the same way as a duplicate column.
                        try { db.Database.ExecuteSqlRaw(sql); }
                        catch { /* Ignorar si ya existe */ }
                    }

                    // 3. Renombrar columnas obsoletas por si acaso
                    try { db.Database.ExecuteSqlRaw("ALTER TABLE \"MovimientosCuenta\" RENAME COLUMN \"SaldoHistorico\" TO \"SaldoNuevo\";"); }
                    catch { /* Ignorar */ }

                    // TieneVariantes is a column of its own: TienePromocionCantidad (first block)
                    // keeps the quantity promotion's flag.
                    try { db.Database.ExecuteSqlRaw("ALTER TABLE \"Productos\" ADD \"TieneVariantes\" INTEGER NOT NULL DEFAULT 0;"); }
                    catch { /* Ignorar si ya existe */ }

                    // 4. Crear tablas nuevas si las faltan
                    try
                    {
                        // ON DELETE CASCADE removes a client's account when the client row is
                        // deleted, but SQLite applies it only on connections with foreign key
                        // enforcement turned on.
                        db.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS ""CuentasCorrientes"" (
                            ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            ""ClienteId"" INTEGER NOT NULL,
                            ""LimiteCredito"" REAL NOT NULL,
                            ""SaldoActual"" REAL NOT NULL,
                            ""Activa"" INTEGER NOT NULL,
                            CONSTRAINT ""FK_CuentasCorrientes_Clientes_ClienteId"" FOREIGN KEY (""ClienteId"") REFERENCES ""Clientes"" (""Id"") ON DELETE CASCADE
                        );
                    ");
                    }
                    catch { /* Ignorar */ }

                    try
                    {
                        // No foreign keys here: rows are matched only by the MetodoPago text.
                        db.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS ""InteresesMetodosPago"" (
                            ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            ""MetodoPago"" TEXT NOT NULL,
                            ""Porcentaje"" REAL NOT NULL,
                            ""Activo"" INTEGER NOT NULL
                        );
                    ");
                    }
                    catch { /* Ignorar */ }

                    try
                    {
                        // Deleting a product removes its offers through the cascade, when foreign
                        // keys are enforced.
                        db.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS ""Ofertas"" (
                            ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            ""ProductoId"" INTEGER NOT NULL,
                            ""Tipo"" TEXT NOT NULL,
                            ""Valor"" REAL NOT NULL,
                            ""FechaInicio"" TEXT NULL,
                            ""FechaFin"" TEXT NULL,
                            ""Activa"" INTEGER NOT NULL,
                            CONSTRAINT ""FK_Ofertas_Productos_ProductoId"" FOREIGN KEY (""ProductoId"") REFERENCES ""Productos"" (""Id"") ON DELETE CASCADE
                        );
                    ");
                    }
                    catch { /* Ignorar */ }

                    try
                    {
                        // Created before MovimientosStock, whose foreign key points at this table.
                        db.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS ""VariantesArticulo"" (
                            ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            ""ProductoId"" INTEGER NOT NULL,
                            ""Nombre"" TEXT NOT NULL,
                            ""Stock"" REAL NOT NULL,
                            ""CodigoBarras"" TEXT NULL,
                            CONSTRAINT ""FK_VariantesArticulo_Productos_ProductoId"" FOREIGN KEY (""ProductoId"") REFERENCES ""Productos"" (""Id"") ON DELETE CASCADE
                        );
                    ");
                    }
                    catch { /* Ignorar */ }

                    try
                    {
                        // VarianteArticuloId uses ON DELETE RESTRICT, so a variant that still has
                        // stock movements cannot be deleted, while deleting the product cascades
                        // to its movements.
                        db.Database.ExecuteSqlRaw(@"
                        CREATE TABLE IF NOT EXISTS ""MovimientosStock"" (
                            ""Id"" INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT,
                            ""ProductoId"" INTEGER NOT NULL,
                            ""VarianteArticuloId"" INTEGER NULL,
                            ""Tipo"" TEXT NOT NULL,
                            ""Cantidad"" REAL NOT NULL,
                            ""StockAnterior"" REAL NOT NULL,
                            ""StockNuevo"" REAL NOT NULL,
                            ""Motivo"" TEXT NULL,
                            ""VentaId"" INTEGER NULL,
                            ""Fecha"" TEXT NOT NULL,
                            CONSTRAINT ""FK_MovimientosStock_Productos_ProductoId"" FOREIGN KEY (""ProductoId"") REFERENCES ""Productos"" (""Id"") ON DELETE CASCADE,
                            CONSTRAINT ""FK_MovimientosStock_VariantesArticulo_VarianteArticuloId"" FOREIGN KEY (""VarianteArticuloId"") REFERENCES ""VariantesArticulo"" (""Id"") ON DELETE RESTRICT
                        );
                    ");
                    }
                    catch { /* Ignorar */ }

                    // 5. Registrar en la tabla de historial de migraciones
                    try
                    {
                        // INSERT OR IGNORE relies on MigrationId being the history table's primary
                        // key, so a row already present is kept; if the history table does not
                        // exist the insert fails and is ignored.
                        db.Database.ExecuteSqlRaw(@"
                            INSERT OR IGNORE INTO ""__EFMigrationsHistory"" (""MigrationId"", ""ProductVersion"")
                            VALUES ('20260119182251_AddProductoPromociones', '8.0.2');
                        ");
                    }
                    catch { }

                    // 6. Registrar migración de Caja Multi-Caja en el historial
                    try
                    {
                        // Recorded only after the Cajas table and NumeroCaja columns above were
                        // handled, so Entity Framework will not try to apply that migration over
                        // them.
                        db.Database.ExecuteSqlRaw(@"
                            INSERT OR IGNORE INTO ""__EFMigrationsHistory"" (""MigrationId"", ""ProductVersion"")
                            VALUES ('20260302190121_AddCajaMultiCaja', '8.0.2');
                        ");
                    }
                    catch { }
                }
            }
            catch
            {
                // Ignorar errores catastróficos al intentar corregir esquemas
            }
        }
    }
}
