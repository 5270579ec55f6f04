/*
 * Lets the user search active products, tick the ones that need labels and set how many copies of
 * each, then passes that list with the paper and label settings to LabelService to write a PDF,
 * which is then opened. LoadProductos fills the grid from the database and keeps each row's tick
 * and count in _marcas across searches. GetSelectedProducts reads the ticked rows back into
 * product and copy pairs, matching them by Id against _productos. UpdateInfo uses it for the
 * running totals and BtnGenerarPdf_Click for printing, while UpdatePreview works out how many
 * labels fit on one page.
 */
using PrivaNo.Core.Entities;
using PrivaNo.Core.Models;
using PrivaNo.Data;
using PrivaNo.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    public partial class FormEtiquetas : Form
    {
        /// <summary>
        /// One database context serves every query LoadProductos runs while the form is open.
        /// </summary>
        private AppDbContext _context;
        private LabelService _labelService;
        /// <summary>
        /// Products from the last load; GetSelectedProducts finds row products here by Id, so a
        /// ticked row whose Id is missing yields no label.
        /// </summary>
        private List<Producto> _productos;
        // Tick and copy count per product Id, kept while the search reloads the grid.
        private readonly Dictionary<int, (bool seleccionado, object cantidad)> _marcas = new Dictionary<int, (bool, object)>();

        public FormEtiquetas()
        {
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            _context = new AppDbContext();
            _labelService = new LabelService();
            
            // The search reloads from the database on every keystroke; the ticks and copy counts
            // already entered are kept (_marcas).
            txtBuscar.TextChanged += (s, e) => LoadProductos(txtBuscar.Text);
            btnGenerarPdf.Click += BtnGenerarPdf_Click;
            btnSeleccionarTodos.Click += BtnSeleccionarTodos_Click;
            btnLimpiar.Click += BtnLimpiar_Click;
            gridProductos.CellValueChanged += GridProductos_CellValueChanged;
            // A checkbox click is committed at once, so the totals follow it.
            gridProductos.CellContentClick += (s, e) => { if (gridProductos.CurrentCell is DataGridViewCheckBoxCell) gridProductos.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            gridProductos.CellEndEdit += (s, e) => UpdateInfo();
            cmbTamanoPapel.SelectedIndexChanged += (s, e) => UpdatePreview();
            numAncho.ValueChanged += (s, e) => UpdatePreview();
            numAlto.ValueChanged += (s, e) => UpdatePreview();

            StyleGrid();
            // All handlers are wired before this line, so setting the index fires
            // SelectedIndexChanged and UpdatePreview replaces the designer's placeholder layout
            // text.
            cmbTamanoPapel.SelectedIndex = 0;
            LoadProductos();
        }

        /// <summary>
        /// Works out how many labels fit on one page. Example: A4 is 210 by 297 mm, which leaves
        /// 190 by 277 mm inside the margins; a 50 by 30 mm label gives 3 columns and 9 rows, shown
        /// as "3 x 9 = 27".
        /// </summary>
        private void UpdatePreview()
        {
            try
            {
                // Dimensiones de hoja según tamaño
                float pageWidth = cmbTamanoPapel.Text == "Letter" || cmbTamanoPapel.Text == "Oficio" ? 215.9f : 210f;
                float pageHeight = cmbTamanoPapel.Text == "Letter" ? 279.4f : cmbTamanoPapel.Text == "Oficio" ? 355.6f : 297f;
                // Must stay equal to PageMarginMm in BtnGenerarPdf_Click, or the preview will not
                // match the PDF.
                float margin = 10f;

                float usableWidth = pageWidth - (margin * 2);
                float usableHeight = pageHeight - (margin * 2);

                float lblWidth = (float)numAncho.Value;
                float lblHeight = (float)numAlto.Value;

                // The cast drops the fraction, so partial labels are not counted (190 / 50 = 3.8
                // gives 3).
                int cols = (int)(usableWidth / lblWidth);
                int rows = (int)(usableHeight / lblHeight);

                // A label wider than the usable area, such as 200 mm on A4, gives 0 columns; the
                // count is raised to 1.
                if (cols < 1) cols = 1;
                if (rows < 1) rows = 1;

                lblPreview.Text = $"Layout: {cols} x {rows} = {cols * rows} u./pág";
            }
            catch
            {
                lblPreview.Text = "Layout: --";
            }
        }

        private void LoadProductos(string filtro = "")
        {
            try
            {
                var query = _context.Productos.Where(p => p.Activo);
                
                if (!string.IsNullOrWhiteSpace(filtro))
                {
                    // Both the filter and the fields are lowercased, so the match on name or code
                    // ignores case.
                    filtro = filtro.ToLower();
                    query = query.Where(p => p.Nombre.ToLower().Contains(filtro) || 
                                            p.Codigo.ToLower().Contains(filtro));
                }

                _productos = query.OrderBy(p => p.Nombre).ToList();
                
                // Before the rows are cleared, each row's tick and raw copy count are stored by
                // Id, so products hidden by the filter get their marks back when they reappear.
                foreach (DataGridViewRow row in gridProductos.Rows)
                    _marcas[Convert.ToInt32(row.Cells["colId"].Value)] = (Convert.ToBoolean(row.Cells["colSeleccionar"].Value ?? false), row.Cells["colCantidad"].Value);
                gridProductos.Rows.Clear();
                foreach (var p in _productos)
                {
                    // A product never shown before starts unticked with 1 copy.
                    var marca = _marcas.TryGetValue(p.Id, out var m) ? m : (false, 1);
                    gridProductos.Rows.Add(marca.seleccionado, p.Id, p.Codigo, p.Nombre, $"$ {p.PrecioVenta:N2}", marca.cantidad);
                }
                // Totals count only rows now in the grid, so ticked products hidden by the current
                // filter are neither counted nor printed.
                UpdateInfo();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar productos: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void StyleGrid()
        {
            gridProductos.EnableHeadersVisualStyles = false;
            gridProductos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridProductos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridProductos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            gridProductos.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            
            gridProductos.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProductos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridProductos.DefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            gridProductos.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridProductos.DefaultCellStyle.SelectionForeColor = Color.White;
            
            gridProductos.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(45, 45, 65);
            gridProductos.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;
        }

        private void BtnGenerarPdf_Click(object sender, EventArgs e)
        {
            try
            {
                var selectedProducts = GetSelectedProducts();
                if (selectedProducts.Count == 0)
                {
                    MessageBox.Show("Seleccione al menos un producto.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // The copy counts travel with the products; the config carries only the page and
                // label settings.
                var config = new LabelPrintConfig
                {
                    PageSizeName = cmbTamanoPapel.Text,
                    LabelWidthMm = (float)numAncho.Value,
                    LabelHeightMm = (float)numAlto.Value,
                    PageMarginMm = 10,
                    MostrarPrecio = chkMostrarPrecio.Checked,
                    FormatoOferta = chkFormatoOferta.Checked
                };

                using (var saveDialog = new SaveFileDialog())
                {
                    saveDialog.Filter = "PDF Files|*.pdf";
                    saveDialog.FileName = $"Etiquetas_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                    
                    if (saveDialog.ShowDialog() == DialogResult.OK)
                    {
                        // The path the service returns is opened with the shell, so the system's
                        // default PDF viewer shows it.
                        string path = _labelService.GenerarEtiquetasPdf(selectedProducts, config, saveDialog.FileName);
                        MessageBox.Show($"Etiquetas generadas exitosamente.\n\n{selectedProducts.Sum(s => s.cantidad)} etiquetas en total.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        
                        // Abrir el PDF
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al generar etiquetas: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the product and copy pairs from the ticked rows in grid order. A count that is
        /// empty, not a number or below 1 becomes 1: for "abc", TryParse sets 0, which is then
        /// raised to 1.
        /// </summary>
        private List<(Producto producto, int cantidad)> GetSelectedProducts()
        {
            var result = new List<(Producto, int)>();
            
            foreach (DataGridViewRow row in gridProductos.Rows)
            {
                bool isSelected = Convert.ToBoolean(row.Cells["colSeleccionar"].Value ?? false);
                if (isSelected)
                {
                    int productoId = Convert.ToInt32(row.Cells["colId"].Value);
                    int cantidad = 1;
                    
                    if (row.Cells["colCantidad"].Value != null)
                    {
                        int.TryParse(row.Cells["colCantidad"].Value.ToString(), out cantidad);
                    }
                    
                    if (cantidad < 1) cantidad = 1;
                    
                    var producto = _productos.FirstOrDefault(p => p.Id == productoId);
                    if (producto != null)
                    {
                        result.Add((producto, cantidad));
                    }
                }
            }
            
            return result;
        }

        private void BtnSeleccionarTodos_Click(object sender, EventArgs e)
        {
            // The first row alone decides: if it is unticked, every row is ticked; otherwise every
            // row is unticked. On an empty grid the value is false and the button text is reset.
            bool allSelected = gridProductos.Rows.Count > 0 && 
                              !Convert.ToBoolean(gridProductos.Rows[0].Cells["colSeleccionar"].Value ?? false);
            
            foreach (DataGridViewRow row in gridProductos.Rows)
            {
                row.Cells["colSeleccionar"].Value = allSelected;
            }
            
            btnSeleccionarTodos.Text = allSelected ? "☐ Deseleccionar" : "☑ Seleccionar";
            UpdateInfo();
        }

        private void BtnLimpiar_Click(object sender, EventArgs e)
        {
            // _marcas is cleared as well, so products hidden by the current search also lose their
            // ticks and counts.
            _marcas.Clear();
            foreach (DataGridViewRow row in gridProductos.Rows)
            {
                row.Cells["colSeleccionar"].Value = false;
                row.Cells["colCantidad"].Value = 1;
            }
            
            btnSeleccionarTodos.Text = "☑ Seleccionar";
            UpdateInfo();
        }

        private void GridProductos_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report row index -1 and are ignored.
            if (e.RowIndex >= 0)
            {
                UpdateInfo();
            }
        }

        /// <summary>
        /// Recounts from the grid on each call, so the label shows the same pairs the PDF would
        /// receive: ticked products and the sum of their copies.
        /// </summary>
        private void UpdateInfo()
        {
            var selected = GetSelectedProducts();
            int totalProductos = selected.Count;
            int totalEtiquetas = selected.Sum(s => s.cantidad);
            lblInfo.Text = $"{totalProductos} productos seleccionados | {totalEtiquetas} etiquetas";
        }
    }
}
