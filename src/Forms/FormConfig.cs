using System.Drawing.Printing;
using PrivaNo.Core.Entities;
using PrivaNo.Data;
using PrivaNo.Helpers;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    /// <summary>
    /// Configuración (solo Admin, la abre Form1): datos del negocio de la fila Configuracion 1,
    /// ticket e impresora (el nombre de la impresora es de esta máquina: LocalConfig), recargo por
    /// método de pago (InteresesMetodosPago, que aplica FormCobro), MercadoPago con el alta del
    /// QR fijo (User ID y caja POS) y el acceso a las herramientas de administrador.
    /// </summary>
    public class FormConfig : Form
    {
        /// <summary>Los métodos que FormCobro busca por nombre en InteresesMetodosPago.</summary>
        private static readonly string[] MetodosConRecargo = { "Efectivo", "Tarjeta", "Debito", "QR", "Transferencia" };

        public FormConfig()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);

            btnGuardar.Click += BtnGuardar_Click;
            btnAdminTools.Click += (s, e) => { using (var frm = new FormAdminTools()) frm.ShowDialog(); };
            btnMpUserId.Click += async (s, e) => await LlamarMp(async mp => txtMpUserId.Text = (await mp.GetMerchantUserIdAsync()).ToString());
            btnMpCrearPos.Click += async (s, e) => await LlamarMp(async mp => txtMpPosId.Text = await mp.CreatePosAsync());
            btnMpBuscarPos.Click += async (s, e) => await LlamarMp(async mp =>
            {
                cmbMpPos.Items.Clear();
                cmbMpPos.Items.AddRange((await mp.GetPosExternalIdsAsync()).ToArray());
                if (cmbMpPos.Items.Count == 0)
                    MessageBox.Show("La cuenta no tiene cajas (POS). Use \"Crear Caja\".", "MercadoPago", MessageBoxButtons.OK, MessageBoxIcon.Information);
            });
            // Las cajas sin External ID vienen sin '|' y no sirven para el QR fijo.
            cmbMpPos.SelectedIndexChanged += (s, e) =>
            {
                if (cmbMpPos.SelectedItem is not string item) return;
                if (item.Contains("|")) txtMpPosId.Text = item.Split('|')[1];
                else MessageBox.Show("Esa caja no tiene External ID y no sirve para el QR fijo.", "MercadoPago", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            };
            btnMpVerQr.Click += async (s, e) => await LlamarMp(async mp =>
            {
                string? url = string.IsNullOrWhiteSpace(txtMpPosId.Text) ? null : await mp.GetPosQrUrlAsync(txtMpPosId.Text.Trim());
                if (url == null)
                    MessageBox.Show("No se encontró el QR: elija o cree una caja (POS).", "MercadoPago", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    pbMpQr.Load(url);
            });

            CargarConfiguracion();
        }

        private void CargarConfiguracion()
        {
            try
            {
                using var db = new AppDbContext();
                var config = db.Configuraciones.FirstOrDefault(c => c.Id == 1) ?? new Configuracion();
                txtNombreNegocio.Text = config.NombreNegocio;
                txtDireccion.Text = config.Direccion ?? "";
                txtCuit.Text = config.Cuit ?? "";
                txtTelefono.Text = config.Telefono ?? "";
                cmbAnchoTicket.SelectedItem = config.AnchoTicket == 80 ? "80" : "58";
                chkImpresoraActiva.Checked = config.ImpresoraActiva;
                txtMpTokenTest.Text = config.MPAccessTokenTest ?? "";
                txtMpTokenProd.Text = config.MPAccessTokenProd ?? "";
                chkMpProduccion.Checked = config.MPIsProduction;
                chkMpQrFijo.Checked = config.MpModoQrFijo;
                txtMpUserId.Text = config.MpUserId ?? "";
                txtMpPosId.Text = config.MpPosId ?? "";

                foreach (var metodo in MetodosConRecargo)
                    Recargo(metodo).Value = db.InteresesMetodosPago.FirstOrDefault(i => i.MetodoPago == metodo)?.Porcentaje ?? 0;

                try
                {
                    foreach (string impresora in PrinterSettings.InstalledPrinters) cmbImpresora.Items.Add(impresora);
                }
                catch { /* Sin servicio de impresión: se escribe el nombre a mano */ }
                cmbImpresora.Text = new LocalConfigService().LoadConfig().ImpresoraTicket;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar la configuración: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private NumericUpDown Recargo(string metodo) => (NumericUpDown)panelRecargos.Controls["nudRecargo" + metodo];

        private void BtnGuardar_Click(object? sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtNombreNegocio.Text))
            {
                MessageBox.Show("Ingrese el nombre del negocio.", "Datos Requeridos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                using (var db = new AppDbContext())
                {
                    var config = db.Configuraciones.First(c => c.Id == 1);
                    config.NombreNegocio = txtNombreNegocio.Text.Trim();
                    config.Direccion = txtDireccion.Text.Trim();
                    config.Cuit = txtCuit.Text.Trim();
                    config.Telefono = txtTelefono.Text.Trim();
                    config.AnchoTicket = int.Parse(cmbAnchoTicket.Text);
                    config.ImpresoraActiva = chkImpresoraActiva.Checked;
                    config.MPAccessTokenTest = txtMpTokenTest.Text.Trim();
                    config.MPAccessTokenProd = txtMpTokenProd.Text.Trim();
                    config.MPIsProduction = chkMpProduccion.Checked;
                    config.MpModoQrFijo = chkMpQrFijo.Checked;
                    config.MpUserId = txtMpUserId.Text.Trim();
                    config.MpPosId = txtMpPosId.Text.Trim();

                    foreach (var metodo in MetodosConRecargo)
                    {
                        var interes = db.InteresesMetodosPago.FirstOrDefault(i => i.MetodoPago == metodo);
                        if (interes == null) db.InteresesMetodosPago.Add(interes = new InteresMetodoPago { MetodoPago = metodo });
                        interes.Porcentaje = Recargo(metodo).Value;
                    }
                    db.SaveChanges();
                }

                var localConfigService = new LocalConfigService();
                var local = localConfigService.LoadConfig();
                local.ImpresoraTicket = cmbImpresora.Text.Trim();
                localConfigService.SaveConfig(local);

                MessageBox.Show("Configuración guardada correctamente.", "Éxito", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al guardar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Llama a MercadoPago con el token escrito (de prueba o de producción según la casilla),
        /// aunque todavía no se haya guardado.
        /// </summary>
        private async Task LlamarMp(Func<MercadoPagoService, Task> accion)
        {
            var config = new Configuracion
            {
                MPAccessTokenTest = txtMpTokenTest.Text.Trim(),
                MPAccessTokenProd = txtMpTokenProd.Text.Trim(),
                MPIsProduction = chkMpProduccion.Checked
            };
            if (string.IsNullOrEmpty(config.MPIsProduction ? config.MPAccessTokenProd : config.MPAccessTokenTest))
            {
                MessageBox.Show("Ingrese el Access Token de MercadoPago " + (config.MPIsProduction ? "de producción." : "de prueba."), "Datos Requeridos", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            panelMp.Enabled = false;
            try
            {
                await accion(new MercadoPagoService(config));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error MP: " + ex.Message, "Error de Conexión", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                panelMp.Enabled = true;
            }
        }

        // Controls
        private System.ComponentModel.IContainer? components = null;
        private Label lblTitulo = null!;
        private Panel panelNegocio = null!, panelTicket = null!, panelRecargos = null!, panelMp = null!;
        private TextBox txtNombreNegocio = null!, txtDireccion = null!, txtCuit = null!, txtTelefono = null!;
        private ComboBox cmbAnchoTicket = null!, cmbImpresora = null!, cmbMpPos = null!;
        private CheckBox chkImpresoraActiva = null!, chkMpProduccion = null!, chkMpQrFijo = null!;
        private TextBox txtMpTokenTest = null!, txtMpTokenProd = null!, txtMpUserId = null!, txtMpPosId = null!;
        private Button btnMpUserId = null!, btnMpCrearPos = null!, btnMpBuscarPos = null!, btnMpVerQr = null!, btnGuardar = null!, btnAdminTools = null!;
        private PictureBox pbMpQr = null!;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            lblTitulo = new Label { Name = "lblTitulo", Text = "Configuración", AutoSize = true, Font = new Font("Segoe UI", 12F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 5) };

            Panel Seccion(string nombre, string titulo, int x, int y, int alto)
            {
                var panel = new Panel { Name = nombre, BackColor = Color.FromArgb(40, 40, 60), Location = new Point(x, y), Size = new Size(440, alto) };
                panel.Controls.Add(new Label { Text = titulo, AutoSize = true, Font = new Font("Segoe UI", 11F, FontStyle.Bold), ForeColor = Color.White, Location = new Point(12, 10) });
                Controls.Add(panel);
                return panel;
            }

            void Etiqueta(Panel panel, string texto, int x, int y) =>
                panel.Controls.Add(new Label { Text = texto, AutoSize = true, Font = new Font("Segoe UI", 9F), ForeColor = Color.LightGray, Location = new Point(x, y) });

            T Poner<T>(Panel panel, T control, string nombre, int x, int y, int ancho) where T : Control
            {
                control.Name = nombre;
                control.Location = new Point(x, y);
                control.Width = ancho;
                control.Font = new Font("Segoe UI", 10F);
                control.BackColor = Color.FromArgb(30, 30, 46);
                control.ForeColor = Color.White;
                panel.Controls.Add(control);
                return control;
            }

            TextBox Campo(Panel panel, string nombre, string etiqueta, int x, int y, int ancho)
            {
                Etiqueta(panel, etiqueta, x, y);
                return Poner(panel, new TextBox { BorderStyle = BorderStyle.FixedSingle }, nombre, x, y + 20, ancho);
            }

            CheckBox Casilla(Panel panel, string nombre, string texto, int x, int y)
            {
                var chk = Poner(panel, new CheckBox { Text = texto, AutoSize = true }, nombre, x, y, 200);
                chk.BackColor = panel.BackColor;
                return chk;
            }

            Button Boton(Control padre, string nombre, string texto, Color color, int x, int y, int ancho)
            {
                var btn = new Button { Name = nombre, Text = texto, BackColor = color, ForeColor = Color.White, FlatStyle = FlatStyle.Flat, Font = new Font("Segoe UI", 9F, FontStyle.Bold), Location = new Point(x, y), Size = new Size(ancho, 30), UseVisualStyleBackColor = false };
                btn.FlatAppearance.BorderSize = 0;
                padre.Controls.Add(btn);
                return btn;
            }

            panelNegocio = Seccion("panelNegocio", "Datos del Negocio", 12, 40, 150);
            txtNombreNegocio = Campo(panelNegocio, "txtNombreNegocio", "Nombre del negocio:", 12, 40, 200);
            txtCuit = Campo(panelNegocio, "txtCuit", "CUIT:", 226, 40, 200);
            txtDireccion = Campo(panelNegocio, "txtDireccion", "Dirección:", 12, 92, 200);
            txtTelefono = Campo(panelNegocio, "txtTelefono", "Teléfono:", 226, 92, 200);

            panelTicket = Seccion("panelTicket", "Ticket e Impresora", 12, 200, 116);
            Etiqueta(panelTicket, "Ancho (mm):", 12, 40);
            cmbAnchoTicket = Poner(panelTicket, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat }, "cmbAnchoTicket", 12, 60, 80);
            cmbAnchoTicket.Items.AddRange(new object[] { "58", "80" });
            Etiqueta(panelTicket, "Impresora (vacío = predeterminada):", 110, 40);
            cmbImpresora = Poner(panelTicket, new ComboBox { FlatStyle = FlatStyle.Flat }, "cmbImpresora", 110, 60, 316);
            chkImpresoraActiva = Casilla(panelTicket, "chkImpresoraActiva", "Imprimir ticket al vender", 12, 88);

            panelRecargos = Seccion("panelRecargos", "Recargo por Método de Pago (%)", 12, 326, 100);
            for (int i = 0; i < MetodosConRecargo.Length; i++)
            {
                int x = 12 + i * 84;
                Etiqueta(panelRecargos, MetodosConRecargo[i] == "Debito" ? "Débito" : MetodosConRecargo[i], x, 40);
                Poner(panelRecargos, new NumericUpDown { Minimum = 0, Maximum = 100, DecimalPlaces = 1 }, "nudRecargo" + MetodosConRecargo[i], x, 60, 74);
            }

            panelMp = Seccion("panelMp", "MercadoPago", 464, 40, 396);
            txtMpTokenTest = Campo(panelMp, "txtMpTokenTest", "Access Token de prueba:", 12, 40, 414);
            txtMpTokenProd = Campo(panelMp, "txtMpTokenProd", "Access Token de producción:", 12, 92, 414);
            chkMpProduccion = Casilla(panelMp, "chkMpProduccion", "Modo producción", 12, 144);
            chkMpQrFijo = Casilla(panelMp, "chkMpQrFijo", "QR fijo en el mostrador", 226, 144);
            txtMpUserId = Campo(panelMp, "txtMpUserId", "User ID:", 12, 172, 200);
            btnMpUserId = Boton(panelMp, "btnMpUserId", "Obtener User ID", Color.FromArgb(0, 122, 204), 226, 191, 200);
            txtMpPosId = Campo(panelMp, "txtMpPosId", "Caja (POS External ID):", 12, 224, 200);
            btnMpCrearPos = Boton(panelMp, "btnMpCrearPos", "Crear Caja", Color.FromArgb(46, 204, 113), 226, 243, 96);
            btnMpBuscarPos = Boton(panelMp, "btnMpBuscarPos", "Buscar Cajas", Color.FromArgb(155, 89, 182), 330, 243, 96);
            cmbMpPos = Poner(panelMp, new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FlatStyle = FlatStyle.Flat }, "cmbMpPos", 12, 282, 300);
            btnMpVerQr = Boton(panelMp, "btnMpVerQr", "Ver QR", Color.FromArgb(0, 122, 204), 12, 318, 96);
            pbMpQr = new PictureBox { Name = "pbMpQr", Location = new Point(326, 282), Size = new Size(100, 100), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.White };
            panelMp.Controls.Add(pbMpQr);

            btnGuardar = Boton(this, "btnGuardar", "Guardar", Color.FromArgb(46, 204, 113), 12, 444, 120);
            btnAdminTools = Boton(this, "btnAdminTools", "Herramientas Admin", Color.FromArgb(231, 76, 60), 142, 444, 180);

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(928, 481);
            Controls.Add(lblTitulo);
            Name = "FormConfig";
            Text = "Configuración";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
