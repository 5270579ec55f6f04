namespace PrivaNo.Services;

using iText.Kernel.Pdf;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using System;
using System.IO;
using System.Linq;
using PrivaNo.Core.Entities;
using PrivaNo.Data;

/// <summary>
/// Servicio para generar tickets en formato PDF
/// 
/// RESPONSABILIDAD:
/// - Generar ticket de identificación de Base de Datos
/// - Mostrar datos del negocio
/// - Mostrar ID de identificación (Hardware ID)
/// - Guardar en escritorio del usuario
/// 
/// ARCHIVO OUTPUT: 
/// C:\Users\[usuario]\Desktop\Nexus_Ticket_ID_[HardwareID].pdf
/// 
/// LIBRERÍA: itext.kernel + itext.layout
/// </summary>
public class PdfTicketService
{
    /// <summary>
    /// Genera un PDF con el Ticket de Identificación de Base de Datos
    /// 
    /// CONTENIDO DEL PDF:
    /// ================================
    /// PRIVANO
    /// TICKET DE IDENTIFICACIÓN
    /// 
    /// NEGOCIO: [Nombre]
    /// Dirección: [Dirección]
    /// CUIT: [CUIT]
    /// Teléfono: [Teléfono]
    /// 
    /// ID DE IDENTIFICACIÓN DE BASE DE DATOS:
    /// [Hardware ID]
    /// 
    /// Instrucciones:
    /// 1. Conserve este archivo en un lugar seguro
    /// 2. Envíe este archivo a su proveedor de soporte
    /// 
    /// [Fecha y Hora de Generación]
    /// ================================
    /// </summary>
    /// <returns>Ruta completa del archivo generado, o null si hay error</returns>
    public string GenerarTicketIdentificacionPdf()
    {
        // Any failure (hardware ID lookup, database read, file write, font creation) is swallowed
        // here and reported only as a null return, so callers must null-check the path.
        try
        {
            // === OBTENER DATOS ===
            LicenseService licenseService = new LicenseService();
            // The ID keeps its dashes inside the PDF; only the file name strips them, so
            // "AB12-CD34" is shown as is but saved as Nexus_Ticket_ID_AB12CD34.pdf.
            string hardwareId = licenseService.GetHardwareId();
            
            // Generar nombre del archivo
            string nombreArchivo = $"Nexus_Ticket_ID_{hardwareId.Replace("-", "")}.pdf";
            
            // Ruta del escritorio
            string desktopPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), nombreArchivo);
            // A new profile may have no desktop folder yet (Mono names it without creating it).
            Directory.CreateDirectory(Path.GetDirectoryName(desktopPath));

            // === OBTENER DATOS DE NEGOCIO ===
            string nombreNegocio = "Mi Negocio";
            // These defaults are repeated in the null-coalescing fallbacks below; changing one
            // place without the other prints different text for a missing row and a null column.
            string direccion = "Sin Dirección";
            string cuit = "Sin CUIT";
            string telefono = "Sin Teléfono";

