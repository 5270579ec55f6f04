using System;
using System.Linq;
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
            AfipConfig.Token = "sesión vieja";
            using (var form = new FormConfigAfip())
            {
                form.Show();
                Ctl<TextBox>(form, "txtCuit").Text = "20-1234567";
                using (var modal = new Modal(Ok))
                {
                    Click(form, "btnGuardar");
                    Assert.StartsWith("Validación", modal.Seen.Single());
                }
                Ctl<TextBox>(form, "txtCuit").Text = "20-12345678-6";
                Ctl<TextBox>(form, "txtAccessToken").Text = "token-de-prueba";
                Ctl<CheckBox>(form, "chkProduccion").Checked = true;
                Ctl<NumericUpDown>(form, "numPuntoVenta").Value = 3;
                using (new Modal(f => { Assert.IsType<FormInstructivosAfip>(f); f.Close(); }))
                    Click(form, "btnInstructivo");
                using (new Modal(Ok)) Click(form, "btnGuardar");
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            Assert.Equal(("20123456786", "token-de-prueba", true, null), (AfipConfig.Cuit, AfipConfig.AccessToken, AfipConfig.IsProduction, AfipConfig.Token));

            using (var form = new FormConfigAfip())
            {
                Assert.Equal("20123456786", Ctl<TextBox>(form, "txtCuit").Text);
                Assert.Equal("token-de-prueba", Ctl<TextBox>(form, "txtAccessToken").Text);
                Assert.True(Ctl<CheckBox>(form, "chkProduccion").Checked);
                Assert.Equal(3m, Ctl<NumericUpDown>(form, "numPuntoVenta").Value);
            }
            using var db = new AppDbContext();
            Assert.Equal(3, db.Configuraciones.Single().AfipPuntoVenta);
        }

        [Fact]
        public void Vouchers_LastTenFromTheServer_AndNoServerShowsTheError()
        {
            // A session as Form1 opens at start, and one invoice to find.
            AfipConfig.Cuit = "20000000001";
            AfipConfig.AccessToken = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_AFIP_TOKEN") ?? "privano-afip-token";
            var (token, sign, _) = Task.Run(() => new AfipAuthService { AccessToken = AfipConfig.AccessToken }.GetTokenAsync(AfipConfig.Cuit)).Result;
            (AfipConfig.Token, AfipConfig.Sign) = (token, sign);
            var (cae, _, error) = Task.Run(() => new AfipBillingService().GenerarFacturaAsync(token, sign, AfipConfig.Cuit, 99, 0, 1210.0, 6, 5)).Result;
            Assert.Null(error);

            using var menu = new FormFacturacionArca();
            menu.Show();
            string url = Environment.GetEnvironmentVariable("PRIVANO_AFIP_URL");
            using (var modal = new Modal(f =>
            {
                var grid = Ctl<DataGridView>(f, "dgvComprobantes");
                RunUntil(() => Click(f, "btnUltimo"), () => Ctl<Button>(f, "btnUltimo").Enabled);
                var ultimo = grid.Rows.Cast<DataGridViewRow>().Last(r => !r.IsNewRow);
                Assert.Equal((cae, 1210.0, "B"), (ultimo.Cells["CAE"].Value, ultimo.Cells["Total"].Value, ultimo.Cells["Tipo"].Value));

                Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", "http://127.0.0.1:9");
                RunUntil(() => Click(f, "btnUltimo"), () => Ctl<Button>(f, "btnUltimo").Enabled);
                f.Close();
            }, Ok))
            {
                try { Click(menu, "btnConsultarComprobantes"); }
                finally { Environment.SetEnvironmentVariable("PRIVANO_AFIP_URL", url); }
                Assert.StartsWith("Error: Error: Excepción:", modal.Seen[1]);
            }
        }
    }
}
