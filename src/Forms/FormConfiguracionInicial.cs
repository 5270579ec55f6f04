/*
 * A first-run setup dialog that chooses between a local SQLite database and a shared MySQL
 * database. It then writes the choice, with a register number, to the local configuration. Three
 * radio buttons drive one handler that turns the MySQL fields, register number and IP hints on or
 * off. Saving runs up to three steps in order: it checks the fields, grants network access on a
 * MySQL server and fixes the PC's IPv4 address with netsh. Only after those does it persist the
 * config and close with DialogResult.OK. A separate button copies the local SQLite data into the
 * MySQL database named by the current fields, without saving anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrivaNo.Services;
using PrivaNo.Core.Models;
using MySqlConnector;
using System.Diagnostics;

namespace PrivaNo.Forms
{
    /// <summary>
    /// The whole layout is built in code, with absolute pixel positions, from the constructor.
    /// </summary>
    public class FormConfiguracionInicial : Form
    {
        /// <summary>
        /// Exactly one of the three mode buttons is checked, since they share grpMode. Every
        /// handler reads the mode from them rather than from stored state.
        /// </summary>
        private RadioButton rbMonopuesto;
        private RadioButton rbServer;
        private RadioButton rbClient;
        private TextBox txtServer;
        private TextBox txtUser;
        private TextBox txtPassword;
        private NumericUpDown numCaja;
        /// <summary>
        /// Holds the server, user, password and remote-access controls, so enabling or disabling it
        /// switches all of them at once.
        /// </summary>
        private Panel pnlMySQL; 
        private CheckBox chkEnableRemote; 
        /// <summary>
        /// Shared by two modes: it shows this PC's IP in server mode and an instruction in client
        /// mode, with a different colour for each.
        /// </summary>
        private Label lblServerIPHelp; 
        /// <summary>
        /// Only shown in server mode. The handler unchecks it on every mode change, so a hidden box
        /// can't trigger the netsh step.
        /// </summary>
        private CheckBox chkFixIP;

        public FormConfiguracionInicial()
        {
            InitializeComponents();
        }

        private void InitializeComponents()
        {
            this.Text = "Configuración Inicial - PrivaNo";
            // This size is provisional; the height is raised again after the last button is
            // placed.
            this.Size = new Size(470, 560); 
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            
            // Header
            var lblTitulo = new Label { Text = "Bienvenido a PrivaNo", Font = new Font("Segoe UI", 16, FontStyle.Bold), AutoSize = true, Location = new Point(20, 20) };
            this.Controls.Add(lblTitulo);
            
            var lblSub = new Label { Text = "Configuración de Red y Caja", Font = new Font("Segoe UI", 10), AutoSize = true, Location = new Point(20, 55) };
            this.Controls.Add(lblSub);

            // Modo Group
            var grpMode = new GroupBox { Text = "Modo de Operación", Location = new Point(20, 90), Size = new Size(390, 80) };
            this.Controls.Add(grpMode);

            // Checked is set in the initializer before the handler is attached, so no
            // CheckedChanged runs here. The explicit handler call further down applies the initial
            // state instead.
            rbMonopuesto = new RadioButton { Text = "Monopuesto (Solo esta PC - SQLite)", Location = new Point(20, 20), AutoSize = true, Checked = true };
            rbMonopuesto.CheckedChanged += RbMode_CheckedChanged;
            grpMode.Controls.Add(rbMonopuesto);

            // Server Option
            rbServer = new RadioButton { Text = "Servidor / Caja Principal (Esta PC tiene la BD)", Location = new Point(20, 45), AutoSize = true };
            rbServer.CheckedChanged += RbMode_CheckedChanged;
            grpMode.Controls.Add(rbServer);

            // Client Option
            rbClient = new RadioButton { Text = "Terminal / Caja Adicional (Conectar a otra PC)", Location = new Point(20, 70), AutoSize = true };
            rbClient.CheckedChanged += RbMode_CheckedChanged;
            grpMode.Controls.Add(rbClient);
            
            // Grown from 80 to 100 so the third option at y=70 fits inside the group.
            grpMode.Size = new Size(390, 100); // Expanded

            // MySQL Config Panel
            pnlMySQL = new Panel { Location = new Point(20, 200), Size = new Size(390, 160), BorderStyle = BorderStyle.FixedSingle, Enabled = false };
            this.Controls.Add(pnlMySQL);

            var lblServer = new Label { Text = "Servidor (IP):", Location = new Point(10, 15), AutoSize = true };
            pnlMySQL.Controls.Add(lblServer);
            // This default is soon overwritten: the forced mode update clears it in single-PC
            // mode, and server mode sets it again.
            txtServer = new TextBox { Location = new Point(120, 12), Size = new Size(200, 23), Text = "localhost" }; 
            pnlMySQL.Controls.Add(txtServer);

            var lblUser = new Label { Text = "Usuario BD:", Location = new Point(10, 45), AutoSize = true };
            pnlMySQL.Controls.Add(lblUser);
            txtUser = new TextBox { Location = new Point(120, 42), Size = new Size(200, 23), Text = "root" };
            pnlMySQL.Controls.Add(txtUser);

            var lblPass = new Label { Text = "Contraseña:", Location = new Point(10, 75), AutoSize = true };
            pnlMySQL.Controls.Add(lblPass);
            txtPassword = new TextBox { Location = new Point(120, 72), Size = new Size(200, 23), PasswordChar = '*' };
            pnlMySQL.Controls.Add(txtPassword);

            var lblDbHelp = new Label { Text = "* Requiere servidor MySQL instalado", Location = new Point(120, 100), ForeColor = Color.Gray, Font = new Font("Segoe UI", 8) };
            pnlMySQL.Controls.Add(lblDbHelp);

            chkEnableRemote = new CheckBox { Text = "Habilitar acceso desde otras Cajas (red)", Location = new Point(20, 135), AutoSize = true, Checked = true, Font = new Font("Segoe UI", 9), ForeColor = Color.DarkBlue };
            pnlMySQL.Controls.Add(chkEnableRemote);

            // Caja Number
            var lblCaja = new Label { Text = "Número de Caja / Terminal:", Location = new Point(20, 415), AutoSize = true, Font = new Font("Segoe UI", 10, FontStyle.Bold) };
            this.Controls.Add(lblCaja);
            
            // The range keeps register numbers between 1 and 99. The mode handler fixes the value
            // to 1 in the two modes that disable this box.
            numCaja = new NumericUpDown { Location = new Point(280, 413), Size = new Size(60, 25), Minimum = 1, Maximum = 99, Value = 1 };
            this.Controls.Add(numCaja);

            // Helper Controls
            lblServerIPHelp = new Label { Location = new Point(20, 365), AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.DarkGreen, Visible = false };
            this.Controls.Add(lblServerIPHelp);

            chkFixIP = new CheckBox { Text = "Fijar esta IP como Estática en Windows (Recomendado)", Location = new Point(20, 385), AutoSize = true, Font = new Font("Segoe UI", 9), ForeColor = Color.Brown, Visible = false };
            // Both helper controls must exist before the forced mode update below, because that
            // handler writes to them unconditionally.
            this.Controls.Add(chkFixIP);

            // Force initial update
            RbMode_CheckedChanged(null, null);

            // Save Button
            var btnSave = new Button {
                Text = "Guardar y Continuar",
                Location = new Point(120, 445),
                Size = new Size(200, 40),
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 10, FontStyle.Bold)
            };
            btnSave.Click += BtnSave_Click;
            this.Controls.Add(btnSave);

            // Migration Button
            var btnMigrar = new Button {
                Text = "Migrar Datos (SQLite -> MySQL)",
                Location = new Point(20, 500), 
                Size = new Size(390, 30),
                BackColor = Color.Orange,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat
            };
            btnMigrar.Click += BtnMigrar_Click;
            this.Controls.Add(btnMigrar);
            
            // Final height of 590 leaves room for the migration button, which ends at y=530.
            this.Size = new Size(470, 590); // Final adjust
        }

        /// <summary>
        /// Ignores sender and rebuilds the UI from whichever radio is checked, so it can be called
        /// with nulls and gives the same result when it fires more than once per switch.
        /// </summary>
        private void RbMode_CheckedChanged(object? sender, EventArgs e)
        {
            // The helpers are hidden and the IP box unchecked first, so each branch below only
            // turns on what its mode needs.
            lblServerIPHelp.Visible = false;
            chkFixIP.Visible = false;
            chkFixIP.Checked = false;

            if (rbMonopuesto.Checked)
            {
                pnlMySQL.Enabled = false;
                numCaja.Enabled = false;
                // Single-PC mode always means register 1. Its credentials are cleared, so
                // switching back to a MySQL mode starts with user "root" and an empty password.
                numCaja.Value = 1;
                txtServer.Text = ""; txtUser.Text = ""; txtPassword.Text = "";
            }
            else if (rbServer.Checked)
            {
                pnlMySQL.Enabled = true;
                // The panel is enabled, but the server box stays locked to localhost, because the
                // database runs on this PC.
                txtServer.Enabled = false; 
                txtServer.Text = "localhost";
                // A user already typed survives the switch. Only an empty box gets the "root"
                // default.
                if(string.IsNullOrEmpty(txtUser.Text)) txtUser.Text = "root"; 
                numCaja.Enabled = false;
                numCaja.Value = 1;

                // Show Local IP
                string localIP = GetLocalIPAddress();
                // The IP comes from GetLocalIPAddress and may be "Desconocida" if no IPv4 address
                // is found.
                lblServerIPHelp.Text = "Tu IP Local es: " + localIP + "  <-- ÚSALA EN TUS OTRAS CAJAS";
                lblServerIPHelp.ForeColor = Color.DarkGreen;
                lblServerIPHelp.Visible = true;
                chkFixIP.Visible = true;
            }
            else if (rbClient.Checked)
            {
                pnlMySQL.Enabled = true;
                txtServer.Enabled = true;
                // The server address is cleared so the terminal must type the server PC's IP; the
                // save check rejects a blank value.
                txtServer.Text = ""; 
                
                if (string.IsNullOrEmpty(txtUser.Text)) txtUser.Text = "root";
                
                numCaja.Enabled = true;
                // Terminals default to register 2 so they don't collide with the server's fixed 1;
                // the user may change it.
                numCaja.Value = 2;

                lblServerIPHelp.Text = "ℹ️ Ingresa la IP que te muestra el Servidor arriba.";
                lblServerIPHelp.ForeColor = Color.DarkSlateGray;
                lblServerIPHelp.Visible = true;
            }
        }

        /// <summary>
        /// Resolves this machine's own host name and returns the first IPv4 entry in the order DNS
        /// lists them. With several adapters, that is not necessarily the LAN one. The
        /// "Desconocida" fallback is compared literally in the save handler.
        /// </summary>
        private string GetLocalIPAddress()
        {
            var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (var ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            return "Desconocida";
        }

        /// <summary>
        /// Doubles backslashes, then single quotes, for use inside a single-quoted MySQL literal.
        /// Example: a'b\c becomes a''b\\c. Backslashes go first so the added characters are not
        /// escaped twice.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Any check that fails, or a declined warning, returns early with the form still open.
        /// Nothing is persisted until every earlier step has finished or been accepted.
        /// </summary>
        private void BtnSave_Click(object? sender, EventArgs e)
        {
            if (rbServer.Checked || rbClient.Checked)
            {
                // In server mode the server box always holds "localhost", so only terminals can
                // fail this check.
                if (string.IsNullOrWhiteSpace(txtServer.Text)) { MessageBox.Show("Ingrese IP del servidor"); return; }
                if (string.IsNullOrWhiteSpace(txtUser.Text)) { MessageBox.Show("Ingrese Usuario"); return; }
            }

            // AUTO-CONFIGURE MYSQL REMOTE ACCESS
            if (rbServer.Checked && chkEnableRemote.Checked)
            {
                // The '%' account is reachable from the whole network, so it needs a password.
                if (string.IsNullOrEmpty(txtPassword.Text)) { MessageBox.Show("Ingrese una contraseña para habilitar el acceso desde otras Cajas.\n(Sin contraseña, destilde esa opción: la base solo se usará en esta PC)."); return; }
                // Any failure here asks the user. Answering Yes skips the grant and goes on to
                // save.
                try
                {
                    // No Database key here, so the connection opens before the PrivaNo schema
                    // has to exist.
                    using (var conn = new MySqlConnection(new MySqlConnectionStringBuilder { Server = txtServer.Text, UserID = txtUser.Text, Password = txtPassword.Text }.ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // Both the user and the password are spliced into SQL text, so each
                            // passes through EscapeSqlLiteral first.
                            string safeUser = EscapeSqlLiteral(txtUser.Text);
                            // The password box is not empty here (checked above).
                            string passClause = $"IDENTIFIED BY '{EscapeSqlLiteral(txtPassword.Text)}'";
                            
                            // Try creating user first (for MySQL 8+)
                            try {
                                // IF NOT EXISTS leaves an existing account's password unchanged.
                                cmd.CommandText = $"CREATE USER IF NOT EXISTS '{safeUser}'@'%' {passClause};";
                                cmd.ExecuteNonQuery();
                            } catch { /* Ignore if already exists or MySQL 5.7 (grant creates it) */ }

                            // Grant Access
                            cmd.CommandText = "GRANT ALL PRIVILEGES ON `PrivaNo`.* TO '" + safeUser + "'@'%'; FLUSH PRIVILEGES;";
                            // Runs the GRANT and FLUSH PRIVILEGES as one batch. The backticks
                            // quote the schema name; the account is matched by user name with host
                            // '%', that is, any host.
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch(Exception ex)
                {
                    if(MessageBox.Show($"No se pudo habilitar el acceso remoto automáticamente:\n{ex.Message}\n\n¿Desea continuar de todas formas?", "Advertencia MySQL", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No) return;
                }
            }
            
            // RUN NETSH TO FIX IP
            if (rbServer.Checked && chkFixIP.Checked)
            {
                 // Resolved again rather than read from the label, so it reflects the network
                 // state at the moment of saving.
                 string ip = GetLocalIPAddress();
                 // Only the adapter that holds this address is set (netsh takes its name).
                 string? adapter = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                     .FirstOrDefault(n => n.GetIPProperties().UnicastAddresses.Any(a => a.Address.ToString() == ip))?.Name;
                 if (ip != "Desconocida" && ip.StartsWith("192.168.") && adapter != null)
                 {
                     ProcessStartInfo psi = new ProcessStartInfo();
                     psi.FileName = "netsh";
                     // Let's deduce gateway as x.x.x.1
                     string[] parts = ip.Split('.');
                     string gateway = $"{parts[0]}.{parts[1]}.{parts[2]}.1";

                     psi.Arguments = $"interface ip set address name=\"{adapter}\" static {ip} 255.255.255.0 {gateway}";
                     // The "runas" verb only takes effect when UseShellExecute is true, which is
                     // set below.
                     psi.Verb = "runas"; // Request Admin
                     psi.CreateNoWindow = true;
                     psi.UseShellExecute = true;

                     try
                     {
                         // netsh's exit code is not read, so the success message appears even
                         // if netsh refuses the address.
                         Process.Start(psi)?.WaitForExit();
                         
                         MessageBox.Show($"¡IP Estática configurada exitosamente en {ip}!", "Red Configurda", MessageBoxButtons.OK, MessageBoxIcon.Information);
                     }
                     catch (System.ComponentModel.Win32Exception)
                     {
                         // Reached when Process.Start throws Win32Exception, which covers a
                         // declined elevation prompt; the config is still saved afterwards.
                         MessageBox.Show("Operación cancelada. Necesitas otorgar permisos de administrador para fijar la IP.", "Atención", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                     }
                     catch (Exception ex)
                     {
                         MessageBox.Show("No se pudo fijar la IP mediante comandos: " + ex.Message, "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                     }
                 }
                 else
                 {
                     MessageBox.Show("No se detectó una IP local válida para fijar (Debería ser 192.168.x.x). Se omitirá este paso.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                 }
            }

            // The existing config is loaded and patched, so settings this form doesn't touch are
            // kept when it is saved.
            var service = new LocalConfigService();
            var config = service.LoadConfig();

            // Update Caja Number
            config.NumeroCaja = (int)numCaja.Value;

            if (rbMonopuesto.Checked)
            {
                config.DatabaseProvider = "SQLite";
                // A relative Data Source, so SQLite resolves the file against the process's
                // working directory.
                config.ConnectionString = "Data Source=PrivaNo_v3.db"; 
                // Set again even though numCaja already holds 1 in this mode.
                config.NumeroCaja = 1; 
            }
            else
            {
                // Server and terminal both store MySQL and differ only in host and register
                // number.
                config.DatabaseProvider = "MySQL";
                // The server-mode string carries Database=PrivaNo while the grant connection
                // above has none; the grant targets the PrivaNo schema by name, so both must
                // name the same database.
                string connStr = new MySqlConnectionStringBuilder { Server = txtServer.Text, Database = "PrivaNo", UserID = txtUser.Text, Password = txtPassword.Text }.ConnectionString;
                config.ConnectionString = connStr;
                // Also stored as the last MySQL connection string, so it is kept apart from the
                // active ConnectionString.
                config.LastMysqlConnectionString = connStr; // Save as preferred connection
            }

            // Written only after every earlier step has finished or been accepted by the user.
            service.SaveConfig(config);
            
            MessageBox.Show("Configuración guardada. La aplicación se iniciará con los nuevos ajustes. (Si cambiaste de red, te recomendamos reiniciarla manualmente)", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
            
            // Set before Close so the caller reading the dialog result sees OK. Other paths leave
            // the form open.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
        
        /// <summary>
        /// Works only from the current fields and doesn't require Save first. Nothing is written to
        /// the config here.
        /// </summary>
        private void BtnMigrar_Click(object? sender, EventArgs e)
        {
            if (!rbServer.Checked && !rbClient.Checked)
            {
                MessageBox.Show("Seleccione modo MySQL (Servidor o Cliente) y complete los datos antes de migrar.", "Atención", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            // Same field checks as saving, but in server mode the server box always holds
            // "localhost", so in practice only the user name can fail.
            if (string.IsNullOrWhiteSpace(txtServer.Text) || string.IsNullOrWhiteSpace(txtUser.Text))
            {
                MessageBox.Show("Complete los datos de conexión.", "Atención");
                return;
            }

            if (MessageBox.Show("¿Está seguro de iniciar la migración?\n\nSe copiarán todos los datos de la base SQLite local hacia la base de datos MySQL configurada.\nEsto puede tardar unos minutos.", "Confirmar Migración", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    // Built the same way as the saved connection string, so migration targets the
                    // same PrivaNo database the app will use.
                    string connStr = new MySqlConnectionStringBuilder { Server = txtServer.Text, Database = "PrivaNo", UserID = txtUser.Text, Password = txtPassword.Text }.ConnectionString;
                    var service = new MigrationService();
                    
                    // Show busy cursor
                    Cursor.Current = Cursors.WaitCursor;
                    // Runs synchronously on the UI thread, so the window stays unresponsive until
                    // the migration returns or throws.
                    service.ExecuteMigration(connStr);
                    Cursor.Current = Cursors.Default;

                    MessageBox.Show("¡Migración Completada Exitosamente!", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch(Exception ex)
                {
                    // The cursor is reset here too, because an exception skips the reset after
                    // ExecuteMigration.
                    Cursor.Current = Cursors.Default;
                    // The inner message is added when one exists; otherwise that part of the text
                    // is left empty.
                    MessageBox.Show($"Error en migración: {ex.Message}\n\nDetalles internos: {ex.InnerException?.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
