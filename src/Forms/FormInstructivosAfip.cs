/*
 * Shows a fixed, read-only text guide for setting up AFIP production invoicing.
 */
using PrivaNo.Helpers;

namespace PrivaNo.Forms;

public class FormInstructivosAfip : Form
{
    public FormInstructivosAfip()
    {
        InitializeComponent();
        FormIconHelper.ApplyIcon(this);
    }

    private void InitializeComponent()
    {
        this.Text = "Guía de Configuración AFIP Producción";
        this.Size = new Size(600, 500);
        this.StartPosition = FormStartPosition.CenterScreen;

        var txtContenido = new RichTextBox
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            Text = "PASOS PARA CONFIGURAR AFIP EN PRODUCCIÓN\r\n\r\n" +
                   "1. Generar Clave Privada y CSR (Pedido de Certificado)\r\n" +
                   "   - Utilizar OpenSSL o la herramienta XCA.\r\n" +
                   "   - Generar clave privada (Private Key).\r\n" +
                   "   - Generar CSR (Certificate Signing Request) usando la clave privada.\r\n" +
                   "   - CN (Common Name) debe ser 'servicio_facturacion'.\r\n\r\n" +
                   "2. Obtener Certificado en AFIP (CRT)\r\n" +
                   "   - Ingresar a AFIP con Clave Fiscal.\r\n" +
                   "   - Ir al servicio 'Administración de Certificados Digitales'.\r\n" +
                   "   - Seleccionar el Alias de la empresa.\r\n" +
                   "   - Agregar nuevo alias si no existe.\r\n" +
                   "   - Subir el archivo CSR generado.\r\n" +
                   "   - Descargar el archivo .crt (Certificado Digital).\r\n\r\n" +
                   "3. Asociar Servicio de Facturación\r\n" +
                   "   - Ir al servicio 'Administrador de Relaciones de Clave Fiscal'.\r\n" +
                   "   - Seleccionar 'Nueva Relación'.\r\n" +
                   "   - Buscar servicio: AFIP -> WebServices -> Facturación Electrónica.\r\n" +
                   "   - Asociar el Computador Fiscal (Alias creado en paso anterior) con el servicio.\r\n\r\n" +
                   "4. Crear Punto de Venta\r\n" +
                   "   - Ir al servicio 'Administración de Puntos de Venta y Domicilios'.\r\n" +
                   "   - Crear nuevo Punto de Venta para 'Factura Electrónica - Web Service'.\r\n" +
                   "   - Anotar el número (ej: 0002).\r\n\r\n" +
                   "5. Configurar en PrivaNo\r\n" +
                   "   - Copiar el Certificado (.crt) y la Clave Privada generada a una carpeta segura.\r\n" +
                   "   - En esta pantalla de Configuración:\r\n" +
                   "     * Tildar 'Producción'.\r\n" +
                   "     * Ingresar el CUIT.\r\n" +
                   "     * Seleccionar el Certificado y la Key (o el PFX si se combinó).\r\n" +
                   "     * Ingresar el Punto de Venta creado.\r\n" +
                   "   - Guardar Configuración.\r\n\r\n" +
                   "NOTA: Si utiliza un proveedor de servicios (API intermedia), siga los pasos de su proveedor para obtener el AccessToken directamente."
        };
        
        this.Controls.Add(txtContenido);
    }
}
