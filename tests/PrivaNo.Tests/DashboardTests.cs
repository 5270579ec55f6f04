/*
 * Seeds three completed sales and one product below its minimum stock into a new profile database.
 * It then opens FormDashboard and checks its KPI labels and its three ScottPlot charts. The form
 * fills itself after it is shown, so the test pumps messages for up to 15 s until a label headed
 * "Próximos Vencimientos (" appears. Several expected values depend on whether the sale from two
 * days ago falls in the current month.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using ScottPlot.WinForms;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// Does not derive from ProfileTest. It builds its own TestProfile and database inside the
    /// test.
    /// </summary>
    [Collection("Profile")]
    public class DashboardTests
    {
        /// <summary>
        /// Walks the control tree depth first, parent before children, so labels and plots nested
        /// in panels are found too.
        /// </summary>
        private static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>
        /// A sale with a single line. Subtotal and Total both equal quantity × price, e.g. 3 × 400
        /// = 1200.
        /// </summary>
        private static Venta Sale(DateTime fecha, string metodo, string producto, decimal cantidad, decimal precio) => new Venta
        {
            Fecha = fecha, MetodoPago = metodo, Estado = "COMPLETADA", Subtotal = cantidad * precio, Total = cantidad * precio,
            Detalles = new List<VentaDetalle> { new VentaDetalle { NombreProducto = producto, Codigo = producto, Cantidad = cantidad, PrecioUnitario = precio, Subtotal = cantidad * precio } }
        };

        [Fact]
        public void Dashboard_ShowsKpisAndThreeChartsFromSales()
        {
            using var profile = new TestProfile();
            var hoy = DateTime.Today.AddHours(10);
            var anteayer = hoy.AddDays(-2);
            // Creates the database and repairs the schema before anything is seeded.
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
            using (var db = new AppDbContext())
            {
                db.Ventas.Add(Sale(hoy, "Efectivo", "Yerba", 3, 400));
                db.Ventas.Add(Sale(hoy, "Tarjeta", "Azúcar", 1, 300));
                db.Ventas.Add(Sale(anteayer, "QR", "Yerba", 2, 350));
                // Stock 1 below minimum 5 makes one low-stock product.
                db.Productos.Add(new Producto { Codigo = "P1", Nombre = "Fideos", StockActual = 1, StockMinimo = 5, CategoriaId = 1 });
                db.SaveChanges();
            }
            // Two days ago can fall in the previous month, which changes the month-wide figures.
            bool mismoMes = anteayer.Month == hoy.Month;

            using var form = new FormDashboard();
            form.Show();
            var reloj = Stopwatch.StartNew();
            while (!All(form).Any(c => c.Text.StartsWith("Próximos Vencimientos (")) && reloj.Elapsed.TotalSeconds < 15) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }

            var textos = All(form).OfType<Label>().Select(l => l.Text).ToList();
            // Today: 1200 cash + 300 card = 1500. The month adds the 700 QR sale when it falls in
            // the same month, giving 2200.
            Assert.Contains(1500m.ToString("C0"), textos);
            Assert.Contains((mismoMes ? 2200m : 1500m).ToString("C0"), textos);
            // Two label texts, "2" and "1", which match today's two sales and the one product
            // under its minimum.
            Assert.Contains("2", textos);
            Assert.Contains("1", textos);

            var plots = All(form).OfType<FormsPlot>().Select(p => p.Plot.GetPlottables().ToList()).ToList();
            // The first chart covers seven days, oldest first: 700 two days ago at index 4,
            // nothing yesterday, and 1500 today at index 6.
            var semana = plots[0].OfType<ScottPlot.Plottables.Scatter>().Single().Data.GetScatterPoints().Select(p => p.Y).ToArray();
            Assert.Equal(new double[] { 0, 0, 0, 0, 700, 0, 1500 }, semana);
            // Quantities per product: Yerba 3, plus 2 when the older sale is in this month, then
            // Azúcar 1.
            var barras = plots[1].OfType<ScottPlot.Plottables.BarPlot>().Single().Bars.Select(b => b.Value).ToArray();
            Assert.Equal(mismoMes ? new double[] { 5, 1 } : new double[] { 3, 1 }, barras);
            // Takings per method: cash 1200, QR 700 only within the month, card 300.
            var medios = plots[2].OfType<ScottPlot.Plottables.Pie>().Single().Slices.Select(s => s.Value).ToArray();
            Assert.Equal(mismoMes ? new double[] { 1200, 700, 300 } : new double[] { 1200, 300 }, medios);
        }
    }
}
