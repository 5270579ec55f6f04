namespace PrivaNo.Forms
{
    partial class FormGenerarLicencia
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblTitulo;
        private Label lblHwId;
        private TextBox txtHardwareIdCliente;
        private Label lblLicenciadoA;
        private TextBox txtLicenciadoA;
        private Label lblTipo;
        private ComboBox cmbTipo;
        private Label lblExpiracion;
        private DateTimePicker dtpExpiracion;
        private Button btnGenerar;
        private Label lblResultado;
        private TextBox txtLicenciaGenerada;
        private Button btnCopiar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblTitulo = new Label();
            lblHwId = new Label();
            txtHardwareIdCliente = new TextBox();
            lblLicenciadoA = new Label();
            txtLicenciadoA = new TextBox();
            lblTipo = new Label();
            cmbTipo = new ComboBox();
            lblExpiracion = new Label();
            dtpExpiracion = new DateTimePicker();
            btnGenerar = new Button();
            lblResultado = new Label();
            txtLicenciaGenerada = new TextBox();
            btnCopiar = new Button();
            SuspendLayout();
            // lblTitulo
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new System.Drawing.Font("Segoe UI", 16F, System.Drawing.FontStyle.Bold);
            lblTitulo.ForeColor = System.Drawing.Color.White;
            lblTitulo.Location = new System.Drawing.Point(20, 15);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new System.Drawing.Size(300, 30);
            lblTitulo.Text = "🔑 Generar Licencia";
            // lblHwId
            lblHwId.AutoSize = true;
            lblHwId.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblHwId.ForeColor = System.Drawing.Color.White;
            lblHwId.Location = new System.Drawing.Point(20, 65);
            lblHwId.Name = "lblHwId";
            lblHwId.Size = new System.Drawing.Size(200, 19);
            lblHwId.Text = "Hardware ID del Cliente:";
            // txtHardwareIdCliente
            txtHardwareIdCliente.Font = new System.Drawing.Font("Consolas", 11F);
            txtHardwareIdCliente.Location = new System.Drawing.Point(20, 90);
            txtHardwareIdCliente.Name = "txtHardwareIdCliente";
            txtHardwareIdCliente.Size = new System.Drawing.Size(350, 25);
            txtHardwareIdCliente.TabIndex = 0;
            // lblLicenciadoA
            lblLicenciadoA.AutoSize = true;
            lblLicenciadoA.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblLicenciadoA.ForeColor = System.Drawing.Color.White;
            lblLicenciadoA.Location = new System.Drawing.Point(20, 130);
            lblLicenciadoA.Name = "lblLicenciadoA";
            lblLicenciadoA.Size = new System.Drawing.Size(170, 19);
            lblLicenciadoA.Text = "Licenciado a (Nombre):";
            // txtLicenciadoA
            txtLicenciadoA.Font = new System.Drawing.Font("Segoe UI", 11F);
            txtLicenciadoA.Location = new System.Drawing.Point(20, 155);
            txtLicenciadoA.Name = "txtLicenciadoA";
            txtLicenciadoA.Size = new System.Drawing.Size(350, 27);
            txtLicenciadoA.TabIndex = 1;
            // lblTipo
            lblTipo.AutoSize = true;
            lblTipo.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblTipo.ForeColor = System.Drawing.Color.White;
            lblTipo.Location = new System.Drawing.Point(20, 195);
            lblTipo.Name = "lblTipo";
            lblTipo.Size = new System.Drawing.Size(120, 19);
            lblTipo.Text = "Tipo de Licencia:";
            // cmbTipo
            cmbTipo.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbTipo.Font = new System.Drawing.Font("Segoe UI", 11F);
            cmbTipo.FormattingEnabled = true;
            cmbTipo.Items.AddRange(new object[] { "Standard", "Professional", "Enterprise" });
            cmbTipo.Location = new System.Drawing.Point(20, 220);
            cmbTipo.Name = "cmbTipo";
            cmbTipo.Size = new System.Drawing.Size(160, 28);
            cmbTipo.TabIndex = 2;
            cmbTipo.SelectedIndex = 0;
            // lblExpiracion
            lblExpiracion.AutoSize = true;
            lblExpiracion.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblExpiracion.ForeColor = System.Drawing.Color.White;
            lblExpiracion.Location = new System.Drawing.Point(200, 195);
            lblExpiracion.Name = "lblExpiracion";
            lblExpiracion.Size = new System.Drawing.Size(130, 19);
            lblExpiracion.Text = "Fecha Expiración:";
            // dtpExpiracion
            dtpExpiracion.CalendarMonthBackground = System.Drawing.Color.White;
            dtpExpiracion.Font = new System.Drawing.Font("Segoe UI", 11F);
            dtpExpiracion.Format = DateTimePickerFormat.Short;
            dtpExpiracion.Location = new System.Drawing.Point(200, 220);
            dtpExpiracion.Name = "dtpExpiracion";
            dtpExpiracion.Size = new System.Drawing.Size(170, 27);
            dtpExpiracion.TabIndex = 3;
            // btnGenerar
            btnGenerar.BackColor = System.Drawing.Color.SeaGreen;
            btnGenerar.FlatStyle = FlatStyle.Flat;
            btnGenerar.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            btnGenerar.ForeColor = System.Drawing.Color.White;
            btnGenerar.Location = new System.Drawing.Point(20, 270);
            btnGenerar.Name = "btnGenerar";
            btnGenerar.Size = new System.Drawing.Size(350, 40);
            btnGenerar.TabIndex = 4;
            btnGenerar.Text = "Generar Clave de Licencia";
            btnGenerar.UseVisualStyleBackColor = false;
            btnGenerar.Click += btnGenerar_Click;
            // lblResultado
            lblResultado.AutoSize = true;
            lblResultado.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            lblResultado.ForeColor = System.Drawing.Color.Lime;
            lblResultado.Location = new System.Drawing.Point(20, 325);
            lblResultado.Name = "lblResultado";
            lblResultado.Size = new System.Drawing.Size(150, 19);
            lblResultado.Text = "Clave Generada:";
            // txtLicenciaGenerada
            txtLicenciaGenerada.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            txtLicenciaGenerada.Font = new System.Drawing.Font("Consolas", 9F);
            txtLicenciaGenerada.ForeColor = System.Drawing.Color.Lime;
            txtLicenciaGenerada.Location = new System.Drawing.Point(20, 350);
            txtLicenciaGenerada.Multiline = true;
            txtLicenciaGenerada.Name = "txtLicenciaGenerada";
            txtLicenciaGenerada.ReadOnly = true;
            txtLicenciaGenerada.ScrollBars = ScrollBars.Vertical;
            txtLicenciaGenerada.Size = new System.Drawing.Size(350, 80);
            txtLicenciaGenerada.TabIndex = 5;
            // btnCopiar
            btnCopiar.BackColor = System.Drawing.Color.DodgerBlue;
            btnCopiar.FlatStyle = FlatStyle.Flat;
            btnCopiar.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            btnCopiar.ForeColor = System.Drawing.Color.White;
            btnCopiar.Location = new System.Drawing.Point(20, 440);
            btnCopiar.Name = "btnCopiar";
            btnCopiar.Size = new System.Drawing.Size(350, 35);
            btnCopiar.TabIndex = 6;
            btnCopiar.Text = "📋 Copiar al Portapapeles";
            btnCopiar.UseVisualStyleBackColor = false;
            btnCopiar.Click += btnCopiar_Click;
            // Form
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(30, 30, 30);
            ClientSize = new System.Drawing.Size(390, 495);
            Controls.Add(btnCopiar);
            Controls.Add(txtLicenciaGenerada);
            Controls.Add(lblResultado);
            Controls.Add(btnGenerar);
            Controls.Add(dtpExpiracion);
            Controls.Add(lblExpiracion);
            Controls.Add(cmbTipo);
            Controls.Add(lblTipo);
            Controls.Add(txtLicenciadoA);
            Controls.Add(lblLicenciadoA);
            Controls.Add(txtHardwareIdCliente);
            Controls.Add(lblHwId);
            Controls.Add(lblTitulo);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "FormGenerarLicencia";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Generador de Licencias - PrivaNo";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
