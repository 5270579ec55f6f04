/*
 * Builds an invoice PDF for one sale and returns where it was saved. GenerarFacturaPdf reads the
 * business header from the first configuration row and derives net and VAT amounts from the gross
 * total. It then lays out, in order, a header table, a client box, a one-line items table, a
 * totals table, and a footer with the CAE data and a Code 128 barcode. The database context is
 * disposed before any PDF output starts, and the file is finished when the document closes.
 * FormatFecha turns an eight-character year-month-day string into day/month/year for the footer.
 */
using System;
using System.Linq;
using System.IO;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Barcodes;
using iText.Layout.Borders;
using iText.Layout.Properties;
using PrivaNo.Data;
using PrivaNo.Core.Entities;

namespace PrivaNo.Services
{
    /// <summary>
    /// Holds no fields, and every call opens its own database context and writer, so calls share
    /// nothing but the output folder.
    /// </summary>
    public class PdfBillingService
    {
        /// <summary>
        /// The gross total in importe is the single source for every amount shown. An empty
        /// clienteCuit prints as Consumidor Final, and an empty cae prints a not-valid warning
        /// instead of a barcode.
        /// </summary>
        public string GenerarFacturaPdf(long cbteNro, string cae, string vtoCae, double importe,
            string tipoFactura = "B", string clienteNombre = "Consumidor Final", string clienteCuit = "")
        {
            // Type and number alone name the file, so type B with number 42 gives
            // Factura_B_42.pdf, and a repeat call with the same pair targets the same path.
            string fileName = $"Factura_{tipoFactura}_{cbteNro}.pdf";
            // The file goes into the current user's Documents folder, and this full path is what
            // the method returns.
            string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);

            // Datos del negocio desde configuración
            string negocioNombre = "Mi Negocio";
            string negocioDireccion = "";
            string negocioCuit = "";
            string negocioTelefono = "";

            // The context is scoped to this block, so the database connection is released before
            // the PDF work starts.
            using (var db = new AppDbContext())
            {
                // Only the first configuration row is read. With no row, the defaults above stay,
                // and the header shows Mi Negocio with empty address, phone and CUIT.
                var config = db.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    // Each null column falls back separately, so a row with only a name still
                    // fills the header.
                    negocioNombre = config.NombreNegocio ?? "Mi Negocio";
                    negocioDireccion = config.Direccion ?? "";
                    negocioCuit = config.Cuit ?? "";
                    negocioTelefono = config.Telefono ?? "";
                }
            }

            // Calcular importes según tipo
            bool discriminaIva = tipoFactura != "C";
            // Any type other than exactly "C" splits out 21% VAT. A total of 121 gives a net of
            // 100.00, and a total of 100 gives 100 / 1.21 = 82.6446, rounded to 82.64.
            double importeNeto = discriminaIva ? Math.Round(importe / 1.21, 2) : importe;
            // VAT is taken as the remainder rather than as net times 0.21, so net plus VAT adds
            // back to the total shown: 100 - 82.64 = 17.36.
            double iva = discriminaIva ? Math.Round(importe - importeNeto, 2) : 0;

