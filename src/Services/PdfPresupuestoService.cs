/*
 * Builds a customer quote PDF in the user's Documents folder and returns its path. The business
 * name, address, CUIT and phone are first read from the first Configuraciones row, with defaults
 * when there is none, and the database context is closed before any PDF work starts. The layout is
 * a header with business and quote data, a shaded customer box, an item table, a total row and
 * fixed conditions text. ItemPresupuesto supplies each table row and derives its subtotal, and the
 * grand total is the sum of those subtotals.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Geom;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Layout.Borders;
using PrivaNo.Data;
using PrivaNo.Core.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrivaNo.Services
{
    /// <summary>
    /// A quote line as shown in the table; string fields default to empty so the table cells never
    /// receive null from a freshly built instance.
    /// </summary>
    public class ItemPresupuesto
    {
        public string Codigo { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public decimal Cantidad { get; set; }
        public decimal PrecioUnitario { get; set; }
        /// <summary>
        /// Recomputed on each read, never stored: 3 × 12.50 gives 37.50.
        /// </summary>
        public decimal Subtotal => Cantidad * PrecioUnitario;
    }

    public class PdfPresupuestoService
    {
        public string GenerarPresupuestoPdf(string nombreCliente, List<ItemPresupuesto> items, int validezDias)
        {
            // The same second-resolution timestamp names the file and serves as the quote number,
            // so two calls in the same second target the same path.
            string timestamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            string nombreArchivo = $"Presupuesto_{timestamp}.pdf";
            string rutaArchivo = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), nombreArchivo);

            // Obtener datos del negocio desde BD
            string nombreNegocio = "Mi Negocio";
            string direccion = "";
            string cuit = "";
            string telefono = "";

            using (var db = new AppDbContext())
            {
                // Only the first row is read; any further rows are ignored.
                var config = db.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    nombreNegocio = config.NombreNegocio ?? "Mi Negocio";
                    direccion = config.Direccion ?? "";
                    cuit = config.Cuit ?? "";
                    telefono = config.Telefono ?? "";
                }
            }

            // Sum over an empty list is 0, so a quote with no items prints a total of $ 0.00.
            decimal totalGeneral = items.Sum(i => i.Subtotal);
            // Validity is counted from the current moment: validezDias = 15 prints a date 15 days
            // ahead; a negative value prints a past date.
            DateTime validezHasta = DateTime.Now.AddDays(validezDias);

            using (var writer = new PdfWriter(rutaArchivo))
            {
                using (var pdf = new PdfDocument(writer))
                {
                    // No page size is passed, so the PdfDocument's default page size applies.
                    var document = new Document(pdf);

                    PdfFont fontBold = PdfFontFactory.CreateFont(StandardFonts.HELVETICA_BOLD);
                    PdfFont fontNormal = PdfFontFactory.CreateFont(StandardFonts.HELVETICA);

                    var cellDatosNegocio = new Cell()
                        .SetBorder(Border.NO_BORDER)
                        .Add(new Paragraph(nombreNegocio).SetFont(fontBold).SetFontSize(16))
                        .Add(new Paragraph(direccion).SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph($"Tel: {telefono}").SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph($"CUIT: {cuit}").SetFont(fontNormal).SetFontSize(10));

                    var cellDatosPresupuesto = new Cell()
                        .SetBorder(Border.NO_BORDER)
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph($"PRESUPUESTO")
                            .SetFont(fontBold).SetFontSize(18).SetFontColor(ColorConstants.BLUE))
                        .Add(new Paragraph($"Nº {timestamp}").SetFont(fontBold).SetFontSize(12))
                        .Add(new Paragraph($"Fecha: {DateTime.Now:dd/MM/yyyy}").SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph($"Válido hasta: {validezHasta:dd/MM/yyyy}")
                            .SetFont(fontNormal).SetFontSize(10).SetFontColor(ColorConstants.RED));

                    // Equal weights 2 and 2 split the header into two 50% halves, business data
                    // left, quote data right.
                    var headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 2, 2 }))
                        .UseAllAvailableWidth()
                        .AddCell(cellDatosNegocio)
                        .AddCell(cellDatosPresupuesto);

                    document.Add(headerTable);
                    document.Add(new Paragraph("\n"));

                    // A single-column full-width table is used as a shaded, padded box around the
                    // customer name.
                    var tableCliente = new Table(UnitValue.CreatePercentArray(new float[] { 1 }))
                        .UseAllAvailableWidth()
                        .AddCell(new Cell()
                            .SetBackgroundColor(ColorConstants.LIGHT_GRAY)
                            .SetPadding(10)
                            .Add(new Paragraph("CLIENTE")
                                .SetFont(fontBold).SetFontSize(11))
                            .Add(new Paragraph(nombreCliente)
                                .SetFont(fontNormal).SetFontSize(12))
                        );
                    document.Add(tableCliente);
                    document.Add(new Paragraph("\n"));

                    // Weights 2,5,1,2,2 sum to 12: the description gets 5/12 ≈ 41.7%, quantity
                    // 1/12 ≈ 8.3%, and code, unit price and subtotal about 16.7% each.
                    var table = new Table(UnitValue.CreatePercentArray(new float[] { 2, 5, 1, 2, 2 }))
                        .UseAllAvailableWidth();

                    foreach (var header in new[] { "Código", "Descripción", "Cant.", "P. Unit.", "Subtotal" })
                    {
                        table.AddHeaderCell(new Cell()
                            .SetBackgroundColor(ColorConstants.DARK_GRAY)
                            .Add(new Paragraph(header).SetFont(fontBold).SetFontColor(ColorConstants.WHITE).SetFontSize(10)));
                    }

                    foreach (var item in items)
                    {
                        // Five cells per item in header order keep each row aligned with its
                        // column.
                        table.AddCell(new Cell().Add(new Paragraph(item.Codigo).SetFontSize(10)));
                        table.AddCell(new Cell().Add(new Paragraph(item.Descripcion).SetFontSize(10)));
                        // Cantidad has no format string, so the decimal prints with its stored
                        // scale: 2.50m shows as "2.50", 2m as "2".
                        table.AddCell(new Cell().Add(new Paragraph(item.Cantidad.ToString()).SetFontSize(10).SetTextAlignment(TextAlignment.CENTER)));
                        // N2 uses the current culture's group and decimal separators with two
                        // decimals, e.g. 1234.5 prints "1,234.50" under en-US.
                        table.AddCell(new Cell().Add(new Paragraph($"$ {item.PrecioUnitario:N2}").SetFontSize(10).SetTextAlignment(TextAlignment.RIGHT)));
                        table.AddCell(new Cell().Add(new Paragraph($"$ {item.Subtotal:N2}").SetFontSize(10).SetTextAlignment(TextAlignment.RIGHT)));
                    }

                    document.Add(table);
                    document.Add(new Paragraph("\n"));

                    // Weights 4 and 1 give the label 80% of the width and the amount 20%, placing
                    // the total under the right-hand columns.
                    var footerTable = new Table(UnitValue.CreatePercentArray(new float[] { 4, 1 })).UseAllAvailableWidth();
                    footerTable.AddCell(new Cell()
                        .SetBorder(Border.NO_BORDER)
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph("TOTAL:").SetFont(fontBold).SetFontSize(16)));

                    footerTable.AddCell(new Cell()
                        .SetBorder(Border.NO_BORDER)
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph($"$ {totalGeneral:N2}")
                            .SetFont(fontBold).SetFontSize(16).SetFontColor(ColorConstants.BLUE)));

                    document.Add(footerTable);

                    document.Add(new Paragraph("\n\n"));

                    document.Add(new Paragraph("CONDICIONES:").SetFont(fontBold).SetFontSize(10));
                    // The stated validity repeats validezDias, so it always matches the date
                    // computed for the header.
                    document.Add(new Paragraph($"• Este presupuesto tiene una validez de {validezDias} días a partir de la fecha de emisión.")
                        .SetFont(fontNormal).SetFontSize(9));
                    document.Add(new Paragraph("• Los precios están sujetos a modificaciones sin previo aviso.")
                        .SetFont(fontNormal).SetFontSize(9));
                    document.Add(new Paragraph("• Este documento no es una factura ni comprobante fiscal.")
                        .SetFont(fontNormal).SetFontSize(9).SetFontColor(ColorConstants.GRAY));

                    // Closing the document writes out the remaining layout; the returned path
                    // refers to a complete file only after this and the enclosing disposals.
                    document.Close();
                }
            }

            return rutaArchivo;
        }
    }
}
