/*
 * Drives the AFIP windows through their controls: the settings form, the invoice form, the voucher
 * query and the billing menu. These run against the local AFIP server started for the tests. The
 * tests set the static `AfipConfig` directly and sometimes open their own session, either to learn
 * which number the next invoice will get or to issue an invoice for a window to find. Long
 * operations are clicked through `RunUntil`, which waits until a button enables again or a file
 * appears. The tests check error handling by pointing `PRIVANO_AFIP_URL` at an address where
 * requests fail, and restore it in `finally`.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Services;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class AfipVentanasTests : ProfileTest
    {
        [Fact]
        public void Settings_SavedAndReadBack_ShortCuitRefused()
        {
            // A session left over from earlier, which saving new settings must clear; the
            // assertion after the form checks that the token is null.
            AfipConfig.Token = "sesión vieja";
            using (var form = new FormConfigAfip())
            {
                form.Show();
                // A CUIT with too few digits is refused with a validation message, and nothing is
                // saved.
                Ctl<TextBox>(form, "txtCuit").Text = "20-1234567";
                using (var modal = new Modal(Ok))
                {
                    Click(form, "btnGuardar");
                    Assert.StartsWith("Validación", modal.Seen.Single());
                }
                // Dashes are stripped on save, so the value is stored as 20123456786.
                Ctl<TextBox>(form, "txtCuit").Text = "20-12345678-6";
                Ctl<TextBox>(form, "txtAccessToken").Text = "token-de-prueba";
                Ctl<CheckBox>(form, "chkProduccion").Checked = true;
                // The help button opens `FormInstructivosAfip` modally; the handler checks its
                // type and closes it.
                using (new Modal(f => { Assert.IsType<FormInstructivosAfip>(f); f.Close(); }))
                    Click(form, "btnInstructivo");
                using (new Modal(Ok)) Click(form, "btnGuardar");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal(("20123456786", "token-de-prueba", true, null), (AfipConfig.Cuit, AfipConfig.AccessToken, AfipConfig.IsProduction, AfipConfig.Token));

            // A new form reads the saved values back into its fields.
            using (var form = new FormConfigAfip())
            {
                Assert.Equal("20123456786", Ctl<TextBox>(form, "txtCuit").Text);
                Assert.Equal("token-de-prueba", Ctl<TextBox>(form, "txtAccessToken").Text);
                Assert.True(Ctl<CheckBox>(form, "chkProduccion").Checked);
            }
        }

        [Fact]
        public void Invoice_LookupBAndC_NextNumbersAndPdf_ConsultedAndPrinted_NoServerShowsTheError()
        {
            const string cuit = "20000000001";
            AfipConfig.Cuit = cuit;
            AfipConfig.IsProduction = false;
            AfipConfig.AccessToken = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_AFIP_TOKEN") ?? "privano-afip-token";
            (AfipConfig.Token, AfipConfig.Sign) = (null, null); // the window opens its own session
            // `Task.Run` moves the async call off the UI thread before the test blocks on
            // `Result`.
            var (token, sign, _) = Task.Run(() => new AfipAuthService { AccessToken = AfipConfig.AccessToken }.GetTokenAsync(cuit)).Result;
            // Reads the last issued number of a voucher type, so the test knows which number and
            // PDF name the window's next invoice will get.
            long Ultimo(int tipo) => Task.Run(() => new AfipConsultService().ObtenerUltimoComprobanteAsync(token, sign, cuit, tipo, 1)).Result.ultimoNro;
            string docs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments); // $HOME under Mono

            using var form = new FormGenerarFactura();
            form.Show();
            var buscar = Ctl<Button>(form, "btnBuscarCuit");
            Ctl<TextBox>(form, "txtDocNro").Text = "30-71234567-1";
            // The lookup is asynchronous; the button enables again once it ends.
            RunUntil(buscar.PerformClick, () => buscar.Enabled);
            Assert.Equal("DISTRIBUIDORA DEL SUR S.A.", Ctl<TextBox>(form, "txtNombreCliente").Text);
            Assert.StartsWith("AV. RIVADAVIA 4520, CABALLITO", Ctl<TextBox>(form, "txtDomicilio").Text);
            Assert.Equal(1, Ctl<ComboBox>(form, "cmbTipoComprobante").SelectedIndex); // A for a registered taxpayer
            Ctl<TextBox>(form, "txtDocNro").Text = "20-11111111-2";
            using (var modal = new Modal(Ok))
            {
                RunUntil(buscar.PerformClick, () => buscar.Enabled);
                Assert.Contains("No existe persona con ese Id: 20111111112", modal.Seen.Single());
            }
            // A registered taxpayer looked up, then another CUIT typed: the C invoice below does
            // not carry the first one's VAT condition.
            Ctl<TextBox>(form, "txtDocNro").Text = "30-71234567-1";
            RunUntil(buscar.PerformClick, () => buscar.Enabled);
            // The second CUIT is only typed, not looked up.
            Ctl<TextBox>(form, "txtDocNro").Text = "20-28765432-5";

            var generar = Ctl<Button>(form, "btnGenerar");
            (long nro, string cae) = (0, null);
            // Each entry holds the combo index, the letter used in the PDF's name and the AFIP
            // voucher type.
            foreach (var (indice, letra, tipo) in new[] { (0, "B", 6), (2, "C", 11) })
            {
                nro = Ultimo(tipo) + 1;
                // The PDF is written to Documents as `Factura_{letter}_{number}.pdf`, so its path
                // is known before the click.
                string pdf = Path.Combine(docs, $"Factura_{letra}_{nro}.pdf");
                Ctl<ComboBox>(form, "cmbTipoComprobante").SelectedIndex = indice;
                Ctl<TextBox>(form, "txtMonto").Text = "1210";
                // "Yes" to the PDF; after it, the window asks the desktop to open it (under Mono,
                // with no viewer, that fails with a message).
                var cajas = AnswerMessageBoxes(() => RunUntil(generar.PerformClick, () => System.IO.File.Exists(pdf)));
                // Only the first two captions are checked, because a later box may report that the
                // PDF could not be opened.
                Assert.Equal(new[] { "Éxito", "PDF Generado" }, cajas.Take(2));
                // The CAE is read from the result text as the 14 digits after "CAE: ".
                cae = Regex.Match(Ctl<RichTextBox>(form, "txtResultados").Text, "CAE: ([0-9]{14})").Groups[1].Value;
                Assert.Contains("CAE: " + cae, PdfTests.Read(pdf).Text);
                // Deleting the file matters: the reprint later writes the same C file name, and
                // the check there then reads a new file.
                System.IO.File.Delete(pdf);
            }

            var (consultada, _) = Task.Run(() => new AfipConsultService().ConsultarComprobanteAsync(token, sign, cuit, 11, 1, nro)).Result;
            // The C invoice was issued after the second CUIT was typed, and carries receiver
            // condition 5.
            Assert.Equal(5, (int)((Newtonsoft.Json.Linq.JObject)consultada)["FECompConsultarResult"]["ResultGet"]["CondicionIvaReceptorId"]);

            // An amount with a decimal comma on a machine whose culture uses a period is refused.
            var cultura = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under en-US a comma is not the decimal separator, so "1210,50" does not parse as an
            // amount. The culture is restored in `finally`.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            Ctl<TextBox>(form, "txtMonto").Text = "1210,50";
            try { Assert.Equal(new[] { "Error" }, AnswerMessageBoxes(generar.PerformClick)); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = cultura; }
            // The result text still shows the earlier C invoice, so no new invoice was issued.
            Assert.StartsWith("✅ Factura C", Ctl<RichTextBox>(form, "txtResultados").Text); // nothing issued

            // The C invoice, consulted by its number and printed again.
            using (var consulta = new FormConsultarComprobantes())
            {
                consulta.Show();
                // Index 2 is the C invoice here as well.
                Ctl<ComboBox>(consulta, "cmbTipoFactura").SelectedIndex = 2;
                // The same number in both bounds gives a single row.
                Ctl<TextBox>(consulta, "txtDesde").Text = Ctl<TextBox>(consulta, "txtHasta").Text = nro.ToString();
                var consultar = Ctl<Button>(consulta, "btnConsultar");
                RunUntil(consultar.PerformClick, () => consultar.Enabled);
                var grid = Ctl<DataGridView>(consulta, "dgvComprobantes");
                Assert.Equal(cae, grid.Rows.Cast<DataGridViewRow>().Single().Cells["CAE"].Value);
                // A row is selected first, so printing has an invoice to print.
                Seleccionar(grid, 0);
                AnswerMessageBoxes(() => Click(consulta, "btnImprimir"));
                string pdf = Path.Combine(docs, $"Factura_C_{nro}.pdf");
                Assert.Contains("CAE: " + cae, PdfTests.Read(pdf).Text);
                System.IO.File.Delete(pdf);
            }

            // In production with no session yet, the window opens one there and the invoice is authorised.
            AfipConfig.IsProduction = true;
            (AfipConfig.Token, AfipConfig.Sign) = (null, null);
            Ctl<ComboBox>(form, "cmbTipoComprobante").SelectedIndex = 0;
            Ctl<TextBox>(form, "txtMonto").Text = "100";
            // The PDF question is answered No, and the wait ends when the result text shows the
            // new B invoice.
            try { using (new Modal(Answer(DialogResult.No))) RunUntil(generar.PerformClick, () => Ctl<RichTextBox>(form, "txtResultados").Text.StartsWith("✅ Factura B")); }
            finally { AfipConfig.IsProduction = false; }
            Assert.StartsWith("✅ Factura B", Ctl<RichTextBox>(form, "txtResultados").Text);

            string url = Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL");
            // Requests to this address fail, so the window's error path runs; the real URL is
            // restored in `finally`.
            Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", "http://127.0.0.1:9");
            try { using (new Modal(Ok)) RunUntil(generar.PerformClick, () => generar.Enabled); }
            finally { Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", url); }
            Assert.StartsWith("Error al generar factura:", Ctl<RichTextBox>(form, "txtResultados").Text);
            // The failure happens at the first server call, which reads the last voucher number.
            Assert.Contains("No se pudo obtener el último comprobante", Ctl<RichTextBox>(form, "txtResultados").Text);
        }

        [Fact]
        public void Vouchers_LastTenFromTheServer_AndNoServerShowsTheError()
        {
            // A session as Form1 opens at start, and one invoice to find.
            AfipConfig.Cuit = "20000000001";
            AfipConfig.IsProduction = false;
            AfipConfig.AccessToken = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_AFIP_TOKEN") ?? "privano-afip-token";
            var (token, sign, _) = Task.Run(() => new AfipAuthService { AccessToken = AfipConfig.AccessToken }.GetTokenAsync(AfipConfig.Cuit)).Result;
            (AfipConfig.Token, AfipConfig.Sign) = (token, sign);
            // Issues one B invoice (type 6) for 1210, which should then be the last row in the
            // window.
            var (cae, _, error) = Task.Run(() => new AfipBillingService().GenerarFacturaAsync(token, sign, AfipConfig.Cuit, 99, 0, 1210.0, 6, 5)).Result;
            Assert.Null(error);

            using var menu = new FormFacturacionArca();
            menu.Show();
            string url = Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL");
            // `Modal` is given two handlers, used in order. The first drives the vouchers window,
            // which opens modally from the menu. The second answers OK to the error box.
            using (var modal = new Modal(f =>
            {
                var grid = Ctl<DataGridView>(f, "dgvComprobantes");
                RunUntil(() => Click(f, "btnUltimo"), () => Ctl<Button>(f, "btnUltimo").Enabled);
                // The grid's blank new-entry row is skipped.
                var ultimo = grid.Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                Assert.Equal((cae, 1210.0, "B"), (ultimo.Cells["CAE"].Value, ultimo.Cells["Total"].Value, ultimo.Cells["Tipo"].Value));

                // The URL is broken while the window is still open, so the second load fails
                // inside it.
                Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", "http://127.0.0.1:9");
                RunUntil(() => Click(f, "btnUltimo"), () => Ctl<Button>(f, "btnUltimo").Enabled);
                f.Close();
            }, Ok))
            {
                try { Click(menu, "btnConsultarComprobantes"); }
                finally { Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", url); }
                // `Seen[1]` is the error box, which comes after the vouchers window itself.
                Assert.StartsWith("Error: Error: Excepción:", modal.Seen[1]);
            }
        }
    }
}
