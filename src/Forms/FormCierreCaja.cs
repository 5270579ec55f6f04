using PrivaNo.Core.Services;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Cierre de caja (Form1, menú Caja): el efectivo contado muestra el arqueo de
    /// ObtenerDetalleCierre con su diferencia; al confirmar, CerrarCaja y el ticket de cierre
    /// (CierreCajaPrinter).
    /// </summary>
    public class FormCierreCaja : Form
    {
        private readonly CajaService _cajaService = new CajaService();

        public FormCierreCaja()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            btnCalcular.Click += (s, e) => Calcular();
            btnCerrar.Click += BtnCerrar_Click;
            this.Load += (s, e) => txtEfectivoContado.Focus();
        }

        private CierreCajaDto? Calcular()
        {
            if (!decimal.TryParse(txtEfectivoContado.Text, out decimal contado))
            {
                MessageBox.Show("Ingrese el efectivo contado en caja.", "Monto Inválido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            try
            {
                var d = _cajaService.ObtenerDetalleCierre(contado);
                lblDetalle.Text =
                    $"Apertura: {d.FechaInicio:dd/MM/yyyy HH:mm} ({d.Usuario})\n" +
                    $"Ventas: {d.CantidadVentas}\n" +
                    $"  Efectivo: $ {d.TotalEfectivo:N2}\n" +
                    $"  Tarjeta: $ {d.TotalTarjeta:N2}\n" +
                    $"  QR: $ {d.TotalQR:N2}\n" +
                    $"  Cta. Corriente: $ {d.TotalCtaCorriente:N2}\n\n" +
                    $"Saldo inicial: $ {d.SaldoInicial:N2}\n" +
                    $"Ingresos manuales: $ {d.TotalIngresosManuales:N2}\n" +
                    $"Egresos manuales: $ {d.TotalEgresosManuales:N2}\n" +
                    $"Saldo sistema: $ {d.SaldoSistema:N2}\n" +
                    $"Efectivo contado: $ {d.SaldoReal:N2}";
                string estado = d.Diferencia > 0 ? "SOBRA" : d.Diferencia < 0 ? "FALTA" : "OK";
                lblDiferencia.Text = $"Diferencia: $ {d.Diferencia:N2} ({estado})";
                lblDiferencia.ForeColor = d.Diferencia < 0 ? Color.LightCoral : Color.LightGreen;
                return d;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Cierre de Caja", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        private void BtnCerrar_Click(object? sender, EventArgs e)
        {
            var detalle = Calcular();
            if (detalle == null) return;
            if (MessageBox.Show($"¿Confirma el cierre de caja?\n\n{lblDiferencia.Text}", "Cerrar Caja", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            try
            {
                _cajaService.CerrarCaja(detalle.SaldoReal);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var config = new VentaService().GetConfiguracion();
            PrintHelper.Imprimir(config, new CierreCajaPrinter(detalle, config).Print);
            MessageBox.Show("Caja cerrada correctamente.", "Cierre de Caja", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Close();
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Panel panelCentro = null!;
        private TextBox txtEfectivoContado = null!;
        private Label lblDetalle = null!, lblDiferencia = null!;
        private Button btnCalcular = null!, btnCerrar = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            panelCentro = new Panel { Name = "panelCentro", BackColor = Color.FromArgb(40, 40, 60), Size = new Size(420, 520), Location = new Point(40, 20) };
            panelCentro.Controls.Add(new Label { Text = "CIERRE DE CAJA", AutoSize = true, Font = new Font("Segoe UI", 14F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 15) });
            panelCentro.Controls.Add(new Label { Text = "Efectivo contado en caja:", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.LightGray, Location = new Point(20, 60) });
            txtEfectivoContado = new TextBox { Name = "txtEfectivoContado", Location = new Point(20, 85), Size = new Size(240, 32), Font = new Font("Segoe UI", 14F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            btnCalcular = new Button { Name = "btnCalcular", Text = "Calcular (Enter)", BackColor = Color.FromArgb(0, 122, 204), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Location = new Point(270, 85), Size = new Size(130, 32), UseVisualStyleBackColor = false };
            btnCalcular.FlatAppearance.BorderSize = 0;
            lblDetalle = new Label { Name = "lblDetalle", AutoSize = true, Font = new Font("Segoe UI", 10F), ForeColor = Color.WhiteSmoke, Location = new Point(20, 130) };
            lblDiferencia = new Label { Name = "lblDiferencia", AutoSize = true, Font = new Font("Segoe UI", 13F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(20, 400) };
            btnCerrar = new Button { Name = "btnCerrar", Text = "CERRAR CAJA", BackColor = Color.FromArgb(231, 76, 60), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 11F, FontStyle.Bold), Location = new Point(20, 450), Size = new Size(380, 45), UseVisualStyleBackColor = false };
            btnCerrar.FlatAppearance.BorderSize = 0;
            panelCentro.Controls.AddRange(new Control[] { txtEfectivoContado, btnCalcular, lblDetalle, lblDiferencia, btnCerrar });

            AcceptButton = btnCalcular;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(500, 560);
            Controls.Add(panelCentro);
            Name = "FormCierreCaja";
            Text = "Cierre de Caja";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
