/*
 * Runs the program's services and windows against a MySQL-compatible server. Each test makes a
 * uniquely named database, saves a local config pointing at it, creates the schema with
 * EnsureCreated and drops it in finally. Every AppDbContext here is built without arguments after
 * UseMySql has saved the config, and the tests rely on that to reach the new database. The tests
 * cover a sale with stock and ticket numbering, the register session and its closing, the
 * dashboard queries, two registers sharing one database, migration from the profile's SQLite data,
 * a CSV import that fails part-way, and the start-up configuration window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Models;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Services;
using MySqlConnector;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// The program in MySQL mode, on the MariaDB server that run.sh starts (PRIVANO_TEST_MYSQL
    /// gives the server and user). Each test works on its own new database.
    /// </summary>
    [Collection("Profile")]
    public class MySqlTests
    {
        /// <summary>
        /// TrimEnd(';') keeps a trailing semicolon in the server string from producing ";;". The
        /// name is privano_test_ followed by the first 12 of the 32 hex digits that the "N" format
        /// gives.
        /// </summary>
        internal static string NewDatabase()
            => (Environment.GetEnvironmentVariable("PRIVANO_TEST_MYSQL") ?? "Server=127.0.0.1;User=privano;Password=privano").TrimEnd(';')
               + ";Database=privano_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);

        // The local config file as the start-up window writes it for a register on the server.
        internal static void UseMySql(string connectionString, int numeroCaja)
            => new LocalConfigService().SaveConfig(new LocalConfig { DatabaseProvider = "MySQL", ConnectionString = connectionString, NumeroCaja = numeroCaja });

        /// <summary>
        /// Drops whichever database the active profile's config names, so it must run while that
        /// profile is still active. EnsureDeleted does nothing when the database does not exist.
        /// </summary>
        internal static void DropDatabase()
        {
            using var db = new AppDbContext();
            db.Database.EnsureDeleted();
        }

        /// <summary>
        /// CategoriaId and ProveedorId 1 assume the rows the schema creation seeds. SaveChanges
        /// fills p.Id, which callers use afterwards.
        /// </summary>
        private static Producto AddProducto(string codigo, string nombre, decimal precio, decimal stock)
        {
            using var db = new AppDbContext();
            var p = new Producto { Codigo = codigo, Nombre = nombre, PrecioVenta = precio, StockActual = stock, StockMinimo = 2, CategoriaId = 1, ProveedorId = 1 };
            db.Productos.Add(p);
            db.SaveChanges();
            return p;
        }

        // A counter sale the way the sale window fills it.
        private static Venta NuevaVenta(Producto p, decimal cantidad, int numeroCaja, string metodo = "Efectivo", int clienteId = 1)
        {
            // The subtotal is quantity × price, for example 2.5 × 2150.75 = 5376.875. The totals
            // are left for CalcularTotales.
            var venta = new Venta { MetodoPago = metodo, Cajero = "admin", NumeroCaja = numeroCaja, ClienteId = clienteId };
            venta.Detalles.Add(new VentaDetalle { ProductoId = p.Id, Codigo = p.Codigo, NombreProducto = p.Nombre, Cantidad = cantidad, PrecioUnitario = p.PrecioVenta, Subtotal = cantidad * p.PrecioVenta });
            return venta;
        }

        /// <summary>
        /// Totals are calculated before the sale is finalized, the same order the first test uses.
        /// </summary>
        private static Venta Vender(VentaService ventas, Venta venta)
        {
            ventas.CalcularTotales(venta);
            ventas.FinalizarVenta(venta);
            return venta;
        }

        [Fact]
        public void MySql_SchemaCreated_AdminLogsIn_SaleWithStockAndTicket_RegisterOpenedAndClosed()
        {
            using var profile = new TestProfile();
            UseMySql(NewDatabase(), 1);
            try
            {
                // EnsureCreated returns true only when it actually created the database, which
                // confirms the name was new.
                using (var db = new AppDbContext()) Assert.True(db.Database.EnsureCreated());

                var auth = new AuthService();
                Assert.False(auth.Login("admin", "admin124"));
                Assert.True(auth.Login("admin", "admin123"));

                var caja = new CajaService();
                caja.AbrirCaja(1000m, "admin");
                // A second AbrirCaja while the register is already open throws.
                Assert.Throws<Exception>(() => caja.AbrirCaja(50m, "admin"));

                var yerba = AddProducto("779001", "Yerba Mate 1kg", 2150.75m, 10m);
                var ventas = new VentaService();
                // "MATE" finds "Yerba Mate 1kg", so the search matches regardless of case.
                Assert.Equal(yerba.Id, ventas.GetProductosByBusqueda("MATE").Single().Id);

                var venta = NuevaVenta(yerba, 2.5m, 1);
                ventas.CalcularTotales(venta);
                ventas.FinalizarVenta(venta);
                // The cash movement is linked to the sale's Id. The first ticket of a new database
                // is number 1.
                caja.RegistrarMovimiento("Venta", venta.Total, "Venta #" + venta.NumeroFactura, venta.Id);
                Assert.Equal(1, venta.NumeroFactura);

                // More than the stock left: refused, and neither stock nor the ticket number move.
                var excesiva = NuevaVenta(yerba, 8m, 1);
                // Eight units are asked for while 7.5 remain.
                var error = Assert.Throws<Exception>(() => ventas.FinalizarVenta(excesiva));
                Assert.Contains("Stock insuficiente", error.Message);
                caja.RegistrarMovimiento("Egreso", 300m, "Proveedor de hielo");

                using (var db = new AppDbContext())
                {
                    // Stock is 10 − 2.5 = 7.5, and the ticket counter stays at 1 after the refused
                    // sale. The total equals the single subtotal, and the stock movement records
                    // −2.5 against the sale.
                    Assert.Equal(7.5m, db.Productos.Find(yerba.Id).StockActual);
                    Assert.Equal(1, db.Configuraciones.Find(1).UltimoNumeroTicket);
                    var guardada = db.Ventas.Single();
                    Assert.Equal(5376.875m, guardada.Total);
                    Assert.Equal(2.5m, db.VentaDetalles.Single().Cantidad);
                    Assert.Equal(-2.5m, db.MovimientosStock.Single(m => m.VentaId == guardada.Id).Cantidad);
                }

                // SaldoSistema is the opening 1000 plus the cash sale 5376.875 minus the 300
                // expense, which is 6076.875. The counted 6000 is what gets passed in.
                var cierre = caja.ObtenerDetalleCierre(6000m);
                Assert.Equal(1, cierre.CantidadVentas);
                Assert.Equal(5376.875m, cierre.TotalEfectivo);
                Assert.Equal(1000m + 5376.875m - 300m, cierre.SaldoSistema);
                caja.CerrarCaja(6000m);
                Assert.False(caja.IsCajaAbierta());
                Assert.Equal("admin", caja.GetUsuariosCaja().Single());
            }
            finally { DropDatabase(); }
        }
    
        [Fact]
        public async System.Threading.Tasks.Task MySql_DashboardAndServiceQueries_ReadBack()
        {
            using var profile = new TestProfile();
            UseMySql(NewDatabase(), 1);
            try
            {
                using (var db = new AppDbContext()) db.Database.EnsureCreated();
                var ana = new Cliente { Nombre = "Ana Gómez", Documento = "27111222", LimiteCredito = 10000m };
                using (var db = new AppDbContext()) { db.Clientes.Add(ana); db.SaveChanges(); }
                var yerba = AddProducto("779001", "Yerba Mate 1kg", 2000m, 10m);
                var azucar = AddProducto("779002", "Azúcar 1kg", 900m, 3m);
                // The register opens with 0, so only the day's movements make up its balance.
                new CajaService().AbrirCaja(0m, "admin");

                var ventas = new VentaService();
                Vender(ventas, NuevaVenta(yerba, 2m, 1));
                // A credit sale of 2 × 900 = 1800 to Ana.
                var fiada = Vender(ventas, NuevaVenta(azucar, 2m, 1, "Cuenta Corriente", ana.Id));
                var cc = new CuentaCorrienteService();
                // The debit of −1800 followed by a payment of 600 gives a GetSaldo of 1200, the
                // amount still owed. The 3 is matched by three instalments of 600 (1800 / 3) in
                // the due-date query below.
                cc.RegistrarMovimiento(ana.Id, -fiada.Total, "Venta #" + fiada.NumeroFactura, 3, fiada.Id);
                cc.RegistrarMovimiento(ana.Id, 600m, "Pago en efectivo");
                Assert.Equal(1200m, cc.GetSaldo(ana.Id));

                var dashboard = new DashboardService();
                var kpis = await dashboard.GetKpis();
                // VentasHoy is the cash sale of 2 × 2000 plus the 600 payment, with the credit
                // sale left out. VentasMes counts both sales, 4000 + 1800. Only sugar, with 3 − 2
                // = 1 left against a minimum of 2, is low on stock.
                Assert.Equal(4000m + 600m, kpis.VentasHoy);
                Assert.Equal(1, kpis.CantidadVentasHoy);
                Assert.Equal(5800m, kpis.VentasMes);
                Assert.Equal(1, kpis.LowStockCount);
                Assert.Equal(5800m, (await dashboard.GetVentasSemana()).Last().Total);
                Assert.Equal(new[] { 2, 2 }, (await dashboard.GetTopProductos()).Select(t => t.Cantidad));
                Assert.Equal("Efectivo", (await dashboard.GetVentasMediosPagoMes()).First().MetodoPago);
                // The first instalment is paid; the other two are still due.
                var vencimientos = await dashboard.GetProximosVencimientos(400);
                Assert.Equal(new[] { 600m, 600m }, vencimientos.Select(v => v.Monto));
                Assert.All(vencimientos, v => Assert.Equal("Ana Gómez", v.Cliente));

                // GetAll comes back ordered by name, so Azúcar comes before Yerba.
                Assert.Equal(new[] { "Azúcar 1kg", "Yerba Mate 1kg" }, new ProductoService().GetAll().Select(p => p.Nombre));
                Assert.Equal(azucar.Id, new ProductoService().GetByProveedor(1, soloBajoStock: true).Single().Id);
                Assert.Equal("Proveedor General", new ReabastecimientoService().GetProductosBajoStock().Single().Proveedor.Nombre);
                Assert.Single(new CajaService().GetHistorialSesiones(DateTime.Today, DateTime.Today));
                // Ticket 2 is the credit sale of 2 units.
                Assert.Equal(2, new VentaService().GetVentaByNumeroTicket(2).Detalles.Single().Cantidad);
            }
            finally { DropDatabase(); }
        }

        [Fact]
        public void MySql_TwoRegisters_OwnSessions_OneTicketNumbering()
        {
            // Both profiles share one database and differ only in register number. Work happens in
            // caja1's profile, created last, until Activate switches profiles.
            var database = NewDatabase();
            using var caja2 = new TestProfile();
            UseMySql(database, 2);
            using var caja1 = new TestProfile();
            UseMySql(database, 1);
            try
            {
                using (var db = new AppDbContext()) db.Database.EnsureCreated();
                var yerba = AddProducto("779001", "Yerba Mate 1kg", 2000m, 20m);

                // Each register keeps its sale screen (and its VentaService) open all day.
                var ventas1 = new VentaService();
                new CajaService().AbrirCaja(500m, "ana");
                caja2.Activate();
                var ventas2 = new VentaService();
                new CajaService().AbrirCaja(800m, "beto");

                caja1.Activate();
                // The three tickets alternate between registers yet number 1, 2 and 3. The counter
                // is shared in the database, even through VentaService instances created before
                // the other register sold anything.
                Assert.Equal(1, Vender(ventas1, NuevaVenta(yerba, 1m, 1)).NumeroFactura);
                caja2.Activate();
                Assert.Equal(2, Vender(ventas2, NuevaVenta(yerba, 2m, 2)).NumeroFactura);
                caja1.Activate();
                Assert.Equal(3, Vender(ventas1, NuevaVenta(yerba, 3m, 1)).NumeroFactura);

                using (var db = new AppDbContext())
                {
                    // Stock is 20 − 1 − 2 − 3 = 14, and the stock before each movement runs 20, 19
                    // and 17 in sale order.
                    Assert.Equal(14m, db.Productos.Find(yerba.Id).StockActual);
                    Assert.Equal(3, db.Configuraciones.Find(1).UltimoNumeroTicket);
                    Assert.Equal(new[] { 20m, 19m, 17m }, db.MovimientosStock.OrderBy(m => m.Id).Select(m => m.StockAnterior));
                }

                var caja = new CajaService();
                // Register 1 made two of the three sales. Closing it leaves register 2 open, and
                // the same CajaService reports register 2 once its profile is active.
                Assert.Equal(2, caja.ObtenerDetalleCierre(0m).CantidadVentas);
                caja.CerrarCaja(8500m);
                Assert.False(caja.IsCajaAbierta());
                caja2.Activate();
                Assert.True(caja.IsCajaAbierta());
                var cierre2 = caja.ObtenerDetalleCierre(4800m);
                Assert.Equal(1, cierre2.CantidadVentas);
                Assert.Equal("beto", cierre2.Usuario);
            }
            finally { DropDatabase(); }
        }

        [Fact]
        public void MySql_MigrationFromSqlite_DataReadBack()
        {
            using var profile = new TestProfile();
            var database = NewDatabase();
            // Called before the SQLite data below is written, the migration throws with a message
            // that mentions SQLite.
            var migracion = new MigrationService();
            var pasos = new List<string>();
            // Every progress message is collected, and the last one must be the completion
            // message.
            migracion.OnProgress += pasos.Add;
            Assert.Contains("SQLite", Assert.Throws<Exception>(() => migracion.ExecuteMigration(database)).Message);

            // A shop's SQLite database: its own category, a customer on credit, a sale and a payment.
            using (var db = new AppDbContext())
            {
                db.Database.EnsureCreated();
                // The seeded category and customer have Id 1, so the ones added here are addressed
                // as Id 2 below.
                db.Categorias.Add(new Categoria { Nombre = "Almacén" });
                db.Clientes.Add(new Cliente { Nombre = "Ana Gómez", Documento = "27111222", LimiteCredito = 10000m });
                db.Configuraciones.Find(1).NombreNegocio = "Almacén Don Pepe";
                db.SaveChanges();
            }
            var yerba = AddProducto("779001", "Yerba Mate 1kg", 2000.5m, 10m);
            using (var db = new AppDbContext()) { db.Productos.Find(yerba.Id).CategoriaId = 2; db.SaveChanges(); }
            new AuthService().RegistrarUsuario("caja1", "clave1", "Caja Uno", "Cajero");
            // 1.5 × 2000.5 = 3000.75 is sold on credit to customer 2, leaving 10 − 1.5 = 8.5 in
            // stock.
            var fiada = Vender(new VentaService(), NuevaVenta(yerba, 1.5m, 1, "Cuenta Corriente", 2));
            var cc = new CuentaCorrienteService();
            cc.RegistrarMovimiento(2, -fiada.Total, "Venta #1", 2, fiada.Id);
            cc.RegistrarMovimiento(2, 1000m, "Pago");
            // The balance is read on SQLite and compared after the migration.
            var saldo = cc.GetSaldo(2);
            var caja = new CajaService();
            caja.AbrirCaja(100m, "admin");
            // The register opened with 100 and has a 30 expense, so after the migration it shows a
            // balance of 70.
            caja.RegistrarMovimiento("Egreso", 30m, "Flete");

            // Only now does the config switch to MySQL, so the data above stays in the SQLite
            // database that the migration reads.
            UseMySql(database, 1);
            try
            {
                migracion.ExecuteMigration(database);
                Assert.Equal("Migración Completada Exitosamente.", pasos.Last());
                using (var db = new AppDbContext())
                {
                    Assert.Equal("Almacén Don Pepe", db.Configuraciones.Find(1).NombreNegocio);
                    var producto = db.Productos.Include(p => p.Categoria).Single();
                    // Category, price and stock survive the copy: "Almacén", 2000.5 and 8.5.
                    Assert.Equal(("Almacén", 2000.5m, 8.5m), (producto.Categoria.Nombre, producto.PrecioVenta, producto.StockActual));
                    var venta = db.Ventas.Include(v => v.Detalles).Include(v => v.Cliente).Single();
                    Assert.Equal(("Ana Gómez", 1, 1.5m), (venta.Cliente.Nombre, venta.NumeroFactura, venta.Detalles.Single().Cantidad));
                    Assert.Equal(3, db.MovimientosCuenta.Count(m => m.ClienteId == 2));
                }
                Assert.Equal(saldo, new CuentaCorrienteService().GetSaldo(2));
                // The cashier added on SQLite can still sign in with the same password.
                Assert.True(new AuthService().Login("caja1", "clave1"));
                // The open register came along with its cash movement.
                var metricas = new CajaService().ObtenerMetricasSesionActual();
                Assert.Equal((70m, 30m), (metricas.saldoSistema, metricas.egresos));
                // The numbering carries on from the migrated sales.
                Assert.Equal(2, Vender(new VentaService(), NuevaVenta(yerba, 1m, 1)).NumeroFactura);
            }
            finally { DropDatabase(); }
        }

        [Fact]
        public void MySql_ProductCsvImport_RunsInItsTransaction()
        {
            using var profile = new TestProfile();
            UseMySql(NewDatabase(), 1);
            try
            {
                using (var db = new AppDbContext()) db.Database.EnsureCreated();
                string csv = Path.Combine(profile.Root, "importar.csv");
                // A semicolon-separated file with a header row. The second row names a category,
                // "Limpieza", that the new database does not have.
                File.WriteAllText(csv, "Codigo;Nombre;PrecioVenta;StockActual;Categoria\n779001;Yerba 1kg;3500;8;Almacén\n779002;Lavandina;900;4;Limpieza\n");
                Assert.True(new AuthService().Login("admin", "admin123"));
                using var form = new FormProductos();
                form.Show();
                // The file dialog receives the CSV path, and OK dismisses the summary.
                using (var modal = new Modal(Ui.File(csv), Ui.Ok))
                {
                    Ui.Click(form, "btnImportar");
                    // The summary reports both rows as new, and the second one ends up in its
                    // named category.
                    Assert.Contains("Nuevos: 2", modal.Seen.Last());
                }
                using (var db = new AppDbContext())
                    Assert.Equal("Limpieza", db.Productos.Include(p => p.Categoria).Single(p => p.Codigo == "779002").Categoria!.Nombre);

                // MySQL compares codes without case: "ab1" and "AB1" clash and the import is undone;
                // a later change of state in the window saves only itself.
                File.WriteAllText(csv, "Codigo;Nombre;PrecioVenta\nab1;Uno;10\nAB1;Dos;20\n");
                // The second file's two codes differ only in case, so the import ends in a
                // database error box.
                using (var modal = new Modal(Ui.File(csv), Ui.Ok))
                {
                    Ui.Click(form, "btnImportar");
                    Assert.StartsWith("Error de BD", modal.Seen.Last());
                }
                // The first grid row is selected, and btnEstado asks one confirmation that Yes
                // accepts.
                Ui.Seleccionar(Ui.Ctl<DataGridView>(form, "gridProductos"), 0);
                using (var modal = new Modal(Ui.Yes))
                {
                    Ui.Click(form, "btnEstado");
                    Assert.Single(modal.Seen);
                }
                // Only 779001 is still active: neither row of the failed import was kept, and the
                // toggle changed only the selected product.
                using (var db = new AppDbContext())
                    Assert.Equal(new[] { "779001" }, db.Productos.Where(p => p.Activo).Select(p => p.Codigo).ToArray());
            }
            finally { DropDatabase(); }
        }

        [Fact]
        public void StartupWindow_TerminalKeepsRegister_ServerGrantsRemoteAccess_EmptyServerOrUserRefused()
        {
            using var profile = new TestProfile();
            // Credentials for the test server. They fill the server-mode form and later open the
            // connection that revokes the grant.
            var server = new MySqlConnectionStringBuilder(Environment.GetEnvironmentVariable("PRIVANO_TEST_MYSQL") ?? "Server=127.0.0.1;User=privano;Password=privano");
            var form = new FormConfiguracionInicial();
            form.Show();
            // Clicks the button found by its caption and expects exactly one message containing
            // the given text.
            void Guardar(string esperado)
            {
                using (var modal = new Modal(Ui.Ok))
                {
                    form.Controls.OfType<Button>().Single(b => b.Text == "Guardar y Continuar").PerformClick();
                    Assert.Contains(esperado, modal.Seen.Single());
                }
            }

            // In terminal mode an empty server address and a user of only a space are each
            // refused, and the config keeps SQLite.
            Ui.Ctl<RadioButton>(form, "rbClient").Checked = true;
            Guardar("Ingrese IP del servidor");
            Ui.Ctl<TextBox>(form, "txtServer").Text = "192.168.0.10";
            Ui.Ctl<TextBox>(form, "txtUser").Text = " ";
            Guardar("Ingrese Usuario");
            Assert.Equal("SQLite", new LocalConfigService().LoadConfig().DatabaseProvider);
            Ui.Ctl<TextBox>(form, "txtUser").Text = "caja";
            Ui.Ctl<TextBox>(form, "txtPassword").Text = "clave";
            Ui.Ctl<NumericUpDown>(form, "numCaja").Value = 3;
            Guardar("Configuración guardada");
            var config = new LocalConfigService().LoadConfig();
            Assert.Equal(("MySQL", 3), (config.DatabaseProvider, config.NumeroCaja));
            var guardada = new MySqlConnectionStringBuilder(config.ConnectionString);
            // The saved string has the typed server, user and password and the database PrivaNo;
            // the register number 3 is stored beside it.
            Assert.Equal(("192.168.0.10", "PrivaNo", "caja", "clave"), (guardada.Server, guardada.Database, guardada.UserID, guardada.Password));

            // The register that holds the database: register 1, and its user may connect from the
            // other registers.
            form = new FormConfiguracionInicial();
            form.Show();
            // In server mode the saved server is localhost and the register is 1, and the string
            // is also kept as the last MySQL connection.
            Ui.Ctl<RadioButton>(form, "rbServer").Checked = true;
            Ui.Ctl<TextBox>(form, "txtUser").Text = server.UserID;
            // The remote-access box shows inside its panel; with it ticked, no password is refused.
            Assert.True(Ui.Ctl<Panel>(form, "pnlMySQL").ClientRectangle.Contains(Ui.Ctl<CheckBox>(form, "chkEnableRemote").Bounds));
            Guardar("Ingrese una contraseña");
            Ui.Ctl<TextBox>(form, "txtPassword").Text = server.Password;
            Guardar("Configuración guardada");
            config = new LocalConfigService().LoadConfig();
            guardada = new MySqlConnectionStringBuilder(config.ConnectionString);
            Assert.Equal(("localhost", "PrivaNo", server.UserID, server.Password, 1), (guardada.Server, guardada.Database, guardada.UserID, guardada.Password, config.NumeroCaja));
            Assert.Equal(config.ConnectionString, config.LastMysqlConnectionString);
            // The remote grant for this user on PrivaNo from any host is revoked, so the next run
            // starts without it.
            using var conn = new MySqlConnection(server.ConnectionString);
            conn.Open();
            // Revoked again for the next run; MariaDB refuses to revoke a grant that is not there.
            new MySqlCommand($"REVOKE ALL PRIVILEGES ON `PrivaNo`.* FROM '{server.UserID}'@'%'", conn).ExecuteNonQuery();
        }
    }
}
