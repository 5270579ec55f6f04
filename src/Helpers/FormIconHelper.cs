using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PrivaNo.Helpers
{
    /// <summary>
    /// Helper para aplicar íconos profesionales a los formularios
    /// </summary>
    public static class FormIconHelper
    {
        /// <summary>
        /// Cached after the first successful load, so app.ico is read from disk at most once.
        /// Failed loads are not cached, so they are retried each time.
        /// </summary>
        private static Icon? _appIcon;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Obtiene el ícono de la aplicación desde app.ico
        /// </summary>
        private static Icon? GetAppIcon()
        {
            // Once cached, the same Icon instance is shared by every form that uses it.
            if (_appIcon != null) return _appIcon;

            try
            {
                // Intentar cargar desde app.ico en el directorio de la aplicación
                string iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "app.ico");
                // When running from a bin\<config>\<tfm> build folder, three levels up reaches the
                // folder holding the project file.
                if (!System.IO.File.Exists(iconPath))
                {
                    // Si no existe en BaseDirectory, buscar en el directorio del proyecto
                    iconPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "app.ico");
                }
                if (System.IO.File.Exists(iconPath))
                {
                    _appIcon = new Icon(iconPath);
                    return _appIcon;
                }
            }
            catch { }

            // Falls back to the stock application icon when neither path exists or loading throws.
            return SystemIcons.Application;
        }

        /// <summary>
        /// Obtiene un ícono del sistema shell32.dll por índice
        /// </summary>
        private static Icon? GetShellIcon(int index)
        {
            try
            {
                // Each call extracts a fresh handle; nothing here is cached. Icon indexes refer to
                // whatever shell32.dll is installed on the machine.
                IntPtr hIcon = ExtractIcon(IntPtr.Zero, "shell32.dll", index);
                if (hIcon != IntPtr.Zero)
                {
                    // FromHandle does not own the handle, so the icon is cloned first. That clone
                    // keeps its own copy, which lets the native handle be destroyed right after.
                    Icon? icon = System.Drawing.Icon.FromHandle(hIcon).Clone() as Icon;
                    DestroyIcon(hIcon);
                    return icon;
                }
            }
            catch { }

            return SystemIcons.Application;
        }

        /// <summary>
        /// Aplica el ícono de la aplicación a un formulario
        /// </summary>
        public static void ApplyIcon(Form form)
        {
            // Forms are matched by lowercase type name, so renaming a form class silently moves it
            // to the default icon.
            if (form == null) return;

            // Mapeo de formularios a íconos del sistema
            string formName = form.GetType().Name.ToLower();
            
            form.Icon = formName switch
            {
                // Ventana principal - usa app.ico directamente
                "form1" => GetAppIcon(),
                
                // Login - usa app.ico
                "formlogin" => GetAppIcon(),
                
                // Formularios principales
                "formdashboard" => GetShellIcon(144), // Hogar/Casa
                "formproductos" => GetShellIcon(166), // Caja de productos
                "formdetalleproducto" => GetShellIcon(166), // Productos
                "formclientes" => GetShellIcon(160), // Persona/Cliente
                "formdetallecliente" => GetShellIcon(160), // Persona/Cliente
                "formseleccionarcliente" => GetShellIcon(160), // Persona/Cliente
                "formventas" => GetShellIcon(169), // Carrito de compras
                "formcobro" => GetShellIcon(168), // Dinero/Pago
                "formaperturacaja" => GetShellIcon(127), // Carpeta abierta
                "formcierrecaja" => GetShellIcon(146), // Carpeta cerrada/documento
                "formmovimientoscaja" => GetShellIcon(120), // Documentos/Lista
                "formconfig" => GetShellIcon(167), // Engranaje
                "formconfigafip" => GetShellIcon(167), // Engranaje
                "forminstructivosafip" => GetShellIcon(154), // Libro de ayuda
                "formfacturacionarca" => GetShellIcon(70), // Documentos
                "formgenerarfactura" => GetShellIcon(70), // Documentos
                "formconsultarcomprobantes" => GetShellIcon(134), // Lupa
                "formreportes" => GetShellIcon(144), // Gráfico
                "formusuarios" => GetShellIcon(161), // Personas
                "formproveedores" => GetShellIcon(172), // Camión
                "formproveedor" => GetShellIcon(172), // Camión
                "formreabastecer" => GetShellIcon(196), // Caja con cinta
                "formcategoria" => GetShellIcon(126), // Etiqueta
                "formcuentacorriente" => GetShellIcon(165), // Alcancía
                "formetiquetas" => GetShellIcon(263), // Etiqueta/impresora
                "formcantidad" => GetShellIcon(137), // Personas editar
                _ => GetAppIcon() // Por defecto usar app.ico
            };
        }
    }
}
