/*
 * Tests the services and the data layer without any window. It covers first start and login,
 * schema repair, the demo licence, a cash-register session, sales with stock and ticket numbers,
 * the credit account with instalments, and CSV import and export. xUnit creates a new instance for
 * each test, so each test gets its own TestProfile and a database prepared in the constructor.
 * Dispose ends the profile afterwards. AddProducto seeds products one at a time, and Linea turns a
 * product into a sale line priced at its sale price.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection are not run in parallel with each other.
    /// </summary>
    [Collection("Profile")]
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the profile is in place before
        /// the database is created.
        /// </summary>
        private readonly TestProfile _profile = new TestProfile();

        public DataLayerTests()
        {
            // Primer arranque, como Program: crea la base y corrige el esquema.
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
        }

        /// <summary>
        /// xUnit calls Dispose after each test, ending that test's profile.
        /// </summary>
        public void Dispose() => _profile.Dispose();

        /// <summary>
        /// Saves at once and returns the entity with its generated Id, which Linea copies into
        /// ProductoId.
        /// </summary>
        private static Producto AddProducto(string codigo, decimal precio, decimal stock)
        {
            using var db = new AppDbContext();
            var p = new Producto { Codigo = codigo, Nombre = "Producto " + codigo, PrecioVenta = precio, StockActual = stock, CategoriaId = 1 };
            db.Productos.Add(p);
            db.SaveChanges();
            return p;
        }

        /// <summary>
        /// Subtotal is quantity × sale price, e.g. 2 × 100 = 200.
        /// </summary>
        private static VentaDetalle Linea(Producto p, decimal cantidad) => new VentaDetalle
        {
            ProductoId = p.Id, Codigo = p.Codigo, NombreProducto = p.Nombre,
            Cantidad = cantidad, PrecioUnitario = p.PrecioVenta, Subtotal = cantidad * p.PrecioVenta
        };

        [Fact]
        public void FirstStart_CreatesDatabase_AdminLogsIn()
        {
            // The data folder lies under the profile root, and the database file named below is
            // created inside it.
            Assert.StartsWith(_profile.Root, _profile.DataFolder);
            Assert.True(File.Exists(Path.Combine(_profile.DataFolder, "PrivaNo_v3.db")));
            var auth = new AuthService();
            // A wrong password is refused.
            Assert.False(auth.Login("admin", "otra"));
            Assert.True(auth.Login("admin", "admin123"));
            Assert.Equal("Admin", AuthService.UsuarioActual.Rol);
            // The factory hash (bare SHA-256) is replaced by a salted one at the first login.
            using (var db = new AppDbContext()) Assert.StartsWith("pbkdf2$", db.Usuarios.Single(u => u.Username == "admin").PasswordHash);
            // Logging in again checks the password against the new salted hash.
            Assert.True(auth.Login("admin", "admin123"));
        }

        [Fact]
        public void SchemaFix_DatabaseWithoutVariantsColumn_KeepsPromotionFlag()
        {
            var p = AddProducto("P1", 100m, 5m);
            using (var db = new AppDbContext())
            {
                // Sets the promotion flag, then drops TieneVariantes, leaving a table without that
                // column. FixSchema must add the column back without touching other data.
                db.Database.ExecuteSqlRaw("UPDATE Productos SET TienePromocionCantidad = 1");
                db.Database.ExecuteSqlRaw("ALTER TABLE Productos DROP COLUMN TieneVariantes");
            }
            DatabaseFixer.FixSchema();
            using (var db = new AppDbContext())
            {
                var fijado = db.Productos.Single(x => x.Id == p.Id);
                // The restored column reads false, and the promotion flag is still true.
                Assert.Equal((true, false), (fijado.TienePromocionCantidad, fijado.TieneVariantes));
            }
        }

        [Fact]
        public void Licence_FreshProfileGetsDemo_MadeUpKeyRefused()
        {
            var license = new LicenseService();
            // A new profile gets a DEMO licence that validates.
            var (isValid, info, _) = license.ValidateLicense();
            Assert.True(isValid);
            Assert.Equal("DEMO", info.LicenseType);
            Assert.InRange(license.GetDaysRemaining(), 28, 30);

            // A made-up key is refused with a message containing "inválida".
            var (ok, message) = license.ActivateLicense("ABCD-1234-EFGH-5678");
            Assert.False(ok);
            Assert.Contains("inválida", message);
        }

        [Fact]
        public void CashRegister_OpenMoveClose_DifferenceFollowsCountedCash()
        {
            var caja = new CajaService();
            caja.AbrirCaja(1000m, "admin");
            // A second opening while a session is open throws a plain Exception.
            Assert.Throws<Exception>(() => caja.AbrirCaja(500m, "admin"));

            caja.RegistrarMovimiento("Ingreso", 300m, "Cambio");
            caja.RegistrarMovimiento("Egreso", 200m, "Proveedor");
            // 1000 + 300 − 200 = 1100.
            var (saldo, ingresos, egresos) = caja.ObtenerMetricasSesionActual();
            Assert.Equal(1100m, saldo);
            Assert.Equal(300m, ingresos);
            Assert.Equal(200m, egresos);

            // Counted 1050 against the system's 1100 gives −50.
            var cierre = caja.ObtenerDetalleCierre(1050m);
            Assert.Equal(1100m, cierre.SaldoSistema);
            Assert.Equal(-50m, cierre.Diferencia);

            caja.CerrarCaja(1050m);
            Assert.False(caja.IsCajaAbierta());
            var sesion = caja.GetHistorialSesiones().Single();
            Assert.Equal("Cerrada", sesion.Estado);
            // The closed session stores the counted cash, not the system balance.
            Assert.Equal(1050m, sesion.SaldoFinal);
        }

        [Fact]
        public void Sale_LowersStock_LogsMovements_TakesNextTicketNumber()
        {
            var a = AddProducto("A1", 100m, 10m);
            var b = AddProducto("B2", 50m, 5m);

            var service = new VentaService();
            var venta = new Venta { MetodoPago = "Efectivo" };
            venta.Detalles.Add(Linea(a, 2m));
            venta.Detalles.Add(Linea(b, 1m));
            // 2 × 100 + 1 × 50 = 250.
            service.CalcularTotales(venta);
            Assert.Equal(250m, venta.Total);
            service.FinalizarVenta(venta);

            var segunda = new Venta();
            segunda.Detalles.Add(Linea(a, 1m));
            service.CalcularTotales(segunda);
            service.FinalizarVenta(segunda);

            using var db = new AppDbContext();
            // Stock falls 10 − 2 − 1 = 7 for A and 5 − 1 = 4 for B. Three sale lines give three
            // Salida movements tied to a sale, and the tickets are numbered 1 and 2, leaving the
            // counter at 2.
            Assert.Equal(7m, db.Productos.Find(a.Id).StockActual);
            Assert.Equal(4m, db.Productos.Find(b.Id).StockActual);
            Assert.Equal(3, db.MovimientosStock.Count(m => m.Tipo == "Salida" && m.VentaId != null));
            Assert.Equal(new[] { 1, 2 }, db.Ventas.OrderBy(v => v.Id).Select(v => v.NumeroFactura).ToArray());
            Assert.Equal(2, db.Configuraciones.Find(1).UltimoNumeroTicket);
        }

        [Fact]
        public void Sale_OverStock_IsRefused_AndNothingIsSaved()
        {
            var a = AddProducto("A1", 100m, 10m);
            var b = AddProducto("B2", 50m, 1m);
            var venta = new Venta();
            venta.Detalles.Add(Linea(a, 2m));
            // B has stock 1 but the line asks for 3, while A's line alone would fit.
            venta.Detalles.Add(Linea(b, 3m));

            var ventas = new VentaService();
            // Assert.Throws requires exactly Exception, not a subclass.
            var ex = Assert.Throws<Exception>(() => ventas.FinalizarVenta(venta));
            Assert.Contains("Stock insuficiente", ex.Message);

            using (var db = new AppDbContext())
            {
                // A's stock is untouched although its line came first. Together with the empty
                // tables and the counter still at 0, this shows nothing of the refused sale was
                // stored.
                Assert.Equal(10m, db.Productos.Find(a.Id).StockActual);
                Assert.Empty(db.Ventas);
                Assert.Empty(db.MovimientosStock);
                Assert.Equal(0, db.Configuraciones.Find(1).UltimoNumeroTicket);
            }

            // The next sale on the same service writes only itself.
            var otra = new Venta();
            otra.Detalles.Add(Linea(b, 1m));
            ventas.FinalizarVenta(otra);
            using (var db = new AppDbContext())
            {
                // B falls from 1 to 0, A stays at 10, and the ticket number starts at 1, so
                // nothing of the failed sale was carried into this one.
                Assert.Equal((10m, 0m), (db.Productos.Find(a.Id).StockActual, db.Productos.Find(b.Id).StockActual));
                Assert.Equal(1, db.Ventas.Single().NumeroFactura);
            }
        }

        [Fact]
        public void CreditAccount_Instalments_PaymentSettlesOldestFirst()
        {
            int clienteId;
            using (var db = new AppDbContext())
            {
                var cliente = new Cliente { Nombre = "Juana Pérez", LimiteCredito = 10000m };
                db.Clientes.Add(cliente);
                db.SaveChanges();
                clienteId = cliente.Id;
            }

            var cc = new CuentaCorrienteService();
            // 3000 fits within the 10000 limit.
            Assert.True(cc.PuedeComprar(clienteId, 3000m));
            cc.RegistrarMovimiento(clienteId, -3000m, "Venta #1", 3);
            Assert.Equal(3000m, cc.GetSaldo(clienteId));

            // A payment is a positive amount. 1500 settles the oldest instalments first: the first
            // 1000 in full, the second 500 of its 1000, and the third not at all.
            cc.RegistrarMovimiento(clienteId, 1500m, "Pago");
            Assert.Equal(1500m, cc.GetSaldo(clienteId));

            using (var db = new AppDbContext())
            {
                var cuotas = db.MovimientosCuenta.Where(m => m.ClienteId == clienteId && m.TipoMovimiento == "Deuda")
                    .OrderBy(m => m.CuotaActual).ToList();
                Assert.Equal(3, cuotas.Count);
                Assert.Equal("Pagada", cuotas[0].EstadoCuota);
                Assert.Equal(500m, cuotas[1].MontoPagado);
                Assert.Equal("Pendiente", cuotas[1].EstadoCuota);
                Assert.Equal(0m, cuotas[2].MontoPagado);
            }
            // 1500 owed + 9000 = 10500, which is past the 10000 limit.
            Assert.False(cc.PuedeComprar(clienteId, 9000m));

            // Paid past the debt the customer is in credit (-500); a new debt of 200 leaves -300.
            cc.RegistrarMovimiento(clienteId, 2000m, "Pago");
            cc.RegistrarMovimiento(clienteId, -200m, "Venta #2");
            using (var db = new AppDbContext())
            {
                // The highest Id is the 200 sale, whose previous balance was the −500 credit.
                var ultimo = db.MovimientosCuenta.OrderBy(m => m.Id).Last();
                Assert.Equal((-500m, -300m), (ultimo.SaldoAnterior, ultimo.SaldoNuevo));
            }
        }

        [Fact]
        public void Csv_ImportsFile_AndExportsItBack()
        {
            string origen = Path.Combine(_profile.Root, "productos.csv");
            // Semicolon-separated with a header row. The second data row quotes a name containing
            // the separator. The last row has an empty code and the non-numeric price "abc".
            File.WriteAllText(origen,
                "Codigo;Nombre;PrecioVenta;StockActual;Categoria\n" +
                "779001;Yerba 1kg;3500.50;12;Almacén\n" +
                "779002;\"Galletitas; surtidas\";1200;0;Almacén\n" +
                ";Sin precio;abc\n");

            var result = CsvService.ImportProductos(origen);
            Assert.Equal(2, result.Productos.Count);
            // The header counts as row 1, so the bad line is reported as Fila 4. It is listed as
            // an error, and the two valid rows are still imported.
            Assert.Equal(new[] { "Fila 4: Número inválido: abc" }, result.Errors);
            Assert.Equal(3500.50m, result.Productos[0].PrecioVenta);
            Assert.Equal("Galletitas; surtidas", result.Productos[1].Nombre);
            // The file has no unit column, so UnidadMedida takes the value Unidad.
            Assert.Equal("Unidad", result.Productos[0].UnidadMedida);

            // The export takes entities, so each imported row is mapped to a Producto with a
            // Categoria object, whose name is written back out.
            var productos = result.Productos.Take(2).Select(d => new Producto
            {
                Codigo = d.Codigo, Nombre = d.Nombre, PrecioVenta = d.PrecioVenta, StockActual = d.StockActual,
                UnidadMedida = d.UnidadMedida, Activo = d.Activo, Categoria = new Categoria { Nombre = d.Categoria }
            }).ToList();
            string exportado = Path.Combine(_profile.Root, "export.csv");
            CsvService.ExportProductosEntities(productos, exportado);

            // Re-importing the export gives no errors and the same codes, quoted name, price and
            // category.
            var again = CsvService.ImportProductos(exportado);
            Assert.Empty(again.Errors);
            Assert.Equal(new[] { "779001", "779002" }, again.Productos.Select(p => p.Codigo).ToArray());
            Assert.Equal("Galletitas; surtidas", again.Productos[1].Nombre);
            Assert.Equal(3500.50m, again.Productos[0].PrecioVenta);
            Assert.Equal("Almacén", again.Productos[0].Categoria);

            // A header without the expected columns makes the whole import throw, rather than
            // report row errors.
            File.WriteAllText(origen, "Nombre;Costo\nX;1\n");
            Assert.Throws<Exception>(() => CsvService.ImportProductos(origen));
        }
    }
}
