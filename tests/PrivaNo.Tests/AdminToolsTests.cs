using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class AdminToolsTests : IDisposable
    {
        private readonly TestProfile _profile = new TestProfile();
        private readonly FormAdminTools _tools;

        public AdminToolsTests()
        {
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
            _tools = new FormAdminTools();
            _tools.Show();
        }

        public void Dispose()
        {
            _tools.Dispose();
            _profile.Dispose();
        }

        private void Enter(string password)
        {
            Ui.Find<TextBox>(_tools, "txtPassword").Text = password;
            Ui.AnswerMessageBoxes(Ui.Find<Button>(_tools, "btnLogin").PerformClick);
        }

        private Button Tool(string text) => Ui.Find<Panel>(_tools, "panelTools").Controls.OfType<Button>().Single(b => b.Text.Contains(text));

        [Fact]
        public void CatalogImport_FromResources_AddsProductsOnce_BehindPassword()
        {
            Enter("admin123");
            Assert.False(Ui.Find<Panel>(_tools, "panelTools").Visible);
            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.True(Ui.Find<Panel>(_tools, "panelTools").Visible);

            Assert.Equal(new[] { "Importar Catálogo de Productos", "Éxito" }, Ui.AnswerMessageBoxes(Tool("IMPORTAR CATÁLOGO").PerformClick));
            Ui.AnswerMessageBoxes(Tool("IMPORTAR CATÁLOGO").PerformClick);

            using var db = new AppDbContext();
            Assert.Equal(8, db.Productos.Count());
            var queso = db.Productos.Single(p => p.Codigo == "2000000000015");
            Assert.Equal("Queso Cremoso", queso.Nombre);
            Assert.True(queso.EsFraccionable);
            Assert.Null(queso.Costo);
        }

        [Fact]
        public void FactoryReset_LeavesOnlyAdminWithFactoryPassword()
        {
            new AuthService().RegistrarUsuario("ana", "clave1", "Ana", "Cajero");
            using (var db = new AppDbContext())
            {
                db.Productos.Add(new Producto { Codigo = "X1", Nombre = "Producto", PrecioVenta = 10m });
                db.Configuraciones.Find(1).NombreNegocio = "Almacén Don Pepe";
                db.SaveChanges();
            }

            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.Equal(new[] { "⚠️ PELIGRO EXTREMO", "Última Confirmación", "Reset Completado" }, Ui.AnswerMessageBoxes(Tool("FACTORY RESET").PerformClick));

            using (var db = new AppDbContext())
            {
                Assert.Equal("admin", db.Usuarios.Single().Username);
                Assert.Empty(db.Productos);
                Assert.Equal("Mi Negocio", db.Configuraciones.Find(1).NombreNegocio);
            }
            Assert.True(new AuthService().Login("admin", "admin123"));
        }

        [Fact]
        public void CleanSales_EmptiesSalesAndRegisterMovements_TicketNumberingRestarts()
        {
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
            new CajaService().RegistrarMovimiento("Ingreso", 50m, "Cambio");

            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.Equal(new[] { "⚠️ PELIGRO", "" }, Ui.AnswerMessageBoxes(Tool("LIMPIAR VENTAS").PerformClick));
            using (var db = new AppDbContext())
                Assert.Equal((0, 0, 0), (db.Ventas.Count(), db.VentaDetalles.Count(), db.CajaMovimientos.Count()));
            Assert.Equal(1, Vender().NumeroFactura);
        }

        [Fact]
        public void IdentificationFile_OnTheDesktop_WithBusinessAndHardwareId()
        {
            string desktop = Path.Combine(_profile.Root, "Desktop"); // not there yet
            Directory.CreateDirectory(Path.Combine(_profile.Root, "config"));
            File.WriteAllText(Path.Combine(_profile.Root, "config", "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{desktop}\"\n");

            Enter("<ADMIN_TOOLS_PASSWORD>");
            Assert.Equal(new[] { "Ticket Generado" }, Ui.AnswerMessageBoxes(Tool("IDENTIFICACIÓN").PerformClick));
            string texto = File.ReadAllText(Directory.GetFiles(desktop).Single());
            Assert.Contains("NEGOCIO: Mi Negocio", texto);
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
            Assert.Equal(new[] { "Éxito" }, Ui.AnswerMessageBoxes(red.Controls.OfType<Button>().Single(b => b.Text == "Guardar y Continuar").PerformClick));
            Assert.Equal(DialogResult.OK, red.DialogResult);
            cfg = service.LoadConfig();
            Assert.Equal(("SQLite", "Data Source=PrivaNo_v3.db", 1), (cfg.DatabaseProvider, cfg.ConnectionString, cfg.NumeroCaja));
            Assert.Equal("Server=localhost;Database=PrivaNo;User=root;Password=x;", cfg.LastMysqlConnectionString);
        }
    }
}
