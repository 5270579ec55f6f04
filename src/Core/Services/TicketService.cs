/*
 * Prints a fixed-layout receipt for a sale, including the amount paid and change. ImprimirTicket
 * stores the sale and amounts in fields, attaches PrintPage to a new PrintDocument and calls
 * Print, which raises PrintPage to draw from those fields. Print errors are shown in a message box
 * rather than thrown. The header text is fixed here rather than read from settings, and the layout
 * uses a 280-unit width.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using PrivaNo.Core.Entities;

namespace PrivaNo.Core.Services
{
    public class TicketService
    {
        /// <summary>
        /// Set by each ImprimirTicket call and read by PrintPage, so a later call replaces the
        /// values used for drawing.
        /// </summary>
        private Venta _venta;
        private decimal _montoPagado;
        private decimal _vuelto;

        public void ImprimirTicket(Venta venta, decimal montoPagado, decimal vuelto)
        {
            _venta = venta;
            _montoPagado = montoPagado;
            _vuelto = vuelto;

            PrintDocument pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(PrintPage);

            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                // The caller is not told that printing failed; only the message box reports it.
                MessageBox.Show("Error al intentar imprimir: " + ex.Message, "Error de Impresión", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Graphics g = e.Graphics;
            using Font fontHeader = new Font("Courier New", 10, FontStyle.Bold);
            using Font fontNormal = new Font("Courier New", 8, FontStyle.Regular);
            using Font fontBold = new Font("Courier New", 8, FontStyle.Bold);
            
            Brush brush = Brushes.Black;
            // startY is the running vertical position. Every line adds yOffset (15) regardless of
            // font height, and the helpers advance it through ref.
            float startY = 10;
            float x = 10;
            float yOffset = 15;
            
            // Assuming 80mm thermal printer (~280 pixels width printable area)
            float pageWidth = 280; 

            // Encabezado
            DrawCenterText(g, "PRIVANO COMERCIO", fontHeader, brush, pageWidth, ref startY, yOffset);
            DrawCenterText(g, "Dirección del Local 123", fontNormal, brush, pageWidth, ref startY, yOffset);
            // The extra 5 leaves a larger gap after the header block.
            DrawCenterText(g, "CUIT: 30-00000000-0", fontNormal, brush, pageWidth, ref startY, yOffset + 5);

            g.DrawString("-----------------------------------------", fontNormal, brush, x, startY);
            startY += yOffset;

            g.DrawString("TICKET N°: " + _venta.NumeroFactura.ToString("D8"), fontBold, brush, x, startY);
            startY += yOffset;
            g.DrawString("FECHA: " + _venta.Fecha.ToString("dd/MM/yyyy HH:mm"), fontNormal, brush, x, startY);
            startY += yOffset;
            // A sale without a customer prints as Consumidor Final.
            g.DrawString("CLIENTE: " + (_venta.Cliente?.Nombre ?? "Consumidor Final"), fontNormal, brush, x, startY);
            startY += yOffset;
            g.DrawString("-----------------------------------------", fontNormal, brush, x, startY);
            startY += yOffset;

            // Columnas
            g.DrawString("PROD              CANT     PRECIO    SUB", fontBold, brush, x, startY);
            startY += yOffset;
            g.DrawString("-----------------------------------------", fontNormal, brush, x, startY);
            startY += yOffset;

            // Items
            foreach (var item in _venta.Detalles)
            {
                // Names are cut or padded to exactly 16 characters to line up under the header, so
                // a 20-character name keeps its first 16. Quantity, price and subtotal are
                // right-aligned to 4, 8 and 7 characters, and longer values widen the line.
                string nombre = item.NombreProducto.Length > 16 ? item.NombreProducto.Substring(0, 16) : item.NombreProducto.PadRight(16);
                string cant = item.Cantidad.ToString("0.##").PadLeft(4);
                string precio = item.PrecioUnitario.ToString("0.00").PadLeft(8);
                string sub = item.Subtotal.ToString("0.00").PadLeft(7);

                g.DrawString($"{nombre} {cant} {precio} {sub}", fontNormal, brush, x, startY);
                startY += yOffset;
            }

            g.DrawString("-----------------------------------------", fontNormal, brush, x, startY);
            startY += yOffset;
            
            // Totales
            DrawRightText(g, "TOTAL: " + _venta.Total.ToString("C2"), fontHeader, brush, pageWidth, ref startY, yOffset);
            DrawRightText(g, "Efectivo: " + _montoPagado.ToString("C2"), fontNormal, brush, pageWidth, ref startY, yOffset);
            DrawRightText(g, "Cambio: " + _vuelto.ToString("C2"), fontNormal, brush, pageWidth, ref startY, yOffset);

            // Footer
            startY += yOffset;
            DrawCenterText(g, "¡GRACIAS POR SU COMPRA!", fontBold, brush, pageWidth, ref startY, yOffset);
        }

        // Helper function to center text
        private void DrawCenterText(Graphics g, string text, Font font, Brush brush, float pageWidth, ref float y, float offset)
        {
            SizeF size = g.MeasureString(text, font);
            // There is no clamp, so text wider than pageWidth gets a negative x.
            float centerX = (pageWidth - size.Width) / 2;
            g.DrawString(text, font, brush, centerX, y);
            y += offset;
        }

        private void DrawRightText(Graphics g, string text, Font font, Brush brush, float pageWidth, ref float y, float offset)
        {
            SizeF size = g.MeasureString(text, font);
            float rightX = pageWidth - size.Width;
            g.DrawString(text, font, brush, rightX, y);
            y += offset;
        }
    }
}
