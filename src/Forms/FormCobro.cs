/*
 * Runs the payment dialog for a sale of a given total. The cashier picks one of six methods by
 * button or F1–F6, and SelectMetodo hides every method panel, stops QR polling, has
 * RecalcularTotal rebuild the total and then shows the chosen method's panel. _montoTotal holds
 * the surcharged total, which the change calculation, the QR order and the credit check all read.
 * For QR, GenerarQR creates an order under a fresh external reference and starts the designer's
 * 3000 ms timer, whose ticks poll that reference and auto-confirm once it is approved.
 * BtnConfirmar_Click applies a per-method check and closes with OK; the caller then reads
 * MetodoPago, TotalFinal, PagaCon, Vuelto, CuotasSeleccionadas and PorcentajeInteresAplicado.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;

namespace PrivaNo.Forms
{
    public partial class FormCobro : Form
    {
        

        /// <summary>
        /// The installment and interest controls are built in the constructor rather than the
        /// designer, and they are visible only while "Cuenta Corriente" is selected.
        /// </summary>
        private System.Windows.Forms.Label _lblCuotas;
        private System.Windows.Forms.NumericUpDown _nudCuotas;
        private System.Windows.Forms.Label _lblInteres;
        private System.Windows.Forms.NumericUpDown _nudInteres;
        /// <summary>
        /// _subtotal is not changed after the constructor, and _montoTotal is rebuilt from it on
        /// every RecalcularTotal, so surcharges never stack across method changes.
        /// </summary>
        private decimal _montoTotal;
        private decimal _subtotal;
        /// <summary>
        /// Null when there is no client; the credit check in BtnConfirmar_Click runs only for ids
        /// above 1.
        /// </summary>
        private int? _clienteId;
        private PrivaNo.Core.Entities.Configuracion _config;
        private PrivaNo.Services.MercadoPagoService _mpService;
        /// <summary>
        /// A new value is made for each QR attempt; timer ticks poll the payment status by it and
        /// do nothing while it is null or empty.
        /// </summary>
        private string? _mpExternalReference;
        /// <summary>
        /// Set true only in TmrVerificacion_Tick; while it is false, confirming a QR sale asks the
        /// cashier first.
        /// </summary>
        private bool _pagoAprobado = false;

        public decimal PagaCon { get; private set; }
        public decimal Vuelto { get; private set; }
        public decimal TotalFinal => _montoTotal;
        public decimal PorcentajeInteresAplicado { get; private set; }
        /// <summary>
        /// Returns 1 before the spinner exists, otherwise its value (1 to 48), whichever method is
        /// selected.
        /// </summary>
        public int CuotasSeleccionadas => _nudCuotas == null ? 1 : (int)_nudCuotas.Value;

        /// <summary>
        /// These exact strings are compared in SelectMetodo, RecalcularTotal, BtnConfirmar_Click
        /// and ProcessCmdKey, and matched against InteresesMetodosPago rows, so a spelling change
        /// must be made everywhere.
        /// </summary>
        public string MetodoPago { get; private set; } = "Efectivo";

        public FormCobro(decimal total, int? clienteId = null)
        {
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            _subtotal = total;
            _montoTotal = total;
            _clienteId = clienteId;
            
            // Must run before SelectMetodo, because the QR path reads _config and _mpService.
            LoadConfig();

            // Crear Controles de Crédito (Ocultos)
            _lblCuotas = new Label { Text = "Cuotas:", Location = new Point(10, 170), AutoSize = true, Font = new Font("Segoe UI", 12, FontStyle.Bold), ForeColor = Color.FromArgb(64, 64, 64), Visible = false };
            // Created before the first SelectMetodo call, which sets their Visible; y 168–170
            // places them between the last button row (ending at 160) and lblInfoPago at 195.
            _nudCuotas = new NumericUpDown { Location = new Point(80, 168), Width = 50, Minimum = 1, Maximum = 48, Value = 1, Font = new Font("Segoe UI", 12), Visible = false };
            
            _lblInteres = new Label { Text = "Interés %:", Location = new Point(140, 170), AutoSize = true, Font = new Font("Segoe UI", 12, FontStyle.Bold), ForeColor = Color.FromArgb(64, 64, 64), Visible = false };
            _nudInteres = new NumericUpDown { Location = new Point(230, 168), Width = 70, Minimum = 0, Maximum = 1000, DecimalPlaces = 1, Value = 0, Font = new Font("Segoe UI", 12), Visible = false };
            
            panelMetodoPago.Controls.Add(_lblCuotas);
            panelMetodoPago.Controls.Add(_nudCuotas);
            panelMetodoPago.Controls.Add(_lblInteres);
            panelMetodoPago.Controls.Add(_nudInteres);

            // Keeps the added controls drawn above the panel's designer controls.
            _lblCuotas.BringToFront();
            _nudCuotas.BringToFront();
            _lblInteres.BringToFront();
            _nudInteres.BringToFront();

            // Either spinner recalculates at once, though RecalcularTotal reads _nudInteres only
            // for "Cuenta Corriente".
            _nudCuotas.ValueChanged += (s, e) => RecalcularTotal();
            _nudInteres.ValueChanged += (s, e) => RecalcularTotal();

            // Shows the unsurcharged total; the SelectMetodo call below recomputes it for the
            // default method.
            lblTotal.Text = $"$ {_montoTotal:N2}";
            
            // Default selection
            SelectMetodo("Efectivo");
            
            // Eventos
            txtPagaCon.TextChanged += TxtPagaCon_TextChanged;
            btnEfectivo.Click += (s, e) => SelectMetodo("Efectivo");
            btnTarjeta.Click += (s, e) => SelectMetodo("Tarjeta");
            btnDebito.Click += (s, e) => SelectMetodo("Debito");
            btnQR.Click += (s, e) => SelectMetodo("QR");
            btnCuentaCorriente.Click += (s, e) => SelectMetodo("Cuenta Corriente");
            btnTransferencia.Click += (s, e) => SelectMetodo("Transferencia");
            
            btnConfirmar.Click += BtnConfirmar_Click;
            // Enter goes through AcceptButton to BtnConfirmar_Click, so it gets the same
            // validation as a click.
            AcceptButton = btnConfirmar; // "CONFIRMAR VENTA (Enter)"
            btnCancelar.Click += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            
            // The timer runs only while QR is selected: SelectMetodo stops it on each change, and
            // GenerarQR starts it only if MetodoPago is still "QR".
            tmrVerificacion.Tick += TmrVerificacion_Tick;
        }



        private void LoadConfig()
        {
            using (var db = new PrivaNo.Data.AppDbContext())
            {
                // Uses the configuration row with Id 1, or a default Configuracion when that row
                // is absent, so later reads of _config do not meet null.
                _config = db.Configuraciones.FirstOrDefault(x => x.Id == 1) ?? new PrivaNo.Core.Entities.Configuracion();
            }
            _mpService = new PrivaNo.Services.MercadoPagoService(_config);
        }

        private void RecalcularTotal()
        {
             // Starting again from the subtotal makes each method replace the previous surcharge
             // rather than add to it.
             _montoTotal = _subtotal;
             PorcentajeInteresAplicado = 0;
             decimal recargo = 0;
             string msgRecargo = "";

             if (MetodoPago == "Cuenta Corriente")
             {
                 // Manual input from user
                 PorcentajeInteresAplicado = _nudInteres.Value;
                 
                 if (PorcentajeInteresAplicado > 0)
                 {
                     // Example: subtotal 1000 at 10% gives recargo 100, total 1100 and the title
                     // "TOTAL  (Interés 10%)"; the format "0.#" prints 2.5 as "2.5" and 10 as
                     // "10".
                     recargo = _subtotal * (PorcentajeInteresAplicado / 100m);
                     msgRecargo = $" (Interés {PorcentajeInteresAplicado:0.#}%)";
                 }
             }
             else
             {
                 // Opens a database context on every recalculation and takes the first row whose
                 // MetodoPago equals the selected string; no row, or a percentage of zero or less,
                 // leaves the total at the subtotal.
                 using (var db = new PrivaNo.Data.AppDbContext())
                 {
                    var interesConfig = db.InteresesMetodosPago.FirstOrDefault(i => i.MetodoPago == MetodoPago);
                    if (interesConfig != null && interesConfig.Porcentaje > 0)
                    {
                        PorcentajeInteresAplicado = interesConfig.Porcentaje;
                        recargo = _subtotal * (interesConfig.Porcentaje / 100m);
                        msgRecargo = $" (Recargo {interesConfig.Porcentaje:0.#}%)";
                    }
                 }
             }

             _montoTotal += recargo;

             lblTotal.Text = $"$ {_montoTotal:N2}";
             if (recargo > 0)
             {
                 lblTotalTitulo.Text = "TOTAL " + msgRecargo; 
             }
             else
             {
                 lblTotalTitulo.Text = "TOTAL A PAGAR";
             }
        }

        /// <summary>
        /// async void, so callers don't wait for QR generation. MetodoPago is set first because
        /// RecalcularTotal branches on it.
        /// </summary>
        private async void SelectMetodo(string metodo)
        {
            MetodoPago = metodo;
            grpEfectivo.Visible = false;
            panelQR.Visible = false;
            lblInfoPago.Visible = false;
            _lblCuotas.Visible = false;
            _nudCuotas.Visible = false;
            _lblInteres.Visible = false;
            _nudInteres.Visible = false;
            // Stops polling left over from an earlier QR selection.
            tmrVerificacion.Stop();

            if (metodo == "Cuenta Corriente")
            {
                _lblCuotas.Visible = true;
                _nudCuotas.Visible = true;
                _lblInteres.Visible = true;
                _nudInteres.Visible = true;
            }

            // Runs before GenerarQR so the QR order carries the surcharged amount.
            RecalcularTotal();


            // The highlight color equals the designer's initial btnEfectivo color.
            btnEfectivo.BackColor = (metodo == "Efectivo") ? Color.FromArgb(0, 122, 204) : Color.Gray;
            btnTarjeta.BackColor = (metodo == "Tarjeta") ? Color.FromArgb(0, 122, 204) : Color.Gray;
            btnDebito.BackColor = (metodo == "Debito") ? Color.FromArgb(0, 122, 204) : Color.Gray;
            btnQR.BackColor = (metodo == "QR") ? Color.FromArgb(0, 122, 204) : Color.Gray;
            btnCuentaCorriente.BackColor = (metodo == "Cuenta Corriente") ? Color.FromArgb(0, 122, 204) : Color.Gray;
            btnTransferencia.BackColor = (metodo == "Transferencia") ? Color.FromArgb(0, 122, 204) : Color.Gray;

            if (metodo == "Efectivo")
            {
                grpEfectivo.Visible = true;
                txtPagaCon.Focus();
            }
            else if (metodo == "QR")
            {
                panelQR.Visible = true;
                lblInfoPago.Visible = true;
                lblInfoPago.Text = "Escanee el código QR para pagar."; 
                // While this awaits, the UI keeps processing input, so the cashier can switch
                // methods mid-request; GenerarQR therefore checks MetodoPago before starting the
                // timer.
                await GenerarQR();
            }
            else
            {
                // Card, Debit, Transfer
                lblInfoPago.Visible = true;
                // Reached for Tarjeta, Debito, Transferencia and Cuenta Corriente; the last
                // overwrites this text just below.
                lblInfoPago.Text = $"Método: {metodo.ToUpper()}. Verifique transacción externa.";
                if (metodo == "Cuenta Corriente")
                {
                    lblInfoPago.Text = $"Método: CUENTA CORRIENTE. Se agregará la deuda al cliente.";
                }
                btnConfirmar.Focus();
            }
        }




        /// <summary>
        /// In fixed-QR mode with POS and user ids set, sends an in-store order and returns on
        /// success; otherwise, or when that send throws, requests QR content and draws it locally.
        /// Any other exception lands in the outer catch, which shows a message and leaves the timer
        /// stopped.
        /// </summary>
        private async System.Threading.Tasks.Task GenerarQR()
        {
             // Check Tokens
             bool tieneAlgunToken = !string.IsNullOrEmpty(_config.MPAccessTokenTest) || !string.IsNullOrEmpty(_config.MPAccessTokenProd);
             // Returns before a new reference is made, so _mpExternalReference keeps whatever
             // value it had before.
             if (!tieneAlgunToken)
             {
                 lblEstadoQR.Text = "Error: Sin Token Configurado";
                 lblEstadoQR.ForeColor = Color.Red;
                 return;
             }

             try 
             {
                lblEstadoQR.Text = "Generando QR...";
                lblEstadoQR.ForeColor = Color.Orange;
                pbQR.Image = null;
                
                // Based on the current tick count, so each attempt polls its own reference.
                _mpExternalReference = $"NEXUS-{DateTime.Now.Ticks}";

                string desc = "Compra en " + _config.NombreNegocio;

                // 1. INTENTO DE SYNC FÍSICO (POS)
                // Solo si está todo configurado para el modo QR Fijo
                if (_config.MpModoQrFijo && !string.IsNullOrEmpty(_config.MpPosId) && !string.IsNullOrEmpty(_config.MpUserId))
                {
                    lblEstadoQR.Text = "Enviando Orden al POS...";
                    try
                    {
                        // Sends _montoTotal as RecalcularTotal last set it.
                        await _mpService.CreateInstoreOrderAsync(_montoTotal, desc, _mpExternalReference);
                        
                        lblEstadoQR.Text = "POS Sincronizado OK. Esperando pago...";
                        lblInfoPago.Text = "ORDEN ENVIADA.\nEscanee el QR del MOSTRADOR con su billetera (MP, Uala, etc.)";
                        // The cashier may have chosen another method while the order was sent.
                        if (MetodoPago == "QR") tmrVerificacion.Start();
                        // No image is drawn on this path; the customer scans the QR at the
                        // counter.
                        return; // EXITO: Salimos del método
                    }
                    catch (Exception exPos)
                    {
                        // ERROR POS: Advertir para que el usuario sepa que falló la caja
                        lblEstadoQR.Text = "Error POS";
                        lblEstadoQR.ForeColor = Color.Red;
                        // The warning blocks until dismissed, then execution falls through to the
                        // on-screen QR using the same reference.
                        MessageBox.Show($"ERROR al enviar orden al POS:\n\n{exPos.Message}\n\nSe mostrará QR Dinámico (solo Mercado Pago App).", "Error POS", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // FALLBACK: Continuamos para generar el QR dinámico normal
                    }
                }

                // 2. GENERACIÓN DE QR EN PANTALLA (Fallback o Configurado estandar)
                lblEstadoQR.Text = "Generando QR Pantalla...";
                string qrContent = await _mpService.CreateQrPaymentAsync(_montoTotal, desc, _mpExternalReference);

                // Generar Imagen local (QRCoder ya está en memoria)
                using var qrGenerator = new QRCoder.QRCodeGenerator();
                // Error-correction level Q lets about a quarter of the code's data be recovered if
                // damaged.
                using var qrCodeData = qrGenerator.CreateQrCode(qrContent, QRCoder.QRCodeGenerator.ECCLevel.Q);
                using var qrCode = new QRCoder.QRCode(qrCodeData);
                // Draws 20 pixels per module; StretchImage then scales the bitmap into the 120×120
                // PictureBox.
                pbQR.Image = qrCode.GetGraphic(20); // 20px per module
                
                
                // AHORA INICIAMOS LA VERIFICACIÓN UNA VEZ QUE EL QR YA EXISTE
                string sugerencia = _config.MpModoQrFijo ? "\n(Caja Sincronizada)" : "";
                lblInfoPago.Text = "Escanee el código en pantalla para pagar." + sugerencia;
                lblEstadoQR.Text = "Esperando Pago...";
                if (MetodoPago == "QR") tmrVerificacion.Start();
             }
             catch (Exception ex)
             {
                lblEstadoQR.Text = "Error al generar";
                MessageBox.Show("Error MP: " + ex.Message, "Error de Conexión", MessageBoxButtons.OK, MessageBoxIcon.Error);
             }
        }

        /// <summary>
        /// Only an exact "approved" status while QR is still selected acts; any other status leaves
        /// the timer running for the next tick.
        /// </summary>
        private async void TmrVerificacion_Tick(object? sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_mpExternalReference)) return;

            string status = await _mpService.CheckPaymentStatusAsync(_mpExternalReference);
            if (status == "approved" && MetodoPago == "QR")
            {
                tmrVerificacion.Stop();
                _pagoAprobado = true;
                lblEstadoQR.Text = "¡PAGO APROBADO!";
                lblEstadoQR.ForeColor = Color.Green;
                lblInfoPago.Text = "El pago se ha acreditado correctamente.";
                btnConfirmar.Enabled = true;
                // PerformClick runs BtnConfirmar_Click, which closes with OK without prompting
                // because _pagoAprobado is now true.
                btnConfirmar.PerformClick(); // Auto-confirmar venta
                btnConfirmar.Focus();
            }
        }

        private void TxtPagaCon_TextChanged(object? sender, EventArgs e)
        {
            // Parses with the current culture. Example: total 850 and "1000" give Vuelto 150;
            // "800" gives -50, shown in red; blank or non-numeric text resets both values to zero.
            if (decimal.TryParse(txtPagaCon.Text, out decimal paga))
            {
                PagaCon = paga;
                Vuelto = paga - _montoTotal;
                lblVuelto.Text = $"$ {Vuelto:N2}";
                lblVuelto.ForeColor = Vuelto < 0 ? Color.Red : Color.DarkBlue;
            }
            else
            {
                PagaCon = 0;
                Vuelto = 0;
                lblVuelto.Text = "$ 0.00";
                lblVuelto.ForeColor = Color.DarkBlue;
            }
        }

        private void BtnConfirmar_Click(object? sender, EventArgs e)
        {
            if (MetodoPago == "Efectivo")
            {
                // Unparseable input leaves PagaCon at 0, which blocks any positive total.
                if (PagaCon < _montoTotal)
                {
                    MessageBox.Show("El monto de pago es insuficiente.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            else if (MetodoPago == "QR")
            {
                // Si el pago no fue detectado por la verificación automática, preguntamos
                if (!_pagoAprobado)
                {
                    var confirm = MessageBox.Show("El pago por QR no ha sido confirmado automáticamente por Mercado Pago.\n¿Desea confirmar la venta de todas formas?", 
                        "Pago Pendiente", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    
                    // Lets the cashier confirm an unverified QR sale; any answer but Yes keeps the
                    // dialog open.
                    if (confirm != DialogResult.Yes) return;
                }
            }
            else if (MetodoPago == "Cuenta Corriente" && _clienteId.HasValue && _clienteId.Value > 1) // Cliente Mostrador es ID 1
            {
                // Validar crédito disponible
                var cuentaService = new PrivaNo.Core.Services.CuentaCorrienteService();
                // Skipped when the client id is null or 1, and such sales confirm without a credit
                // check.
                decimal saldoActual = cuentaService.GetSaldo(_clienteId.Value);
                decimal limite = 0;
                using (var db = new PrivaNo.Data.AppDbContext())
                {
                    var cliente = db.Clientes.Find(_clienteId.Value);
                    // A missing client counts as a limit of 0.
                    limite = cliente?.LimiteCredito ?? 0;
                }
                
                // PuedeComprar alone decides; saldoActual and limite only feed the message.
                if (!cuentaService.PuedeComprar(_clienteId.Value, _montoTotal))
                {
                    // Example: limit 5000 and a debt of 3000 leave 2000 available.
                    decimal disponible = limite - saldoActual; // saldoActual es la deuda (positivo)
                    MessageBox.Show($"El cliente no tiene crédito suficiente.\n\n" +
                        $"Saldo actual: $ {saldoActual:N2} (positivo = deuda)\n" +
                        $"Esta compra: $ {_montoTotal:N2}\n" +
                        $"Límite de crédito: $ {limite:N2}\n" +
                        $"Disponible: $ {disponible:N2}",
                        "Crédito Excedido", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Tarjeta, Debito and Transferencia reach this point without any check.
            DialogResult = DialogResult.OK;
            Close();
        }

        // Atajos de Teclado para las Opciones de Pago
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ProcessCmdKey runs before the focused control sees the key, so F1–F6 work even while
            // typing in txtPagaCon; returning true consumes the key.
            switch (keyData)
            {
                case Keys.F1: // Efectivo
                    SelectMetodo("Efectivo");
                    return true;
                case Keys.F2: // Tarjeta Crédito
                    SelectMetodo("Tarjeta");
                    return true;
                case Keys.F3: // QR
                    SelectMetodo("QR");
                    return true;
                case Keys.F4: // Cuenta Corriente
                    SelectMetodo("Cuenta Corriente");
                    return true;
                case Keys.F5: // Transferencia
                    SelectMetodo("Transferencia");
                    return true;
                case Keys.F6: // Débito
                    SelectMetodo("Debito");
                    return true;
                case Keys.Escape: // Cancelar
                    // Cancels the same way btnCancelar does.
                    DialogResult = DialogResult.Cancel;
                    Close();
                    return true;
            }

            // Other keys, Enter included, go to the base class, so AcceptButton handling still
            // applies.
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
