/*
 * A window for looking up already-issued receipts one number at a time on a remote consult service
 * and reprinting a chosen one as a PDF. Both query buttons read the session values from
 * AfipConfig, map the combo choice to a numeric type code, clear the shared DataTable and fill it
 * row by row from awaited lookups. The grid is bound to that table, so the print handler reads the
 * selected row back by column name and passes its values to PdfBillingService. While one query
 * runs, both query buttons are disabled, so only one loop fills the table at a time.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    public class FormConsultarComprobantes : Form
    {
        /// <summary>
        /// Bound to the grid and shared by both query handlers, which clear and refill it. The
        /// print handler reads its columns back through the grid's selected row.
        /// </summary>
        private DataTable _dtComprobantes = null!;

        /// <summary>
        /// Dispose releases this only when it is non-null. InitializeComponent here never assigns
        /// it.
        /// </summary>
        private System.ComponentModel.IContainer? components = null;
        private Label lblDesde = null!;
        private Label lblHasta = null!;
        private TextBox txtDesde = null!;
        private TextBox txtHasta = null!;
        private Button btnConsultar = null!;
        private Button btnUltimo = null!;
        private DataGridView dgvComprobantes = null!;
        private Button btnImprimir = null!;
        private ComboBox cmbTipoFactura = null!;

        public FormConsultarComprobantes()
        {
            // Controls must exist before InitDataTable binds the grid and before the combo index
            // is set, because the combo's items are added in InitializeComponent.
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
            InitDataTable();
            // Index 1 is "Factura B", which the query handlers map to type code 6.
            cmbTipoFactura.SelectedIndex = 1;
        }

        private void InitDataTable()
        {
            _dtComprobantes = new DataTable();
            // btnImprimir_Click reads cells by these exact names and unboxes Nro and DocNro as
            // long and Total as double. Renaming a column or changing its type breaks printing.
            _dtComprobantes.Columns.Add("Nro", typeof(long));
            _dtComprobantes.Columns.Add("Tipo", typeof(string));
            _dtComprobantes.Columns.Add("Fecha", typeof(string));
            _dtComprobantes.Columns.Add("DocNro", typeof(long));
            _dtComprobantes.Columns.Add("Total", typeof(double));
            _dtComprobantes.Columns.Add("CAE", typeof(string));
            _dtComprobantes.Columns.Add("VtoCAE", typeof(string));
            dgvComprobantes.DataSource = _dtComprobantes;
        }

        private async void btnConsultar_Click(object sender, EventArgs e)
        {
            // The session token and sign are read on every click, so a login done after the form
            // opened is picked up.
            string cuitEmisor = AfipConfig.Cuit;
            string token = AfipConfig.Token;
            string sign = AfipConfig.Sign;

            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(sign))
            {
                MessageBox.Show("No hay sesión activa con AFIP.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Both numbers must parse before any button state changes, so a bad entry leaves the
            // grid as it was.
            if (!long.TryParse(txtDesde.Text, out long desde) || !long.TryParse(txtHasta.Text, out long hasta))
            {
                MessageBox.Show("Ingrese números válidos para Desde y Hasta.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The range is inclusive, so 100 to 150 passes and queries 51 numbers, while 100 to
            // 151 is rejected. If Desde is greater than Hasta the difference is negative, the
            // check passes, and the loop below runs zero times, which leaves an empty grid.
            if (hasta - desde > 50)
            {
                MessageBox.Show("El rango máximo es de 50 comprobantes.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnConsultar.Enabled = false;
            btnUltimo.Enabled = false; // one query fills the grid at a time
            btnConsultar.Text = "Consultando...";
            // Clearing first keeps rows from an earlier query from mixing with this one.
            _dtComprobantes.Clear();

            var service = new AfipConsultService();

            // Determinar tipo de factura según el ComboBox
            int cbteTipo = cmbTipoFactura.SelectedIndex == 0 ? 1 : (cmbTipoFactura.SelectedIndex == 2 ? 11 : 6);

            // Each number is awaited in turn, so rows are added in ascending order and the UI
            // stays responsive between calls.
            for (long i = desde; i <= hasta; i++)
            {
                var (response, error) = await service.ConsultarComprobanteAsync(token, sign, cuitEmisor, cbteTipo, 1, i);

                // A number that returns an error or no response adds no row, and the loop goes on
                // to the next one.
                if (error == null && response != null)
                {
                    try
                    {
                        var result = response.FECompConsultarResult;
                        if (result != null && result.ResultGet != null)
                        {
                            // A missing type code falls back to 6, which the next line shows as
                            // "B". Only 11 maps to "C" and only 1 maps to "A".
                            int cmpTipo = (int)(result.ResultGet.CbteTipo ?? 6);
                            string tipoStr = cmpTipo == 11 ? "C" : (cmpTipo == 1 ? "A" : "B");

                            _dtComprobantes.Rows.Add(
                                (long)result.ResultGet.CbteDesde,
                                tipoStr,
                                (string)result.ResultGet.CbteFch,
                                (long)result.ResultGet.DocNro,
                                (double)result.ResultGet.ImpTotal,
                                (string)(result.ResultGet.CodAutorizacion ?? ""),
                                (string)(result.ResultGet.FchVto ?? "")
                            );
                        }
                    }
                    catch { }
                }
            }

            // These lines restore the buttons and label after the loop, whatever number of rows
            // was found.
            btnConsultar.Enabled = true;
            btnUltimo.Enabled = true;
            btnConsultar.Text = "Consultar Rango";
            dgvComprobantes.Refresh();
        }

        private async void btnUltimo_Click(object sender, EventArgs e)
        {
            string cuitEmisor = AfipConfig.Cuit;
            string token = AfipConfig.Token;
            string sign = AfipConfig.Sign;

            // Only the token is checked here before querying.
            if (string.IsNullOrEmpty(token))
            {
                MessageBox.Show("No hay sesión activa.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            btnUltimo.Enabled = false;
            btnConsultar.Enabled = false; // one query fills the grid at a time
            btnUltimo.Text = "Buscando...";
            _dtComprobantes.Clear();

            var service = new AfipConsultService();
            
            // Determinar tipo de factura según el ComboBox
            int cbteTipo = cmbTipoFactura.SelectedIndex == 0 ? 1 : (cmbTipoFactura.SelectedIndex == 2 ? 11 : 6);
            // The same type code selects which series' last number is fetched, and that same code
            // is used for the lookups below.
            var (lastCbte, err) = await service.ObtenerUltimoComprobanteAsync(token, sign, cuitEmisor, cbteTipo, 1);
            
            // An error or a last number of zero or less ends the query. The buttons are restored
            // here because this early return skips the restore at the end of the method.
            if (err != null || lastCbte <= 0)
            {
                MessageBox.Show("Error: " + err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnUltimo.Enabled = true;
                btnConsultar.Enabled = true;
                btnUltimo.Text = "Últimos 10";
                return;
            }

            // This line starts from the last number and goes back at most nine. For example, last
            // 120 gives 111 to 120, and last 5 is clamped to 1 to 5. The range is written into the
            // text boxes so Consultar Rango can repeat it.
            long desde = Math.Max(1, lastCbte - 9);
            txtDesde.Text = desde.ToString();
            txtHasta.Text = lastCbte.ToString();

            // This loop fills rows the same way as btnConsultar_Click. Failed lookups and
            // unreadable results are skipped.
            for (long i = desde; i <= lastCbte; i++)
            {
                var (response, error) = await service.ConsultarComprobanteAsync(token, sign, cuitEmisor, cbteTipo, 1, i);
                
                if (error == null && response != null)
                {
                    try
                    {
                        var result = response.FECompConsultarResult;
                        if (result != null && result.ResultGet != null)
                        {
                            int cmpTipo = (int)(result.ResultGet.CbteTipo ?? 6);
                            string tipoStr = cmpTipo == 11 ? "C" : (cmpTipo == 1 ? "A" : "B");

                            _dtComprobantes.Rows.Add(
                                (long)result.ResultGet.CbteDesde,
                                tipoStr,
                                (string)result.ResultGet.CbteFch,
                                (long)result.ResultGet.DocNro,
                                (double)result.ResultGet.ImpTotal,
                                (string)(result.ResultGet.CodAutorizacion ?? ""),
                                (string)(result.ResultGet.FchVto ?? "")
                            );
                        }
                    }
                    catch { }
                }
            }

            btnUltimo.Enabled = true;
            btnConsultar.Enabled = true;
            btnUltimo.Text = "Últimos 10";
            dgvComprobantes.Refresh();
        }

        private void btnImprimir_Click(object sender, EventArgs e)
        {
            // FullRowSelect mode makes a selected cell count as a selected row. Only the first
            // selected row is printed.
            if (dgvComprobantes.SelectedRows.Count == 0)
            {
                MessageBox.Show("Seleccione un comprobante de la lista.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                var row = dgvComprobantes.SelectedRows[0];
                long nro = (long)row.Cells["Nro"].Value;
                // A null cell falls back to "B" for the type and to an empty string for the CAE
                // and its due date.
                string tipo = row.Cells["Tipo"].Value?.ToString() ?? "B";
                string cae = row.Cells["CAE"].Value?.ToString() ?? "";
                string vto = row.Cells["VtoCAE"].Value?.ToString() ?? "";
                double total = (double)row.Cells["Total"].Value;
                long docNro = (long)row.Cells["DocNro"].Value;

                string clienteEtiqueta;
                string nroDoc;
                // A positive document number is printed with a label, for example 30111222 with
                // type "A" gives "Cliente CUIT 30111222". Zero or less prints "Consumidor Final"
                // with an empty number.
                if (docNro > 0)
                {
                    nroDoc = docNro.ToString();
                    clienteEtiqueta = tipo == "A" ? $"Cliente CUIT {docNro}" : $"Cliente DNI/CUIT {docNro}";
                }
                else
                {
                    nroDoc = "";
                    clienteEtiqueta = "Consumidor Final";
                }

                var pdfService = new PdfBillingService();
                // The generator returns the path of the file it wrote, which is shown and then
                // opened.
                string pdfPath = pdfService.GenerarFacturaPdf(
                    nro, cae, vto, total, tipo, clienteEtiqueta, nroDoc);

                MessageBox.Show("PDF Generado en:\n" + pdfPath, "PDF Generado", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // Abre el PDF automáticamente para que el operador pueda reimprimirlo
                using (var proceso = new System.Diagnostics.Process
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo(pdfPath) { UseShellExecute = true }
                }) proceso.Start();
            }
            catch (Exception ex)
            {
                // A failure while reading the row, generating the PDF or starting the viewer is
                // reported here instead of ending the click.
                MessageBox.Show("Error al generar PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// This method releases the designer container when disposing, then the form's own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls, fills the combo's three items in the order the index
        /// mapping expects, and attaches the three Click handlers. The grid is read-only, with no
        /// add or delete rows, so it only shows what the handlers put in the table.
        /// </summary>
        private void InitializeComponent()
        {
            lblDesde = new Label();
            lblHasta = new Label();
            txtDesde = new TextBox();
            txtHasta = new TextBox();
            btnConsultar = new Button();
            btnUltimo = new Button();
            dgvComprobantes = new DataGridView();
            btnImprimir = new Button();
            cmbTipoFactura = new ComboBox();
            ((System.ComponentModel.ISupportInitialize)dgvComprobantes).BeginInit();
            SuspendLayout();
            // 
            // lblDesde
            // 
            lblDesde.AutoSize = true;
            lblDesde.ForeColor = Color.White;
            lblDesde.Location = new Point(39, 27);
            lblDesde.Margin = new Padding(4, 0, 4, 0);
            lblDesde.Name = "lblDesde";
            lblDesde.Size = new Size(56, 20);
            lblDesde.TabIndex = 0;
            lblDesde.Text = "Desde:";
            // 
            // lblHasta
            // 
            lblHasta.AutoSize = true;
            lblHasta.ForeColor = Color.White;
            lblHasta.Location = new Point(193, 27);
            lblHasta.Margin = new Padding(4, 0, 4, 0);
            lblHasta.Name = "lblHasta";
            lblHasta.Size = new Size(53, 20);
            lblHasta.TabIndex = 1;
            lblHasta.Text = "Hasta:";
            // 
            // txtDesde
            // 
            txtDesde.Location = new Point(39, 53);
            txtDesde.Margin = new Padding(4, 4, 4, 4);
            txtDesde.Name = "txtDesde";
            txtDesde.Size = new Size(127, 27);
            txtDesde.TabIndex = 2;
            // 
            // txtHasta
            // 
            txtHasta.Location = new Point(193, 53);
            txtHasta.Margin = new Padding(4, 4, 4, 4);
            txtHasta.Name = "txtHasta";
            txtHasta.Size = new Size(127, 27);
            txtHasta.TabIndex = 3;
            // 
            // btnConsultar
            // 
            btnConsultar.Location = new Point(347, 53);
            btnConsultar.Margin = new Padding(4, 4, 4, 4);
            btnConsultar.Name = "btnConsultar";
            btnConsultar.Size = new Size(129, 31);
            btnConsultar.TabIndex = 4;
            btnConsultar.Text = "Consultar Rango";
            btnConsultar.UseVisualStyleBackColor = true;
            btnConsultar.Click += btnConsultar_Click;
            // 
            // btnUltimo
            // 
            btnUltimo.Location = new Point(489, 53);
            btnUltimo.Margin = new Padding(4, 4, 4, 4);
            btnUltimo.Name = "btnUltimo";
            btnUltimo.Size = new Size(129, 31);
            btnUltimo.TabIndex = 5;
            btnUltimo.Text = "Últimos 10";
            btnUltimo.UseVisualStyleBackColor = true;
            btnUltimo.Click += btnUltimo_Click;
            // 
            // dgvComprobantes
            // 
            dgvComprobantes.AllowUserToAddRows = false;
            dgvComprobantes.AllowUserToDeleteRows = false;
            dgvComprobantes.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvComprobantes.Location = new Point(39, 107);
            dgvComprobantes.Margin = new Padding(4, 4, 4, 4);
            dgvComprobantes.Name = "dgvComprobantes";
            dgvComprobantes.ReadOnly = true;
            dgvComprobantes.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvComprobantes.Size = new Size(797, 400);
            dgvComprobantes.TabIndex = 6;
            // 
            // btnImprimir
            // 
            btnImprimir.Location = new Point(707, 520);
            btnImprimir.Margin = new Padding(4, 4, 4, 4);
            btnImprimir.Name = "btnImprimir";
            btnImprimir.Size = new Size(129, 31);
            btnImprimir.TabIndex = 7;
            btnImprimir.Text = "Imprimir PDF";
            btnImprimir.UseVisualStyleBackColor = true;
            btnImprimir.Click += btnImprimir_Click;
            // 
            // cmbTipoFactura
            // 
            cmbTipoFactura.FormattingEnabled = true;
            cmbTipoFactura.Items.AddRange(new object[] { "Factura A", "Factura B", "Factura C" });
            cmbTipoFactura.Location = new Point(630, 53);
            cmbTipoFactura.Margin = new Padding(4, 4, 4, 4);
            cmbTipoFactura.Name = "cmbTipoFactura";
            cmbTipoFactura.Size = new Size(127, 28);
            cmbTipoFactura.TabIndex = 8;
            // 
            // FormConsultarComprobantes
            // 
            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(0, 30, 46);
            ClientSize = new Size(874, 573);
            Controls.Add(cmbTipoFactura);
            Controls.Add(btnImprimir);
            Controls.Add(dgvComprobantes);
            Controls.Add(btnUltimo);
            Controls.Add(btnConsultar);
            Controls.Add(txtHasta);
            Controls.Add(txtDesde);
            Controls.Add(lblHasta);
            Controls.Add(lblDesde);
            Font = new Font("Segoe UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            Margin = new Padding(4, 4, 4, 4);
            Name = "FormConsultarComprobantes";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Consultar Comprobantes";
            ((System.ComponentModel.ISupportInitialize)dgvComprobantes).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
