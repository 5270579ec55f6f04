/*
 * Copies a local SQLite database into MySQL through the same AppDbContext model, one entity set at
 * a time, and reports each step through OnProgress. Catalogs, customers and products are copied
 * before the rows after them, and sessions and sales before their movements. Each set is copied
 * only when its destination table is empty, so running again skips tables that already hold rows.
 * The run is synchronous: each table is loaded fully into memory and written with one SaveChanges.
 */
using System;
using System.IO;
using System.Linq;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using Microsoft.EntityFrameworkCore;

namespace PrivaNo.Services
{
    public class MigrationService
    {
        /// <summary>
        /// Raised with a message before each step and once at the end; handlers run on the calling
        /// thread.
        /// </summary>
        public event Action<string>? OnProgress;

        public void ExecuteMigration(string mysqlConnString)
        {
            // 1. Configurar conexión SQLite usando la misma ruta que AppDbContext
            string sqliteDbPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                "PrivaNo", 
                "PrivaNo_v3.db"
            );

            // This check runs before any MySQL connection is attempted.
            if (!File.Exists(sqliteDbPath))
                throw new Exception("No se encontró la base de datos SQLite origen.");

            OnProgress?.Invoke("Conectando a SQLite...");
            var sqliteOptions = new DbContextOptionsBuilder<AppDbContext>()
                .UseSqlite($"Data Source={sqliteDbPath}")
                .Options;

            // ServerVersion.AutoDetect connects to the server to read its version, so an
            // unreachable server or a bad connection string fails here, before any copying.
            var mysqlOptions = new DbContextOptionsBuilder<AppDbContext>()
                .UseMySql(mysqlConnString, ServerVersion.AutoDetect(mysqlConnString))
                .Options;

