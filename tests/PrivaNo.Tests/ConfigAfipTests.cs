using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Forms;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class ConfigAfipTests : ProfileTest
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
    }
}
