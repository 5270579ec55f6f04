/*
 * Lists users in a read-only grid and edits the selected one in a side panel. Selecting a row
 * reads that user from a fresh AppDbContext into the text boxes. Crear registers through
 * AuthService, then reads the new row back by username to set its security question. Guardar
 * updates the name, role and question, and Activar flips the Activo flag. Each action opens its
 * own short-lived context, saves, and then rebinds the grid through LoadUsuarios.
 */
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Usuarios del sistema (solo Admin, lo abre Form1): alta con AuthService.RegistrarUsuario,
    /// rol, activar/desactivar y la pregunta de seguridad que usa FormRecuperarPassword
    /// (respuesta guardada como SHA-256 del texto recortado y en minúsculas).
    /// </summary>
    public class FormUsuarios : Form
    {
        public FormUsuarios()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            btnCrear.Click += BtnCrear_Click;
            btnGuardar.Click += BtnGuardar_Click;
            btnActivar.Click += BtnActivar_Click;
            gridUsuarios.SelectionChanged += (s, e) => MostrarSeleccionado();
            // The Id column stays in the bound data because IdSeleccionado reads it from the
            // selected row; it is only hidden from view.
            gridUsuarios.DataBindingComplete += (s, e) => gridUsuarios.Columns["Id"].Visible = false;

            LoadUsuarios();
        }

        private void LoadUsuarios()
        {
            try
            {
                using var db = new AppDbContext();
                // ToList runs the ordered query first, so the anonymous projection happens in
                // memory; the projection carries no password or answer hash columns.
                gridUsuarios.DataSource = db.Usuarios.OrderBy(u => u.Username).ToList().Select(u => new
                {
                    u.Id,
                    Usuario = u.Username,
                    Nombre = u.NombreCompleto,
                    u.Rol,
                    u.Activo,
                    Pregunta = u.PreguntaSeguridad
                }).ToList();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar usuarios: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Null when no row is selected; otherwise the Id cell holds the boxed int from the
        /// projection, which the cast unboxes.
        /// </summary>
        private int? IdSeleccionado => gridUsuarios.SelectedRows.Count > 0 ? (int?)gridUsuarios.SelectedRows[0].Cells["Id"].Value : null;

        private void MostrarSeleccionado()
        {
            if (IdSeleccionado is not int id) return;
            using var db = new AppDbContext();
            var u = db.Usuarios.Find(id);
            if (u == null) return;
            txtUsername.Text = u.Username;
            txtNombre.Text = u.NombreCompleto;
            cmbRol.Text = u.Rol;
            // The password and answer boxes are emptied because they are never loaded back;
            // leaving the answer blank on Guardar keeps the stored question and answer, since
            // AplicarPregunta skips blank input.
            txtPassword.Clear();
            txtPregunta.Text = u.PreguntaSeguridad ?? "";
            txtRespuesta.Clear();
        }

        private void BtnCrear_Click(object? sender, EventArgs e)
        {
            string username = txtUsername.Text.Trim();
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(txtPassword.Text))
            {
                MessageBox.Show("Ingrese usuario y contraseña.", "Datos Requeridos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                new AuthService().RegistrarUsuario(username, txtPassword.Text, txtNombre.Text.Trim(), cmbRol.Text);
                // The new row is read back by its trimmed username in a separate context to set
                // the question; First throws if no such user exists, and the catch reports it.
                using (var db = new AppDbContext())
                {
                    var u = db.Usuarios.First(x => x.Username == username);
                    AplicarPregunta(u);
                    db.SaveChanges();
                }
                txtPassword.Clear();
                LoadUsuarios();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al crear usuario: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Guarda nombre, rol y, si se escribió una respuesta, la pregunta de seguridad del
        /// usuario seleccionado.
        /// </summary>
        private void BtnGuardar_Click(object? sender, EventArgs e)
        {
            if (IdSeleccionado is not int id)
            {
                MessageBox.Show("Seleccione un usuario.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                using (var db = new AppDbContext())
                {
                    // Find returns a tracked entity, so SaveChanges writes the edits below; the
                    // username and password boxes are not used here.
                    var u = db.Usuarios.Find(id);
                    u.NombreCompleto = txtNombre.Text.Trim();
                    u.Rol = cmbRol.Text;
                    AplicarPregunta(u);
                    db.SaveChanges();
                }
                LoadUsuarios();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al guardar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void AplicarPregunta(Usuario u)
        {
            // Both question and answer must be non-blank, otherwise the stored pair is left as it
            // was.
            if (string.IsNullOrWhiteSpace(txtPregunta.Text) || string.IsNullOrWhiteSpace(txtRespuesta.Text)) return;
            u.PreguntaSeguridad = txtPregunta.Text.Trim();
            // The answer is trimmed and lower-cased before hashing so recovery matches regardless
            // of case and surrounding spaces: " Rojo " and "rojo" give the same hash.
            u.RespuestaSeguridadHash = AuthService.ComputeSha256Hash(txtRespuesta.Text.Trim().ToLower());
        }

        private void BtnActivar_Click(object? sender, EventArgs e)
        {
            if (IdSeleccionado is not int id)
            {
                MessageBox.Show("Seleccione un usuario.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Blocks toggling the logged-in user; with no current user the comparison against null
            // is false, so any row can be toggled.
            if (id == AuthService.UsuarioActual?.Id)
            {
                MessageBox.Show("No puede desactivar su propio usuario.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                using (var db = new AppDbContext())
                {
                    var u = db.Usuarios.Find(id);
                    // Flips rather than sets, so the same button both deactivates and reactivates.
                    u.Activo = !u.Activo;
                    db.SaveChanges();
                }
                LoadUsuarios();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Label lblTitulo = null!;
        private DataGridView gridUsuarios = null!;
        private Panel panelDatos = null!;
        private TextBox txtUsername = null!, txtNombre = null!, txtPassword = null!, txtPregunta = null!, txtRespuesta = null!;
        private ComboBox cmbRol = null!;
        private Button btnCrear = null!, btnGuardar = null!, btnActivar = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            lblTitulo = new Label { Name = "lblTitulo", Text = "Gestión de Usuarios", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 5) };

            gridUsuarios = new DataGridView
            {
                Name = "gridUsuarios",
                Location = new Point(12, 40),
                Size = new Size(600, 398),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                MultiSelect = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BorderStyle = BorderStyle.None,
                BackgroundColor = Color.FromArgb(30, 30, 46),
                GridColor = Color.FromArgb(60, 60, 80),
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal,
                EnableHeadersVisualStyles = false,
                ColumnHeadersHeight = 40,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing
            };
            gridUsuarios.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridUsuarios.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridUsuarios.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            gridUsuarios.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridUsuarios.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridUsuarios.DefaultCellStyle.Font = new Font("Segoe UI", 10);
            gridUsuarios.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridUsuarios.DefaultCellStyle.SelectionForeColor = Color.White;
            gridUsuarios.RowTemplate.Height = 35;

            panelDatos = new Panel { Name = "panelDatos", BackColor = Color.FromArgb(40, 40, 60), Location = new Point(624, 40), Size = new Size(316, 398), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right };
            panelDatos.Controls.Add(new Label { Text = "Datos del Usuario", AutoSize = true, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 10) });

            TextBox Campo(string nombre, string etiqueta, int y)
            {
                panelDatos.Controls.Add(new Label { Text = etiqueta, AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, y) });
                var txt = new TextBox { Name = nombre, Location = new Point(12, y + 20), Size = new Size(290, 25), Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
                panelDatos.Controls.Add(txt);
                return txt;
            }

            txtUsername = Campo("txtUsername", "Usuario:", 40);
            txtNombre = Campo("txtNombre", "Nombre completo:", 88);
            txtPassword = Campo("txtPassword", "Contraseña (solo al crear):", 136);
            txtPassword.PasswordChar = '•';

            panelDatos.Controls.Add(new Label { Text = "Rol:", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, 184) });
            cmbRol = new ComboBox { Name = "cmbRol", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 204), Size = new Size(290, 25), Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(50, 50, 70), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            cmbRol.Items.AddRange(new object[] { "Admin", "Cajero" });
            cmbRol.SelectedIndex = 1;
            panelDatos.Controls.Add(cmbRol);

            txtPregunta = Campo("txtPregunta", "Pregunta de seguridad:", 236);
            txtRespuesta = Campo("txtRespuesta", "Respuesta:", 284);

            Button Boton(string nombre, string texto, Color color, int x, int ancho)
            {
                var btn = new Button { Name = nombre, Text = texto, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Location = new Point(x, 340), Size = new Size(ancho, 34), UseVisualStyleBackColor = false };
                btn.FlatAppearance.BorderSize = 0;
                panelDatos.Controls.Add(btn);
                return btn;
            }

            btnCrear = Boton("btnCrear", "Crear", Color.FromArgb(46, 204, 113), 12, 80);
            btnGuardar = Boton("btnGuardar", "Guardar", Color.FromArgb(241, 196, 15), 98, 80);
            btnActivar = Boton("btnActivar", "Activar/Desact.", Color.FromArgb(231, 76, 60), 184, 118);

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(952, 450);
            Controls.Add(panelDatos);
            Controls.Add(gridUsuarios);
            Controls.Add(lblTitulo);
            Name = "FormUsuarios";
            Text = "Usuarios";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