            // Both contexts are disposed whether the copy ends or throws, and tables saved before
            // a failure stay in MySQL.
            using (var sourceContext = new AppDbContext(sqliteOptions))
            using (var destContext = new AppDbContext(mysqlOptions))
            {
                OnProgress?.Invoke("Creando estructura en MySQL...");
                // EnsureCreated builds the schema from the model only when the database does not
                // exist; it does not apply migrations or alter existing tables. A new schema comes
                // with the model's seed rows (admin, Consumidor Final, ...): they make way for the
                // source's own rows, so those tables count as empty below.
                if (destContext.Database.EnsureCreated())
                    destContext.Database.ExecuteSqlRaw("DELETE FROM Usuarios; DELETE FROM Configuraciones; DELETE FROM Clientes; DELETE FROM Proveedores; DELETE FROM Categorias;");

                // 2. Migrar Catalogos
                if (!destContext.Categorias.Any())
                {
                    OnProgress?.Invoke("Migrando Categorías...");
                    // AsNoTracking loads detached entities that keep their key values, so AddRange
                    // inserts them with the source's ids and the foreign keys between copied
                    // tables still match.
                    var categorias = sourceContext.Categorias.AsNoTracking().ToList();
                    destContext.Categorias.AddRange(categorias);
                    destContext.SaveChanges();
                }

                if (!destContext.Proveedores.Any())
                {
                    OnProgress?.Invoke("Migrando Proveedores...");
                    var proveedores = sourceContext.Proveedores.AsNoTracking().ToList();
                    destContext.Proveedores.AddRange(proveedores);
                    destContext.SaveChanges();
                }

                if (!destContext.Clientes.Any())
                {
                    OnProgress?.Invoke("Migrando Clientes...");
                    var clientes = sourceContext.Clientes.AsNoTracking().ToList();
                    destContext.Clientes.AddRange(clientes);
                    destContext.SaveChanges();
                }

                if (!destContext.CuentasCorrientes.Any())
                {
                    OnProgress?.Invoke("Migrando Cuentas Corrientes...");
                    var ccs = sourceContext.CuentasCorrientes.AsNoTracking().ToList();
                    destContext.CuentasCorrientes.AddRange(ccs);
                    destContext.SaveChanges();
                }

                if (!destContext.Productos.Any())
                {
                    OnProgress?.Invoke("Migrando Productos...");
                    var productos = sourceContext.Productos.AsNoTracking().ToList();
                    destContext.Productos.AddRange(productos);
                    destContext.SaveChanges();
                }

                if (!destContext.VariantesArticulo.Any())
                {
                    OnProgress?.Invoke("Migrando Variantes...");
                    var variantes = sourceContext.VariantesArticulo.AsNoTracking().ToList();
                    destContext.VariantesArticulo.AddRange(variantes);
                    destContext.SaveChanges();
                }

                if (!destContext.Ofertas.Any())
                {
                    OnProgress?.Invoke("Migrando Ofertas...");
                    var ofertas = sourceContext.Ofertas.AsNoTracking().ToList();
                    destContext.Ofertas.AddRange(ofertas);
                    destContext.SaveChanges();
                }

                if (!destContext.Configuraciones.Any())
                {
                    OnProgress?.Invoke("Migrando Configuración...");
                    var configs = sourceContext.Configuraciones.AsNoTracking().ToList();
                    destContext.Configuraciones.AddRange(configs);
                    destContext.SaveChanges();
                }

                if (!destContext.InteresesMetodosPago.Any())
                {
                    OnProgress?.Invoke("Migrando Intereses de Métodos de Pago...");
                    var intereses = sourceContext.InteresesMetodosPago.AsNoTracking().ToList();
                    destContext.InteresesMetodosPago.AddRange(intereses);
                    destContext.SaveChanges();
                }

                if (!destContext.Usuarios.Any())
                {
                    OnProgress?.Invoke("Migrando Usuarios...");
                    var users = sourceContext.Usuarios.AsNoTracking().ToList();
                    foreach(var u in users)
                    {
                        if(!destContext.Usuarios.Any(existing => existing.Id == u.Id))
                            destContext.Usuarios.Add(u);
                    }
                    destContext.SaveChanges();
                }

                // 3. Migrar Operaciones (Cada tabla independiente para evitar tabla gigante sin chunks)
                OnProgress?.Invoke("Migrando Historial de Cajas...");
                if (!destContext.CajaSesiones.Any())
                {
                    var cajaSesiones = sourceContext.CajaSesiones.AsNoTracking().ToList();
                    foreach(var s in cajaSesiones)
                    {
                        // A session needs a Caja whose Id equals its NumeroCaja. When none exists,
                        // a placeholder register is created and saved at once, so the next session
                        // with that number finds it. Example: sessions numbered 1, 1, 2 create
                        // register 1, reuse it, then create register 2.
                        var cajaExist = destContext.Cajas.FirstOrDefault(c => c.Id == s.NumeroCaja);
                        if(cajaExist == null)
                        {
                            cajaExist = new Caja { Id = s.NumeroCaja, Nombre = $"Caja Historica {s.NumeroCaja}", Activa = true };
                            destContext.Cajas.Add(cajaExist);
                            destContext.SaveChanges();
                        }
                        destContext.CajaSesiones.Add(s);
                    }
                    destContext.SaveChanges();
                }

                if (!destContext.Ventas.Any())
                {
                    OnProgress?.Invoke("Migrando Ventas (esto puede demorar)...");
                    // Include loads each sale's Detalles, and AddRange inserts each sale with its
                    // detail rows as one graph in the same SaveChanges.
                    var ventas = sourceContext.Ventas.AsNoTracking().Include(v => v.Detalles).ToList();
                    destContext.Ventas.AddRange(ventas);
                    destContext.SaveChanges();
                }

                if (!destContext.CajaMovimientos.Any())
                {
                    // After the sessions and sales they belong to.
                    OnProgress?.Invoke("Migrando Movimientos de Caja...");
                    var cajaMovs = sourceContext.CajaMovimientos.AsNoTracking().ToList();
                    destContext.CajaMovimientos.AddRange(cajaMovs);
                    destContext.SaveChanges();
                }

                if (!destContext.MovimientosCuenta.Any())
                {
                    // After the sales: a movement may point at the sale it comes from.
                    OnProgress?.Invoke("Migrando Historial de Cuentas Corrientes...");
                    var movs = sourceContext.MovimientosCuenta.AsNoTracking().ToList();
                    destContext.MovimientosCuenta.AddRange(movs);
                    destContext.SaveChanges();
                }

                if (!destContext.MovimientosStock.Any())
                {
                    OnProgress?.Invoke("Migrando Historial de Stock...");
                    var stockMov = sourceContext.MovimientosStock.AsNoTracking().ToList();
                    destContext.MovimientosStock.AddRange(stockMov);
                    destContext.SaveChanges();
                }

                // Reached only if every step above finished without throwing.
                OnProgress?.Invoke("Migración Completada Exitosamente.");
            }
        }
    }
}
