/*
 * Shows the product catalog one page at a time and lets the user act on it. Products are filtered
 * on the server by search text, low stock and an inactive toggle. Admins can create, edit and
 * toggle products, run a bulk price adjustment, import and export CSV, and edit stock directly in
 * the grid. In selection mode the window instead returns the chosen product to its caller. A
 * single AppDbContext lives as long as the form. The fields _paginaActual, _totalPaginas and
 * _busquedaActual are shared by every handler that calls LoadProductos, which rebuilds the grid,
 * the counters and the pager after each change.
 */
using PrivaNo.Data;
using PrivaNo.Core.Entities;
using PrivaNo.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Formulario para administrar productos, permitiendo crear, editar, desactivar, importar/exportar y visualizar el inventario de productos en la aplicación.
    /// </summary>
    public class FormProductos : Form
    {
        /// <summary>
        /// Contexto de base de datos utilizado para acceder a los productos y categorías.
        /// </summary>
        private AppDbContext _context;

        /// <summary>
        /// Set by LoadProductos to the visible range, for example "Mostrando 51-100 de 130", or to
        /// "Sin resultados" when the filter matches nothing.
        /// </summary>
        private Label lblTotalProductos;
        private Button btnAjusteMasivo;

        /// <summary>
        /// Rows per page used by both the Skip/Take query and the range label; with 130 matching
        /// products this gives 3 pages of 50, 50 and 30.
        /// </summary>
        private const int _tamanoPagina = 50;
        private Button _btnAnterior;
        private Button _btnSiguiente;
        private Label _lblPagina;

        /// <summary>
        /// Getter para indicar si el formulario está en modo selección de producto.
        /// Setter para cambiar el modo de selección.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ModoSeleccion { get; set; }
        /// <summary>
        /// Getter para acceder al producto seleccionado en modo de selección. Solo se puede acceder, no asignar.
        /// </summary>
        public Producto? ProductoSeleccionado { get; private set; }

        /// <summary>
        /// Permite iniciar el formulario de productos con un término de búsqueda predefinido.
        /// </summary>
        public void SetSearchTerm(string text)
        {
            // Setting Text raises txtBuscar.TextChanged, whose handler resets to page 1 and
            // reloads, so calling this method runs the search at once.
            txtBuscar.Text = text;
        }

        // ── Paginación server-side (el catálogo puede crecer a varios miles) ───
        private int _paginaActual = 1;
        /// <summary>
        /// Recomputed on every load and never below 1; the "next" button uses it as the upper bound
        /// for _paginaActual.
        /// </summary>
        private int _totalPaginas = 1;
        /// <summary>
        /// The search term used by the pager buttons, the checkboxes and AbrirAjusteMasivo; only
        /// the Buscar click and TextChanged assign it.
        /// </summary>
        private string _busquedaActual = "";

        /// <summary>
        /// Inicializa el formulario de gestión de productos y configura los eventos y la tabla de datos.
        /// </summary>
        public FormProductos(bool modoSeleccion = false)
        {
            // Must run first, because everything below reads or attaches to the controls it
            // creates.
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            // One context serves every handler until Dispose; entities it has tracked can be
            // stale, which is why the state toggle and the stock edit call Reload before reading.
            _context = new AppDbContext();
            ModoSeleccion = modoSeleccion;

            // Eventos de botones
            btnConfig.Click += (s, e) => { using (var f = new FormConfigProducto()) f.ShowDialog(); };
            btnNuevo.Click += btnNuevo_Click;
            btnEditar.Click += btnEditar_Click;
            btnEstado.Click += btnEstado_Click;
            // The grid fires this after any cell edit, but StyleGrid leaves only the StockActual
            // column editable, and the handler ignores every other column.
            gridProductos.CellEndEdit += GridProductos_CellEndEdit;
            // Mono builds the columns again when the window is shown, dropping the styling.
            gridProductos.DataBindingComplete += (s, e) => StyleGrid();
            gridProductos.DataError += (s, e) => { e.Cancel = true; }; // Suppress data errors in grid
            btnExportar.Click += btnExportar_Click;
            btnImportar.Click += btnImportar_Click;
            btnPlantilla.Click += btnPlantilla_Click;

            // Created in code and placed at fixed coordinates in the bottom panel; only
            // LoadProductos changes its text.
            lblTotalProductos = new Label
            {
                AutoSize = true,
                Font = new Font("Segoe UI", 10, FontStyle.Bold),
                ForeColor = Color.LightSkyBlue,
                Location = new Point(280, 15),
                Text = "Total listados: 0"
            };
            panelActions.Controls.Add(lblTotalProductos);

            // Created in code rather than in InitializeComponent, so both selection mode and
            // ApplyPermissions hide it explicitly along with the designer buttons.
            btnAjusteMasivo = new Button
            {
                Text = "📈 Ajuste Masivo",
                BackColor = Color.MediumPurple,
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 9, FontStyle.Bold),
                Size = new Size(130, 25),
                Location = new Point(340, 17) // Cerca de Ver Stock Bajo
            };
            btnAjusteMasivo.FlatAppearance.BorderSize = 0;
            btnAjusteMasivo.Click += (s, e) => AbrirAjusteMasivo();
            panelTop.Controls.Add(btnAjusteMasivo);

            // Eventos de búsqueda y filtros
            btnBuscar.Click += (s, e) => { _paginaActual = 1; _busquedaActual = txtBuscar.Text; LoadProductos(_busquedaActual); };
            // Besides typing, this also fires when SetSearchTerm assigns text or when
            // txtBuscar.Clear runs, so each of those also returns to page 1 with a fresh query.
            txtBuscar.TextChanged += (s, e) => { _paginaActual = 1; _busquedaActual = txtBuscar.Text; LoadProductos(_busquedaActual); }; // Búsqueda en tiempo real
            txtBuscar.KeyDown += TxtBuscar_KeyDown;
            // The checkboxes reuse _busquedaActual instead of reading txtBuscar, and restart at
            // page 1 because the number of pages can change.
            chkStockBajo.CheckedChanged += (s, e) => { _paginaActual = 1; LoadProductos(_busquedaActual); };
            chkMostrarInactivos.CheckedChanged += (s, e) => { _paginaActual = 1; LoadProductos(_busquedaActual); };

            // ── Controles de paginación (se agregan al panel de acciones) ──
            _btnAnterior = new Button { Text = "◄", Size = new Size(36, 26), FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(50, 50, 70), ForeColor = Color.White };
            _lblPagina = new Label { Text = "Pág 1 de 1", AutoSize = true, Font = new Font("Segoe UI", 9, FontStyle.Bold), ForeColor = Color.LightSkyBlue, TextAlign = ContentAlignment.MiddleCenter };
            _btnSiguiente = new Button { Text = "►", Size = new Size(36, 26), FlatStyle = FlatStyle.Flat, BackColor = Color.FromArgb(50, 50, 70), ForeColor = Color.White };
            // The guards keep _paginaActual within 1.._totalPaginas; LoadProductos also disables
            // each button at its end of the range.
            _btnAnterior.Click += (s, e) => { if (_paginaActual > 1) { _paginaActual--; LoadProductos(_busquedaActual); } };
            _btnSiguiente.Click += (s, e) => { if (_paginaActual < _totalPaginas) { _paginaActual++; LoadProductos(_busquedaActual); } };
            _btnAnterior.Location = new Point(560, 12);
            _lblPagina.Location = new Point(600, 16);
            _btnSiguiente.Location = new Point(675, 12);
            // Placed in the bottom panel. LoadProductos hides all three whenever there is only one
            // page.
            panelActions.Controls.AddRange(new Control[] { _btnAnterior, _lblPagina, _btnSiguiente });

            // Modo selección
            if (ModoSeleccion)
            {
                this.Text = "Seleccionar Producto";
                btnNuevo.Visible = false;
                btnEditar.Visible = false;
                btnEstado.Visible = false;
                btnImportar.Visible = false;
                btnExportar.Visible = false;
                btnPlantilla.Visible = false;
                btnConfig.Visible = false;
                btnAjusteMasivo.Visible = false;

                // RowIndex is -1 for a header double-click, so only data rows confirm a selection.
                gridProductos.CellDoubleClick += (s, e) =>
                {
                    if (e.RowIndex >= 0)
                        ConfirmarSeleccion();
                };
            }

            // The first load has an empty search, so it shows page 1 of active products ordered by
            // name.
            LoadProductos();

            // Permissions are skipped in selection mode because the constructor has already hidden
            // the same buttons there.
            if (!ModoSeleccion)
            {
                ApplyPermissions();
            }
        }

        /// <summary>
        /// Confirma la selección del producto en el grid y devuelve el resultado con DialogResult OK.
        /// </summary>
        private void ConfirmarSeleccion()
        {
            // With no selected row, nothing happens and the dialog stays open.
            if (gridProductos.SelectedRows.Count > 0)
            {
                // The Id column is hidden but still bound, and the cast expects the int that the
                // view model projection supplies.
                var id = (int)gridProductos.SelectedRows[0].Cells["Id"].Value;
                // Find returns the entity already tracked by this context if there is one,
                // otherwise it queries the database; the result is null if the row no longer
                // exists.
                ProductoSeleccionado = _context.Productos.Find(id);
                // Setting DialogResult before Close lets the code that called ShowDialog see OK
                // and read ProductoSeleccionado.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Abre el formulario para realizar un ajuste masivo de precios sobre la vista actual (filtrada).
        /// </summary>
        private void AbrirAjusteMasivo()
        {
            // Reutiliza la misma query que LoadProductos: la regla aplica a TODO lo que está
            // filtrado (no solo a la página visible), de modo que el usuario siempre sabe a
            // qué conjunto va a impactar.
            var query = _context.Productos.AsQueryable();
            // Applies the same three filters as LoadProductos, combined with AND, but without
            // ordering or paging, so the rule covers every match and not just the visible page.
            if (!chkMostrarInactivos.Checked) query = query.Where(p => p.Activo);
            if (!string.IsNullOrWhiteSpace(_busquedaActual))
            {
                var term = _busquedaActual.ToLower();
                query = query.Where(p => p.Nombre.ToLower().Contains(term) || p.Codigo.ToLower().Contains(term));
            }
            if (chkStockBajo.Checked) query = query.Where(p => p.StockActual <= p.StockMinimo);

            // Only the Ids are loaded; FormAjusteMasivo receives this list and does its own work
            // with it.
            var ids = query.Select(p => p.Id).ToList();

            // An empty filter result returns before the adjustment dialog opens.
            if (ids.Count == 0)
            {
                MessageBox.Show("No hay productos para actualizar.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The wording depends only on the search text and the low-stock box; for example, a
            // search matching 12 products gives "ÚNICAMENTE a los 12 productos del filtro actual".
            var descripcion = string.IsNullOrWhiteSpace(_busquedaActual) && !chkStockBajo.Checked
                ? $"Se aplicará la regla a TODOS los {ids.Count} productos activos."
                : $"Se aplicará la regla ÚNICAMENTE a los {ids.Count} productos del filtro actual.";

            using var frm = new FormAjusteMasivo(ids, descripcion);
            if (frm.ShowDialog() == DialogResult.OK)
            {
                // Reloads only when the dialog reports OK; the current page number is kept, and
                // LoadProductos clamps it if needed.
                LoadProductos(txtBuscar.Text);
            }
        }

        /// <summary>
        /// Configura los permisos de acceso a los controles según el rol del usuario actual.
        /// </summary>
        private void ApplyPermissions()
        {
            // Only a logged-in user whose Rol differs from "Admin" loses buttons; with no user,
            // everything stays visible. Export and the settings button are never hidden here.
            var user = AuthService.UsuarioActual;
            if (user != null && user.Rol != "Admin")
            {
                btnNuevo.Enabled = false;
                btnNuevo.Visible = false;

                btnEditar.Enabled = false;
                btnEditar.Visible = false;

                btnEstado.Enabled = false;
                btnEstado.Visible = false;

                btnImportar.Enabled = false;
                btnImportar.Visible = false;

                btnPlantilla.Enabled = false;
                btnPlantilla.Visible = false;

                btnAjusteMasivo.Enabled = false;
                btnAjusteMasivo.Visible = false;
            }
        }

        /// <summary>
        /// Carga la página actual de productos desde la base de datos, aplicando la búsqueda y filtros; la paginación
        /// es server-side porque el catálogo puede superar los miles de productos.
        /// </summary>
        private void LoadProductos(string? busqueda = "")
        {
            // Any failure in counting or in the page query shows a message, and the grid keeps the
            // rows it already had.
            try
            {
                // AsQueryable lets each filter below be added conditionally, so the database
                // receives one combined query.
                var query = _context.Productos.AsQueryable();

                if (!chkMostrarInactivos.Checked)
                {
                    query = query.Where(p => p.Activo);
                }

                if (!string.IsNullOrWhiteSpace(busqueda))
                {
                    // Lowercasing both the term and the columns makes the match case-insensitive;
                    // EF translates ToLower and Contains to SQL, so the database does the
                    // filtering.
                    var term = busqueda.ToLower();
                    query = query.Where(p => p.Nombre.ToLower().Contains(term) || p.Codigo.ToLower().Contains(term));
                }

                if (chkStockBajo.Checked)
                {
                    // The comparison includes equality, so a product with StockActual 5 and
                    // StockMinimo 5 counts as low stock.
                    query = query.Where(p => p.StockActual <= p.StockMinimo);
                }

                // The count uses the same filters as the page query, so the page count and the
                // range label agree with the rows shown.
                var total = query.Count();
                // The double division and Ceiling round partial pages up: 101 products give 3
                // pages. Zero products give 0, which Max raises to 1.
                _totalPaginas = Math.Max(1, (int)Math.Ceiling(total / (double)_tamanoPagina));
                // Clamps the page when a narrower filter shrinks the result, for example from page
                // 3 to page 1 when only 40 products remain.
                if (_paginaActual > _totalPaginas) _paginaActual = _totalPaginas;

                // A fixed order by Nombre keeps Skip/Take pages consistent between loads. Page 2
                // skips 50 rows and takes 50. The projection fetches only the grid's columns, and
                // products without a category get "Sin Categoría".
                var pagina = query.OrderBy(p => p.Nombre)
                                   .Skip((_paginaActual - 1) * _tamanoPagina)
                                   .Take(_tamanoPagina)
                                   .Select(p => new ProductoViewModel
                                   {
                                       Id = p.Id,
                                       Codigo = p.Codigo,
                                       Nombre = p.Nombre,
                                       StockActual = p.StockActual,
                                       PrecioVenta = p.PrecioVenta,
                                       UnidadMedida = p.UnidadMedida,
                                       Activo = p.Activo,
                                       Categoria = p.Categoria != null ? p.Categoria.Nombre : "Sin Categoría",
                                       Descripcion = p.Descripcion,
                                       Costo = p.Costo
                                   })
                                   .ToList();

                // Rebinding replaces the grid's columns, so StyleGrid runs again right after.
                gridProductos.DataSource = pagina;

                StyleGrid();

                // On page 3 with 130 products, desde is 2*50+1 = 101 and hasta is Min(150, 130) =
                // 130. With 0 products both are 0, but the label then shows "Sin resultados".
                int desde = total == 0 ? 0 : (_paginaActual - 1) * _tamanoPagina + 1;
                int hasta = Math.Min(_paginaActual * _tamanoPagina, total);

                if (lblTotalProductos != null)
                    lblTotalProductos.Text = total == 0 ? "Sin resultados" : $"Mostrando {desde}-{hasta} de {total}";

                if (_lblPagina != null)
                {
                    _lblPagina.Text = $"Pág {_paginaActual} de {_totalPaginas}";
                    // With a single page the pager is hidden completely; otherwise each arrow is
                    // enabled only when there is a page in its direction.
                    bool multiplesPaginas = _totalPaginas > 1;
                    _btnAnterior.Visible = multiplesPaginas;
                    _lblPagina.Visible = multiplesPaginas;
                    _btnSiguiente.Visible = multiplesPaginas;
                    _btnAnterior.Enabled = _paginaActual > 1;
                    _btnSiguiente.Enabled = _paginaActual < _totalPaginas;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar productos: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Aplica las configuraciones visuales a la tabla de productos, incluyendo colores, alineación y reglas de edición.
        /// </summary>
        private void StyleGrid()
        {
            // Id is hidden but stays bound, because the selection, edit, state and stock handlers
            // read Cells["Id"].
            if (gridProductos.Columns["Id"] != null) gridProductos.Columns["Id"].Visible = false;

            gridProductos.EnableHeadersVisualStyles = false;
            gridProductos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridProductos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridProductos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            gridProductos.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            gridProductos.ColumnHeadersHeight = 40;

            gridProductos.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProductos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridProductos.DefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            gridProductos.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            gridProductos.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridProductos.DefaultCellStyle.SelectionForeColor = Color.White;
            gridProductos.RowTemplate.Height = 35;

            // Habilitar edición de celda para stock
            gridProductos.ReadOnly = false; // Permitir editar stock
            // The grid as a whole is editable, but every column is locked first and then only
            // StockActual is reopened, so stock is the only value a user can type into.
            foreach (DataGridViewColumn col in gridProductos.Columns)
            {
                col.ReadOnly = true; // Default lectura
            }
            if (gridProductos.Columns["StockActual"] != null)
            {
                gridProductos.Columns["StockActual"].ReadOnly = false; // Editable
                // Sorting is turned off for stock and price; the grid holds a single server-sorted
                // page anyway.
                gridProductos.Columns["StockActual"].SortMode = DataGridViewColumnSortMode.NotSortable;
                gridProductos.Columns["StockActual"].DefaultCellStyle.BackColor = Color.FromArgb(50, 50, 70); // Indicador visual
                gridProductos.Columns["StockActual"].DefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold | FontStyle.Underline);
            }

            gridProductos.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProductos.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridProductos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridProductos.GridColor = Color.FromArgb(60, 60, 80);
            gridProductos.BackgroundColor = Color.FromArgb(40, 40, 60);

            gridProductos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            if (gridProductos.Columns["PrecioVenta"] != null)
            {
                gridProductos.Columns["PrecioVenta"].SortMode = DataGridViewColumnSortMode.NotSortable;
                // "C2" displays the price as currency with two decimals in the current culture.
                gridProductos.Columns["PrecioVenta"].DefaultCellStyle.Format = "C2";
            }

            // Colorear filas inactivas
            if (gridProductos.Columns["Activo"] != null)
            {
                // Activo is hidden but its values are still read by the row loop below.
                gridProductos.Columns["Activo"].Visible = false;
            }

            // Inactive rows are painted red. They appear only when chkMostrarInactivos is checked,
            // because otherwise the query filters them out.
            foreach (DataGridViewRow row in gridProductos.Rows)
            {
                var cell = row.Cells["Activo"];
                if (cell.Value != null && (bool)cell.Value == false)
                {
                    row.DefaultCellStyle.BackColor = Color.FromArgb(80, 40, 40);
                    row.DefaultCellStyle.ForeColor = Color.LightCoral;
                    row.DefaultCellStyle.SelectionBackColor = Color.FromArgb(120, 60, 60);
                }
            }
        }

        /// <summary>
        /// Maneja el evento de presionar una tecla en el campo de búsqueda, utilizado principalmente cuando se utiliza un
        /// lector de códigos de barras.
        /// </summary>
        private void TxtBuscar_KeyDown(object? sender, KeyEventArgs e)
        {
            // NOTA: Enter en modo selección es manejado por ProcessCmdKey (nivel de form)
            // para que funcione independientemente de en qué control esté el foco.
            if (e.KeyCode == Keys.Enter && !ModoSeleccion)
            {
                // Suppressing the key stops the Enter from reaching the TextBox itself.
                e.SuppressKeyPress = true;
                var textoBusqueda = txtBuscar.Text.Trim();

                // Whitespace-only input is ignored after Trim.
                if (string.IsNullOrEmpty(textoBusqueda)) return;

                // Buscar producto por código exacto (usualmente lo que venga del lector)
                var productoExacto = _context.Productos.FirstOrDefault(p => p.Codigo == textoBusqueda);

                // An exact code match opens that product's detail window without needing it to be
                // on the current page.
                if (productoExacto != null)
                {
                    using var f = new FormDetalleProducto(productoExacto.Id);
                    if (f.ShowDialog() == DialogResult.OK) LoadProductos(txtBuscar.Text);
                    // Clearing the text fires TextChanged, which reloads page 1 with an empty
                    // search, ready for the next scan.
                    txtBuscar.Clear();
                    txtBuscar.Focus();
                }
                else
                {
                    // Si no encontró por código, abrir la primera fila visible (coincidencia parcial por Nombre)
                    if (gridProductos.SelectedRows.Count > 0)
                    {
                        // With no exact code match, the detail window opens for whichever grid row
                        // is selected in the list already filtered by this text; if no row is
                        // selected, nothing opens.
                        var id = (int)gridProductos.SelectedRows[0].Cells["Id"].Value;
                        using var f = new FormDetalleProducto(id);
                        if (f.ShowDialog() == DialogResult.OK) LoadProductos(txtBuscar.Text);
                        txtBuscar.Clear();
                        txtBuscar.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Nuevo, abriendo el formulario de detalle de producto para crear un nuevo registro.
        /// </summary>
        private void btnNuevo_Click(object? sender, EventArgs e)
        {
            // The list reloads only when the detail window returns OK.
            using var f = new FormDetalleProducto();
            if (f.ShowDialog() == DialogResult.OK) LoadProductos(txtBuscar.Text);
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Editar, abriendo el formulario de detalle de producto con el producto seleccionado en el grid.
        /// </summary>
        private void btnEditar_Click(object? sender, EventArgs e)
        {
            if (gridProductos.SelectedRows.Count > 0)
            {
                // Editing uses the hidden Id of the selected row; with MultiSelect off there is at
                // most one selected row.
                var id = (int)gridProductos.SelectedRows[0].Cells["Id"].Value;
                using (var f = new FormDetalleProducto(id))
                {
                    if (f.ShowDialog() == DialogResult.OK) LoadProductos(txtBuscar.Text);
                }
            }
            else
            {
                MessageBox.Show("Seleccione un producto para editar.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Cambiar Estado, solicitando confirmación y alternando el estado de actividad del producto seleccionado.
        /// </summary>
        private void btnEstado_Click(object? sender, EventArgs e)
        {
            if (gridProductos.SelectedRows.Count > 0)
            {
                try
                {
                    var id = (int)gridProductos.SelectedRows[0].Cells["Id"].Value;
                    var producto = _context.Productos.Find(id);

                    if (producto != null)
                    {
                        _context.Entry(producto).Reload(); // the detail window may have changed it
                        // The new state is the opposite of the freshly reloaded value, so the
                        // confirmation text always names the change that will actually be saved.
                        var nuevoEstado = !producto.Activo;
                        var estadoTexto = nuevoEstado ? "ACTIVAR" : "DESACTIVAR";
                        if (MessageBox.Show($"¿Desea {estadoTexto} el producto '{producto.Nombre}'?",
                            "Confirmar Cambio de Estado", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            producto.Activo = nuevoEstado;
                            // SaveChanges writes every pending change in the shared context, not
                            // only this flag.
                            _context.SaveChanges();
                            // When inactive products are hidden, a product that was just
                            // deactivated disappears from the list after this reload.
                            LoadProductos(txtBuscar.Text);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al cambiar estado: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("Seleccione un producto para cambiar su estado.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Exportar, guiando al usuario para guardar los productos visibles en un archivo CSV.
        /// </summary>
        private void btnExportar_Click(object? sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog { Filter = "CSV Files|*.csv", FileName = "productos.csv" })
            {
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Extraer los productos de la vista actual del grid
                        var dataSource = gridProductos.DataSource as System.Collections.IList;
                        // Only the items bound to the grid are exported, meaning the current page
                        // of at most 50 ProductoViewModel rows, not every product that matches the
                        // filter.
                        var productosVisibles = new List<object>();
                        if (dataSource != null)
                        {
                            foreach (var item in dataSource) productosVisibles.Add(item);
                        }

                        PrivaNo.Core.Services.CsvService.ExportProductos(productosVisibles, sfd.FileName);
                        MessageBox.Show("Exportación exitosa.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error al exportar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Plantilla, guiando al usuario para guardar una plantilla CSV vacía y facilitar la importación de productos.
        /// </summary>
        private void btnPlantilla_Click(object? sender, EventArgs e)
        {
            using (var sfd = new SaveFileDialog { Filter = "CSV Files|*.csv", FileName = "plantilla_productos.csv" })
            {
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Any failure while writing the file shows a message instead of
                        // propagating.
                        PrivaNo.Core.Services.CsvService.GenerateTemplate(sfd.FileName);
                        MessageBox.Show("Plantilla guardada.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error al guardar plantilla: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Maneja el evento de clic en el botón Importar, permitiendo al usuario seleccionar un archivo CSV para importar o actualizar productos en la base de datos.
        /// </summary>
        private void btnImportar_Click(object? sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog { Filter = "CSV Files|*.csv" })
            {
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The result provides an error list and a list of parsed rows; both are
                        // used below.
                        var result = PrivaNo.Core.Services.CsvService.ImportProductos(ofd.FileName);

                        // Only the first five errors are shown, and any valid rows are still
                        // imported after this warning.
                        if (result.Errors.Count > 0)
                        {
                            MessageBox.Show(
                                $"Se encontraron {result.Errors.Count} errores. Los primeros 5:\n{string.Join("\n", result.Errors.Take(5))}",
                                "Advertencia de Importación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        // ProcessImport runs only when at least one row parsed.
                        if (result.Productos.Count > 0)
                        {
                            ProcessImport(result.Productos);
                        }
                        else
                        {
                            MessageBox.Show("No se encontraron productos válidos para importar.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error crítico al importar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Procesa la importación de productos desde un archivo CSV, creando nuevos productos o actualizando los existentes en la base de datos, y gestionando las categorías asociadas.
        /// </summary>
        private void ProcessImport(List<PrivaNo.Core.Services.CsvService.ProductoImportDto> importados)
        {
            // These counts are only reported once the whole import has committed.
            int nuevos = 0;
            int actualizados = 0;

            // One transaction covers the category saves inside the loop and the final product
            // save. It runs inside the execution strategy, as MySQL mode (retries on) requires.
            _context.Database.CreateExecutionStrategy().Execute(() => {
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    // Categories are loaded once and new ones are added to this list, so later
                    // rows with the same name reuse the category instead of creating it again.
                    var categoriasExistentes = _context.Categorias.ToList();

                    foreach (var dto in importados)
                    {
                        // Rows are matched to products by exact Codigo. A match updates every
                        // listed field, including StockActual and Activo. No match creates a new
                        // product.
                        // A code repeated in the file finds the product its earlier row added.
                        var productoExistente = _context.Productos.Local.FirstOrDefault(p => p.Codigo == dto.Codigo) ?? _context.Productos.FirstOrDefault(p => p.Codigo == dto.Codigo);

                        // With no match, a product is created with only Codigo set; the
                        // assignments below then fill the remaining fields for both new and
                        // existing products.
                        if (productoExistente == null)
                        {
                            productoExistente = new Producto { Codigo = dto.Codigo };
                            _context.Productos.Add(productoExistente);
                            nuevos++;
                        }
                        else
                        {
                            actualizados++;
                        }

                        // Fields the import row does not carry keep their current values on
                        // existing products and their defaults on new ones.
                        productoExistente.Nombre = dto.Nombre;
                        productoExistente.Descripcion = dto.Descripcion;
                        productoExistente.PrecioVenta = dto.PrecioVenta;
                        productoExistente.Costo = dto.Costo;
                        productoExistente.StockActual = dto.StockActual;
                        productoExistente.UnidadMedida = dto.UnidadMedida;
                        productoExistente.Activo = dto.Activo;

                        // A blank category leaves CategoriaId unchanged, so an existing product
                        // keeps the category it had.
                        if (!string.IsNullOrWhiteSpace(dto.Categoria))
                        {
                            // The name match ignores case, so "bebidas" in the file reuses an
                            // existing "Bebidas".
                            var categoria = categoriasExistentes.FirstOrDefault(c => c.Nombre.Equals(dto.Categoria, StringComparison.OrdinalIgnoreCase));
                            if (categoria == null)
                            {
                                categoria = new PrivaNo.Core.Entities.Categoria { Nombre = dto.Categoria };
                                _context.Categorias.Add(categoria);
                                // This save is needed to obtain the generated category Id. It also
                                // writes the product rows tracked so far, all within the open
                                // transaction.
                                _context.SaveChanges();
                                categoriasExistentes.Add(categoria);
                            }
                            productoExistente.CategoriaId = categoria.Id;
                        }
                    }

                    // The final save writes the remaining product changes, and Commit makes all of
                    // them visible together.
                    _context.SaveChanges();
                    transaction.Commit();
                    LoadProductos(txtBuscar.Text);
                    MessageBox.Show($"Importación finalizada.\nNuevos: {nuevos}\nActualizados: {actualizados}", "Resultados", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    // Any failure, including one from a category save, undoes the whole import.
                    // The counters shown are then not reported. The context forgets the import's
                    // entities, so a later save in this window does not write them.
                    transaction.Rollback();
                    // Every tracked entity is detached, including ones loaded before the import,
                    // so later Find calls query the database again.
                    foreach (var entry in _context.ChangeTracker.Entries().ToList()) entry.State = EntityState.Detached;
                    MessageBox.Show("Error al procesar datos en base de datos: " + ex.Message, "Error de BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            });
        }

        /// <summary>
        /// Maneja el evento de finalización de edición de una celda en el grid, permitiendo actualizar el inventario de productos directamente desde la tabla.
        /// </summary>
        private void GridProductos_CellEndEdit(object? sender, DataGridViewCellEventArgs e)
        {
            // Edits to any other column are ignored; in practice StyleGrid leaves only this one
            // editable.
            if (gridProductos.Columns[e.ColumnIndex].Name == "StockActual")
            {
                try
                {
                    var id = (int)gridProductos.Rows[e.RowIndex].Cells["Id"].Value;
                    decimal nuevoStock = 0;

                    var valObj = gridProductos.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;

                    // TryParse uses the current culture. A null or non-numeric value shows a
                    // warning and reloads, which puts the stored value back in the cell.
                    if (valObj != null && decimal.TryParse(valObj.ToString(), out nuevoStock))
                    {
                        var producto = _context.Productos.Find(id);
                        if (producto != null)
                        {
                            // Read again: the detail window saves through its own context.
                            _context.Entry(producto).Reload();
                            // Read after Reload, so the Kardex entry records the database value as
                            // the previous stock.
                            decimal stockPrevio = producto.StockActual;

                            // Productos con frutado (variantes): el stock lo manejan las variantes, no el padre.
                            // Permitir editarlo en la grilla dejaría el padre desincronizado (la suma no cuadraría).
                            if (producto.TieneVariantes)
                            {
                                MessageBox.Show(
                                    "No se puede editar el stock de un producto con variantes (frutado) directamente desde la grilla. Edítelo para configurar el stock de cada variante.",
                                    "Acción Bloqueada", MessageBoxButtons.OK, MessageBoxIcon.Information);
                                LoadProductos(txtBuscar.Text); // restaurar valor original en la celda
                                return;
                            }

                            // Typing the same number again saves nothing and writes no Kardex
                            // entry.
                            if (stockPrevio != nuevoStock)
                            {
                                producto.StockActual = nuevoStock;
                                // Se registra el ajuste en el Kardex; el SaveChanges confirma también
                                // el nuevo stock del producto.
                                PrivaNo.Core.Services.StockService.RegistrarAjuste(
                                    _context,
                                    producto.Id,
                                    null,
                                    stockPrevio,
                                    producto.StockActual,
                                    "Ajuste Rápido en Grilla");
                                _context.SaveChanges();
                            }
                        }
                    }
                    else
                    {
                        // Reached when the cell is empty or not a number.
                        MessageBox.Show("Por favor ingrese un número válido.", "Valor Inválido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        LoadProductos(txtBuscar.Text); // Revert UI
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error al actualizar stock: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Procesa comandos de teclas a nivel de formulario para manejar la selección con Enter y cancelación con Escape.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes the key, so Enter does not also reach the focused control.
            if (ModoSeleccion && keyData == Keys.Enter)
            {
                ConfirmarSeleccion();
                return true;
            }
            // Escape closes the window in both modes with Cancel; in selection mode
            // ProductoSeleccionado remains null.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            // Every other key follows the normal form handling.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Libera los recursos utilizados por el formulario cuando se cierra.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The form owns the context it created in the constructor, so it disposes it together
            // with itself.
            if (disposing) _context?.Dispose();
            base.Dispose(disposing);
        }

        private IContainer? components = null;
        private Panel panelTop;
        private Label lblTitulo;
        private Button btnBuscar;
        private TextBox txtBuscar;
        private CheckBox chkStockBajo;
        private CheckBox chkMostrarInactivos;
        private Panel panelActions;
        private Button btnEstado;
        private Button btnEditar;
        private Button btnNuevo;
        private Button btnExportar;
        private Button btnImportar;
        private Button btnPlantilla;
        private Button btnConfig;
        private DataGridView gridProductos;

        /// <summary>
        /// Builds the designer layout: a top bar with search and filters, a bottom bar of action
        /// buttons, and a full-row, single-select grid that fills the rest. The constructor adds
        /// the pager, the range label and the bulk-adjust button afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            panelTop = new Panel();
            lblTitulo = new Label();
            btnConfig = new Button();
            btnBuscar = new Button();
            txtBuscar = new TextBox();
            chkMostrarInactivos = new CheckBox();
            chkStockBajo = new CheckBox();
            panelActions = new Panel();
            btnEstado = new Button();
            btnExportar = new Button();
            btnImportar = new Button();
            btnPlantilla = new Button();
            btnEditar = new Button();
            btnNuevo = new Button();
            gridProductos = new DataGridView();
            panelTop.SuspendLayout();
            panelActions.SuspendLayout();
            ((ISupportInitialize)gridProductos).BeginInit();
            SuspendLayout();
            // 
            // panelTop
            // 
            panelTop.BackColor = Color.FromArgb(40, 40, 60);
            panelTop.Controls.Add(lblTitulo);
            panelTop.Controls.Add(btnConfig);
            panelTop.Controls.Add(btnBuscar);
            panelTop.Controls.Add(txtBuscar);
            panelTop.Controls.Add(chkMostrarInactivos);
            panelTop.Controls.Add(chkStockBajo);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(800, 60);
            panelTop.TabIndex = 0;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(12, 17);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(204, 25);
            lblTitulo.TabIndex = 2;
            lblTitulo.Text = "Gestión de Productos";
            // 
            // btnConfig
            // 
            btnConfig.BackColor = Color.FromArgb(50, 50, 70);
            btnConfig.FlatAppearance.BorderSize = 0;
            btnConfig.FlatStyle = FlatStyle.Flat;
            btnConfig.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnConfig.ForeColor = Color.White;
            btnConfig.Location = new Point(222, 17);
            btnConfig.Name = "btnConfig";
            btnConfig.Size = new Size(110, 25);
            btnConfig.TabIndex = 10;
            btnConfig.Text = "⚙ Configurar %";
            btnConfig.UseVisualStyleBackColor = false;
            // 
            // btnBuscar
            // 
            btnBuscar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnBuscar.BackColor = Color.FromArgb(0, 122, 204);
            btnBuscar.FlatAppearance.BorderSize = 0;
            btnBuscar.FlatStyle = FlatStyle.Flat;
            btnBuscar.ForeColor = Color.White;
            btnBuscar.Location = new Point(713, 17);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(75, 25);
            btnBuscar.TabIndex = 1;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = false;
            // 
            // txtBuscar
            // 
            txtBuscar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txtBuscar.BackColor = Color.FromArgb(30, 30, 46);
            txtBuscar.BorderStyle = BorderStyle.None;
            txtBuscar.Font = new Font("Segoe UI", 11F);
            txtBuscar.ForeColor = Color.White;
            txtBuscar.Location = new Point(507, 19);
            txtBuscar.Name = "txtBuscar";
            txtBuscar.PlaceholderText = "  Buscar por código o nombre...";
            txtBuscar.Size = new Size(200, 20);
            txtBuscar.TabIndex = 0;
            // 
            // chkMostrarInactivos
            // 
            chkMostrarInactivos.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkMostrarInactivos.AutoSize = true;
            chkMostrarInactivos.Font = new Font("Segoe UI", 9F);
            chkMostrarInactivos.ForeColor = Color.White;
            chkMostrarInactivos.Location = new Point(263, 20);
            chkMostrarInactivos.Name = "chkMostrarInactivos";
            chkMostrarInactivos.Size = new Size(117, 19);
            chkMostrarInactivos.TabIndex = 4;
            chkMostrarInactivos.Text = "Mostrar Inactivos";
            chkMostrarInactivos.UseVisualStyleBackColor = true;
            // 
            // chkStockBajo
            // 
            chkStockBajo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkStockBajo.AutoSize = true;
            chkStockBajo.Font = new Font("Segoe UI", 9F);
            chkStockBajo.ForeColor = Color.White;
            chkStockBajo.Location = new Point(399, 20);
            chkStockBajo.Name = "chkStockBajo";
            chkStockBajo.Size = new Size(100, 19);
            chkStockBajo.TabIndex = 3;
            chkStockBajo.Text = "Ver Stock Bajo";
            chkStockBajo.UseVisualStyleBackColor = true;
            // 
            // panelActions
            // 
            panelActions.BackColor = Color.FromArgb(40, 40, 60);
            panelActions.Controls.Add(btnEstado);
            panelActions.Controls.Add(btnExportar);
            panelActions.Controls.Add(btnImportar);
            panelActions.Controls.Add(btnPlantilla);
            panelActions.Controls.Add(btnEditar);
            panelActions.Controls.Add(btnNuevo);
            panelActions.Dock = DockStyle.Bottom;
            panelActions.Location = new Point(0, 400);
            panelActions.Name = "panelActions";
            panelActions.Size = new Size(800, 50);
            panelActions.TabIndex = 1;
            // 
            // btnEstado
            // 
            btnEstado.Anchor = AnchorStyles.Right;
            btnEstado.BackColor = Color.SlateGray;
            btnEstado.FlatAppearance.BorderSize = 0;
            btnEstado.FlatStyle = FlatStyle.Flat;
            btnEstado.ForeColor = Color.White;
            btnEstado.Location = new Point(687, 10);
            btnEstado.Name = "btnEstado";
            btnEstado.Size = new Size(100, 30);
            btnEstado.TabIndex = 2;
            btnEstado.Text = "Cambiar Estado";
            btnEstado.UseVisualStyleBackColor = false;
            // 
            // btnExportar
            // 
            btnExportar.Anchor = AnchorStyles.Left;
            btnExportar.BackColor = Color.ForestGreen;
            btnExportar.FlatAppearance.BorderSize = 0;
            btnExportar.FlatStyle = FlatStyle.Flat;
            btnExportar.ForeColor = Color.White;
            btnExportar.Location = new Point(12, 10);
            btnExportar.Name = "btnExportar";
            btnExportar.Size = new Size(80, 30);
            btnExportar.TabIndex = 3;
            btnExportar.Text = "Exportar";
            btnExportar.UseVisualStyleBackColor = false;
            // 
            // btnImportar
            // 
            btnImportar.Anchor = AnchorStyles.Left;
            btnImportar.BackColor = Color.RoyalBlue;
            btnImportar.FlatAppearance.BorderSize = 0;
            btnImportar.FlatStyle = FlatStyle.Flat;
            btnImportar.ForeColor = Color.White;
            btnImportar.Location = new Point(102, 10);
            btnImportar.Name = "btnImportar";
            btnImportar.Size = new Size(80, 30);
            btnImportar.TabIndex = 4;
            btnImportar.Text = "Importar";
            btnImportar.UseVisualStyleBackColor = false;
            // 
            // btnPlantilla
            // 
            btnPlantilla.Anchor = AnchorStyles.Left;
            btnPlantilla.BackColor = Color.Gray;
            btnPlantilla.FlatAppearance.BorderSize = 0;
            btnPlantilla.FlatStyle = FlatStyle.Flat;
            btnPlantilla.ForeColor = Color.White;
            btnPlantilla.Location = new Point(192, 10);
            btnPlantilla.Name = "btnPlantilla";
            btnPlantilla.Size = new Size(80, 30);
            btnPlantilla.TabIndex = 5;
            btnPlantilla.Text = "Plantilla";
            btnPlantilla.UseVisualStyleBackColor = false;
            // 
            // btnEditar
            // 
            btnEditar.Anchor = AnchorStyles.Right;
            btnEditar.BackColor = Color.Orange;
            btnEditar.FlatAppearance.BorderSize = 0;
            btnEditar.FlatStyle = FlatStyle.Flat;
            btnEditar.ForeColor = Color.White;
            btnEditar.Location = new Point(592, 10);
            btnEditar.Name = "btnEditar";
            btnEditar.Size = new Size(75, 30);
            btnEditar.TabIndex = 1;
            btnEditar.Text = "Editar";
            btnEditar.UseVisualStyleBackColor = false;
            // 
            // btnNuevo
            // 
            btnNuevo.Anchor = AnchorStyles.Right;
            btnNuevo.BackColor = Color.SeaGreen;
            btnNuevo.FlatAppearance.BorderSize = 0;
            btnNuevo.FlatStyle = FlatStyle.Flat;
            btnNuevo.ForeColor = Color.White;
            btnNuevo.Location = new Point(497, 10);
            btnNuevo.Name = "btnNuevo";
            btnNuevo.Size = new Size(75, 30);
            btnNuevo.TabIndex = 0;
            btnNuevo.Text = "Nuevo";
            btnNuevo.UseVisualStyleBackColor = false;
            // 
            // gridProductos
            // 
            gridProductos.AllowUserToAddRows = false;
            gridProductos.AllowUserToDeleteRows = false;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(40, 40, 60);
            dataGridViewCellStyle1.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            dataGridViewCellStyle1.ForeColor = Color.WhiteSmoke;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(0, 122, 204);
            dataGridViewCellStyle1.SelectionForeColor = Color.White;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            gridProductos.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            gridProductos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridProductos.BackgroundColor = Color.FromArgb(40, 40, 60);
            gridProductos.BorderStyle = BorderStyle.None;
            gridProductos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridProductos.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(30, 30, 46);
            dataGridViewCellStyle2.Font = new Font("Segoe UI Semibold", 10F, FontStyle.Bold);
            dataGridViewCellStyle2.ForeColor = Color.White;
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb(30, 30, 46);
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            gridProductos.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            gridProductos.ColumnHeadersHeight = 40;
            gridProductos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            gridProductos.DefaultCellStyle = dataGridViewCellStyle1;
            gridProductos.Dock = DockStyle.Fill;
            gridProductos.EnableHeadersVisualStyles = false;
            gridProductos.GridColor = Color.FromArgb(60, 60, 80);
            gridProductos.Location = new Point(0, 60);
            gridProductos.MultiSelect = false;
            gridProductos.Name = "gridProductos";
            gridProductos.RowHeadersVisible = false;
            gridProductos.RowTemplate.Height = 35;
            gridProductos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridProductos.Size = new Size(800, 340);
            gridProductos.TabIndex = 2;
            // 
            // FormProductos
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(800, 450);
            Controls.Add(gridProductos);
            Controls.Add(panelActions);
            Controls.Add(panelTop);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormProductos";
            Text = "Productos";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelActions.ResumeLayout(false);
            ((ISupportInitialize)gridProductos).EndInit();
            ResumeLayout(false);
        }
    }
}
