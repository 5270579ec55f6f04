/*
 * Shows a read-only grid of products that need restocking, optionally filtered by supplier. The
 * constructor fills the supplier combo and wires its selection change to LoadProductos.
 * LoadProductos asks ReabastecimientoService for the list and projects each product into display
 * columns, with the shortfall computed as minimum minus current stock.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Services;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Restock list: active products at or below their minimum stock, for every supplier or for
    /// the one chosen in the combo.
    /// </summary>
    public class FormReabastecer : Form
    {
        private readonly ReabastecimientoService _service;
        private Label lblTitulo = null!;
        private Label lblProveedor = null!;
        private ComboBox cmbProveedor = null!;
        private Label lblTotal = null!;
        private DataGridView gridProductos = null!;
        private Button btnCerrar = null!;

        public FormReabastecer()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            _service = new ReabastecimientoService();

            // Index 0 is "Todos"; the suppliers follow in the service's name order.
            cmbProveedor.Items.Add("Todos");
            foreach (var p in new ProveedorService().GetAll()) cmbProveedor.Items.Add(p);
            cmbProveedor.DisplayMember = "Nombre";
            cmbProveedor.SelectedIndex = 0;
            // Hooked after SelectedIndex is set to 0, so that first selection does not trigger a
            // load; the explicit call below does the first load.
            cmbProveedor.SelectedIndexChanged += (s, e) => LoadProductos();
            LoadProductos();
        }

        private void LoadProductos()
        {
            try
            {
                int? proveedorId = (cmbProveedor.SelectedItem as PrivaNo.Core.Entities.Proveedor)?.Id;
                var lista = _service.GetProductosBajoStock(proveedorId);
                // Faltante is derived per row: a minimum of 10 with 4 in stock shows 6.
                gridProductos.DataSource = lista.Select(p => new
                {
                    Proveedor = p.Proveedor != null ? p.Proveedor.Nombre : "Sin Proveedor",
                    p.Codigo,
                    p.Nombre,
                    Stock = p.StockActual,
                    Minimo = p.StockMinimo,
                    Faltante = p.StockMinimo - p.StockActual
                }).ToList();
                lblTotal.Text = $"Productos a reponer: {lista.Count}";
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar productos: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            // Sized first: anchored controls keep their distances to the edges from here on.
            ClientSize = new Size(784, 470);
            lblTitulo = new Label { Text = "Reabastecimiento (Stock Bajo)", Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 12), AutoSize = true };
            lblProveedor = new Label { Text = "Proveedor:", Font = new Font("Segoe UI", 10F), ForeColor = Color.White, Location = new Point(12, 50), AutoSize = true };
            cmbProveedor = new ComboBox { Location = new Point(95, 47), Size = new Size(250, 25), DropDownStyle = ComboBoxStyle.DropDownList, Font = new Font("Segoe UI", 10F), BackColor = Color.FromArgb(40, 40, 60), ForeColor = Color.White };
            lblTotal = new Label { Font = new Font("Segoe UI", 10F, FontStyle.Bold), ForeColor = Color.LightSkyBlue, Location = new Point(12, 432), AutoSize = true, Anchor = AnchorStyles.Bottom | AnchorStyles.Left };

            gridProductos = new DataGridView
            {
                Location = new Point(12, 85), Size = new Size(760, 335), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.FromArgb(30, 30, 46), BorderStyle = BorderStyle.None, GridColor = Color.FromArgb(60, 60, 80),
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal, EnableHeadersVisualStyles = false, ColumnHeadersHeight = 35
            };
            gridProductos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridProductos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridProductos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold);
            gridProductos.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProductos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridProductos.DefaultCellStyle.Font = new Font("Segoe UI", 10F);
            gridProductos.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridProductos.DefaultCellStyle.SelectionForeColor = Color.White;

            btnCerrar = new Button { Text = "Cerrar", Location = new Point(672, 428), Size = new Size(100, 30), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, BackColor = Color.Gray, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };
            btnCerrar.FlatAppearance.BorderSize = 0;

            Controls.AddRange(new Control[] { lblTitulo, lblProveedor, cmbProveedor, gridProductos, lblTotal, btnCerrar });
            CancelButton = btnCerrar;
            Text = "Reabastecer";
            BackColor = Color.FromArgb(30, 30, 46);
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
