/*
 * Draws a sale's receipt onto one print page from a PrintPage event. It prints a configuration
 * header, the ticket number, date and optional customer, then an item line plus a right-aligned
 * amount per detail. Totals follow, with discount and surcharge shown only when positive, then the
 * payment method and a footer. Each Draw helper writes at the running _yPos and advances it by the
 * text height plus 2, so lines appear strictly in call order.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using PrivaNo.Core.Entities;

namespace PrivaNo.Core.Services
{
    public class TicketPrinter
    {
        private readonly Venta _venta;
        private readonly Configuracion _config;
        private int _yPos;
        private int _maxWidth;
        /// <summary>
        /// _g and the three fonts are set at the start of Print, and the fonts are disposed at its
        /// end, so the helpers only work during Print.
        /// </summary>
        private Graphics _g;
        private Font _fontRegular;
        private Font _fontBold;
        private Font _fontSmall;

        public TicketPrinter(Venta venta, Configuracion config)
        {
            _venta = venta;
            _config = config;
        }

        public void Print(object sender, PrintPageEventArgs e)
        {
            _g = e.Graphics;
            _yPos = 0;
            
            // Configure sizes based on 58mm or 80mm
            _maxWidth = _config.AnchoTicket == 80 ? 280 : 190; 
            // Any width other than 80 is laid out as 58: 190 units wide with 7 pt fonts, against
            // 280 units and 9 pt for 80. _fontSmall is two points smaller.
            float fontSize = _config.AnchoTicket == 80 ? 9 : 7;

            _fontRegular = new Font("Consolas", fontSize);
            _fontBold = new Font("Consolas", fontSize, FontStyle.Bold);
            _fontSmall = new Font("Consolas", fontSize - 2);

            // Header
            DrawCenter(_config.NombreNegocio, _fontBold);
            if (!string.IsNullOrEmpty(_config.Direccion)) DrawCenter(_config.Direccion, _fontRegular);
            if (!string.IsNullOrEmpty(_config.Telefono)) DrawCenter("Tel: " + _config.Telefono, _fontRegular);
            if (!string.IsNullOrEmpty(_config.Cuit)) DrawCenter("CUIT: " + _config.Cuit, _fontRegular);
            DrawLine();

            // Info
            DrawLeft($"Ticket: {_venta.NumeroFactura:D8}", _fontBold);
            DrawLeft($"Fecha: {_venta.Fecha:dd/MM/yyyy HH:mm}");
            if (_venta.Cliente != null)
            {
                DrawLeft("Cliente: " + _venta.Cliente.Nombre);
                if(!string.IsNullOrEmpty(_venta.Cliente.Documento)) DrawLeft("DNI/CUIT: " + _venta.Cliente.Documento);
            }
            DrawLine();

            // Items Header
            DrawRow("Cant x Descripcion", "Total", _fontBold);
            
            // Items
            foreach (var item in _venta.Detalles)
            {
                // The 0.## format drops trailing zeros, for example 1.50 prints as 1.5 and 2.00 as
                // 2.
                string desc = $"{item.Cantidad:0.##} x {item.NombreProducto}";
                DrawLeft(desc, _fontRegular);
                string importe = $"$ {item.Subtotal:N2}";
                DrawRight(importe, _fontRegular);
            }
            
            DrawLine();

            // Totals
            DrawRow("SUBTOTAL:", $"$ {_venta.Subtotal:N2}", _fontRegular);
            if (_venta.Descuento > 0) DrawRow("DESCUENTO:", $"- $ {_venta.Descuento:N2}", _fontRegular);
            if (_venta.Recargo > 0) DrawRow("RECARGO:", $"+ $ {_venta.Recargo:N2}", _fontRegular);
            DrawRow("TOTAL:", $"$ {_venta.Total:N2}", _fontBold);
            DrawLine();

            // Metodo Pago
            DrawCenter("PAGO: " + _venta.MetodoPago.ToUpper(), _fontBold);
            DrawLine();
            
            // Footer
            DrawCenter("¡Gracias por su compra!");
            DrawCenter("SISTEMA DE VENTAS", _fontSmall);
            _fontRegular.Dispose(); _fontBold.Dispose(); _fontSmall.Dispose();
        }

        private void DrawCenter(string text, Font font = null)
        {
            if (font == null) font = _fontRegular;
            SizeF size = _g.MeasureString(text, font);
            // Centres the text within _maxWidth, clamping wide text to start at 0. For example, a
            // width of 210 on 190 gives x = -10, so the text is drawn at 0.
            float x = (_maxWidth - size.Width) / 2;
            if (x < 0) x = 0;
            _g.DrawString(text, font, Brushes.Black, x, _yPos);
            _yPos += (int)size.Height + 2;
        }

        private void DrawLeft(string text, Font font = null)
        {
            if (font == null) font = _fontRegular;
            _g.DrawString(text, font, Brushes.Black, 0, _yPos);
            _yPos += (int)_g.MeasureString(text, font).Height + 2;
        }

        private void DrawRight(string text, Font font = null)
        {
            if (font == null) font = _fontRegular;
            SizeF size = _g.MeasureString(text, font);
            // Unlike DrawCenter, x is not clamped here, so text wider than _maxWidth starts left
            // of 0.
            float x = _maxWidth - size.Width;
            _g.DrawString(text, font, Brushes.Black, x, _yPos);
            _yPos += (int)size.Height + 2;
        }

        private void DrawRow(string left, string right, Font font)
        {
            _g.DrawString(left, font, Brushes.Black, 0, _yPos);
            SizeF size = _g.MeasureString(right, font);
            float x = _maxWidth - size.Width;
            _g.DrawString(right, font, Brushes.Black, x, _yPos);
            // Advances by the taller of the two texts, so the next line clears both.
            _yPos += (int)Math.Max(_g.MeasureString(left, font).Height, size.Height) + 2;
        }

        private void DrawLine()
        {
            // Dash count follows the width, 40 for 80 and 25 otherwise, and the line is centred
            // like other text.
            string line = new string('-', _config.AnchoTicket == 80 ? 40 : 25);
            DrawCenter(line);
        }
    }
}
