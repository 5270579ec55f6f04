/*
 * Edits one product record in a WinForms dialog backed by a single Entity Framework context that
 * lives as long as the form. The constructor adds controls built in code, fills the category and
 * supplier lists, loads the product when an id is given, and only then wires most events, so
 * loading values does not trigger recalculation. The sale price can follow the cost plus a margin
 * read from the configuration row, which is reloaded whenever the form is activated. Saving checks
 * the code and name, copies every field onto a tracked or new Producto, logs stock differences
 * through StockService, and syncs variant rows against the in-memory list. The user can then start
 * another product in the same dialog or close it with an OK result.
 */
using Microsoft.EntityFrameworkCore;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public partial class FormDetalleProducto : Form
    {
        /// <summary>
        /// Created once per form and reused by every query and save. It keeps tracking entities
        /// between calls, which is why LoadConfig reloads the configuration entity explicitly.
        /// </summary>
        private AppDbContext _context;
        /// <summary>
        /// Null means the form inserts a new product on save. ResetForm sets it back to null so the
        /// next save inserts again.
        /// </summary>
        private int? _productoId;
        /// <summary>
        /// Bytes written to Producto.Imagen on save. Null means no image, and the picture box then
        /// shows the default image.
        /// </summary>
        private byte[]? _currentImageBytes;
        /// <summary>
        /// Working list of variants that FormVariantes edits. It is compared with the database rows
        /// only when the product is saved.
        /// </summary>
        private List<VarianteArticulo> _variantesActuales = new List<VarianteArticulo>();
        /// <summary>
        /// Configuration entity read by LoadConfig. LoadConfig never leaves it null: it falls back
        /// to a new, unsaved Configuracion.
        /// </summary>
        private Configuracion _config;
        /// <summary>
        /// These three controls are built in code, not in the designer, and are placed relative to
        /// existing controls.
        /// </summary>
        private CheckBox chkTieneVariantes;
        private Button btnConfigurarVariantes;
        private Button btnGenerarCodigo;

        /// <summary>
        /// Omit productoId for a new product. Pass an id to edit; LoadProductoData then fills the
        /// fields from that row.
        /// </summary>
        public FormDetalleProducto(int? productoId = null)
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            _context = new AppDbContext();
            _productoId = productoId;

            // Setup Code Generation Button
            SetupCodeGenButton();
            // Must run before LoadProductoData, which sets chkTieneVariantes.Checked and would
            // fail if the checkbox did not exist yet.
            SetupVariantControls();
            // Fills the combo boxes before a product is loaded, so LoadProductoData can set
            // SelectedValue against bound lists.
            LoadData();

            if (_productoId.HasValue)
            {
                lblTitulo.Text = "Editar Producto";
                LoadProductoData();
            }
            else
            {
                lblTitulo.Text = "Nuevo Producto";
                // With no product there is no image, so this shows the default picture or a gray
                // box.
                DisplayImage(null);
            }

            // Events
            btnGuardar.Click += BtnGuardar_Click;
            btnCancelar.Click += (s, e) => Close();
            txtCodigo.KeyDown += TxtCodigo_KeyDown;
            btnAgregarCategoria.Click += BtnAgregarCategoria_Click;
            btnAgregarProveedor.Click += BtnAgregarProveedor_Click;
            // Adds the amount typed in FormCantidad to the current stock instead of replacing it.
            // For example, stock 12.50 plus 3 gives 15.50. The button is disabled while the
            // product uses variants.
            btnSumarStock.Click += (s, e) =>
            {
                using (var inputForm = new FormCantidad("Stock a Agregar", ""))
                {
                    if (inputForm.ShowDialog() == DialogResult.OK)
                    {
                        numStock.Value += inputForm.Cantidad;
                    }
                }
            };
            btnCargarImagen.Click += BtnCargarImagen_Click;
            btnEliminarImagen.Click += BtnEliminarImagen_Click;

            // Refresh on activate (in case config changed)
            this.Activated += (s, e) =>
            {
                // Activation also happens when a child dialog closes, so the label reflects a
                // margin changed elsewhere. The Checked state is left unchanged here.
                LoadConfig();
                if (_config != null && chkAutoCalcular != null)
                {
                    chkAutoCalcular.Text = $"Auto ({_config.PorcentajeGanancia:0.##}%)";
                }
            };
            // --- CONFIGURACION AUTO PRECIO ---
            LoadConfig();

            // The checkbox is set before its CheckedChanged handler is attached, so opening the
            // form does not recalculate a stored price. numPrecio.Enabled is therefore set by hand
            // here.
            if (_config != null)
            {
                chkAutoCalcular.Checked = _config.AutoCalcularPrecioVenta;

                // Update Text with Percentage
                chkAutoCalcular.Text = $"Auto ({_config.PorcentajeGanancia:0.##}%)";

                numPrecio.Enabled = !chkAutoCalcular.Checked;
            }

            // Attached after LoadProductoData, so loading a saved cost does not overwrite the
            // saved sale price.
            numCosto.ValueChanged += NumCosto_ValueChanged;
            chkAutoCalcular.CheckedChanged += (s, e) =>
            {
                numPrecio.Enabled = !chkAutoCalcular.Checked;
                if (chkAutoCalcular.Checked)
                {
                    // Turning auto on recalculates at once from the current cost. Turning it off
                    // keeps the last price and makes it editable again.
                    NumCosto_ValueChanged(null, null); // Recalcular al activar
                }
            };

            // Only these four inputs get the select-all behavior. The promotion inputs keep the
            // default.
            SetupNumericInputBehavior(numPrecio, numCosto, numStock, numStockMin);

            chkOferta.CheckedChanged += (s, e) =>
            {
                numPrecioOferta.Enabled = chkOferta.Checked;
            };

            // All promotion-by-quantity inputs follow the one checkbox. Their values stay in place
            // while disabled and are still saved.
            chkPromoCantidad.CheckedChanged += (s, e) =>
            {
                numCantidadPromo.Enabled = chkPromoCantidad.Checked;
                rbPorcentaje.Enabled = chkPromoCantidad.Checked;
                rbPrecioFijo.Enabled = chkPromoCantidad.Checked;
                numDatoPromo.Enabled = chkPromoCantidad.Checked;
            };

            // Switching a radio button raises CheckedChanged on both buttons, so UpdatePromoLabel
            // runs twice. Both runs see the same final state.
            rbPorcentaje.CheckedChanged += (s, e) => UpdatePromoLabel();
            rbPrecioFijo.CheckedChanged += (s, e) => UpdatePromoLabel();
        }

        /// <summary>
        /// Puts a "..." button just right of the code box, in the same parent. When clicked, it
        /// proposes the next numeric code.
        /// </summary>
        private void SetupCodeGenButton()
        {
            btnGenerarCodigo = new Button
            {
                Text = "...",
                Size = new Size(30, 25),
                Location = new Point(txtCodigo.Right + 5, txtCodigo.Top),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                Cursor = Cursors.Hand
            };
            btnGenerarCodigo.FlatAppearance.BorderSize = 0;

            var tip = new ToolTip();
            tip.SetToolTip(btnGenerarCodigo, "Autogenerar Código Único");

            btnGenerarCodigo.Click += (s, e) =>
            {
                try
                {
                    // Pulls every code into memory, because codes are strings and only those that
                    // parse as integers count toward the maximum.
                    var codigos = _context.Productos
                        .Select(p => p.Codigo)
                        .ToList();

                    int maxCodigo = 0;
                    foreach (var c in codigos)
                    {
                        if (int.TryParse(c, out int val))
                        {
                            if (val > maxCodigo) maxCodigo = val;
                        }
                    }

                    // Example: codes "1005", "ABC" and "12" give max 1005, so the proposal is
                    // 1006. If no code parses to a value above 0, numbering starts at 1000.
                    int nuevoCodigo = maxCodigo == 0 ? 1000 : maxCodigo + 1;
                    txtCodigo.Text = nuevoCodigo.ToString();
                    txtNombre.Focus();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error generando código: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };

            // The button is added only when the code box has a parent. Without one it is created
            // and never shown.
            if (txtCodigo.Parent != null)
            {
                txtCodigo.Parent.Controls.Add(btnGenerarCodigo);
                btnGenerarCodigo.BringToFront();
            }
        }

        /// <summary>
        /// Adds the variants checkbox and its button inside the stock group, under numStock. With
        /// numStock at top 39 and height 25, they land at y 74 and y 99.
        /// </summary>
        private void SetupVariantControls()
        {
            chkTieneVariantes = new CheckBox
            {
                Text = "Este producto tiene talles/colores",
                AutoSize = true,
                Location = new Point(numStock.Left, numStock.Bottom + 10),
                Font = new Font("Segoe UI", 9F, FontStyle.Bold)
            };

            btnConfigurarVariantes = new Button
            {
                Text = "Configurar Variantes",
                Location = new Point(numStock.Left, numStock.Bottom + 35),
                Size = new Size(130, 26),
                FlatStyle = FlatStyle.Flat,
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                Visible = false
            };

            // With variants, stock is set from the variant total, not typed by hand, so the stock
            // input and the "+" button are disabled. Unchecking also discards the working list.
            chkTieneVariantes.CheckedChanged += (s, e) =>
            {
                btnConfigurarVariantes.Visible = chkTieneVariantes.Checked;
                numStock.Enabled = !chkTieneVariantes.Checked;
                btnSumarStock.Enabled = !chkTieneVariantes.Checked;
                if (!chkTieneVariantes.Checked)
                {
                    _variantesActuales.Clear();
                }
            };

            btnConfigurarVariantes.Click += (s, e) =>
            {
                // FormVariantes gets the current list and the product id. The list is replaced
                // only when that dialog returns OK.
                using (var frm = new FormVariantes(_variantesActuales, _productoId))
                {
                    if (frm.ShowDialog() == DialogResult.OK)
                    {
                        _variantesActuales = frm.Variantes.ToList();
                        if (_variantesActuales.Any())
                        {
                            // Stock becomes the sum of variant stocks, for example 3 + 5 + 0 = 8.
                            // Math.Max keeps a negative total from going below the input's
                            // minimum. An empty result leaves the stock unchanged.
                            numStock.Value = Math.Max(0, _variantesActuales.Sum(v => v.Stock));
                        }
                    }
                }
            };

            if (numStock.Parent != null)
            {
                numStock.Parent.Controls.Add(chkTieneVariantes);
                numStock.Parent.Controls.Add(btnConfigurarVariantes);
                chkTieneVariantes.BringToFront();
                btnConfigurarVariantes.BringToFront();
            }
        }

        /// <summary>
        /// Percentage mode caps the value at 100. Lowering Maximum below the current Value makes
        /// NumericUpDown clamp it, so 250 becomes 100 when switching to percent.
        /// </summary>
        private void UpdatePromoLabel()
        {
            if (rbPorcentaje.Checked)
            {
                labelDatoPromo.Text = "% Descuento:";
                numDatoPromo.Maximum = 100;
            }
            else
            {
                labelDatoPromo.Text = "Precio Total:";
                numDatoPromo.Maximum = 10000000;
            }
        }

        /// <summary>
        /// Rebinds the category list from the database. The optional id selects a row; without one,
        /// "General" is preferred, case-insensitive, and otherwise nothing is selected.
        /// </summary>
        private void LoadCategorias(int? selectedId = null)
        {
            var list = _context.Categorias.ToList();
            cmbCategoria.DataSource = list;
            cmbCategoria.DisplayMember = "Nombre";
            cmbCategoria.ValueMember = "Id";

            if (selectedId.HasValue)
            {
                cmbCategoria.SelectedValue = selectedId.Value;
            }
            else
            {
                // Select 'General' if available, otherwise none.
                var general = list.FirstOrDefault(c => c.Nombre.Equals("General", StringComparison.OrdinalIgnoreCase));
                if (general != null)
                {
                    cmbCategoria.SelectedValue = general.Id;
                }
                else
                {
                    cmbCategoria.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Same pattern as LoadCategorias, but for suppliers, with "Proveedor General" as the
        /// fallback.
        /// </summary>
        private void LoadProveedores(int? selectedId = null)
        {
            var list = _context.Proveedores.ToList();
            cmbProveedor.DataSource = list;
            cmbProveedor.DisplayMember = "Nombre";
            cmbProveedor.ValueMember = "Id";

            if (selectedId.HasValue)
            {
                cmbProveedor.SelectedValue = selectedId.Value;
            }
            else
            {
                // Select 'Proveedor General' if available, otherwise none.
                var general = list.FirstOrDefault(p => p.Nombre.Equals("Proveedor General", StringComparison.OrdinalIgnoreCase));
                if (general != null)
                {
                    cmbProveedor.SelectedValue = general.Id;
                }
                else
                {
                    cmbProveedor.SelectedIndex = -1;
                }
            }
        }

        private void LoadData()
        {
            LoadCategorias();
            LoadProveedores();
            // cmbUnidad is a drop-down list, so setting Text selects the matching item.
            cmbUnidad.Text = "Unidad"; // Default display

        }

        /// <summary>
        /// Copies the stored product into the controls. If the id no longer exists, the form stays
        /// blank but remains in edit mode.
        /// </summary>
        private void LoadProductoData()
        {
            var p = _context.Productos.Find(_productoId);
            if (p != null)
            {
                txtCodigo.Text = p.Codigo;
                txtNombre.Text = p.Nombre;
                txtDescripcion.Text = p.Descripcion ?? string.Empty;
                numPrecio.Value = p.PrecioVenta;
                numCosto.Value = p.Costo ?? 0;
                // NumericUpDown throws when a value is below Minimum, which is 0 here. Negative
                // stored stock is therefore shown as 0, and saving would then write 0.
                numStock.Value = Math.Max(0, p.StockActual);
                numStockMin.Value = Math.Max(0, p.StockMinimo);
                cmbUnidad.Text = p.UnidadMedida ?? "Unidad";
                chkFraccionable.Checked = p.EsFraccionable;
                chkActivo.Checked = p.Activo;

                // Set before the variants are loaded. If it fired the unchecked handler, it would
                // clear a list that is still empty.
                chkTieneVariantes.Checked = p.TieneVariantes;
                if (p.TieneVariantes)
                {
                    _variantesActuales = _context.VariantesArticulo
                        .Where(v => v.ProductoId == _productoId.Value)
                        .ToList();
                }

                // Restore selections
                if (p.CategoriaId.HasValue)
                {
                    // Overrides the "General" default chosen in LoadData. If the product has no
                    // category, that default stays.
                    cmbCategoria.SelectedValue = p.CategoriaId.Value;
                }

                if (p.ProveedorId.HasValue)
                {
                    cmbProveedor.SelectedValue = p.ProveedorId.Value;
                }

                // Promociones
                chkOferta.Checked = p.OfertaActiva;
                numPrecioOferta.Value = p.PrecioOferta;

                chkPromoCantidad.Checked = p.TienePromocionCantidad;
                numCantidadPromo.Value = p.CantidadPromocion;
                // The radio button is set before numDatoPromo.Value, so Maximum is already
                // correct. A fixed price of 250 would otherwise hit the 100 cap and throw. Any
                // value other than "PrecioFijo" is treated as a percentage.
                if (p.TipoPromocion == "PrecioFijo")
                {
                    rbPrecioFijo.Checked = true;
                }
                else
                {
                    rbPorcentaje.Checked = true;
                }
                numDatoPromo.Value = p.DatoPromocion;

                _currentImageBytes = p.Imagen;
                DisplayImage(_currentImageBytes);
            }
        }

        /// <summary>
        /// Shows the given bytes. If the bytes are null or empty, it shows a default image file. If
        /// that file is missing or fails to load, it leaves the box empty with a gray background.
        /// </summary>
        private void DisplayImage(byte[]? imageBytes)
        {
            if (imageBytes != null && imageBytes.Length > 0)
            {
                // The stream stays open: the image reads from it while it is shown.
                pbxImagen.Image = Image.FromStream(new MemoryStream(imageBytes));
            }
            else
            {
                // Load default
                try
                {
                    // Try multiple paths usually consistent with standard project structure
                    string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "default_product.png");
                    // The first path is next to the executable. The second climbs three folders to
                    // reach the project's Resources folder when running from a build output
                    // folder.
                    if (!File.Exists(path))
                    {
                        // Fallback to development path
                        path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "PrivaNo", "Resources", "default_product.png");
                    }

                    if (File.Exists(path))
                    {
                        pbxImagen.Image = Image.FromFile(path);
                    }
                    else
                    {
                        pbxImagen.Image = null;
                        pbxImagen.BackColor = Color.LightGray;
                    }
                }
                catch
                {
                    pbxImagen.Image = null;
                    pbxImagen.BackColor = Color.LightGray;
                }
            }
        }

        private void BtnCargarImagen_Click(object sender, EventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.bmp";
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The whole file is kept as bytes, so the product stores the image and not
                        // its path. If reading or decoding fails, the previous bytes and picture
                        // are kept only up to the point of failure.
                        _currentImageBytes = File.ReadAllBytes(ofd.FileName);
                        DisplayImage(_currentImageBytes);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error al cargar imagen: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Only clears the in-memory bytes. The stored image is removed when the product is saved
        /// with Imagen set to null.
        /// </summary>
        private void BtnEliminarImagen_Click(object sender, EventArgs e)
        {
            _currentImageBytes = null; // Mark as null
            DisplayImage(null); // Show default
        }

        /// <summary>
        /// Validates, writes the product, logs stock changes, syncs variants, and saves twice:
        /// first to get the product id, then for the variant changes.
        /// </summary>
        private void BtnGuardar_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCodigo.Text) || string.IsNullOrWhiteSpace(txtNombre.Text))
            {
                MessageBox.Show("Código y Nombre son obligatorios.", "Validación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Validar duplicado
            string codigoIngresado = txtCodigo.Text.Trim();
            // The current product is excluded when editing, so keeping its own code is not a
            // duplicate. The same rule is used in ValidateAndMoveFocus.
            bool existe = _context.Productos.Any(p => p.Codigo == codigoIngresado && (!_productoId.HasValue || p.Id != _productoId.Value));

            if (existe)
            {
                MessageBox.Show($"El código '{codigoIngresado}' ya existe en el sistema. Por favor utilice otro.", "Código Duplicado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtCodigo.SelectAll();
                txtCodigo.Focus();
                return;
            }

            try
            {
                Producto p;
                if (_productoId.HasValue)
                {
                    p = _context.Productos.Find(_productoId);
                }
                else
                {
                    p = new Producto();
                    _context.Productos.Add(p);
                }

                p.Codigo = txtCodigo.Text;
                p.Nombre = txtNombre.Text;
                p.Descripcion = txtDescripcion.Text;
                p.PrecioVenta = numPrecio.Value;
                p.Costo = numCosto.Value;
                // Read before the overwrite, so the adjustment log can record old and new stock.
                // Example: 10 becomes 7 and logs 10 to 7.
                decimal stockAnterior = p.StockActual;
                p.StockActual = numStock.Value;
                p.StockMinimo = numStockMin.Value;
                p.UnidadMedida = cmbUnidad.Text;
                p.EsFraccionable = chkFraccionable.Checked;
                p.Activo = chkActivo.Checked;

                p.TieneVariantes = chkTieneVariantes.Checked;

                // Categoría y proveedor
                p.CategoriaId = cmbCategoria.SelectedValue as int?;
                p.ProveedorId = cmbProveedor.SelectedValue as int?;

                // Promociones
                p.OfertaActiva = chkOferta.Checked;
                p.PrecioOferta = numPrecioOferta.Value;

                // Promoción por Cantidad
                p.TienePromocionCantidad = chkPromoCantidad.Checked;
                p.CantidadPromocion = numCantidadPromo.Value;
                p.TipoPromocion = rbPrecioFijo.Checked ? "PrecioFijo" : "Porcentaje";
                p.DatoPromocion = numDatoPromo.Value;

                p.Imagen = _currentImageBytes;

                // After this save, a new product has its generated Id. The adjustment calls and
                // variant ProductoId below depend on it.
                _context.SaveChanges(); // Save Product First

                // Log Manual Adjustment
                if (stockAnterior != p.StockActual && _productoId.HasValue)
                {
                    PrivaNo.Core.Services.StockService.RegistrarAjuste(
                        _context,
                        p.Id,
                        null,
                        stockAnterior,
                        p.StockActual,
                        "Ajuste Manual en Edición",
                        null
                    );
                }
                else if (!_productoId.HasValue && p.StockActual > 0)
                {
                    // Initial stock
                    PrivaNo.Core.Services.StockService.RegistrarAjuste(
                        _context,
                        p.Id,
                        null,
                        0,
                        p.StockActual,
                        "Stock Inicial",
                        null
                    );
                }

                // Handle Variants Sync
                if (p.TieneVariantes)
                {
                    // Load existing from DB
                    var existingInDb = _context.VariantesArticulo
                        .Where(v => v.ProductoId == p.Id)
                        .ToList();

                    foreach (var uiVariant in _variantesActuales)
                    {
                        // Entries with Id 0 never match, so they are always treated as new
                        // variants.
                        var dbVariant = existingInDb.FirstOrDefault(v => v.Id == uiVariant.Id && uiVariant.Id != 0);
                        if (dbVariant != null)
                        {
                            dbVariant.Nombre = uiVariant.Nombre;

                            // Logged with the stored stock still in place, so the log sees old and
                            // new values. For example, 4 becomes 6.
                            if (dbVariant.Stock != uiVariant.Stock)
                            {
                                PrivaNo.Core.Services.StockService.RegistrarAjuste(
                                    _context,
                                    p.Id,
                                    dbVariant.Id,
                                    dbVariant.Stock,
                                    uiVariant.Stock,
                                    "Ajuste Manual en Edición Variante",
                                    null
                                );
                            }

                            dbVariant.Stock = uiVariant.Stock;
                            dbVariant.CodigoBarras = uiVariant.CodigoBarras;
                            // Removing the match leaves only rows missing from the UI, which the
                            // loop below deletes.
                            existingInDb.Remove(dbVariant);
                        }
                        else
                        {
                            uiVariant.ProductoId = p.Id;
                            _context.VariantesArticulo.Add(uiVariant);
                            // Saved one at a time so the variant gets its Id before its initial
                            // stock is logged.
                            _context.SaveChanges(); // Need ID

                            if (uiVariant.Stock > 0)
                            {
                                PrivaNo.Core.Services.StockService.RegistrarAjuste(
                                    _context,
                                    p.Id,
                                    uiVariant.Id,
                                    0,
                                    uiVariant.Stock,
                                    "Stock Inicial de Variante",
                                    null
                                );
                            }
                        }
                    }

                    // Delete removed variants
                    foreach (var removed in existingInDb)
                    {
                        _context.VariantesArticulo.Remove(removed);
                    }
                }
                else
                {
                    // Remove all variants for this product.
                    var toDelete = _context.VariantesArticulo.Where(v => v.ProductoId == p.Id).ToList();
                    _context.VariantesArticulo.RemoveRange(toDelete);
                }

                _context.SaveChanges();

                var result = MessageBox.Show("Producto guardado correctamente.\n¿Desea cargar otro producto?", "Éxito", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                // Yes keeps the dialog open and blanks it for another product. No closes it with
                // OK so the caller can refresh.
                if (result == DialogResult.Yes)
                {
                    ResetForm();
                }
                else
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception ex)
            {
                // The inner message is shown because the database error detail from a failed save
                // is often found there.
                string inner = ex.InnerException != null ? ex.InnerException.Message : "";
                MessageBox.Show($"Error al guardar: {ex.Message}\nDetalle: {inner}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnAgregarCategoria_Click(object sender, EventArgs e)
        {
            using (var frm = new FormCategoria())
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Refresh and select the most recently added category
                    var lastId = _context.Categorias.OrderByDescending(c => c.Id).FirstOrDefault()?.Id;
                    LoadCategorias(lastId);
                }
            }
        }

        private void BtnAgregarProveedor_Click(object sender, EventArgs e)
        {
            using (var frm = new FormProveedor())
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Same approach for suppliers: the highest Id is taken as the newest row.
                    var lastId = _context.Proveedores.OrderByDescending(p => p.Id).FirstOrDefault()?.Id;
                    LoadProveedores(lastId);
                }
            }
        }

        // Lógica de Cálculo Automático
        private void LoadConfig()
        {
            // Only the row with Id 1 is read. The shared context may hold an old copy, so Reload
            // fetches current values.
            _config = _context.Configuraciones.FirstOrDefault(c => c.Id == 1);
            if (_config != null)
            {
                // Since this form holds _context, we reload from DB to get latest Config changes from other Forms.
                _context.Entry(_config).Reload();
            }
            else
            {
                // Used when no row exists, so callers can read PorcentajeGanancia without a null
                // check.
                _config = new Configuracion();
            }
        }

        /// <summary>
        /// Does nothing unless auto pricing is on. Callers pass nulls to force a recalculation.
        /// </summary>
        private void NumCosto_ValueChanged(object? sender, EventArgs? e)
        {
            if (chkAutoCalcular.Checked && _config != null)
            {
                decimal costo = numCosto.Value;
                decimal porcentaje = _config.PorcentajeGanancia;

                // Precios = Costo * (1 + %/100)
                decimal precioSugerido = costo * (1 + (porcentaje / 100m));

                // Example: cost 10.50 at 35% gives 14.175, which Math.Round's default
                // midpoint-to-even rounding turns into 14.18.
                numPrecio.Value = Math.Round(precioSugerido, 2);
            }
        }

        private void SetupNumericInputBehavior(params NumericUpDown[] controls)
        {
            foreach (var control in controls)
            {
                // 1. Focus/Enter -> Select All
                control.Enter += (s, e) =>
                {
                    // Deferred with BeginInvoke so the selection is made after focus handling
                    // finishes and is not replaced by the caret placement.
                    control.BeginInvoke(new MethodInvoker(() => control.Select(0, control.Text.Length)));
                };

                // 2. MouseUp -> Select All (Safety)
                foreach (Control c in control.Controls)
                {
                    // Only child controls that are TextBox get the handler. A click inside the
                    // text then selects the whole value, so typing replaces it.
                    if (c is TextBox tb)
                    {
                        tb.MouseUp += (s, e) => control.Select(0, control.Text.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the margin settings. On OK it reloads them, updates the label, and may turn auto
        /// pricing on, but never off.
        /// </summary>
        private void btnConfigPorcentaje_Click(object sender, EventArgs e)
        {
            using (var frm = new FormConfigProducto())
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // Actualizar UI inmediato
                    LoadConfig();
                    chkAutoCalcular.Text = $"Auto ({_config.PorcentajeGanancia:0.##}%)";

                    // Si el usuario le pidio marcar auto, lo marcamos
                    if (_config.AutoCalcularPrecioVenta)
                    {
                        // Checking the box runs its CheckedChanged handler, which already
                        // recalculates. The call below then recalculates again with the same
                        // result.
                        chkAutoCalcular.Checked = true;
                    }

                    // Si está chequeado, recalcular con el nuevo %
                    if (chkAutoCalcular.Checked)
                    {
                        NumCosto_ValueChanged(null, null);
                    }
                }
            }
        }

        // Lógica de Foco Inteligente para Código
        private void TxtCodigo_KeyDown(object? sender, KeyEventArgs e)
        {
            // Enter is used as the key that confirms a code, for example from a barcode scanner
            // typing a code followed by Enter.
            if (e.KeyCode == Keys.Enter)
            {
                e.SuppressKeyPress = true; // Evitar sonido ding
                ValidateAndMoveFocus();
            }
        }

        /// <summary>
        /// Empty or unique code moves focus to the name. A duplicate keeps focus on the code with
        /// its text selected.
        /// </summary>
        private void ValidateAndMoveFocus()
        {
            string codigo = txtCodigo.Text.Trim();
            if (string.IsNullOrEmpty(codigo))
            {
                // Si está vacío, ir al nombre
                txtNombre.Focus();
                return;
            }

            bool existe = _context.Productos.Any(p => p.Codigo == codigo && (!_productoId.HasValue || p.Id != _productoId.Value));

            if (existe)
            {
                MessageBox.Show($"El código '{codigo}' ya existe.", "Duplicado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtCodigo.SelectAll();
                txtCodigo.Focus();
            }
            else
            {
                // Todo bien, enviar al siguiente campo
                txtNombre.Focus();
            }
        }

        /// <summary>
        /// Prepares the dialog for a new insert while the context keeps tracking the product just
        /// saved. Category, supplier, unit and the checkboxes not listed here keep their last
        /// values.
        /// </summary>
        private void ResetForm()
        {
            _productoId = null;
            lblTitulo.Text = "Nuevo Producto";
            txtCodigo.Clear();
            txtNombre.Clear();
            txtDescripcion.Clear();
            // If auto pricing is on, this fires NumCosto_ValueChanged and sets the price to 0
            // before the next line also sets it.
            numCosto.Value = 0;
            numPrecio.Value = 0;
            numStock.Value = 0;
            numStockMin.Value = 0;
            chkOferta.Checked = false;
            chkPromoCantidad.Checked = false;
            // Runs the variants handler, which re-enables stock input and clears the list. The
            // list is then replaced with a new empty one.
            chkTieneVariantes.Checked = false;
            _variantesActuales = new List<VarianteArticulo>();
            _currentImageBytes = null;
            DisplayImage(null);
            txtCodigo.Focus();
        }
    }
}
