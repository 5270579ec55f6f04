using System.Drawing;
using System.Windows.Forms;
namespace PrivaNo.Forms {
    partial class FormCobro {
        private System.ComponentModel.IContainer components = null;
        private Label lblTotalTitulo;
        private Label lblTotal;
        private Panel panelMetodoPago;
        private Button btnEfectivo;
        private Button btnTarjeta; 
        private Button btnDebito;
        private Button btnQR;
        private Button btnTransferencia; 
        private GroupBox grpEfectivo;
        private Label lblPagaCon;
        private TextBox txtPagaCon;
        private Label lblVueltoTitulo;
        private Label lblVuelto;
        private Button btnConfirmar;
        private Button btnCancelar;
        private Label lblInfoPago;
        private Button btnCuentaCorriente;
        private Panel panelQR;
        private PictureBox pbQR;
        private Label lblEstadoQR;
        private Label lblInstruccionQR;
        private System.Windows.Forms.Timer tmrVerificacion;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lblTotalTitulo = new Label();
            this.lblTotal = new Label();
            this.panelMetodoPago = new Panel();
            this.lblInfoPago = new Label();
            this.btnCuentaCorriente = new Button();
            this.btnQR = new Button();
            this.btnTarjeta = new Button();
            this.btnEfectivo = new Button();
            this.btnTransferencia = new Button();
            this.btnDebito = new Button();
            this.grpEfectivo = new GroupBox();
            this.lblVuelto = new Label();
            this.lblVueltoTitulo = new Label();
            this.txtPagaCon = new TextBox();
            this.lblPagaCon = new Label();
            this.panelQR = new Panel();
            this.pbQR = new PictureBox();
            this.btnCancelar = new Button();
            this.lblEstadoQR = new Label();
            this.btnConfirmar = new Button();
            this.lblInstruccionQR = new Label();
            this.tmrVerificacion = new System.Windows.Forms.Timer(this.components);
            
            this.panelMetodoPago.SuspendLayout();
            this.grpEfectivo.SuspendLayout();
            this.panelQR.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pbQR).BeginInit();
            this.SuspendLayout();
            
            this.lblTotalTitulo.AutoSize = true;
            this.lblTotalTitulo.Font = new Font("Segoe UI", 12F);
            this.lblTotalTitulo.Location = new Point(30, 20);
            this.lblTotalTitulo.Name = "lblTotalTitulo";
            this.lblTotalTitulo.Size = new Size(120, 21);
            this.lblTotalTitulo.TabIndex = 0;
            this.lblTotalTitulo.Text = "TOTAL A PAGAR";
            
            this.lblTotal.AutoSize = true;
            this.lblTotal.Font = new Font("Segoe UI", 24F, FontStyle.Bold);
            this.lblTotal.ForeColor = Color.SeaGreen;
            this.lblTotal.Location = new Point(30, 45);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new Size(110, 45);
            this.lblTotal.TabIndex = 1;
            this.lblTotal.Text = "$ 0.00";
            
            this.panelMetodoPago.Controls.Add(this.lblInfoPago);
            this.panelMetodoPago.Controls.Add(this.btnCuentaCorriente);
            this.panelMetodoPago.Controls.Add(this.btnQR);
            this.panelMetodoPago.Controls.Add(this.btnTarjeta);
            this.panelMetodoPago.Controls.Add(this.btnEfectivo);
            this.panelMetodoPago.Controls.Add(this.btnTransferencia);
            this.panelMetodoPago.Controls.Add(this.btnDebito);
            this.panelMetodoPago.Location = new Point(30, 93);
            this.panelMetodoPago.Name = "panelMetodoPago";
            this.panelMetodoPago.Size = new Size(400, 220);
            this.panelMetodoPago.TabIndex = 2;

            this.lblInfoPago.AutoSize = true;
            this.lblInfoPago.Font = new Font("Segoe UI", 10F, FontStyle.Italic);
            this.lblInfoPago.ForeColor = Color.DimGray;
            this.lblInfoPago.Location = new Point(9, 195);
            this.lblInfoPago.Name = "lblInfoPago";
            this.lblInfoPago.Size = new Size(388, 19);
            this.lblInfoPago.TabIndex = 4;
            this.lblInfoPago.Text = "Confirme la transacción en el POS/Celular antes de finalizar.";
            this.lblInfoPago.Visible = false;

