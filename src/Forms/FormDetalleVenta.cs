/*
 * Shows one stored sale read-only: header, customer, payment method, cashier, line items and
 * totals, with a button to reprint its ticket. The constructor builds the controls and then fills
 * them from the sale, which stays in a field for the reprint handler.
 */
using PrivaNo.Core;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;
using PrivaNo.Helpers;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    public class FormDetalleVenta : Form
    {
        private Venta _venta;
        private System.ComponentModel.IContainer components;
        private Label lblVentaInfo;
        private Label lblCliente;
        private Label lblMetodoPago;
        private DataGridView dgvDetalles;
        private Label lblTotal;
        private Button btnCerrar;
        private Label lblCajero;
        private Label lblSubtotal;
        private Label lblDescuento;
        private Label lblRecargo;
        private Button btnImprimir;

        /// <summary>
        /// InitializeComponent must run first, since LoadData writes into the labels and grid it
        /// creates.
        /// </summary>
        public FormDetalleVenta(Venta venta)
        {
            InitializeComponent();
            _venta = venta;
            FormIconHelper.ApplyIcon(this);
            LoadData();
        }

        private void LoadData()
        {
            // With no sale, the designer placeholder texts stay visible.
            if (_venta == null) return;

            lblVentaInfo.Text = $"Venta #{_venta.Id} - {_venta.Fecha:dd/MM/yyyy HH:mm}";
            lblCliente.Text = "Cliente: " + (_venta.Cliente != null ? _venta.Cliente.Nombre : "Consumidor Final");
            lblMetodoPago.Text = "Pago: " + _venta.MetodoPago;
            // The item rows below are copied to a List because the grid binds to lists, not lazy
            // queries; the property names become column headers, and "0.#" shows 3 as 3 and 2.5 as
            // 2.5.
            lblCajero.Text = "Cajero: " + (_venta.Cajero ?? "N/A");

            // Items
            dgvDetalles.DataSource = _venta.Detalles.Select(d => new
            {
                Producto = d.NombreProducto,
                Precio = d.PrecioUnitario,
                Cant = d.Cantidad.ToString("0.#"),
                Subtotal = d.Subtotal
            }).ToList();

            // Amounts use the current culture's currency format.
            lblTotal.Text = $"TOTAL: {_venta.Total:C}";
            lblSubtotal.Text = $"Subtotal: {_venta.Subtotal:C}";
            lblDescuento.Text = $"Descuento: {_venta.Descuento:C}";
            lblRecargo.Text = $"Recargo: {_venta.Recargo:C}";
        }

        private void btnCerrar_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnImprimir_Click(object sender, EventArgs e)
        {
            // Settings are read on each click, so changes apply without reopening.
            var config = new VentaService().GetConfiguracion();
            // Print is handed over as a delegate; a false result is reported as the ticket printer
            // being disabled.
            if (!PrintHelper.Imprimir(config, new TicketPrinter(_venta, config).Print))
                MessageBox.Show("La impresora de tickets está desactivada en la configuración.", "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblVentaInfo = new Label();
            this.lblCliente = new Label();
            this.lblMetodoPago = new Label();
            this.dgvDetalles = new DataGridView();
            this.lblTotal = new Label();
            this.btnCerrar = new Button();
            this.lblCajero = new Label();
            this.lblSubtotal = new Label();
            this.lblDescuento = new Label();
            this.lblRecargo = new Label();
            this.btnImprimir = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetalles)).BeginInit();
            this.SuspendLayout();
            // 
            // lblVentaInfo
            // 
            this.lblVentaInfo.AutoSize = true;
            this.lblVentaInfo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblVentaInfo.Location = new Point(12, 9);
            this.lblVentaInfo.Name = "lblVentaInfo";
            this.lblVentaInfo.Size = new Size(183, 25);
            this.lblVentaInfo.TabIndex = 0;
            this.lblVentaInfo.Text = "Venta #000 - Fecha";
            // 
            // lblCliente
            // 
            this.lblCliente.AutoSize = true;
            this.lblCliente.Font = new Font("Segoe UI", 11F);
            this.lblCliente.Location = new Point(13, 45);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new Size(58, 20);
            this.lblCliente.TabIndex = 1;
            this.lblCliente.Text = "Cliente:";
            // 
            // lblMetodoPago
            // 
            this.lblMetodoPago.AutoSize = true;
            this.lblMetodoPago.Font = new Font("Segoe UI", 11F);
            this.lblMetodoPago.Location = new Point(13, 70);
            this.lblMetodoPago.Name = "lblMetodoPago";
            this.lblMetodoPago.Size = new Size(120, 20);
            this.lblMetodoPago.TabIndex = 2;
            this.lblMetodoPago.Text = "Método de Pago:";
            // 
            // dgvDetalles
            // 
            this.dgvDetalles.AllowUserToAddRows = false;
            this.dgvDetalles.AllowUserToDeleteRows = false;
            this.dgvDetalles.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.dgvDetalles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDetalles.BackgroundColor = Color.White;
            this.dgvDetalles.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvDetalles.Location = new Point(12, 105);
            this.dgvDetalles.Name = "dgvDetalles";
            this.dgvDetalles.ReadOnly = true;
            this.dgvDetalles.RowHeadersVisible = false;
            this.dgvDetalles.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvDetalles.Size = new Size(560, 250);
            this.dgvDetalles.TabIndex = 3;
            // 
            // lblTotal
            // 
            this.lblTotal.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.lblTotal.Font = new Font("Segoe UI", 16F, FontStyle.Bold);
            this.lblTotal.ForeColor = Color.FromArgb(0, 122, 204);
            this.lblTotal.Location = new Point(300, 420);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new Size(272, 35);
            this.lblTotal.TabIndex = 4;
            this.lblTotal.Text = "TOTAL: $0.00";
            this.lblTotal.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btnCerrar
            // 
            this.btnCerrar.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.btnCerrar.BackColor = Color.Gray;
            this.btnCerrar.FlatStyle = FlatStyle.Flat;
            this.btnCerrar.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnCerrar.ForeColor = Color.White;
            this.btnCerrar.Location = new Point(472, 470);
            this.btnCerrar.Name = "btnCerrar";
            this.btnCerrar.Size = new Size(100, 35);
            this.btnCerrar.TabIndex = 5;
            this.btnCerrar.Text = "Cerrar";
            this.btnCerrar.UseVisualStyleBackColor = false;
            this.btnCerrar.Click += new EventHandler(this.btnCerrar_Click);
            // 
            // lblCajero
            // 
            this.lblCajero.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
            this.lblCajero.AutoSize = true;
            this.lblCajero.Font = new Font("Segoe UI", 10F);
            this.lblCajero.ForeColor = Color.DimGray;
            this.lblCajero.Location = new Point(400, 15);
            this.lblCajero.Name = "lblCajero";
            this.lblCajero.Size = new Size(51, 19);
            this.lblCajero.TabIndex = 6;
            this.lblCajero.Text = "Cajero:";
            // 
            // lblSubtotal
            // 
            this.lblSubtotal.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.lblSubtotal.AutoSize = true;
            this.lblSubtotal.Font = new Font("Segoe UI", 9F);
            this.lblSubtotal.Location = new Point(420, 365);
            this.lblSubtotal.Name = "lblSubtotal";
            this.lblSubtotal.Size = new Size(84, 15);
            this.lblSubtotal.TabIndex = 7;
            this.lblSubtotal.Text = "Subtotal: $0.00";
            // 
            // lblDescuento
            // 
            this.lblDescuento.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.lblDescuento.AutoSize = true;
            this.lblDescuento.Font = new Font("Segoe UI", 9F);
            this.lblDescuento.ForeColor = Color.Green;
            this.lblDescuento.Location = new Point(420, 385);
            this.lblDescuento.Name = "lblDescuento";
            this.lblDescuento.Size = new Size(96, 15);
            this.lblDescuento.TabIndex = 8;
            this.lblDescuento.Text = "Descuento: $0.00";
            // 
            // lblRecargo
            // 
            this.lblRecargo.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right);
            this.lblRecargo.AutoSize = true;
            this.lblRecargo.Font = new Font("Segoe UI", 9F);
            this.lblRecargo.ForeColor = Color.DarkRed;
            this.lblRecargo.Location = new Point(420, 405);
            this.lblRecargo.Name = "lblRecargo";
            this.lblRecargo.Size = new Size(83, 15);
            this.lblRecargo.TabIndex = 9;
            this.lblRecargo.Text = "Recargo: $0.00";
            // 
            // btnImprimir
            // 
            this.btnImprimir.Anchor = (AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left);
            this.btnImprimir.BackColor = Color.FromArgb(0, 122, 204);
            this.btnImprimir.FlatStyle = FlatStyle.Flat;
            this.btnImprimir.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.btnImprimir.ForeColor = Color.White;
            this.btnImprimir.Location = new Point(12, 470);
            this.btnImprimir.Name = "btnImprimir";
            this.btnImprimir.Size = new Size(100, 35);
            this.btnImprimir.TabIndex = 10;
            this.btnImprimir.Text = "Reimprimir";
            this.btnImprimir.UseVisualStyleBackColor = false;
            this.btnImprimir.Click += new EventHandler(this.btnImprimir_Click);
            // 
            // FormDetalleVenta
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.WhiteSmoke;
            this.ClientSize = new Size(584, 517);
            this.Controls.Add(this.btnImprimir);
            this.Controls.Add(this.lblRecargo);
            this.Controls.Add(this.lblDescuento);
            this.Controls.Add(this.lblSubtotal);
            this.Controls.Add(this.lblCajero);
            this.Controls.Add(this.btnCerrar);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.dgvDetalles);
            this.Controls.Add(this.lblMetodoPago);
            this.Controls.Add(this.lblCliente);
            this.Controls.Add(this.lblVentaInfo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDetalleVenta";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Detalle de Venta";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDetalles)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