            using (var writer = new PdfWriter(filePath))
            {
                using (var pdf = new PdfDocument(writer))
                {
                    // Document is the layout layer over pdf, and elements added to it are placed
                    // top to bottom in the order of the Add calls below.
                    Document document = new Document(pdf);
                    // These are standard PDF font names, so no font file is read.
                    PdfFont fontBold = PdfFontFactory.CreateFont("Helvetica-Bold");
                    PdfFont fontNormal = PdfFontFactory.CreateFont("Helvetica");

                    // ═══════════════════════════════════════════════════════
                    // ENCABEZADO: Negocio + Letra Tipo + Número
                    // ═══════════════════════════════════════════════════════
                    Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 2, 1, 2 })).UseAllAvailableWidth();

                    // Columna 1: Datos del negocio
                    Cell negocioCell = new Cell().SetBorder(Border.NO_BORDER)
                        .Add(new Paragraph(negocioNombre).SetFont(fontBold).SetFontSize(14))
                        .Add(new Paragraph(negocioDireccion).SetFont(fontNormal).SetFontSize(9))
                        .Add(new Paragraph("Tel: " + negocioTelefono).SetFont(fontNormal).SetFontSize(9))
                        .Add(new Paragraph("CUIT: " + negocioCuit).SetFont(fontNormal).SetFontSize(9));

                    // Columna 2: Letra del tipo de factura (grande, centrada)
                    Cell letraCell = new Cell().SetBorder(new SolidBorder(1))
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetVerticalAlignment(VerticalAlignment.MIDDLE)
                        .Add(new Paragraph(tipoFactura).SetFont(fontBold).SetFontSize(28));

                    // Columna 3: Número de factura
                    Cell numeroCell = new Cell().SetBorder(Border.NO_BORDER)
                        .SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph("FACTURA " + tipoFactura).SetFont(fontBold).SetFontSize(12))
                        .Add(new Paragraph("Nº " + cbteNro.ToString("D8")).SetFont(fontBold).SetFontSize(12))
                        .Add(new Paragraph($"Fecha: {DateTime.Now:dd/MM/yyyy}").SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph("Punto de Venta: 0001").SetFont(fontNormal).SetFontSize(9));

                    // Cells fill the three columns left to right in a 2:1:2 width split: business
                    // data, the boxed type letter, then the number block. In that block the number
                    // is padded to eight digits, so 42 prints as 00000042.
                    headerTable.AddCell(negocioCell);
                    headerTable.AddCell(letraCell);
                    headerTable.AddCell(numeroCell);
                    document.Add(headerTable);

                    // An empty paragraph holding a newline serves as vertical spacing, and the
                    // same is done after each later section.
                    document.Add(new Paragraph("\n"));

                    // ═══════════════════════════════════════════════════════
                    // DATOS DEL CLIENTE
                    // ═══════════════════════════════════════════════════════
                    Table clienteTable = new Table(UnitValue.CreatePercentArray(new float[] { 1 })).UseAllAvailableWidth();
                    // The condition line in this box prints Responsable Inscripto only for type
                    // "A", and every other type prints Consumidor Final whatever clienteCuit
                    // holds.
                    Cell clienteCell = new Cell()
                        .SetBackgroundColor(ColorConstants.LIGHT_GRAY)
                        .SetPadding(8)
                        .Add(new Paragraph("DATOS DEL CLIENTE").SetFont(fontBold).SetFontSize(10))
                        .Add(new Paragraph("Razón Social: " + clienteNombre).SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph("CUIT/DNI: " + (string.IsNullOrEmpty(clienteCuit) ? "Consumidor Final" : clienteCuit)).SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph("Condición IVA: " + (tipoFactura == "A" ? "Responsable Inscripto" : "Consumidor Final")).SetFont(fontNormal).SetFontSize(10));
                    clienteTable.AddCell(clienteCell);
                    document.Add(clienteTable);

                    document.Add(new Paragraph("\n"));

                    // ═══════════════════════════════════════════════════════
                    // TABLA DE ITEMS
                    // ═══════════════════════════════════════════════════════
                    Table itemsTable = new Table(UnitValue.CreatePercentArray(new float[] { 4, 1, 1, 1 })).UseAllAvailableWidth();
                    // The four header cells share a dark band with white bold text and use the
                    // same 4:1:1:1 split, so the description takes four sevenths of the width.
                    itemsTable.AddHeaderCell(new Cell().SetBackgroundColor(ColorConstants.DARK_GRAY).Add(
                        new Paragraph("Descripción").SetFont(fontBold).SetFontColor(ColorConstants.WHITE)));
                    itemsTable.AddHeaderCell(new Cell().SetBackgroundColor(ColorConstants.DARK_GRAY).Add(
                        new Paragraph("Cant.").SetFont(fontBold).SetFontColor(ColorConstants.WHITE).SetTextAlignment(TextAlignment.CENTER)));
                    itemsTable.AddHeaderCell(new Cell().SetBackgroundColor(ColorConstants.DARK_GRAY).Add(
                        new Paragraph("P. Unit.").SetFont(fontBold).SetFontColor(ColorConstants.WHITE).SetTextAlignment(TextAlignment.RIGHT)));
                    itemsTable.AddHeaderCell(new Cell().SetBackgroundColor(ColorConstants.DARK_GRAY).Add(
                        new Paragraph("Subtotal").SetFont(fontBold).SetFontColor(ColorConstants.WHITE).SetTextAlignment(TextAlignment.RIGHT)));

                    // For types with VAT the line shows the net amount, so a total of 121 makes
                    // the item read 100.00 and the totals add 21.00 back. For type C it shows the
                    // full total.
                    double precioUnitario = discriminaIva ? importeNeto : importe;
                    itemsTable.AddCell(new Cell().Add(new Paragraph("Productos / Servicios Varios")));
                    // Quantity is fixed at 1, which is why the subtotal column repeats the unit
                    // price.
                    itemsTable.AddCell(new Cell().Add(new Paragraph("1").SetTextAlignment(TextAlignment.CENTER)));
                    itemsTable.AddCell(new Cell().Add(new Paragraph($"$ {precioUnitario:N2}").SetTextAlignment(TextAlignment.RIGHT)));
                    itemsTable.AddCell(new Cell().Add(new Paragraph($"$ {precioUnitario:N2}").SetTextAlignment(TextAlignment.RIGHT)));
                    document.Add(itemsTable);

                    document.Add(new Paragraph("\n"));

                    // ═══════════════════════════════════════════════════════
                    // TOTALES
                    // ═══════════════════════════════════════════════════════
                    Table totalesTable = new Table(UnitValue.CreatePercentArray(new float[] { 3, 1 })).UseAllAvailableWidth();
                    
                    // Only VAT-discriminating types get the net and VAT rows, so type C shows just
                    // the total.
                    if (discriminaIva)
                    {
                        totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                            .Add(new Paragraph("Subtotal Neto:").SetFont(fontNormal)));
                        totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                            .Add(new Paragraph($"$ {importeNeto:N2}").SetFont(fontNormal)));

                        totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                            .Add(new Paragraph("IVA 21%:").SetFont(fontNormal)));
                        totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                            .Add(new Paragraph($"$ {iva:N2}").SetFont(fontNormal)));
                    }

                    // The total prints the original importe, not a sum of the rounded parts.
                    totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph("TOTAL:").SetFont(fontBold).SetFontSize(14)));
                    totalesTable.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetTextAlignment(TextAlignment.RIGHT)
                        .Add(new Paragraph($"$ {importe:N2}").SetFont(fontBold).SetFontSize(14)));
                    document.Add(totalesTable);

                    document.Add(new Paragraph("\n\n"));

                    // ═══════════════════════════════════════════════════════
                    // CAE y Código de Barras
                    // ═══════════════════════════════════════════════════════
                    Table footerTable = new Table(UnitValue.CreatePercentArray(new float[] { 2, 1 })).UseAllAvailableWidth();

                    // FormatFecha is applied only to the printed expiry date, while the barcode
                    // below uses vtoCae unformatted.
                    Cell caeCell = new Cell().SetBorder(Border.NO_BORDER)
                        .Add(new Paragraph("COMPROBANTE AUTORIZADO").SetFont(fontBold).SetFontSize(10))
                        .Add(new Paragraph("CAE: " + cae).SetFont(fontNormal).SetFontSize(10))
                        .Add(new Paragraph("Vto CAE: " + FormatFecha(vtoCae)).SetFont(fontNormal).SetFontSize(10));
                    // The footer has two columns and each branch below adds exactly one cell, so
                    // the row is always complete.
                    footerTable.AddCell(caeCell);

                    if (!string.IsNullOrEmpty(cae))
                    {
                        // The barcode string joins the business CUIT, a two-digit code chosen by
                        // type, a fixed digit string, the CAE and the raw expiry. Type A gives 01,
                        // C gives 11 and any other type gives 06. With an empty CUIT the string
                        // simply starts at the type code.
                        try
                        {
                            // CUIT + tipo de comprobante (A 01, B 06, C 11) + código fijo + CAE + VtoCAE
                            string barcodeData = negocioCuit + (tipoFactura == "A" ? "01" : tipoFactura == "C" ? "11" : "06") + "000100001" + cae + vtoCae;
                            Barcode128 barcode = new Barcode128(pdf);
                            barcode.SetCode(barcodeData);
                            barcode.SetCodeType(Barcode128.CODE128);

                            // The barcode is drawn as a form XObject in this pdf and wrapped as an
                            // image so it can sit in a table cell 180 points wide.
                            iText.Layout.Element.Image barcodeImage = new iText.Layout.Element.Image(barcode.CreateFormXObject(pdf));
                            barcodeImage.SetWidth(180);

                            Cell barcodeCell = new Cell().SetBorder(Border.NO_BORDER).Add(barcodeImage);
                            footerTable.AddCell(barcodeCell);
                        }
                        catch
                        {
                            // Any exception while building the barcode is swallowed and replaced
                            // by a text cell, so the invoice PDF is still produced.
                            footerTable.AddCell(new Cell().SetBorder(Border.NO_BORDER)
                                .Add(new Paragraph("Error generando código")));
                        }
                    }
                    else
                    {
                        // Without a CAE the footer warns in red that the document is not valid,
                        // and the CAE lines to its left still print with empty values.
                        footerTable.AddCell(new Cell().SetBorder(Border.NO_BORDER)
                            .Add(new Paragraph("SIN CAE - NO VÁLIDO").SetFont(fontBold).SetFontColor(ColorConstants.RED)));
                    }

                    document.Add(footerTable);

                    // Closing the Document also closes the PdfDocument and its writer, which
                    // finishes the file before its path is returned.
                    document.Close();
                }
            }

            return filePath;
        }

        /// <summary>
        /// Expects text in yyyyMMdd form, and passes anything else through unchanged so the footer
        /// still prints it.
        /// </summary>
        private string FormatFecha(string fecha)
        {
            // Null or empty input, or any length other than 8, is returned as given.
            if (string.IsNullOrEmpty(fecha) || fecha.Length != 8) return fecha;
            // Characters 0 to 3 are taken as the year, 4 to 5 as the month and 6 to 7 as the day,
            // then rearranged as dd/MM/yyyy. The characters are not checked to be digits.
            return $"{fecha.Substring(6, 2)}/{fecha.Substring(4, 2)}/{fecha.Substring(0, 4)}";
        }
    }
}
