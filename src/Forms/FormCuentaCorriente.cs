/*
 * Shows and edits one customer's current account. The customer combo lists active customers with a
 * credit limit, and choosing one reloads a newest-first list of main entries with a running
 * balance, plus the balance and limit labels. Selecting an entry fills a second grid with its
 * unpaid installments and enables the per-entry buttons. Each button handler reads the selected
 * row's hidden Id or the combo's value, confirms with the user, and then either calls the account
 * service or removes rows directly. Every write ends with LoadEstadoCuenta, which replaces the
 * shared database context before reading, so later lookups see fresh rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualBasic;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Data;
using PrivaNo.Helpers;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    public class FormCuentaCorriente : Form
    {
        /// <summary>
        /// Replaced by a new context on every account load and by the test-cleanup button; the row
        /// lookups in the handlers use whichever instance is current.
        /// </summary>
        private AppDbContext _context;
        private CuentaCorrienteService _cuentaService;
        /// <summary>
        /// Customer to select once the combo is filled; null keeps the first customer in the list.
        /// </summary>
        private int? _preselectedClienteId;
        private IContainer components;
        private Label lblCliente;
        private ComboBox cmbCliente;
        private GroupBox grpResumen;
        private Label lblSaldo;
        private Label lblLimite;
        private DataGridView gridMovimientos;
        private Button btnPago;
        private Button btnInteres;
        private Button btnAjuste;
        private Label lblCuotasTitulo;
        private DataGridView gridCuotas;
        private Button btnPagarCuota;
        private Button btnVerDetalle;
        private Button btnEditarImporte;
        private Button btnLimpiar;

        /// <summary>
        /// The order matters: the combo is filled before the change handler is attached, the
        /// preselection is applied after it, and the first-customer case is loaded by hand because
        /// it raises no change event.
        /// </summary>
        public FormCuentaCorriente(int? clienteId = null)
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            _context = new AppDbContext();
            _cuentaService = new CuentaCorrienteService();
            _preselectedClienteId = clienteId;

            LoadClientes();
            // This handler is attached only after LoadClientes has set SelectedIndex to 0, so that
            // first selection does not load an account by itself; it is loaded below.
            cmbCliente.SelectedIndexChanged += (s, e) => LoadEstadoCuenta();
            gridMovimientos.SelectionChanged += GridMovimientos_SelectionChanged;
            // Mono builds the columns again when the window is shown, showing the Id.
            gridMovimientos.DataBindingComplete += (s, e) => { if (gridMovimientos.Columns["Id"] != null) gridMovimientos.Columns["Id"].Visible = false; };

            // Selecting a customer other than the first raises SelectedIndexChanged, and that
            // event loads the account.
            if (_preselectedClienteId.HasValue)
            {
                cmbCliente.SelectedValue = _preselectedClienteId.Value;
            }
            // The first customer is already selected, so choosing it raises no change event.
            if (cmbCliente.SelectedIndex == 0) LoadEstadoCuenta();
        }

        /// <summary>
        /// Only active customers with LimiteCredito above zero are listed; Id is the value the
        /// handlers read back from SelectedValue.
        /// </summary>
        private void LoadClientes()
        {
            var clientes = _context.Clientes.Where(c => c.Activo && c.LimiteCredito > 0).ToList();
            cmbCliente.DataSource = clientes;
            cmbCliente.DisplayMember = "Nombre";
            cmbCliente.ValueMember = "Id";

            if (clientes.Any())
            {
                cmbCliente.SelectedIndex = 0;
            }
            else
            {
                // With no customers the binding is removed, so SelectedValue is no longer an int
                // and a later load clears the view.
                cmbCliente.DataSource = null;
                limpiarDatos();
            }
        }

        private void LoadEstadoCuenta()
        {
            var selected = cmbCliente.SelectedValue;
            int clienteId;
            // Any value that is not an int, including null when the list is empty, clears the view
            // instead of loading an account.
            if (selected is int id) clienteId = id;
            else { limpiarDatos(); return; }

            // A new context is needed because Find returns an entity it already tracks without
            // querying again, and values changed by the service would otherwise show stale.
            _context.Dispose();
            _context = new AppDbContext();
            var cliente = _context.Clientes.Find(clienteId);
            // If the customer no longer exists, whatever was shown before stays on screen.
            if (cliente == null) return;

            // Cargar movimientos principales (no las sub-cuotas)
            var movimientos = _context.MovimientosCuenta
                .Where(m => m.ClienteId == clienteId && m.MovimientoPadreId == null)
                .OrderBy(m => m.Id)
                .ToList();

            // The running balance is summed in ascending Id order before the list is reversed, so
            // the newest entry is on top and shows the final balance. For example, amounts 100,
            // -30 and 50 give balances 100, 70 and 120, and 120 appears in the top row.
            decimal acumulado = 0;
            var data = movimientos.Select(m =>
            {
                acumulado += m.Monto;
                return new
                {
                    m.Id,
                    m.Fecha,
                    m.Descripcion,
                    Monto = $"$ {m.Monto:N2}",
                    Saldo = $"$ {acumulado:N2}",
                    Tiene_Cuotas = m.Cuotas > 1 ? $"Sí ({m.Cuotas})" : "No"
                };
            }).Reverse().ToList();

            // Only main entries appear here; sub-installments (entries with a parent) appear in
            // the lower grid once an entry is selected.
            gridMovimientos.DataSource = data;
            StyleGrid();
            // Id stays in the bound data because the selection and button handlers read
            // Cells["Id"]; it is only hidden from view.
            if (gridMovimientos.Columns["Id"] != null) gridMovimientos.Columns["Id"].Visible = false;

            // The label balance comes from the service, not from the grid's running sum.
            decimal saldo = _cuentaService.GetSaldo(clienteId);
            lblSaldo.Text = $"Saldo: $ {saldo:N2}";
            // A positive balance is debt and is shown red; zero or a credit is shown green.
            lblSaldo.ForeColor = saldo > 0 ? Color.FromArgb(255, 100, 100) : Color.FromArgb(0, 190, 136);
            lblLimite.Text = $"Límite: $ {cliente.LimiteCredito:N2}";
            btnPago.Enabled = true;
            btnInteres.Enabled = true;
        }

        /// <summary>
        /// Styles both grids; it runs after each rebind of the movements grid.
        /// </summary>
        private void StyleGrid()
        {
            gridMovimientos.EnableHeadersVisualStyles = false;
            gridMovimientos.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridMovimientos.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridMovimientos.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            gridMovimientos.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            gridMovimientos.ColumnHeadersHeight = 40;
            gridMovimientos.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridMovimientos.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridMovimientos.DefaultCellStyle.Font = new Font("Segoe UI", 10, FontStyle.Bold);
            gridMovimientos.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridMovimientos.DefaultCellStyle.SelectionForeColor = Color.White;
            gridMovimientos.RowTemplate.Height = 35;
            gridMovimientos.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridMovimientos.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridMovimientos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridMovimientos.GridColor = Color.FromArgb(60, 60, 80);
            gridMovimientos.BackgroundColor = Color.FromArgb(40, 40, 60);

            gridCuotas.EnableHeadersVisualStyles = false;
            gridCuotas.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridCuotas.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridCuotas.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 9, FontStyle.Bold);
            gridCuotas.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            gridCuotas.DefaultCellStyle.BackColor = Color.FromArgb(50, 50, 70);
            gridCuotas.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridCuotas.DefaultCellStyle.Font = new Font("Segoe UI", 9);
            gridCuotas.DefaultCellStyle.SelectionBackColor = Color.Orange;
            gridCuotas.DefaultCellStyle.SelectionForeColor = Color.Black;
            gridCuotas.RowTemplate.Height = 30;
            gridCuotas.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(50, 50, 70);
            gridCuotas.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridCuotas.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridCuotas.GridColor = Color.FromArgb(70, 70, 90);
        }

        /// <summary>
        /// Keeps the installment grid and the per-entry buttons in step with the selected main
        /// entry.
        /// </summary>
        private void GridMovimientos_SelectionChanged(object sender, EventArgs e)
        {
            // With no selection, the installment grid is emptied and all three per-entry buttons
            // are disabled.
            if (gridMovimientos.SelectedRows.Count == 0)
            {
                gridCuotas.DataSource = null;
                btnPagarCuota.Enabled = false;
                btnVerDetalle.Enabled = false;
                btnEditarImporte.Enabled = false;
                return;
            }

            // Reads the hidden Id of the first selected row. SelectedRows is populated because the
            // grid uses full-row selection.
            dynamic? selected = gridMovimientos.SelectedRows[0].Cells["Id"].Value;
            if (selected == null) return;
            int selectedId = (int)selected;

            // Viewing a purchase and editing an amount need only a selected entry; paying an
            // installment also needs an open installment.
            btnVerDetalle.Enabled = true;
            btnEditarImporte.Enabled = true;

            // Lists the entry itself together with its child installments, leaving out those
            // marked Pagada or Completado, in installment-number order.
            var cuotas = _context.MovimientosCuenta
                .Where(m => (m.Id == selectedId || m.MovimientoPadreId == selectedId) && m.EstadoCuota != "Pagada" && m.EstadoCuota != "Completado")
                .OrderBy(m => m.CuotaActual)
                .AsEnumerable() // EF Core 3.1 cannot translate the text built below
                .Select(m => new 
                { 
                    m.Id,
                    Cuota = m.CuotaActual + "/" + m.Cuotas, 
                    Monto = m.MontoCuota != null ? "$ " + string.Format("{0:N2}", m.MontoCuota) : "-", 
                    Pagado = m.MontoPagado != null ? "$ " + string.Format("{0:N2}", m.MontoPagado) : "-", 
                    Vencimiento = m.FechaVencimiento != null ? m.FechaVencimiento.Value.ToString("dd/MM/yyyy") : "-", 
                    Estado = m.EstadoCuota 
                }).ToList();

            gridCuotas.DataSource = cuotas;
            if (gridCuotas.Columns["Id"] != null) gridCuotas.Columns["Id"].Visible = false;
            
            // Paying is enabled only when at least one listed installment is still open.
            btnPagarCuota.Enabled = cuotas.Any(c => c.Estado != "Pagada" && c.Estado != "Completado");
        }

        /// <summary>
        /// Pays the full remainder of the chosen installment; the user cannot enter a partial
        /// amount here.
        /// </summary>
        private void BtnPagarCuota_Click(object? sender, EventArgs e)
        {
            if (gridCuotas.SelectedRows.Count == 0) return;
            int cuotaId = (int)gridCuotas.SelectedRows[0].Cells["Id"].Value;

            // The row is read again from the database so that its state is checked against stored
            // values rather than the grid's text.
            var c = _context.MovimientosCuenta.Find(cuotaId);
            if (c == null || c.EstadoCuota == "Pagada" || c.EstadoCuota == "Completado") 
            {
                MessageBox.Show("Esta cuota ya está pagada o no es válida.", "Atención", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // A missing amount counts as zero. For example, MontoCuota 500 with MontoPagado 200
            // asks to pay 300.
            decimal faltaPagar = (c.MontoCuota ?? 0) - (c.MontoPagado ?? 0);
            if (MessageBox.Show($"¿Desea registrar el pago puntual de la Cuota {c.CuotaActual}/{c.Cuotas} por $ {faltaPagar:N2}?", "Confirmar Pago", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                _cuentaService.RegistrarPagoCuotaEspecifica(c.ClienteId, c.Id, faltaPagar);
                MessageBox.Show("Pago de cuota registrado exitosamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                LoadEstadoCuenta();
            }
        }

        /// <summary>
        /// Shows the sale lines behind the selected entry; entries without a VentaId have nothing
        /// to show.
        /// </summary>
        private void btnVerDetalle_Click(object? sender, EventArgs e)
        {
            if (gridMovimientos.SelectedRows.Count == 0) return;
            int id = (int)gridMovimientos.SelectedRows[0].Cells["Id"].Value;

            var movimiento = _context.MovimientosCuenta.Find(id);
            if (movimiento == null || !movimiento.VentaId.HasValue)
            {
                MessageBox.Show("Este registro no está asociado a una venta de productos específica.", "Sin Detalles", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Include loads the sale lines in the same query, so venta.Detalles is filled before
            // it is checked for Any.
            var venta = _context.Ventas
                .Include(v => v.Detalles)
                .FirstOrDefault(v => v.Id == movimiento.VentaId);

            if (venta == null || !venta.Detalles.Any())
            {
                MessageBox.Show("No se encontraron detalles de productos para esta venta.", "Sin Detalles", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            string detalles = $"Detalle Venta #{venta.NumeroFactura}\nFecha: {venta.Fecha:dd/MM/yyyy HH:mm}\n\nProductos:\n";
            foreach (var d in venta.Detalles)
            {
                detalles += $"- {d.Cantidad}x {d.NombreProducto} | $ {d.Subtotal:N2}\n";
            }
            detalles += $"\nTotal Venta Original: $ {venta.Total:N2}";

            MessageBox.Show(detalles, "Productos Llevados", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Lets the user retype an entry's amount, keeping the entry's sign, and has the service
        /// recalculate the later balances.
        /// </summary>
        private void btnEditarImporte_Click(object? sender, EventArgs e)
        {
            if (gridMovimientos.SelectedRows.Count == 0) return;
            int id = (int)gridMovimientos.SelectedRows[0].Cells["Id"].Value;

            var movimiento = _context.MovimientosCuenta.Find(id);
            if (movimiento == null) return;

            // Only entries marked Pagada are refused here.
            if (movimiento.EstadoCuota == "Pagada")
            {
                MessageBox.Show("No se puede editar una deuda que ya ha sido completamente saldada.", "Denegado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The default text is formatted with "F2" in the current culture, which matches the
            // culture TryParse uses below, so accepting the default parses back to the same value.
            string inputMonto = Interaction.InputBox($"Ingrese el nuevo Importe/Monto real para este registro en Cuenta Corriente:\n\nOriginal: $ {Math.Abs(movimiento.Monto):N2}", "Editar Importe", Math.Abs(movimiento.Monto).ToString("F2"));
            if (string.IsNullOrWhiteSpace(inputMonto)) return;

            if (decimal.TryParse(inputMonto, out decimal nuevoMonto))
            {
                // Whatever sign the user types, the new amount takes the sign of the stored one.
                // For example, an entry of -250 edited to 300 becomes -300.
                if (movimiento.Monto < 0)
                {
                    nuevoMonto = -Math.Abs(nuevoMonto);
                }
                else
                {
                    nuevoMonto = Math.Abs(nuevoMonto);
                }

                if (MessageBox.Show($"¿Confirma modificar el importe seleccionado de $ {movimiento.Monto:N2} a -> $ {nuevoMonto:N2}?\n\nEl sistema recalculará todo el historial del cliente a partir de esta fecha hacia el presente.", "Advertencia de Recálculo", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    // The service takes the unsigned amount, gives it the entry's sign and
                    // recalculates the history, as the confirmation text states.
                    _cuentaService.EditarImporteYRecalcular(id, Math.Abs(nuevoMonto));
                    MessageBox.Show("Importe actualizado y saldos recalculados exitosamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    LoadEstadoCuenta();
                }
            }
            else
            {
                MessageBox.Show("Formato numérico inválido.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Resets the grids, the labels and the Pago and Mora buttons to the empty-account state.
        /// </summary>
        private void limpiarDatos()
        {
            gridMovimientos.DataSource = null;
            gridCuotas.DataSource = null;
            lblSaldo.Text = "Saldo: $ 0.00";
            lblLimite.Text = "Límite: $ 0.00";
            btnPago.Enabled = false;
            btnInteres.Enabled = false;
        }

        /// <summary>
        /// Deletes every current-account row of the selected customer after two confirmations: a
        /// Yes/No box, then typing LIMPIAR.
        /// </summary>
        private void btnLimpiar_Click(object? sender, EventArgs e)
        {
            if (cmbCliente.SelectedValue == null) return;
            int clienteId = (int)cmbCliente.SelectedValue;
            string clienteNombre = cmbCliente.Text;

            var confirm = MessageBox.Show(
                $"⚠ ADVERTENCIA: ¿Desea ELIMINAR TODOS los movimientos de cuenta corriente de:\n\n  {clienteNombre}\n\nEsta acción NO SE PUEDE DESHACER y es solo para PRUEBAS.",
                "Limpiar Movimientos - Confirmación",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (confirm != DialogResult.Yes) return;

            string text = Interaction.InputBox("Para confirmar, escriba LIMPIAR en el cuadro:", "Confirmar Borrado", "");
            // The check trims and upper-cases the input, so " limpiar " is accepted; a null result
            // is not.
            if (text?.Trim().ToUpper() != "LIMPIAR")
            {
                MessageBox.Show("Operación cancelada.", "Cancelado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            _context = new AppDbContext();
            // Loads all of the customer's rows, main entries and sub-installments alike, removes
            // them and saves them in one SaveChanges call.
            var movs = _context.MovimientosCuenta.Where(m => m.ClienteId == clienteId).ToList();
            _context.MovimientosCuenta.RemoveRange(movs);
            _context.SaveChanges();
            MessageBox.Show($"Todos los movimientos de '{clienteNombre}' han sido eliminados.", "Limpieza Completada", MessageBoxButtons.OK, MessageBoxIcon.Information);
            LoadEstadoCuenta();
        }

        /// <summary>
        /// Records a payment of at most the current debt; a customer with no debt cannot pay.
        /// </summary>
        private void BtnPago_Click(object? sender, EventArgs e)
        {
            if (cmbCliente.SelectedValue == null) return;
            int clienteId = (int)cmbCliente.SelectedValue;

            decimal saldoActual = _cuentaService.GetSaldo(clienteId);
            if (saldoActual <= 0)
            {
                MessageBox.Show("Este cliente no tiene deuda pendiente.", "Sin Deuda", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (FormCantidad form = new FormCantidad("Monto del Pago", "ARS"))
            {
                form.Text = $"Registrar Pago (Deuda actual: $ {saldoActual:N2})";
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // A dialog result of OK with zero or a negative amount records nothing.
                    if (form.Cantidad <= 0) return;

                    // An overpayment is capped at the debt and the user is told. For example, a
                    // debt of 1,000 with 1,500 entered records 1,000.
                    decimal montoPago = Math.Min(form.Cantidad, saldoActual);
                    if (montoPago < form.Cantidad)
                    {
                        MessageBox.Show($"El monto ingresado excede la deuda.\nSe registrará el máximo: $ {montoPago:N2}", "Ajuste Automático", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }

                    _cuentaService.RegistrarMovimiento(clienteId, montoPago, "Pago a Cuenta");
                    MessageBox.Show("Pago registrado exitosamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    LoadEstadoCuenta();
                }
            }
        }

        /// <summary>
        /// Asks for a late-fee percentage, previews the fee on the current balance and lets the
        /// service apply it.
        /// </summary>
        private void BtnInteres_Click(object? sender, EventArgs e)
        {
            if (cmbCliente.SelectedValue == null) return;
            int clienteId = (int)cmbCliente.SelectedValue;

            string text = Interaction.InputBox("Ingrese el porcentaje de mora a aplicar (ejemplo: 5 para 5%):", "Porcentaje de Mora", "5");
            if (string.IsNullOrWhiteSpace(text)) return;

            // Values from just above 0 up to 100 inclusive are accepted; non-numbers and values
            // outside that range show an error.
            if (!decimal.TryParse(text, out decimal porcentaje) || porcentaje <= 0 || porcentaje > 100)
            {
                MessageBox.Show("Porcentaje inválido. Ingrese un número entre 1 y 100.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            decimal saldoActual = _cuentaService.GetSaldo(clienteId);
            if (saldoActual <= 0)
            {
                MessageBox.Show("Este cliente no tiene deuda pendiente para aplicar mora.", "Sin Deuda", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The amount here is only for the preview; the service receives the percentage. For
            // example, a balance of 2,000 at 5% shows a fee of 100.
            decimal montoMora = saldoActual * (porcentaje / 100);
            if (MessageBox.Show($"¿Aplicar mora del {porcentaje:0.##}% sobre el saldo de $ {saldoActual:N2}?\nMonto de mora: $ {montoMora:N2}", "Confirmar Mora", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                _cuentaService.AplicarRecargoMensual(clienteId, porcentaje);
                LoadEstadoCuenta();
            }
        }

        /// <summary>
        /// Asks for a debt amount and passes its negation to the service as the new balance.
        /// </summary>
        private void BtnAjuste_Click(object? sender, EventArgs e)
        {
            if (cmbCliente.SelectedValue == null) return;
            int clienteId = (int)cmbCliente.SelectedValue;

            using (FormCantidad form = new FormCantidad("Deuda Actual", "ARS"))
            {
                form.Text = "Establecer Deuda Inicial";
                if (form.ShowDialog() == DialogResult.OK)
                {
                    decimal deuda = form.Cantidad;
                    decimal nuevoSaldo = -deuda;

                    if (MessageBox.Show($"Se ajustará el saldo para que la Deuda sea $ {deuda:N2}.\n\nEl saldo quedará en $ {deuda:N2}.\n\n¿Continuar?", "Confirmar Ajuste", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        _cuentaService.EstablecerSaldo(clienteId, nuevoSaldo);
                        LoadEstadoCuenta();
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer components and the form's current database context (each load
        /// disposes the one before it).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The context is disposed whether or not designer components exist, because it is
            // created in the constructor and not by the designer.
            if (disposing) _context?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the button handlers. Both grids are read-only, use full-row
        /// selection and allow no added rows, so SelectedRows[0] is always a real data row. The
        /// three per-entry buttons start disabled until a row is selected.
        /// </summary>
        private void InitializeComponent()
        {
            lblCliente = new Label();
            cmbCliente = new ComboBox();
            grpResumen = new GroupBox();
            lblLimite = new Label();
            lblSaldo = new Label();
            gridMovimientos = new DataGridView();
            btnPago = new Button();
            btnInteres = new Button();
            btnAjuste = new Button();
            btnVerDetalle = new Button();
            btnEditarImporte = new Button();
            btnLimpiar = new Button();
            lblCuotasTitulo = new Label();
            gridCuotas = new DataGridView();
            btnPagarCuota = new Button();
            grpResumen.SuspendLayout();
            ((ISupportInitialize)gridMovimientos).BeginInit();
            ((ISupportInitialize)gridCuotas).BeginInit();
            SuspendLayout();
            lblCliente.AutoSize = true;
            lblCliente.ForeColor = Color.White;
            lblCliente.Location = new Point(23, 23);
            lblCliente.Name = "lblCliente";
            lblCliente.Size = new Size(55, 17);
            lblCliente.TabIndex = 5;
            lblCliente.Text = "Cliente:";
            cmbCliente.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCliente.FormattingEnabled = true;
            cmbCliente.Location = new Point(91, 17);
            cmbCliente.Name = "cmbCliente";
            cmbCliente.Size = new Size(342, 25);
            cmbCliente.TabIndex = 0;
            grpResumen.BackColor = Color.White;
            grpResumen.Controls.Add(lblLimite);
            grpResumen.Controls.Add(lblSaldo);
            grpResumen.Location = new Point(457, 11);
            grpResumen.Name = "grpResumen";
            grpResumen.Size = new Size(434, 91);
            grpResumen.TabIndex = 1;
            grpResumen.TabStop = false;
            grpResumen.Text = "Estado de Cuenta";
            lblLimite.AutoSize = true;
            lblLimite.Location = new Point(23, 68);
            lblLimite.Name = "lblLimite";
            lblLimite.Size = new Size(91, 17);
            lblLimite.TabIndex = 0;
            lblLimite.Text = "Límite: $ 0.00";
            lblSaldo.AutoSize = true;
            lblSaldo.Font = new Font("Segoe UI", 18F, FontStyle.Bold);
            lblSaldo.ForeColor = Color.DarkBlue;
            lblSaldo.Location = new Point(23, 28);
            lblSaldo.Name = "lblSaldo";
            lblSaldo.Size = new Size(161, 32);
            lblSaldo.TabIndex = 1;
            lblSaldo.Text = "Saldo: $ 0.00";
            gridMovimientos.AllowUserToAddRows = false;
            gridMovimientos.AllowUserToDeleteRows = false;
            gridMovimientos.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridMovimientos.BackgroundColor = Color.FromArgb(40, 40, 60);
            gridMovimientos.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridMovimientos.Location = new Point(23, 113);
            gridMovimientos.Name = "gridMovimientos";
            gridMovimientos.ReadOnly = true;
            gridMovimientos.RowHeadersVisible = false;
            gridMovimientos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridMovimientos.Size = new Size(869, 250);
            gridMovimientos.TabIndex = 2;
            lblCuotasTitulo.AutoSize = true;
            lblCuotasTitulo.ForeColor = Color.White;
            lblCuotasTitulo.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            lblCuotasTitulo.Location = new Point(23, 372);
            lblCuotasTitulo.Name = "lblCuotasTitulo";
            lblCuotasTitulo.Size = new Size(393, 19);
            lblCuotasTitulo.TabIndex = 6;
            lblCuotasTitulo.Text = "Detalle de Cuotas / Vencimientos de la Venta Seleccionada";
            gridCuotas.AllowUserToAddRows = false;
            gridCuotas.AllowUserToDeleteRows = false;
            gridCuotas.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridCuotas.BackgroundColor = Color.FromArgb(50, 50, 70);
            gridCuotas.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridCuotas.Location = new Point(23, 395);
            gridCuotas.Name = "gridCuotas";
            gridCuotas.ReadOnly = true;
            gridCuotas.RowHeadersVisible = false;
            gridCuotas.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridCuotas.Size = new Size(869, 175);
            gridCuotas.TabIndex = 7;
            btnPago.BackColor = Color.SeaGreen;
            btnPago.FlatStyle = FlatStyle.Flat;
            btnPago.ForeColor = Color.White;
            btnPago.Location = new Point(15, 589);
            btnPago.Name = "btnPago";
            btnPago.Size = new Size(110, 45);
            btnPago.TabIndex = 3;
            btnPago.Text = "PAGO";
            btnPago.UseVisualStyleBackColor = false;
            btnPago.Click += new EventHandler(BtnPago_Click);
            btnInteres.BackColor = Color.DarkOrange;
            btnInteres.FlatStyle = FlatStyle.Flat;
            btnInteres.ForeColor = Color.White;
            btnInteres.Location = new Point(130, 589);
            btnInteres.Name = "btnInteres";
            btnInteres.Size = new Size(110, 45);
            btnInteres.TabIndex = 4;
            btnInteres.Text = "MORA";
            btnInteres.UseVisualStyleBackColor = false;
            btnInteres.Click += new EventHandler(BtnInteres_Click);
            btnAjuste.BackColor = Color.Gray;
            btnAjuste.FlatStyle = FlatStyle.Flat;
            btnAjuste.ForeColor = Color.White;
            btnAjuste.Location = new Point(245, 589);
            btnAjuste.Name = "btnAjuste";
            btnAjuste.Size = new Size(130, 45);
            btnAjuste.TabIndex = 5;
            btnAjuste.Text = "SALDO INIC.";
            btnAjuste.UseVisualStyleBackColor = false;
            btnAjuste.Click += new EventHandler(BtnAjuste_Click);
            btnVerDetalle.BackColor = Color.Teal;
            btnVerDetalle.FlatStyle = FlatStyle.Flat;
            btnVerDetalle.ForeColor = Color.White;
            btnVerDetalle.Location = new Point(380, 589);
            btnVerDetalle.Name = "btnVerDetalle";
            btnVerDetalle.Size = new Size(130, 45);
            btnVerDetalle.TabIndex = 6;
            btnVerDetalle.Text = "VER COMPRA";
            btnVerDetalle.UseVisualStyleBackColor = false;
            btnVerDetalle.Click += new EventHandler(btnVerDetalle_Click);
            btnVerDetalle.Enabled = false;
            btnEditarImporte.BackColor = Color.IndianRed;
            btnEditarImporte.FlatStyle = FlatStyle.Flat;
            btnEditarImporte.ForeColor = Color.White;
            btnEditarImporte.Location = new Point(515, 589);
            btnEditarImporte.Name = "btnEditarImporte";
            btnEditarImporte.Size = new Size(140, 45);
            btnEditarImporte.TabIndex = 7;
            btnEditarImporte.Text = "EDITAR IMP.";
            btnEditarImporte.UseVisualStyleBackColor = false;
            btnEditarImporte.Click += new EventHandler(btnEditarImporte_Click);
            btnEditarImporte.Enabled = false;
            btnPagarCuota.BackColor = Color.RoyalBlue;
            btnPagarCuota.FlatStyle = FlatStyle.Flat;
            btnPagarCuota.ForeColor = Color.White;
            btnPagarCuota.Location = new Point(660, 589);
            btnPagarCuota.Name = "btnPagarCuota";
            btnPagarCuota.Size = new Size(230, 45);
            btnPagarCuota.TabIndex = 8;
            btnPagarCuota.Text = "PAGAR CUOTA";
            btnPagarCuota.UseVisualStyleBackColor = false;
            btnPagarCuota.Click += new EventHandler(BtnPagarCuota_Click);
            btnPagarCuota.Enabled = false;
            btnLimpiar.BackColor = Color.FromArgb(80, 30, 30);
            btnLimpiar.FlatStyle = FlatStyle.Flat;
            btnLimpiar.ForeColor = Color.LightCoral;
            btnLimpiar.Location = new Point(660, 642);
            btnLimpiar.Name = "btnLimpiar";
            btnLimpiar.Size = new Size(230, 35);
            btnLimpiar.TabIndex = 9;
            btnLimpiar.Text = "⚠ LIMPIAR MOVIMIENTOS (PRUEBAS)";
            btnLimpiar.UseVisualStyleBackColor = false;
            btnLimpiar.Click += new EventHandler(btnLimpiar_Click);
            AutoScaleDimensions = new SizeF(8f, 17f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(40, 40, 60);
            ClientSize = new Size(914, 695);
            Controls.Add(btnLimpiar);
            Controls.Add(btnPagarCuota);
            Controls.Add(gridCuotas);
            Controls.Add(lblCuotasTitulo);
            Controls.Add(btnAjuste);
            Controls.Add(btnInteres);
            Controls.Add(btnPago);
            Controls.Add(btnVerDetalle);
            Controls.Add(btnEditarImporte);
            Controls.Add(gridMovimientos);
            Controls.Add(grpResumen);
            Controls.Add(cmbCliente);
            Controls.Add(lblCliente);
            Font = new Font("Segoe UI", 9.75F, FontStyle.Bold, GraphicsUnit.Point);
            Name = "FormCuentaCorriente";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Cuenta Corriente";
            grpResumen.ResumeLayout(false);
            grpResumen.PerformLayout();
            ((ISupportInitialize)gridMovimientos).EndInit();
            ((ISupportInitialize)gridCuotas).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
