/*
 * Runs a point-of-sale screen around a single Venta held in _venta. Products enter through the
 * code box (an exact code, else a name search with a pick list), through Venta Rápida lines, or
 * through the customer picker. Every change ends in Refrescar, which recalculates totals with
 * VentaService, saves the cart through CartService and rebinds the grid. AgregarProducto and
 * QuitarLinea re-run AplicarPrecios so promotion discounts stay correctly spread over a product's
 * lines. Cobrar checks the register, takes payment details from FormCobro and finalizes the sale,
 * then starts a fresh Venta, posts the money movement and prints the ticket.
 */
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Venta de mostrador: código o nombre con Enter, grilla de líneas, total y cobro. La venta en
    /// curso entera vive en CartService (se guarda en cada cambio y se recupera al abrir).
    /// </summary>
    public class FormVentas : Form
    {
        private readonly VentaService _ventaService = new VentaService();
        private readonly CartService _cartService = new CartService();
        private readonly CajaService _cajaService = new CajaService();
        /// <summary>
        /// Not readonly: Cobrar replaces it with an empty Venta after a successful sale.
        /// </summary>
        private Venta _venta;

        public FormVentas()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            txtCodigo.KeyDown += TxtCodigo_KeyDown;
            lstResultados.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; AgregarSeleccionado(); }
                else if (e.KeyCode == Keys.Escape) { lstResultados.Visible = false; txtCodigo.Focus(); }
            };
            lstResultados.DoubleClick += (s, e) => AgregarSeleccionado();
            lstResultados.Format += (s, e) => { if (e.ListItem is Producto p) e.Value = $"{p.Nombre}  ({p.Codigo})  $ {p.PrecioVenta:N2}"; };

            btnVentaRapida.Click += (s, e) => VentaRapida();
            btnCliente.Click += (s, e) => SeleccionarCliente();
            btnPresupuesto.Click += (s, e) => Presupuesto();
            btnQuitar.Click += (s, e) => QuitarLinea();
            btnCobrar.Click += (s, e) => Cobrar();

            // A cart saved by an earlier session is restored; Refrescar then shows its totals and
            // saves it back.
            _venta = _cartService.LoadCart() ?? new Venta();
            Refrescar();
            // Focus is set on Load because the form must be shown before the textbox can take
            // focus.
            this.Load += (s, e) => txtCodigo.Focus();
        }

        private void TxtCodigo_KeyDown(object? sender, KeyEventArgs e)
        {
            // Down moves into the pick list when it is open; the method then goes on and returns
            // at the Enter check.
            if (e.KeyCode == Keys.Down && lstResultados.Visible)
            {
                lstResultados.Focus();
                e.Handled = true;
            }
            if (e.KeyCode != Keys.Enter) return;
            // Suppressing the key press keeps the Enter keystroke from being passed on to the
            // textbox.
            e.SuppressKeyPress = true;

            string texto = txtCodigo.Text.Trim();
            if (texto.Length == 0) return;

            // The code must match in full; otherwise the text is searched in names.
            var producto = _ventaService.GetProductoByCodigo(texto);
            // An exact code hit takes priority over name matches: if code "123" exists, typing
            // "123" adds that product even when other names contain "123".
            var encontrados = producto != null ? new List<Producto> { producto } : _ventaService.GetProductosByBusqueda(texto);
            if (encontrados.Count == 0)
            {
                MessageBox.Show($"No se encontró ningún producto con \"{texto}\".", "Producto no encontrado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                txtCodigo.SelectAll();
                return;
            }
            // A single match is added at once; two or more open the list, where Enter or
            // double-click adds the selected item and Escape closes the list.
            if (encontrados.Count == 1)
            {
                AgregarProducto(encontrados[0]);
                return;
            }

            lstResultados.DataSource = encontrados;
            lstResultados.Visible = true;
            lstResultados.BringToFront();
            lstResultados.Focus();
        }

        private void AgregarSeleccionado()
        {
            if (lstResultados.SelectedItem is Producto producto) AgregarProducto(producto);
        }

        /// <summary>
        /// Adds the quantity in nudCantidad. A product with variant rows asks which one; the same
        /// product (and variant) again adds to its line.
        /// </summary>
        private void AgregarProducto(Producto producto)
        {
            lstResultados.Visible = false;
            VarianteArticulo? variante = null;
            bool tieneVariantes;
            // Variants are checked in a fresh context on each add; cancelling the variant dialog
            // adds nothing and leaves the quantity and the code box untouched.
            using (var db = new AppDbContext()) tieneVariantes = db.VariantesArticulo.Any(v => v.ProductoId == producto.Id);
            if (tieneVariantes)
            {
                using var frm = new FormSeleccionarVariante(producto.Id, producto.Nombre);
                if (frm.ShowDialog() != DialogResult.OK) return;
                variante = frm.VarianteSeleccionada;
            }

            // Lines are keyed by product and variant id; a product without variants matches only a
            // line whose variant id is null.
            var linea = _venta.Detalles.FirstOrDefault(d => d.ProductoId == producto.Id && d.VarianteArticuloId == variante?.Id);
            if (linea == null)
            {
                linea = new VentaDetalle
                {
                    ProductoId = producto.Id,
                    VarianteArticuloId = variante?.Id,
                    Codigo = producto.Codigo,
                    NombreProducto = variante == null ? producto.Nombre : $"{producto.Nombre} ({variante.Nombre})"
                };
                _venta.Detalles.Add(linea);
            }
            // Adds to any quantity already on the line; nudCantidad is then reset to 1, so each
            // scan defaults to one unit.
            linea.Cantidad += nudCantidad.Value;
            // Re-prices all of the product's lines, not just this one, because a quantity
            // promotion counts across its variants.
            AplicarPrecios(producto);

            nudCantidad.Value = 1;
            txtCodigo.Clear();
            Refrescar();
        }

        /// <summary>
        /// Prices the product's lines as its label advertises them (LabelService): the quantity
        /// promotion first ("PrecioFijo": each full group costs DatoPromocion; otherwise
        /// DatoPromocion% off each full group, counted over all its variants), else an active offer.
        /// The discount against the list price is kept in DescuentoOferta.
        /// </summary>
        private void AplicarPrecios(Producto p)
        {
            // Running quantity of this product over the lines already visited, in cart order.
            decimal acumulado = 0;
            foreach (var d in _venta.Detalles.Where(x => x.ProductoId == p.Id))
            {
                d.PrecioUnitario = p.PrecioVenta;
                d.DescuentoOferta = 0;
                if (p.TienePromocionCantidad && p.CantidadPromocion > 0)
                {
                    // Each group's discount goes to the line that completes it.
                    decimal grupos = Math.Floor((acumulado + d.Cantidad) / p.CantidadPromocion) - Math.Floor(acumulado / p.CantidadPromocion);
                    // Example: list price 100, CantidadPromocion 3, PrecioFijo with DatoPromocion
                    // 250, lines of 2 then 2. First line: floor(2/3)-floor(0/3)=0 groups, no
                    // discount. Second line: floor(4/3)-floor(2/3)=1 group, discount 300-250=50,
                    // subtotal 150.
                    decimal precioGrupo = p.CantidadPromocion * p.PrecioVenta;
                    if (p.TipoPromocion == "PrecioFijo" && p.DatoPromocion > 0)
                        d.DescuentoOferta = grupos * (precioGrupo - p.DatoPromocion);
                    else if (p.DatoPromocion > 0 && p.DatoPromocion <= 100)
                        d.DescuentoOferta = grupos * precioGrupo * p.DatoPromocion / 100m;
                    // acumulado only grows inside the promotion branch, which is the only place it
                    // is read.
                    acumulado += d.Cantidad;
                }
                else if (p.OfertaActiva && p.PrecioOferta > 0)
                {
                    // The offer applies per unit: 2 units at a list price of 100 with an offer of
                    // 80 give a DescuentoOferta of 40.
                    d.DescuentoOferta = d.Cantidad * (p.PrecioVenta - p.PrecioOferta);
                }
                // The unit price stays at the list price, and every reduction lives in
                // DescuentoOferta, so the grid shows it in its own column.
                d.Subtotal = d.Cantidad * d.PrecioUnitario - d.DescuentoOferta;
            }
        }

        private void VentaRapida()
        {
            using var frm = new FormVentaRapida();
            if (frm.ShowDialog() != DialogResult.OK) return;
            // Quick-sale lines carry no ProductoId, so AplicarPrecios never touches them and
            // QuitarLinea does not re-price after removing one.
            _venta.Detalles.Add(new VentaDetalle
            {
                NombreProducto = frm.Categoria,
                Cantidad = frm.Cantidad,
                PrecioUnitario = frm.Precio,
                Subtotal = frm.Cantidad * frm.Precio
            });
            Refrescar();
        }

        private void SeleccionarCliente()
        {
            using var frm = new FormSeleccionarCliente();
            if (frm.ShowDialog() != DialogResult.OK) return;
            _venta.Cliente = frm.ClienteSeleccionado;
            _venta.ClienteId = frm.ClienteIdSeleccionado;
            Refrescar();
        }

        private void QuitarLinea()
        {
            // The grid row index equals the position in Detalles because the grid is bound to a
            // projection of Detalles in the same order.
            if (dgvCarrito.CurrentRow == null || dgvCarrito.CurrentRow.Index >= _venta.Detalles.Count) return;
            var linea = _venta.Detalles[dgvCarrito.CurrentRow.Index];
            _venta.Detalles.Remove(linea);
            // The product's other lines may lose or gain a promotion group.
            var producto = linea.ProductoId.HasValue ? _ventaService.GetProductoByCodigo(linea.Codigo) : null;
            if (producto != null) AplicarPrecios(producto);
            Refrescar();
        }

        /// <summary>
        /// Totals, grid and labels from _venta, which is saved as the pending cart.
        /// </summary>
        private void Refrescar()
        {
            // Totals are recalculated before the save, so the stored cart carries them.
            _ventaService.CalcularTotales(_venta);
            _cartService.SaveCart(_venta);

            dgvCarrito.DataSource = _venta.Detalles.Select(d => new
            {
                Código = d.Codigo,
                Producto = d.NombreProducto,
                Cant = d.Cantidad.ToString("0.###"),
                Precio = d.PrecioUnitario.ToString("N2"),
                Descuento = d.DescuentoOferta.ToString("N2"),
                Subtotal = d.Subtotal.ToString("N2")
            }).ToList();
            lblTotal.Text = $"$ {_venta.Total:N2}";
            lblCliente.Text = "Cliente: " + (_venta.Cliente?.Nombre ?? "Consumidor Final");
            txtCodigo.Focus();
        }

        private void Presupuesto()
        {
            if (_venta.Detalles.Count == 0) return;
            try
            {
                // Each line at the price it sells for, discount included.
                var items = _venta.Detalles.Select(d => new ItemPresupuesto
                {
                    Codigo = d.Codigo,
                    Descripcion = d.NombreProducto,
                    Cantidad = d.Cantidad,
                    PrecioUnitario = d.Subtotal / d.Cantidad
                }).ToList();
                string path = new PdfPresupuestoService().GenerarPresupuestoPdf(_venta.Cliente?.Nombre ?? "Consumidor Final", items, 15);
                MessageBox.Show($"Presupuesto generado en:\n{path}", "Presupuesto", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al generar el presupuesto: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Needs an open register. FormCobro gives the method and the final total (surcharge or
        /// interest included); the sale is saved with its ticket number, then cash goes to the
        /// register and "Cuenta Corriente" to the customer's account, and the ticket is printed.
        /// </summary>
        private void Cobrar()
        {
            if (_venta.Detalles.Count == 0) return;
            if (!_cajaService.IsCajaAbierta())
            {
                MessageBox.Show("No hay caja abierta. Abra la caja antes de vender.", "Caja Cerrada", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            using var cobro = new FormCobro(_venta.Total, _venta.ClienteId);
            if (cobro.ShowDialog() != DialogResult.OK) return;
            // Cuenta Corriente needs a customer: a null ClienteId is treated as 1, and any id of 1
            // or less is rejected before the sale is changed.
            if (cobro.MetodoPago == "Cuenta Corriente" && (_venta.ClienteId ?? 1) <= 1)
            {
                MessageBox.Show("Seleccione un cliente (F2) para vender en Cuenta Corriente.", "Cliente Requerido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The finished sale is kept in a local, so _venta can be replaced while the ticket,
            // the movements and printing still use it.
            var venta = _venta;
            // The customer reference is captured here and put back onto venta after
            // FinalizarVenta. On failure this happens before the cart is redisplayed, and on
            // success before the label, movements and ticket read it.
            var cliente = venta.Cliente;
            venta.MetodoPago = cobro.MetodoPago;
            // Recargo is what FormCobro added on top: a total of 1000 with a final of 1100 records
            // 100 as both Recargo and MontoInteres, then Total becomes 1100.
            venta.Recargo = cobro.TotalFinal - venta.Total;
            venta.MontoInteres = venta.Recargo;
            venta.PorcentajeInteres = cobro.PorcentajeInteresAplicado;
            venta.Total = cobro.TotalFinal;
            venta.Estado = "COMPLETADA";
            venta.Cajero = AuthService.UsuarioActual?.Username;
            venta.NumeroCaja = new LocalConfigService().LoadConfig().NumeroCaja;

            try
            {
                _ventaService.FinalizarVenta(venta);
            }
            catch (Exception ex)
            {
                venta.Cliente = cliente;
                // On failure _venta keeps the fields set above; Refrescar redisplays and saves it
                // so the cashier can try again.
                Refrescar();
                MessageBox.Show("Error al finalizar la venta: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // After a successful save the screen starts a new empty sale; Refrescar saves that
            // empty cart, and ClearCart then clears the stored cart.
            _venta = new Venta();
            Refrescar();
            _cartService.ClearCart();
            venta.Cliente = cliente;
            lblEstado.Text = $"Ticket {venta.NumeroFactura:D8} - {venta.MetodoPago}" + (venta.MetodoPago == "Efectivo" ? $" - Vuelto: $ {cobro.Vuelto:N2}" : "");

            // Movement errors are reported but do not undo the saved sale. Cash goes to the
            // register as a positive amount, an account sale is charged to the customer as a
            // negative one, and other methods post nothing here.
            try
            {
                string descripcion = $"Venta Ticket #{venta.NumeroFactura}";
                if (venta.MetodoPago == "Efectivo")
                    _cajaService.RegistrarMovimiento("Venta", venta.Total, descripcion, venta.Id);
                else if (venta.MetodoPago == "Cuenta Corriente")
                    new CuentaCorrienteService().RegistrarMovimiento(venta.ClienteId!.Value, -venta.Total, descripcion, cobro.CuotasSeleccionadas, venta.Id);
            }
            catch (Exception ex)
            {
                MessageBox.Show("La venta se guardó, pero no se pudo registrar el movimiento: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            var config = _ventaService.GetConfiguracion();
            // The ticket is printed for every completed sale, even when the movement above failed.
            PrintHelper.Imprimir(config, new TicketPrinter(venta, config).Print);
        }

        /// <summary>
        /// The function keys work from any control on the form; Delete removes a line only when the
        /// cart grid has focus, so it still edits text in the code box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                case Keys.F1: VentaRapida(); return true;
                case Keys.F2: SeleccionarCliente(); return true;
                case Keys.F4: Presupuesto(); return true;
                case Keys.F12: Cobrar(); return true;
                case Keys.Delete when dgvCarrito.Focused: QuitarLinea(); return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Panel panelTop = null!, panelBottom = null!;
        private Label lblTitulo = null!, lblCliente = null!, lblTotal = null!, lblEstado = null!;
        private NumericUpDown nudCantidad = null!;
        private TextBox txtCodigo = null!;
        private ListBox lstResultados = null!;
        private DataGridView dgvCarrito = null!;
        private Button btnVentaRapida = null!, btnCliente = null!, btnPresupuesto = null!, btnQuitar = null!, btnCobrar = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            panelTop = new Panel { Name = "panelTop", Dock = DockStyle.Top, Height = 95, BackColor = Color.FromArgb(40, 40, 60) };
            lblTitulo = new Label { Name = "lblTitulo", Text = "PUNTO DE VENTA", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 8) };
            panelTop.Controls.Add(new Label { Text = "Cant.", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, 36) });
            nudCantidad = new NumericUpDown { Name = "nudCantidad", Location = new Point(12, 56), Size = new Size(80, 32), Minimum = 0.001m, Maximum = 9999, DecimalPlaces = 2, Value = 1, Font = new Font("Segoe UI", 14F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White };
            panelTop.Controls.Add(new Label { Text = "Código o nombre (Enter)", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(104, 36) });
            txtCodigo = new TextBox { Name = "txtCodigo", Location = new Point(104, 56), Size = new Size(440, 32), Font = new Font("Segoe UI", 14F), BackColor = Color.FromArgb(30, 30, 46), ForeColor = Color.White, BorderStyle = BorderStyle.FixedSingle };
            txtCodigo.PlaceholderText = "Escanee o escriba el código o el nombre...";
            lblCliente = new Label { Name = "lblCliente", Text = "Cliente: Consumidor Final", AutoSize = true, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(560, 60) };
            panelTop.Controls.AddRange(new Control[] { lblTitulo, nudCantidad, txtCodigo, lblCliente });

            lstResultados = new ListBox { Name = "lstResultados", Location = new Point(104, 92), Size = new Size(440, 160), Font = new Font("Segoe UI", 11F), BackColor = Color.FromArgb(50, 50, 70), ForeColor = Color.White, FormattingEnabled = true, Visible = false };

            dgvCarrito = new DataGridView
            {
                Name = "dgvCarrito",
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                MultiSelect = false,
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
            dgvCarrito.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            dgvCarrito.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            dgvCarrito.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            dgvCarrito.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            dgvCarrito.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            dgvCarrito.DefaultCellStyle.Font = new Font("Segoe UI", 11);
            dgvCarrito.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            dgvCarrito.DefaultCellStyle.SelectionForeColor = Color.White;
            dgvCarrito.RowTemplate.Height = 35;

            panelBottom = new Panel { Name = "panelBottom", Dock = DockStyle.Bottom, Size = new Size(992, 100), BackColor = Color.FromArgb(40, 40, 60) };
            Button Boton(string nombre, string texto, Color color, int x, int ancho)
            {
                var btn = new Button { Name = nombre, Text = texto, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 10F, FontStyle.Bold), Location = new Point(x, 15), Size = new Size(ancho, 45), UseVisualStyleBackColor = false, TabStop = false };
                btn.FlatAppearance.BorderSize = 0;
                panelBottom.Controls.Add(btn);
                return btn;
            }
            btnVentaRapida = Boton("btnVentaRapida", "Venta Rápida (F1)", Color.FromArgb(60, 60, 90), 12, 160);
            btnCliente = Boton("btnCliente", "Cliente (F2)", Color.FromArgb(60, 60, 90), 178, 110);
            btnPresupuesto = Boton("btnPresupuesto", "Presupuesto (F4)", Color.FromArgb(60, 60, 90), 294, 150);
            btnQuitar = Boton("btnQuitar", "Quitar (Supr)", Color.FromArgb(231, 76, 60), 450, 120);
            btnCobrar = Boton("btnCobrar", "COBRAR (F12)", Color.FromArgb(0, 122, 204), 780, 200);
            btnCobrar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            lblEstado = new Label { Name = "lblEstado", Text = "", AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(12, 70) };
            lblTotal = new Label { Name = "lblTotal", Text = "$ 0.00", AutoSize = false, TextAlign = ContentAlignment.MiddleRight, Font = new Font("Segoe UI", 22F, FontStyle.Bold), ForeColor = Color.FromArgb(0, 122, 204), Location = new Point(580, 15), Size = new Size(190, 45), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            panelBottom.Controls.AddRange(new Control[] { lblEstado, lblTotal });

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(992, 600);
            Controls.Add(lstResultados);
            Controls.Add(dgvCarrito);
            Controls.Add(panelBottom);
            Controls.Add(panelTop);
            lstResultados.BringToFront();
            Name = "FormVentas";
            Text = "Ventas";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
