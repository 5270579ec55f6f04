/*
 * Collects a client's hardware ID, licensee name, license tier and expiry date, requires the two
 * text fields to be non-blank, and passes all four to LicenseService.GenerateLicenseKey, showing
 * the returned key in a read-only box. The copy button puts that key on the clipboard and does
 * nothing while the box is empty.
 */
using PrivaNo.Helpers;

namespace PrivaNo.Forms
{
    public partial class FormGenerarLicencia : Form
    {
        public FormGenerarLicencia()
        {
            InitializeComponent();
            FormIconHelper.ApplyIcon(this);
            
            // Expiry defaults to one year after the moment the form opens; the user can change it
            // before generating.
            dtpExpiracion.Value = DateTime.Now.AddYears(1);
        }

        private void btnGenerar_Click(object sender, EventArgs e)
        {
            // Trimming makes input of only spaces count as empty, so it fails the checks below.
            string hardwareId = txtHardwareIdCliente.Text.Trim();
            string licenciadoA = txtLicenciadoA.Text.Trim();
            
            if (string.IsNullOrEmpty(hardwareId))
            {
                MessageBox.Show("Ingrese el Hardware ID del cliente.", "Datos Requeridos", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            if (string.IsNullOrEmpty(licenciadoA))
            {
                MessageBox.Show("Ingrese el nombre del cliente.", "Datos Requeridos", 
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            
            // cmbTipo is a DropDownList with index 0 preselected, so "Standard" is only a fallback
            // when nothing is selected.
            string tipo = cmbTipo.SelectedItem?.ToString() ?? "Standard";
            DateTime expiracion = dtpExpiracion.Value;
            
            try
            {
                string licencia = Services.LicenseService.GenerateLicenseKey(
                    hardwareId, licenciadoA, expiracion, tipo);
                
                txtLicenciaGenerada.Text = licencia;
                
                MessageBox.Show($"Licencia generada correctamente.\n\n" +
                    $"Envíe esta clave al cliente.", 
                    "Licencia Generada", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // On failure the result box keeps whatever key it showed before.
                MessageBox.Show($"Error al generar licencia:\n\n{ex.Message}\n\n{ex.StackTrace}", 
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnCopiar_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtLicenciaGenerada.Text))
            {
                Clipboard.SetText(txtLicenciaGenerada.Text);
                MessageBox.Show("Clave copiada al portapapeles.", "Copiado", 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
