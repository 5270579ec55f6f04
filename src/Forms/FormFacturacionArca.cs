/*
 * Builds a borderless dark menu window whose three buttons each open another window modally,
 * disposing it once it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    public class FormFacturacionArca : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button btnGenerarFactura;
        private Button btnConsultarComprobantes;
        private Button btnConfiguracion;
        private Label lblTitulo;

        public FormFacturacionArca()
        {
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this);
        }

        private void btnGenerarFactura_Click(object sender, EventArgs e)
        {
            // The using declaration disposes the dialog when this handler returns, after
            // ShowDialog blocks until the user closes it.
            using var frm = new FormGenerarFactura();
            frm.ShowDialog();
        }

        private void btnConsultarComprobantes_Click(object sender, EventArgs e)
        {
            using var frm = new FormConsultarComprobantes();
            frm.ShowDialog();
        }

        private void btnConfiguracion_Click(object sender, EventArgs e)
        {
            using var frm = new FormConfigAfip();
            frm.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so only the base disposal runs here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets every property between SuspendLayout and ResumeLayout, so layout runs once
        /// afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            btnGenerarFactura = new Button();
            btnConsultarComprobantes = new Button();
            btnConfiguracion = new Button();
            lblTitulo = new Label();
            SuspendLayout();
            
            btnGenerarFactura.BackColor = Color.FromArgb(0, 122, 204);
            btnGenerarFactura.FlatAppearance.BorderSize = 0;
            btnGenerarFactura.FlatStyle = FlatStyle.Flat;
            btnGenerarFactura.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnGenerarFactura.ForeColor = Color.White;
            btnGenerarFactura.Location = new Point(50, 80);
            btnGenerarFactura.Name = "btnGenerarFactura";
            btnGenerarFactura.Size = new Size(250, 60);
            btnGenerarFactura.TabIndex = 0;
            btnGenerarFactura.Text = "Generar Factura (CAE)";
            btnGenerarFactura.UseVisualStyleBackColor = false;
            btnGenerarFactura.Click += btnGenerarFactura_Click;
            
            btnConsultarComprobantes.BackColor = Color.SeaGreen;
            btnConsultarComprobantes.FlatAppearance.BorderSize = 0;
            btnConsultarComprobantes.FlatStyle = FlatStyle.Flat;
            btnConsultarComprobantes.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnConsultarComprobantes.ForeColor = Color.White;
            btnConsultarComprobantes.Location = new Point(330, 80);
            btnConsultarComprobantes.Name = "btnConsultarComprobantes";
            btnConsultarComprobantes.Size = new Size(250, 60);
            btnConsultarComprobantes.TabIndex = 1;
            btnConsultarComprobantes.Text = "Consultar Comprobantes";
            btnConsultarComprobantes.UseVisualStyleBackColor = false;
            btnConsultarComprobantes.Click += btnConsultarComprobantes_Click;

            btnConfiguracion.BackColor = Color.DimGray;
            btnConfiguracion.FlatAppearance.BorderSize = 0;
            btnConfiguracion.FlatStyle = FlatStyle.Flat;
            btnConfiguracion.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point);
            btnConfiguracion.ForeColor = Color.White;
            btnConfiguracion.Location = new Point(50, 160);
            btnConfiguracion.Name = "btnConfiguracion";
            btnConfiguracion.Size = new Size(250, 60);
            btnConfiguracion.TabIndex = 2;
            btnConfiguracion.Text = "Configuración AFIP";
            btnConfiguracion.UseVisualStyleBackColor = false;
            btnConfiguracion.Click += btnConfiguracion_Click;

            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 15.75F, FontStyle.Bold, GraphicsUnit.Point);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(45, 30);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(359, 30);
            lblTitulo.TabIndex = 3;
            lblTitulo.Text = "Integración Facturación ARCA/AFIP";

            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(800, 450);
            Controls.Add(lblTitulo);
            Controls.Add(btnConfiguracion);
            Controls.Add(btnConsultarComprobantes);
            Controls.Add(btnGenerarFactura);
            FormBorderStyle = FormBorderStyle.None;
            Name = "FormFacturacionArca";
            Text = "Facturación ARCA";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
