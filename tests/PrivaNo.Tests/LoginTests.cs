/*
 * Drives FormLogin and FormActivacion directly by filling their fields and clicking their buttons.
 * The tests check what a login writes to AuthService's static user and to the local config's
 * remembered name and token. They also check that a wrong, empty or made-up input is refused with
 * one message box and changes none of that state.
 */
using System;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class LoginTests : ProfileTest
    {
        public LoginTests()
        {
            // The signed-in user is static, so each test starts logged out.
            new AuthService().Logout();
        }

        /// <summary>
        /// Shows the window and fills the three fields but does not click; each test clicks and
        /// then checks the result.
        /// </summary>
        private static FormLogin Login(string usuario, string password, bool recordar)
        {
            var login = new FormLogin();
            login.Show();
            Ui.Find<TextBox>(login, "txtUsuario").Text = usuario;
            Ui.Find<TextBox>(login, "txtPassword").Text = password;
            Ui.Find<CheckBox>(login, "chkRecordar").Checked = recordar;
            return login;
        }

        [Fact]
        public void Login_AdminEnters_RememberMeKeptForNextStartUntilUnticked()
        {
            using (var login = Login("admin", "admin123", true))
            {
                Ui.Find<Button>(login, "btnIngresar").PerformClick();
                // A DialogResult of OK is how the login window reports success to whoever opened
                // it.
                Assert.Equal(DialogResult.OK, login.DialogResult);
            }
            Assert.Equal("admin", AuthService.UsuarioActual.Username);
            var config = new LocalConfigService().LoadConfig();
            Assert.Equal("admin", config.RememberedUsername);
            // The next start enters with the proof the login wrote, not with the bare name.
            Assert.True(new AuthService().ForceLogin("admin", config.RememberedToken));
            // An empty token is refused, so the remembered name alone does not sign anyone in.
            Assert.False(new AuthService().ForceLogin("admin", ""));

            using (var login = Login("admin", "admin123", false))
            {
                Ui.Find<Button>(login, "btnIngresar").PerformClick();
                Assert.Equal(DialogResult.OK, login.DialogResult);
            }
            // Logging in again with remember-me unticked clears the stored name to an empty
            // string.
            Assert.Equal("", new LocalConfigService().LoadConfig().RememberedUsername);
        }

        [Fact]
        public void Login_WrongPasswordAndEmptyField_Refused()
        {
            using var login = Login("admin", "admin", true);
            var btn = Ui.Find<Button>(login, "btnIngresar");
            // AnswerMessageBoxes returns the title of every box shown during the click; a wrong
            // password gives exactly one.
            Assert.Equal(new[] { "Acceso Denegado" }, Ui.AnswerMessageBoxes(btn.PerformClick));

            Ui.Find<TextBox>(login, "txtPassword").Text = "";
            // An empty password is caught before any credential check, with its own title.
            Assert.Equal(new[] { "Datos Requeridos" }, Ui.AnswerMessageBoxes(btn.PerformClick));

            // Neither refused attempt signs in a user or stores a name.
            Assert.NotEqual(DialogResult.OK, login.DialogResult);
            Assert.Null(AuthService.UsuarioActual);
            Assert.Equal("", new LocalConfigService().LoadConfig().RememberedUsername);
        }

        [Fact]
        public void LicenceDialog_RefusesEmptyAndMadeUpKey()
        {
            using var dialog = new FormActivacion();
            dialog.Show();
            var btn = Ui.Find<Button>(dialog, "btnActivar");
            // An empty key is refused before any check of its content.
            Assert.Equal(new[] { "Clave Requerida" }, Ui.AnswerMessageBoxes(btn.PerformClick));

            Ui.Find<TextBox>(dialog, "txtLicencia").Text = "ABCD-1234-EFGH-5678";
            // A key in the usual four-group shape but not issued is refused, and the dialog stays
            // unactivated.
            Assert.Equal(new[] { "Error de Activación" }, Ui.AnswerMessageBoxes(btn.PerformClick));
            Assert.False(dialog.LicenseActivated);
            Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
        }
    }
}
