/*
 * Saves one Venta as JSON in a PrivaNo folder under the user's roaming application data, so an
 * in-progress sale can be written, read back and discarded. SaveCart creates the folder if needed
 * and overwrites the file. LoadCart returns null when the file is missing, blank or unreadable,
 * and ClearCart deletes it. Save and load errors are shown in a message box instead of being
 * thrown. Nothing is kept in memory between calls.
 */
using System;
using System.IO;
using System.Text.Json;
using PrivaNo.Core.Entities;

namespace PrivaNo.Core.Services
{
    public class CartService
    {
        private readonly string _filePath;
        private readonly string _directoryPath;

        public CartService()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            _directoryPath = Path.Combine(appData, "PrivaNo");
            // The path is fixed here; the folder itself is only created on the first save.
            _filePath = Path.Combine(_directoryPath, "current_cart.json");
        }

        public void SaveCart(Venta venta)
        {
            try
            {
                if (!Directory.Exists(_directoryPath))
                {
                    Directory.CreateDirectory(_directoryPath);
                }

                // Configurar opciones para evitar ciclos y formato
                var options = new JsonSerializerOptions
                {
                    WriteIndented = true,
                    ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles
                };

                // IgnoreCycles writes null in place of a reference back to an object already being
                // written, such as a line pointing back to its sale, instead of failing with a
                // cycle error.
                string json = JsonSerializer.Serialize(venta, options);
                File.WriteAllText(_filePath, json);
            }
            catch (Exception ex)
            {
                // The caller gets no signal that the file was not written; only the message box
                // shows it.
                System.Windows.Forms.MessageBox.Show($"Error guardando carrito: {ex.Message}", "Debug CartService", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public Venta? LoadCart()
        {
            try
            {
                if (!File.Exists(_filePath))
                {
                    return null;
                }

                string json = File.ReadAllText(_filePath);
                // A blank file is treated the same as a missing one.
                if (string.IsNullOrWhiteSpace(json)) return null;

                var options = new JsonSerializerOptions
                {
                    ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles
                };

                return JsonSerializer.Deserialize<Venta>(json, options);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Error cargando carrito: {ex.Message}", "Debug CartService", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                // Read or parse errors return null, so callers see the same result as when there
                // is no saved cart.
                return null;
            }
        }

        public void ClearCart()
        {
            try
            {
                // Nothing happens when there is no file; a delete that fails is ignored.
                if (File.Exists(_filePath))
                {
                    File.Delete(_filePath);
                }
            }
            catch
            {
                // Ignorar si no se puede borrar (ej: bloqueado)
            }
        }
    }
}