            this.btnTransferencia.BackColor = Color.Gray;
            this.btnTransferencia.FlatStyle = FlatStyle.Flat;
            this.btnTransferencia.ForeColor = Color.White;
            this.btnTransferencia.Location = new Point(0, 110);
            this.btnTransferencia.Name = "btnTransferencia";
            this.btnTransferencia.Size = new Size(190, 50);
            this.btnTransferencia.TabIndex = 5;
            this.btnTransferencia.Text = "TRANSFERENCIA (F5)";
            this.btnTransferencia.UseVisualStyleBackColor = false;

            this.btnCuentaCorriente.BackColor = Color.Gray;
            this.btnCuentaCorriente.FlatStyle = FlatStyle.Flat;
            this.btnCuentaCorriente.ForeColor = Color.White;
            this.btnCuentaCorriente.Location = new Point(210, 56);
            this.btnCuentaCorriente.Name = "btnCuentaCorriente";
            this.btnCuentaCorriente.Size = new Size(190, 50);
            this.btnCuentaCorriente.TabIndex = 3;
            this.btnCuentaCorriente.Text = "CTA CORRIENTE (F4)";
            this.btnCuentaCorriente.UseVisualStyleBackColor = false;
            
            this.btnQR.BackColor = Color.Gray;
            this.btnQR.FlatStyle = FlatStyle.Flat;
            this.btnQR.ForeColor = Color.White;
            this.btnQR.Location = new Point(0, 54);
            this.btnQR.Name = "btnQR";
            this.btnQR.Size = new Size(190, 50);
            this.btnQR.TabIndex = 2;
            this.btnQR.Text = "QR (F3)";
            this.btnQR.UseVisualStyleBackColor = false;

            this.btnTarjeta.BackColor = Color.Gray;
            this.btnTarjeta.FlatStyle = FlatStyle.Flat;
            this.btnTarjeta.ForeColor = Color.White;
            this.btnTarjeta.Location = new Point(210, 0);
            this.btnTarjeta.Name = "btnTarjeta";
            this.btnTarjeta.Size = new Size(190, 50);
            this.btnTarjeta.TabIndex = 1;
            this.btnTarjeta.Text = "T. CRÉDITO (F2)";
            this.btnTarjeta.UseVisualStyleBackColor = false;
            
            this.btnDebito.BackColor = Color.Gray;
            this.btnDebito.FlatStyle = FlatStyle.Flat;
            this.btnDebito.ForeColor = Color.White;
            this.btnDebito.Location = new Point(210, 110);
            this.btnDebito.Name = "btnDebito";
            this.btnDebito.Size = new Size(190, 50);
            this.btnDebito.TabIndex = 6;
            this.btnDebito.Text = "T. DÉBITO (F6)";
            this.btnDebito.UseVisualStyleBackColor = false;

            this.btnEfectivo.BackColor = Color.FromArgb(0, 122, 204);
            this.btnEfectivo.FlatStyle = FlatStyle.Flat;
            this.btnEfectivo.ForeColor = Color.White;
            this.btnEfectivo.Location = new Point(0, 0);
            this.btnEfectivo.Name = "btnEfectivo";
            this.btnEfectivo.Size = new Size(190, 50);
            this.btnEfectivo.TabIndex = 0;
            this.btnEfectivo.Text = "EFECTIVO (F1)";
            this.btnEfectivo.UseVisualStyleBackColor = false;
            
            this.grpEfectivo.Controls.Add(this.lblVuelto);
            this.grpEfectivo.Controls.Add(this.lblVueltoTitulo);
            this.grpEfectivo.Controls.Add(this.txtPagaCon);
            this.grpEfectivo.Controls.Add(this.lblPagaCon);
            this.grpEfectivo.Location = new Point(30, 320);
            this.grpEfectivo.Name = "grpEfectivo";
            this.grpEfectivo.Size = new Size(400, 114);
            this.grpEfectivo.TabIndex = 3;
            this.grpEfectivo.TabStop = false;
            this.grpEfectivo.Text = "Calculadora de Vuelto";
            
            this.lblVuelto.AutoSize = true;
            this.lblVuelto.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            this.lblVuelto.ForeColor = Color.DarkBlue;
            this.lblVuelto.Location = new Point(98, 77);
            this.lblVuelto.Name = "lblVuelto";
            this.lblVuelto.Size = new Size(66, 25);
            this.lblVuelto.TabIndex = 3;
            this.lblVuelto.Text = "$ 0.00";
            
            this.lblVueltoTitulo.AutoSize = true;
            this.lblVueltoTitulo.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblVueltoTitulo.Location = new Point(32, 83);
            this.lblVueltoTitulo.Name = "lblVueltoTitulo";
            this.lblVueltoTitulo.Size = new Size(60, 19);
            this.lblVueltoTitulo.TabIndex = 2;
            this.lblVueltoTitulo.Text = "Vuelto: ";
            
