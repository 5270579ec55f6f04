namespace PrivaNo.Forms
{
    partial class FormDetalleProducto
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label lblTitulo;
        private System.Windows.Forms.Panel panelBody;
        private System.Windows.Forms.Panel panelFooter;
        private System.Windows.Forms.Button btnCancelar;
        private System.Windows.Forms.Button btnGuardar;
        private System.Windows.Forms.TextBox txtCodigo;
        private System.Windows.Forms.Label lblCodigo;
        private System.Windows.Forms.Label lblNombre;
        private System.Windows.Forms.TextBox txtNombre;
        private System.Windows.Forms.Label lblDescripcion;
        private System.Windows.Forms.TextBox txtDescripcion;
        private System.Windows.Forms.Label lblProveedor;
        private System.Windows.Forms.ComboBox cmbProveedor;
        private System.Windows.Forms.Label lblCategoria;
        private System.Windows.Forms.ComboBox cmbCategoria;
        private System.Windows.Forms.GroupBox groupBoxPrecios;
        private System.Windows.Forms.Label lblCosto;
        private System.Windows.Forms.NumericUpDown numCosto;
        private System.Windows.Forms.Label lblPrecioVenta;
        private System.Windows.Forms.NumericUpDown numPrecio;
        private System.Windows.Forms.GroupBox groupBoxStock;
        private System.Windows.Forms.Label lblStockActual;
        private System.Windows.Forms.NumericUpDown numStock;
        private System.Windows.Forms.Label lblStockMinimo;
        private System.Windows.Forms.NumericUpDown numStockMin;
        private System.Windows.Forms.Label lblUnidad;
        private System.Windows.Forms.ComboBox cmbUnidad;
        private System.Windows.Forms.CheckBox chkFraccionable;
        private System.Windows.Forms.CheckBox chkActivo;
        private System.Windows.Forms.Button btnAgregarCategoria;
        private System.Windows.Forms.Button btnAgregarProveedor;
        private System.Windows.Forms.GroupBox groupBoxImagen;
        private System.Windows.Forms.PictureBox pbxImagen;
        private System.Windows.Forms.Button btnCargarImagen;
        private System.Windows.Forms.Button btnEliminarImagen;
        private System.Windows.Forms.Button btnSumarStock;
        private System.Windows.Forms.CheckBox chkAutoCalcular;
        private System.Windows.Forms.Button btnConfigPorcentaje;
        private System.Windows.Forms.GroupBox groupBoxPromociones;
        private System.Windows.Forms.CheckBox chkOferta;
        private System.Windows.Forms.Label labelPrecioOferta;
        private System.Windows.Forms.NumericUpDown numPrecioOferta;
        private System.Windows.Forms.CheckBox chkPromoCantidad;
        private System.Windows.Forms.Label labelCantidadPromo;
        private System.Windows.Forms.NumericUpDown numCantidadPromo;
        private System.Windows.Forms.RadioButton rbPorcentaje;
        private System.Windows.Forms.RadioButton rbPrecioFijo;
        private System.Windows.Forms.Label labelDatoPromo;
        private System.Windows.Forms.NumericUpDown numDatoPromo;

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
            panelHeader = new System.Windows.Forms.Panel();
            lblTitulo = new System.Windows.Forms.Label();
            panelBody = new System.Windows.Forms.Panel();
            groupBoxPrecios = new System.Windows.Forms.GroupBox();
            lblCosto = new System.Windows.Forms.Label();
            numCosto = new System.Windows.Forms.NumericUpDown();
            lblPrecioVenta = new System.Windows.Forms.Label();
            numPrecio = new System.Windows.Forms.NumericUpDown();
            chkAutoCalcular = new System.Windows.Forms.CheckBox();
            btnConfigPorcentaje = new System.Windows.Forms.Button();
            groupBoxPromociones = new System.Windows.Forms.GroupBox();
            chkOferta = new System.Windows.Forms.CheckBox();
            labelPrecioOferta = new System.Windows.Forms.Label();
            numPrecioOferta = new System.Windows.Forms.NumericUpDown();
            chkPromoCantidad = new System.Windows.Forms.CheckBox();
            labelCantidadPromo = new System.Windows.Forms.Label();
            numCantidadPromo = new System.Windows.Forms.NumericUpDown();
            rbPorcentaje = new System.Windows.Forms.RadioButton();
            rbPrecioFijo = new System.Windows.Forms.RadioButton();
            labelDatoPromo = new System.Windows.Forms.Label();
            numDatoPromo = new System.Windows.Forms.NumericUpDown();
            groupBoxStock = new System.Windows.Forms.GroupBox();
            chkFraccionable = new System.Windows.Forms.CheckBox();
            lblStockActual = new System.Windows.Forms.Label();
            numStock = new System.Windows.Forms.NumericUpDown();
            btnSumarStock = new System.Windows.Forms.Button();
            lblStockMinimo = new System.Windows.Forms.Label();
            numStockMin = new System.Windows.Forms.NumericUpDown();
            lblUnidad = new System.Windows.Forms.Label();
            cmbUnidad = new System.Windows.Forms.ComboBox();
            lblProveedor = new System.Windows.Forms.Label();
            cmbProveedor = new System.Windows.Forms.ComboBox();
            lblCategoria = new System.Windows.Forms.Label();
            cmbCategoria = new System.Windows.Forms.ComboBox();
            lblDescripcion = new System.Windows.Forms.Label();
            txtDescripcion = new System.Windows.Forms.TextBox();
            lblNombre = new System.Windows.Forms.Label();
            txtNombre = new System.Windows.Forms.TextBox();
            lblCodigo = new System.Windows.Forms.Label();
            txtCodigo = new System.Windows.Forms.TextBox();
            btnAgregarCategoria = new System.Windows.Forms.Button();
            btnAgregarProveedor = new System.Windows.Forms.Button();
            groupBoxImagen = new System.Windows.Forms.GroupBox();
            btnEliminarImagen = new System.Windows.Forms.Button();
            btnCargarImagen = new System.Windows.Forms.Button();
            pbxImagen = new System.Windows.Forms.PictureBox();
            panelFooter = new System.Windows.Forms.Panel();
            chkActivo = new System.Windows.Forms.CheckBox();
            btnCancelar = new System.Windows.Forms.Button();
            btnGuardar = new System.Windows.Forms.Button();
            panelHeader.SuspendLayout();
            panelBody.SuspendLayout();
            groupBoxPrecios.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numCosto).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numPrecio).BeginInit();
            groupBoxPromociones.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numPrecioOferta).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numCantidadPromo).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numDatoPromo).BeginInit();
            groupBoxStock.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numStock).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numStockMin).BeginInit();
            groupBoxImagen.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pbxImagen).BeginInit();
            panelFooter.SuspendLayout();
            SuspendLayout();
            // 
            // panelHeader
            // 
            panelHeader.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            panelHeader.Controls.Add(lblTitulo);
            panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            panelHeader.Location = new System.Drawing.Point(0, 0);
            panelHeader.Name = "panelHeader";
            panelHeader.Size = new System.Drawing.Size(643, 60);
            panelHeader.TabIndex = 0;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new System.Drawing.Font("Segoe UI", 16F);
            lblTitulo.ForeColor = System.Drawing.Color.White;
            lblTitulo.Location = new System.Drawing.Point(20, 15);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new System.Drawing.Size(171, 30);
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Nuevo Producto";
            // 
            // panelBody
            // 
            panelBody.AutoScroll = true;
            panelBody.BackColor = System.Drawing.Color.White;
            panelBody.Controls.Add(groupBoxPrecios);
            panelBody.Controls.Add(groupBoxPromociones);
            panelBody.Controls.Add(groupBoxStock);
            panelBody.Controls.Add(lblProveedor);
            panelBody.Controls.Add(cmbProveedor);
            panelBody.Controls.Add(lblCategoria);
            panelBody.Controls.Add(cmbCategoria);
            panelBody.Controls.Add(lblDescripcion);
            panelBody.Controls.Add(txtDescripcion);
            panelBody.Controls.Add(lblNombre);
            panelBody.Controls.Add(txtNombre);
            panelBody.Controls.Add(lblCodigo);
            panelBody.Controls.Add(txtCodigo);
            panelBody.Controls.Add(btnAgregarCategoria);
            panelBody.Controls.Add(btnAgregarProveedor);
            panelBody.Controls.Add(groupBoxImagen);
            panelBody.Dock = System.Windows.Forms.DockStyle.Fill;
            panelBody.Location = new System.Drawing.Point(0, 60);
            panelBody.Name = "panelBody";
            panelBody.Padding = new System.Windows.Forms.Padding(20);
            panelBody.Size = new System.Drawing.Size(643, 499);
            panelBody.TabIndex = 1;
            // 
            // groupBoxPrecios
            // 
            groupBoxPrecios.Controls.Add(lblCosto);
            groupBoxPrecios.Controls.Add(numCosto);
            groupBoxPrecios.Controls.Add(lblPrecioVenta);
            groupBoxPrecios.Controls.Add(numPrecio);
            groupBoxPrecios.Controls.Add(chkAutoCalcular);
            groupBoxPrecios.Controls.Add(btnConfigPorcentaje);
            groupBoxPrecios.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            groupBoxPrecios.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            groupBoxPrecios.Location = new System.Drawing.Point(23, 246);
            groupBoxPrecios.Name = "groupBoxPrecios";
            groupBoxPrecios.Size = new System.Drawing.Size(580, 91);
            groupBoxPrecios.TabIndex = 11;
            groupBoxPrecios.TabStop = false;
            groupBoxPrecios.Text = "Precios";
            // 
            // lblCosto
            // 
            lblCosto.AutoSize = true;
            lblCosto.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblCosto.Location = new System.Drawing.Point(216, 29);
            lblCosto.Name = "lblCosto";
            lblCosto.Size = new System.Drawing.Size(38, 15);
            lblCosto.TabIndex = 3;
            lblCosto.Text = "Costo";
            // 
            // numCosto
            // 
            numCosto.DecimalPlaces = 2;
            numCosto.Font = new System.Drawing.Font("Segoe UI", 10F);
            numCosto.Location = new System.Drawing.Point(216, 47);
            numCosto.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numCosto.Name = "numCosto";
            numCosto.Size = new System.Drawing.Size(180, 25);
            numCosto.TabIndex = 2;
            // 
            // lblPrecioVenta
            // 
            lblPrecioVenta.AutoSize = true;
            lblPrecioVenta.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblPrecioVenta.Location = new System.Drawing.Point(13, 29);
            lblPrecioVenta.Name = "lblPrecioVenta";
            lblPrecioVenta.Size = new System.Drawing.Size(72, 15);
            lblPrecioVenta.TabIndex = 1;
            lblPrecioVenta.Text = "Precio Venta";
            // 
            // numPrecio
            // 
            numPrecio.DecimalPlaces = 2;
            numPrecio.Font = new System.Drawing.Font("Segoe UI", 10F);
            numPrecio.Location = new System.Drawing.Point(13, 47);
            numPrecio.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numPrecio.Name = "numPrecio";
            numPrecio.Size = new System.Drawing.Size(180, 25);
            numPrecio.TabIndex = 0;
            // 
            // chkAutoCalcular
            // 
            chkAutoCalcular.AutoSize = true;
            chkAutoCalcular.Font = new System.Drawing.Font("Segoe UI", 8F);
            chkAutoCalcular.Location = new System.Drawing.Point(435, 51);
            chkAutoCalcular.Name = "chkAutoCalcular";
            chkAutoCalcular.Size = new System.Drawing.Size(81, 17);
            chkAutoCalcular.TabIndex = 4;
            chkAutoCalcular.Text = "Auto (30%)";
            chkAutoCalcular.UseVisualStyleBackColor = true;
            // 
            // btnConfigPorcentaje
            // 
            btnConfigPorcentaje.BackColor = System.Drawing.Color.FromArgb(64, 64, 64);
            btnConfigPorcentaje.FlatAppearance.BorderSize = 0;
            btnConfigPorcentaje.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnConfigPorcentaje.Font = new System.Drawing.Font("Segoe UI", 7F);
            btnConfigPorcentaje.ForeColor = System.Drawing.Color.White;
            btnConfigPorcentaje.Location = new System.Drawing.Point(534, 47);
            btnConfigPorcentaje.Name = "btnConfigPorcentaje";
            btnConfigPorcentaje.Size = new System.Drawing.Size(25, 25);
            btnConfigPorcentaje.TabIndex = 5;
            btnConfigPorcentaje.Text = "⚙";
            btnConfigPorcentaje.UseVisualStyleBackColor = false;
            btnConfigPorcentaje.Click += btnConfigPorcentaje_Click;
            // 
            // groupBoxPromociones
            // 
            groupBoxPromociones.Controls.Add(chkOferta);
            groupBoxPromociones.Controls.Add(labelPrecioOferta);
            groupBoxPromociones.Controls.Add(numPrecioOferta);
            groupBoxPromociones.Controls.Add(chkPromoCantidad);
            groupBoxPromociones.Controls.Add(labelCantidadPromo);
            groupBoxPromociones.Controls.Add(numCantidadPromo);
            groupBoxPromociones.Controls.Add(rbPorcentaje);
            groupBoxPromociones.Controls.Add(rbPrecioFijo);
            groupBoxPromociones.Controls.Add(labelDatoPromo);
            groupBoxPromociones.Controls.Add(numDatoPromo);
            groupBoxPromociones.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            groupBoxPromociones.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            groupBoxPromociones.Location = new System.Drawing.Point(23, 343);
            groupBoxPromociones.Name = "groupBoxPromociones";
            groupBoxPromociones.Size = new System.Drawing.Size(580, 110);
            groupBoxPromociones.TabIndex = 12;
            groupBoxPromociones.TabStop = false;
            groupBoxPromociones.Text = "Promociones y Ofertas";
            // 
            // chkOferta
            // 
            chkOferta.AutoSize = true;
            chkOferta.Font = new System.Drawing.Font("Segoe UI", 9F);
            chkOferta.Location = new System.Drawing.Point(13, 29);
            chkOferta.Name = "chkOferta";
            chkOferta.Size = new System.Drawing.Size(133, 19);
            chkOferta.TabIndex = 0;
            chkOferta.Text = "Oferta de Precio Fijo";
            chkOferta.UseVisualStyleBackColor = true;
            // 
            // labelPrecioOferta
            // 
            labelPrecioOferta.AutoSize = true;
            labelPrecioOferta.Font = new System.Drawing.Font("Segoe UI", 9F);
            labelPrecioOferta.Location = new System.Drawing.Point(13, 51);
            labelPrecioOferta.Name = "labelPrecioOferta";
            labelPrecioOferta.Size = new System.Drawing.Size(76, 15);
            labelPrecioOferta.TabIndex = 1;
            labelPrecioOferta.Text = "Precio Oferta";
            // 
            // numPrecioOferta
            // 
            numPrecioOferta.DecimalPlaces = 2;
            numPrecioOferta.Enabled = false;
            numPrecioOferta.Font = new System.Drawing.Font("Segoe UI", 10F);
            numPrecioOferta.Location = new System.Drawing.Point(13, 69);
            numPrecioOferta.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numPrecioOferta.Name = "numPrecioOferta";
            numPrecioOferta.Size = new System.Drawing.Size(134, 25);
            numPrecioOferta.TabIndex = 2;
            // 
            // chkPromoCantidad
            // 
            chkPromoCantidad.AutoSize = true;
            chkPromoCantidad.Font = new System.Drawing.Font("Segoe UI", 9F);
            chkPromoCantidad.Location = new System.Drawing.Point(180, 29);
            chkPromoCantidad.Name = "chkPromoCantidad";
            chkPromoCantidad.Size = new System.Drawing.Size(157, 19);
            chkPromoCantidad.TabIndex = 3;
            chkPromoCantidad.Text = "Promoción por Cantidad";
            chkPromoCantidad.UseVisualStyleBackColor = true;
            // 
            // labelCantidadPromo
            // 
            labelCantidadPromo.AutoSize = true;
            labelCantidadPromo.Font = new System.Drawing.Font("Segoe UI", 9F);
            labelCantidadPromo.Location = new System.Drawing.Point(180, 51);
            labelCantidadPromo.Name = "labelCantidadPromo";
            labelCantidadPromo.Size = new System.Drawing.Size(113, 15);
            labelCantidadPromo.TabIndex = 4;
            labelCantidadPromo.Text = "A partir de Cantidad";
            // 
            // numCantidadPromo
            // 
            numCantidadPromo.DecimalPlaces = 2;
            numCantidadPromo.Enabled = false;
            numCantidadPromo.Font = new System.Drawing.Font("Segoe UI", 10F);
            numCantidadPromo.Location = new System.Drawing.Point(180, 69);
            numCantidadPromo.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
            numCantidadPromo.Name = "numCantidadPromo";
            numCantidadPromo.Size = new System.Drawing.Size(111, 25);
            numCantidadPromo.TabIndex = 5;
            // 
            // rbPorcentaje
            // 
            rbPorcentaje.AutoSize = true;
            rbPorcentaje.Checked = true;
            rbPorcentaje.Enabled = false;
            rbPorcentaje.Font = new System.Drawing.Font("Segoe UI", 9F);
            rbPorcentaje.Location = new System.Drawing.Point(310, 48);
            rbPorcentaje.Name = "rbPorcentaje";
            rbPorcentaje.Size = new System.Drawing.Size(94, 19);
            rbPorcentaje.TabIndex = 6;
            rbPorcentaje.TabStop = true;
            rbPorcentaje.Text = "% Descuento";
            rbPorcentaje.UseVisualStyleBackColor = true;
            // 
            // rbPrecioFijo
            // 
            rbPrecioFijo.AutoSize = true;
            rbPrecioFijo.Enabled = false;
            rbPrecioFijo.Font = new System.Drawing.Font("Segoe UI", 9F);
            rbPrecioFijo.Location = new System.Drawing.Point(410, 48);
            rbPrecioFijo.Name = "rbPrecioFijo";
            rbPrecioFijo.Size = new System.Drawing.Size(130, 19);
            rbPrecioFijo.TabIndex = 7;
            rbPrecioFijo.Text = "Precio por Cantidad";
            rbPrecioFijo.UseVisualStyleBackColor = true;
            // 
            // labelDatoPromo
            // 
            labelDatoPromo.AutoSize = true;
            labelDatoPromo.Font = new System.Drawing.Font("Segoe UI", 9F);
            labelDatoPromo.Location = new System.Drawing.Point(310, 74);
            labelDatoPromo.Name = "labelDatoPromo";
            labelDatoPromo.Size = new System.Drawing.Size(36, 15);
            labelDatoPromo.TabIndex = 8;
            labelDatoPromo.Text = "Valor:";
            // 
            // numDatoPromo
            // 
            numDatoPromo.DecimalPlaces = 2;
            numDatoPromo.Enabled = false;
            numDatoPromo.Font = new System.Drawing.Font("Segoe UI", 10F);
            numDatoPromo.Location = new System.Drawing.Point(424, 70);
            numDatoPromo.Maximum = new decimal(new int[] { 10000000, 0, 0, 0 });
            numDatoPromo.Name = "numDatoPromo";
            numDatoPromo.Size = new System.Drawing.Size(150, 25);
            numDatoPromo.TabIndex = 9;
            // 
            // groupBoxStock
            // 
            groupBoxStock.Controls.Add(chkFraccionable);
            groupBoxStock.Controls.Add(lblStockActual);
            groupBoxStock.Controls.Add(numStock);
            groupBoxStock.Controls.Add(btnSumarStock);
            groupBoxStock.Controls.Add(lblStockMinimo);
            groupBoxStock.Controls.Add(numStockMin);
            groupBoxStock.Controls.Add(lblUnidad);
            groupBoxStock.Controls.Add(cmbUnidad);
            groupBoxStock.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            groupBoxStock.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            groupBoxStock.Location = new System.Drawing.Point(23, 460);
            groupBoxStock.Name = "groupBoxStock";
            groupBoxStock.Size = new System.Drawing.Size(574, 150);
            groupBoxStock.TabIndex = 12;
            groupBoxStock.TabStop = false;
            groupBoxStock.Text = "Inventario";
            // 
            // chkFraccionable
            // 
            chkFraccionable.AutoSize = true;
            chkFraccionable.Font = new System.Drawing.Font("Segoe UI", 9F);
            chkFraccionable.Location = new System.Drawing.Point(452, 43);
            chkFraccionable.Name = "chkFraccionable";
            chkFraccionable.Size = new System.Drawing.Size(107, 19);
            chkFraccionable.TabIndex = 6;
            chkFraccionable.Text = "Es Fraccionable";
            chkFraccionable.UseVisualStyleBackColor = true;
            // 
            // lblStockActual
            // 
            lblStockActual.AutoSize = true;
            lblStockActual.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblStockActual.Location = new System.Drawing.Point(13, 21);
            lblStockActual.Name = "lblStockActual";
            lblStockActual.Size = new System.Drawing.Size(73, 15);
            lblStockActual.TabIndex = 5;
            lblStockActual.Text = "Stock Actual";
            // 
            // numStock
            // 
            numStock.DecimalPlaces = 2;
            numStock.Font = new System.Drawing.Font("Segoe UI", 10F);
            numStock.Location = new System.Drawing.Point(13, 39);
            numStock.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            numStock.Name = "numStock";
            numStock.Size = new System.Drawing.Size(80, 25);
            numStock.TabIndex = 4;
            // 
            // btnSumarStock
            // 
            btnSumarStock.BackColor = System.Drawing.Color.SeaGreen;
            btnSumarStock.FlatAppearance.BorderSize = 0;
            btnSumarStock.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnSumarStock.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Bold);
            btnSumarStock.ForeColor = System.Drawing.Color.White;
            btnSumarStock.Location = new System.Drawing.Point(98, 39);
            btnSumarStock.Name = "btnSumarStock";
            btnSumarStock.Size = new System.Drawing.Size(25, 25);
            btnSumarStock.TabIndex = 10;
            btnSumarStock.Text = "+";
            btnSumarStock.UseVisualStyleBackColor = false;
            // 
            // lblStockMinimo
            // 
            lblStockMinimo.AutoSize = true;
            lblStockMinimo.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblStockMinimo.Location = new System.Drawing.Point(133, 21);
            lblStockMinimo.Name = "lblStockMinimo";
            lblStockMinimo.Size = new System.Drawing.Size(81, 15);
            lblStockMinimo.TabIndex = 3;
            lblStockMinimo.Text = "Stock Mínimo";
            // 
            // numStockMin
            // 
            numStockMin.DecimalPlaces = 2;
            numStockMin.Font = new System.Drawing.Font("Segoe UI", 10F);
            numStockMin.Location = new System.Drawing.Point(133, 39);
            numStockMin.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            numStockMin.Name = "numStockMin";
            numStockMin.Size = new System.Drawing.Size(100, 25);
            numStockMin.TabIndex = 2;
            // 
            // lblUnidad
            // 
            lblUnidad.AutoSize = true;
            lblUnidad.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblUnidad.Location = new System.Drawing.Point(310, 21);
            lblUnidad.Name = "lblUnidad";
            lblUnidad.Size = new System.Drawing.Size(45, 15);
            lblUnidad.TabIndex = 1;
            lblUnidad.Text = "Unidad";
            // 
            // cmbUnidad
            // 
            cmbUnidad.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbUnidad.Font = new System.Drawing.Font("Segoe UI", 10F);
            cmbUnidad.FormattingEnabled = true;
            cmbUnidad.Items.AddRange(new object[] { "Unidad", "KG", "Mts", "Litro" });
            cmbUnidad.Location = new System.Drawing.Point(310, 39);
            cmbUnidad.Name = "cmbUnidad";
            cmbUnidad.Size = new System.Drawing.Size(121, 25);
            cmbUnidad.TabIndex = 0;
            // 
            // lblProveedor
            // 
            lblProveedor.AutoSize = true;
            lblProveedor.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblProveedor.Location = new System.Drawing.Point(347, 178);
            lblProveedor.Name = "lblProveedor";
            lblProveedor.Size = new System.Drawing.Size(61, 15);
            lblProveedor.TabIndex = 9;
            lblProveedor.Text = "Proveedor";
            // 
            // cmbProveedor
            // 
            cmbProveedor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbProveedor.Font = new System.Drawing.Font("Segoe UI", 10F);
            cmbProveedor.FormattingEnabled = true;
            cmbProveedor.Location = new System.Drawing.Point(347, 197);
            cmbProveedor.Name = "cmbProveedor";
            cmbProveedor.Size = new System.Drawing.Size(210, 25);
            cmbProveedor.TabIndex = 8;
            // 
            // lblCategoria
            // 
            lblCategoria.AutoSize = true;
            lblCategoria.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblCategoria.Location = new System.Drawing.Point(23, 178);
            lblCategoria.Name = "lblCategoria";
            lblCategoria.Size = new System.Drawing.Size(58, 15);
            lblCategoria.TabIndex = 7;
            lblCategoria.Text = "Categoría";
            // 
            // cmbCategoria
            // 
            cmbCategoria.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            cmbCategoria.Font = new System.Drawing.Font("Segoe UI", 10F);
            cmbCategoria.FormattingEnabled = true;
            cmbCategoria.Location = new System.Drawing.Point(23, 196);
            cmbCategoria.Name = "cmbCategoria";
            cmbCategoria.Size = new System.Drawing.Size(210, 25);
            cmbCategoria.TabIndex = 6;
            // 
            // lblDescripcion
            // 
            lblDescripcion.AutoSize = true;
            lblDescripcion.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblDescripcion.Location = new System.Drawing.Point(23, 103);
            lblDescripcion.Name = "lblDescripcion";
            lblDescripcion.Size = new System.Drawing.Size(69, 15);
            lblDescripcion.TabIndex = 5;
            lblDescripcion.Text = "Descripción";
            // 
            // txtDescripcion
            // 
            txtDescripcion.Font = new System.Drawing.Font("Segoe UI", 10F);
            txtDescripcion.Location = new System.Drawing.Point(23, 121);
            txtDescripcion.Multiline = true;
            txtDescripcion.Name = "txtDescripcion";
            txtDescripcion.Size = new System.Drawing.Size(580, 45);
            txtDescripcion.TabIndex = 4;
            // 
            // lblNombre
            // 
            lblNombre.AutoSize = true;
            lblNombre.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblNombre.Location = new System.Drawing.Point(203, 29);
            lblNombre.Name = "lblNombre";
            lblNombre.Size = new System.Drawing.Size(51, 15);
            lblNombre.TabIndex = 3;
            lblNombre.Text = "Nombre";
            // 
            // txtNombre
            // 
            txtNombre.Font = new System.Drawing.Font("Segoe UI", 10F);
            txtNombre.Location = new System.Drawing.Point(203, 47);
            txtNombre.Name = "txtNombre";
            txtNombre.PlaceholderText = "Nombre del producto";
            txtNombre.Size = new System.Drawing.Size(400, 25);
            txtNombre.TabIndex = 2;
            // 
            // lblCodigo
            // 
            lblCodigo.AutoSize = true;
            lblCodigo.Font = new System.Drawing.Font("Segoe UI", 9F);
            lblCodigo.Location = new System.Drawing.Point(23, 29);
            lblCodigo.Name = "lblCodigo";
            lblCodigo.Size = new System.Drawing.Size(46, 15);
            lblCodigo.TabIndex = 1;
            lblCodigo.Text = "Código";
            // 
            // txtCodigo
            // 
            txtCodigo.Font = new System.Drawing.Font("Segoe UI", 10F);
            txtCodigo.Location = new System.Drawing.Point(23, 47);
            txtCodigo.Name = "txtCodigo";
            txtCodigo.PlaceholderText = "Ej: 001";
            txtCodigo.Size = new System.Drawing.Size(147, 25);
            txtCodigo.TabIndex = 0;
            // 
            // btnAgregarCategoria
            // 
            btnAgregarCategoria.BackColor = System.Drawing.Color.SeaGreen;
            btnAgregarCategoria.FlatAppearance.BorderSize = 0;
            btnAgregarCategoria.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAgregarCategoria.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            btnAgregarCategoria.ForeColor = System.Drawing.Color.White;
            btnAgregarCategoria.Location = new System.Drawing.Point(239, 196);
            btnAgregarCategoria.Name = "btnAgregarCategoria";
            btnAgregarCategoria.Size = new System.Drawing.Size(40, 25);
            btnAgregarCategoria.TabIndex = 14;
            btnAgregarCategoria.Text = "+";
            btnAgregarCategoria.UseVisualStyleBackColor = false;
            // 
            // btnAgregarProveedor
            // 
            btnAgregarProveedor.BackColor = System.Drawing.Color.SeaGreen;
            btnAgregarProveedor.FlatAppearance.BorderSize = 0;
            btnAgregarProveedor.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAgregarProveedor.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            btnAgregarProveedor.ForeColor = System.Drawing.Color.White;
            btnAgregarProveedor.Location = new System.Drawing.Point(563, 196);
            btnAgregarProveedor.Name = "btnAgregarProveedor";
            btnAgregarProveedor.Size = new System.Drawing.Size(40, 25);
            btnAgregarProveedor.TabIndex = 15;
            btnAgregarProveedor.Text = "+";
            btnAgregarProveedor.UseVisualStyleBackColor = false;
            // 
            // groupBoxImagen
            // 
            groupBoxImagen.Controls.Add(btnEliminarImagen);
            groupBoxImagen.Controls.Add(btnCargarImagen);
            groupBoxImagen.Controls.Add(pbxImagen);
            groupBoxImagen.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            groupBoxImagen.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            groupBoxImagen.Location = new System.Drawing.Point(23, 617);
            groupBoxImagen.Name = "groupBoxImagen";
            groupBoxImagen.Size = new System.Drawing.Size(543, 180);
            groupBoxImagen.TabIndex = 13;
            groupBoxImagen.TabStop = false;
            groupBoxImagen.Text = "Imagen del Producto";
            // 
            // btnEliminarImagen
            // 
            btnEliminarImagen.BackColor = System.Drawing.Color.IndianRed;
            btnEliminarImagen.FlatAppearance.BorderSize = 0;
            btnEliminarImagen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnEliminarImagen.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnEliminarImagen.ForeColor = System.Drawing.Color.White;
            btnEliminarImagen.Location = new System.Drawing.Point(190, 90);
            btnEliminarImagen.Name = "btnEliminarImagen";
            btnEliminarImagen.Size = new System.Drawing.Size(150, 35);
            btnEliminarImagen.TabIndex = 2;
            btnEliminarImagen.Text = "Eliminar Imagen";
            btnEliminarImagen.UseVisualStyleBackColor = false;
            // 
            // btnCargarImagen
            // 
            btnCargarImagen.BackColor = System.Drawing.Color.SteelBlue;
            btnCargarImagen.FlatAppearance.BorderSize = 0;
            btnCargarImagen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCargarImagen.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnCargarImagen.ForeColor = System.Drawing.Color.White;
            btnCargarImagen.Location = new System.Drawing.Point(190, 40);
            btnCargarImagen.Name = "btnCargarImagen";
            btnCargarImagen.Size = new System.Drawing.Size(150, 35);
            btnCargarImagen.TabIndex = 1;
            btnCargarImagen.Text = "Cargar Imagen";
            btnCargarImagen.UseVisualStyleBackColor = false;
            // 
            // pbxImagen
            // 
            pbxImagen.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pbxImagen.Location = new System.Drawing.Point(20, 25);
            pbxImagen.Name = "pbxImagen";
            pbxImagen.Size = new System.Drawing.Size(150, 140);
            pbxImagen.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            pbxImagen.TabIndex = 0;
            pbxImagen.TabStop = false;
            // 
            // panelFooter
            // 
            panelFooter.BackColor = System.Drawing.Color.White;
            panelFooter.Controls.Add(chkActivo);
            panelFooter.Controls.Add(btnCancelar);
            panelFooter.Controls.Add(btnGuardar);
            panelFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelFooter.Location = new System.Drawing.Point(0, 559);
            panelFooter.Name = "panelFooter";
            panelFooter.Size = new System.Drawing.Size(643, 51);
            panelFooter.TabIndex = 2;
            // 
            // chkActivo
            // 
            chkActivo.AutoSize = true;
            chkActivo.Checked = true;
            chkActivo.CheckState = System.Windows.Forms.CheckState.Checked;
            chkActivo.Font = new System.Drawing.Font("Segoe UI", 10F);
            chkActivo.Location = new System.Drawing.Point(36, 16);
            chkActivo.Name = "chkActivo";
            chkActivo.Size = new System.Drawing.Size(66, 23);
            chkActivo.TabIndex = 2;
            chkActivo.Text = "Activo";
            chkActivo.UseVisualStyleBackColor = true;
            // 
            // btnCancelar
            // 
            btnCancelar.Anchor = System.Windows.Forms.AnchorStyles.Right;
            btnCancelar.BackColor = System.Drawing.Color.Silver;
            btnCancelar.FlatAppearance.BorderSize = 0;
            btnCancelar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnCancelar.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnCancelar.ForeColor = System.Drawing.Color.Black;
            btnCancelar.Location = new System.Drawing.Point(518, 8);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new System.Drawing.Size(100, 35);
            btnCancelar.TabIndex = 1;
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = false;
            // 
            // btnGuardar
            // 
            btnGuardar.Anchor = System.Windows.Forms.AnchorStyles.Right;
            btnGuardar.BackColor = System.Drawing.Color.FromArgb(0, 122, 204);
            btnGuardar.FlatAppearance.BorderSize = 0;
            btnGuardar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnGuardar.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnGuardar.ForeColor = System.Drawing.Color.White;
            btnGuardar.Location = new System.Drawing.Point(408, 8);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new System.Drawing.Size(100, 35);
            btnGuardar.TabIndex = 0;
            btnGuardar.Text = "Guardar";
            btnGuardar.UseVisualStyleBackColor = false;
            // 
            // FormDetalleProducto
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(643, 610);
            Controls.Add(panelBody);
            Controls.Add(panelFooter);
            Controls.Add(panelHeader);
            Name = "FormDetalleProducto";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Detalle de Producto";
            panelHeader.ResumeLayout(false);
            panelHeader.PerformLayout();
            panelBody.ResumeLayout(false);
            panelBody.PerformLayout();
            groupBoxPrecios.ResumeLayout(false);
            groupBoxPrecios.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numCosto).EndInit();
            ((System.ComponentModel.ISupportInitialize)numPrecio).EndInit();
            groupBoxPromociones.ResumeLayout(false);
            groupBoxPromociones.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numPrecioOferta).EndInit();
            ((System.ComponentModel.ISupportInitialize)numCantidadPromo).EndInit();
            ((System.ComponentModel.ISupportInitialize)numDatoPromo).EndInit();
            groupBoxStock.ResumeLayout(false);
            groupBoxStock.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numStock).EndInit();
            ((System.ComponentModel.ISupportInitialize)numStockMin).EndInit();
            groupBoxImagen.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pbxImagen).EndInit();
            panelFooter.ResumeLayout(false);
            panelFooter.PerformLayout();
            ResumeLayout(false);
        }
    }
}
