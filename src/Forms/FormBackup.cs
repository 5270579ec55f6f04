using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Backup (lo abre Form1): subir un backup de la base ahora, el backup semanal automático
    /// (activo y día, que Form1 revisa al arrancar) y la fecha del último backup subido.
    /// </summary>
    public class FormBackup : Form
    {
        public FormBackup()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            chkBackupActivo.Checked = BackupService.IsAutoBackupActive();
            cmbDiaSemana.SelectedIndex = (int)BackupService.GetBackupDayOfWeek();
            MostrarUltimoBackup();

            btnGuardar.Click += BtnGuardar_Click;
            btnBackupAhora.Click += BtnBackupAhora_Click;
        }

        private void MostrarUltimoBackup()
        {
            var ultimo = BackupService.GetLastBackupDate();
            lblUltimoBackup.Text = "Último backup: " + (ultimo.HasValue ? ultimo.Value.ToString("dd/MM/yyyy HH:mm") : "nunca");
        }

        private void BtnGuardar_Click(object? sender, EventArgs e)
        {
            try
            {
                if (chkBackupActivo.Checked) BackupService.ActivateAutoBackup();
                else BackupService.DeactivateAutoBackup();

                using (var db = new AppDbContext())
                {
                    db.Configuraciones.First().BackupDiaSemana = cmbDiaSemana.SelectedIndex;
                    db.SaveChanges();
                }
                MessageBox.Show("Configuración de backup guardada.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al guardar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private async void BtnBackupAhora_Click(object? sender, EventArgs e)
        {
            btnBackupAhora.Enabled = false;
            lblEstado.Text = "Subiendo backup...";
            var (ok, mensaje) = await BackupService.CreateAndUploadBackupAsync();
            lblEstado.Text = ok ? "Backup subido." : "El backup no se pudo subir.";
            MostrarUltimoBackup();
            btnBackupAhora.Enabled = true;
            MessageBox.Show(mensaje, ok ? "Backup" : "Error de Backup", MessageBoxButtons.OK, ok ? MessageBoxIcon.Information : MessageBoxIcon.Error);
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Label lblTitulo = null!, lblUltimoBackup = null!, lblEstado = null!;
        private Panel panelAhora = null!, panelAuto = null!;
        private Button btnBackupAhora = null!, btnGuardar = null!;
        private CheckBox chkBackupActivo = null!;
        private ComboBox cmbDiaSemana = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            lblTitulo = new Label { Name = "lblTitulo", Text = "Backup", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 5) };

            Panel Seccion(string nombre, string titulo, int y)
            {
                var panel = new Panel { Name = nombre, BackColor = Color.FromArgb(40, 40, 60), Location = new Point(12, y), Size = new Size(440, 140) };
                panel.Controls.Add(new Label { Text = titulo, AutoSize = true, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 10) });
                Controls.Add(panel);
                return panel;
            }

            Button Boton(Panel panel, string nombre, string texto, Color color, int y, int ancho)
            {
                var btn = new Button { Name = nombre, Text = texto, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Location = new Point(12, y), Size = new Size(ancho, 34), UseVisualStyleBackColor = false };
                btn.FlatAppearance.BorderSize = 0;
                panel.Controls.Add(btn);
                return btn;
            }

            panelAhora = Seccion("panelAhora", "Backup en el Servidor", 40);
            lblUltimoBackup = new Label { Name = "lblUltimoBackup", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.LightGray, Location = new Point(12, 40) };
            btnBackupAhora = Boton(panelAhora, "btnBackupAhora", "Realizar Backup Ahora", Color.FromArgb(0, 122, 204), 68, 220);
            lblEstado = new Label { Name = "lblEstado", AutoSize = true, Font = new Font("Segoe UI", 9F, FontStyle.Italic), ForeColor = Color.LightGray, Location = new Point(12, 110) };
            panelAhora.Controls.Add(lblUltimoBackup);
            panelAhora.Controls.Add(lblEstado);

            panelAuto = Seccion("panelAuto", "Backup Semanal Automático", 196);
            chkBackupActivo = new CheckBox { Name = "chkBackupActivo", Text = "Activar backup automático el día:", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.White, Location = new Point(12, 44) };
            cmbDiaSemana = new ComboBox { Name = "cmbDiaSemana", DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, Location = new Point(270, 42), Size = new Size(150, 25) };
            // En el orden de DayOfWeek: el índice es el valor guardado en BackupDiaSemana.
            cmbDiaSemana.Items.AddRange(new object[] { "Domingo", "Lunes", "Martes", "Miércoles", "Jueves", "Viernes", "Sábado" });
            panelAuto.Controls.Add(chkBackupActivo);
            panelAuto.Controls.Add(cmbDiaSemana);
            btnGuardar = Boton(panelAuto, "btnGuardar", "Guardar", Color.FromArgb(46, 204, 113), 88, 120);

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(928, 481);
            Controls.Add(lblTitulo);
            Name = "FormBackup";
            Text = "Backup";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