            this.txtPagaCon.Font = new Font("Segoe UI", 12F);
            this.txtPagaCon.Location = new Point(98, 22);
            this.txtPagaCon.Name = "txtPagaCon";
            this.txtPagaCon.Size = new Size(150, 29);
            this.txtPagaCon.TabIndex = 0;
            
            this.lblPagaCon.AutoSize = true;
            this.lblPagaCon.Font = new Font("Segoe UI", 10F);
            this.lblPagaCon.Location = new Point(20, 28);
            this.lblPagaCon.Name = "lblPagaCon";
            this.lblPagaCon.Size = new Size(72, 19);
            this.lblPagaCon.TabIndex = 0;
            this.lblPagaCon.Text = "Paga con: ";

            this.panelQR.Controls.Add(this.pbQR);
            this.panelQR.Controls.Add(this.lblEstadoQR);
            this.panelQR.Controls.Add(this.lblInstruccionQR);
            this.panelQR.Location = new Point(30, 320);
            this.panelQR.Name = "panelQR";
            this.panelQR.Size = new Size(400, 206);
            this.panelQR.TabIndex = 6;
            this.panelQR.Visible = false;

            this.pbQR.Location = new Point(126, 30);
            this.pbQR.Name = "pbQR";
            this.pbQR.Size = new Size(120, 120);
            this.pbQR.SizeMode = PictureBoxSizeMode.StretchImage;
            this.pbQR.TabIndex = 0;
            this.pbQR.TabStop = false;
            
            this.btnCancelar.BackColor = Color.IndianRed;
            this.btnCancelar.FlatStyle = FlatStyle.Flat;
            this.btnCancelar.Font = new Font("Segoe UI", 10F);
            this.btnCancelar.ForeColor = Color.White;
            this.btnCancelar.Location = new Point(30, 540);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new Size(120, 50);
            this.btnCancelar.TabIndex = 5;
            this.btnCancelar.Text = "Cancelar (Esc)";
            this.btnCancelar.UseVisualStyleBackColor = false;
            
            this.lblEstadoQR.AutoSize = true;
            this.lblEstadoQR.Font = new Font("Segoe UI", 10F, FontStyle.Bold);
            this.lblEstadoQR.ForeColor = Color.Orange;
            this.lblEstadoQR.Location = new Point(171, 8);
            this.lblEstadoQR.Name = "lblEstadoQR";
            this.lblEstadoQR.Size = new Size(130, 19);
            this.lblEstadoQR.TabIndex = 2;
            this.lblEstadoQR.Text = "Esperando Pago...";
            
            this.btnConfirmar.BackColor = Color.SeaGreen;
            this.btnConfirmar.FlatStyle = FlatStyle.Flat;
            this.btnConfirmar.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            this.btnConfirmar.ForeColor = Color.White;
            this.btnConfirmar.Location = new Point(230, 540);
            this.btnConfirmar.Name = "btnConfirmar";
            this.btnConfirmar.Size = new Size(200, 50);
            this.btnConfirmar.TabIndex = 4;
            this.btnConfirmar.Text = "CONFIRMAR VENTA (Enter)";
            this.btnConfirmar.UseVisualStyleBackColor = false;
            
            this.lblInstruccionQR.AutoSize = true;
            this.lblInstruccionQR.Font = new Font("Segoe UI", 9F);
            this.lblInstruccionQR.Location = new Point(10, 10);
            this.lblInstruccionQR.Name = "lblInstruccionQR";
            this.lblInstruccionQR.Size = new Size(155, 15);
            this.lblInstruccionQR.TabIndex = 1;
            this.lblInstruccionQR.Text = "Escanee con Mercado Pago:";
            this.lblInstruccionQR.TextAlign = System.Drawing.ContentAlignment.TopCenter;

            this.tmrVerificacion.Interval = 3000;
            
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(469, 610);
            this.Controls.Add(this.btnCancelar);
            this.Controls.Add(this.btnConfirmar);
            this.Controls.Add(this.panelQR);
            this.Controls.Add(this.grpEfectivo);
            this.Controls.Add(this.panelMetodoPago);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.lblTotalTitulo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormCobro";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Finalizar Venta";
            
            this.panelMetodoPago.ResumeLayout(false);
            this.panelMetodoPago.PerformLayout();
            this.grpEfectivo.ResumeLayout(false);
            this.grpEfectivo.PerformLayout();
            this.panelQR.ResumeLayout(false);
            this.panelQR.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.pbQR).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
