namespace PrivaNo
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            panelMenu = new System.Windows.Forms.Panel();
            btnBackup = new System.Windows.Forms.Button();
            btnConfiguracion = new System.Windows.Forms.Button();
            btnReportes = new System.Windows.Forms.Button();
            btnProveedores = new System.Windows.Forms.Button();
            btnClientes = new System.Windows.Forms.Button();
            btnEtiquetas = new System.Windows.Forms.Button();
            btnProductos = new System.Windows.Forms.Button();
            btnVentas = new System.Windows.Forms.Button();
            btnFacturacion = new System.Windows.Forms.Button();
            btnCaja = new System.Windows.Forms.Button();
            btnUsuarios = new System.Windows.Forms.Button();
            btnDashboard = new System.Windows.Forms.Button();
            btnCerrarSesion = new System.Windows.Forms.Button();
            lblVersion = new System.Windows.Forms.Label();
            panelLogo = new System.Windows.Forms.Panel();
            lblLogo = new System.Windows.Forms.Label();
            panelTitleBar = new System.Windows.Forms.Panel();
            lblTitle = new System.Windows.Forms.Label();
            panelDesktop = new System.Windows.Forms.Panel();
            lblBienvenida = new System.Windows.Forms.Label();
            panelMenu.SuspendLayout();
            panelLogo.SuspendLayout();
            panelTitleBar.SuspendLayout();
            panelDesktop.SuspendLayout();
            SuspendLayout();
            // 
            // panelMenu
            // 
            panelMenu.BackColor = System.Drawing.Color.FromArgb(32, 32, 32);
            panelMenu.Controls.Add(btnBackup);
            panelMenu.Controls.Add(btnConfiguracion);
            panelMenu.Controls.Add(btnReportes);
            panelMenu.Controls.Add(btnProveedores);
            panelMenu.Controls.Add(btnClientes);
            panelMenu.Controls.Add(btnEtiquetas);
            panelMenu.Controls.Add(btnProductos);
            panelMenu.Controls.Add(btnVentas);
            panelMenu.Controls.Add(btnFacturacion);
            panelMenu.Controls.Add(btnCaja);
            panelMenu.Controls.Add(btnUsuarios);
            panelMenu.Controls.Add(btnDashboard);
            panelMenu.Controls.Add(btnCerrarSesion);
            panelMenu.Controls.Add(lblVersion);
            panelMenu.Controls.Add(panelLogo);
            panelMenu.Dock = System.Windows.Forms.DockStyle.Left;
            panelMenu.Location = new System.Drawing.Point(0, 0);
            panelMenu.Name = "panelMenu";
            panelMenu.Size = new System.Drawing.Size(220, 561);
            panelMenu.TabIndex = 0;
            // 
            // btnBackup
            // 
            btnBackup.Dock = System.Windows.Forms.DockStyle.Top;
            btnBackup.FlatAppearance.BorderSize = 0;
            btnBackup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnBackup.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnBackup.ForeColor = System.Drawing.Color.Gainsboro;
            btnBackup.Location = new System.Drawing.Point(0, 575);
            btnBackup.Name = "btnBackup";
            btnBackup.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnBackup.Size = new System.Drawing.Size(220, 45);
            btnBackup.TabIndex = 20;
            btnBackup.Text = "💾 Backup";
            btnBackup.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnBackup.UseVisualStyleBackColor = true;
            btnBackup.Click += btnBackup_Click;
            // 
            // btnConfiguracion
            // 
            btnConfiguracion.Dock = System.Windows.Forms.DockStyle.Top;
            btnConfiguracion.FlatAppearance.BorderSize = 0;
            btnConfiguracion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnConfiguracion.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnConfiguracion.ForeColor = System.Drawing.Color.Gainsboro;
            btnConfiguracion.Location = new System.Drawing.Point(0, 530);
            btnConfiguracion.Name = "btnConfiguracion";
            btnConfiguracion.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnConfiguracion.Size = new System.Drawing.Size(220, 45);
            btnConfiguracion.TabIndex = 6;
            btnConfiguracion.Text = "⚙\uFE0F Configuración";
            btnConfiguracion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnConfiguracion.UseVisualStyleBackColor = true;
            btnConfiguracion.Click += btnConfiguracion_Click;
            // 
            // btnReportes
            // 
            btnReportes.Dock = System.Windows.Forms.DockStyle.Top;
            btnReportes.FlatAppearance.BorderSize = 0;
            btnReportes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnReportes.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnReportes.ForeColor = System.Drawing.Color.Gainsboro;
            btnReportes.Location = new System.Drawing.Point(0, 485);
            btnReportes.Name = "btnReportes";
            btnReportes.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnReportes.Size = new System.Drawing.Size(220, 45);
            btnReportes.TabIndex = 5;
            btnReportes.Text = "📊 Reportes";
            btnReportes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnReportes.UseVisualStyleBackColor = true;
            btnReportes.Click += btnReportes_Click;
            // 
            // btnProveedores
            // 
            btnProveedores.Dock = System.Windows.Forms.DockStyle.Top;
            btnProveedores.FlatAppearance.BorderSize = 0;
            btnProveedores.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnProveedores.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnProveedores.ForeColor = System.Drawing.Color.Gainsboro;
            btnProveedores.Location = new System.Drawing.Point(0, 440);
            btnProveedores.Name = "btnProveedores";
            btnProveedores.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnProveedores.Size = new System.Drawing.Size(220, 45);
            btnProveedores.TabIndex = 4;
            btnProveedores.Text = "🚚 Proveedores";
            btnProveedores.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnProveedores.UseVisualStyleBackColor = true;
            btnProveedores.Click += btnProveedores_Click;
            // 
            // btnClientes
            // 
            btnClientes.Dock = System.Windows.Forms.DockStyle.Top;
            btnClientes.FlatAppearance.BorderSize = 0;
            btnClientes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnClientes.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnClientes.ForeColor = System.Drawing.Color.Gainsboro;
            btnClientes.Location = new System.Drawing.Point(0, 395);
            btnClientes.Name = "btnClientes";
            btnClientes.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnClientes.Size = new System.Drawing.Size(220, 45);
            btnClientes.TabIndex = 4;
            btnClientes.Text = "👥 Clientes";
            btnClientes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnClientes.UseVisualStyleBackColor = true;
            btnClientes.Click += btnClientes_Click;
            // 
            // btnEtiquetas
            // 
            btnEtiquetas.Dock = System.Windows.Forms.DockStyle.Top;
            btnEtiquetas.FlatAppearance.BorderSize = 0;
            btnEtiquetas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnEtiquetas.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnEtiquetas.ForeColor = System.Drawing.Color.Gainsboro;
            btnEtiquetas.Location = new System.Drawing.Point(0, 350);
            btnEtiquetas.Name = "btnEtiquetas";
            btnEtiquetas.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnEtiquetas.Size = new System.Drawing.Size(220, 45);
            btnEtiquetas.TabIndex = 10;
            btnEtiquetas.Text = "🏷\uFE0F Etiquetas";
            btnEtiquetas.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnEtiquetas.UseVisualStyleBackColor = true;
            btnEtiquetas.Click += btnEtiquetas_Click;
            // 
            // btnProductos
            // 
            btnProductos.Dock = System.Windows.Forms.DockStyle.Top;
            btnProductos.FlatAppearance.BorderSize = 0;
            btnProductos.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnProductos.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnProductos.ForeColor = System.Drawing.Color.Gainsboro;
            btnProductos.Location = new System.Drawing.Point(0, 305);
            btnProductos.Name = "btnProductos";
            btnProductos.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnProductos.Size = new System.Drawing.Size(220, 45);
            btnProductos.TabIndex = 3;
            btnProductos.Text = "📦 Productos";
            btnProductos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnProductos.UseVisualStyleBackColor = true;
            btnProductos.Click += btnProductos_Click;
            // 
            // btnVentas
            // 
            btnVentas.Dock = System.Windows.Forms.DockStyle.Top;
            btnVentas.FlatAppearance.BorderSize = 0;
            btnVentas.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnVentas.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnVentas.ForeColor = System.Drawing.Color.Gainsboro;
            btnVentas.Location = new System.Drawing.Point(0, 260);
            btnVentas.Name = "btnVentas";
            btnVentas.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnVentas.Size = new System.Drawing.Size(220, 45);
            btnVentas.TabIndex = 2;
            btnVentas.Text = "🛒 Ventas";
            btnVentas.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnVentas.UseVisualStyleBackColor = true;
            btnVentas.Click += btnVentas_Click;
            // 
            // btnFacturacion
            // 
            btnFacturacion.Dock = System.Windows.Forms.DockStyle.Top;
            btnFacturacion.FlatAppearance.BorderSize = 0;
            btnFacturacion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnFacturacion.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnFacturacion.ForeColor = System.Drawing.Color.Gainsboro;
            btnFacturacion.Location = new System.Drawing.Point(0, 215);
            btnFacturacion.Name = "btnFacturacion";
            btnFacturacion.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnFacturacion.Size = new System.Drawing.Size(220, 45);
            btnFacturacion.TabIndex = 7;
            btnFacturacion.Text = "📄 Facturación ARCA";
            btnFacturacion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnFacturacion.UseVisualStyleBackColor = true;
            btnFacturacion.Click += btnFacturacion_Click;
            // 
            // btnCaja
            // 
            btnCaja.Dock = System.Windows.Forms.DockStyle.Top;
            btnCaja.FlatAppearance.BorderSize = 0;
            btnCaja.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCaja.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnCaja.ForeColor = System.Drawing.Color.Gainsboro;
            btnCaja.Location = new System.Drawing.Point(0, 170);
            btnCaja.Name = "btnCaja";
            btnCaja.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnCaja.Size = new System.Drawing.Size(220, 45);
            btnCaja.TabIndex = 8;
            btnCaja.Text = "💰 Caja";
            btnCaja.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCaja.UseVisualStyleBackColor = true;
            btnCaja.Click += btnCaja_Click;
            // 
            // btnUsuarios
            // 
            btnUsuarios.Dock = System.Windows.Forms.DockStyle.Top;
            btnUsuarios.FlatAppearance.BorderSize = 0;
            btnUsuarios.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnUsuarios.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnUsuarios.ForeColor = System.Drawing.Color.Gainsboro;
            btnUsuarios.Location = new System.Drawing.Point(0, 125);
            btnUsuarios.Name = "btnUsuarios";
            btnUsuarios.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnUsuarios.Size = new System.Drawing.Size(220, 45);
            btnUsuarios.TabIndex = 9;
            btnUsuarios.Text = "👤 Usuarios";
            btnUsuarios.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnUsuarios.UseVisualStyleBackColor = true;
            btnUsuarios.Click += btnUsuarios_Click;
            // 
            // btnDashboard
            // 
            btnDashboard.Dock = System.Windows.Forms.DockStyle.Top;
            btnDashboard.FlatAppearance.BorderSize = 0;
            btnDashboard.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnDashboard.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnDashboard.ForeColor = System.Drawing.Color.Gainsboro;
            btnDashboard.Location = new System.Drawing.Point(0, 80);
            btnDashboard.Name = "btnDashboard";
            btnDashboard.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnDashboard.Size = new System.Drawing.Size(220, 45);
            btnDashboard.TabIndex = 1;
            btnDashboard.Text = "🏠 Inicio";
            btnDashboard.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnDashboard.UseVisualStyleBackColor = true;
            btnDashboard.Click += btnDashboard_Click;
            // 
            // btnCerrarSesion
            // 
            btnCerrarSesion.Dock = System.Windows.Forms.DockStyle.Bottom;
            btnCerrarSesion.FlatAppearance.BorderSize = 0;
            btnCerrarSesion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCerrarSesion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            btnCerrarSesion.ForeColor = System.Drawing.Color.IndianRed;
            btnCerrarSesion.Location = new System.Drawing.Point(0, 496);
            btnCerrarSesion.Name = "btnCerrarSesion";
            btnCerrarSesion.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            btnCerrarSesion.Size = new System.Drawing.Size(220, 40);
            btnCerrarSesion.TabIndex = 99;
            btnCerrarSesion.Text = "🚪 Cerrar Sesión";
            btnCerrarSesion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            btnCerrarSesion.UseVisualStyleBackColor = true;
            btnCerrarSesion.Click += btnCerrarSesion_Click;
            // 
            // lblVersion
            // 
            lblVersion.Dock = System.Windows.Forms.DockStyle.Bottom;
            lblVersion.Font = new System.Drawing.Font("Segoe UI", 8F);
            lblVersion.ForeColor = System.Drawing.Color.Gray;
            lblVersion.Location = new System.Drawing.Point(0, 536);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new System.Drawing.Size(220, 25);
            lblVersion.TabIndex = 100;
            lblVersion.Text = "v1.0.0";
            lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // panelLogo
            // 
            panelLogo.BackColor = System.Drawing.Color.FromArgb(25, 25, 25);
            panelLogo.Controls.Add(lblLogo);
            panelLogo.Dock = System.Windows.Forms.DockStyle.Top;
            panelLogo.Location = new System.Drawing.Point(0, 0);
            panelLogo.Name = "panelLogo";
            panelLogo.Size = new System.Drawing.Size(220, 80);
            panelLogo.TabIndex = 0;
            // 
            // lblLogo
            // 
            lblLogo.AutoSize = true;
            lblLogo.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            lblLogo.ForeColor = System.Drawing.Color.White;
            lblLogo.Location = new System.Drawing.Point(45, 30);
            lblLogo.Name = "lblLogo";
            lblLogo.Size = new System.Drawing.Size(128, 21);
            lblLogo.TabIndex = 0;
            lblLogo.Text = "PRIVANO";
            // 
            // panelTitleBar
            // 
            panelTitleBar.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            panelTitleBar.Controls.Add(lblTitle);
            panelTitleBar.Dock = System.Windows.Forms.DockStyle.Top;
            panelTitleBar.Location = new System.Drawing.Point(220, 0);
            panelTitleBar.Name = "panelTitleBar";
            panelTitleBar.Size = new System.Drawing.Size(928, 80);
            panelTitleBar.TabIndex = 1;
            // 
            // lblTitle
            // 
            lblTitle.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblTitle.AutoSize = true;
            lblTitle.Font = new System.Drawing.Font("Segoe UI", 15F);
            lblTitle.ForeColor = System.Drawing.Color.White;
            lblTitle.Location = new System.Drawing.Point(402, 25);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new System.Drawing.Size(69, 28);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "INICIO";
            // 
            // panelDesktop
            // 
            panelDesktop.BackColor = System.Drawing.Color.FromArgb(245, 245, 255);
            panelDesktop.Controls.Add(lblBienvenida);
            panelDesktop.Dock = System.Windows.Forms.DockStyle.Fill;
            panelDesktop.Location = new System.Drawing.Point(220, 80);
            panelDesktop.Name = "panelDesktop";
            panelDesktop.Size = new System.Drawing.Size(928, 481);
            panelDesktop.TabIndex = 2;
            panelDesktop.Paint += panelDesktop_Paint;
            // 
            // lblBienvenida
            // 
            lblBienvenida.Anchor = System.Windows.Forms.AnchorStyles.None;
            lblBienvenida.AutoSize = true;
            lblBienvenida.Font = new System.Drawing.Font("Segoe UI Semilight", 24F);
            lblBienvenida.ForeColor = System.Drawing.Color.Silver;
            lblBienvenida.Location = new System.Drawing.Point(324, 192);
            lblBienvenida.Name = "lblBienvenida";
            lblBienvenida.Size = new System.Drawing.Size(289, 45);
            lblBienvenida.TabIndex = 0;
            lblBienvenida.Text = "Bienvenido a Nexus";
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1148, 561);
            Controls.Add(panelDesktop);
            Controls.Add(panelTitleBar);
            Controls.Add(panelMenu);
            MinimumSize = new System.Drawing.Size(950, 600);
            Name = "Form1";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "PrivaNo";
            WindowState = System.Windows.Forms.FormWindowState.Maximized;
            Load += Form1_Load_1;
            panelMenu.ResumeLayout(false);
            panelLogo.ResumeLayout(false);
            panelLogo.PerformLayout();
            panelTitleBar.ResumeLayout(false);
            panelTitleBar.PerformLayout();
            panelDesktop.ResumeLayout(false);
            panelDesktop.PerformLayout();
            ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelMenu;
        private System.Windows.Forms.Button btnDashboard;
        private System.Windows.Forms.Panel panelLogo;
        private System.Windows.Forms.Button btnCaja;
        private System.Windows.Forms.Button btnUsuarios;
        private System.Windows.Forms.Button btnCerrarSesion;
        private System.Windows.Forms.Button btnConfiguracion;
        private System.Windows.Forms.Button btnReportes;
        private System.Windows.Forms.Button btnProveedores;
        private System.Windows.Forms.Button btnClientes;
        private System.Windows.Forms.Button btnProductos;
        private System.Windows.Forms.Button btnEtiquetas;
        private System.Windows.Forms.Button btnVentas;
        private System.Windows.Forms.Button btnFacturacion;
        private System.Windows.Forms.Label lblLogo;
        private System.Windows.Forms.Panel panelTitleBar;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel panelDesktop;
        private System.Windows.Forms.Label lblBienvenida;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Button btnBackup;
    }
}
