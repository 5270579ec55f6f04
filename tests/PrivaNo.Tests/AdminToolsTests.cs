/*
 * Drives the administrator tools window through its controls against the database of a
 * `TestProfile`. The constructor creates and repairs the schema, then shows the window. Each test
 * unlocks the tool panel with the tools password and clicks a tool found by part of its caption.
 * The message boxes each click raises are answered automatically and their captions compared, so a
 * test checks both the dialog sequence and the data left in the database or local settings. One
 * test moves the data to a MySQL database and drops it at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, never in parallel, so these tests
    /// can change the profile and static settings without overlapping.
    /// </summary>
    [Collection("Profile")]
    public class AdminToolsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the profile exists before the
        /// database is created below.
        /// </summary>
        private readonly TestProfile _profile = new TestProfile();
        private readonly FormAdminTools _tools;

        public AdminToolsTests()
        {
            // The tables are created first and `FixSchema` then runs on them, before the window
            // opens and reads any data.
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
            _tools = new FormAdminTools();
            // The window is shown because a control's `Visible` reads false while its parent form
            // is hidden; the panel checks further down depend on it.
            _tools.Show();
        }

        public void Dispose()
        {
            // The window is disposed before the profile it was working in.
            _tools.Dispose();
            _profile.Dispose();
        }

        /// <summary>
        /// Types the password and clicks login, answering whatever message box the attempt raises,
        /// such as the one after a wrong password.
        /// </summary>
        private void Enter(string password)
        {
            Ui.Find<TextBox>(_tools, "txtPassword").Text = password;
            Ui.AnswerMessageBoxes(Ui.Find<Button>(_tools, "btnLogin").PerformClick);
        }

        /// <summary>
        /// Finds the button in the tool panel whose caption contains the fragment; `Single` throws
        /// when no button or more than one button matches.
        /// </summary>
        private Button Tool(string text) => Ui.Find<Panel>(_tools, "panelTools").Controls.OfType<Button>().Single(b => b.Text.Contains(text));

        [Fact]
        public void CatalogImport_FromResources_AddsProductsOnce_BehindPassword()
        {
            // `admin123` is the admin's login password (the factory-reset test logs in with it),
            // not the tools password, so the panel stays hidden.
            Enter("admin123");
            Assert.False(Ui.Find<Panel>(_tools, "panelTools").Visible);
            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.True(Ui.Find<Panel>(_tools, "panelTools").Visible);

            Assert.Equal(new[] { "Importar Catálogo de Productos", "Éxito" }, Ui.AnswerMessageBoxes(Tool("IMPORTAR CATÁLOGO").PerformClick));
            // A second import on the same data; the count below stays 8, so already imported codes
            // are not added again.
            Ui.AnswerMessageBoxes(Tool("IMPORTAR CATÁLOGO").PerformClick);

            using var db = new AppDbContext();
            Assert.Equal(8, db.Productos.Count());
            var queso = db.Productos.Single(p => p.Codigo == "2000000000015");
            Assert.Equal("Queso Cremoso", queso.Nombre);
            Assert.True(queso.EsFraccionable);
            // The imported cheese keeps a null cost rather than zero.
            Assert.Null(queso.Costo);
        }

        [Fact]
        public void FactoryReset_LeavesOnlyAdminWithFactoryPassword()
        {
            // Seeds a second user, a product and a changed business name, so the reset can be seen
            // removing each of them.
            new AuthService().RegistrarUsuario("ana", "clave1", "Ana", "Cajero");
            using (var db = new AppDbContext())
            {
                db.Productos.Add(new Producto { Codigo = "X1", Nombre = "Producto", PrecioVenta = 10m });
                db.Configuraciones.Find(1).NombreNegocio = "Almacén Don Pepe";
                db.SaveChanges();
            }

            Enter("<ADMIN_TOOLS_PASSWORD>");
            // The reset asks twice before it runs, and only then reports completion.
            Assert.Equal(new[] { "⚠️ PELIGRO EXTREMO", "Última Confirmación", "Reset Completado" }, Ui.AnswerMessageBoxes(Tool("FACTORY RESET").PerformClick));

            using (var db = new AppDbContext())
            {
                // `Single` proves that exactly one user is left, and that it is admin.
                Assert.Equal("admin", db.Usuarios.Single().Username);
                Assert.Empty(db.Productos);
                Assert.Equal("Mi Negocio", db.Configuraciones.Find(1).NombreNegocio);
            }
            Assert.True(new AuthService().Login("admin", "admin123"));
        }

        [Fact]
        public void CleanSales_EmptiesSalesAndRegisterMovements_TicketNumberingRestarts()
        {
            // Sells one item of 100 through the same service the checkout uses, which gives the
            // sale its ticket number.
            Venta Vender()
            {
                var venta = new Venta { MetodoPago = "Efectivo" };
                venta.Detalles.Add(new VentaDetalle { NombreProducto = "Varios", Cantidad = 1, PrecioUnitario = 100m, Subtotal = 100m });
                var service = new VentaService();
                service.CalcularTotales(venta);
                service.FinalizarVenta(venta);
                return venta;
            }
            Vender();
            Vender();
            new CajaService().AbrirCaja(100m, "admin");
            // An opening of 100 and an extra income of 50 leave register movements for the
            // clean-up to delete.
            new CajaService().RegistrarMovimiento("Ingreso", 50m, "Cambio");

            Enter("<ADMIN_TOOLS_PASSWORD>");
            // Only the warning is titled; the confirmation after it has an empty caption.
            Assert.Equal(new[] { "⚠️ PELIGRO", "" }, Ui.AnswerMessageBoxes(Tool("LIMPIAR VENTAS").PerformClick));
            using (var db = new AppDbContext())
                Assert.Equal((0, 0, 0), (db.Ventas.Count(), db.VentaDetalles.Count(), db.CajaMovimientos.Count()));
            // After two earlier sales the next ticket would have been 3; it is 1 because the
            // numbering starts over.
            Assert.Equal(1, Vender().NumeroFactura);
        }

        [Fact]
        public void IdentificationFile_OnTheDesktop_WithBusinessAndHardwareId()
        {
            string desktop = Path.Combine(_profile.Root, "Desktop"); // not there yet
            Directory.CreateDirectory(Path.Combine(_profile.Root, "config"));
            // The desktop folder is taken from an XDG user-dirs file. This one names a folder
            // under the profile, which the tool has to create, since the file is then read from
            // it.
            File.WriteAllText(Path.Combine(_profile.Root, "config", "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{desktop}\"\n");

            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.Equal(new[] { "Ticket Generado" }, Ui.AnswerMessageBoxes(Tool("IDENTIFICACIÓN").PerformClick));
            string texto = File.ReadAllText(Directory.GetFiles(desktop).Single());
            Assert.Contains("NEGOCIO: Mi Negocio", texto);
            // The ticket carries the machine's hardware id, which the test takes from
            // `LicenseService`.
            Assert.Contains(new LicenseService().GetHardwareId(), texto);
        }

        [Fact]
        public void NetworkSetUp_SinglePc_BackToSqliteAndRegisterOne_MySqlConnectionKept()
        {
            var service = new LocalConfigService();
            var cfg = service.LoadConfig();
            (cfg.DatabaseProvider, cfg.ConnectionString, cfg.NumeroCaja) = ("MySQL", "Server=localhost;Database=PrivaNo;User=root;Password=x;", 3);
            cfg.LastMysqlConnectionString = cfg.ConnectionString;
            service.SaveConfig(cfg);

            // What "CONFIGURAR RED / MULTI-CAJA" opens (it then restarts the program).
            using var red = new FormConfiguracionInicial();
            red.Show();
            // Saving with the form's defaults returns the settings to SQLite.
            Assert.Equal(new[] { "Éxito" }, Ui.AnswerMessageBoxes(red.Controls.OfType<Button>().Single(b => b.Text == "Guardar y Continuar").PerformClick));
            Assert.Equal(DialogResult.OK, red.DialogResult);
            cfg = service.LoadConfig();
            // The provider, the local file and register 1 all come back to their single-PC values.
            Assert.Equal(("SQLite", "Data Source=PrivaNo_v3.db", 1), (cfg.DatabaseProvider, cfg.ConnectionString, cfg.NumeroCaja));
            // The remembered MySQL connection survives, so it can be offered again later.
            Assert.Equal("Server=localhost;Database=PrivaNo;User=root;Password=x;", cfg.LastMysqlConnectionString);
        }

        [Fact]
        public void MigrationToMySql_CopiesTheLocalDatabase_EvenRowsWhoseParentIsGone()
        {
            using (var db = new AppDbContext())
            {
                db.Categorias.Add(new Categoria { Nombre = "Almacén" });
                db.Clientes.Add(new Cliente { Nombre = "Ana Gómez", Documento = "27111222", LimiteCredito = 10000m });
                // Both products point at supplier 1. Yerba points at category 1, which reads back
                // as "General", so the added "Almacén" becomes category 2.
                db.Productos.Add(new Producto { Codigo = "779001", Nombre = "Yerba Mate 1kg", PrecioVenta = 2000m, StockActual = 10m, CategoriaId = 1, ProveedorId = 1 });
                db.Productos.Add(new Producto { Codigo = "779002", Nombre = "Galletitas", PrecioVenta = 500m, StockActual = 5m, CategoriaId = 2, ProveedorId = 1 });
                db.SaveChanges();
            }
            // An older database, kept without foreign keys: a category deleted under its products.
            using (var sqlite = new SqliteConnection("Data Source=" + System.IO.Path.Combine(_profile.DataFolder, "PrivaNo_v3.db")))
            {
                sqlite.Open();
                // This raw connection turns foreign-key enforcement off, so SQLite deletes
                // category 2 even though Galletitas still points at it. That leaves an orphaned
                // row for the migration to copy.
                new SqliteCommand("PRAGMA foreign_keys = OFF; DELETE FROM Categorias WHERE Id = 2", sqlite).ExecuteNonQuery();
            }
            new CajaService().AbrirCaja(0m, "admin");
            var venta = new Venta { MetodoPago = "Cuenta Corriente", Cajero = "admin", NumeroCaja = 1, ClienteId = 2 };
            // 1.5 units at 2000 give the subtotal of 3000, and selling them takes Yerba's stock
            // from 10 to 8.5.
            venta.Detalles.Add(new VentaDetalle { ProductoId = 1, Codigo = "779001", NombreProducto = "Yerba Mate 1kg", Cantidad = 1.5m, PrecioUnitario = 2000m, Subtotal = 3000m });
            var ventas = new VentaService();
            ventas.CalcularTotales(venta);
            ventas.FinalizarVenta(venta);
            var cc = new CuentaCorrienteService();
            // Charges the sale total of 3000 to the customer's account and links it to the sale;
            // the payment of 1000 on the next line brings the balance to the 2000 asserted after
            // migration.
            cc.RegistrarMovimiento(2, -venta.Total, "Venta #1", 2, venta.Id);
            cc.RegistrarMovimiento(2, 1000m, "Pago");

            // Points the program at a new MySQL database on register 1; `finally` drops that
            // database whatever the outcome.
            MySqlTests.UseMySql(MySqlTests.NewDatabase(), 1);
            try
            {
                Enter("<ADMIN_TOOLS_PASSWORD>");
                Assert.Equal(new[] { "Confirmar Migración", "Éxito" }, Ui.AnswerMessageBoxes(Tool("MIGRAR DATOS").PerformClick));
                using (var db = new AppDbContext())
                {
                    // Galletitas arrives with its category id intact but no matching row, so its
                    // `Categoria` loads as null.
                    Assert.Equal(new[] { (8.5m, "General"), (5m, (string)null) }, db.Productos.Include(p => p.Categoria).OrderBy(p => p.Id).AsEnumerable().Select(p => (p.StockActual, p.Categoria?.Nombre)));
                    var migrada = db.Ventas.Include(v => v.Detalles).Include(v => v.Cliente).Single();
                    // The sale keeps its customer, its ticket number 1 and its fractional
                    // quantity.
                    Assert.Equal(("Ana Gómez", 1, 1.5m), (migrada.Cliente.Nombre, migrada.NumeroFactura, migrada.Detalles.Single().Cantidad));
                }
                Assert.Equal(2000m, new CuentaCorrienteService().GetSaldo(2));
                // Users move over too, so admin can still log in on MySQL.
                Assert.True(new AuthService().Login("admin", "admin123"));

                // Cleaning the sales on MySQL, which has no sqlite_sequence, restarts the numbering.
                Assert.Equal(new[] { "⚠️ PELIGRO", "" }, Ui.AnswerMessageBoxes(Tool("LIMPIAR VENTAS").PerformClick));
                using (var db = new AppDbContext())
                    Assert.Equal((0, 0, 0), (db.Ventas.Count(), db.CajaMovimientos.Count(), db.Configuraciones.Find(1).UltimoNumeroTicket));
            }
            finally { MySqlTests.DropDatabase(); }
        }

        [Fact]
        public void EngineSwitch_ToMySql_NeedsASavedConnection()
        {
            // With one saved, the switch saves the choice and restarts the program, which a test
            // host cannot do.
            Enter("<ADMIN_TOOLS_PASSWORD>");
            // `Modal` answers OK to the refusal and records its text, which the assertion inside
            // the block reads.
            using (var modal = new Modal(Ui.Ok))
            {
                Tool("CAMBIAR A MYSQL").PerformClick();
                Assert.Contains("No hay una conexión a Servidor MySQL guardada", modal.Seen.Single());
            }
            // Without a saved MySQL connection the provider stays SQLite.
            Assert.Equal("SQLite", new LocalConfigService().LoadConfig().DatabaseProvider);
        }
    }
}
