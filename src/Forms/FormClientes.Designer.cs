using System.Drawing;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    partial class FormClientes
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Limpiar los recursos que se estén usando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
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
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            panelTop = new Panel();
            lblTitulo = new Label();
            btnBuscar = new Button();
            txtBuscar = new TextBox();
            chkMostrarInactivos = new CheckBox();
            panelActions = new Panel();
            btnEstado = new Button();
            btnEditar = new Button();
            btnNuevo = new Button();
            btnCuentaCorriente = new Button();
            gridClientes = new DataGridView();
            panelTop.SuspendLayout();
            panelActions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)gridClientes).BeginInit();
            SuspendLayout();
            // 
            // panelTop
            // 
            panelTop.BackColor = Color.FromArgb(30, 30, 46);
            panelTop.Controls.Add(lblTitulo);
            panelTop.Controls.Add(btnBuscar);
            panelTop.Controls.Add(txtBuscar);
            panelTop.Controls.Add(chkMostrarInactivos);
            panelTop.Dock = DockStyle.Top;
            panelTop.Location = new Point(0, 0);
            panelTop.Name = "panelTop";
            panelTop.Size = new Size(800, 60);
            panelTop.TabIndex = 0;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 14F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(12, 17);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(181, 25);
            lblTitulo.TabIndex = 2;
            lblTitulo.Text = "Gestión de Clientes";
            // 
            // btnBuscar
            // 
            btnBuscar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnBuscar.BackColor = Color.FromArgb(0, 122, 204);
            btnBuscar.FlatAppearance.BorderSize = 0;
            btnBuscar.FlatStyle = FlatStyle.Flat;
            btnBuscar.ForeColor = Color.White;
            btnBuscar.Location = new Point(713, 17);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(75, 25);
            btnBuscar.TabIndex = 1;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = false;
            // 
            // txtBuscar
            // 
            txtBuscar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            txtBuscar.Font = new Font("Segoe UI", 10F);
            txtBuscar.Location = new Point(507, 17);
            txtBuscar.Name = "txtBuscar";
            txtBuscar.PlaceholderText = "Nombre o Documento...";
            txtBuscar.Size = new Size(200, 25);
            txtBuscar.TabIndex = 0;
            // 
            // chkMostrarInactivos
            // 
            chkMostrarInactivos.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkMostrarInactivos.AutoSize = true;
            chkMostrarInactivos.Font = new Font("Segoe UI", 9F);
            chkMostrarInactivos.ForeColor = Color.White;
            chkMostrarInactivos.Location = new Point(384, 21);
            chkMostrarInactivos.Name = "chkMostrarInactivos";
            chkMostrarInactivos.Size = new Size(117, 19);
            chkMostrarInactivos.TabIndex = 4;
            chkMostrarInactivos.Text = "Mostrar Inactivos";
            chkMostrarInactivos.UseVisualStyleBackColor = true;
            // 
            // panelActions
            // 
            panelActions.BackColor = Color.WhiteSmoke;
            panelActions.Controls.Add(btnEstado);
            panelActions.Controls.Add(btnEditar);
            panelActions.Controls.Add(btnNuevo);
            panelActions.Controls.Add(btnCuentaCorriente);
            panelActions.Dock = DockStyle.Bottom;
            panelActions.Location = new Point(0, 400);
            panelActions.Name = "panelActions";
            panelActions.Size = new Size(800, 50);
            panelActions.TabIndex = 1;
            // 
            // btnEstado
            // 
            btnEstado.Anchor = AnchorStyles.Right;
            btnEstado.BackColor = Color.SlateGray;
            btnEstado.FlatAppearance.BorderSize = 0;
            btnEstado.FlatStyle = FlatStyle.Flat;
            btnEstado.ForeColor = Color.White;
            btnEstado.Location = new Point(687, 10);
            btnEstado.Name = "btnEstado";
            btnEstado.Size = new Size(100, 30);
            btnEstado.TabIndex = 2;
            btnEstado.Text = "Cambiar Estado";
            btnEstado.UseVisualStyleBackColor = false;
            // 
            // btnEditar
            // 
            btnEditar.Anchor = AnchorStyles.Right;
            btnEditar.BackColor = Color.Orange;
            btnEditar.FlatAppearance.BorderSize = 0;
            btnEditar.FlatStyle = FlatStyle.Flat;
            btnEditar.ForeColor = Color.White;
            btnEditar.Location = new Point(592, 10);
            btnEditar.Name = "btnEditar";
            btnEditar.Size = new Size(75, 30);
            btnEditar.TabIndex = 1;
            btnEditar.Text = "Editar";
            btnEditar.UseVisualStyleBackColor = false;
            // 
            // btnNuevo
            // 
            btnNuevo.Anchor = AnchorStyles.Right;
            btnNuevo.BackColor = Color.SeaGreen;
            btnNuevo.FlatAppearance.BorderSize = 0;
            btnNuevo.FlatStyle = FlatStyle.Flat;
            btnNuevo.ForeColor = Color.White;
            btnNuevo.Location = new Point(497, 10);
            btnNuevo.Name = "btnNuevo";
            btnNuevo.Size = new Size(75, 30);
            btnNuevo.TabIndex = 0;
            btnNuevo.Text = "Nuevo";
            btnNuevo.UseVisualStyleBackColor = false;
            // 
            // btnCuentaCorriente
            // 
            btnCuentaCorriente.BackColor = Color.DarkOrange;
            btnCuentaCorriente.FlatAppearance.BorderSize = 0;
            btnCuentaCorriente.FlatStyle = FlatStyle.Flat;
            btnCuentaCorriente.ForeColor = Color.White;
            btnCuentaCorriente.Location = new Point(12, 10);
            btnCuentaCorriente.Name = "btnCuentaCorriente";
            btnCuentaCorriente.Size = new Size(120, 30);
            btnCuentaCorriente.TabIndex = 4;
            btnCuentaCorriente.Text = "CTA. CORRIENTE";
            btnCuentaCorriente.UseVisualStyleBackColor = false;
            btnCuentaCorriente.Click += BtnCuentaCorriente_Click;
            // 
            // gridClientes
            // 
            gridClientes.AllowUserToAddRows = false;
            gridClientes.AllowUserToDeleteRows = false;
            gridClientes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridClientes.BackgroundColor = Color.White;
            gridClientes.BorderStyle = BorderStyle.None;
            gridClientes.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(32, 32, 32);
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 9F);
            dataGridViewCellStyle2.ForeColor = Color.White;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            gridClientes.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            gridClientes.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridClientes.Dock = DockStyle.Fill;
            gridClientes.EnableHeadersVisualStyles = false;
            gridClientes.Location = new Point(0, 60);
            gridClientes.MultiSelect = false;
            gridClientes.Name = "gridClientes";
            gridClientes.ReadOnly = true;
            gridClientes.RowHeadersVisible = false;
            gridClientes.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridClientes.Size = new Size(800, 340);
            gridClientes.TabIndex = 2;
            // 
            // FormClientes
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(800, 450);
            Controls.Add(gridClientes);
            Controls.Add(panelActions);
            Controls.Add(panelTop);
            Name = "FormClientes";
            Text = "Gestión de Clientes";
            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            panelActions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)gridClientes).EndInit();
            ResumeLayout(false);
        }

        private Panel panelTop;
        private Label lblTitulo;
        private Button btnBuscar;
        private TextBox txtBuscar;
        private CheckBox chkMostrarInactivos;
        private Panel panelActions;
        private Button btnEstado;
        private Button btnEditar;
        private Button btnNuevo;
        private Button btnCuentaCorriente;
        private DataGridView gridClientes;
    }
}
