/*
 * Runs one of four sales reports over a date range, shows the rows in a grid and puts a summed
 * money total in the footer. The constructor builds the controls, sets a 30-day default range and
 * the first report type, then wires the events. The generate handler picks a ReportService query
 * by matching the combo box text exactly, binds the result, and sums one money column. After each
 * bind, the grid's binding-complete handler formats any total columns as currency. Double-clicking
 * a row or pressing the detail button loads that sale by its Id column and opens it in a modal
 * dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrivaNo.Services;
using System.Linq;
using System.Collections.Generic;
using PrivaNo.Core.Entities;

namespace PrivaNo.Forms
{
    public class FormReportes : Form
    {
        private readonly ReportService _reportService;

        private System.ComponentModel.IContainer components;
        private Panel panelHeader;
        private Label lblTitulo;
        private Panel panelFilters;
        private DateTimePicker dtpInicio;
        private Label lblInicio;
        private DateTimePicker dtpFin;
        private Label lblFin;
        private ComboBox cbTipoReporte;
        private Label lblTipo;
        private Button btnGenerar;
        private Button btnVerDetalles;
        private Panel panelFooter;
        private Label lblTotal;
        private Button btnCerrar;
        private DataGridView dgvResultados;

        public FormReportes()
        {
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
            _reportService = new ReportService();
            
            // Default dates
            dtpInicio.Value = DateTime.Today.AddDays(-30);
            dtpFin.Value = DateTime.Today;
            
            // Index 0 is "Ventas por Período". The list is DropDownList, so SelectedItem is one of
            // the four fixed strings and is not null on the first click.
            cbTipoReporte.SelectedIndex = 0;
            
                    btnGenerar.Click += BtnGenerar_Click;
                    btnVerDetalles.Click += BtnVerDetalles_Click;
                    btnCerrar.Click += (s, e) => this.Close();
                    dgvResultados.CellDoubleClick += DgvResultados_CellDoubleClick;
            
                    // Style Grid
                    StyleGrid();
                }

                /// <summary>
                /// Runs after InitializeComponent, so these values replace the designer's header
                /// colour, cell font and selection colours. For example, the header background
                /// becomes blue instead of dark.
                /// </summary>
                private void StyleGrid()
                {
            dgvResultados.EnableHeadersVisualStyles = false;
            dgvResultados.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(0, 122, 204);
            dgvResultados.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgvResultados.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            
            dgvResultados.DefaultCellStyle.Font = new Font("Segoe UI", 9.5f);
            dgvResultados.DefaultCellStyle.SelectionBackColor = Color.FromArgb(230, 240, 255);
            dgvResultados.DefaultCellStyle.SelectionForeColor = Color.Black;
            
            // Raised after every DataSource assignment, including the reset to null, so column
            // formatting follows whichever report was just bound.
            dgvResultados.DataBindingComplete += DgvResultados_DataBindingComplete;
        }

        /// <summary>
        /// Disabling the button stops a second click from starting an overlapping query while the
        /// await is pending. The finally block re-enables it on success and on error. If the text
        /// matches no branch, the grid stays empty and the label stays "Total: -".
        /// </summary>
        private async void BtnGenerar_Click(object sender, EventArgs e)
        {
            btnGenerar.Enabled = false;
            btnGenerar.Text = "Cargando...";
            dgvResultados.DataSource = null;
            lblTotal.Text = "Total: -";
            
            try
            {
                DateTime desde = dtpInicio.Value;
                DateTime hasta = dtpFin.Value;
                string tipo = cbTipoReporte.SelectedItem.ToString();

                // These strings must match the combo items character for character, accents
                // included, or the branch is silently skipped.
                if (tipo == "Ventas por Período")
                {
                    var ventas = await _reportService.GetVentasPorRango(desde, hasta);
                    // Flattens each sale into grid columns and puts "Consumidor Final" in place of
                    // a null Cliente. The property names Id and Total are the column names that
                    // the detail lookup and currency formatting look for.
                    var result = ventas.Select(v => new {
                        v.Id,
                        Fecha = v.Fecha,
                        Cliente = v.Cliente != null ? v.Cliente.Nombre : "Consumidor Final",
                        v.Total,
                        v.TipoComprobante,
                        v.Estado,
                        v.Cajero
                    }).ToList();
                    
                    dgvResultados.DataSource = result;
                    // Sums every returned sale, whatever its Estado.
                    var totalVentas = ventas.Sum(v => v.Total);
                    lblTotal.Text = $"Total Vendido: {totalVentas:C}";
                }
                else if (tipo == "Productos Más Vendidos")
                {
                    // Only the top 10 products are requested, so this total covers those 10 and
                    // not the whole period.
                    var productos = await _reportService.GetProductosMasVendidos(desde, hasta, 10);
                    dgvResultados.DataSource = productos;
                    var totalProductos = productos.Sum(p => p.TotalGenerado);
                    lblTotal.Text = $"Total (Top Productos): {totalProductos:C}";
                }
                else if (tipo == "Ventas por Cajero")
                {
                    var cajeros = await _reportService.GetVentasPorCajero(desde, hasta);
                    dgvResultados.DataSource = cajeros;
                    var totalCajeros = cajeros.Sum(c => c.TotalVendido);
                    lblTotal.Text = $"Total Acumulado: {totalCajeros:C}";
                }
                else if (tipo == "Ventas por Método de Pago")
                {
                    var metodos = await _reportService.GetVentasPorMetodoPago(desde, hasta);
                    dgvResultados.DataSource = metodos;
                    var totalMetodos = metodos.Sum(m => m.TotalVendido);
                    lblTotal.Text = $"Total Acumulado: {totalMetodos:C}";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al generar reporte: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                btnGenerar.Enabled = true;
                btnGenerar.Text = "Generar";
            }
        }
        
        /// <summary>
        /// Each report binds a different row shape, so each currency column is formatted only if a
        /// column with that name exists. "C2" is currency with two decimals in the current culture.
        /// </summary>
        private void DgvResultados_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Format columns
            dgvResultados.ClearSelection();
            
            if (dgvResultados.Columns["Total"] != null)
            {
                dgvResultados.Columns["Total"].DefaultCellStyle.Format = "C2";
            }
            if (dgvResultados.Columns["TotalGenerado"] != null)
            {
                dgvResultados.Columns["TotalGenerado"].DefaultCellStyle.Format = "C2";
            }
            if (dgvResultados.Columns["TotalVendido"] != null)
            {
                dgvResultados.Columns["TotalVendido"].DefaultCellStyle.Format = "C2";
            }
        }

        private void DgvResultados_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 when the column header is double-clicked.
            if (e.RowIndex < 0) return;
            AbrirDetalleVenta(e.RowIndex);
        }

        private void BtnVerDetalles_Click(object sender, EventArgs e)
        {
            // The grid uses full-row selection, but the selection is cleared after each bind.
            // Until the user clicks a row, this shows the prompt instead.
            if (dgvResultados.SelectedRows.Count > 0)
            {
                int rowIndex = dgvResultados.SelectedRows[0].Index;
                AbrirDetalleVenta(rowIndex);
            }
            else
            {
                MessageBox.Show("Seleccione una venta para ver el detalle.", "Atención", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private async void AbrirDetalleVenta(int rowIndex)
        {
            // Only results with a column named Id can be traced to a sale; the sales-by-period
            // projection is one of them.
            if (dgvResultados.Columns["Id"] == null)
            {
                MessageBox.Show("El reporte actual no permite ver detalles de venta.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                int ventaId = Convert.ToInt32(dgvResultados.Rows[rowIndex].Cells["Id"].Value);
                var venta = await _reportService.GetVentaConDetalles(ventaId);

                if (venta != null)
                {
                    // The dialog is modal, and the using block disposes it once ShowDialog
                    // returns.
                    using (var form = new FormDetalleVenta(venta))
                    {
                        form.ShowDialog();
                    }
                }
                else
                {
                    MessageBox.Show("No se pudo cargar la venta.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar detalles: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid is added to Controls before the docked panels. It therefore fills only the
        /// space left after the header and filters dock to the top and the footer docks to the
        /// bottom.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new DataGridViewCellStyle();
            panelHeader = new Panel();
            lblTitulo = new Label();
            panelFilters = new Panel();
            btnVerDetalles = new Button();
            btnGenerar = new Button();
            cbTipoReporte = new ComboBox();
            lblTipo = new Label();
            dtpFin = new DateTimePicker();
            lblFin = new Label();
            dtpInicio = new DateTimePicker();
            lblInicio = new Label();
            panelFooter = new Panel();
            lblTotal = new Label();
            btnCerrar = new Button();
            dgvResultados = new DataGridView();
            panelHeader.SuspendLayout();
            panelFilters.SuspendLayout();
            panelFooter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dgvResultados).BeginInit();
            SuspendLayout();

            // panelHeader
            panelHeader.BackColor = Color.FromArgb(40, 40, 60);
            panelHeader.Controls.Add(lblTitulo);
            panelHeader.Dock = DockStyle.Top;
            panelHeader.Location = new Point(0, 0);
            panelHeader.Name = "panelHeader";
            panelHeader.Size = new Size(984, 60);
            panelHeader.TabIndex = 0;

            // lblTitulo
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 15.75f, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(23, 15);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(234, 30);
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Reportes y Estadísticas";

            // panelFilters
            panelFilters.BackColor = Color.FromArgb(30, 30, 46);
            panelFilters.Controls.Add(btnVerDetalles);
            panelFilters.Controls.Add(btnGenerar);
            panelFilters.Controls.Add(cbTipoReporte);
            panelFilters.Controls.Add(lblTipo);
            panelFilters.Controls.Add(dtpFin);
            panelFilters.Controls.Add(lblFin);
            panelFilters.Controls.Add(dtpInicio);
            panelFilters.Controls.Add(lblInicio);
            panelFilters.Dock = DockStyle.Top;
            panelFilters.Location = new Point(0, 60);
            panelFilters.Name = "panelFilters";
            panelFilters.Size = new Size(984, 70);
            panelFilters.TabIndex = 1;

            // btnGenerar
            btnGenerar.BackColor = Color.FromArgb(0, 122, 204);
            btnGenerar.FlatAppearance.BorderSize = 0;
            btnGenerar.FlatStyle = FlatStyle.Flat;
            btnGenerar.Font = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            btnGenerar.ForeColor = Color.White;
            btnGenerar.Location = new Point(750, 20);
            btnGenerar.Name = "btnGenerar";
            btnGenerar.Size = new Size(120, 30);
            btnGenerar.TabIndex = 6;
            btnGenerar.Text = "Generar";
            btnGenerar.UseVisualStyleBackColor = false;

            // btnVerDetalles
            btnVerDetalles.BackColor = Color.FromArgb(40, 40, 60);
            btnVerDetalles.FlatAppearance.BorderColor = Color.Gray;
            btnVerDetalles.FlatStyle = FlatStyle.Flat;
            btnVerDetalles.Font = new Font("Segoe UI", 9.75f, FontStyle.Regular);
            btnVerDetalles.ForeColor = Color.White;
            btnVerDetalles.Location = new Point(880, 20);
            btnVerDetalles.Name = "btnVerDetalles";
            btnVerDetalles.Size = new Size(90, 30);
            btnVerDetalles.TabIndex = 7;
            btnVerDetalles.Text = "Ver Detalle";
            btnVerDetalles.UseVisualStyleBackColor = false;

            // cbTipoReporte
            cbTipoReporte.BackColor = Color.FromArgb(40, 40, 60);
            cbTipoReporte.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTipoReporte.FlatStyle = FlatStyle.Flat;
            cbTipoReporte.Font = new Font("Segoe UI", 9.75f);
            cbTipoReporte.ForeColor = Color.White;
            cbTipoReporte.FormattingEnabled = true;
            cbTipoReporte.Items.AddRange(new object[] { "Ventas por Período", "Productos Más Vendidos", "Ventas por Cajero", "Ventas por Método de Pago" });
            cbTipoReporte.Location = new Point(520, 23);
            cbTipoReporte.Name = "cbTipoReporte";
            cbTipoReporte.Size = new Size(200, 25);
            cbTipoReporte.TabIndex = 5;

            // lblTipo
            lblTipo.AutoSize = true;
            lblTipo.Font = new Font("Segoe UI", 9.75f);
            lblTipo.ForeColor = Color.White;
            lblTipo.Location = new Point(475, 27);
            lblTipo.Name = "lblTipo";
            lblTipo.Size = new Size(37, 17);
            lblTipo.TabIndex = 4;
            lblTipo.Text = "Tipo:";

            // dtpFin
            dtpFin.CalendarMonthBackground = Color.FromArgb(40, 40, 60);
            dtpFin.Format = DateTimePickerFormat.Short;
            dtpFin.Location = new Point(313, 23);
            dtpFin.Name = "dtpFin";
            dtpFin.Size = new Size(120, 23);
            dtpFin.TabIndex = 3;

            // lblFin
            lblFin.AutoSize = true;
            lblFin.Font = new Font("Segoe UI", 9.75f);
            lblFin.ForeColor = Color.White;
            lblFin.Location = new Point(247, 27);
            lblFin.Name = "lblFin";
            lblFin.Size = new Size(61, 17);
            lblFin.TabIndex = 2;
            lblFin.Text = "Fecha Fin";

            // dtpInicio
            dtpInicio.CalendarMonthBackground = Color.FromArgb(40, 40, 60);
            dtpInicio.Format = DateTimePickerFormat.Short;
            dtpInicio.Location = new Point(100, 23);
            dtpInicio.Name = "dtpInicio";
            dtpInicio.Size = new Size(120, 23);
            dtpInicio.TabIndex = 1;

            // lblInicio
            lblInicio.AutoSize = true;
            lblInicio.Font = new Font("Segoe UI", 9.75f);
            lblInicio.ForeColor = Color.White;
            lblInicio.Location = new Point(23, 27);
            lblInicio.Name = "lblInicio";
            lblInicio.Size = new Size(75, 17);
            lblInicio.TabIndex = 0;
            lblInicio.Text = "Fecha Inicio";

            // panelFooter
            panelFooter.BackColor = Color.FromArgb(40, 40, 60);
            panelFooter.Controls.Add(lblTotal);
            panelFooter.Controls.Add(btnCerrar);
            panelFooter.Dock = DockStyle.Bottom;
            panelFooter.Location = new Point(0, 501);
            panelFooter.Name = "panelFooter";
            panelFooter.Size = new Size(984, 60);
            panelFooter.TabIndex = 2;

            // lblTotal
            lblTotal.AutoSize = true;
            lblTotal.Font = new Font("Segoe UI", 12f, FontStyle.Bold);
            lblTotal.ForeColor = Color.FromArgb(0, 190, 136);
            lblTotal.Location = new Point(23, 20);
            lblTotal.Name = "lblTotal";
            lblTotal.Size = new Size(62, 21);
            lblTotal.TabIndex = 1;
            lblTotal.Text = "Total: -";

            // btnCerrar
            btnCerrar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCerrar.BackColor = Color.Gray;
            btnCerrar.FlatAppearance.BorderSize = 0;
            btnCerrar.FlatStyle = FlatStyle.Flat;
            btnCerrar.Font = new Font("Segoe UI", 9.75f);
            btnCerrar.ForeColor = Color.White;
            btnCerrar.Location = new Point(892, 18);
            btnCerrar.Name = "btnCerrar";
            btnCerrar.Size = new Size(80, 30);
            btnCerrar.TabIndex = 0;
            btnCerrar.Text = "Cerrar";
            btnCerrar.UseVisualStyleBackColor = false;

            // dgvResultados
            dgvResultados.AllowUserToAddRows = false;
            dgvResultados.AllowUserToDeleteRows = false;
            dgvResultados.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            dgvResultados.BackgroundColor = Color.FromArgb(40, 40, 60);
            dgvResultados.BorderStyle = BorderStyle.None;
            dgvResultados.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            dgvResultados.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerStyle.BackColor = Color.FromArgb(30, 30, 46);
            headerStyle.Font = new Font("Segoe UI Semibold", 10f, FontStyle.Bold);
            headerStyle.ForeColor = Color.White;
            headerStyle.SelectionBackColor = Color.FromArgb(30, 30, 46);
            headerStyle.SelectionForeColor = SystemColors.HighlightText;
            headerStyle.WrapMode = DataGridViewTriState.True;
            dgvResultados.ColumnHeadersDefaultCellStyle = headerStyle;
            dgvResultados.ColumnHeadersHeight = 40;
            dgvResultados.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            cellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = Color.FromArgb(40, 40, 60);
            cellStyle.Font = new Font("Segoe UI", 10f, FontStyle.Bold);
            cellStyle.ForeColor = Color.WhiteSmoke;
            cellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            cellStyle.SelectionForeColor = Color.White;
            cellStyle.WrapMode = DataGridViewTriState.False;
            dgvResultados.DefaultCellStyle = cellStyle;
            dgvResultados.AlternatingRowsDefaultCellStyle = cellStyle;
            dgvResultados.RowsDefaultCellStyle = cellStyle;
            dgvResultados.Dock = DockStyle.Fill;
            dgvResultados.EnableHeadersVisualStyles = false;
            dgvResultados.GridColor = Color.FromArgb(60, 60, 80);
            dgvResultados.Location = new Point(0, 130);
            dgvResultados.Name = "dgvResultados";
            dgvResultados.ReadOnly = true;
            dgvResultados.RowHeadersVisible = false;
            dgvResultados.RowTemplate.Height = 35;
            dgvResultados.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvResultados.Size = new Size(984, 371);
            dgvResultados.TabIndex = 3;

            // FormReportes
            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(984, 561);
            Controls.Add(dgvResultados);
            Controls.Add(panelFooter);
            Controls.Add(panelFilters);
            Controls.Add(panelHeader);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormReportes";
            Text = "Reportes";
            panelHeader.ResumeLayout(false);
            panelHeader.PerformLayout();
            panelFilters.ResumeLayout(false);
            panelFilters.PerformLayout();
            panelFooter.ResumeLayout(false);
            panelFooter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dgvResultados).EndInit();
            ResumeLayout(false);
        }
    }
}
