namespace PrivaNo.Forms
{
    /// <summary>
    /// Progreso de la descarga de una actualización (Form1 lo muestra mientras descarga).
    /// </summary>
    public class FormDownloading : Form
    {
        private Label lblTitulo = null!;
        private Label lblPorcentaje = null!;
        private ProgressBar progressBar = null!;

        public FormDownloading()
        {
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
        }

        public void UpdateProgress(int percent)
        {
            progressBar.Value = percent;
            lblPorcentaje.Text = $"{percent}%";
        }

        private void InitializeComponent()
        {
            lblTitulo = new Label { Name = "lblTitulo", Text = "Descargando actualización...", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 20) };
            progressBar = new ProgressBar { Name = "progressBar", Location = new Point(20, 60), Size = new Size(340, 25), Minimum = 0, Maximum = 100 };
            lblPorcentaje = new Label { Name = "lblPorcentaje", Text = "0%", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.LightGray, Location = new Point(20, 95) };

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(380, 150);
            ControlBox = false;
            Controls.Add(lblTitulo);
            Controls.Add(progressBar);
            Controls.Add(lblPorcentaje);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormDownloading";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Actualización - PrivaNo";
        }
    }
}
