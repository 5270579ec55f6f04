/*
 * Tests the payment dialog FormCobro for each way to pay: cash with change, card with a configured
 * surcharge, the customer account with instalments, interest and credit limit, and QR with payment
 * polling. Each test opens the dialog without a modal loop for a given total and clicks method
 * buttons. It then reads the dialog's result properties and DialogResult, which stays None when
 * confirming is refused. The QR test saves a test access token first and uses RunUntil to pump the
 * message loop while the dialog waits. PaymentClient.Register then records an approved payment
 * carrying the order's reference.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using MercadoPago.Client.Payment;
using MercadoPago.Resource.Payment;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class CobroTests : ProfileTest
    {
        /// <summary>
        /// clienteId is passed only for the customer-account test; the other tests leave it null.
        /// </summary>
        private static FormCobro Open(decimal total, int? clienteId = null)
        {
            var form = new FormCobro(total, clienteId);
            form.Show();
            return form;
        }

        private static void Click(Form form, string button) => Ui.Find<Button>(form, button).PerformClick();

        /// <summary>
        /// The label's text is the total currently due, including any surcharge or interest.
        /// </summary>
        private static string Total(Form form) => Ui.Find<Label>(form, "lblTotal").Text;

        /// <summary>Lets the dialog run (its timers, its awaited calls) until the condition holds or time is up.</summary>
        private static void RunUntil(Func<bool> condition, double seconds)
        {
            // The test thread owns the forms, so DoEvents processes their pending messages, such
            // as timer ticks and work posted back to the UI thread. The 20 ms sleep keeps the loop
            // from spinning. On timeout the method returns quietly and leaves the caller's assert
            // to fail.
            var reloj = Stopwatch.StartNew();
            while (!condition() && reloj.Elapsed.TotalSeconds < seconds) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
        }

        [Fact]
        public void Cash_GivesChange_AmountBelowTotalRefused()
        {
            // 1000 offered against 1150 due is refused with an "Error" box, and the dialog stays
            // open with DialogResult None.
            using var form = Open(1150m);
            Ui.Find<TextBox>(form, "txtPagaCon").Text = "1000";
            Assert.Equal(new[] { "Error" }, Ui.AnswerMessageBoxes(() => Click(form, "btnConfirmar")));
            Assert.Equal(DialogResult.None, form.DialogResult);

            Ui.Find<TextBox>(form, "txtPagaCon").Text = "2000";
            // The change, 2000 − 1150 = 850, is shown as soon as the amount is typed, before
            // confirming.
            Assert.Equal($"$ {850m:N2}", Ui.Find<Label>(form, "lblVuelto").Text);
            Click(form, "btnConfirmar");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(("Efectivo", 1150m, 850m), (form.MetodoPago, form.TotalFinal, form.Vuelto));
        }

        [Fact]
        public void Card_AddsConfiguredSurcharge_MethodWithoutOneDoesNot()
        {
            // A 15% rate for Tarjeta is saved before the dialog opens.
            using (var db = new AppDbContext())
            {
                db.InteresesMetodosPago.Add(new InteresMetodoPago { MetodoPago = "Tarjeta", Porcentaje = 15m });
                db.SaveChanges();
            }
            using var form = Open(1000m);
            Click(form, "btnTarjeta");
            // 1000 + 15% = 1150.
            Assert.Equal(1150m, form.TotalFinal);
            Assert.Equal($"$ {1150m:N2}", Total(form));
            // Débito has no configured rate, so switching to it brings the total back to 1000.
            Click(form, "btnDebito");
            Assert.Equal(1000m, form.TotalFinal);

            Click(form, "btnTarjeta");
            Click(form, "btnConfirmar");
            // Choosing the card again reapplies the rate, and confirming reports the 15% that was
            // applied.
            Assert.Equal(("Tarjeta", 1150m, 15m), (form.MetodoPago, form.TotalFinal, form.PorcentajeInteresAplicado));
        }

        [Fact]
        public void CuentaCorriente_InstalmentsAndInterest_RefusedPastCreditLimit()
        {
            int clienteId;
            using (var db = new AppDbContext())
            {
                // The 1050 credit limit lies between the two totals tried below.
                var cliente = new Cliente { Nombre = "Ana Gómez", LimiteCredito = 1050m };
                db.Clientes.Add(cliente);
                db.SaveChanges();
                clienteId = cliente.Id;
            }
            using var form = Open(1000m, clienteId);
            Click(form, "btnCuentaCorriente");
            // The instalment and interest fields are told apart by their Maximum values, 48 and
            // 1000, not by name.
            var campos = Ui.Find<Panel>(form, "panelMetodoPago").Controls.OfType<NumericUpDown>().ToList();
            var cuotas = campos.Single(n => n.Maximum == 48);
            var interes = campos.Single(n => n.Maximum == 1000);
            cuotas.Value = 3;
            interes.Value = 10;
            // 1000 + 10% = 1100, which is above the 1050 limit, so confirming shows "Crédito
            // Excedido" and the dialog stays open.
            Assert.Equal($"$ {1100m:N2}", Total(form));
            Assert.Equal(new[] { "Crédito Excedido" }, Ui.AnswerMessageBoxes(() => Click(form, "btnConfirmar")));
            Assert.Equal(DialogResult.None, form.DialogResult);

            // 5% gives exactly 1050, equal to the limit, and is accepted.
            interes.Value = 5;
            Click(form, "btnConfirmar");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(("Cuenta Corriente", 1050m, 3, 5m), (form.MetodoPago, form.TotalFinal, form.CuotasSeleccionadas, form.PorcentajeInteresAplicado));
        }

        [Fact]
        public void Qr_ShowsCode_UnpaidAsksBeforeConfirming_PaidConfirmsByItself()
        {
            using (var db = new AppDbContext())
            {
                // First() throws unless a configuration row exists. Saving a test token lets the
                // QR flow start.
                db.Configuraciones.First().MPAccessTokenTest = "TEST-token";
                db.SaveChanges();
            }
            using (var form = Open(500m))
            {
                Click(form, "btnQR");
                Assert.NotNull(Ui.Find<PictureBox>(form, "pbQR").Image);
                Assert.Equal("Esperando Pago...", Ui.Find<Label>(form, "lblEstadoQR").Text);
                // The wait ends early only if the dialog closes itself, which it must not do while
                // nothing is paid.
                RunUntil(() => form.DialogResult != DialogResult.None, 3.5); // one poll: nothing paid
                Assert.Equal((DialogResult.None, "Esperando Pago..."), (form.DialogResult, Ui.Find<Label>(form, "lblEstadoQR").Text));
                // Confirming an unpaid QR first asks through "Pago Pendiente". The answer given
                // lets the dialog close with OK.
                Assert.Equal(new[] { "Pago Pendiente" }, Ui.AnswerMessageBoxes(() => Click(form, "btnConfirmar")));
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }

            using (var form = Open(500m))
            {
                Click(form, "btnQR");
                // The customer pays the order the QR carries: its reference is the one the dialog polls.
                string referencia = (string)typeof(FormCobro).GetField("_mpExternalReference", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
                PaymentClient.Register(new Payment { Id = 1, Status = "approved", ExternalReference = referencia, TransactionAmount = 500m });
                // Up to 10 s for polling to find the approved payment. The dialog must then close
                // with OK by itself, without a confirm click.
                RunUntil(() => form.DialogResult == DialogResult.OK, 10);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal("QR", form.MetodoPago);
            }
        }
    }
}
