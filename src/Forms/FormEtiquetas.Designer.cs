using System.Drawing;
using System.Windows.Forms;

namespace PrivaNo.Forms
{
    partial class FormEtiquetas
    {
        private System.ComponentModel.IContainer components = null;
        private Panel panelTop;
        private Label lblTitulo;
        private TextBox txtBuscar;
        private Label lblBuscar;
        private GroupBox grpConfig;
        private Label lblPapel;
        private ComboBox cmbTamanoPapel;
        private Label lblAncho;
        private NumericUpDown numAncho;
        private Label lblAlto;
        private NumericUpDown numAlto;
        private Label lblPreview;
        private CheckBox chkMostrarPrecio;
        private CheckBox chkFormatoOferta;
        private Panel panelBottom;
        private Button btnGenerarPdf;
        private Button btnSeleccionarTodos;
        private Button btnLimpiar;
        private Label lblInfo;
        private DataGridView gridProductos;
        private DataGridViewCheckBoxColumn colSeleccionar;
        private DataGridViewTextBoxColumn colId;
        private DataGridViewTextBoxColumn colCodigo;
        private DataGridViewTextBoxColumn colNombre;
        private DataGridViewTextBoxColumn colPrecio;
        private DataGridViewTextBoxColumn colCantidad;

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
            this.panelTop = new Panel();
            this.grpConfig = new GroupBox();
            this.chkMostrarPrecio = new CheckBox();
            this.chkFormatoOferta = new CheckBox();
            this.lblPreview = new Label();
            this.numAlto = new NumericUpDown();
            this.lblAlto = new Label();
            this.numAncho = new NumericUpDown();
            this.lblAncho = new Label();
            this.cmbTamanoPapel = new ComboBox();
            this.lblPapel = new Label();
            this.lblTitulo = new Label();
            this.txtBuscar = new TextBox();
            this.lblBuscar = new Label();
            this.panelBottom = new Panel();
            this.btnGenerarPdf = new Button();
            this.btnSeleccionarTodos = new Button();
            this.btnLimpiar = new Button();
            this.lblInfo = new Label();
            this.gridProductos = new DataGridView();
            this.colSeleccionar = new DataGridViewCheckBoxColumn();
            this.colId = new DataGridViewTextBoxColumn();
            this.colCodigo = new DataGridViewTextBoxColumn();
            this.colNombre = new DataGridViewTextBoxColumn();
            this.colPrecio = new DataGridViewTextBoxColumn();
            this.colCantidad = new DataGridViewTextBoxColumn();
            this.panelTop.SuspendLayout();
            this.grpConfig.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.numAlto).BeginInit();
            ((System.ComponentModel.ISupportInitialize)this.numAncho).BeginInit();
            this.panelBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.gridProductos).BeginInit();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.BackColor = Color.FromArgb(30, 30, 46);
            this.panelTop.Controls.Add(this.grpConfig);
            this.panelTop.Controls.Add(this.lblBuscar);
            this.panelTop.Controls.Add(this.txtBuscar);
            this.panelTop.Controls.Add(this.lblTitulo);
            this.panelTop.Dock = DockStyle.Top;
            this.panelTop.Location = new Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new Size(900, 140);
            this.panelTop.TabIndex = 0;
            // 
            // grpConfig
            // 
            this.grpConfig.Controls.Add(this.chkMostrarPrecio);
            this.grpConfig.Controls.Add(this.chkFormatoOferta);
            this.grpConfig.Controls.Add(this.lblPreview);
            this.grpConfig.Controls.Add(this.numAlto);
            this.grpConfig.Controls.Add(this.lblAlto);
            this.grpConfig.Controls.Add(this.numAncho);
            this.grpConfig.Controls.Add(this.lblAncho);
            this.grpConfig.Controls.Add(this.cmbTamanoPapel);
            this.grpConfig.Controls.Add(this.lblPapel);
            this.grpConfig.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            this.grpConfig.ForeColor = Color.WhiteSmoke;
            this.grpConfig.Location = new Point(20, 60);
            this.grpConfig.Name = "grpConfig";
            this.grpConfig.Size = new Size(860, 70);
            this.grpConfig.TabIndex = 3;
            this.grpConfig.TabStop = false;
            this.grpConfig.Text = "Configuración de Impresión";
            // 
            // chkMostrarPrecio
            // 
            this.chkMostrarPrecio.AutoSize = true;
            this.chkMostrarPrecio.Checked = true;
            this.chkMostrarPrecio.CheckState = CheckState.Checked;
            this.chkMostrarPrecio.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.chkMostrarPrecio.Location = new Point(720, 20);
            this.chkMostrarPrecio.Name = "chkMostrarPrecio";
            this.chkMostrarPrecio.Size = new Size(102, 19);
            this.chkMostrarPrecio.TabIndex = 7;
            this.chkMostrarPrecio.Text = "Imprimir Precio";
            this.chkMostrarPrecio.UseVisualStyleBackColor = true;
            // 
            // chkFormatoOferta
            // 
            this.chkFormatoOferta.AutoSize = true;
            this.chkFormatoOferta.Checked = false;
            this.chkFormatoOferta.CheckState = CheckState.Unchecked;
            this.chkFormatoOferta.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.chkFormatoOferta.Location = new Point(720, 42);
            this.chkFormatoOferta.Name = "chkFormatoOferta";
            this.chkFormatoOferta.Size = new Size(102, 19);
            this.chkFormatoOferta.TabIndex = 8;
            this.chkFormatoOferta.Text = "Formato Oferta";
            this.chkFormatoOferta.UseVisualStyleBackColor = true;
            // 
            // lblPreview
            // 
            this.lblPreview.AutoSize = true;
            this.lblPreview.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblPreview.ForeColor = Color.LightGray;
            this.lblPreview.Location = new Point(580, 30);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new Size(120, 15);
            this.lblPreview.TabIndex = 6;
            this.lblPreview.Text = "Layout: 4 x 9 = 36 u.";
            // 
            // numAlto
            // 
            this.numAlto.Location = new Point(450, 27);
            this.numAlto.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.numAlto.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            this.numAlto.Name = "numAlto";
            this.numAlto.Size = new Size(60, 23);
            this.numAlto.TabIndex = 5;
            this.numAlto.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // lblAlto
            // 
            this.lblAlto.AutoSize = true;
            this.lblAlto.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblAlto.Location = new Point(380, 30);
            this.lblAlto.Name = "lblAlto";
            this.lblAlto.Size = new Size(63, 15);
            this.lblAlto.TabIndex = 4;
            this.lblAlto.Text = "Alto (mm):";
            // 
            // numAncho
            // 
            this.numAncho.Location = new Point(290, 27);
            this.numAncho.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
            this.numAncho.Minimum = new decimal(new int[] { 20, 0, 0, 0 });
            this.numAncho.Name = "numAncho";
            this.numAncho.Size = new Size(60, 23);
            this.numAncho.TabIndex = 3;
            this.numAncho.Value = new decimal(new int[] { 50, 0, 0, 0 });
            // 
            // lblAncho
            // 
            this.lblAncho.AutoSize = true;
            this.lblAncho.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblAncho.Location = new Point(210, 30);
            this.lblAncho.Name = "lblAncho";
            this.lblAncho.Size = new Size(76, 15);
            this.lblAncho.TabIndex = 2;
            this.lblAncho.Text = "Ancho (mm):";
            // 
            // cmbTamanoPapel
            // 
            this.cmbTamanoPapel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTamanoPapel.FormattingEnabled = true;
            this.cmbTamanoPapel.Items.AddRange(new object[] { "A4", "Letter", "Oficio" });
            this.cmbTamanoPapel.Location = new Point(60, 27);
            this.cmbTamanoPapel.Name = "cmbTamanoPapel";
            this.cmbTamanoPapel.Size = new Size(120, 23);
            this.cmbTamanoPapel.TabIndex = 1;
            // 
            // lblPapel
            // 
            this.lblPapel.AutoSize = true;
            this.lblPapel.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblPapel.Location = new Point(15, 30);
            this.lblPapel.Name = "lblPapel";
            this.lblPapel.Size = new Size(39, 15);
            this.lblPapel.TabIndex = 0;
            this.lblPapel.Text = "Papel:";
            // 
            // lblTitulo
            // 
            this.lblTitulo.AutoSize = true;
            this.lblTitulo.Font = new Font("Segoe UI", 18F, FontStyle.Bold, GraphicsUnit.Point);
            this.lblTitulo.ForeColor = Color.White;
            this.lblTitulo.Location = new Point(20, 15);
            this.lblTitulo.Name = "lblTitulo";
            this.lblTitulo.Size = new Size(280, 32);
            this.lblTitulo.TabIndex = 0;
            this.lblTitulo.Text = "Generador de Etiquetas";
            // 
            // txtBuscar
            // 
            this.txtBuscar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.txtBuscar.BackColor = Color.FromArgb(40, 40, 60);
            this.txtBuscar.BorderStyle = BorderStyle.FixedSingle;
            this.txtBuscar.Font = new Font("Segoe UI", 11F, FontStyle.Regular, GraphicsUnit.Point);
            this.txtBuscar.ForeColor = Color.White;
            this.txtBuscar.Location = new Point(620, 20);
            this.txtBuscar.Name = "txtBuscar";
            this.txtBuscar.Size = new Size(260, 27);
            this.txtBuscar.TabIndex = 1;
            // 
            // lblBuscar
            // 
            this.lblBuscar.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblBuscar.AutoSize = true;
            this.lblBuscar.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblBuscar.ForeColor = Color.LightGray;
            this.lblBuscar.Location = new Point(560, 24);
            this.lblBuscar.Name = "lblBuscar";
            this.lblBuscar.Size = new Size(54, 19);
            this.lblBuscar.TabIndex = 2;
            this.lblBuscar.Text = "Buscar:";
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = Color.FromArgb(30, 30, 46);
            this.panelBottom.Controls.Add(this.lblInfo);
            this.panelBottom.Controls.Add(this.btnLimpiar);
            this.panelBottom.Controls.Add(this.btnSeleccionarTodos);
            this.panelBottom.Controls.Add(this.btnGenerarPdf);
            this.panelBottom.Dock = DockStyle.Bottom;
            this.panelBottom.Location = new Point(0, 500);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new Size(900, 70);
            this.panelBottom.TabIndex = 1;
            // 
            // btnGenerarPdf
            // 
            this.btnGenerarPdf.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnGenerarPdf.BackColor = Color.FromArgb(0, 122, 204);
            this.btnGenerarPdf.FlatAppearance.BorderSize = 0;
            this.btnGenerarPdf.FlatStyle = FlatStyle.Flat;
            this.btnGenerarPdf.Font = new Font("Segoe UI", 11F, FontStyle.Bold, GraphicsUnit.Point);
            this.btnGenerarPdf.ForeColor = Color.White;
            this.btnGenerarPdf.Location = new Point(720, 15);
            this.btnGenerarPdf.Name = "btnGenerarPdf";
            this.btnGenerarPdf.Size = new Size(160, 40);
            this.btnGenerarPdf.TabIndex = 0;
            this.btnGenerarPdf.Text = "📄 Generar PDF";
            this.btnGenerarPdf.UseVisualStyleBackColor = false;
            // 
            // btnSeleccionarTodos
            // 
            this.btnSeleccionarTodos.BackColor = Color.FromArgb(60, 60, 80);
            this.btnSeleccionarTodos.FlatAppearance.BorderSize = 0;
            this.btnSeleccionarTodos.FlatStyle = FlatStyle.Flat;
            this.btnSeleccionarTodos.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnSeleccionarTodos.ForeColor = Color.White;
            this.btnSeleccionarTodos.Location = new Point(20, 15);
            this.btnSeleccionarTodos.Name = "btnSeleccionarTodos";
            this.btnSeleccionarTodos.Size = new Size(130, 40);
            this.btnSeleccionarTodos.TabIndex = 1;
            this.btnSeleccionarTodos.Text = "☑ Seleccionar";
            this.btnSeleccionarTodos.UseVisualStyleBackColor = false;
            // 
            // btnLimpiar
            // 
            this.btnLimpiar.BackColor = Color.FromArgb(60, 60, 80);
            this.btnLimpiar.FlatAppearance.BorderSize = 0;
            this.btnLimpiar.FlatStyle = FlatStyle.Flat;
            this.btnLimpiar.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnLimpiar.ForeColor = Color.White;
            this.btnLimpiar.Location = new Point(160, 15);
            this.btnLimpiar.Name = "btnLimpiar";
            this.btnLimpiar.Size = new Size(100, 40);
            this.btnLimpiar.TabIndex = 2;
            this.btnLimpiar.Text = "✕ Limpiar";
            this.btnLimpiar.UseVisualStyleBackColor = false;
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = AnchorStyles.Top;
            this.lblInfo.Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblInfo.ForeColor = Color.LightGray;
            this.lblInfo.Location = new Point(300, 25);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(300, 20);
            this.lblInfo.TabIndex = 3;
            this.lblInfo.Text = "0 productos seleccionados | 0 etiquetas";
            this.lblInfo.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // gridProductos
            // 
            this.gridProductos.AllowUserToAddRows = false;
            this.gridProductos.AllowUserToDeleteRows = false;
            this.gridProductos.BackgroundColor = Color.FromArgb(40, 40, 60);
            this.gridProductos.BorderStyle = BorderStyle.None;
            this.gridProductos.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            this.gridProductos.ColumnHeadersHeight = 40;
            this.gridProductos.Columns.AddRange(new DataGridViewColumn[] {
            this.colSeleccionar,
            this.colId,
            this.colCodigo,
            this.colNombre,
            this.colPrecio,
            this.colCantidad});
            this.gridProductos.Dock = DockStyle.Fill;
            this.gridProductos.GridColor = Color.FromArgb(60, 60, 80);
            this.gridProductos.Location = new Point(0, 140);
            this.gridProductos.MultiSelect = false;
            this.gridProductos.Name = "gridProductos";
            this.gridProductos.RowHeadersVisible = false;
            this.gridProductos.RowTemplate.Height = 35;
            this.gridProductos.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridProductos.Size = new Size(900, 360);
            this.gridProductos.TabIndex = 2;
            // 
            // colSeleccionar
            // 
            this.colSeleccionar.HeaderText = "";
            this.colSeleccionar.Name = "colSeleccionar";
            this.colSeleccionar.Width = 40;
            // 
            // colId
            // 
            this.colId.HeaderText = "ID";
            this.colId.Name = "colId";
            this.colId.ReadOnly = true;
            this.colId.Visible = false;
            this.colId.Width = 50;
            // 
            // colCodigo
            // 
            this.colCodigo.HeaderText = "CÓDIGO";
            this.colCodigo.Name = "colCodigo";
            this.colCodigo.ReadOnly = true;
            this.colCodigo.Width = 120;
            // 
            // colNombre
            // 
            this.colNombre.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.colNombre.HeaderText = "PRODUCTO";
            this.colNombre.Name = "colNombre";
            this.colNombre.ReadOnly = true;
            // 
            // colPrecio
            // 
            this.colPrecio.HeaderText = "PRECIO";
            this.colPrecio.Name = "colPrecio";
            this.colPrecio.ReadOnly = true;
            this.colPrecio.Width = 100;
            // 
            // colCantidad
            // 
            this.colCantidad.HeaderText = "CANTIDAD";
            this.colCantidad.Name = "colCantidad";
            this.colCantidad.Width = 90;
            // 
            // FormEtiquetas
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(40, 40, 60);
            this.ClientSize = new Size(900, 570);
            this.Controls.Add(this.gridProductos);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panelTop);
            this.Name = "FormEtiquetas";
            this.Text = "Generador de Etiquetas";
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.grpConfig.ResumeLayout(false);
            this.grpConfig.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.numAlto).EndInit();
            ((System.ComponentModel.ISupportInitialize)this.numAncho).EndInit();
            this.panelBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.gridProductos).EndInit();
            this.ResumeLayout(false);
        }
    }
}
