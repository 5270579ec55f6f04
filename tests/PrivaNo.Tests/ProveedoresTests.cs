using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Forms;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class ProveedoresTests : ProfileTest
    {
        [Fact]
        public void Supplier_NewEdit_DuplicateCuitRefused()
        {
            using (var form = new FormProveedor())
            {
                form.Show();
                Ctl<TextBox>(form, "txtNombre").Text = "Lácteos del Sur";
                Ctl<TextBox>(form, "txtCuit").Text = "30-71234567-8";
                Click(form, "btnGuardar");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            int id;
            using (var db = new AppDbContext()) id = db.Proveedores.Single(p => p.Nombre == "Lácteos del Sur").Id;

            using (var form = new FormProveedor())
            using (var modal = new Modal(Ok))
            {
                form.Show();
                Ctl<TextBox>(form, "txtNombre").Text = "Otro";
                Ctl<TextBox>(form, "txtCuit").Text = "30-71234567-8";
                Click(form, "btnGuardar");
                Assert.Equal("Validación: Ya existe un proveedor con este CUIT.", modal.Seen.Single());
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }

            using (var form = new FormProveedor(id))
            {
                form.Show();
                Assert.Equal("30-71234567-8", Ctl<TextBox>(form, "txtCuit").Text);
                Ctl<TextBox>(form, "txtTelefono").Text = "0341-4000000";
                Click(form, "btnGuardar");
            }
            using (var db = new AppDbContext())
            {
                Assert.Equal("0341-4000000", db.Proveedores.Find(id).Telefono);
                Assert.Equal(2, db.Proveedores.Count());
            }
        }

        [Fact]
        public void Restock_ListsLowStockProducts_PerSupplier()
        {
            using (var db = new AppDbContext())
            {
                var sur = new Proveedor { Nombre = "Sur" };
                db.Proveedores.Add(sur);
                db.Productos.AddRange(
                    new Producto { Codigo = "1", Nombre = "Leche", StockActual = 2, StockMinimo = 10, Proveedor = sur },
                    new Producto { Codigo = "2", Nombre = "Queso", StockActual = 20, StockMinimo = 5, Proveedor = sur },
                    new Producto { Codigo = "3", Nombre = "Arroz", StockActual = 1, StockMinimo = 3, ProveedorId = 1 });
                db.SaveChanges();
            }

            using var form = new FormReabastecer();
            form.Show();
            var grid = Ctl<DataGridView>(form, "gridProductos");
            Assert.Equal(new[] { "Arroz", "Leche" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Nombre"].Value).ToArray());

            var combo = Ctl<ComboBox>(form, "cmbProveedor");
            combo.SelectedItem = combo.Items.OfType<Proveedor>().Single(p => p.Nombre == "Sur");
            var leche = grid.Rows.Cast<DataGridViewRow>().Single();
            Assert.Equal(("Leche", 8m), (leche.Cells["Nombre"].Value, leche.Cells["Faltante"].Value));
        }
    }
}
