using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Apertura de caja (Form1, menú Caja): el efectivo inicial y el usuario actual van a
    /// CajaService.AbrirCaja, que rechaza una segunda apertura.
    /// </summary>
    public class FormAperturaCaja : Form
    {
        public FormAperturaCaja()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            btnAbrir.Click += BtnAbrir_Click;
            this.Load += (s, e) => txtSaldoInicial.Focus();
        }

        private void BtnAbrir_Click(object? sender, EventArgs e)
        {
            if (!decimal.TryParse(txtSaldoInicial.Text, out decimal saldo))
            {
                MessageBox.Show("Ingrese un monto inicial válido.", "Monto Inválido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                new CajaService().AbrirCaja(saldo, AuthService.UsuarioActual?.Username ?? "Sistema");
                MessageBox.Show($"Caja abierta con un saldo inicial de $ {saldo:N2}.", "Caja Abierta", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Apertura de Caja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Panel panelCentro = null!;
        private TextBox txtSaldoInicial = null!;
        private Button btnAbrir = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            panelCentro = new Panel { Name = "panelCentro", BackColor = Color.FromArgb(40, 40, 60), Size = new Size(360, 210), Location = new Point(40, 40) };
            panelCentro.Controls.Add(new Label { Text = "APERTURA DE CAJA", AutoSize = true, Font = new Font("Segoe UI", 14F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 15) });
            panelCentro.Controls.Add(new Label { Text = "Efectivo inicial en caja:", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.LightGray, Location = new Point(20, 65) });
            txtSaldoInicial = new TextBox { Name = "txtSaldoInicial", Text = "0", Location = new Point(20, 90), Size = new Size(320, 32), Font = new Font("Segoe UI", 14F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            btnAbrir = new Button { Name = "btnAbrir", Text = "ABRIR CAJA (Enter)", BackColor = Color.FromArgb(46, 204, 113), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 11F, FontStyle.Bold), Location = new Point(20, 145), Size = new Size(320, 45), UseVisualStyleBackColor = false };
            btnAbrir.FlatAppearance.BorderSize = 0;
            panelCentro.Controls.Add(txtSaldoInicial);
            panelCentro.Controls.Add(btnAbrir);

            AcceptButton = btnAbrir;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(440, 290);
            Controls.Add(panelCentro);
            Name = "FormAperturaCaja";
            Text = "Apertura de Caja";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
