/*
 * Tests FormVentas end to end, as a cashier would use it. Items are added by code, by name, by
 * variant and as a free item, a customer is chosen, and the sale is charged through FormCobro by
 * cash, card, credit account or QR. The stored sale, stock, cash movements, quote PDF and printed
 * ticket are then checked. The helpers write products, customers and the printer setting straight
 * into AppDbContext, and wrap the Ui helpers for this form's controls. Each test starts from
 * ProfileTest's fresh profile with admin logged in; only tests that call CajaService.AbrirCaja can
 * charge a sale.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using UglyToad.PdfPig;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class VentasTests : ProfileTest
    {
        public VentasTests()
        {
            new AuthService().Login("admin", "admin123");
        }

        /// <summary>
        /// Every product starts with stock 10 in category 1. `extra` runs before the save, so
        /// offers and promotions set there are stored. The returned entity carries the Id the save
        /// assigned.
        /// </summary>
        private static Producto AddProducto(string codigo, string nombre, decimal precio, Action<Producto> extra = null)
        {
            using var db = new AppDbContext();
            var p = new Producto { Codigo = codigo, Nombre = nombre, PrecioVenta = precio, StockActual = 10, CategoriaId = 1 };
            extra?.Invoke(p);
            db.Productos.Add(p);
            db.SaveChanges();
            return p;
        }

        private static int AddCliente(string nombre)
        {
            using var db = new AppDbContext();
            // The credit limit is far above the 1000 sold on account in the card test.
            var c = new Cliente { Nombre = nombre, LimiteCredito = 100000m };
            db.Clientes.Add(c);
            db.SaveChanges();
            return c.Id;
        }

        private static void ImpresoraActiva(bool activa)
        {
            using var db = new AppDbContext();
            // Only the first configuration row is changed. The card test turns the printer off;
            // the other tests keep the fresh database's value.
            db.Configuraciones.First().ImpresoraActiva = activa;
            db.SaveChanges();
        }

        private static FormVentas Open()
        {
            var form = new FormVentas();
            // Show, not ShowDialog, so the test keeps control of this thread and can drive the
            // form after it opens.
            form.Show();
            return form;
        }

        private static void Click(Control form, string button) => Ui.Find<Button>(form, button).PerformClick();

        /// <summary>The quantity, then the code or name typed in the code box and Enter.</summary>
        private static void Agregar(FormVentas form, string texto, decimal cantidad = 1)
        {
            // The quantity must be set before Enter, because the Enter press is what adds the item
            // with that quantity.
            Ui.Find<NumericUpDown>(form, "nudCantidad").Value = cantidad;
            var txt = Ui.Find<TextBox>(form, "txtCodigo");
            txt.Text = texto;
            Ui.Press(txt, Keys.Enter);
        }

        /// <summary>
        /// Types the name into the search box of the form's only panel, then presses Enter on the
        /// grid to take the matching customer.
        /// </summary>
        private static void ElegirCliente(FormVentas form, string nombre) => Ui.Drive<FormSeleccionarCliente>(() => Click(form, "btnCliente"), f =>
        {
            f.Controls.OfType<Panel>().Single().Controls.OfType<TextBox>().Single().Text = nombre;
            Ui.Press(f.Controls.OfType<DataGridView>().Single(), Keys.Enter);
        });

        /// <summary>
        /// Drive waits for FormCobro to open modally; `pagar` picks the payment and confirms, which
        /// closes it.
        /// </summary>
        private static void Cobrar(FormVentas form, Action<FormCobro> pagar) => Ui.Drive(() => Click(form, "btnCobrar"), pagar);

        private static string[] Columna(FormVentas form, string columna) =>
            Ui.Find<DataGridView>(form, "dgvCarrito").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[columna].Value).ToArray();

        /// <summary>
        /// Read as shown, e.g. "$ 7,850.00" in the current culture, which is why the expected
        /// values are formatted with N2.
        /// </summary>
        private static string Total(FormVentas form) => Ui.Find<Label>(form, "lblTotal").Text;

        [Fact]
        public void Sale_ByCodeNameVariantAndFreeItem_SurvivesReopening_CashPaidAndPrinted()
        {
            // Opening the register with 1000 lets the sale be charged. The single cash movement
            // checked at the end belongs to the sale.
            new CajaService().AbrirCaja(1000m, "admin");
            // An offer of 1800 against 2000: two units give a discount of 400 and a line of 3600.
            var yerba = AddProducto("7790001", "Yerba Mate", 2000m, p => { p.OfertaActiva = true; p.PrecioOferta = 1800m; });
            var dulces = AddProducto("7790002", "Galletitas Dulces", 500m);
            AddProducto("7790003", "Galletitas Saladas", 450m);
            var remera = AddProducto("7790004", "Remera", 3000m);
            int talleL;
            using (var db = new AppDbContext())
            {
                db.VariantesArticulo.Add(new VarianteArticulo { ProductoId = remera.Id, Nombre = "Talle M", Stock = 2 });
                var l = new VarianteArticulo { ProductoId = remera.Id, Nombre = "Talle L", Stock = 3 };
                db.VariantesArticulo.Add(l);
                db.SaveChanges();
                talleL = l.Id;
            }
            int anaId = AddCliente("Ana Gómez");

            using (var form = Open())
            {
                Agregar(form, "7790001", 2);
                // The lower-case name matches both Galletitas products, so a list of two opens and
                // Enter on the list adds the chosen one.
                Agregar(form, "galletitas");
                var lista = Ui.Find<ListBox>(form, "lstResultados");
                Assert.Equal(2, lista.Items.Count);
                lista.SelectedItem = lista.Items.Cast<Producto>().Single(p => p.Id == dulces.Id);
                Ui.Press(lista, Keys.Enter);
                // Remera has variants, so adding it opens FormSeleccionarVariante modally; Talle L
                // is chosen there.
                Ui.Drive<FormSeleccionarVariante>(() => Agregar(form, "7790004"), f =>
                {
                    var grid = f.Controls.OfType<DataGridView>().Single();
                    grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Nombre"].Value == "Talle L").Cells[0];
                    f.Controls.OfType<Button>().Single(b => b.Text == "Aceptar").PerformClick();
                });
                Ui.Drive<FormVentaRapida>(() => Click(form, "btnVentaRapida"), f =>
                {
                    // The quantity box and the price box are told apart by their maximums. The
                    // quantity is typed into Text, and the price is set as a Value. Three units at
                    // 250 become a "Golosinas" line worth 750 with no product.
                    f.Controls.OfType<NumericUpDown>().Single(n => n.Maximum == 9999).Text = "3"; // typed
                    f.Controls.OfType<NumericUpDown>().Single(n => n.Maximum == 9999999).Value = 250m;
                    f.Controls.OfType<Button>().Single(b => b.Text == "Agregar").PerformClick();
                });
                ElegirCliente(form, "Ana");

                Assert.Equal(new[] { "Yerba Mate", "Galletitas Dulces", "Remera (Talle L)", "Golosinas" }, Columna(form, "Producto"));
                // 3600 + 500 + 3000 + 750 = 7850.
                Assert.Equal($"$ {7850m:N2}", Total(form));
            }

            // A new window shows the same four lines, total and customer, so the cart outlives the
            // form that built it.
            using (var form = Open())
            {
                Assert.Equal(4, Columna(form, "Producto").Length);
                Assert.Equal($"$ {7850m:N2}", Total(form));
                Assert.Equal("Cliente: Ana Gómez", Ui.Find<Label>(form, "lblCliente").Text);

                // Taken before charging, so Ui.Printed only looks at PDFs written after this
                // point.
                var desde = DateTime.Now;
                // No box: a print error would show one.
                Assert.Empty(Ui.AnswerMessageBoxes(() => Cobrar(form, c =>
                {
                    // Paying 8000 on 7850 gives the 150 of change checked below.
                    Ui.Find<TextBox>(c, "txtPagaCon").Text = "8000";
                    Click(c, "btnConfirmar");
                })));
                Assert.Empty(Columna(form, "Producto"));
                Assert.Contains($"Vuelto: $ {150m:N2}", Ui.Find<Label>(form, "lblEstado").Text);

                // The profile's first sale, so ticket number 00000001.
                string ticket = Ui.Printed(desde, "Ticket: 00000001");
                foreach (string linea in new[] { "Cliente: Ana Gómez", "2 x Yerba Mate", $"$ {3600m:N2}", "1 x Remera (Talle L)", "3 x Golosinas", "TOTAL:", $"$ {7850m:N2}", "PAGO: EFECTIVO" })
                    Assert.Contains(linea, ticket);
            }

            using (var db = new AppDbContext())
            {
                var venta = db.Ventas.Include(v => v.Detalles).Single();
                Assert.Equal((1, "COMPLETADA", "admin", anaId, "Efectivo", 7850m, 1), (venta.NumeroFactura, venta.Estado, venta.Cajero, venta.ClienteId, venta.MetodoPago, venta.Total, venta.NumeroCaja));
                Assert.Equal(400m, venta.Detalles.Single(d => d.ProductoId == yerba.Id).DescuentoOferta);
                Assert.Null(venta.Detalles.Single(d => d.NombreProducto == "Golosinas").ProductoId);
                Assert.Equal(1, db.Configuraciones.First().UltimoNumeroTicket);
                // Each product started at 10: Yerba sold 2, Dulces 1, Remera 1. Talle L goes from
                // 3 to 2, and the other Galletitas product is untouched.
                Assert.Equal((8m, 9m, 9m), (db.Productos.Find(yerba.Id).StockActual, db.Productos.Find(dulces.Id).StockActual, db.Productos.Find(remera.Id).StockActual));
                Assert.Equal(2m, db.VariantesArticulo.Find(talleL).Stock);
                var mov = db.CajaMovimientos.Single();
                Assert.Equal(("Venta", 7850m, (int?)venta.Id), (mov.Tipo, mov.Monto, mov.VentaId));
            }
            // Charging clears the saved cart.
            Assert.Null(new CartService().LoadCart());
        }

        [Fact]
        public void UnknownCode_AndSellingWithRegisterClosed_Refused()
        {
            AddProducto("100", "Pan", 300m);
            using var form = Open();
            // An unknown code shows one box and adds nothing.
            Assert.Equal(new[] { "Producto no encontrado" }, Ui.AnswerMessageBoxes(() => Agregar(form, "999")));
            Assert.Empty(Columna(form, "Producto"));

            Agregar(form, "100");
            // No register was opened in this test, so charging is refused with one box. The cart
            // keeps its line and no sale is stored.
            Assert.Equal(new[] { "Caja Cerrada" }, Ui.AnswerMessageBoxes(() => Click(form, "btnCobrar")));
            Assert.Single(Columna(form, "Producto"));
            using var db = new AppDbContext();
            Assert.Empty(db.Ventas);
        }

        [Fact]
        public void CardWithSurcharge_CuentaCorrienteInInstalments_QrUnpaidAsksFirst()
        {
            // The printer is off for all three sales in this test.
            ImpresoraActiva(false);
            new CajaService().AbrirCaja(0m, "admin");
            AddProducto("100", "Aceite", 1000m);
            int anaId = AddCliente("Ana Gómez");
            using (var db = new AppDbContext())
            {
                // A 10% surcharge on card payments: 1000 becomes 1100 with a surcharge of 100.
                db.InteresesMetodosPago.Add(new InteresMetodoPago { MetodoPago = "Tarjeta", Porcentaje = 10m });
                db.Configuraciones.First().MPAccessTokenTest = "TEST-token";
                db.SaveChanges();
            }

            using var form = Open();
            Agregar(form, "100");
            Cobrar(form, c => { Click(c, "btnTarjeta"); Click(c, "btnConfirmar"); });

            Agregar(form, "100");
            ElegirCliente(form, "Ana");
            Cobrar(form, c =>
            {
                Click(c, "btnCuentaCorriente");
                // The instalment box is the one with a maximum of 48. Three instalments become
                // three account movements, numbered 1 to 3, for the same sale. Their balance is
                // 1000, with no surcharge.
                Ui.Find<Panel>(c, "panelMetodoPago").Controls.OfType<NumericUpDown>().Single(n => n.Maximum == 48).Value = 3;
                Click(c, "btnConfirmar");
            });

            Agregar(form, "100");
            var preguntas = new System.Collections.Generic.List<string>();
            // Confirming an unpaid QR sale asks with one "Pago Pendiente" box, answered with its
            // first button. The sale is still stored, as QR for 1000.
            Cobrar(form, c => { Click(c, "btnQR"); preguntas = Ui.AnswerMessageBoxes(() => Click(c, "btnConfirmar")); });
            Assert.Equal(new[] { "Pago Pendiente" }, preguntas);

            using var db2 = new AppDbContext();
            var ventas = db2.Ventas.OrderBy(v => v.Id).ToList();
            Assert.Equal(new[] { ("Tarjeta", 1100m, 100m), ("Cuenta Corriente", 1000m, 0m), ("QR", 1000m, 0m) }, ventas.Select(v => (v.MetodoPago, v.Total, v.Recargo)));
            Assert.Equal(anaId, ventas[1].ClienteId);
            Assert.Equal(1000m, new CuentaCorrienteService().GetSaldo(anaId));
            var cuotas = db2.MovimientosCuenta.Where(m => m.ClienteId == anaId).OrderBy(m => m.Id).ToList();
            Assert.Equal(new int?[] { 1, 2, 3 }, cuotas.Select(m => m.CuotaActual));
            Assert.All(cuotas, m => Assert.Equal((int?)ventas[1].Id, m.VentaId));
            // Neither the card, account nor QR sale left a cash movement.
            Assert.Empty(db2.CajaMovimientos);
        }

        [Fact]
        public void Quote_OfCurrentCart_IsPdf()
        {
            // Offer price 900: two units make 1800. With Arroz at 400, the total is 2200.
            AddProducto("100", "Aceite", 1000m, p => { p.OfertaActiva = true; p.PrecioOferta = 900m; });
            AddProducto("200", "Arroz", 400m);

            using var form = Open();
            Agregar(form, "100", 2);
            Agregar(form, "200");
            var desde = DateTime.Now.AddSeconds(-1);
            // One box, captioned "Presupuesto", once the PDF is written.
            Assert.Equal(new[] { "Presupuesto" }, Ui.AnswerMessageBoxes(() => Click(form, "btnPresupuesto")));

            // Written to the Documents folder, which Mono takes from $HOME (a temporary one under ./run.sh test).
            string path = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)).GetFiles("Presupuesto_*.pdf")
                .Where(f => f.LastWriteTime >= desde).Single().FullName;
            try
            {
                using var pdf = PdfDocument.Open(path);
                string text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                // No customer was chosen, so the quote is made out to "Consumidor Final".
                foreach (string shown in new[] { "Consumidor Final", "Aceite", $"$ {900m:N2}", $"$ {1800m:N2}", "Arroz", $"TOTAL: $ {2200m:N2}" })
                    Assert.Contains(shown, text);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void Prices_FollowTheLabel_OfferPercentAndFixedPricePromotions()
        {
            // LabelService: "OFERTA: $ 800", "LLEVÁ 3 u. CON 50% OFF", "LLEVÁ 2 u. POR $ 1500".
            AddProducto("1", "Oferta", 1000m, p => { p.OfertaActiva = true; p.PrecioOferta = 800m; });
            // Groups of 3 at 50% off. Four units make one group: half of 3 × 600 = 900 off, and
            // 2400 − 900 = 1500.
            AddProducto("2", "Promo Porcentaje", 600m, p => { p.TienePromocionCantidad = true; p.CantidadPromocion = 3; p.DatoPromocion = 50; p.TipoPromocion = "Porcentaje"; });
            // The offer price of 100 is active too, but the expected discounts follow only the
            // promotion of 2 units for 1500.
            AddProducto("3", "Promo Precio Fijo", 800m, p => { p.TienePromocionCantidad = true; p.CantidadPromocion = 2; p.DatoPromocion = 1500; p.TipoPromocion = "PrecioFijo"; p.OfertaActiva = true; p.PrecioOferta = 100m; });

            using var form = Open();
            Agregar(form, "1", 2);
            Agregar(form, "2", 4);
            Agregar(form, "3", 3);
            // 2 × (1000 − 800) = 400; one group of three at 600 gives 900; one pair gives 1600 −
            // 1500 = 100, with the third unit at 800.
            Assert.Equal(new[] { $"{400m:N2}", $"{900m:N2}", $"{100m:N2}" }, Columna(form, "Descuento"));
            // The same product again joins its line, and the groups are counted again.
            Agregar(form, "3", 2);
            // Five units of product 3 make two pairs: 4000 − 2 × 100 = 3800. 1600 + 1500 + 3800 =
            // 6900.
            Assert.Equal(new[] { $"{1600m:N2}", $"{1500m:N2}", $"{3800m:N2}" }, Columna(form, "Subtotal"));
            Assert.Equal($"$ {6900m:N2}", Total(form));
        }

        [Fact]
        public void SaleDetail_ReprintsTicket()
        {
            var p = AddProducto("100", "Aceite", 1000m);
            // Built in code rather than charged through the window. Totals are computed before
            // FinalizarVenta, and it is the profile's first sale, hence ticket 00000001.
            var venta = new Venta { MetodoPago = "Tarjeta", Detalles = { new VentaDetalle { ProductoId = p.Id, Codigo = "100", NombreProducto = "Aceite", Cantidad = 2, PrecioUnitario = 1000m, Subtotal = 2000m } } };
            var service = new VentaService();
            service.CalcularTotales(venta);
            service.FinalizarVenta(venta);

            var desde = DateTime.Now;
            using var form = new FormDetalleVenta(venta);
            form.Show();
            // The printer is left as the fresh database has it; no box means the reprint raised no
            // error.
            Assert.Empty(Ui.AnswerMessageBoxes(() => Click(form, "btnImprimir")));
            string ticket = Ui.Printed(desde, "Ticket: 00000001");
            Assert.Contains("2 x Aceite", ticket);
            // The payment method is printed in upper case.
            Assert.Contains("PAGO: TARJETA", ticket);
        }
    }
}
