/*
 * Shows this machine's hardware identifier from LicenseService so the user can copy and send it,
 * then passes the typed key to LicenseService.ActivateLicense. A successful activation sets
 * LicenseActivated and closes with DialogResult.OK; the exit button closes with Cancel, so the
 * caller can check either value after the dialog returns.
 */
using System;
using System.Windows.Forms;
using PrivaNo.Services;

namespace PrivaNo.Forms
{
    public partial class FormActivacion : Form
    {
        private LicenseService _licenseService;
        
        /// <summary>
        /// Becomes true only after ActivateLicense reports success, just before the form closes
        /// with OK.
        /// </summary>
        public bool LicenseActivated { get; private set; } = false;
        
        public FormActivacion()
        {
            InitializeComponent();
            PrivaNo.Helpers.FormIconHelper.ApplyIcon(this);
            _licenseService = new LicenseService();
            
            // Mostrar Hardware ID
            txtHardwareId.Text = _licenseService.GetHardwareId();
        }
        
        private void btnCopiar_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtHardwareId.Text);
            MessageBox.Show("Hardware ID copiado al portapapeles.\n\nEnvíelo al proveedor para obtener su licencia.", 
                "Copiado", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        
        private void btnActivar_Click(object sender, EventArgs e)
        {
            // Trimming drops spaces or a trailing newline pasted into the multiline box; a box
            // holding only whitespace becomes empty and is rejected below.
            string key = txtLicencia.Text.Trim();
            
            if (string.IsNullOrEmpty(key))
            {
                MessageBox.Show("Ingrese la clave de licencia.", "Clave Requerida", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            // The service's message is shown in both branches; on failure the form stays open so
            // the user can correct the key and retry.
            var (success, message) = _licenseService.ActivateLicense(key);
            
            if (success)
            {
                MessageBox.Show(message, "Activación Exitosa", MessageBoxButtons.OK, MessageBoxIcon.Information);
                LicenseActivated = true;
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(message, "Error de Activación", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        
        private void btnSalir_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
