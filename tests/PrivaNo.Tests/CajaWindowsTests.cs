/*
 * Drives the three cash-register windows (opening, manual movements, closing) through their
 * controls as the logged-in admin. Each test opens its form with Open, types into text boxes and
 * presses buttons through Click. Message boxes raised by a click are captured with
 * Ui.AnswerMessageBoxes, and the test compares the strings that call returns. The results are then
 * checked in what the form shows, in CajaService and AppDbContext, and in the printed closing
 * ticket. A register opened in one step is the session that the later steps and asserts read.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection are not run in parallel with each other.
    /// </summary>
    [Collection("Profile")]
    public class CajaWindowsTests : ProfileTest
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has admin logged in before any
        /// form opens. The asserts on "admin" as the opening user and on the ticket's user line
        /// depend on this login.
        /// </summary>
        public CajaWindowsTests()
        {
            new AuthService().Login("admin", "admin123");
        }

        /// <summary>
        /// The form is shown without a modal loop, so the test can keep setting its controls on the
        /// same thread. The caller disposes it.
        /// </summary>
        private static T Open<T>() where T : Form, new()
        {
            var form = new T();
            form.Show();
            return form;
        }

        /// <summary>
        /// Finds the button by name and raises its click, so the handler runs before the call
        /// returns.
        /// </summary>
        private static void Click(Control form, string button) => Ui.Find<Button>(form, button).PerformClick();

        [Fact]
        public void Apertura_OpensWithStartingAmount_SecondOpeningRefused()
        {
            using (var form = Open<FormAperturaCaja>())
            {
                Ui.Find<TextBox>(form, "txtSaldoInicial").Text = "1500";
                Assert.Equal(new[] { "Caja Abierta" }, Ui.AnswerMessageBoxes(() => Click(form, "btnAbrir")));
            }
            // The session read back through the service carries the typed 1500 and the logged-in
            // user.
            var sesion = new CajaService().GetSesionAbierta();
            Assert.Equal((1500m, "admin"), (sesion.SaldoInicial, sesion.UsuarioApertura));

            // A second opening while the first session is still open must be refused, with a
            // different message box.
            using (var form = Open<FormAperturaCaja>())
            {
                Ui.Find<TextBox>(form, "txtSaldoInicial").Text = "200";
                Assert.Equal(new[] { "Apertura de Caja" }, Ui.AnswerMessageBoxes(() => Click(form, "btnAbrir")));
            }
            using var db = new AppDbContext();
            // A single session row shows that the refused opening wrote nothing.
            Assert.Single(db.CajaSesiones);
        }

        [Fact]
        public void Movimientos_ManualIncomeAndExpense_ListedWithBalance()
        {
            // The register is opened through the service with 1000, so the form starts with an
            // open session.
            new CajaService().AbrirCaja(1000m, "admin");
            using var form = Open<FormMovimientosCaja>();
            // Fills the type, amount and description fields, then presses Registrar on the form
            // the test opened.
            void Registrar(string tipo, string monto, string descripcion)
            {
                Ui.Find<ComboBox>(form, "cmbTipo").Text = tipo;
                Ui.Find<TextBox>(form, "txtMonto").Text = monto;
                Ui.Find<TextBox>(form, "txtDescripcion").Text = descripcion;
                Click(form, "btnRegistrar");
            }
            Registrar("Ingreso", "300", "Cambio");
            Registrar("Egreso", "200", "Pago proveedor");
            // An empty description is refused with "Datos Requeridos". The two-row grid below
            // confirms that nothing was added.
            Assert.Equal(new[] { "Datos Requeridos" }, Ui.AnswerMessageBoxes(() => Registrar("Egreso", "50", "")));

            var grid = Ui.Find<DataGridView>(form, "dgvMovimientos");
            // The grid lists the newest movement first.
            Assert.Equal(new[] { "Pago proveedor", "Cambio" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Descripción"].Value));
            Assert.Equal($"Ingresos: $ {300m:N2}", Ui.Find<Label>(form, "lblIngresos").Text);
            Assert.Equal($"Egresos: $ {200m:N2}", Ui.Find<Label>(form, "lblEgresos").Text);
            // 1000 opening + 300 income − 200 expense = 1100. The expected text uses the current
            // culture's N2 format, as the label does.
            Assert.Equal($"Saldo en caja: $ {1100m:N2}", Ui.Find<Label>(form, "lblSaldo").Text);
        }

        [Fact]
        public void Cierre_CountedCash_ShowsDifference_PrintsTicket_ClosesSession()
        {
            var caja = new CajaService();
            caja.AbrirCaja(1000m, "admin");
            // The system balance becomes 1000 + 200 = 1200.
            caja.RegistrarMovimiento("Ingreso", 200m, "Cambio");

            using var form = Open<FormCierreCaja>();
            Ui.Find<TextBox>(form, "txtEfectivoContado").Text = "1150";
            Click(form, "btnCalcular");
            // Counted 1150 − system 1200 = −50, which is shown as a shortage.
            Assert.Equal($"Diferencia: $ {-50m:N2} (FALTA)", Ui.Find<Label>(form, "lblDiferencia").Text);

            // Taken before closing and passed to Ui.Printed together with the ticket heading, to
            // pick out the closing ticket printed from this point on.
            var desde = DateTime.Now;
            // Closing brings up a confirmation box and then a result box, in that order.
            Assert.Equal(new[] { "Cerrar Caja", "Cierre de Caja" }, Ui.AnswerMessageBoxes(() => Click(form, "btnCerrar")));
            Assert.False(caja.IsCajaAbierta());
            // Tuple literals are not allowed in expression trees. The query therefore projects an
            // anonymous type, and the tuple is built in memory after AsEnumerable. SaldoFinal
            // holds the counted cash, not the system balance.
            using (var db = new AppDbContext())
                Assert.Equal(("Cerrada", 1150m), db.CajaSesiones.Select(s => new { s.Estado, s.SaldoFinal }).AsEnumerable().Select(s => (s.Estado, s.SaldoFinal)).Single());

            string ticket = Ui.Printed(desde, "CIERRE DE CAJA");
            Assert.Contains("Usuario: admin", ticket);
            Assert.Contains("(FALTA)", ticket);
        }
    }
}
