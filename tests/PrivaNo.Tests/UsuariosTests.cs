/*
 * Drives FormUsuarios and FormRecuperarPassword through their own controls, through the life of a
 * cashier account. An admin creates the account with a security question. The cashier logs in with
 * the "Cajero" role, resets a forgotten password through the answer, and can no longer log in once
 * the admin deactivates the account. After each step that touches the password, the stored hash is
 * read straight from the database.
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
    [Collection("Profile")]
    public class UsuariosTests : ProfileTest
    {
        public UsuariosTests()
        {
            // The admin account exists in the fresh database that ProfileTest creates. The login
            // sets AuthService.UsuarioActual, which the user forms act as.
            new AuthService().Login("admin", "admin123");
        }

        // Stored salted, not as the bare SHA-256 of the password.
        private static void AssertSalted(string usuario, string password)
        {
            using var db = new AppDbContext();
            string hash = db.Usuarios.Single(u => u.Username == usuario).PasswordHash;
            // Salted hashes carry the "pbkdf2$" prefix. Comparing with ComputeSha256Hash rules out
            // the plain, unsalted digest of the password.
            Assert.StartsWith("pbkdf2$", hash);
            Assert.NotEqual(AuthService.ComputeSha256Hash(password), hash);
        }

        [Fact]
        public void Cashier_CreatedWithQuestion_RecoversPassword_DeactivatedCannotEnter()
        {
            using (var frm = new FormUsuarios())
            {
                frm.Show();
                Ui.Find<TextBox>(frm, "txtUsername").Text = "ana";
                Ui.Find<TextBox>(frm, "txtNombre").Text = "Ana Cajera";
                Ui.Find<TextBox>(frm, "txtPassword").Text = "clave1";
                Ui.Find<ComboBox>(frm, "cmbRol").SelectedItem = "Cajero";
                Ui.Find<TextBox>(frm, "txtPregunta").Text = "¿Nombre de su primera mascota?";
                // Stored with spaces around it. Later "FIRULAIS" is accepted and "Michi" is not,
                // so the check is expected to trim the answer and ignore case.
                Ui.Find<TextBox>(frm, "txtRespuesta").Text = " Firulais ";
                Ui.Find<Button>(frm, "btnCrear").PerformClick();
                // The new user appears in the grid as soon as it is created, without reopening the
                // form.
                Assert.Contains(Ui.Find<DataGridView>(frm, "gridUsuarios").Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["Usuario"].Value == "ana");
            }
            AssertSalted("ana", "clave1");
            Assert.True(new AuthService().Login("ana", "clave1"));
            // Logging in as ana replaces the current user, which is why the admin login is
            // repeated further down.
            Assert.Equal("Cajero", AuthService.UsuarioActual.Rol);

            using (var rec = new FormRecuperarPassword())
            {
                rec.Show();
                Ui.Find<TextBox>(rec, "txtUsuario").Text = "ana";
                Ui.Find<Button>(rec, "btnBuscar").PerformClick();
                Assert.Equal("¿Nombre de su primera mascota?", Ui.Find<Label>(rec, "lblPregunta").Text);
                Ui.Find<TextBox>(rec, "txtRespuesta").Text = "Michi";
                // One box for each click: "Error" for a wrong answer, "Éxito" for the right one.
                Assert.Equal(new[] { "Error" }, Ui.AnswerMessageBoxes(Ui.Find<Button>(rec, "btnVerificar").PerformClick));
                Ui.Find<TextBox>(rec, "txtRespuesta").Text = "FIRULAIS";
                Assert.Equal(new[] { "Éxito" }, Ui.AnswerMessageBoxes(Ui.Find<Button>(rec, "btnVerificar").PerformClick));
                Ui.Find<TextBox>(rec, "txtNewPass").Text = "nueva2";
                // The captions are not checked here; the new password is proved below through the
                // stored hash and the login.
                Ui.AnswerMessageBoxes(Ui.Find<Button>(rec, "btnGuardar").PerformClick);
            }
            AssertSalted("ana", "nueva2");
            Assert.False(new AuthService().Login("ana", "clave1"));
            Assert.True(new AuthService().Login("ana", "nueva2"));

            new AuthService().Login("admin", "admin123");
            using (var frm = new FormUsuarios())
            {
                frm.Show();
                var grid = Ui.Find<DataGridView>(frm, "gridUsuarios");
                // Setting CurrentCell selects ana's row, and the form loads her details into the
                // fields, as the next line checks.
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["Usuario"].Value == "ana").Cells["Usuario"];
                Assert.Equal("Ana Cajera", Ui.Find<TextBox>(frm, "txtNombre").Text);
                Ui.Find<Button>(frm, "btnActivar").PerformClick();
            }
            // After the click, her right password no longer logs her in.
            Assert.False(new AuthService().Login("ana", "nueva2"));
        }
    }
}
