/*
 * Drives the supplier windows through their controls and checks the grid and the database. The
 * tests cover creating a supplier with a duplicate CUIT refused, editing, deleting by
 * deactivation, the purchase order dialog printed and saved as PDF, and the restock window
 * filtered by supplier. Data is seeded straight through AppDbContext, and dialogs opened by clicks
 * are answered with Modal scopes. Supplier id 1, shown as "Proveedor General", is expected to
 * exist in every fresh profile.
 */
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
        /// <summary>
        /// Names in grid order, joined with commas, so one assertion checks both membership and
        /// order.
        /// </summary>
        private static string Nombres(DataGridView grid) => string.Join(",", grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Nombre"].Value));

        [Fact]
        public void Suppliers_NewEditDelete_DuplicateCuitRefused()
        {
            using var form = new FormProveedores();
            form.Show();
            var grid = Ctl<DataGridView>(form, "gridProveedores");

            // In the new-supplier dialog the first CUIT is refused as already in use, which is the
            // second message seen, and the second CUIT saves.
            using (var modal = new Modal(f =>
            {
                Ctl<TextBox>(f, "txtNombre").Text = "Lácteos del Sur";
                Ctl<TextBox>(f, "txtCuit").Text = "00-00000000-0";
                Click(f, "btnGuardar");
                Ctl<TextBox>(f, "txtCuit").Text = "30-71234567-8";
                Click(f, "btnGuardar");
            }, Ok))
            {
                Click(form, "btnNuevo");
                Assert.Equal("Validación: Ya existe un proveedor con este CUIT.", modal.Seen[1]);
            }
            Assert.Equal("Lácteos del Sur,Proveedor General", Nombres(grid));

            // Row 0 is the supplier just created.
            Seleccionar(grid, 0);
            using (new Modal(f =>
            {
                Assert.Equal("30-71234567-8", Ctl<TextBox>(f, "txtCuit").Text);
                Ctl<TextBox>(f, "txtTelefono").Text = "0341-4000000";
                Click(f, "btnGuardar");
            }))
                Click(form, "btnEditar");
            // The list shows the edit, also after a new search.
            Ctl<TextBox>(form, "txtBuscar").Text = "lácteos";
            // After the search, the only row left must show the edited phone, proving the list
            // reloads from saved data.
            Assert.Equal("0341-4000000", grid.Rows[0].Cells["Telefono"].Value);
            Ctl<TextBox>(form, "txtBuscar").Text = "";

            // Row 1 is supplier id 1. Deleting it only deactivates it: the row disappears until
            // inactive suppliers are shown, and the row keeps Activo false.
            Seleccionar(grid, 1);
            using (new Modal(Yes)) Click(form, "btnEliminar");
            Assert.Equal("Lácteos del Sur", Nombres(grid));
            Ctl<CheckBox>(form, "chkMostrarInactivos").Checked = true;
            Assert.Equal("Lácteos del Sur,Proveedor General", Nombres(grid));
            using var db = new AppDbContext();
            Assert.Equal("0341-4000000", db.Proveedores.Single(p => p.CUIT == "30-71234567-8").Telefono);
            Assert.False(db.Proveedores.Find(1).Activo);
        }

        [Fact]
        public void PurchaseOrder_PrintedAndSavedAsPdf()
        {
            // Both products belong to supplier 1. Only the first is below its minimum, needing 10
            // - 2 = 8 units.
            using (var db = new AppDbContext())
            {
                db.Productos.AddRange(
                    new Producto { Codigo = "779001", Nombre = "Yerba 1kg", StockActual = 2, StockMinimo = 10, ProveedorId = 1 },
                    new Producto { Codigo = "779002", Nombre = "Azúcar 1kg", StockActual = 30, StockMinimo = 10, ProveedorId = 1 });
                db.SaveChanges();
            }
            string pdf = System.IO.Path.Combine(Profile.Root, "pedido.pdf");
            using var form = new FormProveedores();
            form.Show();
            Seleccionar(Ctl<DataGridView>(form, "gridProveedores"), 0);

            // The order dialog lists only the 8 units missing. Printing is cancelled from the
            // print dialog, the PDF is saved to the chosen path and confirmed, and then the dialog
            // closes.
            using (var modal = new Modal(f =>
            {
                var items = Ctl<DataGridView>(f, "gridItems");
                Assert.Equal(("Yerba 1kg", 8m), (items.Rows[0].Cells["Nombre"].Value, items.Rows[0].Cells["CantidadPedir"].Value));
                Assert.Equal(1, items.Rows.Count);
                Click(f, "btnImprimir");
                Click(f, "btnPdf");
                Click(f, "btnCerrar");
            }, Answer(DialogResult.Cancel), File(pdf), Ok))
            {
                Click(form, "btnGenerarPedido");
                Assert.StartsWith("Print", modal.Seen[1]);
            }

            using var doc = UglyToad.PdfPig.PdfDocument.Open(pdf);
            string text = string.Join(" ", doc.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
            Assert.Contains("Razón Social: Proveedor General", text);
            // The row reads code, name, stock, minimum and quantity to order.
            Assert.Contains("779001 Yerba 1kg 2 10 8", text);
            Assert.DoesNotContain("Azúcar", text);
        }

        [Fact]
        public void Restock_ListsLowStockProducts_PerSupplier()
        {
            // Two of the three products are below their minimum: one from the new supplier with a
            // shortfall of 8, and one from supplier 1.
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
            // Without a supplier chosen, every low-stock product is listed, and the product above
            // its minimum is left out.
            Assert.Equal(new[] { "Arroz", "Leche" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Nombre"].Value).ToArray());

            var combo = Ctl<ComboBox>(form, "cmbProveedor");
            // Choosing the new supplier leaves only its low-stock product, with a shortfall of 10
            // - 2 = 8.
            combo.SelectedItem = combo.Items.OfType<Proveedor>().Single(p => p.Nombre == "Sur");
            var leche = grid.Rows.Cast<DataGridViewRow>().Single();
            Assert.Equal(("Leche", 8m), (leche.Cells["Nombre"].Value, leche.Cells["Faltante"].Value));
        }
    }
}
