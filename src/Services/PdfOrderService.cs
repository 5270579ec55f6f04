/*
 * Lays out a one-page-style A4 purchase order with iText and writes it to a caller-given path: a
 * two-column header with the shop's details and the order title, date and number, then the
 * supplier's details, a five-column table with one row per item, and two signature blocks. The
 * whole document is built in a single pass inside GenerarOrdenCompra. OrdenItem pairs a product
 * with the quantity to order and is the row source for that table.
 */
using iText.Kernel.Pdf;
using iText.Kernel.Geom;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using iText.Kernel.Font;
using iText.Kernel.Colors;
using iText.Layout.Borders;
using System;
using System.Collections.Generic;
using PrivaNo.Core.Entities;

namespace PrivaNo.Services
{
    public class PdfOrderService
    {
        /// <summary>
        /// Items are written in list order; nombreComercio, every item and every item.Producto must
        /// be non-null, since ToUpper and the property reads throw on null.
        /// </summary>
        public void GenerarOrdenCompra(string dest, Proveedor proveedor, List<OrdenItem> items, string nombreComercio, string direccionComercio, string telefonoComercio)
        {
            // The file at dest is created or overwritten here; an exception later in the method
            // still closes the writer and its file (using).
            using PdfWriter writer = new PdfWriter(dest);
            using PdfDocument pdf = new PdfDocument(writer);
            // The Document is not in a using block; the explicit Close at the end flushes the
            // layout, and only then do the enclosing usings dispose the PdfDocument and writer.
            Document document = new Document(pdf, PageSize.A4);
            document.SetMargins(30, 30, 30, 30);

            PdfFont fontBold = PdfFontFactory.CreateFont("Helvetica-Bold");
            PdfFont fontNormal = PdfFontFactory.CreateFont("Helvetica");

            // --- CABECERA ---
            Table headerTable = new Table(UnitValue.CreatePercentArray(new float[] { 1, 1 })).UseAllAvailableWidth();
            headerTable.SetBorder(Border.NO_BORDER);

            Cell comercioCell = new Cell()
                .Add(new Paragraph(nombreComercio.ToUpper()).SetFont(fontBold).SetFontSize(18).SetFontColor(ColorConstants.DARK_GRAY))
                .SetBorder(Border.NO_BORDER);
            comercioCell.Add(new Paragraph(direccionComercio + "\n" + telefonoComercio).SetFont(fontNormal).SetFontSize(10).SetFontColor(ColorConstants.GRAY));

            Cell titleCell = new Cell()
                .Add(new Paragraph("ORDEN DE COMPRA")
                    .SetFont(fontBold).SetFontSize(20).SetFontColor(new DeviceRgb(0, 122, 204))
                    .SetTextAlignment(TextAlignment.RIGHT))
                .SetBorder(Border.NO_BORDER);
            // The order number is today's date as yyyyMMdd, a hyphen and the supplier Id, so two
            // orders for the same supplier on the same day print the same number.
            titleCell.Add(new Paragraph($"Fecha: {DateTime.Now:dd/MM/yyyy}\nNro: {DateTime.Now:yyyyMMdd}-{proveedor.Id}")
                .SetFont(fontNormal).SetFontSize(10).SetTextAlignment(TextAlignment.RIGHT));

            headerTable.AddCell(comercioCell);
            headerTable.AddCell(titleCell);
            document.Add(headerTable);
            document.Add(new Paragraph("\n"));

            // --- DATOS PROVEEDOR ---
            document.Add(new Paragraph("DATOS DEL PROVEEDOR").SetFont(fontBold).SetFontSize(12).SetFontColor(new DeviceRgb(0, 122, 204)));
            // CUIT, phone and email fall back to "-" when null; Nombre has no fallback and prints
            // empty.
            document.Add(new Paragraph($"Razón Social: {proveedor.Nombre}\nCUIT: {proveedor.CUIT ?? "-"}\nTeléfono: {proveedor.Telefono ?? "-"}\nEmail: {proveedor.Email ?? "-"}")
                .SetFont(fontNormal).SetFontSize(10));

            document.Add(new Paragraph("\n"));

            // --- TABLA ---
            Table table = new Table(UnitValue.CreatePercentArray(new float[] { 1, 4, 1, 1, 1 })).UseAllAvailableWidth();

            string[] headers = { "COD", "DESCRIPCION", "STOCK ACTUAL", "STOCK MIN", "CANT. PEDIR" };
            foreach (var h in headers)
            {
                // Header cells are repeated at the top of each page if the table spans pages.
                table.AddHeaderCell(new Cell()
                    .Add(new Paragraph(h))
                    .SetBackgroundColor(new DeviceRgb(30, 30, 46))
                    .SetFontColor(ColorConstants.WHITE)
                    .SetFont(fontBold)
                    .SetFontSize(9)
                    .SetTextAlignment(TextAlignment.CENTER)
                    .SetPadding(5));
            }

            foreach (var item in items)
            {
                // Each item adds exactly five cells in header order; a different count would shift
                // every following row.
                table.AddCell(new Cell().Add(new Paragraph(item.Producto.Codigo ?? "-")).SetFont(fontNormal).SetFontSize(9).SetTextAlignment(TextAlignment.CENTER));
                table.AddCell(new Cell().Add(new Paragraph(item.Producto.Nombre)).SetFont(fontNormal).SetFontSize(9));
                // "0.##" drops trailing zeros and rounds to two decimals: 3 prints "3", 12.5
                // prints "12.5", 2.456 prints "2.46".
                table.AddCell(new Cell().Add(new Paragraph(item.Producto.StockActual.ToString("0.##"))).SetFont(fontNormal).SetFontSize(9).SetTextAlignment(TextAlignment.CENTER));
                table.AddCell(new Cell().Add(new Paragraph(item.Producto.StockMinimo.ToString("0.##"))).SetFont(fontNormal).SetFontSize(9).SetTextAlignment(TextAlignment.CENTER));
                // The quantity to order is bold on a light-blue background so it stands out from
                // the stock figures.
                table.AddCell(new Cell().Add(new Paragraph(item.CantidadPedir.ToString("0.##"))).SetFont(fontBold).SetFontSize(9).SetTextAlignment(TextAlignment.CENTER).SetBackgroundColor(new DeviceRgb(240, 248, 255)));
            }

            document.Add(table);

            // --- FIRMAS ---
            document.Add(new Paragraph("\n\n\n"));

            Table sign = new Table(UnitValue.CreatePercentArray(new float[] { 1, 1 })).UseAllAvailableWidth();
            sign.SetBorder(Border.NO_BORDER);

            sign.AddCell(new Cell().Add(new Paragraph("_____________\nFirma Autorizada").SetTextAlignment(TextAlignment.CENTER).SetFont(fontNormal)).SetBorder(Border.NO_BORDER));
            sign.AddCell(new Cell().Add(new Paragraph("_____________\nRecibí Conforme").SetTextAlignment(TextAlignment.CENTER).SetFont(fontNormal)).SetBorder(Border.NO_BORDER));

            document.Add(sign);

            document.Close();
        }
    }

    /// <summary>
    /// One row of the purchase order: the product supplying code, name and stock levels, plus how
    /// much of it to request.
    /// </summary>
    public class OrdenItem
    {
        public Producto Producto { get; set; }
        public decimal CantidadPedir { get; set; }
    }
}
