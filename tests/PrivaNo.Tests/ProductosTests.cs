/*
 * Drives the product windows through their controls against the profile's database. The tests
 * cover paged listing with search, low-stock and inactive filters, state toggling, creating and
 * editing a product through its dialogs, CSV template, import and export, the label PDF and the
 * bulk price change. Each test seeds products directly with AppDbContext, shows a form, sets
 * control values and clicks buttons through the Ui helpers. Modal scopes answer the dialogs a
 * click opens. Results are checked in label texts and by reading the database back with a fresh
 * context, so the assertions see what the form saved rather than entities tracked by the seeding
 * context.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Forms;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class ProductosTests : ProfileTest
    {
        /// <summary>
        /// Every product gets minimum stock 2 and category id 1, so a category with that id must
        /// already exist. Stock 1 counts as low and stock 10 does not.
        /// </summary>
        private static void AddProductos(params (string codigo, string nombre, decimal precio, decimal stock)[] productos)
        {
            using var db = new AppDbContext();
            foreach (var p in productos)
                db.Productos.Add(new Producto { Codigo = p.codigo, Nombre = p.nombre, PrecioVenta = p.precio, StockActual = p.stock, StockMinimo = 2, CategoriaId = 1 });
            db.SaveChanges();
        }

        [Fact]
        public void List_SearchPagesFiltersLowStock_AndChangesState()
        {
            // Creates 55 products, P01 to P55. Only the first three have stock 1, below the
            // minimum. With pages of 50, the first page reads 1-50 and the next reads 51-55.
            AddProductos(Enumerable.Range(1, 55).Select(i => ($"P{i:00}", $"Prod {i:00}", 100m, i <= 3 ? 1m : 10m)).ToArray());
            using var form = new FormProductos();
            form.Show();
            var total = Ctl<Label>(form, "lblTotalProductos");
            var grid = Ctl<DataGridView>(form, "gridProductos");

            Assert.Equal("Mostrando 1-50 de 55", total.Text);
            Click(form, "_btnSiguiente");
            Assert.Equal("Mostrando 51-55 de 55", total.Text);

            // Search ignores case and returns to the first page: "PROD 5" matches Prod 50 to Prod
            // 55, which is six products. Prod 05 does not match, because its text is "Prod 05".
            Ctl<TextBox>(form, "txtBuscar").Text = "PROD 5";
            Assert.Equal("Mostrando 1-6 de 6", total.Text);
            Ctl<TextBox>(form, "txtBuscar").Text = "";
            // Only P01 to P03 sit below the minimum of 2.
            Ctl<CheckBox>(form, "chkStockBajo").Checked = true;
            Assert.Equal("Mostrando 1-3 de 3", total.Text);

            // Row 0 is P01, the first low-stock product.
            Seleccionar(grid, 0);
            // After confirmation P01 becomes inactive, and because inactive products are hidden,
            // the low-stock list drops to two.
            using (new Modal(Yes)) Click(form, "btnEstado");
            Assert.Equal("Mostrando 1-2 de 2", total.Text);
            using (var db = new AppDbContext()) Assert.False(db.Productos.Single(p => p.Codigo == "P01").Activo);

            // Showing inactive products brings P01 back as row 0, so the same toggle reactivates
            // it.
            Ctl<CheckBox>(form, "chkMostrarInactivos").Checked = true;
            Seleccionar(grid, 0);
            using (new Modal(Yes)) Click(form, "btnEstado");
            using (var db = new AppDbContext()) Assert.True(db.Productos.Single(p => p.Codigo == "P01").Activo);

            // Stock set to 15 in the detail window, then typed in the grid: logged from 15.
            Ctl<CheckBox>(form, "chkStockBajo").Checked = false;
            Seleccionar(grid, 0);
            // The detail window sets stock to 15 and saves; the question that follows is answered
            // No.
            using (new Modal(f => { Ctl<NumericUpDown>(f, "numStock").Value = 15; Click(f, "btnGuardar"); }, Answer(DialogResult.No)))
                Click(form, "btnEditar");
            // The row is found by code rather than by index, because the grid order is not fixed
            // after the filters change.
            var celda = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Codigo"].Value == "P01").Cells["StockActual"];
            celda.Value = 20m;
            // Setting a cell's Value does not raise CellEndEdit, so the protected OnCellEndEdit is
            // invoked by reflection to act as if the user finished typing.
            typeof(DataGridView).GetMethod("OnCellEndEdit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(celda.ColumnIndex, celda.RowIndex) });
            using (var db = new AppDbContext())
            {
                // The newest movement comes from the grid edit. A previous stock of 15 proves the
                // grid saved against the value the detail window stored, not the seeded 1.
                var ultimo = db.MovimientosStock.OrderBy(m => m.Id).Last();
                Assert.Equal((15m, 20m), (ultimo.StockAnterior, ultimo.StockNuevo));
            }
        }

        [Fact]
        public void New_WithCategorySupplierStockImageOfferAndMarginPrice()
        {
            // A 4×4 PNG inside the profile serves as the image to load.
            string imagen = Path.Combine(Profile.Root, "foto.png");
            new System.Drawing.Bitmap(4, 4).Save(imagen, System.Drawing.Imaging.ImageFormat.Png);
            using var form = new FormDetalleProducto();
            form.Show();

            // The margin dialog stores 50% with automatic pricing on. With cost 200, the price
            // becomes 200 × 1.5 = 300.
            using (new Modal(f =>
            {
                Ctl<NumericUpDown>(f, "numPorcentaje").Value = 50;
                Ctl<CheckBox>(f, "chkAutoCalcular").Checked = true;
                Click(f, "btnGuardar");
            }))
                Click(form, "btnConfigPorcentaje");
            Ctl<NumericUpDown>(form, "numCosto").Value = 200;
            Assert.Equal(300m, Ctl<NumericUpDown>(form, "numPrecio").Value);

            // Each of these buttons opens a small dialog that creates a category or supplier, adds
            // 12 units of stock, or picks the image file.
            using (new Modal(f => { Ctl<TextBox>(f, "txtNombre").Text = "Bebidas"; Click(f, "btnGuardar"); }))
                Click(form, "btnAgregarCategoria");
            using (new Modal(f => { Ctl<TextBox>(f, "txtNombre").Text = "Distribuidora Sur"; Click(f, "btnGuardar"); }))
                Click(form, "btnAgregarProveedor");
            using (new Modal(f => { Ctl<NumericUpDown>(f, "numCantidad").Value = 12; Click(f, "btnAceptar"); }))
                Click(form, "btnSumarStock");
            using (new Modal(File(imagen)))
                Click(form, "btnCargarImagen");

            Ctl<TextBox>(form, "txtCodigo").Text = "7790001";
            Ctl<TextBox>(form, "txtNombre").Text = "Agua 500ml";
            Ctl<CheckBox>(form, "chkOferta").Checked = true;
            Ctl<NumericUpDown>(form, "numPrecioOferta").Value = 250;
            Ctl<CheckBox>(form, "chkPromoCantidad").Checked = true;
            Ctl<NumericUpDown>(form, "numCantidadPromo").Value = 3;
            Ctl<RadioButton>(form, "rbPrecioFijo").Checked = true;
            Ctl<NumericUpDown>(form, "numDatoPromo").Value = 800;
            // The question shown after saving is answered No; DialogResult.OK then shows the
            // window saved and closed.
            using (var modal = new Modal(Answer(DialogResult.No)))
                Click(form, "btnGuardar");
            Assert.Equal(DialogResult.OK, form.DialogResult);

            using var db = new AppDbContext();
            var p = db.Productos.Include(x => x.Categoria).Include(x => x.Proveedor).Single(x => x.Codigo == "7790001");
            Assert.Equal(("Agua 500ml", "Bebidas", "Distribuidora Sur"), (p.Nombre, p.Categoria!.Nombre, p.Proveedor!.Nombre));
            // Cost is nullable on the entity, hence .Value.
            Assert.Equal((200m, 300m, 12m), (p.Costo!.Value, p.PrecioVenta, p.StockActual));
            Assert.Equal((true, 250m, 3m, "PrecioFijo", 800m), (p.OfertaActiva, p.PrecioOferta, p.CantidadPromocion, p.TipoPromocion, p.DatoPromocion));
            Assert.Equal((true, false), (p.TienePromocionCantidad, p.TieneVariantes));
            Assert.Equal(System.IO.File.ReadAllBytes(imagen), p.Imagen);
            // Single shows that the stock addition logged exactly one movement for the new
            // product, ending at 12.
            Assert.Equal(12m, db.MovimientosStock.Single(m => m.ProductoId == p.Id).StockNuevo);
            // The margin percentage is stored in configuration row 1, not on the product.
            Assert.Equal(50m, db.Configuraciones.Find(1).PorcentajeGanancia);
        }

        [Fact]
        public void Edit_EmptyNameRefused_VariantsMakeTheStock()
        {
            AddProductos(("R1", "Remera", 5000m, 3m));
            int id;
            using (var db = new AppDbContext()) id = db.Productos.Single().Id;
            using var form = new FormDetalleProducto(id);
            form.Show();
            Assert.Equal("Remera", Ctl<TextBox>(form, "txtNombre").Text);

            Ctl<TextBox>(form, "txtNombre").Text = "";
            // With an empty name, exactly one message appears, and its text starts with
            // "Validación"; nothing is saved.
            using (var modal = new Modal(Ok))
            {
                Click(form, "btnGuardar");
                Assert.StartsWith("Validación", modal.Seen.Single());
            }

            Ctl<TextBox>(form, "txtNombre").Text = "Remera lisa";
            Ctl<CheckBox>(form, "chkTieneVariantes").Checked = true;
            // Two variants are added with stocks 4 and 6. Their sum, 10, replaces the product's
            // stock in the detail window.
            using (new Modal(f =>
            {
                var v = (FormVariantes)f;
                Click(v, "btnAgregar");
                Click(v, "btnAgregar");
                v.Variantes[0].Nombre = "Talle M";
                v.Variantes[0].Stock = 4;
                v.Variantes[1].Nombre = "Talle L";
                v.Variantes[1].Stock = 6;
                Click(v, "btnGuardar");
            }))
                Click(form, "btnConfigurarVariantes");
            Assert.Equal(10m, Ctl<NumericUpDown>(form, "numStock").Value);
            using (new Modal(Answer(DialogResult.No))) Click(form, "btnGuardar");

            using var check = new AppDbContext();
            var p = check.Productos.Find(id);
            Assert.Equal(("Remera lisa", 10m, true), (p.Nombre, p.StockActual, p.TieneVariantes));
            // Names are sorted so the check does not depend on insertion order.
            Assert.Equal(new[] { "Talle L", "Talle M" }, check.VariantesArticulo.Where(v => v.ProductoId == id).Select(v => v.Nombre).OrderBy(n => n).ToArray());
            // Opened again: variants on, the quantity promotion still off.
            using var otra = new FormDetalleProducto(id);
            otra.Show();
            Assert.Equal((true, false), (Ctl<CheckBox>(otra, "chkTieneVariantes").Checked, Ctl<CheckBox>(otra, "chkPromoCantidad").Checked));
        }

        [Fact]
        public void Csv_TemplateImportAndExport_ThroughTheWindow()
        {
            // In the shop's culture, where the decimal separator is a comma.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // The culture is changed on the test thread and restored in finally, so later tests on
            // the same thread keep the original one.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-AR");
            try { CsvThroughTheWindow(); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        /// <summary>
        /// Runs in the es-AR culture that the calling test sets.
        /// </summary>
        private void CsvThroughTheWindow()
        {
            AddProductos(("779001", "Yerba 1kg", 3000m, 5m));
            string plantilla = Path.Combine(Profile.Root, "plantilla.csv");
            string importar = Path.Combine(Profile.Root, "importar.csv");
            string exportado = Path.Combine(Profile.Root, "exportado.csv");
            using var form = new FormProductos();
            form.Show();

            // The template is saved to the chosen path, and the second line, not the first, must
            // begin with the column headers.
            using (new Modal(File(plantilla), Ok)) Click(form, "btnPlantilla");
            Assert.StartsWith("Codigo;Nombre;", System.IO.File.ReadAllLines(plantilla)[1]);

            // Semicolon-separated rows: 779001 updates the seeded product, the first 779002 row
            // inserts a new one, and the second 779002 row updates it. That gives one new product
            // and two updates.
            System.IO.File.WriteAllText(importar,
                "Codigo;Nombre;PrecioVenta;StockActual;Categoria\n" +
                "779001;Yerba 1kg;3500;8;Almacén\n" +
                "779002;Lavandina;900;4;Limpieza\n" +
                "779002;Lavandina 1L;900,50;4;Limpieza\n");
            using (var modal = new Modal(File(importar), Ok))
            {
                Click(form, "btnImportar");
                // The last message seen holds the import summary.
                Assert.Contains("Nuevos: 1\nActualizados: 2", modal.Seen.Last());
            }
            // The repeated code updates the product its first row added; "900,50" is the comma decimal.
            using (var db = new AppDbContext())
                Assert.Equal(("Lavandina 1L", 900.50m), db.Productos.Where(p => p.Codigo == "779002").AsEnumerable().Select(p => (p.Nombre, p.PrecioVenta)).Single());
            using (var db = new AppDbContext())
            {
                var yerba = db.Productos.Include(p => p.Categoria).Single(p => p.Codigo == "779001");
                Assert.Equal((3500m, 8m, "Almacén"), (yerba.PrecioVenta, yerba.StockActual, yerba.Categoria!.Nombre));
                Assert.Equal("Limpieza", db.Productos.Include(p => p.Categoria).Single(p => p.Codigo == "779002").Categoria!.Nombre);
            }
            // The list reloads after the import and shows both products.
            Assert.Equal("Mostrando 1-2 de 2", Ctl<Label>(form, "lblTotalProductos").Text);

            using (var db = new AppDbContext())
            {
                // Cost, a price with cents and a two-line description are written directly; the
                // search click reloads the grid.
                var yerba = db.Productos.Single(p => p.Codigo == "779001");
                (yerba.Costo, yerba.PrecioVenta, yerba.Descripcion) = (1800m, 1234.50m, "Paquete\nde 1 kg");
                db.SaveChanges();
            }
            Click(form, "btnBuscar");

            // The grid hides the cost column, yet the export below still carries the cost.
            Assert.DoesNotContain(Ctl<DataGridView>(form, "gridProductos").Columns.Cast<DataGridViewColumn>(), c => c.Name == "Costo");
            using (new Modal(File(exportado), Ok)) Click(form, "btnExportar");
            var lineas = System.IO.File.ReadAllLines(exportado);
            // ReadAllLines splits the quoted description at its newline, so the 779001 record
            // takes two of the five lines.
            Assert.Equal(5, lineas.Length);
            // Codes are exported wrapped as ="...", and the later re-import must accept that form.
            Assert.Contains(lineas, l => l.StartsWith("=\"779002\";Lavandina 1L;"));
            Assert.Contains(lineas, l => l.StartsWith("=\"779001\";Yerba 1kg;\"Paquete"));
            // Despite the es-AR culture, exported numbers use a dot and two decimals: 1234.50,
            // 1800.00 and 8.00.
            Assert.Contains(lineas, l => l.StartsWith("de 1 kg\";1234.50;1800.00;8.00;"));
            // Exported and imported back, the price, cost and description stay.
            using (new Modal(File(exportado), Ok)) Click(form, "btnImportar");
            using (var db = new AppDbContext())
            {
                var yerba = db.Productos.Single(p => p.Codigo == "779001");
                // Matching values prove the export and import agree on quoting, multi-line text
                // and decimal format.
                Assert.Equal((1234.50m, 1800m, 8m, "Paquete\nde 1 kg"), (yerba.PrecioVenta, yerba.Costo, yerba.StockActual, yerba.Descripcion));
            }
        }

        [Fact]
        public void Labels_SheetOfTheChosenProductsAndCopies_NoneChosenRefused()
        {
            AddProductos(("779001", "Yerba 1kg", 3000m, 5m), ("779002", "Azúcar 1kg", 900m, 5m));
            string pdf = Path.Combine(Profile.Root, "etiquetas.pdf");
            using var form = new FormEtiquetas();
            form.Show();
            // Generating with no product ticked shows a single notice that starts with "Aviso".
            using (var modal = new Modal(Ok))
            {
                Click(form, "btnGenerarPdf");
                Assert.StartsWith("Aviso", modal.Seen.Single());
            }
            // Ticks the 779001 row and asks for 3 copies.
            var fila = Ctl<DataGridView>(form, "gridProductos").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["colCodigo"].Value == "779001");
            (fila.Cells["colSeleccionar"].Value, fila.Cells["colCantidad"].Value) = (true, 3);
            // A search in between keeps the tick and the copies.
            Ctl<TextBox>(form, "txtBuscar").Text = "azú";
            // Clearing the search brings back every row, and the tick and copies must survive the
            // reload.
            Ctl<TextBox>(form, "txtBuscar").Text = "";
            // Once saved, the window asks the desktop to open the PDF (under Mono, with no viewer, that fails with a message).
            var cajas = AnswerMessageBoxes(() => { using (new Modal(File(pdf))) Click(form, "btnGenerarPdf"); });
            // The first message box shown is the success message.
            Assert.Equal("Éxito", cajas.First());
            string texto = PdfTests.Read(pdf).Text;
            // Three copies put the name three times in the PDF, and the unticked product is
            // absent.
            Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(texto, "Yerba 1kg").Count);
            Assert.DoesNotContain("Azúcar", texto);
        }

        [Fact]
        public void BulkPriceChange_OnlyOnTheFilteredProducts_ZeroRefused()
        {
            // The search "yerba" below matches two of the three products.
            AddProductos(("Y1", "Yerba A", 100m, 5m), ("Y2", "Yerba B", 200m, 5m), ("A1", "Azúcar", 50m, 5m));
            using var form = new FormProductos();
            form.Show();
            Ctl<TextBox>(form, "txtBuscar").Text = "yerba";

            // The dialog names the two filtered products. The first Aplicar is refused with a
            // validation message, the second message seen; at 10% the change is applied. Prices
            // become 110 and 220, and 50 stays as it was.
            using (var modal = new Modal(f =>
            {
                Assert.Contains("ÚNICAMENTE a los 2 productos", Ctl<Label>(f, "lblDescripcion").Text);
                Click(f, "btnAplicar");
                Ctl<NumericUpDown>(f, "numPorcentaje").Value = 10;
                Click(f, "btnAplicar");
            }, Ok, Ok))
            {
                Click(form, "btnAjusteMasivo");
                Assert.StartsWith("Validación", modal.Seen[1]);
            }

            using var db = new AppDbContext();
            Assert.Equal(new[] { 50m, 110m, 220m }, db.Productos.OrderBy(p => p.PrecioVenta).Select(p => p.PrecioVenta).ToArray());
        }
    }
}
