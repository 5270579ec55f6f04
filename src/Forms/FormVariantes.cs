/*
 * Edits a working copy of a product's variants in a grid and hands the result back through
 * Variantes. The constructor copies the caller's list into a BindingList bound to the grid, so the
 * add and delete buttons change only that list and the grid follows it through the binding.
 * Aceptar commits any pending cell edit and rejects blank names before closing with OK. Cancelar
 * sets Cancel, and the caller's objects are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using System.ComponentModel;

namespace PrivaNo.Forms
{
    public class FormVariantes : Form
    {
        private DataGridView dgvVariantes;
        private Button btnAgregar;
        private Button btnEliminar;
        private Button btnGuardar;
        private Button btnCancelar;
        private Label lblInstrucciones;
        private readonly int? _productoId;

        // Lista trabajo para la grilla (copia para manejar Cancelar)
        public BindingList<VarianteArticulo> Variantes { get; private set; } = null!;

        /// <summary>
        /// A null list gives an empty working list. Otherwise each variant is copied field by field
        /// (Id, Nombre, Stock, CodigoBarras, ProductoId) into a new object.
        /// </summary>
        public FormVariantes(List<VarianteArticulo> variantesActuales, int? productoId = null)
        {
            _productoId = productoId;
            // Clonamos la lista para que si cancelan no se guarden los cambios
            Variantes = variantesActuales != null
                ? new BindingList<VarianteArticulo>(
                    variantesActuales.Select(v => new VarianteArticulo { Id = v.Id, Nombre = v.Nombre, Stock = v.Stock, CodigoBarras = v.CodigoBarras, ProductoId = v.ProductoId }).ToList()
                )
                : new BindingList<VarianteArticulo>();

            // The list must exist before CargarDatos binds it, and the grid must exist before
            // ConfigurarGrilla adds columns, so these calls keep this order.
            InitializeComponent();
            ConfigurarGrilla();
            CargarDatos();
        }

        private void InitializeComponent()
        {
            this.Text = "Configurar Variantes (Talle, Color, etc.)";
            this.Size = new System.Drawing.Size(500, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;

            lblInstrucciones = new Label { Text = "Cree las diferentes variaciones para este producto. El stock total del producto \nserá la suma del stock de todas sus variantes.", Location = new System.Drawing.Point(10, 10), Size = new System.Drawing.Size(460, 35), Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular) };

            dgvVariantes = new DataGridView {
                Location = new System.Drawing.Point(10, 50), Size = new System.Drawing.Size(460, 250),
                AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, BackgroundColor = System.Drawing.Color.White
            };

            btnAgregar = new Button { Text = "Nueva Variante", Location = new System.Drawing.Point(10, 310), Size = new System.Drawing.Size(120, 30), BackColor = System.Drawing.Color.FromArgb(40, 167, 69), ForeColor = System.Drawing.Color.White, FlatStyle = FlatStyle.Flat};
            btnEliminar = new Button { Text = "Eliminar", Location = new System.Drawing.Point(140, 310), Size = new System.Drawing.Size(80, 30), BackColor = System.Drawing.Color.FromArgb(220, 53, 69), ForeColor = System.Drawing.Color.White, FlatStyle = FlatStyle.Flat };
            btnCancelar = new Button { Text = "Cancelar", Location = new System.Drawing.Point(310, 310), Size = new System.Drawing.Size(75, 30) };
            btnGuardar = new Button { Text = "Aceptar", Location = new System.Drawing.Point(395, 310), Size = new System.Drawing.Size(75, 30), BackColor = System.Drawing.Color.FromArgb(0, 123, 255), ForeColor = System.Drawing.Color.White, FlatStyle = FlatStyle.Flat };

            btnAgregar.Click += BtnAgregar_Click;
            btnEliminar.Click += BtnEliminar_Click;
            btnGuardar.Click += BtnGuardar_Click;
            btnCancelar.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; };

            this.Controls.Add(lblInstrucciones);
            this.Controls.Add(dgvVariantes);
            this.Controls.Add(btnAgregar);
            this.Controls.Add(btnEliminar);
            this.Controls.Add(btnCancelar);
            this.Controls.Add(btnGuardar);
        }

        private void ConfigurarGrilla()
        {
            // With auto-generation off, only the three columns below appear, each bound by
            // DataPropertyName to a VarianteArticulo property.
            dgvVariantes.AutoGenerateColumns = false;
            dgvVariantes.Columns.Add(new DataGridViewTextBoxColumn { Name = "Nombre", DataPropertyName = "Nombre", HeaderText = "Detalle (Ej: Talle M, Rojo)", FillWeight = 50 });
            dgvVariantes.Columns.Add(new DataGridViewTextBoxColumn { Name = "Stock", DataPropertyName = "Stock", HeaderText = "Stock Disp.", FillWeight = 25 });
            dgvVariantes.Columns.Add(new DataGridViewTextBoxColumn { Name = "CodigoBarras", DataPropertyName = "CodigoBarras", HeaderText = "Cod. Barras", FillWeight = 25 });
        }

        private void CargarDatos()
        {
            // Clearing DataSource first forces a full rebind even when the same list is assigned
            // again.
            dgvVariantes.DataSource = null;
            dgvVariantes.DataSource = this.Variantes;
        }

        private void BtnAgregar_Click(object? sender, EventArgs e)
        {
            // The placeholder name passes the blank-name check in BtnGuardar_Click, and the new
            // row appears through the binding.
            this.Variantes.Add(new VarianteArticulo { Nombre = "Nueva Variante", Stock = 0 });
        }

        private void BtnEliminar_Click(object? sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows, so the button does nothing on an empty
            // list.
            if (dgvVariantes.CurrentRow != null)
            {
                var varianteSeleccionada = dgvVariantes.CurrentRow.DataBoundItem as VarianteArticulo;
                if (varianteSeleccionada != null)
                {
                    this.Variantes.Remove(varianteSeleccionada);
                }
            }
        }

        private void BtnGuardar_Click(object? sender, EventArgs e)
        {
            // EndEdit pushes a cell still being typed into its variant, so the name check below
            // sees the typed text.
            dgvVariantes.EndEdit();
            if (Variantes.Any(v => string.IsNullOrWhiteSpace(v.Nombre)))
            {
                MessageBox.Show("Todas las variantes deben tener un nombre descriptivo.", "Validación", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
