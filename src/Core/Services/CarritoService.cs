/*
 * Keeps one process-wide cart of sale lines in a BindingList and mirrors it to a JSON file beside
 * the executable. The constructor restores saved lines first and only then attaches the change
 * handler. After that, every add, remove or reset of the list rewrites the whole file, so bound
 * controls and the backup share one list through Instance.
 */
using PrivaNo.Core.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Windows.Forms;

namespace PrivaNo.Core.Services
{
    public class CarritoService
    {
        private static CarritoService _instance;
        private const string FILE_NAME = "carrito_backup.json";
        private string _filePath;
        private bool _isLoading = false;

        /// <summary>
        /// Created lazily on first access, which is also when the backup file is read.
        /// </summary>
        public static CarritoService Instance => _instance ?? (_instance = new CarritoService());

        public BindingList<VentaDetalle> Items { get; private set; }

        private CarritoService()
        {
            _filePath = Path.Combine(Application.StartupPath, FILE_NAME);

            Items = new BindingList<VentaDetalle>();
            // Runs before the handler below is attached, so restored lines are not written back to
            // the file they came from.
            LoadCart();
            // Auto-save on changes
            Items.ListChanged += (s, e) =>
            {
                // Skipped while loading is in progress, so restoring lines does not trigger one
                // save per added item.
                if (!_isLoading) SaveCart();
            };
        }

        private void LoadCart()
        {
            if (!File.Exists(_filePath)) return;

            try
            {
                _isLoading = true;
                var json = File.ReadAllText(_filePath);
                if (!string.IsNullOrWhiteSpace(json))
                {
                    var items = JsonSerializer.Deserialize<List<VentaDetalle>>(json);
                    if (items != null)
                    {
                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // A read or parse failure leaves an empty cart instead of a partly restored one.
                Items.Clear();
            }
            finally
            {
                _isLoading = false;
            }
        }

        private void SaveCart()
        {
            try
            {
                var json = JsonSerializer.Serialize(Items, new JsonSerializerOptions { WriteIndented = true });
                File.WriteAllText(_filePath, json);
            }
            catch
            {
                // Fail silently, don't crash app on save error
            }
        }

        public void LimpiarCarrito()
        {
            Items.Clear();
            // Clear already raises a Reset that saves; this writes the empty list once more.
            SaveCart();
        }
    }
}
