/*
 * Builds a PDF sheet of product labels laid out in a grid and returns the path it wrote.
 * GenerarEtiquetasPdf converts the configured millimetre sizes to points and picks the page size
 * and column count. It then adds one table cell per requested copy, so a product with Cantidad 3
 * yields three identical cells. CreateLabelCell fills each cell with the name, a barcode and the
 * price text. GenerarEtiquetaProducto wraps a single product in a list and uses default settings.
 */
using iText.Barcodes;
using iText.Kernel.Colors;
using iText.Kernel.Font;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Borders;
using iText.Layout.Element;
using iText.Layout.Properties;
using PrivaNo.Core.Entities;
using PrivaNo.Core.Models;
using HorizontalAlignment = iText.Layout.Properties.HorizontalAlignment;
using Image = iText.Layout.Element.Image;

namespace PrivaNo.Services
{
    public class LabelService
    {
        // 1 milímetro = 2.83465 puntos (points)
        private const float MM_TO_POINTS = 2.83465f;

        /// <summary>
        /// Genera un archivo PDF con etiquetas a partir de una lista de productos y sus cantidades.
        /// </summary>
        public string GenerarEtiquetasPdf(List<(Producto Producto, int Cantidad)> productos, LabelPrintConfig config, string? outputPath = null)
        {
            // With no path given, the file goes to the user's Documents folder under a name
            // stamped to the second, and that chosen path is what the method returns.
            if (string.IsNullOrEmpty(outputPath))
            {
                string fileName = $"Etiquetas_{DateTime.Now:yyyyMMdd_HHmmss}.pdf";
                outputPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName);
            }

            float labelWidthPoints = config.LabelWidthMm * MM_TO_POINTS;
            float labelHeightPoints = config.LabelHeightMm * MM_TO_POINTS;
            float marginPoints = config.PageMarginMm * MM_TO_POINTS;

            // Tamaño de página
            PageSize pageSize = config.PageSizeName switch
            {
                "Letter" => PageSize.LETTER,
                "Oficio" => PageSize.LEGAL,
                _ => PageSize.A4
            };

            // Width left between the left and right page margins.
            float availableWidth = pageSize.GetWidth() - (marginPoints * 2);
            // A positive LabelsPerRow wins. Otherwise the count is how many whole labels fit,
            // truncated: on A4 (595 points wide) with 5 mm margins and 50 mm labels, 566.65 /
            // 141.73 is about 3.998, giving 3 columns.
            int columns = config.LabelsPerRow > 0 ? config.LabelsPerRow : (int)(availableWidth / labelWidthPoints);
            // Covers labels wider than the usable width, where the division gives 0.
            if (columns < 1) columns = 1;

            using (PdfWriter writer = new PdfWriter(outputPath))
            {
                using (PdfDocument pdf = new PdfDocument(writer))
                {
                    pdf.SetDefaultPageSize(pageSize);
                    Document document = new Document(pdf);
                    document.SetMargins(marginPoints, marginPoints, marginPoints, marginPoints);

                    // Standard PDF fonts are created once and shared by every label cell.
                    PdfFont boldFont = PdfFontFactory.CreateFont("Helvetica-Bold");
                    PdfFont regularFont = PdfFontFactory.CreateFont("Helvetica");

                    Table table = CreateTable(columns);
                    // Counts cells placed in the current row so the final row can be padded; the
                    // table itself wraps rows by its column count.
                    int currentCol = 0;

                    foreach (var item in productos)
                    {
                        Producto prod = item.Producto;
                        // A Cantidad of zero or less adds nothing for that product.
                        for (int i = 0; i < item.Cantidad; i++)
                        {
                            // Each copy gets its own cell and its own barcode, since
                            // CreateLabelCell builds them from scratch every time.
                            Cell labelCell = CreateLabelCell(pdf, prod, labelWidthPoints, labelHeightPoints, boldFont, regularFont, config);
                            table.AddCell(labelCell);

                            currentCol++;
                            if (currentCol >= columns)
                            {
                                currentCol = 0;
                            }
                        }
                    }

                    // Si la última fila quedó incompleta, rellenar con celdas vacías para mantener la cuadrícula
                    if (currentCol > 0)
                    {
                        // Pads up to a full row: with 3 columns and 7 labels, currentCol ends at
                        // 1, so two borderless cells of label height are added.
                        for (; currentCol < columns; currentCol++)
                        {
                            table.AddCell(new Cell().SetBorder(Border.NO_BORDER).SetHeight(labelHeightPoints));
                        }
                    }

                    // The whole table goes in at once, after every cell has been added.
                    document.Add(table);
                    // Closing the document finishes writing the file; the using blocks then
                    // dispose the PDF document and the writer.
                    document.Close();
                }
            }

