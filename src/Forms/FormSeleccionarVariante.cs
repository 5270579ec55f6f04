/*
 * Shows a modal dialog that lists the variants of one product, loaded once from a short-lived
 * context when the form is built. Double-click, Enter or the Aceptar button all confirm through
 * ConfirmarSeleccion. A variant with stock at zero or below shows a warning and keeps the dialog
 * open. Any other variant is exposed through VarianteSeleccionada and closes the dialog with OK.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using PrivaNo.Data;
using PrivaNo.Core.Entities;

namespace PrivaNo.Forms
{
    public class FormSeleccionarVariante : Form
    {
        private DataGridView dgvVariantes;
        private Button btnAceptar;
        private Button btnCancelar;
        private Label lblTitulo;
        private readonly int _productoId;
        private List<VarianteArticulo> _variantes;

        public VarianteArticulo VarianteSeleccionada { get; private set; }

        public FormSeleccionarVariante(int productoId, string nombreProducto)
        {
            _productoId = productoId;
            InitializeComponent(nombreProducto);
            CargarVariantes();
        }

        private void InitializeComponent(string nombreProducto)
        {
            this.Text = "Seleccionar Variante";
            this.Size = new Size(400, 350);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            lblTitulo = new Label
            {
                Text = "Seleccione una variante para:\n" + nombreProducto,
                Location = new Point(10, 10),
                AutoSize = true,
                Font = new Font("Segoe UI", 10, FontStyle.Bold)
            };

            dgvVariantes = new DataGridView
            {
                Location = new Point(10, 50),
                Size = new Size(360, 200),
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                BackgroundColor = Color.White
            };
            dgvVariantes.AutoGenerateColumns = false;
            dgvVariantes.Columns.Add(new DataGridViewTextBoxColumn { Name = "Nombre", DataPropertyName = "Nombre", HeaderText = "Detalle" });
            dgvVariantes.Columns.Add(new DataGridViewTextBoxColumn { Name = "Stock", DataPropertyName = "Stock", HeaderText = "Stock Disp.", Width = 80 });

            dgvVariantes.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) ConfirmarSeleccion(); };
            dgvVariantes.KeyDown += (s, e) => 
            { 
                if(e.KeyCode == Keys.Enter) 
                { 
                    e.SuppressKeyPress = true; // Evita beep
                    ConfirmarSeleccion(); 
                } 
            };

            btnAceptar = new Button
            {
                Text = "Aceptar",
                Location = new Point(290, 260),
                Size = new Size(80, 30),
                BackColor = Color.FromArgb(0, 123, 255), // Azul Primario
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat
            };
            btnAceptar.Click += (s, e) => ConfirmarSeleccion();

            btnCancelar = new Button
            {
                Text = "Cancelar",
                Location = new Point(200, 260),
                Size = new Size(80, 30)
            };
            btnCancelar.Click += (s, e) => this.DialogResult = DialogResult.Cancel;

            this.Controls.Add(lblTitulo);
            this.Controls.Add(dgvVariantes);
            this.Controls.Add(btnAceptar);
            this.Controls.Add(btnCancelar);
        }

        private void CargarVariantes()
        {
            using (var context = new AppDbContext())
            {
                // The list is fully loaded before the context is disposed, so the bound entities
                // can still be read after the using block ends.
                _variantes = context.VariantesArticulo.Where(v => v.ProductoId == _productoId).ToList();
                dgvVariantes.DataSource = _variantes;
            }
        }

        private void ConfirmarSeleccion()
        {
            if (dgvVariantes.SelectedRows.Count > 0)
            {
                // The grid is bound directly to the entity list, so DataBoundItem gives back the
                // VarianteArticulo object itself.
                var variante = dgvVariantes.SelectedRows[0].DataBoundItem as VarianteArticulo;
                
                // VALIDACIÓN: No permitir seleccionar si el stock es 0
                if (variante.Stock <= 0)
                {
                    MessageBox.Show("Esta variante se encuentra sin stock.", "Stock Agotado", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // This is set only after the stock check passes, so an OK result never carries a
                // variant with no stock.
                VarianteSeleccionada = variante;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
