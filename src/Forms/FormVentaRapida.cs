/*
 * Collects one quick-sale line: a category from a fixed list, a quantity and a unit price. On
 * Agregar with a price above zero, the control values are copied into Categoria, Precio and
 * Cantidad and the dialog closes with OK. The caller should read those properties only after OK.
 * Cancelar closes with Cancel and leaves the defaults: Precio 0, Categoria empty, Cantidad 1. The
 * price field takes focus when the form loads and selects its whole text on entry or click, so
 * typing a number replaces the shown value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public class FormVentaRapida : Form
    {
        private ComboBox cmbCategoria = null!;
        private NumericUpDown numPrecio = null!;
        private NumericUpDown numCantidad = null!;
        private Button btnAceptar = null!;
        private Button btnCancelar = null!;

        /// <summary>
        /// Set only in BtnAceptar_Click; until then these keep their initializer values.
        /// </summary>
        public decimal Precio { get; private set; }
        public string Categoria { get; private set; } = "";
        public decimal Cantidad { get; private set; } = 1;

        public FormVentaRapida()
        {
            InitializeComponents();
            FormIconHelper.ApplyIcon(this);
        }

        private void InitializeComponents()
        {
            this.Text = "Venta Rápida";
            this.Size = new Size(350, 250);
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.White;

            // Título
            Label lblTitulo = new Label
            {
                Text = "⚡ Venta Rápida",
                Font = new Font("Segoe UI", 14F, FontStyle.Bold),
                ForeColor = Color.FromArgb(0, 122, 204),
                Location = new Point(20, 15),
                AutoSize = true
            };
            this.Controls.Add(lblTitulo);

            // Categoría
            Label lblCategoria = new Label
            {
                Text = "Categoría:",
                Font = new Font("Segoe UI", 10F),
                Location = new Point(20, 55),
                AutoSize = true
            };
            this.Controls.Add(lblCategoria);

            // DropDownList lets the user pick only the listed entries, and SelectedIndex 0 starts
            // the dialog on the first one.
            cmbCategoria = new ComboBox
            {
                Location = new Point(20, 75),
                Size = new Size(290, 25),
                DropDownStyle = ComboBoxStyle.DropDownList,
                Font = new Font("Segoe UI", 10F)
            };
            cmbCategoria.Items.AddRange(new string[] { "Golosinas", "Otros" });
            cmbCategoria.SelectedIndex = 0;
            this.Controls.Add(cmbCategoria);

            // Cantidad
            Label lblCantidad = new Label
            {
                Text = "Cantidad:",
                Font = new Font("Segoe UI", 10F),
                Location = new Point(20, 110),
                AutoSize = true
            };
            this.Controls.Add(lblCantidad);

            // With DecimalPlaces left at zero, the quantity shows as a whole number between 1 and
            // 9999.
            numCantidad = new NumericUpDown
            {
                Location = new Point(20, 130),
                Size = new Size(100, 25),
                Minimum = 1,
                Maximum = 9999,
                Value = 1,
                Font = new Font("Segoe UI", 10F)
            };
            this.Controls.Add(numCantidad);

            // Precio Unitario
            Label lblPrecio = new Label
            {
                Text = "Precio Unitario:",
                Font = new Font("Segoe UI", 10F),
                Location = new Point(140, 110),
                AutoSize = true
            };
            this.Controls.Add(lblPrecio);

            // The range allows 0, which is also the starting value, but BtnAceptar_Click refuses
            // any price that is not above 0. A price must therefore be entered before the dialog
            // can return OK.
            numPrecio = new NumericUpDown
            {
                Location = new Point(140, 130),
                Size = new Size(170, 25),
                Minimum = 0,
                Maximum = 9999999,
                Value = 0,
                DecimalPlaces = 2,
                Font = new Font("Segoe UI", 10F)
            };
            this.Controls.Add(numPrecio);

            // Select All text al ganar foco
            numPrecio.Enter += (s, e) => { numPrecio.Select(0, numPrecio.Text.Length); };
            // A click places the caret after Enter has already run, so MouseUp repeats the
            // selection. Either way, typing 150 replaces 0.00 instead of being inserted into it.
            numPrecio.MouseUp += (s, e) => { numPrecio.Select(0, numPrecio.Text.Length); };

            // Botones
            btnAceptar = new Button
            {
                Text = "Agregar",
                Location = new Point(120, 170),
                Size = new Size(90, 35),
                BackColor = Color.FromArgb(0, 122, 204),
                ForeColor = Color.White,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 10F)
            };
            // Zero width removes the outline that FlatStyle.Flat draws around the button.
            btnAceptar.FlatAppearance.BorderSize = 0;
            btnAceptar.Click += BtnAceptar_Click;
            this.Controls.Add(btnAceptar);

            btnCancelar = new Button
            {
                Text = "Cancelar",
                Location = new Point(220, 170),
                Size = new Size(90, 35),
                BackColor = Color.Silver,
                ForeColor = Color.Black,
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 10F)
            };
            btnCancelar.FlatAppearance.BorderSize = 0;
            btnCancelar.Click += (s, e) => { this.DialogResult = DialogResult.Cancel; this.Close(); };
            this.Controls.Add(btnCancelar);

            // Focus goes to the price on Load because the price is the one field that has no
            // usable default.
            this.Load += (s, e) => { numPrecio.Focus(); };
        }

        private void BtnAceptar_Click(object? sender, EventArgs e)
        {
            // Accepting with the starting value of 0 ends here, and focus goes back to the price
            // so it can be corrected.
            if (numPrecio.Value <= 0)
            {
                MessageBox.Show("Ingrese un precio válido.", "Aviso", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                numPrecio.Focus();
                return;
            }

            // The fallback to Otros applies only when no item is selected.
            Categoria = cmbCategoria.SelectedItem?.ToString() ?? "Otros";
            Precio = numPrecio.Value;
            // The values are stored as entered, so 3 units at 150.00 give Cantidad 3 and Precio
            // 150.00. Any line total is computed by the caller.
            Cantidad = numCantidad.Value;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
