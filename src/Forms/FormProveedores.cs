/*
 * Lists suppliers in a grid and lets the user search, create, edit, delete, restock and generate
 * an order. Each change to the search box or to the "show inactive" checkbox reloads the list from
 * ProveedorService, filters it in memory and binds a trimmed projection to the grid. StyleGrid
 * then re-applies the dark theme and hides the Id and Activo columns. The edit, delete and order
 * handlers read the hidden Id from the first selected row. Edit and new dialogs trigger a reload
 * only when they return OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Services;

namespace PrivaNo.Forms
{
    public class FormProveedores : Form
    {
        private readonly ProveedorService _service;

        public FormProveedores()
        {
            // Must run first: it creates every control that the handlers below are attached to.
            InitializeComponent();
            Helpers.FormIconHelper.ApplyIcon(this); // Icono en la ventana
            // Created before the first LoadProveedores call at the end of the constructor, which
            // uses it.
            _service = new ProveedorService();

            btnNuevo.Click += BtnNuevo_Click;
            // The restock dialog is disposed on close and the grid is not reloaded afterwards.
            btnReabastecer.Click += (s, e) => { using (var f = new FormReabastecer()) f.ShowDialog(); };
            btnEditar.Click += BtnEditar_Click;
            btnEliminar.Click += BtnEliminar_Click;
            btnGenerarPedido.Click += BtnGenerarPedido_Click;
            // Every keystroke calls the service again and re-filters the whole list.
            txtBuscar.TextChanged += (s, e) => LoadProveedores(txtBuscar.Text);
            chkMostrarInactivos.CheckedChanged += (s, e) => LoadProveedores(txtBuscar.Text);
            // Mono builds the columns again when the window is shown, dropping the styling.
            gridProveedores.DataBindingComplete += (s, e) => StyleGrid();

            LoadProveedores();
        }

        /// <summary>
        /// Lowercases the search text and matches it against the lowercased Nombre and Email, and
        /// against CUIT as stored. For example, "ACME" becomes "acme" and matches "Acme SA".
        /// </summary>
        private void LoadProveedores(string busqueda = "")
        {
            try
            {
                var lista = _service.GetAll(chkMostrarInactivos.Checked);
                if (!string.IsNullOrWhiteSpace(busqueda))
                {
                    busqueda = busqueda.ToLower();
                    lista = lista.Where(p => p.Nombre.ToLower().Contains(busqueda) ||
                                           (p.CUIT != null && p.CUIT.Contains(busqueda)) ||
                                           (p.Email != null && p.Email.ToLower().Contains(busqueda))).ToList();
                }

                // Only these fields become columns. Id and Activo stay in the projection so
                // handlers can read Id after StyleGrid hides both columns.
                var displayList = lista.Select(p => new
                {
                    p.Id,
                    p.Nombre,
                    p.CUIT,
                    p.Telefono,
                    p.Email,
                    p.Direccion,
                    p.Activo
                }).ToList();

                gridProveedores.DataSource = displayList;
                // Styles right after binding, in addition to the DataBindingComplete hook.
                StyleGrid();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar proveedores: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Overrides several designer values, such as the header height going from 35 to 40 and the
        /// fonts from 9 to 10 points.
        /// </summary>
        private void StyleGrid()
        {
            // The columns exist only after a list is bound, so the null checks skip hiding when
            // they are absent.
            if (gridProveedores.Columns["Id"] != null) gridProveedores.Columns["Id"].Visible = false;
            if (gridProveedores.Columns["Activo"] != null) gridProveedores.Columns["Activo"].Visible = false;

            gridProveedores.EnableHeadersVisualStyles = false;
            gridProveedores.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(30, 30, 46);
            gridProveedores.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
            gridProveedores.ColumnHeadersDefaultCellStyle.Font = new Font("Segoe UI Semibold", 10, FontStyle.Bold);
            gridProveedores.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            gridProveedores.ColumnHeadersHeight = 40;

            gridProveedores.DefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProveedores.DefaultCellStyle.ForeColor = Color.WhiteSmoke;
            gridProveedores.DefaultCellStyle.Font = new Font("Segoe UI", 10);
            gridProveedores.DefaultCellStyle.SelectionBackColor = Color.FromArgb(0, 122, 204);
            gridProveedores.DefaultCellStyle.SelectionForeColor = Color.White;
            gridProveedores.RowTemplate.Height = 35;
            gridProveedores.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(40, 40, 60);
            gridProveedores.AlternatingRowsDefaultCellStyle.ForeColor = Color.WhiteSmoke;

            gridProveedores.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridProveedores.GridColor = Color.FromArgb(60, 60, 80);
            gridProveedores.BackgroundColor = Color.FromArgb(30, 30, 46);
            gridProveedores.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        }

        private void BtnNuevo_Click(object? sender, EventArgs e)
        {
            using var frm = new FormProveedor(null);
            // A cancelled dialog leaves the grid untouched. The reload passes no search text, so
            // the full list shows even if the search box still has text.
            if (frm.ShowDialog() == DialogResult.OK) LoadProveedores();
        }

        private void BtnEditar_Click(object? sender, EventArgs e)
        {
            // SelectedRows is filled because the designer sets FullRowSelect. A single clicked
            // cell would not count.
            if (gridProveedores.SelectedRows.Count > 0)
            {
                // The cast relies on the Id column holding the int from the projection.
                int id = (int)gridProveedores.SelectedRows[0].Cells["Id"].Value;
                using var frm = new FormProveedor(id);
                if (frm.ShowDialog() == DialogResult.OK) LoadProveedores();
            }
            else MessageBox.Show("Seleccione un proveedor para editar.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnEliminar_Click(object? sender, EventArgs e)
        {
            if (gridProveedores.SelectedRows.Count > 0)
            {
                // Deletion proceeds only after the user answers Yes.
                if (MessageBox.Show("¿Está seguro de eliminar este proveedor?", "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                {
                    try
                    {
                        // Reading the Id, deleting and reloading share one try, so a failed delete
                        // shows the message and skips the reload.
                        int id = (int)gridProveedores.SelectedRows[0].Cells["Id"].Value;
                        _service.Delete(id);
                        LoadProveedores();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error al eliminar: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else MessageBox.Show("Seleccione un proveedor para eliminar.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void BtnGenerarPedido_Click(object? sender, EventArgs e)
        {
            if (gridProveedores.SelectedRows.Count > 0)
            {
                var row = gridProveedores.SelectedRows[0];
                int id = (int)row.Cells["Id"].Value;
                // The supplier name is passed along with the id to the order dialog. No reload
                // follows it.
                string nombre = row.Cells["Nombre"].Value.ToString();
                using var frm = new FormGenerarPedido(id, nombre);
                frm.ShowDialog();
            }
            else MessageBox.Show("Seleccione un proveedor para generar pedido.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        // Controls
        private IContainer components = null;
        private DataGridView gridProveedores;
        private TextBox txtBuscar;
        private Button btnBuscar;
        private Button btnNuevo, btnReabastecer, btnEditar, btnEliminar, btnGenerarPedido;
        private Label lblTitulo;
        private CheckBox chkMostrarInactivos;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The grid is read-only, has no row headers and selects whole rows, and
        /// the action buttons are anchored top-right so they follow the window edge on resize.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            gridProveedores = new DataGridView();
            txtBuscar = new TextBox();
            btnBuscar = new Button();
            btnNuevo = new Button();
            btnReabastecer = new Button();
            btnEditar = new Button();
            btnEliminar = new Button();
            btnGenerarPedido = new Button();
            lblTitulo = new Label();
            chkMostrarInactivos = new CheckBox();
            ((ISupportInitialize)gridProveedores).BeginInit();
            SuspendLayout();
            // 
            // gridProveedores
            // 
            gridProveedores.AllowUserToAddRows = false;
            gridProveedores.AllowUserToDeleteRows = false;
            gridProveedores.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridProveedores.BackgroundColor = Color.FromArgb(30, 30, 46);
            gridProveedores.BorderStyle = BorderStyle.None;
            gridProveedores.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(30, 30, 46);
            dataGridViewCellStyle2.Font = new Font("Segoe UI", 9F);
            dataGridViewCellStyle2.ForeColor = Color.White;
            dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.True;
            gridProveedores.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle2;
            gridProveedores.ColumnHeadersHeight = 35;
            gridProveedores.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = Color.FromArgb(30, 30, 46);
            dataGridViewCellStyle3.Font = new Font("Segoe UI", 9F);
            dataGridViewCellStyle3.ForeColor = Color.White;
            dataGridViewCellStyle3.SelectionBackColor = Color.FromArgb(40, 40, 60);
            dataGridViewCellStyle3.SelectionForeColor = Color.White;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.False;
            gridProveedores.DefaultCellStyle = dataGridViewCellStyle3;
            gridProveedores.EnableHeadersVisualStyles = false;
            gridProveedores.GridColor = Color.FromArgb(40, 40, 60);
            gridProveedores.Location = new Point(12, 60);
            gridProveedores.Name = "gridProveedores";
            gridProveedores.ReadOnly = true;
            gridProveedores.RowHeadersVisible = false;
            dataGridViewCellStyle4.BackColor = Color.FromArgb(30, 30, 46);
            dataGridViewCellStyle4.ForeColor = Color.White;
            gridProveedores.RowsDefaultCellStyle = dataGridViewCellStyle4;
            gridProveedores.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridProveedores.Size = new Size(928, 378);
            gridProveedores.TabIndex = 0;
            // 
            // txtBuscar
            // 
            txtBuscar.BackColor = Color.FromArgb(40, 40, 60);
            txtBuscar.BorderStyle = BorderStyle.FixedSingle;
            txtBuscar.Font = new Font("Segoe UI", 10F);
            txtBuscar.ForeColor = Color.White;
            txtBuscar.Location = new Point(12, 29);
            txtBuscar.Name = "txtBuscar";
            txtBuscar.Size = new Size(180, 25);
            txtBuscar.TabIndex = 1;
            // 
            // btnBuscar
            // 
            btnBuscar.BackColor = Color.FromArgb(0, 122, 204);
            btnBuscar.FlatAppearance.BorderSize = 0;
            btnBuscar.FlatStyle = FlatStyle.Flat;
            btnBuscar.ForeColor = Color.White;
            btnBuscar.Location = new Point(198, 29);
            btnBuscar.Name = "btnBuscar";
            btnBuscar.Size = new Size(75, 25);
            btnBuscar.TabIndex = 2;
            btnBuscar.Text = "Buscar";
            btnBuscar.UseVisualStyleBackColor = false;
            // 
            // btnNuevo
            // 
            btnNuevo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnNuevo.BackColor = Color.FromArgb(46, 204, 113);
            btnNuevo.FlatAppearance.BorderSize = 0;
            btnNuevo.FlatStyle = FlatStyle.Flat;
            btnNuevo.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnNuevo.ForeColor = Color.White;
            btnNuevo.Location = new Point(682, 24);
            btnNuevo.Name = "btnNuevo";
            btnNuevo.Size = new Size(80, 30);
            btnNuevo.TabIndex = 3;
            btnNuevo.Text = "Nuevo";
            btnNuevo.UseVisualStyleBackColor = false;
            // 
            // btnReabastecer
            // 
            btnReabastecer.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnReabastecer.BackColor = Color.FromArgb(155, 89, 182);
            btnReabastecer.FlatAppearance.BorderSize = 0;
            btnReabastecer.FlatStyle = FlatStyle.Flat;
            btnReabastecer.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnReabastecer.ForeColor = Color.White;
            btnReabastecer.Location = new Point(562, 24);
            btnReabastecer.Name = "btnReabastecer";
            btnReabastecer.Size = new Size(110, 30);
            btnReabastecer.TabIndex = 6;
            btnReabastecer.Text = "Reabastecer";
            btnReabastecer.UseVisualStyleBackColor = false;
            // 
            // btnEditar
            // 
            btnEditar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnEditar.BackColor = Color.FromArgb(241, 196, 15);
            btnEditar.FlatAppearance.BorderSize = 0;
            btnEditar.FlatStyle = FlatStyle.Flat;
            btnEditar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnEditar.ForeColor = Color.White;
            btnEditar.Location = new Point(768, 24);
            btnEditar.Name = "btnEditar";
            btnEditar.Size = new Size(80, 30);
            btnEditar.TabIndex = 4;
            btnEditar.Text = "Editar";
            btnEditar.UseVisualStyleBackColor = false;
            // 
            // btnEliminar
            // 
            btnEliminar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnEliminar.BackColor = Color.FromArgb(231, 76, 60);
            btnEliminar.FlatAppearance.BorderSize = 0;
            btnEliminar.FlatStyle = FlatStyle.Flat;
            btnEliminar.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnEliminar.ForeColor = Color.White;
            btnEliminar.Location = new Point(854, 24);
            btnEliminar.Name = "btnEliminar";
            btnEliminar.Size = new Size(80, 30);
            btnEliminar.TabIndex = 5;
            btnEliminar.Text = "Eliminar";
            btnEliminar.UseVisualStyleBackColor = false;
            // 
            // btnGenerarPedido
            // 
            btnGenerarPedido.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnGenerarPedido.BackColor = Color.FromArgb(52, 152, 219);
            btnGenerarPedido.FlatAppearance.BorderSize = 0;
            btnGenerarPedido.FlatStyle = FlatStyle.Flat;
            btnGenerarPedido.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            btnGenerarPedido.ForeColor = Color.White;
            btnGenerarPedido.Location = new Point(442, 24);
            btnGenerarPedido.Name = "btnGenerarPedido";
            btnGenerarPedido.Size = new Size(110, 30);
            btnGenerarPedido.TabIndex = 8;
            btnGenerarPedido.Text = "Generar Pedido";
            btnGenerarPedido.UseVisualStyleBackColor = false;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI", 12F, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(12, 5);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(190, 21);
            lblTitulo.TabIndex = 6;
            lblTitulo.Text = "Gestión de Proveedores";
            // 
            // chkMostrarInactivos
            // 
            chkMostrarInactivos.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            chkMostrarInactivos.AutoSize = true;
            chkMostrarInactivos.ForeColor = Color.White;
            chkMostrarInactivos.Location = new Point(319, 32);
            chkMostrarInactivos.Name = "chkMostrarInactivos";
            chkMostrarInactivos.Size = new Size(117, 19);
            chkMostrarInactivos.TabIndex = 7;
            chkMostrarInactivos.Text = "Mostrar Inactivos";
            chkMostrarInactivos.UseVisualStyleBackColor = true;
            // 
            // FormProveedores
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(30, 30, 46);
            ClientSize = new Size(952, 450);
            Controls.Add(chkMostrarInactivos);
            Controls.Add(lblTitulo);
            Controls.Add(btnEliminar);
            Controls.Add(btnEditar);
            Controls.Add(btnNuevo);
            Controls.Add(btnGenerarPedido);
            Controls.Add(btnReabastecer);
            Controls.Add(btnBuscar);
            Controls.Add(txtBuscar);
            Controls.Add(gridProveedores);
            Name = "FormProveedores";
            Text = "Proveedores";
            ((ISupportInitialize)gridProveedores).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
