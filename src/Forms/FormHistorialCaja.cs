/*
 * Shows a filterable history of cash sessions and, on request, the movements of one session. Load
 * sets a default range ending now, fills the user combo, then asks CajaService for sessions and
 * binds a projection of them to the grid. That projection's property names act as column keys for
 * hiding, formatting, row coloring and the double-click lookup, so they must stay in step. The
 * Filter button reruns the same load. Double-clicking a row reads its hidden Id and opens a modal
 * grid of that session's movements.
 */
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms;

public class FormHistorialCaja : Form
{
    /// <summary>
    /// Created in the constructor and shared by the loading, filtering and movements paths.
    /// </summary>
    private CajaService _cajaService;
    private System.ComponentModel.IContainer? components;

    private Panel pnlFiltros = null!;
    private Label lblTitulo = null!;
    private Label lblDesde = null!;
    private DateTimePicker dtpDesde = null!;
    private DateTimePicker dtpHasta = null!;
    private Label lblHasta = null!;
    private ComboBox cmbUsuario = null!;
    private Label lblUsuario = null!;
    private Button btnFiltrar = null!;
    private Label lblTotal = null!;
    private DataGridView dgvSesiones = null!;

    public FormHistorialCaja()
    {
        // Builds the controls and wires the Load, Click and CellDoubleClick handlers; the service
        // is assigned afterwards but before Load can run, since Load fires only when the form is
        // shown.
        InitializeComponent();
        FormIconHelper.ApplyIcon(this);
        _cajaService = new CajaService();
    }

    /// <summary>
    /// The order matters: CargarHistorial reads cmbUsuario.SelectedItem, so the combo must be
    /// filled and selected first or the user filter would be null on the first load.
    /// </summary>
    private void FormHistorialCaja_Load(object? sender, EventArgs e)
    {
        // Setear fechas por defecto: último mes
        dtpDesde.Value = DateTime.Now.AddMonths(-1);
        dtpHasta.Value = DateTime.Now;

        CargarUsuarios();
        CargarHistorial();
    }

    private void CargarUsuarios()
    {
        cmbUsuario.Items.Clear();
        cmbUsuario.Items.Add("Todos");
        foreach (var u in _cajaService.GetUsuariosCaja())
        {
            cmbUsuario.Items.Add(u);
        }
        cmbUsuario.SelectedIndex = 0;
    }

