/*
 * Hosts the main window: a left menu whose buttons each open a screen embedded in the central
 * panel, plus a title bar that shows the current section and the license controls. Load first
 * reads stored ARCA settings and tries to fetch a token, then applies role restrictions, adds the
 * license and DEMO controls, opens the dashboard, and starts the update and backup checks without
 * waiting for them. Every screen goes through OpenChildForm, which closes the previous one, so at
 * most one child is open at a time. The _isDemoVersion flag is set during Load and read by the
 * click handlers that block DEMO users.
 */
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Services;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PrivaNo
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Highlighted menu button; ActivateButton compares against it so that clicking the same
        /// button again does not restyle anything, and Reset sets it back to null.
        /// </summary>
        private Button currentButton;
        /// <summary>
        /// Child form embedded in panelDesktop, closed before the next one opens and again when the
        /// main window closes.
        /// </summary>
        private Form activeForm;
        /// <summary>
        /// Register menu, built on the first click of btnCaja and reused afterwards.
        /// </summary>
        private ContextMenuStrip ctxCaja;
        /// <summary>
        /// True only while a valid DEMO license is active; activating a license from the DEMO label
        /// sets it back to false, which unlocks the blocked sections without a restart.
        /// </summary>
        private bool _isDemoVersion = false;

        /// <summary>
        /// Load is subscribed twice: the designer hooks Form1_Load_1 inside InitializeComponent and
        /// this constructor hooks Form1_Load afterwards, so the version label is filled before the
        /// async Load runs.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            // Reading Handle on the next line creates the window handle early; WorkingArea
            // excludes the taskbar, so the maximized window does not cover it.
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            // Configurar pantalla completa
            this.MaximizedBounds = Screen.FromHandle(this.Handle).WorkingArea;
            this.Load += Form1_Load;
        }

        /// <summary>
        /// The code after the token request resumes only when that request finishes, so the welcome
        /// text, license controls and dashboard appear only after the ARCA call returns or fails.
        /// </summary>
        private async void Form1_Load(object sender, EventArgs e)
        {
            using (var db = new AppDbContext())
            {
                // Only the first configuration row is used; automatic ARCA sign-in is tried only
                // when it has both an access token and a CUIT.
                var config = db.Configuraciones.FirstOrDefault();
                if (config != null && !string.IsNullOrEmpty(config.AfipAccessToken) && !string.IsNullOrEmpty(config.Cuit))
                {
                    // The static AfipConfig values are set before the token request, so CUIT,
                    // access token and environment are available even if the request fails.
                    PrivaNo.Data.AfipConfig.Cuit = config.Cuit;
                    PrivaNo.Data.AfipConfig.AccessToken = config.AfipAccessToken;
                    PrivaNo.Data.AfipConfig.IsProduction = config.AfipIsProduction;
                    try
                    {
                        // Asks for a token for the "wsfe" service. The two nulls are passed in the
                        // positions that follow the CUIT.
                        var authService = new PrivaNo.Services.AfipAuthService { AccessToken = config.AfipAccessToken };
                        (string token, string sign, string error) = await authService.GetTokenAsync(config.Cuit, null, null, config.AfipIsProduction, "wsfe");
                        // Token and Sign are stored only when no error came back and the token is
                        // non-empty; otherwise they keep whatever value they had.
                        if (error == null && !string.IsNullOrEmpty(token))
                        {
                            PrivaNo.Data.AfipConfig.Token = token;
                            PrivaNo.Data.AfipConfig.Sign = sign;
                        }
                    }
                    catch { /* Ignorar errores en carga automática */ }
                }
            }

            // Mostrar bienvenida con el nombre del usuario logueado
            var usuario = AuthService.UsuarioActual;
            // With no logged user, the designer welcome text stays and no menu restrictions are
            // applied.
            if (usuario != null)
            {
                lblBienvenida.Text = $"Bienvenido, {usuario.NombreCompleto}\nRol: {usuario.Rol}";

                // Configurar permisos según rol
                if (usuario.Rol != "Admin")
                {
                    // No puede ver Configuración, Usuarios, Reportes
                    btnConfiguracion.Enabled = false;
                    // Any role other than exactly "Admin" loses Configuración and Usuarios.
                    // Reportes is only hidden and keeps its Enabled state.
                    btnConfiguracion.Visible = false;
                    btnUsuarios.Enabled = false;
                    btnUsuarios.Visible = false;
                    btnReportes.Visible = false;
                }
            }

            // Crear botón de licencia dinámico
            var btnLicencia = new Button
            {
                Text = "🔑 Mi Licencia",
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(0, 150, 200),
                ForeColor = Color.White,
                Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                Size = new Size(110, 30),
                Cursor = Cursors.Hand
            };
            // The license button is created in code and added to the title bar further down, after
            // its position has been worked out.
            btnLicencia.FlatAppearance.BorderSize = 0;

            // Reads the license status each time it is clicked. A status that starts with "✓" gets
            // the information icon and any other status gets the warning icon.
            btnLicencia.Click += (s, ev) =>
            {
                var licenseService = new LicenseService();
                var status = licenseService.GetLicenseStatus();

                var icon = status.StartsWith("✓") ? MessageBoxIcon.Information : MessageBoxIcon.Warning;
                MessageBox.Show(status + "\n\nPara soporte o adquirir una licencia:\n📞 WhatsApp: 1100000000", "Estado de la Licencia", MessageBoxButtons.OK, icon);
            };

            // Validar licencia y detectar DEMO
            var licenseService2 = new LicenseService();
            // Validates once at startup. Only a valid license whose type is exactly "DEMO" turns
            // on DEMO mode; an invalid license, or any other type, leaves the flag false here.
            var (isValid, licenseInfo, message) = licenseService2.ValidateLicense();

            // Gap from the right edge of the title bar to the license button. It grows to 250 in
            // DEMO mode to leave room for the DEMO label and the contact button.
            int xOffset = 20; // Margen derecho

            if (isValid && licenseInfo != null && licenseInfo.LicenseType == "DEMO")
            {
                _isDemoVersion = true;
                // The remaining days are read once, so the label does not update while the window
                // stays open.
                int daysLeft = licenseService2.GetDaysRemaining();

                // Aumentar offset para evitar superposición con el título
                xOffset = 250;

                // Cartel DEMO con los días restantes
                var lblDemo = new Label
                {
                    Text = $"⚠\uFE0F DEMO: {daysLeft} días restantes",
                    ForeColor = Color.Orange,
                    BackColor = Color.Transparent,
                    Font = new Font("Segoe UI", 9F, FontStyle.Bold),
                    AutoSize = true,
                    Cursor = Cursors.Hand
                };

                // Botón de contacto
                var btnContacto = new Button
                {
                    Text = "📞",
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Color.Transparent,
                    ForeColor = Color.Lime,
                    Font = new Font("Segoe UI", 12F),
                    Size = new Size(35, 30),
                    Cursor = Cursors.Hand
                };
                // The contact button only shows a message and changes no state.
                btnContacto.FlatAppearance.BorderSize = 0;
                btnContacto.Click += (s, ev) =>
                {
                    MessageBox.Show("📞 Contacto para licencias y soporte:\n\nWhatsApp: 1100000000", "Contacto", MessageBoxButtons.OK, MessageBoxIcon.Information);
                };

                // Clicking the DEMO label offers license activation. A positive result from
                // FormActivacion is what ends DEMO mode for this session.
                lblDemo.Click += (s, ev) =>
                {
                    if (MessageBox.Show("📞 Contacto para licencias:\n\nWhatsApp: 1100000000\n\n¿Desea ingresar una clave de licencia ahora?",
                        "Contacto", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        using (var ff = new PrivaNo.Forms.FormActivacion())
                        {
                            if (ff.ShowDialog() == DialogResult.OK)
                            {
                                MessageBox.Show("Licencia activada con éxito. Ya puedes acceder a todas las funciones sin restricciones.",
                                    "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);

                                // Remover cartel DEMO
                                _isDemoVersion = false;
                                // Hiding the DEMO controls, rather than removing them, keeps them
                                // in the title bar's control list.
                                lblDemo.Visible = false;
                                // The license button is then moved back to the 20-pixel gap used
                                // outside DEMO mode, measured from the title bar's current width.
                                btnContacto.Visible = false;

                                // Reposicionar botón de licencia a su posición original
                                btnLicencia.Location = new Point(panelTitleBar.Width - 20 - btnLicencia.Width, 8);
                            }
                        }
                    }
                };

                // Posición más clara: centrado verticalmente en el panel de título
                lblDemo.Location = new Point(panelTitleBar.Width - 220, 12);
                // With a 928-pixel title bar, the DEMO label starts at x = 708 and the contact
                // button at x = 878. The Top|Right anchor keeps that distance from the right edge
                // when the window is resized.
                lblDemo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                panelTitleBar.Controls.Add(lblDemo);

                // The contact button sits 50 pixels in from the right edge, to the right of the
                // DEMO label.
                btnContacto.Location = new Point(panelTitleBar.Width - 50, 8);
                btnContacto.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                panelTitleBar.Controls.Add(btnContacto);
            }

            // Example with a 928-pixel title bar and a 110-pixel button: x = 928 - 20 - 110 = 798
            // normally, or 928 - 250 - 110 = 568 in DEMO mode.
            btnLicencia.Location = new Point(panelTitleBar.Width - xOffset - btnLicencia.Width, 8);
            btnLicencia.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            panelTitleBar.Controls.Add(btnLicencia);

            // Carga inicial del dashboard
            OpenChildForm(new FormDashboard(), btnDashboard);

            // Verificar actualizaciones en segundo plano
            CheckForUpdatesAsync();
            // Both checks are started without await, so Load returns once each reaches its first
            // await; their exceptions are caught inside each method.
            CheckAutoBackupAsync();
        }

        /// <summary>
        /// Makes a backup and uploads it only when BackupService.ShouldAutoBackup says one is due,
        /// then reports the result; any exception is swallowed.
        /// </summary>
        private async Task CheckAutoBackupAsync()
        {
            try
            {
                if (Services.BackupService.ShouldAutoBackup())
                {
                    // The message boxes are posted with BeginInvoke so they run on the UI thread
                    // and show after the current message processing.
                    var (success, mensaje) = await Services.BackupService.CreateAndUploadBackupAsync();
                    if (success)
                    {
                        BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show("✅ Backup semanal realizado automáticamente.",
                                "Backup Automático", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }));
                    }
                    else
                    {
                        BeginInvoke(new Action(() => MessageBox.Show("No se pudo realizar el backup semanal:\n" + mensaje,
                            "Backup Automático", MessageBoxButtons.OK, MessageBoxIcon.Warning)));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Offers a newer version when one is found. If the user accepts, it downloads the
        /// installer with a progress window, starts the installer with /SILENT and exits the
        /// application.
        /// </summary>
        private async Task CheckForUpdatesAsync()
        {
            try
            {
                var updateService = new Services.UpdateService();
                // A null result means no update is available, and nothing is shown.
                var update = await updateService.CheckForUpdateAsync();

                if (update != null)
                {
                    var result = MessageBox.Show(
                        $"¡Nueva versión disponible!\n\n" +
                        $"Versión actual: {Services.UpdateService.GetCurrentVersion()}\n" +
                        $"Nueva versión: {update.Version}\n" +
                        $"Fecha: {update.ReleaseDate}\n\n" +
                        $"{update.ReleaseNotes}\n\n" +
                        $"¿Desea descargar la actualización?",
                        "Actualización Disponible",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Information);

                    // Answering Yes does nothing when the update has no download URL.
                    if (result == DialogResult.Yes && !string.IsNullOrEmpty(update.DownloadUrl))
                    {
                        using (var formProgress = new Forms.FormDownloading())
                        {
                            formProgress.Show();

                            // Progress<int> captures the UI context when it is created here, so
                            // UpdateProgress runs on the UI thread while the download continues.
                            var progress = new Progress<int>(percent =>
                            {
                                formProgress.UpdateProgress(percent);
                            });

                            try
                            {
                                var installerPath = await updateService.DownloadInstallerAsync(update.DownloadUrl, progress);
                                // The progress window is closed on both the success path and the
                                // error path; the using block then disposes it.
                                formProgress.Close();

                                var psi = new System.Diagnostics.ProcessStartInfo
                                {
                                    FileName = installerPath,
                                    Arguments = "/SILENT",
                                    UseShellExecute = true
                                };
                                // Application.Exit is called right after the installer starts,
                                // without waiting for it.
                                System.Diagnostics.Process.Start(psi);
                                Application.Exit();
                            }
                            catch (Exception ex)
                            {
                                formProgress.Close();
                                // Download errors are shown to the user, while errors anywhere
                                // else in the update check are swallowed by the outer catch.
                                MessageBox.Show($"Error en la descarga: {ex.Message}");
                            }
                        }
                    }
                }
            }
            catch { /* Ignorar errores de actualización silenciosamente */ }
        }

        /// <summary>
        /// Builds the register menu. Each item opens its screen through OpenChildForm with btnCaja,
        /// so Caja stays highlighted whichever item is chosen.
        /// </summary>
        private void InitializeCajaMenu()
        {
            ctxCaja = new ContextMenuStrip();

            ToolStripMenuItem itemAbrir = new ToolStripMenuItem("Abrir Caja", null, (s, e) =>
            {
                OpenChildForm(new FormAperturaCaja(), btnCaja);
            });

            ToolStripMenuItem itemMovimientos = new ToolStripMenuItem("Ver Movimientos/Gestión", null, (s, e) =>
            {
                OpenChildForm(new FormMovimientosCaja(), btnCaja);
            });

            ToolStripMenuItem itemCerrar = new ToolStripMenuItem("Cerrar Caja", null, (s, e) =>
            {
                OpenChildForm(new FormCierreCaja(), btnCaja);
            });

            ToolStripMenuItem itemHistorial = new ToolStripMenuItem("📊 Historial de Caja", null, (s, e) =>
            {
                OpenChildForm(new FormHistorialCaja(), btnCaja);
            });

            // btnCaja_Click looks items up by these keys; renaming one makes that lookup return
            // null.
            itemAbrir.Name = "Abrir";
            itemMovimientos.Name = "Movimientos";
            itemCerrar.Name = "Cerrar";
            itemHistorial.Name = "Historial";

            ctxCaja.Items.Add(itemAbrir);
            ctxCaja.Items.Add(itemMovimientos);
            ctxCaja.Items.Add(new ToolStripSeparator());
            ctxCaja.Items.Add(itemCerrar);

            // History is added only if the user is Admin when the menu is first built. Because the
            // menu is cached, that choice stays for the rest of the form's life.
            if (AuthService.UsuarioActual?.Rol == "Admin")
            {
                ctxCaja.Items.Add(new ToolStripSeparator());
                ctxCaja.Items.Add(itemHistorial);
            }
        }

        /// <summary>
        /// Highlights Caja, then enables items according to whether a register is open: open
        /// enables Movimientos and Cerrar, closed enables only Abrir. The history item is never
        /// disabled.
        /// </summary>
        private void btnCaja_Click(object sender, EventArgs e)
        {
            ActivateButton(sender);

            if (ctxCaja == null)
            {
                InitializeCajaMenu();
            }

            CajaService cajaService = new CajaService();
            bool cajaAbierta = cajaService.IsCajaAbierta();

            ctxCaja.Items["Abrir"].Enabled = !cajaAbierta;
            ctxCaja.Items["Movimientos"].Enabled = cajaAbierta;
            ctxCaja.Items["Cerrar"].Enabled = cajaAbierta;

            // The menu appears at the bottom-left corner of the button, like a drop-down.
            ctxCaja.Show(btnCaja, new Point(0, btnCaja.Height));
        }

        /// <summary>
        /// Returns the same blue every time, the same blue the title bar is given in the designer
        /// and in Reset.
        /// </summary>
        private Color SelectThemeColor()
        {
            return Color.FromArgb(0, 122, 204); // Azul moderno
        }

        /// <summary>
        /// Only a change of button restyles anything. Every menu button is reset first, then the
        /// new one gets the theme color, white bold-size text and a matching title bar, and the
        /// logo panel gets a shade computed from the theme color with a factor of -0.3.
        /// </summary>
        private void ActivateButton(object btnSender)
        {
            if (btnSender != null)
            {
                if (currentButton != (Button)btnSender)
                {
                    DisableButton();
                    Color color = SelectThemeColor();
                    currentButton = (Button)btnSender;
                    currentButton.BackColor = color;
                    currentButton.ForeColor = Color.White;
                    currentButton.Font = new Font("Segoe UI", 11.5F, FontStyle.Regular, GraphicsUnit.Point);
                    panelTitleBar.BackColor = color;
                    panelLogo.BackColor = ThemeColor.ChangeColorBrightness(color, -0.3);
                }
            }
        }

        /// <summary>
        /// Only controls whose type is exactly Button are reset, so the logo panel and version
        /// label in panelMenu are left as they are.
        /// </summary>
        private void DisableButton()
        {
            foreach (Control previousBtn in panelMenu.Controls)
            {
                if (previousBtn.GetType() == typeof(Button))
                {
                    previousBtn.BackColor = Color.FromArgb(32, 32, 32);
                    previousBtn.ForeColor = Color.Gainsboro;
                    previousBtn.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
                }
            }
        }

        /// <summary>
        /// Closing the previous form before adding the new one keeps a single child in the desktop
        /// panel. TopLevel must be false before a form can be added to another control's Controls.
        /// </summary>
        private void OpenChildForm(Form childForm, object btnSender)
        {
            if (activeForm != null)
                activeForm.Close();
            // When a click handler has already called ActivateButton with the same sender, this
            // call changes nothing because currentButton already matches.
            ActivateButton(btnSender);
            activeForm = childForm;
            childForm.TopLevel = false;
            childForm.FormBorderStyle = FormBorderStyle.None;
            childForm.Dock = DockStyle.Fill;
            this.panelDesktop.Controls.Add(childForm);
            this.panelDesktop.Tag = childForm;
            childForm.BringToFront();
            childForm.Show();
            // The title always ends up as the child form's Text, which replaces any title a click
            // handler set before calling this method.
            this.lblTitle.Text = childForm.Text;
        }

        private void btnDashboard_Click(object sender, EventArgs e)
        {
            OpenChildForm(new FormDashboard(), sender);
        }

        /// <summary>
        /// Restores the startup look: all menu buttons unhighlighted, title "INICIO", default title
        /// bar and logo colors, and no current button.
        /// </summary>
        private void Reset()
        {
            DisableButton();
            lblTitle.Text = "INICIO";
            panelTitleBar.BackColor = Color.FromArgb(0, 122, 204);
            panelLogo.BackColor = Color.FromArgb(25, 25, 25);
            currentButton = null;
        }

        private void btnVentas_Click(object sender, EventArgs e)
        {
            ActivateButton(sender);
            lblTitle.Text = "VENTAS";
            OpenChildForm(new FormVentas(), sender);
        }

        /// <summary>
        /// Shared by every blocked menu button in DEMO mode.
        /// </summary>
        private void ShowDemoMessage()
        {
            MessageBox.Show("Contrata la versión Full para acceder a todas las funciones.\n\n📞 WhatsApp: 1100000000", "Versión DEMO", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// In DEMO mode this returns before ActivateButton, so the highlighted button and the open
        /// screen stay as they were; the same applies to Clientes, Proveedores, Reportes,
        /// Configuración and Backup.
        /// </summary>
        private void btnFacturacion_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "FACTURACIÓN ARCA";
            OpenChildForm(new FormFacturacionArca(), sender);
        }

        /// <summary>
        /// Productos is always available, including in DEMO mode; the false argument is passed to
        /// FormProductos's constructor.
        /// </summary>
        private void btnProductos_Click(object sender, EventArgs e)
        {
            ActivateButton(sender);
            lblTitle.Text = "PRODUCTOS";
            OpenChildForm(new FormProductos(false), sender);
        }

        private void btnClientes_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "CLIENTES";
            OpenChildForm(new FormClientes(), sender);
        }

        private void btnProveedores_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "PROVEEDORES";
            OpenChildForm(new FormProveedores(), sender);
        }

        private void btnReportes_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "REPORTES";
            OpenChildForm(new FormReportes(), sender);
        }

        /// <summary>
        /// Usuarios has no DEMO check here. For users who are not Admin, the button is hidden and
        /// disabled in Load.
        /// </summary>
        private void btnUsuarios_Click(object sender, EventArgs e)
        {
            ActivateButton(sender);
            lblTitle.Text = "USUARIOS";
            OpenChildForm(new FormUsuarios(), sender);
        }

        private void btnConfiguracion_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "CONFIGURACIÓN";
            OpenChildForm(new FormConfig(), sender);
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            if (_isDemoVersion)
            {
                ShowDemoMessage();
                return;
            }
            ActivateButton(sender);
            lblTitle.Text = "BACKUP";
            OpenChildForm(new FormBackup(), sender);
        }

        /// <summary>
        /// Etiquetas, like Productos and Ventas, is available in DEMO mode.
        /// </summary>
        private void btnEtiquetas_Click(object sender, EventArgs e)
        {
            ActivateButton(sender);
            lblTitle.Text = "ETIQUETAS";
            OpenChildForm(new FormEtiquetas(), sender);
        }

        /// <summary>
        /// Logs out after confirmation. With an open register, the prompt shows its opening data
        /// and current totals; the register itself stays open.
        /// </summary>
        private void btnCerrarSesion_Click(object sender, EventArgs e)
        {
            // Verificar si hay caja abierta
            CajaService cajaService = new CajaService();
            // A null session means no register is open, and a plain confirmation is shown instead.
            CajaSesion sesionAbierta = cajaService.GetSesionAbierta();
            
            if (sesionAbierta != null)
            {
                // Calcular métricas actuales
                var (saldoActual, ingresosTotal, egresosTotal) = cajaService.ObtenerMetricasSesionActual();
                
                string mensaje = $"⚠\uFE0F ATENCIÓN: Hay una caja abierta\n\n" +
                    $"👤 Usuario: {sesionAbierta.UsuarioApertura}\n" +
                    $"🕐 Apertura: {sesionAbierta.FechaApertura:dd/MM/yyyy HH:mm}\n" +
                    $"💵 Saldo Inicial: ${sesionAbierta.SaldoInicial:N2}\n" +
                    $"📥 Ingresos: ${ingresosTotal:N2}\n" +
                    $"📤 Egresos: ${egresosTotal:N2}\n" +
                    $"💰 Saldo Actual: ${saldoActual:N2}\n\n" +
                    $"Si cierra sesión sin cerrar la caja, quedará abierta.\n\n" +
                    $"¿Desea cerrar sesión de todos modos?";
                
                if (MessageBox.Show(mensaje, "Caja Abierta - Cerrar Sesión", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;
            }
            else
            {
                if (MessageBox.Show("¿Está seguro que desea cerrar sesión?", "Cerrar Sesión", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;
            }

            // NO cerrar caja aquí - la caja debe cerrarse explícitamente desde el menú de Caja

            new AuthService().Logout();
            // Clearing the remembered username and token means the next login does not reuse the
            // saved credentials.
            var localConfigService = new LocalConfigService();
            var config = localConfigService.LoadConfig();
            config.RememberedUsername = "";
            config.RememberedToken = "";
            localConfigService.SaveConfig(config);
            // Closing the window runs OnFormClosing, whose open-register warning depends on
            // AuthService.UsuarioActual after Logout.
            this.Close();
        }

        private void Form1_Load_1(object sender, EventArgs e)
        {
            lblVersion.Text = "v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString(3);
        }

        /// <summary>
        /// Runs for every close, including the close from logout. Answering anything but Yes to the
        /// open-register warning sets e.Cancel and keeps the window open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // NO cerrar caja aquí - la caja debe cerrarse explícitamente desde el menú de Caja
            
            // Verificar si hay caja abierta y advertir
            if (AuthService.UsuarioActual != null)
            {
                // With no logged user this check is skipped and the window closes without a
                // prompt.
                var cajaService = new CajaService();
                var sesionAbierta = cajaService.GetSesionAbierta();
                
                if (sesionAbierta != null)
                {
                    // Calcular métricas actuales
                    var (saldoActual, ingresosTotal, egresosTotal) = cajaService.ObtenerMetricasSesionActual();
                    
                    string mensaje = $"⚠\uFE0F ATENCIÓN: Hay una caja abierta\n\n" +
                        $"👤 Usuario: {sesionAbierta.UsuarioApertura}\n" +
                        $"🕐 Apertura: {sesionAbierta.FechaApertura:dd/MM/yyyy HH:mm}\n" +
                        $"💵 Saldo Inicial: ${sesionAbierta.SaldoInicial:N2}\n" +
                        $"📥 Ingresos: ${ingresosTotal:N2}\n" +
                        $"📤 Egresos: ${egresosTotal:N2}\n" +
                        $"💰 Saldo Actual: ${saldoActual:N2}\n\n" +
                        $"Si sale sin cerrar la caja, quedará abierta.\n\n" +
                        $"¿Desea salir del programa de todos modos?";
                    
                    var result = MessageBox.Show(mensaje, "Caja Abierta - Salir Program", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result != DialogResult.Yes)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }

            // The embedded child is closed before the base handler runs, so its own closing logic
            // runs while the main window is still closing.
            if (activeForm != null)
                activeForm.Close();

            base.OnFormClosing(e);
        }

        /// <summary>
        /// The shortcut Ctrl+Shift+Alt+L asks for a key and, if it matches the fixed string, opens
        /// FormGenerarLicencia as a modal dialog.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.Shift | Keys.Alt | Keys.L))
            {
                string pass = Microsoft.VisualBasic.Interaction.InputBox("Ingrese la clave maestra:", "Acceso Restringido", "");
                // Cancelling InputBox returns an empty string, which shows no error.
                if (pass == "MASTER_KEY_PLACEHOLDER")
                {
                    using (FormGenerarLicencia form = new FormGenerarLicencia())
                    {
                        form.ShowDialog();
                    }
                }
                else if (!string.IsNullOrEmpty(pass))
                {
                    MessageBox.Show("Clave incorrecta.", "Acceso Denegado", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Returning true consumes the shortcut whatever the outcome, so no other control
                // receives it.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// The designer wires this to panelDesktop.Paint. It draws nothing, so the panel paints
        /// only its background color.
        /// </summary>
        private void panelDesktop_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
