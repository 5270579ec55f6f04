/*
 * Prints a purchase order for a supplier as a paged document through the Windows Forms print
 * dialog. ImprimirPedido stores the supplier, the items and a row cursor in fields, then PrintPage
 * runs once per page. Each page redraws the title and supplier header and continues the rows from
 * the cursor. The cursor carries the position between pages, so the fields must be set before
 * Print is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using PrivaNo.Core.Entities;

namespace PrivaNo.Core.Services;

/// <summary>
/// One order row: product code, name, current and minimum stock, and the quantity to order.
/// </summary>
public class ProductoPedidoItem
{
    public int Id { get; set; }
    public string? Codigo { get; set; }
    public string Nombre { get; set; } = null!;
    public decimal StockActual { get; set; }
    public decimal StockMinimo { get; set; }
    public decimal CantidadPedir { get; set; }
}

public class OrderService
{
    private Proveedor _proveedor = null!;
    private List<ProductoPedidoItem> _items = null!;
    /// <summary>
    /// Index of the next item to draw; kept between PrintPage calls.
    /// </summary>
    private int _siguienteItem;

    public void ImprimirPedido(Proveedor proveedor, List<ProductoPedidoItem> items)
    {
        _proveedor = proveedor;
        _items = items;
        // Reset so printing again with the same service starts at the first item.
        _siguienteItem = 0;

        using PrintDocument pd = new PrintDocument();
        pd.PrintPage += new PrintPageEventHandler(PrintPage);

        using PrintDialog printDiag = new PrintDialog { Document = pd };

        // Cancelling the dialog prints nothing. Errors raised while printing are shown in a
        // message box instead of reaching the caller.
        if (printDiag.ShowDialog() == DialogResult.OK)
        {
            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al imprimir: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    private void PrintPage(object sender, PrintPageEventArgs e)
    {
        Graphics g = e.Graphics;
        using Font titleFont = new Font("Segoe UI", 16, FontStyle.Bold);
        using Font headerFont = new Font("Segoe UI", 12, FontStyle.Bold);
        using Font normalFont = new Font("Segoe UI", 10, FontStyle.Regular);
        using Font boldFont = new Font("Segoe UI", 10, FontStyle.Bold);
        Brush brush = Brushes.Black;
        using Pen borderPen = new Pen(Color.Black, 1);

        float y = 50;
        float x = 50;
        // Usable width with 50-unit margins on each side; the date is right-aligned against it by
        // measuring its text.
        float pageWidth = e.PageBounds.Width - 100;
        float lineHeight = 25;

        // Título
        g.DrawString("ORDEN DE PEDIDO", titleFont, brush, x, y);
        string fecha = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
        var fechaSize = g.MeasureString(fecha, normalFont);
        g.DrawString(fecha, normalFont, brush, x + pageWidth - fechaSize.Width, y);
        y += 40;

        // Datos del Proveedor
        g.DrawString($"PROVEEDOR: {_proveedor.Nombre}", headerFont, brush, x, y);
        y += lineHeight;
        if (!string.IsNullOrEmpty(_proveedor.CUIT))
        {
            g.DrawString($"CUIT: {_proveedor.CUIT}", normalFont, brush, x, y);
            y += lineHeight;
        }
        if (!string.IsNullOrEmpty(_proveedor.Telefono))
        {
            g.DrawString($"Teléfono: {_proveedor.Telefono}", normalFont, brush, x, y);
            y += lineHeight;
        }
        if (!string.IsNullOrEmpty(_proveedor.Email))
        {
            g.DrawString($"Email: {_proveedor.Email}", normalFont, brush, x, y);
            y += lineHeight;
        }
        y += 20;

        // Encabezados de tabla
        float colCodigo = x;
        // Fixed offsets from the left margin, not scaled to the page width.
        float colProducto = x + 100;
        float colStock = x + 400;
        float colCantidad = x + 500;

        g.DrawLine(borderPen, x, y, x + pageWidth, y);
        y += 5;
        g.DrawString("CÓDIGO", boldFont, brush, colCodigo, y);
        g.DrawString("PRODUCTO", boldFont, brush, colProducto, y);
        g.DrawString("STOCK", boldFont, brush, colStock, y);
        g.DrawString("CANTIDAD", boldFont, brush, colCantidad, y);
        y += 20;
        g.DrawLine(borderPen, x, y, x + pageWidth, y);
        y += 10;

        // Filas
        for (; _siguienteItem < _items.Count; _siguienteItem++)
        {
            var item = _items[_siguienteItem];
            g.DrawString(item.Codigo ?? "-", normalFont, brush, colCodigo, y);
            // Names longer than 40 characters are cut to 40 and given "...".
            string nombreCorto = item.Nombre.Length > 40 ? item.Nombre.Substring(0, 40) + "..." : item.Nombre;
            g.DrawString(nombreCorto, normalFont, brush, colProducto, y);
            g.DrawString($"{item.StockActual:0.##}", normalFont, brush, colStock, y);
            g.DrawString($"{item.CantidadPedir:0.##}", boldFont, brush, colCantidad, y);
            y += lineHeight;

            // When the row position passes 50 units above the page bottom and items remain, the
            // cursor is advanced by hand, since returning skips the loop's increment. HasMorePages
            // makes the printer call PrintPage again. No break is asked for after the last item.
            if (y > e.PageBounds.Height - 50 && _siguienteItem + 1 < _items.Count)
            {
                _siguienteItem++;
                e.HasMorePages = true;
                return;
            }
        }
        // The closing line appears only on the page holding the last row.
        y += 20;
        g.DrawLine(borderPen, x, y, x + pageWidth, y);
    }
}
