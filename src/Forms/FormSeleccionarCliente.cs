/*
 * Shows a modal dialog that lists clients from a database context the form keeps open for its
 * whole lifetime, and lets the user search and pick one. Each change to the search text runs the
 * query again and rebinds the grid. A double-click or Enter on a row looks that client up again by
 * Id, sets DialogResult to OK and closes the form. Callers read ClienteSeleccionado afterwards; it
 * stays null if the dialog closes any other way.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Core.Entities;
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public class FormSeleccionarCliente : Form
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose, so both the search and the later
        /// Find in Seleccionar use this one context.
        /// </summary>
        private AppDbContext _context;
        private IContainer components;
        private TextBox txtBuscar;
        private DataGridView gridClientes;
        private Panel panelTop;
        private Label lblTitulo;
        public Cliente ClienteSeleccionado { get; private set; }
        public int? ClienteIdSeleccionado => ClienteSeleccionado?.Id;

        public FormSeleccionarCliente()
        {
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            _context = new AppDbContext();
            CargarClientes();
            
            // These handlers are attached after the first load, so the unfiltered list shown at
            // startup does not trigger a second query.
            txtBuscar.TextChanged += (s, e) => CargarClientes(txtBuscar.Text);
            gridClientes.DoubleClick += (s, e) => Seleccionar();
            gridClientes.KeyDown += (s, e) => { if(e.KeyCode == Keys.Enter) { Seleccionar(); e.SuppressKeyPress=true; } };
            
            this.Load += (s, e) => txtBuscar.Focus();
        }

        private void CargarClientes(string filtro = "")
        {
            var query = _context.Clientes.AsQueryable();
            if(!string.IsNullOrWhiteSpace(filtro))
            {
                // Only the name column is lowercased in the query, so the document column is
                // compared with the lowercased filter as stored.
                filtro = filtro.ToLower();
                query = query.Where(c => c.Nombre.ToLower().Contains(filtro) || c.Documento.Contains(filtro));
            }
            
            // The grid binds to an anonymous projection rather than to entities, so Seleccionar
            // has to read the Id cell and load the client again.
            var data = query.Select(c => new { c.Id, c.Nombre, c.Documento, c.TipoResponsabilidad }).ToList();
            gridClientes.DataSource = data;
            // The Id column is hidden but still bound, because Seleccionar reads its cell value.
            if (gridClientes.Columns["Id"] != null) gridClientes.Columns["Id"].Visible = false;
        }

        private void Seleccionar()
        {
            // With no selected row, the dialog stays open and nothing is set.
            if(gridClientes.SelectedRows.Count > 0)
            {
                var id = (int)gridClientes.SelectedRows[0].Cells["Id"].Value;
                ClienteSeleccionado = _context.Clientes.Find(id);
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Disposing the form also releases the context it owns.
            if (disposing) _context?.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            txtBuscar = new TextBox();
            gridClientes = new DataGridView();
            panelTop = new Panel();
            lblTitulo = new Label();
            ((ISupportInitialize)gridClientes).BeginInit();
            panelTop.SuspendLayout();
            this.SuspendLayout();

            panelTop.Dock = DockStyle.Top;
            panelTop.Height = 80;
            panelTop.BackColor = Color.FromArgb(0, 122, 204);
            panelTop.Controls.Add(lblTitulo);
            panelTop.Controls.Add(txtBuscar);

            lblTitulo.Text = "SELECCIONAR CLIENTE";
            lblTitulo.Font = new Font("Segoe UI", 12, FontStyle.Bold);
            lblTitulo.ForeColor = Color.White;
            lblTitulo.Location = new Point(20, 10);
            lblTitulo.AutoSize = true;

            txtBuscar.Font = new Font("Segoe UI", 12);
            txtBuscar.Location = new Point(20, 40);
            txtBuscar.Size = new Size(400, 30);
            txtBuscar.PlaceholderText = "Buscar por Nombre o DNI... (Enter para seleccionar)";

            gridClientes.Dock = DockStyle.Fill;
            gridClientes.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            gridClientes.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridClientes.MultiSelect = false;
            gridClientes.ReadOnly = true;
            gridClientes.RowHeadersVisible = false;
            gridClientes.BackgroundColor = Color.White;
            gridClientes.AllowUserToAddRows = false;

            this.Controls.Add(gridClientes);
            this.Controls.Add(panelTop);
            this.Size = new Size(600, 400);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Búsqueda de Clientes";

            panelTop.ResumeLayout(false);
            panelTop.PerformLayout();
            ((ISupportInitialize)gridClientes).EndInit();
            this.ResumeLayout(false);
        }
    }
}
