using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Purchase order for one supplier: its active products (only the low-stock ones unless the
    /// box is cleared) with an editable quantity to order, printed or saved as a PDF. Rows with a
    /// quantity of zero are left out of the order.
    /// </summary>
    public class FormGenerarPedido : Form
    {
        private readonly int _proveedorId;
        private readonly ProductoService _productoService = new ProductoService();
        private List<Producto> _productos = new List<Producto>();
        private List<ProductoPedidoItem> _items = new List<ProductoPedidoItem>();

        private Label lblTitulo = null!;
        private CheckBox chkSoloBajoStock = null!;
        private DataGridView gridItems = null!;
        private Button btnImprimir = null!;
        private Button btnPdf = null!;
        private Button btnCerrar = null!;

        public FormGenerarPedido(int proveedorId, string nombre)
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            _proveedorId = proveedorId;
            lblTitulo.Text = $"Pedido a: {nombre}";

            chkSoloBajoStock.CheckedChanged += (s, e) => LoadProductos();
            // Mono builds the columns again when the window is shown, so they are set up after each
            // binding: only the quantity is typed in.
            gridItems.DataBindingComplete += (s, e) =>
            {
                foreach (DataGridViewColumn col in gridItems.Columns) col.ReadOnly = col.Name != "CantidadPedir";
                if (gridItems.Columns["Id"] != null) gridItems.Columns["Id"].Visible = false;
            };
            btnImprimir.Click += BtnImprimir_Click;
            btnPdf.Click += BtnPdf_Click;
            LoadProductos();
        }

        private void LoadProductos()
        {
            _productos = _productoService.GetByProveedor(_proveedorId, chkSoloBajoStock.Checked);
            // The suggested quantity is what is missing to reach the minimum stock.
            _items = _productos.Select(p => new ProductoPedidoItem
            {
                Id = p.Id,
                Codigo = p.Codigo,
                Nombre = p.Nombre,
                StockActual = p.StockActual,
                StockMinimo = p.StockMinimo,
                CantidadPedir = Math.Max(0, p.StockMinimo - p.StockActual)
            }).ToList();
            gridItems.DataSource = _items;
        }

        /// <summary>
        /// The rows to order, or null (after telling the user) when no row has a quantity.
        /// </summary>
        private List<ProductoPedidoItem>? ItemsAPedir()
        {
            gridItems.EndEdit();
            var items = _items.Where(i => i.CantidadPedir > 0).ToList();
            if (items.Count == 0)
            {
                MessageBox.Show("Ingrese la cantidad a pedir de al menos un producto.", "Pedido vacío", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return items;
        }

        private void BtnImprimir_Click(object? sender, EventArgs e)
        {
            var items = ItemsAPedir();
            if (items == null) return;
            var proveedor = new ProveedorService().GetById(_proveedorId);
            if (proveedor == null) return;
            new OrderService().ImprimirPedido(proveedor, items);
        }

        private void BtnPdf_Click(object? sender, EventArgs e)
        {
            var items = ItemsAPedir();
            if (items == null) return;
            var proveedor = new ProveedorService().GetById(_proveedorId);
            if (proveedor == null) return;

            using var sfd = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = $"Pedido_{proveedor.Nombre}_{DateTime.Now:yyyyMMdd}.pdf" };
            if (sfd.ShowDialog() != DialogResult.OK) return;

            try
            {
                Configuracion config;
                using (var db = new AppDbContext()) config = db.Configuraciones.FirstOrDefault() ?? new Configuracion();
                var orden = items.Select(i => new OrdenItem { Producto = _productos.First(p => p.Id == i.Id), CantidadPedir = i.CantidadPedir }).ToList();
                new PdfOrderService().GenerarOrdenCompra(sfd.FileName, proveedor, orden, config.NombreNegocio, config.Direccion ?? "", config.Telefono ?? "");
                MessageBox.Show("Orden de compra generada en:\n" + sfd.FileName, "PDF Generado", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al generar el PDF: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            // Sized first: anchored controls keep their distances to the edges from here on.
            ClientSize = new Size(784, 480);
            lblTitulo = new Label { Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 12), AutoSize = true };
            chkSoloBajoStock = new CheckBox { Text = "Solo productos con stock bajo", Checked = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.White, Location = new Point(12, 45), AutoSize = true };

            gridItems = new DataGridView
            {
                Location = new Point(12, 75), Size = new Size(760, 345), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = Color.FromArgb(30, 30, 46), BorderStyle = BorderStyle.None, GridColor = Color.FromArgb(60, 60, 80),
                CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal, EnableHeadersVisualStyles = false, ColumnHeadersHeight = 35
            };
            gridItems.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridItems.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridItems.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold);
            gridItems.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridItems.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridItems.DefaultCellStyle.Font = new Font("Segoe UI", 10F);
            gridItems.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridItems.DefaultCellStyle.SelectionForeColor = Color.White;
            // A typed quantity that is not a number is dropped instead of showing the grid's error box.
            gridItems.DataError += (s, e) => { e.Cancel = true; };

            btnImprimir = new Button { Text = "🖨 Imprimir", Location = new Point(12, 430), Size = new Size(120, 35), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, BackColor = Color.FromArgb(0, 122, 204), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F, FontStyle.Bold) };
            btnImprimir.FlatAppearance.BorderSize = 0;
            btnPdf = new Button { Text = "📄 Generar PDF", Location = new Point(142, 430), Size = new Size(140, 35), Anchor = AnchorStyles.Bottom | AnchorStyles.Left, BackColor = Color.FromArgb(231, 76, 60), ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F, FontStyle.Bold) };
            btnPdf.FlatAppearance.BorderSize = 0;
            btnCerrar = new Button { Text = "Cerrar", Location = new Point(672, 430), Size = new Size(100, 35), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, BackColor = Color.Gray, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, DialogResult = DialogResult.Cancel };
            btnCerrar.FlatAppearance.BorderSize = 0;

            Controls.AddRange(new Control[] { lblTitulo, chkSoloBajoStock, gridItems, btnImprimir, btnPdf, btnCerrar });
            CancelButton = btnCerrar;
            Text = "Generar Pedido";
            BackColor = Color.FromArgb(30, 30, 46);
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
