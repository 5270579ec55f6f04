/*
 * Records four sales through VentaService, moves the last one 40 days back, and then checks the
 * four report types in the reports window and the detail of one sale. Each report type is chosen
 * by index in the combo box and generated by clicking. RunUntil keeps clicking until the generate
 * button is enabled again. Expected figures follow from the sales: 240, 100 and 200 inside the
 * range, for a total of 540.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class ReportesTests : ProfileTest
    {
        /// <summary>
        /// Each detail line's subtotal is quantity × price. CalcularTotales runs before
        /// FinalizarVenta so the sale carries its totals when finalized.
        /// </summary>
        private static void Vender(string cajero, string metodo, params (Producto p, decimal cantidad)[] lineas)
        {
            var venta = new Venta { Cajero = cajero, MetodoPago = metodo };
            foreach (var (p, cantidad) in lineas)
                venta.Detalles.Add(new VentaDetalle { ProductoId = p.Id, Codigo = p.Codigo, NombreProducto = p.Nombre, Cantidad = cantidad, PrecioUnitario = p.PrecioVenta, Subtotal = cantidad * p.PrecioVenta });
            var service = new VentaService();
            service.CalcularTotales(venta);
            service.FinalizarVenta(venta);
        }

        [Fact]
        public void Reports_FourOverTheRange_AndOneSaleDetail()
        {
            var yerba = new Producto { Codigo = "1", Nombre = "Yerba", PrecioVenta = 100, StockActual = 50 };
            var azucar = new Producto { Codigo = "2", Nombre = "Azúcar", PrecioVenta = 40, StockActual = 50 };
            // Saving first assigns the products' Ids, which the sale lines below copy.
            using (var db = new AppDbContext()) { db.Productos.AddRange(yerba, azucar); db.SaveChanges(); }
            // Sale totals are 2×100 + 40 = 240, then 100, then 5×40 = 200, then 9×100 = 900, which
            // is moved out of range below.
            Vender("ana", "Efectivo", (yerba, 2), (azucar, 1));
            Vender("ana", "Tarjeta", (yerba, 1));
            Vender("luis", "Efectivo", (azucar, 5));
            Vender("luis", "Efectivo", (yerba, 9));
            using (var db = new AppDbContext())
            {
                // The last sale falls before the range.
                db.Ventas.OrderByDescending(v => v.Id).First().Fecha = DateTime.Today.AddDays(-40);
                db.SaveChanges();
            }

            using var form = new FormReportes();
            form.Show();
            var grid = Ctl<DataGridView>(form, "dgvResultados");
            var tipo = Ctl<ComboBox>(form, "cbTipoReporte");
            var total = Ctl<Label>(form, "lblTotal");
            object[] Columna(string nombre) => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[nombre].Value).ToArray();
            void Generar(int indice)
            {
                tipo.SelectedIndex = indice;
                RunUntil(() => Click(form, "btnGenerar"), () => Ctl<Button>(form, "btnGenerar").Enabled);
            }

            Generar(0);
            // Per-sale report, newest first, with the out-of-range sale excluded: 200, 100 and 240
            // add up to 540.
            Assert.Equal(new object[] { 200m, 100m, 240m }, Columna("Total"));
            Assert.Equal($"Total Vendido: {540m:C}", total.Text);
            Generar(1);
            Assert.Equal(new object[] { "Azúcar", "Yerba" }, Columna("Producto"));
            // Per product: the sugar-like item sums to 40 + 200 = 240, and the other to 200 + 100
            // = 300.
            Assert.Equal(new object[] { 240m, 300m }, Columna("TotalGenerado"));
            Generar(2);
            Assert.Equal(new object[] { "ana", "luis" }, Columna("Cajero"));
            // Per cashier: the first sums to 240 + 100 = 340, and the second keeps only the 200
            // sale in range.
            Assert.Equal(new object[] { 340m, 200m }, Columna("TotalVendido"));
            Generar(3);
            Assert.Equal(new object[] { "Efectivo", "Tarjeta" }, Columna("MetodoPago"));
            Assert.Equal($"Total Acumulado: {540m:C}", total.Text);

            Generar(0);
            // Row 2 is the 240 sale, paid in cash, with two lines.
            Seleccionar(grid, 2);
            using (var modal = new Modal(f =>
            {
                Assert.Equal("Pago: Efectivo", Ctl<Label>(f, "lblMetodoPago").Text);
                Assert.Equal(2, Ctl<DataGridView>(f, "dgvDetalles").Rows.Count);
                Click(f, "btnCerrar");
            }))
            {
                // Waits until the detail window has been seen once and has closed again.
                RunUntil(() => Click(form, "btnVerDetalles"), () => modal.Seen.Count == 1 && !Application.OpenForms.OfType<FormDetalleVenta>().Any());
            }
        }
    }
}
