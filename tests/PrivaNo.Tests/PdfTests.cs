/*
 * Checks that each PDF generator writes the expected text, and for the invoice and label sheet the
 * expected images, by reading the produced file back with PdfPig. A helper stores business details
 * in the profile's configuration row so that generated headers can carry them. Read joins the
 * words of every page and counts images per page, and other test classes reuse it. The class is in
 * the "Profile" xUnit collection, so it never runs in parallel with other classes in that
 * collection. Files that tests write outside the profile folder are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Models;
using PrivaNo.Data;
using PrivaNo.Services;
using UglyToad.PdfPig;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class PdfTests
    {
        /// <summary>
        /// Creates the profile before opening the context, then fills the first configuration row
        /// with the name, address, tax id and phone that later assertions look for. EnsureCreated
        /// builds the schema if it is missing, and First throws if no configuration row exists, so
        /// a seeded row is required. The caller owns and disposes the returned profile.
        /// </summary>
        private static TestProfile NewProfileWithBusiness()
        {
            var profile = new TestProfile();
            using var db = new AppDbContext();
            db.Database.EnsureCreated();
            var config = db.Configuraciones.First();
            config.NombreNegocio = "Almacén Don Pepe";
            config.Direccion = "San Martín 123";
            config.Cuit = "20-11111111-2";
            config.Telefono = "351-5550000";
            db.SaveChanges();
            return profile;
        }

        /// <summary>Words of every page, and the number of images on each page.</summary>
        internal static (string Text, int[] Images) Read(string path)
        {
            // Opened in a using block so the file handle is released before a caller's finally
            // block deletes the file.
            using var pdf = PdfDocument.Open(path);
            var pages = pdf.GetPages().ToList();
            // Words are joined with single spaces, so a multi-word phrase matches only when PdfPig
            // extracts its words in that order.
            return (string.Join(" ", pages.SelectMany(p => p.GetWords()).Select(w => w.Text)),
                    pages.Select(p => p.GetImages().Count()).ToArray());
        }

        [Fact]
        public void IdentificationTicket_HoldsBusinessAndHardwareId()
        {
            using var profile = NewProfileWithBusiness();
            // The ticket goes to the desktop: point it into the profile.
            Directory.CreateDirectory(Path.Combine(profile.Root, "config"));
            File.WriteAllText(Path.Combine(profile.Root, "config", "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{profile.Root}/Desktop\"\n");
            Directory.CreateDirectory(Path.Combine(profile.Root, "Desktop"));

            // The ticket method takes no path, so the desktop redirection above decides where the
            // file is written.
            string path = new PdfTicketService().GenerarTicketIdentificacionPdf();

            // The path must fall under the profile root, which proves the redirected desktop was
            // used rather than the real one; no cleanup is needed there.
            Assert.StartsWith(profile.Root, path);
            string text = Read(path).Text;
            Assert.Contains("NEGOCIO: Almacén Don Pepe", text);
            Assert.Contains("CUIT: 20-11111111-2", text);
            // The ticket must embed exactly the string that the license service computes on this
            // machine.
            Assert.Contains(new LicenseService().GetHardwareId(), text);
        }

        [Fact]
        public void Invoice_HoldsNumberCaeAndAmounts_WithBarcode()
        {
            using var profile = NewProfileWithBusiness();
            // Arguments are the number, CAE, CAE expiry as yyyyMMdd, total 1210, letter "A",
            // customer name and customer tax id. The number is padded to eight digits (42 becomes
            // 00000042), and the expiry is printed as 31/01/2025.
            string path = new PdfBillingService().GenerarFacturaPdf(42, "74123456789012", "20250131", 1210, "A", "Cliente SA", "30-22222222-3");
            try
            {
                var (text, images) = Read(path);
                Assert.Contains("FACTURA A", text);
                Assert.Contains("Nº 00000042", text);
                Assert.Contains("Razón Social: Cliente SA", text);
                Assert.Contains("CAE: 74123456789012", text);
                Assert.Contains("Vto CAE: 31/01/2025", text);
                Assert.Contains("01000100001" + "74123456789012" + "20250131", text); // barcode: type 01 (A)
                // The total of 1210 is expected to split into 1000 net plus 210, which is 21% of
                // 1000. Amounts are formatted with N2 in the current culture, so the separators
                // match the generator's output.
                Assert.Contains($"$ {1000.0:N2}", text);
                Assert.Contains($"$ {210.0:N2}", text);
                Assert.Contains($"$ {1210.0:N2}", text);
                // Exactly one image across all pages: the barcode.
                Assert.Equal(1, images.Sum());
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void PurchaseOrder_HoldsSupplierAndItems()
        {
            using var profile = NewProfileWithBusiness();
            // Written inside the profile folder, so no explicit delete is needed.
            string path = Path.Combine(profile.Root, "orden.pdf");
            var proveedor = new Proveedor { Id = 7, Nombre = "Distribuidora Sur", CUIT = "30-33333333-4" };
            // Current stock 2 against a minimum of 10, with 12.5 units ordered; the decimal
            // quantity exercises culture formatting.
            var items = new List<OrdenItem>
            {
                new OrdenItem { Producto = new Producto { Codigo = "779001", Nombre = "Yerba 1kg", StockActual = 2, StockMinimo = 10 }, CantidadPedir = 12.5m }
            };

            new PdfOrderService().GenerarOrdenCompra(path, proveedor, items, "Almacén Don Pepe", "San Martín 123", "351-5550000");

            string text = Read(path).Text;
            Assert.Contains("ORDEN DE COMPRA", text);
            Assert.Contains("Razón Social: Distribuidora Sur", text);
            // The row must read code, name, current stock, minimum and quantity in that order. The
            // dot is swapped for the current decimal separator because the quantity is printed in
            // the current culture.
            Assert.Contains("779001 Yerba 1kg 2 10 12.5".Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), text);
        }

        [Fact]
        public void Quote_HoldsCustomerItemsAndTotal()
        {
            using var profile = NewProfileWithBusiness();
            var items = new List<ItemPresupuesto>
            {
                new ItemPresupuesto { Codigo = "A1", Descripcion = "Aceite 900ml", Cantidad = 3, PrecioUnitario = 12.5m },
                new ItemPresupuesto { Codigo = "B2", Descripcion = "Arroz 1kg", Cantidad = 1, PrecioUnitario = 100m }
            };

            // The last argument, 15, is the validity in days that appears in the closing text.
            string path = new PdfPresupuestoService().GenerarPresupuestoPdf("Juana Pérez", items, 15);
            try
            {
                string text = Read(path).Text;
                Assert.Contains("Almacén Don Pepe", text);
                Assert.Contains("Juana Pérez", text);
                Assert.Contains("Aceite 900ml", text);
                // Line subtotal is 3 × 12.5 = 37.5; the total adds the second line: 37.5 + 100 =
                // 137.5.
                Assert.Contains($"$ {37.5m:N2}", text);
                Assert.Contains($"TOTAL: $ {137.5m:N2}", text);
                Assert.Contains("validez de 15 días", text);
            }
            finally { File.Delete(path); }
        }

        [Fact]
        public void LabelSheet_ShowsNameBarsCodeAndPrice()
        {
            // Plain profile with no business data, because the label sheet prints only product
            // fields.
            using var profile = new TestProfile();
            string path = Path.Combine(profile.Root, "etiquetas.pdf");
            var producto = new Producto { Id = 5, Codigo = "7790001234567", Nombre = "Galletitas", PrecioVenta = 850m };

            // Two copies of the same product are requested.
            new LabelService().GenerarEtiquetasPdf(new List<(Producto, int)> { (producto, 2) }, new LabelPrintConfig(), path);

            var (text, images) = Read(path);
            // Spaces are removed so that a value PdfPig splits into several words, such as the
            // price, still matches as one string.
            text = text.Replace(" ", "");
            foreach (string shown in new[] { "Galletitas", "7790001234567", "$" + 850m.ToString("N2") })
                Assert.Equal(2, text.Split(new[] { shown }, StringSplitOptions.None).Length - 1);
            // A single page holding two images, one for each label's bars.
            Assert.Equal(new[] { 2 }, images); // the bars of each label
        }
    }
}
