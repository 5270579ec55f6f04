namespace PrivaNo.Forms
{
    partial class FormActivacion
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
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
            lblTitulo = new System.Windows.Forms.Label();
            lblSubtitulo = new System.Windows.Forms.Label();
            lblHwId = new System.Windows.Forms.Label();
            txtHardwareId = new System.Windows.Forms.TextBox();
            btnCopiar = new System.Windows.Forms.Button();
            lblInstrucciones = new System.Windows.Forms.Label();
            lblLicencia = new System.Windows.Forms.Label();
            txtLicencia = new System.Windows.Forms.TextBox();
            btnActivar = new System.Windows.Forms.Button();
            btnSalir = new System.Windows.Forms.Button();
            panelInfo = new System.Windows.Forms.Panel();
            lblInfo = new System.Windows.Forms.Label();
            panelInfo.SuspendLayout();
            SuspendLayout();
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new System.Drawing.Font("Segoe UI", 20F, System.Drawing.FontStyle.Bold);
            lblTitulo.ForeColor = System.Drawing.Color.White;
            lblTitulo.Location = new System.Drawing.Point(30, 25);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new System.Drawing.Size(320, 37);
            lblTitulo.Text = "Activación de Licencia";
            // 
            // lblSubtitulo
            // 
            lblSubtitulo.AutoSize = true;
            lblSubtitulo.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblSubtitulo.ForeColor = System.Drawing.Color.LightGray;
            lblSubtitulo.Location = new System.Drawing.Point(30, 65);
            lblSubtitulo.Name = "lblSubtitulo";
            lblSubtitulo.Size = new System.Drawing.Size(380, 19);
            lblSubtitulo.Text = "Para activar el software, necesita una clave de licencia válida.";
            // 
            // lblHwId
            // 
            lblHwId.AutoSize = true;
            lblHwId.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            lblHwId.ForeColor = System.Drawing.Color.White;
            lblHwId.Location = new System.Drawing.Point(30, 110);
            lblHwId.Name = "lblHwId";
            lblHwId.Size = new System.Drawing.Size(200, 19);
            lblHwId.Text = "Su identificador de equipo:";
            // 
            // txtHardwareId
            // 
            txtHardwareId.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            txtHardwareId.Font = new System.Drawing.Font("Consolas", 14F, System.Drawing.FontStyle.Bold);
            txtHardwareId.ForeColor = System.Drawing.Color.Lime;
            txtHardwareId.Location = new System.Drawing.Point(30, 135);
            txtHardwareId.Name = "txtHardwareId";
            txtHardwareId.ReadOnly = true;
            txtHardwareId.Size = new System.Drawing.Size(280, 29);
            txtHardwareId.TabIndex = 0;
            txtHardwareId.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // btnCopiar
            // 
            btnCopiar.BackColor = System.Drawing.Color.DodgerBlue;
            btnCopiar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCopiar.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            btnCopiar.ForeColor = System.Drawing.Color.White;
            btnCopiar.Location = new System.Drawing.Point(320, 135);
            btnCopiar.Name = "btnCopiar";
            btnCopiar.Size = new System.Drawing.Size(100, 29);
            btnCopiar.TabIndex = 1;
            btnCopiar.Text = "📋 Copiar";
            btnCopiar.UseVisualStyleBackColor = false;
            btnCopiar.Click += btnCopiar_Click;
            // 
            // lblInstrucciones
            // 
            lblInstrucciones.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblInstrucciones.ForeColor = System.Drawing.Color.Silver;
            lblInstrucciones.Location = new System.Drawing.Point(30, 175);
            lblInstrucciones.Name = "lblInstrucciones";
            lblInstrucciones.Size = new System.Drawing.Size(390, 40);
            lblInstrucciones.Text = "Envíe este código al proveedor del software para recibir su clave de licencia personalizada.";
            // 
            // lblLicencia
            // 
            lblLicencia.AutoSize = true;
            lblLicencia.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            lblLicencia.ForeColor = System.Drawing.Color.White;
            lblLicencia.Location = new System.Drawing.Point(30, 230);
            lblLicencia.Name = "lblLicencia";
            lblLicencia.Size = new System.Drawing.Size(130, 19);
            lblLicencia.Text = "Clave de Licencia:";
            // 
            // txtLicencia
            // 
            txtLicencia.Font = new System.Drawing.Font("Segoe UI", 10F);
            txtLicencia.Location = new System.Drawing.Point(30, 255);
            txtLicencia.Multiline = true;
            txtLicencia.Name = "txtLicencia";
            txtLicencia.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            txtLicencia.Size = new System.Drawing.Size(390, 80);
            txtLicencia.TabIndex = 2;
            // 
            // btnActivar
            // 
            btnActivar.BackColor = System.Drawing.Color.SeaGreen;
            btnActivar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnActivar.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            btnActivar.ForeColor = System.Drawing.Color.White;
            btnActivar.Location = new System.Drawing.Point(230, 355);
            btnActivar.Name = "btnActivar";
            btnActivar.Size = new System.Drawing.Size(190, 45);
            btnActivar.TabIndex = 3;
            btnActivar.Text = "✓ Activar Licencia";
            btnActivar.UseVisualStyleBackColor = false;
            btnActivar.Click += btnActivar_Click;
            // 
            // btnSalir
            // 
            btnSalir.BackColor = System.Drawing.Color.FromArgb(80, 80, 80);
            btnSalir.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnSalir.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnSalir.ForeColor = System.Drawing.Color.White;
            btnSalir.Location = new System.Drawing.Point(30, 355);
            btnSalir.Name = "btnSalir";
            btnSalir.Size = new System.Drawing.Size(120, 45);
            btnSalir.TabIndex = 4;
            btnSalir.Text = "Salir";
            btnSalir.UseVisualStyleBackColor = false;
            btnSalir.Click += btnSalir_Click;
            // 
            // panelInfo
            // 
            panelInfo.BackColor = System.Drawing.Color.FromArgb(40, 60, 80);
            panelInfo.Controls.Add(lblInfo);
            panelInfo.Location = new System.Drawing.Point(30, 415);
            panelInfo.Name = "panelInfo";
            panelInfo.Size = new System.Drawing.Size(390, 50);
            // 
            // lblInfo
            // 
            lblInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            lblInfo.Font = new System.Drawing.Font("Segoe UI", 8F);
            lblInfo.ForeColor = System.Drawing.Color.LightCyan;
            lblInfo.Location = new System.Drawing.Point(0, 0);
            lblInfo.Name = "lblInfo";
            lblInfo.Padding = new System.Windows.Forms.Padding(10, 5, 10, 5);
            lblInfo.Size = new System.Drawing.Size(390, 50);
            lblInfo.Text = "📞 Contacto para licencias y soporte:\n     WhatsApp: 5550123456";
            lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FormActivacion
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
            ClientSize = new System.Drawing.Size(450, 485);
            ControlBox = false;
            Controls.Add(panelInfo);
            Controls.Add(btnSalir);
            Controls.Add(btnActivar);
            Controls.Add(txtLicencia);
            Controls.Add(lblLicencia);
            Controls.Add(lblInstrucciones);
            Controls.Add(btnCopiar);
            Controls.Add(txtHardwareId);
            Controls.Add(lblHwId);
            Controls.Add(lblSubtitulo);
            Controls.Add(lblTitulo);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormActivacion";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Activación - PrivaNo";
            panelInfo.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.Label lblSubtitulo;
        private System.Windows.Forms.Label lblHwId;
        private System.Windows.Forms.TextBox txtHardwareId;
        private System.Windows.Forms.Button btnCopiar;
        private System.Windows.Forms.Label lblInstrucciones;
        private System.Windows.Forms.Label lblLicencia;
        private System.Windows.Forms.TextBox txtLicencia;
        private System.Windows.Forms.Button btnActivar;
        private System.Windows.Forms.Button btnSalir;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Label lblInfo;
    }
}