            // Only the first configuration row is used; with an empty table the four defaults
            // above stay in place.
            using (var db = new AppDbContext())
            {
                var config = db.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    // Each field falls back on its own, so a row with a name but a null CUIT still
                    // prints "Sin CUIT".
                    nombreNegocio = config.NombreNegocio ?? "Mi Negocio";
                    direccion = config.Direccion ?? "Sin Dirección";
                    cuit = config.Cuit ?? "Sin CUIT";
                    telefono = config.Telefono ?? "Sin Teléfono";
                }
            }

            // === CREAR DOCUMENTO PDF ===
            using (PdfWriter writer = new PdfWriter(desktopPath))
            {
                using (PdfDocument pdf = new PdfDocument(writer))
                {
                    Document document = new Document(pdf);

                    // === CREAR FUENTES ===
                    var boldFont = PdfFontFactory.CreateFont("Helvetica-Bold");
                    var regularFont = PdfFontFactory.CreateFont("Helvetica");
                    // A monospaced face keeps every character of the ID the same width, which
                    // makes it easier to copy by hand.
                    var monoFont = PdfFontFactory.CreateFont("Courier-Bold");

                    // === ENCABEZADO ===
                    document.Add(new Paragraph("PRIVANO")
                        .SetFont(boldFont)
                        .SetFontSize(24)
                        .SetTextAlignment(TextAlignment.CENTER)
                        .SetFontColor(ColorConstants.BLUE));

                    document.Add(new Paragraph("TICKET DE IDENTIFICACIÓN")
                        .SetFont(boldFont)
                        .SetFontSize(16)
                        .SetTextAlignment(TextAlignment.CENTER));

                    // An empty-line paragraph is used as vertical spacing; it adds a line, not a
                    // page break.
                    document.Add(new Paragraph("\n"));

                    // === TABLA DE INFORMACIÓN DEL NEGOCIO ===
                    var tableInfo = new Table(UnitValue.CreatePercentArray(new float[] { 1 }))
                        .UseAllAvailableWidth();

                    // Celda de fondo
                    var cellInfo = new Cell()
                        .SetBackgroundColor(ColorConstants.LIGHT_GRAY)
                        .SetPadding(10);

                    cellInfo.Add(new Paragraph($"NEGOCIO: {nombreNegocio}")
                        .SetFont(boldFont)
                        .SetFontSize(12));

                    cellInfo.Add(new Paragraph($"Dirección: {direccion}")
                        .SetFont(regularFont));

                    cellInfo.Add(new Paragraph($"CUIT: {cuit}")
                        .SetFont(regularFont));

                    cellInfo.Add(new Paragraph($"Teléfono: {telefono}")
                        .SetFont(regularFont));

                    tableInfo.AddCell(cellInfo);
                    document.Add(tableInfo);

                    document.Add(new Paragraph("\n\n"));

                    // === ID DE IDENTIFICACIÓN (GRANDE) ===
                    document.Add(new Paragraph("ID DE IDENTIFICACIÓN DE BASE DE DATOS")
                        .SetFont(boldFont)
                        .SetFontSize(14)
                        .SetTextAlignment(TextAlignment.CENTER));

                    document.Add(new Paragraph("(Hardware ID)")
                        .SetFont(regularFont)
                        .SetFontSize(10)
                        .SetTextAlignment(TextAlignment.CENTER));

                    document.Add(new Paragraph("\n"));

                    // Tabla para el ID destacado
                    var tableId = new Table(UnitValue.CreatePercentArray(new float[] { 1 }))
                        .UseAllAvailableWidth();

                    // The ID sits in its own bordered cell at 32 pt so it stands out as the value
                    // support needs; a long ID wraps inside the cell rather than being cut.
                    var cellId = new Cell()
                        .SetBorder(new iText.Layout.Borders.SolidBorder(2))
                        .SetPadding(20)
                        .SetTextAlignment(TextAlignment.CENTER);

                    cellId.Add(new Paragraph(hardwareId)
                        .SetFont(monoFont)
                        .SetFontSize(32)
                        .SetFontColor(ColorConstants.DARK_GRAY));

                    tableId.AddCell(cellId);
                    document.Add(tableId);

                    document.Add(new Paragraph("\n\n"));

                    // === INSTRUCCIONES ===
                    document.Add(new Paragraph("INSTRUCCIONES:")
                        .SetFont(boldFont)
                        .SetFontSize(12));

                    document.Add(new Paragraph("1. Conserve este archivo en un lugar seguro.")
                        .SetFont(regularFont));
                    
                    document.Add(new Paragraph("2. Envíe este archivo a su proveedor de soporte para registrar su base de datos en el servidor de backups.")
                        .SetFont(regularFont));

                    document.Add(new Paragraph("\n"));

                    // === FECHA Y PIE DE PÁGINA ===
                    document.Add(new Paragraph($"Fecha de Generación: {DateTime.Now:dd/MM/yyyy HH:mm:ss}")
                        .SetFont(regularFont)
                        .SetFontSize(10)
                        .SetFontColor(ColorConstants.GRAY));

                    document.Close();
                }
            }

            // A slip with the same hardware ID overwrites the earlier file, since the name depends
            // only on the ID.
            return desktopPath;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
