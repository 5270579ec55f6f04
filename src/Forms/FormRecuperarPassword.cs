/*
 * A password-recovery dialog leads the user through three panels in order: look up a username,
 * answer that user's stored security question, then set a new password. `_usuarioEncontrado`
 * carries the matched user between the click handlers. The verify and save steps return at once
 * while it is null, and `ResetPanels` clears it on each new search. The answer is trimmed,
 * lowercased and hashed with `AuthService.ComputeSha256Hash`, then compared with the stored hash.
 * Saving reloads the user by Id in a new `AppDbContext`, replaces `PasswordHash` with
 * `AuthService.HashPassword` of the typed text and closes the form.
 */
using PrivaNo.Data;
using PrivaNo.Services;
using PrivaNo.Core.Entities;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public class FormRecuperarPassword : Form
    {
        /// <summary>
        /// Set only by a search that finds a user with both a question and an answer hash; cleared
        /// by `ResetPanels`.
        /// </summary>
        private Usuario? _usuarioEncontrado = null;

        public FormRecuperarPassword()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            // Wiring de eventos
            this.btnBuscar.Click += BtnBuscar_Click;
            this.btnVerificar.Click += BtnVerificar_Click;
            this.btnGuardar.Click += BtnGuardar_Click;
            this.btnVolver.Click += (s, e) => this.Close();
        }

        private void BtnBuscar_Click(object? sender, EventArgs e)
        {
            // Resetting first means a blank, unknown or unconfigured username leaves no earlier
            // user selected and no later panel showing.
            ResetPanels();
            if (string.IsNullOrWhiteSpace(txtUsuario.Text)) return;

            try
            {
                using (var context = new AppDbContext())
                {
                    // The text is trimmed before matching, so " ana " looks up "ana".
                    var user = context.Usuarios.FirstOrDefault(u => u.Username == txtUsuario.Text.Trim());
                    if (user == null)
                    {
                        MessageBox.Show("Usuario no encontrado.");
                        return;
                    }

                    // A user lacking either the question or the answer hash cannot be verified, so
                    // the flow stops before the user is stored.
                    if (string.IsNullOrEmpty(user.PreguntaSeguridad) || string.IsNullOrEmpty(user.RespuestaSeguridadHash))
                    {
                        MessageBox.Show("Este usuario no tiene configurada una pregunta de seguridad.\nContacte al Administrador.");
                        return;
                    }

                    _usuarioEncontrado = user;
                    lblPregunta.Text = user.PreguntaSeguridad;
                    panelPregunta.Visible = true;
                    panelPregunta.Enabled = true;
                    txtRespuesta.Focus();
                }
            }
            catch (Exception ex) { MessageBox.Show("Error: " + ex.Message); }
        }

        private void BtnVerificar_Click(object? sender, EventArgs e)
        {
            if (_usuarioEncontrado == null) return;

            if (string.IsNullOrWhiteSpace(txtRespuesta.Text))
            {
                MessageBox.Show("Ingrese la respuesta.");
                return;
            }

            // "Azul " and "azul" both become "azul" before hashing, so a match needs the stored
            // hash to come from text normalised the same way.
            string input = txtRespuesta.Text.Trim().ToLower();

            // USAR EL SERVICIO DE AUTH para el Hash
            if (AuthService.ComputeSha256Hash(input) == _usuarioEncontrado.RespuestaSeguridadHash)
            {
                MessageBox.Show("¡Respuesta Correcta!", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Only this branch shows `panelCambio`, so the save button becomes reachable only
                // after a correct answer.
                panelCambio.Visible = true;
                panelCambio.Enabled = true;

                // Deshabilitar Usuario y Preguntas para evitar confusión
                panelPregunta.Enabled = false;
                txtRespuesta.ReadOnly = true;
                btnVerificar.Enabled = false;
                panelUsuario.Enabled = false;

                txtNewPass.Focus();
            }
            else
            {
                MessageBox.Show("Respuesta incorrecta.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Selecting the wrong answer lets the user retype it at once.
                txtRespuesta.SelectAll();
                txtRespuesta.Focus();
            }
        }

        private void BtnGuardar_Click(object? sender, EventArgs e)
        {
            if (_usuarioEncontrado == null) return;
            // The new password is checked only for being blank; it is hashed as typed, without
            // trimming.
            if (string.IsNullOrWhiteSpace(txtNewPass.Text))
            {
                MessageBox.Show("Ingrese la nueva contraseña.");
                return;
            }

            try
            {
                using (var context = new AppDbContext())
                {
                    // The user is loaded again into this context, because `_usuarioEncontrado`
                    // came from a context already disposed, and only entities tracked here are
                    // written by `SaveChanges`.
                    var userDb = context.Usuarios.Find(_usuarioEncontrado.Id);
                    // If the user no longer exists, nothing is saved, no message appears and the
                    // form stays open.
                    if (userDb != null)
                    {
                        // USAR AUTH SERVICE para el Hash
                        userDb.PasswordHash = AuthService.HashPassword(txtNewPass.Text);
                        context.SaveChanges();

                        MessageBox.Show("Contraseña actualizada correctamente.\nAhora puede iniciar sesión.", "Éxito");
                        this.Close();
                    }
                }
            }
            catch (Exception ex) { MessageBox.Show("Error al guardar: " + ex.Message); }
        }

        /// <summary>
        /// Puts the form back to its starting state: only the username panel is usable, and every
        /// other input is empty and editable.
        /// </summary>
        private void ResetPanels()
        {
            _usuarioEncontrado = null;
            panelPregunta.Visible = false;
            panelCambio.Visible = false;
            lblPregunta.Text = "...";

            txtRespuesta.Clear();
            txtNewPass.Clear();

            panelUsuario.Enabled = true;
            panelPregunta.Enabled = true;
            panelCambio.Enabled = true;
            txtRespuesta.ReadOnly = false;
            btnVerificar.Enabled = true;
        }

        #region Diseñador
        private System.ComponentModel.IContainer? components = null;
        protected override void Dispose(bool disposing) { if (disposing && (components != null)) components.Dispose(); base.Dispose(disposing); }

        private Label lblTitulo = null!;
        private Panel panelUsuario = null!;
        private TextBox txtUsuario = null!;
        private Label lblUsuario = null!;
        private Button btnBuscar = null!;

        private Panel panelPregunta = null!;
        private Button btnVerificar = null!;
        private TextBox txtRespuesta = null!;
        private Label lblPregunta = null!;
        private Label lblPreguntaSeguridad = null!;

        private Panel panelCambio = null!;
        private Button btnGuardar = null!;
        private TextBox txtNewPass = null!;
        private Label lblNewPass = null!;
        private Button btnVolver = null!;

        /// <summary>
        /// `panelPregunta` and `panelCambio` start hidden; the click handlers reveal them step by
        /// step.
        /// </summary>
        private void InitializeComponent()
        {
            lblTitulo = new Label();
            panelUsuario = new Panel();
            btnBuscar = new Button();
            txtUsuario = new TextBox();
            lblUsuario = new Label();
            panelPregunta = new Panel();
            btnVerificar = new Button();
            txtRespuesta = new TextBox();
            lblPregunta = new Label();
            lblPreguntaSeguridad = new Label();
            panelCambio = new Panel();
            btnGuardar = new Button();
            txtNewPass = new TextBox();
            lblNewPass = new Label();
            btnVolver = new Button();

            panelUsuario.SuspendLayout();
            panelPregunta.SuspendLayout();
            panelCambio.SuspendLayout();
            SuspendLayout();

            // TITULO
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(20, 20);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(241, 30);
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Recuperar Contraseña";

            // PANEL 1: USUARIO
            panelUsuario.BackColor = Color.White;
            panelUsuario.BorderStyle = BorderStyle.FixedSingle;
            panelUsuario.Controls.Add(btnBuscar);
            panelUsuario.Controls.Add(txtUsuario);
            panelUsuario.Controls.Add(lblUsuario);
            panelUsuario.Location = new Point(20, 70);
            panelUsuario.Name = "panelUsuario";
            panelUsuario.Size = new Size(340, 100);
            panelUsuario.TabIndex = 1;

            btnBuscar.BackColor = Color.FromArgb(128, 128, 255);
            btnBuscar.FlatStyle = FlatStyle.Flat;
            btnBuscar.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnBuscar.Location = new Point(220, 40);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(77, 27);
            btnBuscar.TabIndex = 0;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = false;

            txtUsuario.BackColor = Color.WhiteSmoke;
            txtUsuario.BorderStyle = BorderStyle.FixedSingle;
            txtUsuario.Font = new Font("Segoe UI", 11F);
            txtUsuario.ForeColor = Color.Black;
            txtUsuario.Location = new Point(10, 40);
            txtUsuario.Name = "txtUsuario";
            txtUsuario.Size = new Size(200, 27);
            txtUsuario.TabIndex = 1;

            lblUsuario.AutoSize = true;
            lblUsuario.Font = new Font("Segoe UI", 10F);
            lblUsuario.ForeColor = Color.DimGray;
            lblUsuario.Location = new Point(10, 15);
            lblUsuario.Name = "lblUsuario";
            lblUsuario.Size = new Size(126, 19);
            lblUsuario.TabIndex = 0;
            lblUsuario.Text = "Ingrese su Usuario:";

            // PANEL 2: PREGUNTA
            panelPregunta.BackColor = Color.White;
            panelPregunta.BorderStyle = BorderStyle.FixedSingle;
            panelPregunta.Controls.Add(btnVerificar);
            panelPregunta.Controls.Add(txtRespuesta);
            panelPregunta.Controls.Add(lblPregunta);
            panelPregunta.Controls.Add(lblPreguntaSeguridad);
            panelPregunta.Location = new Point(20, 185);
            panelPregunta.Name = "panelPregunta";
            panelPregunta.Size = new Size(340, 140);
            panelPregunta.TabIndex = 2;
            panelPregunta.Visible = false;

            btnVerificar.BackColor = Color.SeaGreen;
            btnVerificar.FlatStyle = FlatStyle.Flat;
            btnVerificar.ForeColor = Color.White;
            btnVerificar.Location = new Point(10, 100);
            btnVerificar.Name = "btnVerificar";
            btnVerificar.Size = new Size(315, 30);
            btnVerificar.TabIndex = 3;
            btnVerificar.Text = "VERIFICAR RESPUESTA";
            btnVerificar.UseVisualStyleBackColor = false;

            txtRespuesta.BackColor = Color.WhiteSmoke;
            txtRespuesta.BorderStyle = BorderStyle.FixedSingle;
            txtRespuesta.Font = new Font("Segoe UI", 11F);
            txtRespuesta.ForeColor = Color.Black;
            txtRespuesta.Location = new Point(10, 65);
            txtRespuesta.Name = "txtRespuesta";
            txtRespuesta.PlaceholderText = "Escribe tu respuesta aquí";
            txtRespuesta.Size = new Size(315, 27);
            txtRespuesta.TabIndex = 2;

            lblPregunta.AutoSize = true;
            lblPregunta.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            lblPregunta.ForeColor = Color.DarkBlue;
            lblPregunta.Location = new Point(10, 35);
            lblPregunta.Name = "lblPregunta";
            lblPregunta.Size = new Size(21, 20);
            lblPregunta.TabIndex = 1;
            lblPregunta.Text = "...";

            lblPreguntaSeguridad.AutoSize = true;
            lblPreguntaSeguridad.Font = new Font("Segoe UI", 10F);
            lblPreguntaSeguridad.ForeColor = Color.DimGray;
            lblPreguntaSeguridad.Location = new Point(10, 10);
            lblPreguntaSeguridad.Name = "lblPreguntaSeguridad";
            lblPreguntaSeguridad.Size = new Size(152, 19);
            lblPreguntaSeguridad.TabIndex = 0;
            lblPreguntaSeguridad.Text = "Pregunta de Seguridad:";

            // PANEL 3: CAMBIO CLAVE
            panelCambio.BackColor = Color.White;
            panelCambio.BorderStyle = BorderStyle.FixedSingle;
            panelCambio.Controls.Add(btnGuardar);
            panelCambio.Controls.Add(txtNewPass);
            panelCambio.Controls.Add(lblNewPass);
            panelCambio.Location = new Point(20, 340);
            panelCambio.Name = "panelCambio";
            panelCambio.Size = new Size(340, 110);
            panelCambio.TabIndex = 3;
            panelCambio.Visible = false;

            btnGuardar.BackColor = Color.DarkOrange;
            btnGuardar.FlatStyle = FlatStyle.Flat;
            btnGuardar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnGuardar.ForeColor = Color.White;
            btnGuardar.Location = new Point(220, 39);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(100, 29);
            btnGuardar.TabIndex = 2;
            btnGuardar.Text = "CAMBIAR";
            btnGuardar.UseVisualStyleBackColor = false;

            txtNewPass.BackColor = Color.WhiteSmoke;
            txtNewPass.BorderStyle = BorderStyle.FixedSingle;
            txtNewPass.Font = new Font("Segoe UI", 11F);
            txtNewPass.ForeColor = Color.Black;
            txtNewPass.Location = new Point(10, 40);
            txtNewPass.Name = "txtNewPass";
            txtNewPass.PasswordChar = '•';
            txtNewPass.Size = new Size(200, 27);
            txtNewPass.TabIndex = 1;

            lblNewPass.AutoSize = true;
            lblNewPass.Font = new Font("Segoe UI", 10F);
            lblNewPass.ForeColor = Color.DimGray;
            lblNewPass.Location = new Point(10, 15);
            lblNewPass.Name = "lblNewPass";
            lblNewPass.Size = new Size(125, 19);
            lblNewPass.TabIndex = 0;
            lblNewPass.Text = "Nueva Contraseña:";

            // BOTON VOLVER
            btnVolver.BackColor = Color.Transparent;
            btnVolver.FlatAppearance.BorderSize = 0;
            btnVolver.FlatStyle = FlatStyle.Flat;
            btnVolver.Font = new Font("Segoe UI", 9F, FontStyle.Underline);
            btnVolver.ForeColor = Color.Blue;
            btnVolver.Location = new Point(117, 460);
            btnVolver.Name = "btnVolver";
            btnVolver.Size = new Size(150, 30);
            btnVolver.TabIndex = 4;
            btnVolver.Text = "Volver al Login";
            btnVolver.UseVisualStyleBackColor = false;

            // FORM
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(384, 501);
            Controls.Add(btnVolver);
            Controls.Add(panelCambio);
            Controls.Add(panelPregunta);
            Controls.Add(panelUsuario);
            Controls.Add(lblTitulo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormRecuperarPassword";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Recuperar Contraseña";

            panelUsuario.ResumeLayout(false);
            panelUsuario.PerformLayout();
            panelPregunta.ResumeLayout(false);
            panelPregunta.PerformLayout();
            panelCambio.ResumeLayout(false);
            panelCambio.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
