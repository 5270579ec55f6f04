/*
 * Lists clients from AppDbContext in a read-only grid, filtered by an active flag and a search
 * text, and opens dialogs to create, edit or view the account of the selected client. The
 * constructor wires every filter control to LoadClientes, which rebuilds the query, binds a
 * projection and then calls StyleGrid to hide the Id and Activo columns and tint inactive rows.
 * Edit, state change and account all read the hidden Id cell of the first selected row, so the
 * projection must keep both Id and Activo. One context lives for the whole form, so entities it
 * loads stay tracked between loads.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Core.Entities;

namespace PrivaNo.Forms
{
    public partial class FormClientes : Form
    {
        /// <summary>
        /// Shared by LoadClientes and BtnCambiarEstado_Click; because Find can return an instance
        /// already tracked here, the state toggle reloads it first.
        /// </summary>
        private AppDbContext _context;

        public FormClientes()
        {
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            _context = new AppDbContext();

            // Eventos conectados a controles del Designer
            this.btnNuevo.Click += BtnNuevo_Click;
            this.btnEditar.Click += BtnEditar_Click;
            this.btnEstado.Click += BtnEstado_Click;
            // Button, every keystroke and the checkbox all re-run the full database query with the
            // current text.
            this.btnBuscar.Click += (s, e) => LoadClientes(txtBuscar.Text);
            this.txtBuscar.TextChanged += (s, e) => LoadClientes(txtBuscar.Text);
            this.chkMostrarInactivos.CheckedChanged += (s, e) => LoadClientes(txtBuscar.Text);
            // Mono builds the columns again when the window is shown, dropping the styling.
            this.gridClientes.DataBindingComplete += (s, e) => StyleGrid();

            // The first load uses an empty search, so with the checkbox unchecked it shows every
            // active client.
            LoadClientes("");
        }

        /// <summary>
        /// Filters compose: the Activo filter applies unless the checkbox is checked, then the
        /// search narrows further. Example: "ANA" becomes "ana" and matches Nombre "Ana Pérez" once
        /// lowercased; Documento is compared against the lowered term as is.
        /// </summary>
        private void LoadClientes(string busqueda = "")
        {
            try
            {
                IQueryable<Cliente> query = _context.Clientes.AsQueryable();

                if (!chkMostrarInactivos.Checked)
                {
                    query = query.Where(c => c.Activo);
                }

                if (!string.IsNullOrWhiteSpace(busqueda))
                {
                    var term = busqueda.ToLower();
                    query = query.Where(c => c.Nombre.ToLower().Contains(term) || 
                                             c.Documento.Contains(term) ||
                                             c.Email.ToLower().Contains(term));
                }

                // The anonymous property names become the column names that StyleGrid and the
                // click handlers look up.
                var lista = query.Select(c => new {
                    c.Id,
                    c.Nombre,
                    c.Documento,
                    c.TipoResponsabilidad,
                    c.Telefono,
                    c.Email,
                    c.Activo
                }).ToList();

                gridClientes.DataSource = lista;
                // Styling runs here and again on DataBindingComplete, so it must stay safe to
                // apply twice.
                StyleGrid();
            }
            catch (Exception ex)
            {
                // On failure the grid keeps whatever it showed before.
                MessageBox.Show("Error al cargar clientes: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the key and flag columns, then applies the dark theme to headers, rows and lines.
        /// </summary>
        private void StyleGrid()
        {
            if (gridClientes.Columns["Id"] != null) gridClientes.Columns["Id"].Visible = false;
            // Mantengo lógica de "Activo" en memoria pero ocultamos para "ordenar" la UI visualmente, no eliminamos todo.
            if (gridClientes.Columns["Activo"] != null) gridClientes.Columns["Activo"].Visible = false;

            // MODERN STYLE: Dark Mode & Clean
            gridClientes.EnableHeadersVisualStyles = false;
            
            // Header
            gridClientes.ColumnHeadersDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(30, 30, 46);
            gridClientes.ColumnHeadersDefaultCellStyle.ForeColor = System.Drawing.Color.White;
            gridClientes.ColumnHeadersDefaultCellStyle.Font = new System.Drawing.Font("Segoe UI Semibold", 10F, System.Drawing.FontStyle.Bold);
            gridClientes.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            gridClientes.ColumnHeadersHeight = 40;

            // Rows
            gridClientes.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(40, 40, 60);
            gridClientes.DefaultCellStyle.ForeColor = System.Drawing.Color.WhiteSmoke;
            gridClientes.DefaultCellStyle.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold);
            gridClientes.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(0, 122, 204); // Highlight
            gridClientes.DefaultCellStyle.SelectionForeColor = System.Drawing.Color.White;
            gridClientes.RowTemplate.Height = 35;

            // Alternating Rows
            gridClientes.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(40, 40, 60);
            gridClientes.AlternatingRowsDefaultCellStyle.ForeColor = System.Drawing.Color.WhiteSmoke;
            
            // Grid Lines (Minimalist)
            gridClientes.CellBorderStyle = DataGridViewCellBorderStyle.SingleHorizontal;
            gridClientes.GridColor = System.Drawing.Color.FromArgb(60, 60, 80);
            gridClientes.BackgroundColor = System.Drawing.Color.FromArgb(40, 40, 60);

            // Indicar visualmente inactivos
            foreach (DataGridViewRow row in gridClientes.Rows)
            {
                // Inactive rows only exist when the checkbox is checked; the null check guards the
                // cast to bool.
                if (row.Cells["Activo"].Value != null && !(bool)row.Cells["Activo"].Value)
                {
                    row.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(80, 40, 40);
                    row.DefaultCellStyle.ForeColor = System.Drawing.Color.LightCoral;
                    row.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.FromArgb(120, 60, 60);
                }
            }
        }

        private void BtnNuevo_Click(object sender, EventArgs e)
        {
            // A null id opens the detail form for a new client; the list reloads only when it
            // returns OK, keeping the current search.
            using var f = new FormDetalleCliente(null);
            if (f.ShowDialog() == DialogResult.OK) LoadClientes(txtBuscar.Text);
        }

        private void BtnEditar_Click(object sender, EventArgs e)
        {
            if (gridClientes.SelectedRows.Count > 0)
            {
                // MultiSelect is off with full-row selection, so at most one row is selected and
                // index 0 is that row.
                int id = (int)gridClientes.SelectedRows[0].Cells["Id"].Value;
                using var f = new FormDetalleCliente(id);
                if (f.ShowDialog() == DialogResult.OK) LoadClientes(txtBuscar.Text);
            }
            else
            {
                MessageBox.Show("Seleccione un cliente para editar.", "Información", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        
        private void BtnEstado_Click(object sender, EventArgs e)
        {
             BtnCambiarEstado_Click(sender, e);
        }

        private void BtnCuentaCorriente_Click(object? sender, EventArgs e)
        {
            // The account dialog opens even with no selection, receiving null.
            int? selectedId = null;
            if (gridClientes.SelectedRows.Count > 0)
            {
                selectedId = (int)gridClientes.SelectedRows[0].Cells["Id"].Value;
            }

            using var f = new FormCuentaCorriente(selectedId);
            f.ShowDialog();
        }

        private void BtnCambiarEstado_Click(object sender, EventArgs e)
        {
            if (gridClientes.SelectedRows.Count > 0)
            {
                try
                {
                    int id = (int)gridClientes.SelectedRows[0].Cells["Id"].Value;
                    var c = _context.Clientes.Find(id);
                    
                    if (c != null)
                    {
                         // Re-reads the row from the database so nuevoEstado comes from the stored
                         // value, not from an unsaved change left by an earlier failed save.
                         // Example: stored Activo true gives nuevoEstado false and the prompt
                         // "DESACTIVAR".
                         _context.Entry(c).Reload(); // drops a state a failed save left here
                         bool nuevoEstado = !c.Activo;
                         string mensaje = nuevoEstado ? "ACTIVAR" : "DESACTIVAR";
                         
                         if (MessageBox.Show($"¿Desea {mensaje} al cliente '{c.Nombre}'?", "Confirmar", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                         {
                             c.Activo = nuevoEstado;
                             // If this throws, the catch shows the error and Activo stays modified
                             // in the tracker until the next Reload.
                             _context.SaveChanges();
                             LoadClientes(txtBuscar.Text);
                         }
                    }
                }
                catch(Exception ex) { MessageBox.Show("Error al cambiar estado: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            }
        }
    }
}
