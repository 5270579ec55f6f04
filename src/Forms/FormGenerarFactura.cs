/*
 * A Windows Forms dialog that looks up a client by CUIT in the AFIP padrón service, requests an
 * electronic invoice authorization (CAE) for an amount, and can then render and open a PDF. The
 * lookup button gets a padrón token with the stored access token. It fills the name, address and
 * VAT condition fields, suggests a voucher type and keeps the result in _clienteActual. The
 * generate button reuses or renews the wsfe token and sign cached in AfipConfig, maps the combo
 * selection to voucher, document and VAT codes, and calls the billing service. Both handlers share
 * AfipConfig and _clienteActual, and editing the CUIT text discards the earlier lookup.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Services;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public class FormGenerarFactura : Form
    {
        /// <summary>
        /// Holds the padrón result of the last successful lookup. It is null before any lookup,
        /// after a failed one, or once the CUIT text changes, and only the Factura C branch of
        /// btnGenerar_Click reads it.
        /// </summary>
        private ContribuyenteInfo _clienteActual;

        /// <summary>
        /// Creates, positions and styles every control and wires the three Click handlers. The
        /// combo item order set here (B, A, C) is what the index switch in btnGenerar_Click and the
        /// suggestion in the lookup rely on.
        /// </summary>
        private void InitializeComponent()
        {
            lblCuit = new Label();
            txtDocNro = new TextBox();
            btnBuscarCuit = new Button();
            lblCondicionIva = new Label();
            lblNombreCliente = new Label();
            txtNombreCliente = new TextBox();
            lblDomicilio = new Label();
            txtDomicilio = new TextBox();
            lblMonto = new Label();
            txtMonto = new TextBox();
            lblTipoComprobante = new Label();
            cmbTipoComprobante = new ComboBox();
            btnGenerar = new Button();
            txtResultados = new RichTextBox();
            btnCopiar = new Button();
            SuspendLayout();
            //
            // lblCuit
            //
            lblCuit.AutoSize = true;
            lblCuit.Location = new Point(24, 20);
            lblCuit.Name = "lblCuit";
            lblCuit.Size = new Size(42, 17);
            lblCuit.TabIndex = 0;
            lblCuit.Text = "CUIT:";
            //
            // txtDocNro
            //
            txtDocNro.Location = new Point(24, 42);
            txtDocNro.Name = "txtDocNro";
            txtDocNro.PlaceholderText = "Ej: 20-12345678-9";
            txtDocNro.Size = new Size(200, 25);
            txtDocNro.TabIndex = 1;
            //
            // btnBuscarCuit
            //
            btnBuscarCuit.BackColor = Color.FromArgb(0, 150, 136);
            btnBuscarCuit.FlatStyle = FlatStyle.Flat;
            btnBuscarCuit.ForeColor = Color.White;
            btnBuscarCuit.Location = new Point(234, 40);
            btnBuscarCuit.Name = "btnBuscarCuit";
            btnBuscarCuit.Size = new Size(90, 28);
            btnBuscarCuit.TabIndex = 2;
            btnBuscarCuit.Text = "🔍 Buscar";
            btnBuscarCuit.UseVisualStyleBackColor = false;
            btnBuscarCuit.Click += btnBuscarCuit_Click;
            //
            // lblCondicionIva
            //
            lblCondicionIva.AutoSize = true;
            lblCondicionIva.ForeColor = Color.FromArgb(100, 181, 246);
            lblCondicionIva.Location = new Point(340, 45);
            lblCondicionIva.Name = "lblCondicionIva";
            lblCondicionIva.Size = new Size(0, 17);
            lblCondicionIva.TabIndex = 3;
            //
            // lblNombreCliente
            //
            lblNombreCliente.AutoSize = true;
            lblNombreCliente.Location = new Point(24, 80);
            lblNombreCliente.Name = "lblNombreCliente";
            lblNombreCliente.Size = new Size(126, 17);
            lblNombreCliente.TabIndex = 4;
            lblNombreCliente.Text = "Nombre / Razón Social:";
            //
            // txtNombreCliente
            //
            txtNombreCliente.Location = new Point(24, 102);
            txtNombreCliente.Name = "txtNombreCliente";
            txtNombreCliente.Size = new Size(300, 25);
            txtNombreCliente.TabIndex = 5;
            //
            // lblDomicilio
            //
            lblDomicilio.AutoSize = true;
            lblDomicilio.Location = new Point(340, 80);
            lblDomicilio.Name = "lblDomicilio";
            lblDomicilio.Size = new Size(68, 17);
            lblDomicilio.TabIndex = 6;
            lblDomicilio.Text = "Domicilio:";
            //
            // txtDomicilio
            //
            txtDomicilio.Location = new Point(340, 102);
            txtDomicilio.Name = "txtDomicilio";
            txtDomicilio.Size = new Size(230, 25);
            txtDomicilio.TabIndex = 7;
            //
            // lblMonto
            //
            lblMonto.AutoSize = true;
            lblMonto.Location = new Point(24, 145);
            lblMonto.Name = "lblMonto";
            lblMonto.Size = new Size(85, 17);
            lblMonto.TabIndex = 8;
            lblMonto.Text = "Monto Total:";
            //
            // txtMonto
            //
            txtMonto.Location = new Point(24, 167);
            txtMonto.Name = "txtMonto";
            txtMonto.Size = new Size(150, 25);
            txtMonto.TabIndex = 9;
            //
            // lblTipoComprobante
            //
            lblTipoComprobante.AutoSize = true;
            lblTipoComprobante.Location = new Point(200, 145);
            lblTipoComprobante.Name = "lblTipoComprobante";
            lblTipoComprobante.Size = new Size(125, 17);
            lblTipoComprobante.TabIndex = 10;
            lblTipoComprobante.Text = "Tipo Comprobante:";
            //
            // cmbTipoComprobante
            //
            cmbTipoComprobante.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTipoComprobante.FormattingEnabled = true;
            cmbTipoComprobante.Items.AddRange(new object[] { "Factura B (Consumidor Final)", "Factura A (Resp. Inscripto)", "Factura C (Monotributista)" });
            cmbTipoComprobante.Location = new Point(200, 167);
            cmbTipoComprobante.Name = "cmbTipoComprobante";
            cmbTipoComprobante.Size = new Size(220, 25);
            cmbTipoComprobante.TabIndex = 11;
            //
            // btnGenerar
            //
            btnGenerar.BackColor = Color.FromArgb(0, 122, 204);
            btnGenerar.FlatStyle = FlatStyle.Flat;
            btnGenerar.ForeColor = Color.White;
            btnGenerar.Location = new Point(440, 155);
            btnGenerar.Name = "btnGenerar";
            btnGenerar.Size = new Size(130, 42);
            btnGenerar.TabIndex = 12;
            btnGenerar.Text = "Generar Factura";
            btnGenerar.UseVisualStyleBackColor = false;
            btnGenerar.Click += btnGenerar_Click;
            //
            // txtResultados
            //
            txtResultados.BackColor = Color.FromArgb(30, 50, 70);
            txtResultados.ForeColor = Color.White;
            txtResultados.Location = new Point(24, 215);
            txtResultados.Name = "txtResultados";
            txtResultados.ReadOnly = true;
            txtResultados.Size = new Size(546, 140);
            txtResultados.TabIndex = 13;
            txtResultados.Text = "";
            //
            // btnCopiar
            //
            btnCopiar.BackColor = Color.FromArgb(70, 90, 110);
            btnCopiar.FlatStyle = FlatStyle.Flat;
            btnCopiar.ForeColor = Color.White;
            btnCopiar.Location = new Point(479, 365);
            btnCopiar.Name = "btnCopiar";
            btnCopiar.Size = new Size(91, 28);
            btnCopiar.TabIndex = 14;
            btnCopiar.Text = "Copiar";
            btnCopiar.UseVisualStyleBackColor = false;
            btnCopiar.Click += btnCopiar_Click;
            //
            // FormGenerarFactura
            //
            AutoScaleDimensions = new SizeF(8F, 17F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(0, 30, 46);
            ClientSize = new Size(594, 410);
            Controls.Add(btnCopiar);
            Controls.Add(txtResultados);
            Controls.Add(btnGenerar);
            Controls.Add(cmbTipoComprobante);
            Controls.Add(lblTipoComprobante);
            Controls.Add(txtMonto);
            Controls.Add(lblMonto);
            Controls.Add(txtDomicilio);
            Controls.Add(lblDomicilio);
            Controls.Add(txtNombreCliente);
            Controls.Add(lblNombreCliente);
            Controls.Add(lblCondicionIva);
            Controls.Add(btnBuscarCuit);
            Controls.Add(txtDocNro);
            Controls.Add(lblCuit);
            Font = new Font("Segoe UI Semibold", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            ForeColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "FormGenerarFactura";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Generar Factura ARCA";
            ResumeLayout(false);
            PerformLayout();
        }

        public FormGenerarFactura()
        {
            // The controls must exist before the following lines set SelectedIndex and attach
            // TextChanged, or those lines would dereference null fields.
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            // Default selection
            cmbTipoComprobante.SelectedIndex = 0;
            txtDocNro.TextChanged += (s, e) => _clienteActual = null; // the lookup was for another CUIT
        }

        /// <summary>
        /// Checks the input, makes sure an issuer CUIT is known, gets a token and sign for
        /// "ws_sr_padron_a13", then queries the client. That pair lives only in locals, unlike the
        /// wsfe pair that generation caches in AfipConfig.
        /// </summary>
        private async void btnBuscarCuit_Click(object sender, EventArgs e)
        {
            // The CUIT is only trimmed, not stripped of dashes, and goes to the padrón service as
            // typed.
            string cuit = txtDocNro.Text.Trim();
            if (string.IsNullOrEmpty(cuit))
            {
                MessageBox.Show("Ingrese un CUIT para buscar.", "CUIT Requerido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // This is the issuer's own CUIT, separate from the client CUIT typed into txtDocNro.
            string cuitEmisor = AfipConfig.Cuit;
            string token = AfipConfig.AccessToken;
            string tokenToUse = "";
            string signToUse = "";

            // Necesitamos un AccessToken para el servicio de padrón
            if (string.IsNullOrEmpty(token))
            {
                MessageBox.Show("Falta Access Token. Vaya a Configuración AFIP.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // When the in-memory issuer CUIT is empty, the first stored configuration row supplies
            // it and is written back to AfipConfig so later calls skip the database. With no row,
            // or a null Cuit, it stays empty and the next check stops the lookup.
            if (string.IsNullOrEmpty(cuitEmisor))
            {
                using (var db = new AppDbContext())
                {
                    var config = db.Configuraciones.FirstOrDefault();
                    if (config != null) 
                    {
                        cuitEmisor = config.Cuit ?? "";
                        AfipConfig.Cuit = cuitEmisor;
                    }
                }
            }

            if (string.IsNullOrEmpty(cuitEmisor))
            {
                MessageBox.Show("Falta configurar el CUIT. Vaya a Configuración AFIP.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The button stays disabled across the awaits so a second click cannot start a
            // parallel lookup. Every later exit re-enables it, through the error branch or the
            // finally block.
            btnBuscarCuit.Text = "Conectando...";
            btnBuscarCuit.Enabled = false;

            // The result is a tuple, and a non-null err or an empty token counts as failure.
            var (newToken, newSign, err) = await new AfipAuthService { AccessToken = token }
                .GetTokenAsync(cuitEmisor, null, null, AfipConfig.IsProduction, "ws_sr_padron_a13");
            
            if (err == null && !string.IsNullOrEmpty(newToken))
            {
                tokenToUse = newToken;
                signToUse = newSign;
            }
            else
            {
                MessageBox.Show($"Error al conectar con AFIP: {err}", "Error de Conexión", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnBuscarCuit.Enabled = true;
                btnBuscarCuit.Text = "🔍 Buscar";
                return;
            }

            btnBuscarCuit.Enabled = false;
            btnBuscarCuit.Text = "Buscando...";
            lblCondicionIva.Text = "";

            // The finally restores the button on every way out, including the early return on a
            // service error and any exception from the service.
            try
            {
                var service = new AfipPadronService();
                var (info, error) = await service.ConsultarContribuyenteAsync(tokenToUse, signToUse, cuit);

                if (error != null)
                {
                    MessageBox.Show($"Error al consultar CUIT:\n{error}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    _clienteActual = null;
                    return;
                }

                // Because info is stored here, a later Factura C uses its CondicionIvaId unless
                // the CUIT text is edited first.
                _clienteActual = info;

                // Cargar datos en los campos
                txtNombreCliente.Text = info.Nombre;
                // Joins the three parts with commas, e.g. "Calle 1", "Centro", "X" gives "Calle 1,
                // Centro, X"; an empty part leaves two adjacent commas.
                txtDomicilio.Text = $"{info.Domicilio}, {info.Localidad}, {info.Provincia}";
                // An inactive contributor gets " (INACTIVO)" appended and the label turns red; an
                // active one keeps the blue colour.
                lblCondicionIva.Text = $"{info.CondicionIva}{(info.EsActivo ? "" : " (INACTIVO)")}";
                lblCondicionIva.ForeColor = info.EsActivo ? Color.FromArgb(100, 181, 246) : Color.FromArgb(255, 82, 82);

                // Sugerir tipo de comprobante según condición IVA
                if (info.EsResponsableInscripto)
                {
                    // Only a registered taxpayer moves the suggestion to Factura A; every other
                    // condition lands on index 0, so Factura C is never chosen automatically.
                    cmbTipoComprobante.SelectedIndex = 1; // Factura A
                }
                else if (info.EsMonotributista || info.EsExento)
                {
                    cmbTipoComprobante.SelectedIndex = 0; // Factura B
                }
                else
                {
                    cmbTipoComprobante.SelectedIndex = 0; // Factura B por defecto
                }

                // This summary goes to the results box, where btnCopiar can copy it.
                txtResultados.Text = $"Cliente encontrado:\n" +
                    $"• {info.Nombre}\n" +
                    $"• {info.CondicionIva}\n" +
                    $"• {info.Domicilio}, {info.Localidad}";
            }
            finally
            {
                btnBuscarCuit.Enabled = true;
                btnBuscarCuit.Text = "🔍 Buscar";
            }
        }

        /// <summary>
        /// Ensures a wsfe session, validates the amount, and maps the selected voucher type to
        /// codes. It then requests the CAE and, on request, builds and opens a PDF.
        /// </summary>
        private async void btnGenerar_Click(object sender, EventArgs e)
        {
            // Token and Sign are the cached wsfe session pair; AccessToken is the credential used
            // to obtain a new pair.
            string cuitEmisor = AfipConfig.Cuit;
            string token = AfipConfig.Token;
            string sign = AfipConfig.Sign;
            string? accessToken = AfipConfig.AccessToken;

            // Auto-Reconectar si no hay sesión válida
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(sign))
            {
                // Renewal happens only when an access token exists; without one, the empty pair
                // falls through to the "Sin Sesión" check below.
                if (!string.IsNullOrEmpty(accessToken))
                {
                    // Asegurar CUIT
                    if (string.IsNullOrEmpty(cuitEmisor))
                    {
                        // Same issuer-CUIT fallback from the stored configuration as in the lookup
                        // handler.
                        using (var db = new AppDbContext())
                        {
                            var config = db.Configuraciones.FirstOrDefault();
                            if (config != null) 
                            {
                                cuitEmisor = config.Cuit ?? "";
                                AfipConfig.Cuit = cuitEmisor;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(cuitEmisor))
                    {
                        MessageBox.Show("Falta configurar el CUIT. Vaya a Configuración AFIP.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    btnGenerar.Text = "Conectando...";
                    btnGenerar.Enabled = false;

                    // The session is renewed with the stored access token for the "wsfe" service,
                    // in the environment AfipConfig.IsProduction names, as the lookup does. The
                    // new pair is cached in AfipConfig so later clicks skip this step.
                    var (newToken, newSign, err) = await new AfipAuthService { AccessToken = accessToken }
                        .GetTokenAsync(cuitEmisor, null, null, AfipConfig.IsProduction, "wsfe");

                    if (err == null && !string.IsNullOrEmpty(newToken))
                    {
                        AfipConfig.Token = newToken;
                        AfipConfig.Sign = newSign;
                        token = newToken;
                        sign = newSign;
                        // The button is re-enabled here and disabled again after amount
                        // validation, so a rejected amount leaves it usable.
                        btnGenerar.Enabled = true;
                        btnGenerar.Text = "Generar Factura";
                    }
                    else
                    {
                        MessageBox.Show($"Error al conectar con AFIP: {err}\n\nVaya a Configuración AFIP para reconectar.", "Error de Conexión", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        btnGenerar.Enabled = true;
                        btnGenerar.Text = "Generar Factura";
                        return;
                    }
                }
            }

            // Catches the case with no access token, and also a renewal that returned a token but
            // an empty sign.
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(sign))
            {
                MessageBox.Show("No hay sesión activa con AFIP. Por favor, configure y pruebe la conexión primero en 'Configuración AFIP'.", "Sin Sesión", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The decimal separator follows the regional settings, and no thousands separator is
            // taken: "1234,50" is 1234.5 under a comma culture and refused under one that uses a
            // period (not read as 123450).
            if (!double.TryParse(txtMonto.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double monto) || monto <= 0)
            {
                // Zero, negative and unparsable amounts all stop here, before any voucher code is
                // chosen or a service is called.
                MessageBox.Show("Ingrese un monto válido mayor a 0.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Every return below this point re-enables the button, including the CUIT error in the
            // Factura A branch.
            btnGenerar.Enabled = false;
            btnGenerar.Text = "Procesando...";

            // Variables para la factura según tipo
            long docNro = 0;
            // Every switch branch either assigns docTipo and condIva or returns, which the
            // compiler requires before they are passed to the billing call.
            int docTipo;
            int condIva;

            // Determinar tipo de comprobante según ComboBox
            // Index 0 = Factura B, 1 = Factura A, 2 = Factura C
            int cbteTipo;
            string tipoFactura;

            // Index 1 maps to cbteTipo 1 (A) and index 2 to 11 (C); index 0 and any other value,
            // including -1, fall into default as 6 (B).
            switch (cmbTipoComprobante.SelectedIndex)
            {
                case 1: // Factura A (Responsable Inscripto)
                    {
                        cbteTipo = 1;
                        // Removes dashes and spaces, e.g. "20-12345678-9" becomes "20123456789",
                        // which has 11 characters and parses; a 10-digit entry is rejected.
                        string docNroStr = txtDocNro.Text.Replace("-", "").Replace(" ", "").Trim();
                        if (docNroStr.Length != 11 || !long.TryParse(docNroStr, out docNro))
                        {
                            MessageBox.Show("Para Factura A, el CUIT debe tener 11 dígitos.\nEjemplo: 20-12345678-9 o 20123456789",
                                "CUIT Inválido", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            btnGenerar.Enabled = true;
                            btnGenerar.Text = "Generar Factura";
                            return;
                        }
                        // Factura A always sends the client CUIT as document with condIva 1.
                        docTipo = 80; // CUIT
                        condIva = 1;
                        tipoFactura = "A";
                        break;
                    }
                case 2: // Factura C (Monotributista)
                    {
                        string docNroStr = txtDocNro.Text.Replace("-", "").Replace(" ", "").Trim();
                        // An 11-digit numeric entry is sent as a CUIT. Empty text, another length
                        // or a failed parse falls back to a final consumer with docNro 0.
                        if (!string.IsNullOrEmpty(docNroStr) && docNroStr.Length == 11 && long.TryParse(docNroStr, out docNro))
                        {
                            docTipo = 80; // CUIT
                            // A C invoice with an 11-digit CUIT takes the VAT condition from the
                            // last lookup, falling back to 5 when no lookup succeeded.
                            // _clienteActual is cleared when txtDocNro is edited, so this value
                            // belongs to the CUIT being sent.
                            condIva = _clienteActual?.CondicionIvaId ?? 5;
                        }
                        else
                        {
                            // docNro 0 is also what later makes the PDF show "---" instead of the
                            // typed document.
                            docNro = 0;
                            docTipo = 99; // Consumidor Final
                            condIva = 5;
                        }
                        cbteTipo = 11;
                        tipoFactura = "C";
                        break;
                    }
                default:
                    // Factura B (Consumidor Final)
                    {
                        // Factura B ignores txtDocNro even after a lookup, always sending docNro
                        // 0, docTipo 99 and condIva 5.
                        docNro = 0;
                        docTipo = 99; // Consumidor Final
                        condIva = 5;
                        cbteTipo = 6;
                        tipoFactura = "B";
                        break;
                    }
            }

            // Generar factura
            var billingService = new AfipBillingService();

            // Returns the CAE, its expiry and an error. A non-null error means failure, and cae
            // and vto are then not shown.
            var (cae, vto, error) = await billingService.GenerarFacturaAsync(
                token,
                sign,
                cuitEmisor,
                docTipo,
                docNro,
                monto,
                cbteTipo,
                condIva
            );

            // The button is restored before either outcome's dialog, so the form is usable again
            // once the dialog closes.
            btnGenerar.Enabled = true;
            btnGenerar.Text = "Generar Factura";

            // On failure the full detail goes into the results box, where it can be copied, and
            // the message box only points to it.
            if (error != null)
            {
                txtResultados.Text = $"Error al generar factura:\n{error}";
                MessageBox.Show("Error al generar factura. Ver detalles abajo.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                txtResultados.Text = $"✅ Factura {tipoFactura} Generada con Éxito!\n\nCAE: {cae}\nVencimiento: {vto}";

                if (MessageBox.Show($"Factura {tipoFactura} Generada con Éxito!\nCAE: {cae}\n\n¿Desea imprimir el PDF?",
                    "Éxito", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                {
                    try
                    {
                        var consultService = new AfipConsultService();
                        // GenerarFacturaAsync returns only the CAE and expiry, so the voucher
                        // number for the PDF is read as the latest number of this cbteTipo. An
                        // error string is turned into an exception so the single catch reports it.
                        var (nro, errNro) = await consultService.ObtenerUltimoComprobanteAsync(token, sign, cuitEmisor, cbteTipo, 1);
                        if (errNro != null) throw new Exception(errNro);

                        var pdfService = new PdfBillingService();
                        // An empty name field prints as "Consumidor Final".
                        string clienteNombre = !string.IsNullOrEmpty(txtNombreCliente.Text) ? txtNombreCliente.Text : "Consumidor Final";
                        // An invoice to a final consumer (no document sent) shows "---".
                        string docDisplay = docNro == 0 ? "---" : txtDocNro.Text;

                        // The returned path is opened with UseShellExecute, so the system's
                        // default handler for the file shows it.
                        string path = pdfService.GenerarFacturaPdf(nro, cae, vto, monto, tipoFactura, clienteNombre, docDisplay);
                        MessageBox.Show($"PDF Generado en:\n{path}", "PDF Generado", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        // Abrir PDF
                        var psi = new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true };
                        System.Diagnostics.Process.Start(psi);
                    }
                    catch (Exception ex)
                    {
                        // Failures while reading the number, building the PDF or opening it end
                        // here. The invoice was already authorized before this step, so that
                        // result stays.
                        MessageBox.Show($"Error al generar PDF: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Copies whatever the results box holds (lookup summary, CAE or error text); an empty box
        /// copies nothing and shows no message.
        /// </summary>
        private void btnCopiar_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtResultados.Text))
            {
                Clipboard.SetText(txtResultados.Text);
                MessageBox.Show("Copiado al portapapeles.", "Copiar", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private System.ComponentModel.IContainer components = null;
        private Label lblCuit;
        private TextBox txtDocNro;
        private Button btnBuscarCuit;
        private Label lblCondicionIva;
        private Label lblNombreCliente;
        private TextBox txtNombreCliente;
        private Label lblDomicilio;
        private TextBox txtDomicilio;
        private Label lblMonto;
        private TextBox txtMonto;
        private Label lblTipoComprobante;
        private ComboBox cmbTipoComprobante;
        private Button btnGenerar;
        private RichTextBox txtResultados;
        private Button btnCopiar;

        /// <summary>
        /// components is disposed only when disposing and non-null; base.Dispose then releases the
        /// form and the controls added to Controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
