using PrivaNo.Services;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Inicio de sesión. "Recordar usuario" guarda el nombre en LocalConfig.RememberedUsername, con
    /// su prueba en RememberedToken, que Program usa para entrar sin este formulario en el próximo
    /// inicio; sin tildar, lo borra.
    /// </summary>
    public class FormLogin : Form
    {
        public FormLogin()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            this.btnIngresar.Click += BtnIngresar_Click;
            this.lnkRecuperar.LinkClicked += (s, e) =>
            {
                using (var frm = new FormRecuperarPassword()) frm.ShowDialog();
            };
        }

        private void BtnIngresar_Click(object? sender, EventArgs e)
        {
            string usuario = txtUsuario.Text.Trim();
            if (string.IsNullOrEmpty(usuario) || string.IsNullOrEmpty(txtPassword.Text))
            {
                MessageBox.Show("Ingrese usuario y contraseña.", "Datos Requeridos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                if (!new AuthService().Login(usuario, txtPassword.Text))
                {
                    MessageBox.Show("Usuario o contraseña incorrectos.", "Acceso Denegado", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    txtPassword.Clear();
                    txtPassword.Focus();
                    return;
                }

                var configService = new LocalConfigService();
                var config = configService.LoadConfig();
                config.RememberedUsername = chkRecordar.Checked ? usuario : "";
                config.RememberedToken = chkRecordar.Checked ? AuthService.RememberToken(AuthService.UsuarioActual) : "";
                configService.SaveConfig(config);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al iniciar sesión: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region Diseñador
        private System.ComponentModel.IContainer? components = null;
        protected override void Dispose(bool disposing) { if (disposing && (components != null)) components.Dispose(); base.Dispose(disposing); }

        private Label lblTitulo = null!;
        private Panel panelLogin = null!;
        private Label lblUsuario = null!;
        private TextBox txtUsuario = null!;
        private Label lblPassword = null!;
        private TextBox txtPassword = null!;
        private CheckBox chkRecordar = null!;
        private Button btnIngresar = null!;
        private LinkLabel lnkRecuperar = null!;

        private void InitializeComponent()
        {
            lblTitulo = new Label();
            panelLogin = new Panel();
            lblUsuario = new Label();
            txtUsuario = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            chkRecordar = new CheckBox();
            btnIngresar = new Button();
            lnkRecuperar = new LinkLabel();

            panelLogin.SuspendLayout();
            SuspendLayout();

            // TITULO
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(20, 20);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Iniciar Sesión";

            // PANEL: USUARIO Y CONTRASEÑA
            panelLogin.BackColor = Color.White;
            panelLogin.BorderStyle = BorderStyle.FixedSingle;
            panelLogin.Controls.Add(lblUsuario);
            panelLogin.Controls.Add(txtUsuario);
            panelLogin.Controls.Add(lblPassword);
            panelLogin.Controls.Add(txtPassword);
            panelLogin.Controls.Add(chkRecordar);
            panelLogin.Location = new Point(20, 70);
            panelLogin.Name = "panelLogin";
            panelLogin.Size = new Size(340, 180);
            panelLogin.TabIndex = 1;

            lblUsuario.AutoSize = true;
            lblUsuario.Font = new Font("Segoe UI", 10F);
            lblUsuario.ForeColor = Color.DimGray;
            lblUsuario.Location = new Point(10, 12);
            lblUsuario.Name = "lblUsuario";
            lblUsuario.Text = "Usuario:";

            txtUsuario.BackColor = Color.WhiteSmoke;
            txtUsuario.BorderStyle = BorderStyle.FixedSingle;
            txtUsuario.Font = new Font("Segoe UI", 11F);
            txtUsuario.ForeColor = Color.Black;
            txtUsuario.Location = new Point(10, 35);
            txtUsuario.Name = "txtUsuario";
            txtUsuario.Size = new Size(315, 27);
            txtUsuario.TabIndex = 0;

            lblPassword.AutoSize = true;
            lblPassword.Font = new Font("Segoe UI", 10F);
            lblPassword.ForeColor = Color.DimGray;
            lblPassword.Location = new Point(10, 72);
            lblPassword.Name = "lblPassword";
            lblPassword.Text = "Contraseña:";

            txtPassword.BackColor = Color.WhiteSmoke;
            txtPassword.BorderStyle = BorderStyle.FixedSingle;
            txtPassword.Font = new Font("Segoe UI", 11F);
            txtPassword.ForeColor = Color.Black;
            txtPassword.Location = new Point(10, 95);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '•';
            txtPassword.Size = new Size(315, 27);
            txtPassword.TabIndex = 1;

            chkRecordar.AutoSize = true;
            chkRecordar.Font = new Font("Segoe UI", 9F);
            chkRecordar.ForeColor = Color.DimGray;
            chkRecordar.Location = new Point(10, 140);
            chkRecordar.Name = "chkRecordar";
            chkRecordar.TabIndex = 2;
            chkRecordar.Text = "Recordar usuario (no pedir login al iniciar)";

            // BOTON INGRESAR
            btnIngresar.BackColor = Color.FromArgb(0, 122, 204);
            btnIngresar.FlatAppearance.BorderSize = 0;
            btnIngresar.FlatStyle = FlatStyle.Flat;
            btnIngresar.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            btnIngresar.ForeColor = Color.White;
            btnIngresar.Location = new Point(20, 265);
            btnIngresar.Name = "btnIngresar";
            btnIngresar.Size = new Size(340, 40);
            btnIngresar.TabIndex = 2;
            btnIngresar.Text = "INGRESAR";
            btnIngresar.UseVisualStyleBackColor = false;

            // LINK RECUPERAR
            lnkRecuperar.ActiveLinkColor = Color.White;
            lnkRecuperar.AutoSize = true;
            lnkRecuperar.Font = new Font("Segoe UI", 9F);
            lnkRecuperar.LinkColor = Color.LightSkyBlue;
            lnkRecuperar.Location = new Point(125, 315);
            lnkRecuperar.Name = "lnkRecuperar";
            lnkRecuperar.TabIndex = 3;
            lnkRecuperar.TabStop = true;
            lnkRecuperar.Text = "¿Olvidó su contraseña?";

            // FORM
            AcceptButton = btnIngresar;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(384, 350);
            Controls.Add(lnkRecuperar);
            Controls.Add(btnIngresar);
            Controls.Add(panelLogin);
            Controls.Add(lblTitulo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLogin";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Iniciar Sesión - PrivaNo";

            panelLogin.ResumeLayout(false);
            panelLogin.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