            return outputPath;
        }

        /// <summary>
        /// Builds a table with equal relative column widths that is stretched across the space
        /// between the margins; each label cell also sets its own width and height.
        /// </summary>
        private Table CreateTable(int columns)
        {
            float[] widths = new float[columns];
            for (int i = 0; i < columns; i++)
            {
                widths[i] = 1f; // Porcentaje relativo igual para todas las columnas
            }
            return new Table(UnitValue.CreatePercentArray(widths)).UseAllAvailableWidth();
        }

        /// <summary>
        /// Builds one dashed-border label cell that stacks, top to bottom, the product name, a Code
        /// 128 barcode with its text, and a price line chosen from config and the product's
        /// promotion fields.
        /// </summary>
        private Cell CreateLabelCell(PdfDocument pdf, Producto producto, float width, float height, PdfFont boldFont, PdfFont regularFont, LabelPrintConfig config)
        {
            Cell cell = new Cell()
                .SetWidth(width)
                .SetHeight(height)
                .SetPadding(2f)
                .SetBorder(new DashedBorder(0.5f))
                .SetTextAlignment(TextAlignment.CENTER)
                .SetVerticalAlignment(VerticalAlignment.MIDDLE);

            // Calcular tamaños de fuente en base al tamaño de la etiqueta
            float titleFontSize = height < 60 ? 8 : 10;
            // Labels under 60 points tall, about 21 mm, get the smaller title and price sizes.
            float priceFontSize = height < 60 ? 12 : 14;

            // 1. Nombre del Producto (Título)
            string nombre = producto.Nombre ?? "Sin Nombre";
            // Names longer than maxChars are cut and end in "...", so the result is exactly
            // maxChars long: a 25-character name on a label 100 points or wider keeps its first 19
            // characters plus the dots, 22 in all.
            int maxChars = 22;
            if (width < 100) maxChars = 18;
            if (nombre.Length > maxChars) nombre = nombre.Substring(0, maxChars - 3) + "...";

            Paragraph titleParagraph = new Paragraph(nombre)
                .SetFont(boldFont)
                .SetFontSize(titleFontSize)
                .SetMarginBottom(1f)
                .SetTextAlignment(TextAlignment.CENTER);
            cell.Add(titleParagraph);

            // 2. Código de Barras / Artículo Numérico
            try
            {
                // A null Codigo falls back to the product Id as text, so the barcode always has a
                // value.
                string barcodeVal = producto.Codigo ?? producto.Id.ToString();
                
                Barcode128 barcode = new Barcode128(pdf);
                barcode.SetCode(barcodeVal);
                barcode.SetCodeType(Barcode128.CODE128);
                barcode.SetFont(null); // Evita renderizar el texto generado por iText abajo para tener control total

                // The barcode is drawn as a vector form object inside an image element, so it can
                // be scaled to fit the label.
                Image barcodeImage = new Image(barcode.CreateFormXObject(pdf));
                
                // Ajustar dimensiones del código de barras dinámicamente
                float barcodeWidth = width - 10f;
                // Leaves 10 points of width for padding and border; the height is 35% of the label
                // height, e.g. 35 points on a 100-point label.
                barcodeImage.SetWidth(barcodeWidth);
                barcodeImage.SetHeight(height * 0.35f);
                barcodeImage.SetHorizontalAlignment(HorizontalAlignment.CENTER);

                cell.Add(barcodeImage);

                // Texto del código numérico debajo
                Paragraph codeParagraph = new Paragraph(barcodeVal)
                    .SetFont(regularFont)
                    .SetFontSize(6f)
                    .SetMarginTop(0f)
                    .SetTextAlignment(TextAlignment.CENTER);
                cell.Add(codeParagraph);
            }
            catch
            {
                // If any barcode step throws, the label shows only the product code in brackets in
                // place of the barcode and its text, and the rest of the label is still built.
                Paragraph errorPara = new Paragraph($"[{producto.Codigo}]")
                    .SetFont(regularFont)
                    .SetFontSize(8)
                    .SetTextAlignment(TextAlignment.CENTER);
                cell.Add(errorPara);
            }

            // 3. Precio del Producto
            bool esFormatoOferta = config != null && config.FormatoOferta;
            bool showRegularPrice = config == null || config.MostrarPrecio;
            bool showPromoBlock = false;
            string precioStr = $"$ {producto.PrecioVenta:N2}";
            float priceFontOverride = priceFontSize;

            // Offer text replaces the sale price string only in offer format; outside it, the
            // price line is always PrecioVenta.
            if (esFormatoOferta)
            {
                // Priorizar la Promoción por Cantidad sobre la Oferta Simple si ambas están
                if (producto.TienePromocionCantidad && producto.CantidadPromocion > 0)
                {
                    // A blank unit or "Unidad" in any letter case prints as "u."; any other unit
                    // is printed as stored.
                    string unidad = string.IsNullOrWhiteSpace(producto.UnidadMedida) || producto.UnidadMedida.Equals("Unidad", StringComparison.OrdinalIgnoreCase) ? "u." : producto.UnidadMedida;
                    
                    // A fixed-price promotion needs a positive DatoPromocion, read as the price
                    // for the whole quantity; otherwise a value above 0 and up to 100 is taken as
                    // a percentage.
                    if (producto.TipoPromocion == "PrecioFijo" && producto.DatoPromocion > 0)
                    {
                        // LLEVÁ 2 u. POR $ 1500.00 (Normal: $ 800.00)
                        precioStr = $"LLEVÁ {producto.CantidadPromocion:0.##} {unidad} POR $ {producto.DatoPromocion:N2}\n(Normal: $ {producto.PrecioVenta:N2})";
                        // The two-line promo text uses a size 4 points smaller: 10 on tall labels
                        // and 8 on short ones.
                        priceFontOverride = priceFontSize - 4;
                        if (priceFontOverride < 6) priceFontOverride = 6;
                        showPromoBlock = true;
                    }
                    else if (producto.DatoPromocion > 0 && producto.DatoPromocion <= 100)
                    {
                        // LLEVÁ 2 u. CON 50% OFF (Normal: $ 800.00)
                        precioStr = $"LLEVÁ {producto.CantidadPromocion:0.##} {unidad} CON {producto.DatoPromocion}% OFF\n(Normal: $ {producto.PrecioVenta:N2})";
                        priceFontOverride = priceFontSize - 4;
                        if (priceFontOverride < 6) priceFontOverride = 6;
                        showPromoBlock = true;
                    }
                }
                else if (producto.OfertaActiva && producto.PrecioOferta > 0)
                {
                    // Reached only when no quantity promotion is set; a quantity promotion whose
                    // DatoPromocion fits neither rule above leaves the regular price text in
                    // place.
                    precioStr = $"OFERTA: $ {producto.PrecioOferta:N2}";
                    priceFontOverride = priceFontSize - 1;
                    showPromoBlock = true;
                }
            }

            // Offer text prints even when MostrarPrecio is off; with neither, the label carries no
            // price line.
            if (showPromoBlock || showRegularPrice)
            {
                Paragraph priceParagraph = new Paragraph(precioStr)
                    .SetFont(boldFont)
                    .SetFontSize(priceFontOverride)
                    .SetMarginTop(1f)
                    .SetTextAlignment(TextAlignment.CENTER);
                cell.Add(priceParagraph);
            }

            return cell;
        }

        /// <summary>
        /// Generación rápida de etiquetas para un producto específico
        /// </summary>
        public string GenerarEtiquetaProducto(Producto producto, int cantidad = 1, string? outputPath = null)
        {
            // Uses LabelPrintConfig's default values for label size, page and price options.
            var config = new LabelPrintConfig();
            var lista = new List<(Producto, int)> { (producto, cantidad) };
            return GenerarEtiquetasPdf(lista, config, outputPath);
        }
    }
}
