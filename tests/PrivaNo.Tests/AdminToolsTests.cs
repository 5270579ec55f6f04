using System;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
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
    }
}
