/*
 * Drives the settings window FormConfig through its controls. It checks that what one window saves
 * is read back by a second window, by FormCobro, by LocalConfigService and by the configuration
 * row in the database. The MercadoPago section is exercised in order: user-id lookup with a
 * missing, a wrong and a valid token, then creating and searching for a point of sale, showing its
 * QR, and saving fixed-QR mode. A FormCobro afterwards syncs its order to that point of sale.
 * ClickMp waits on panelMp before the test reads any result from that section. A last test checks
 * that the admin-tools button opens its window.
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
    /// FormConfig driven through its controls; the MercadoPago set-up runs against the stand-in
    /// server that ./run.sh test starts (PRIVANO_MP_URL).
    /// </summary>
    [Collection("Profile")]
    public class ConfigTests : ProfileTest
    {
        private static FormConfig Open()
        {
            var form = new FormConfig();
            form.Show();
            return form;
        }

        /// <summary>
        /// Ui.Find locates the control by name.
        /// </summary>
        private static T Get<T>(Form form, string name) where T : Control => Ui.Find<T>(form, name);

        /// <summary>
        /// Surcharge fields are named "nudRecargo" plus the method name, e.g. nudRecargoTarjeta.
        /// </summary>
        private static void SetRecargo(Form form, string metodo, decimal valor) => Get<NumericUpDown>(form, "nudRecargo" + metodo).Value = valor;

        /// <summary>
        /// Opens a new FormCobro, which reads the rates saved at that moment. Clicking Tarjeta
        /// applies the card rate, and TotalFinal returns the result, e.g. 1000 at 12% gives 1120.
        /// </summary>
        private static decimal CobroConTarjeta(decimal total)
        {
            using var cobro = new FormCobro(total);
            cobro.Show();
            Get<Button>(cobro, "btnTarjeta").PerformClick();
            return cobro.TotalFinal;
        }

        /// <summary>Clicks a MercadoPago button and lets its call finish (the section is disabled meanwhile).</summary>
        private static void ClickMp(Form form, string button) =>
            Ui.RunUntil(Get<Button>(form, button).PerformClick, () => Get<Panel>(form, "panelMp").Enabled);

        [Fact]
        public void Settings_SavedAndReadBack_SurchargeAppliedByCobro_EmptyNameRefused()
        {
            using (var form = Open())
            {
                // A name of only spaces counts as empty and is refused with "Datos Requeridos".
                Get<TextBox>(form, "txtNombreNegocio").Text = "  ";
                Assert.Equal(new[] { "Datos Requeridos" }, Ui.AnswerMessageBoxes(Get<Button>(form, "btnGuardar").PerformClick));

                Get<TextBox>(form, "txtNombreNegocio").Text = "Almacén Don Pepe";
                Get<TextBox>(form, "txtDireccion").Text = "San Martín 123";
                Get<TextBox>(form, "txtCuit").Text = "20-12345678-9";
                Get<TextBox>(form, "txtTelefono").Text = "11 4444-5555";
                // The width is picked as the list's text "80", while the database row stores the
                // number 80.
                Get<ComboBox>(form, "cmbAnchoTicket").SelectedItem = "80";
                Get<CheckBox>(form, "chkImpresoraActiva").Checked = false;
                Get<ComboBox>(form, "cmbImpresora").Text = "PDF";
                SetRecargo(form, "Tarjeta", 12m);
                SetRecargo(form, "QR", 5m);
                Get<TextBox>(form, "txtMpTokenTest").Text = "TEST-123";
                Get<TextBox>(form, "txtMpTokenProd").Text = "APP_USR-456";
                Get<CheckBox>(form, "chkMpProduccion").Checked = true;
                Get<CheckBox>(form, "chkMpQrFijo").Checked = true;
                // Saving every field brings up exactly one box, "Éxito".
                Assert.Equal(new[] { "Éxito" }, Ui.AnswerMessageBoxes(Get<Button>(form, "btnGuardar").PerformClick));
            }

            // A second window must show every value the first window saved.
            using (var form = Open())
            {
                Assert.Equal("Almacén Don Pepe", Get<TextBox>(form, "txtNombreNegocio").Text);
                Assert.Equal("San Martín 123", Get<TextBox>(form, "txtDireccion").Text);
                Assert.Equal("20-12345678-9", Get<TextBox>(form, "txtCuit").Text);
                Assert.Equal("11 4444-5555", Get<TextBox>(form, "txtTelefono").Text);
                Assert.Equal("80", Get<ComboBox>(form, "cmbAnchoTicket").Text);
                Assert.False(Get<CheckBox>(form, "chkImpresoraActiva").Checked);
                Assert.Equal("PDF", Get<ComboBox>(form, "cmbImpresora").Text);
                Assert.Equal(12m, Get<NumericUpDown>(form, "nudRecargoTarjeta").Value);
                Assert.Equal(5m, Get<NumericUpDown>(form, "nudRecargoQR").Value);
                Assert.Equal(("TEST-123", "APP_USR-456"), (Get<TextBox>(form, "txtMpTokenTest").Text, Get<TextBox>(form, "txtMpTokenProd").Text));
                Assert.True(Get<CheckBox>(form, "chkMpProduccion").Checked && Get<CheckBox>(form, "chkMpQrFijo").Checked);
                // The 12% saved by the first window already applies: 1000 → 1120.
                Assert.Equal(1120m, CobroConTarjeta(1000m));

                SetRecargo(form, "Tarjeta", 8m);
                // The save's message boxes are answered, but their text is not checked here.
                Ui.AnswerMessageBoxes(Get<Button>(form, "btnGuardar").PerformClick);
            }
            // 1000 + 8% = 1080, so a new FormCobro picks up the rate saved a moment earlier.
            Assert.Equal(1080m, CobroConTarjeta(1000m));
            // The printer choice is read back through LocalConfigService. The other fields are
            // checked in configuration row 1.
            Assert.Equal("PDF", new LocalConfigService().LoadConfig().ImpresoraTicket);
            using (var db = new AppDbContext())
            {
                var config = db.Configuraciones.Find(1);
                Assert.Equal(("Almacén Don Pepe", 80, false), (config.NombreNegocio, config.AnchoTicket, config.ImpresoraActiva));
                Assert.Equal(("APP_USR-456", true), (config.MPAccessTokenProd, config.MPIsProduction));
            }
        }

        [Fact]
        public void MercadoPago_PosSetUp_ThenCobroSendsOrderToFixedQr()
        {
            // PRIVANO_MP_URL must point at the local server that ./run.sh test starts. Without it
            // the test stops at once with this message instead of a connection error.
            string url = Environment.GetEnvironmentVariable("PRIVANO_MP_URL");
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("PRIVANO_MP_URL no apunta al servidor local: ejecute ./run.sh test");

            using (var form = Open())
            {
                // With no token typed, the user-id lookup is refused as missing data.
                Assert.Equal(new[] { "Datos Requeridos" }, Ui.AnswerMessageBoxes(() => ClickMp(form, "btnMpUserId")));
                Get<TextBox>(form, "txtMpTokenTest").Text = "TEST-token-equivocado";
                // A wrong token brings up a single "Error de Conexión" box.
                Assert.Equal(new[] { "Error de Conexión" }, Ui.AnswerMessageBoxes(() => ClickMp(form, "btnMpUserId")));

                // The token and user id the local server accepts can be set through environment
                // variables. The fallbacks are the values used when those variables are unset.
                Get<TextBox>(form, "txtMpTokenTest").Text = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_MP_TOKEN") ?? "TEST-privano-mp-token";
                ClickMp(form, "btnMpUserId");
                Assert.Equal(Environment.GetEnvironmentVariable("PRIVANO_SERVERS_MP_USER") ?? "100200300", Get<TextBox>(form, "txtMpUserId").Text);

                ClickMp(form, "btnMpCrearPos");
                // The created id is kept so it can be found again in the search results.
                string pos = Get<TextBox>(form, "txtMpPosId").Text;
                Assert.StartsWith("NEXUSPOS", pos);

                // The id is cleared, so that choosing from the search results is what fills it
                // back in.
                Get<TextBox>(form, "txtMpPosId").Clear();
                ClickMp(form, "btnMpBuscarPos");
                var cajas = Get<ComboBox>(form, "cmbMpPos");
                // Each search result is a string whose part after "|" ends in the point-of-sale
                // id. Single fails if the created point of sale is missing or listed twice.
                cajas.SelectedItem = cajas.Items.Cast<string>().Single(c => c.EndsWith("|" + pos));
                Assert.Equal(pos, Get<TextBox>(form, "txtMpPosId").Text);

                ClickMp(form, "btnMpVerQr");
                Assert.NotNull(Get<PictureBox>(form, "pbMpQr").Image);

                // Fixed-QR mode is saved, so the FormCobro below sends its order to this point of
                // sale's fixed QR.
                Get<CheckBox>(form, "chkMpQrFijo").Checked = true;
                Ui.AnswerMessageBoxes(Get<Button>(form, "btnGuardar").PerformClick);
            }

            using var cobro = new FormCobro(250m);
            cobro.Show();
            // Clicks QR and waits until the status label reports the sync with the point of sale.
            Ui.RunUntil(Get<Button>(cobro, "btnQR").PerformClick, () => Get<Label>(cobro, "lblEstadoQR").Text.StartsWith("POS"));
            Assert.Equal("POS Sincronizado OK. Esperando pago...", Get<Label>(cobro, "lblEstadoQR").Text);

            // Cash chosen while the order is on its way: nothing polls for the QR payment.
            using var efectivo = new FormCobro(250m);
            efectivo.Show();
            // QR and then cash are clicked in the same pass. When the order call finishes, the
            // label still reports the sync, but the method must stay Efectivo and the verification
            // timer must stay off.
            Ui.RunUntil(() => { Get<Button>(efectivo, "btnQR").PerformClick(); Get<Button>(efectivo, "btnEfectivo").PerformClick(); },
                () => Get<Label>(efectivo, "lblEstadoQR").Text.StartsWith("POS"));
            Assert.Equal(("Efectivo", false), (efectivo.MetodoPago, Ui.Ctl<Timer>(efectivo, "tmrVerificacion").Enabled));
        }

        [Fact]
        public void AdminTools_OpenFromConfig()
        {
            bool abierta = false;
            // The test depends on the click running its own message loop while the tools window is
            // open. This WinForms timer ticks inside that loop, records whether the window is
            // visible and closes it so the click can return.
            using var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var tools in Application.OpenForms.OfType<FormAdminTools>().ToList())
                {
                    abierta = tools.Visible;
                    tools.Close();
                }
            };
            timer.Start();
            using var form = Open();
            Get<Button>(form, "btnAdminTools").PerformClick();
            Assert.True(abierta);
        }
    }
}
