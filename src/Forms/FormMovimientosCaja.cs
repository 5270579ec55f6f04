using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Movimientos de la caja abierta (Form1, menú Caja): la lista, los totales de
    /// ObtenerMetricasSesionActual, y el alta de un "Ingreso" o "Egreso" manual.
    /// </summary>
    public class FormMovimientosCaja : Form
    {
        private readonly CajaService _cajaService = new CajaService();

        public FormMovimientosCaja()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            btnRegistrar.Click += BtnRegistrar_Click;
            CargarMovimientos();
        }

        private void CargarMovimientos()
        {
            var sesion = _cajaService.GetSesionAbierta();
            if (sesion == null)
            {
                lblSesion.Text = "No hay caja abierta.";
                dgvMovimientos.DataSource = null;
                return;
            }

            lblSesion.Text = $"Caja {sesion.NumeroCaja} - abierta por {sesion.UsuarioApertura} el {sesion.FechaApertura:dd/MM/yyyy HH:mm} - Saldo inicial: $ {sesion.SaldoInicial:N2}";
            dgvMovimientos.DataSource = _cajaService.GetMovimientosSesion(sesion.Id).Select(m => new
            {
                Fecha = m.Fecha.ToString("dd/MM/yyyy HH:mm"),
                m.Tipo,
                Descripción = m.Descripcion,
                Monto = m.Monto.ToString("N2")
            }).ToList();

            var (saldoSistema, ingresos, egresos) = _cajaService.ObtenerMetricasSesionActual();
            lblIngresos.Text = $"Ingresos: $ {ingresos:N2}";
            lblEgresos.Text = $"Egresos: $ {egresos:N2}";
            lblSaldo.Text = $"Saldo en caja: $ {saldoSistema:N2}";
        }

        private void BtnRegistrar_Click(object? sender, EventArgs e)
        {
            if (!decimal.TryParse(txtMonto.Text, out decimal monto) || monto <= 0 || string.IsNullOrWhiteSpace(txtDescripcion.Text))
            {
                MessageBox.Show("Ingrese un monto válido y una descripción.", "Datos Requeridos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                _cajaService.RegistrarMovimiento(cmbTipo.Text, monto, txtDescripcion.Text.Trim());
                txtMonto.Clear();
                txtDescripcion.Clear();
                CargarMovimientos();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Panel panelTop = null!, panelAlta = null!;
        private Label lblSesion = null!, lblIngresos = null!, lblEgresos = null!, lblSaldo = null!;
        private DataGridView dgvMovimientos = null!;
        private ComboBox cmbTipo = null!;
        private TextBox txtMonto = null!, txtDescripcion = null!;
        private Button btnRegistrar = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            panelTop = new Panel { Name = "panelTop", Dock = DockStyle.Top, Height = 90, BackColor = Color.FromArgb(40, 40, 60) };
            panelTop.Controls.Add(new Label { Text = "MOVIMIENTOS DE CAJA", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 8) });
            lblSesion = new Label { Name = "lblSesion", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, 36) };
            Label Metrica(string nombre, int x, Color color) => new Label { Name = nombre, AutoSize = true, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = color, Location = new Point(x, 60) };
            lblIngresos = Metrica("lblIngresos", 12, Color.LightGreen);
            lblEgresos = Metrica("lblEgresos", 230, Color.LightCoral);
            lblSaldo = Metrica("lblSaldo", 450, Color.White);
            panelTop.Controls.AddRange(new Control[] { lblSesion, lblIngresos, lblEgresos, lblSaldo });

            dgvMovimientos = new DataGridView
            {
                Name = "dgvMovimientos",
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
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
            dgvMovimientos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            dgvMovimientos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgvMovimientos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            dgvMovimientos.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            dgvMovimientos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            dgvMovimientos.DefaultCellStyle.Font = new Font("Segoe UI", 10);
            dgvMovimientos.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            dgvMovimientos.DefaultCellStyle.SelectionForeColor = Color.White;
            dgvMovimientos.RowTemplate.Height = 35;

            panelAlta = new Panel { Name = "panelAlta", Dock = DockStyle.Bottom, Height = 70, BackColor = Color.FromArgb(40, 40, 60) };
            panelAlta.Controls.Add(new Label { Text = "Tipo:", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, 8) });
            cmbTipo = new ComboBox { Name = "cmbTipo", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 28), Size = new Size(120, 25), Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(50, 50, 70), ForeColor = Color.White, FlatStyle = FlatStyle.Flat };
            cmbTipo.Items.AddRange(new object[] { "Ingreso", "Egreso" });
            cmbTipo.SelectedIndex = 0;
            panelAlta.Controls.Add(new Label { Text = "Monto:", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(144, 8) });
            txtMonto = new TextBox { Name = "txtMonto", Location = new Point(144, 28), Size = new Size(120, 25), Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            panelAlta.Controls.Add(new Label { Text = "Descripción:", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(276, 8) });
            txtDescripcion = new TextBox { Name = "txtDescripcion", Location = new Point(276, 28), Size = new Size(380, 25), Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            btnRegistrar = new Button { Name = "btnRegistrar", Text = "Registrar", BackColor = Color.FromArgb(46, 204, 113), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Location = new Point(668, 24), Size = new Size(110, 32), UseVisualStyleBackColor = false };
            btnRegistrar.FlatAppearance.BorderSize = 0;
            panelAlta.Controls.AddRange(new Control[] { cmbTipo, txtMonto, txtDescripcion, btnRegistrar });

            AcceptButton = btnRegistrar;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(800, 500);
            Controls.Add(dgvMovimientos);
            Controls.Add(panelAlta);
            Controls.Add(panelTop);
            Name = "FormMovimientosCaja";
            Text = "Movimientos de Caja";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