    private void CargarHistorial()
    {
        try
        {
            string? usuario = cmbUsuario.SelectedItem?.ToString();

            // The pickers keep a time of day, so the default range runs from this time one month
            // ago to the current moment.
            var sesiones = _cajaService.GetHistorialSesiones(
                dtpDesde.Value,
                dtpHasta.Value,
                usuario);

            // Dates become display strings, and an open session with no FechaCierre shows "-".
            // Diferencia is final minus initial: initial 1000 and final 850 give -150, with
            // EsDiferenciaNegativa true.
            var datos = sesiones.Select(s => new
            {
                s.Id,
                FechaApertura = s.FechaApertura.ToString("dd/MM/yyyy HH:mm"),
                FechaCierre = s.FechaCierre?.ToString("dd/MM/yyyy HH:mm") ?? "-",
                Usuario = s.UsuarioApertura,
                SaldoInicial = s.SaldoInicial,
                SaldoFinal = s.SaldoFinal,
                Diferencia = s.SaldoFinal - s.SaldoInicial,
                s.Estado,
                EsDiferenciaNegativa = (s.SaldoFinal - s.SaldoInicial) < 0
            }).ToList();

            dgvSesiones.DataSource = datos;
            StyleGrid();

            // Ocultar columnas auxiliares
            if (dgvSesiones.Columns.Count > 0)
            {
                // Id stays in the grid though hidden, because the double-click handler reads it.
                dgvSesiones.Columns["Id"].Visible = false;
                dgvSesiones.Columns["EsDiferenciaNegativa"].Visible = false;
            }

            // Renombrar headers
            if (dgvSesiones.Columns.Count > 0)
            {
                dgvSesiones.Columns["FechaApertura"].HeaderText = "Apertura";
                dgvSesiones.Columns["FechaCierre"].HeaderText = "Cierre";
                dgvSesiones.Columns["SaldoInicial"].HeaderText = "Saldo Inicial";
                // C2 formats as currency with two decimals in the current culture.
                dgvSesiones.Columns["SaldoInicial"].DefaultCellStyle.Format = "C2";
                dgvSesiones.Columns["SaldoFinal"].HeaderText = "Saldo Final";
                dgvSesiones.Columns["SaldoFinal"].DefaultCellStyle.Format = "C2";
                dgvSesiones.Columns["Diferencia"].DefaultCellStyle.Format = "C2";
            }

            // Colorear filas
            ColorearFilas();

            lblTotal.Text = $"Total de sesiones: {datos.Count}";
        }
        catch (Exception ex)
        {
            // Any failure from the service or the binding is reported here, and the form stays
            // open.
            MessageBox.Show($"Error al cargar historial: {ex.Message}", 
                "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Reapplied on every load, each time creating new Font objects for headers and cells.
    /// </summary>
    private void StyleGrid()
    {
        dgvSesiones.EnableHeadersVisualStyles = false;
        dgvSesiones.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
        dgvSesiones.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
        dgvSesiones.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
        dgvSesiones.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
        dgvSesiones.ColumnHeadersHeight = 40;

        dgvSesiones.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
        dgvSesiones.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
        dgvSesiones.DefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
        dgvSesiones.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
        dgvSesiones.DefaultCellStyle.SelectionForeColor = Color.White;
        dgvSesiones.RowTemplate.Height = 35;

        dgvSesiones.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(45, 45, 65);
        dgvSesiones.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;

        dgvSesiones.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        dgvSesiones.GridColor = Color.FromArgb(60, 60, 80);
        dgvSesiones.BackgroundColor = Color.FromArgb(40, 40, 60);
    }

    /// <summary>
    /// Closed sessions ("Cerrada") turn red when Diferencia is below zero and green otherwise, so a
    /// difference of exactly 0 is green; open ones ("Abierta") turn yellow. Any other state, or a
    /// null Estado, keeps the grid's default or alternating colors.
    /// </summary>
    private void ColorearFilas()
    {
        foreach (DataGridViewRow row in dgvSesiones.Rows)
        {
            if (row.Cells["Estado"].Value != null)
            {
                string estado = row.Cells["Estado"].Value.ToString() ?? "";
                decimal diferencia = 0;
                
                if (row.Cells["Diferencia"].Value != null)
                {
                    // A null Diferencia leaves the value at 0, which on a closed session yields
                    // green.
                    diferencia = Convert.ToDecimal(row.Cells["Diferencia"].Value);
                }

                if (estado == "Cerrada")
                {
                    if (diferencia < 0)
                    {
                        // Error de caja - rojo
                        row.DefaultCellStyle.BackColor = Color.FromArgb(80, 40, 40);
                        row.DefaultCellStyle.ForeColor = Color.LightCoral;
                        row.DefaultCellStyle.SelectionBackColor = Color.FromArgb(120, 60, 60);
                    }
                    else if (diferencia >= 0)
                    {
                        // Caja correcta - verde
                        row.DefaultCellStyle.BackColor = Color.FromArgb(40, 70, 40);
                        row.DefaultCellStyle.ForeColor = Color.LightGreen;
                        row.DefaultCellStyle.SelectionBackColor = Color.FromArgb(60, 100, 60);
                    }
                }
                else if (estado == "Abierta")
                {
                    // Caja abierta - amarillo
                    row.DefaultCellStyle.BackColor = Color.FromArgb(70, 70, 40);
                    row.DefaultCellStyle.ForeColor = Color.Khaki;
                    row.DefaultCellStyle.SelectionBackColor = Color.FromArgb(100, 100, 60);
                }
            }
        }
    }

    private void btnFiltrar_Click(object? sender, EventArgs e)
    {
        // Reloads with the current pickers and combo; the user list itself is not refreshed.
        CargarHistorial();
    }

    private void dgvSesiones_CellDoubleClick(object? sender, DataGridViewCellEventArgs e)
    {
        // Double-clicking a column header reports RowIndex -1, which is ignored.
        if (e.RowIndex < 0) return;

        int sesionId = Convert.ToInt32(dgvSesiones.Rows[e.RowIndex].Cells["Id"].Value);
        MostrarMovimientos(sesionId);
    }

    /// <summary>
    /// An empty result shows a notice and returns without opening any window.
    /// </summary>
    private void MostrarMovimientos(int sesionId)
    {
        var movimientos = _cajaService.GetMovimientosSesion(sesionId);

        if (movimientos.Count == 0)
        {
            MessageBox.Show("Esta sesión no tiene movimientos registrados.", 
                "Sin Movimientos", MessageBoxButtons.OK, MessageBoxIcon.Information);
            return;
        }

        // Crear ventana modal con movimientos
        using var frm = new Form
        {
            Text = $"Movimientos de Sesión #{sesionId}",
            Size = new Size(650, 450),
            StartPosition = FormStartPosition.CenterParent,
            BackColor = Color.FromArgb(40, 40, 60)
        };

        var dgv = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            BackgroundColor = Color.FromArgb(40, 40, 60),
            BorderStyle = BorderStyle.None,
            RowHeadersVisible = false
        };

        dgv.EnableHeadersVisualStyles = false;
        dgv.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
        dgv.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
        dgv.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
        dgv.ColumnHeadersHeight = 35;

        dgv.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
        dgv.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
        dgv.DefaultCellStyle.Font = new Font("Segoe UI", 10);
        dgv.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
        dgv.RowTemplate.Height = 30;
        dgv.GridColor = Color.FromArgb(60, 60, 80);

        // Only the hour and minute of each movement are shown, not its date.
        var datos = movimientos.Select(m => new
        {
            Hora = m.Fecha.ToString("HH:mm"),
            m.Tipo,
            m.Descripcion,
            m.Monto
        }).ToList();

        dgv.DataSource = datos;

        if (dgv.Columns.Count > 0)
        {
            dgv.Columns["Monto"].DefaultCellStyle.Format = "C2";
        }

        // Colorear segun tipo
        dgv.DataBindingComplete += (s, ev) =>
        {
            foreach (DataGridViewRow row in dgv.Rows)
            {
                string tipo = row.Cells["Tipo"].Value?.ToString() ?? "";
                if (tipo == "Ingreso" || tipo == "Venta")
                {
                    row.DefaultCellStyle.ForeColor = Color.LightGreen;
                }
                else if (tipo == "Egreso")
                {
                    row.DefaultCellStyle.ForeColor = Color.LightCoral;
                }
            }
        };

        frm.Controls.Add(dgv);
        // Blocks until the window is closed, with this form as its owner.
        frm.ShowDialog(this);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// dgvSesiones is added before pnlFiltros; WinForms docks the last-added control first, so the
    /// panel takes the top 100 pixels and the grid fills the rest. This method also hooks Load, the
    /// Filter click and the grid double-click.
    /// </summary>
    private void InitializeComponent()
    {
        pnlFiltros = new Panel();
        lblTotal = new Label();
        btnFiltrar = new Button();
        cmbUsuario = new ComboBox();
        lblUsuario = new Label();
        dtpHasta = new DateTimePicker();
        lblHasta = new Label();
        dtpDesde = new DateTimePicker();
        lblDesde = new Label();
        lblTitulo = new Label();
        dgvSesiones = new DataGridView();
        pnlFiltros.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)dgvSesiones).BeginInit();
        SuspendLayout();
        // 
        // pnlFiltros
        // 
        pnlFiltros.BackColor = Color.FromArgb(30, 30, 46);
        pnlFiltros.Controls.Add(lblTotal);
        pnlFiltros.Controls.Add(btnFiltrar);
        pnlFiltros.Controls.Add(cmbUsuario);
        pnlFiltros.Controls.Add(lblUsuario);
        pnlFiltros.Controls.Add(dtpHasta);
        pnlFiltros.Controls.Add(lblHasta);
        pnlFiltros.Controls.Add(dtpDesde);
        pnlFiltros.Controls.Add(lblDesde);
        pnlFiltros.Controls.Add(lblTitulo);
        pnlFiltros.Dock = DockStyle.Top;
        pnlFiltros.Location = new Point(0, 0);
        pnlFiltros.Name = "pnlFiltros";
        pnlFiltros.Padding = new Padding(15);
        pnlFiltros.Size = new Size(900, 100);
        pnlFiltros.TabIndex = 0;
        // 
        // lblTotal
        // 
        lblTotal.Anchor = AnchorStyles.Top | AnchorStyles.Right;
        lblTotal.Font = new Font("Segoe UI", 10F);
        lblTotal.ForeColor = Color.LightGray;
        lblTotal.Location = new Point(700, 60);
        lblTotal.Name = "lblTotal";
        lblTotal.Size = new Size(180, 25);
        lblTotal.TabIndex = 8;
        lblTotal.Text = "Total: 0 sesiones";
        lblTotal.TextAlign = ContentAlignment.MiddleRight;
        // 
        // btnFiltrar
        // 
        btnFiltrar.BackColor = Color.FromArgb(0, 122, 204);
        btnFiltrar.Cursor = Cursors.Hand;
        btnFiltrar.FlatAppearance.BorderSize = 0;
        btnFiltrar.FlatStyle = FlatStyle.Flat;
        btnFiltrar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
        btnFiltrar.ForeColor = Color.White;
        btnFiltrar.Location = new Point(580, 55);
        btnFiltrar.Name = "btnFiltrar";
        btnFiltrar.Size = new Size(100, 32);
        btnFiltrar.TabIndex = 7;
        btnFiltrar.Text = "🔍 Filtrar";
        btnFiltrar.UseVisualStyleBackColor = false;
        btnFiltrar.Click += btnFiltrar_Click;
        // 
        // cmbUsuario
        // 
        cmbUsuario.BackColor = Color.FromArgb(50, 50, 70);
        cmbUsuario.DropDownStyle = ComboBoxStyle.DropDownList;
        cmbUsuario.FlatStyle = FlatStyle.Flat;
        cmbUsuario.Font = new Font("Segoe UI", 10F);
        cmbUsuario.ForeColor = Color.White;
        cmbUsuario.FormattingEnabled = true;
        cmbUsuario.Location = new Point(420, 57);
        cmbUsuario.Name = "cmbUsuario";
        cmbUsuario.Size = new Size(140, 25);
        cmbUsuario.TabIndex = 6;
        // 
        // lblUsuario
        // 
        lblUsuario.AutoSize = true;
        lblUsuario.Font = new Font("Segoe UI", 10F);
        lblUsuario.ForeColor = Color.White;
        lblUsuario.Location = new Point(355, 60);
        lblUsuario.Name = "lblUsuario";
        lblUsuario.Size = new Size(59, 19);
        lblUsuario.TabIndex = 5;
        lblUsuario.Text = "Usuario:";
        // 
        // dtpHasta
        // 
        dtpHasta.CalendarForeColor = Color.White;
        dtpHasta.Font = new Font("Segoe UI", 10F);
        dtpHasta.Format = DateTimePickerFormat.Short;
        dtpHasta.Location = new Point(240, 57);
        dtpHasta.Name = "dtpHasta";
        dtpHasta.Size = new Size(100, 25);
        dtpHasta.TabIndex = 4;
        // 
        // lblHasta
        // 
        lblHasta.AutoSize = true;
        lblHasta.Font = new Font("Segoe UI", 10F);
        lblHasta.ForeColor = Color.White;
        lblHasta.Location = new Point(190, 60);
        lblHasta.Name = "lblHasta";
        lblHasta.Size = new Size(47, 19);
        lblHasta.TabIndex = 3;
        lblHasta.Text = "Hasta:";
        // 
        // dtpDesde
        // 
        dtpDesde.CalendarForeColor = Color.White;
        dtpDesde.Font = new Font("Segoe UI", 10F);
        dtpDesde.Format = DateTimePickerFormat.Short;
        dtpDesde.Location = new Point(75, 57);
        dtpDesde.Name = "dtpDesde";
        dtpDesde.Size = new Size(100, 25);
        dtpDesde.TabIndex = 2;
        // 
        // lblDesde
        // 
        lblDesde.AutoSize = true;
        lblDesde.Font = new Font("Segoe UI", 10F);
        lblDesde.ForeColor = Color.White;
        lblDesde.Location = new Point(18, 60);
        lblDesde.Name = "lblDesde";
        lblDesde.Size = new Size(51, 19);
        lblDesde.TabIndex = 1;
        lblDesde.Text = "Desde:";
        // 
        // lblTitulo
        // 
        lblTitulo.AutoSize = true;
        lblTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
        lblTitulo.ForeColor = Color.White;
        lblTitulo.Location = new Point(15, 15);
        lblTitulo.Name = "lblTitulo";
        lblTitulo.Size = new Size(225, 25);
        lblTitulo.TabIndex = 0;
        lblTitulo.Text = "📊 Historial de Caja";
        // 
        // dgvSesiones
        // 
        dgvSesiones.AllowUserToAddRows = false;
        dgvSesiones.AllowUserToDeleteRows = false;
        dgvSesiones.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        dgvSesiones.BackgroundColor = Color.FromArgb(40, 40, 60);
        dgvSesiones.BorderStyle = BorderStyle.None;
        dgvSesiones.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
        dgvSesiones.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        dgvSesiones.Dock = DockStyle.Fill;
        dgvSesiones.GridColor = Color.FromArgb(60, 60, 80);
        dgvSesiones.Location = new Point(0, 100);
        dgvSesiones.Name = "dgvSesiones";
        dgvSesiones.ReadOnly = true;
        dgvSesiones.RowHeadersVisible = false;
        dgvSesiones.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        dgvSesiones.Size = new Size(900, 450);
        dgvSesiones.TabIndex = 1;
        dgvSesiones.CellDoubleClick += dgvSesiones_CellDoubleClick;
        // 
        // FormHistorialCaja
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.FromArgb(40, 40, 60);
        ClientSize = new Size(900, 550);
        Controls.Add(dgvSesiones);
        Controls.Add(pnlFiltros);
        Name = "FormHistorialCaja";
        Text = "Historial de Caja";
        Load += FormHistorialCaja_Load;
        pnlFiltros.ResumeLayout(false);
        pnlFiltros.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)dgvSesiones).EndInit();
        ResumeLayout(false);
    }
}
