/*
 * Starts the real program through its assembly entry point and drives the main window's menu, each
 * test working in a TestProfile. InicioTests runs Program.Main and answers each dialog in turn
 * through a Modal queue: the demo notice, the login, and the warning on logging out with the
 * register open. MenuTests signs in with AuthService and builds Form1 itself, then reads the
 * desktop panel's Tag to see which window each button opened. The signed-in user is the static
 * AuthService.UsuarioActual, so it carries over between tests unless a test logs out first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PrivaNo.Services;
using Xunit;
using static PrivaNo.Tests.Ui;

namespace PrivaNo.Tests
{
    /// <summary>The start (Program.Main itself) and the main window's menu.</summary>
    [Collection("Profile")]
    public class InicioTests : IDisposable
    {
        /// <summary>
        /// The profile whose DataFolder the assertions below check for the config file and the
        /// database file; it is disposed in Dispose.
        /// </summary>
        private readonly TestProfile _profile = new TestProfile();
        /// <summary>
        /// Read before the constructor clears the variable, so Dispose can put the same value back
        /// for later tests.
        /// </summary>
        private readonly string _feed = Environment.GetEnvironmentVariable("PRIVANO_UPDATE_URL");

        public InicioTests()
        {
            // AuthService.UsuarioActual is static, so a user left signed in by an earlier test
            // would otherwise still be set here.
            new AuthService().Logout();
            Environment.SetEnvironmentVariable("PRIVANO_UPDATE_URL", null); // no feed: the update check stays silent
        }

        public void Dispose()
        {
            // Restores the value captured in _feed; when it was unset, null removes the variable
            // again.
            Environment.SetEnvironmentVariable("PRIVANO_UPDATE_URL", _feed);
            _profile.Dispose();
        }

        /// <summary>
        /// The entry point is invoked with null arguments. Once Form1 exists, the second lambda
        /// posts main to it with BeginInvoke and passes the form itself, so main runs on the
        /// window's own thread.
        /// </summary>
        private static void Start(Action<Form1> main) =>
            Drive<Form1>(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null), f => f.BeginInvoke(main, f));

        [Fact]
        public void Start_FreshProfile_DemoNoticeAndLogin_RememberMeSkipsIt_LogoutWithRegisterOpenWarns()
        {
            string demo = null, bienvenida = null;
            // Answers are used in order: OK dismisses the demo notice (Seen[0]), then the lambda
            // fills and submits the login window (Seen[1]).
            using (var modal = new Modal(Ok, f =>
            {
                Find<TextBox>(f, "txtUsuario").Text = "admin";
                Find<TextBox>(f, "txtPassword").Text = "admin123";
                // Ticking remember-me is what lets the second start below go straight to the main
                // window.
                Find<CheckBox>(f, "chkRecordar").Checked = true;
                Find<Button>(f, "btnIngresar").PerformClick();
            }))
            {
                Start(main =>
                {
                    // Single requires exactly one title-bar label containing "DEMO".
                    demo = Ctl<Panel>(main, "panelTitleBar").Controls.OfType<Label>().Single(l => l.Text.Contains("DEMO")).Text;
                    bienvenida = Ctl<Label>(main, "lblBienvenida").Text;
                    main.Close();
                });
                Assert.Matches(@"(?s)^Licencia DEMO: .*Le quedan \d+ días de prueba", modal.Seen[0]);
                Assert.StartsWith("Iniciar Sesión", modal.Seen[1]);
            }
            // A first start on a fresh profile writes both the local config and the SQLite
            // database into the profile's data folder.
            Assert.True(System.IO.File.Exists(Path.Combine(_profile.DataFolder, "config.local.json")));
            Assert.True(System.IO.File.Exists(Path.Combine(_profile.DataFolder, "PrivaNo_v3.db")));
            Assert.Matches(@"DEMO: \d+ días restantes", demo);
            Assert.StartsWith("Bienvenido, Administrador", bienvenida);

            // Next start: remembered, so straight to the main window; logging out with the
            // register open warns, then the login comes back (closed here).
            new CajaService().AbrirCaja(100m, "admin");
            // The register is opened before the start so logout finds it open. The answers are OK
            // to the demo notice, Yes to the open-register warning and Cancel to the login that
            // returns.
            using (var modal = new Modal(Ok, Yes, Answer(DialogResult.Cancel)))
            {
                Start(main => Click(main, "btnCerrarSesion"));
                // Split(':')[0] keeps only the text before the first colon, so "Licencia DEMO: …"
                // is compared as "Licencia DEMO".
                Assert.Equal(new[] { "Licencia DEMO", "Caja Abierta - Cerrar Sesión", "Iniciar Sesión - PrivaNo" }, modal.Seen.Select(s => s.Split(':')[0]));
            }
            // Logging out clears both the session and the remembered name, which becomes an empty
            // string rather than null.
            Assert.Null(AuthService.UsuarioActual);
            Assert.Equal("", new LocalConfigService().LoadConfig().RememberedUsername);
        }
    }

    [Collection("Profile")]
    public class MenuTests : ProfileTest
    {
        /// <summary>
        /// The login result is asserted so a failed sign-in stops the test here. Show creates the
        /// window so button clicks act on it.
        /// </summary>
        private static Form1 Main(string usuario, string password)
        {
            Assert.True(new AuthService().Login(usuario, password));
            var main = new Form1();
            main.Show();
            return main;
        }

        /// <summary>
        /// Each window the menu opens is stored in the desktop panel's Tag, so its type name
        /// identifies the open window.
        /// </summary>
        private static string Abierta(Form1 main) => Ctl<Panel>(main, "panelDesktop").Tag.GetType().Name;

        /// <summary>
        /// Clicking btnCaja shows ctxCaja, and closing it again keeps it from staying open. The
        /// returned menu is the same object each time, so a caller can keep it and read item states
        /// after a later call.
        /// </summary>
        private static ContextMenuStrip Caja(Form1 main)
        {
            Click(main, "btnCaja");
            var menu = Ctl<ContextMenuStrip>(main, "ctxCaja");
            menu.Close();
            return menu;
        }

        /// <summary>
        /// Items[item] looks up the menu entry by its name.
        /// </summary>
        private static string Opens(Form1 main, string item)
        {
            Caja(main).Items[item].PerformClick();
            return Abierta(main);
        }

        [Fact]
        public void Admin_ButtonsOpenTheirWindows_DemoGated_RegisterMenuFollowsSession_KeyGeneratorLocked()
        {
            using var main = Main("admin", "admin123");
            // Each button is clicked in turn, and the open window is read after every click.
            Assert.Equal(new[] { "FormDashboard", "FormUsuarios", "FormVentas", "FormProductos", "FormEtiquetas" },
                new[] { "btnDashboard", "btnUsuarios", "btnVentas", "btnProductos", "btnEtiquetas" }.Select(b => { Click(main, b); return Abierta(main); }));

            var gated = new[] { "btnFacturacion", "btnClientes", "btnProveedores", "btnReportes", "btnConfiguracion", "btnBackup" };
            // Each of the six gated buttons shows one "Versión DEMO" box instead of opening a
            // window, so the labels window stays open.
            Assert.Equal(Enumerable.Repeat("Versión DEMO", 6), AnswerMessageBoxes(() => { foreach (var b in gated) Click(main, b); }));
            Assert.Equal("FormEtiquetas", Abierta(main));

            var caja = Caja(main);
            // With no register open, only Abrir and Historial are enabled.
            Assert.Equal(new[] { true, false, false, true }, new[] { "Abrir", "Movimientos", "Cerrar", "Historial" }.Select(i => caja.Items[i].Enabled));
            Assert.Equal("FormAperturaCaja", Opens(main, "Abrir"));
            new CajaService().AbrirCaja(100m, "admin");
            // Opening the menu again refreshes the item states on the menu held in caja.
            Caja(main);
            Assert.Equal(new[] { false, true, true }, new[] { "Abrir", "Movimientos", "Cerrar" }.Select(i => caja.Items[i].Enabled));
            Assert.Equal(new[] { "FormMovimientosCaja", "FormCierreCaja", "FormHistorialCaja" }, new[] { "Movimientos", "Cerrar", "Historial" }.Select(i => Opens(main, i)));

            // Ctrl+Shift+Alt+L asks for the master key; a wrong one is refused (no key generator).
            using (var modal = new Modal(Type("secreto"), Ok))
            {
                // ProcessCmdKey is protected, so it is called by reflection with an empty Message.
                // Type("secreto") fills the first dialog, and Ok answers the refusal in Seen[1].
                typeof(Form1).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(main, new object[] { new Message(), Keys.Control | Keys.Shift | Keys.Alt | Keys.L });
                Assert.StartsWith("Acceso Denegado", modal.Seen[1]);
            }
        }

        [Fact]
        public void Cashier_AdminButtonsAndRegisterHistoryHidden_ClosingWithRegisterOpenWarns()
        {
            new AuthService().RegistrarUsuario("ana", "clave1", "Ana", "Cajero");
            var main = Main("ana", "clave1");
            Assert.All(new[] { "btnUsuarios", "btnConfiguracion", "btnReportes" }, b => Assert.False(Ctl<Button>(main, b).Visible));
            Assert.True(Ctl<Button>(main, "btnVentas").Visible);
            Assert.False(Caja(main).Items.ContainsKey("Historial"));

            new CajaService().AbrirCaja(100m, "ana");
            // Answering No to the open-register warning cancels the close, so the window is still
            // visible afterwards.
            using (var modal = new Modal(Answer(DialogResult.No)))
            {
                main.Close();
                Assert.StartsWith("Caja Abierta - Salir Program", modal.Seen.Single());
            }
            Assert.True(main.Visible);
            // Answering Yes lets the close go through, and the form is disposed.
            using (new Modal(Yes)) main.Close();
            Assert.True(main.IsDisposed);
        }
    }
}
