/*
 * Draws a cash-register closing report on one printed page and is meant to be attached as a
 * PrintPage handler. Print sets up the page graphics, the usable width and the fonts in fields,
 * then calls the drawing helpers in order. Each helper draws at the current vertical offset and
 * then moves it down, so the order on paper matches the call order. The report shows session
 * details, sales totals by payment method, and the cash balance with its difference, followed by a
 * signature line.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using PrivaNo.Core.Entities;
using PrivaNo.Services;

namespace PrivaNo.Core.Services
{
    public class CierreCajaPrinter
    {
        private readonly CierreCajaDto _datos;
        private readonly Configuracion _config;
        /// <summary>
        /// Running vertical position in page units; set back to 0 at the start of each Print call.
        /// </summary>
        private int _yPos = 0;
        private int _maxWidth = 0;
        private Graphics? _g;
        private Font? _fontRegular;
        private Font? _fontBold;
        private Font? _fontHeader;

        public CierreCajaPrinter(CierreCajaDto datos, Configuracion config)
        {
            _datos = datos;
            _config = config;
        }

        public void Print(object sender, PrintPageEventArgs e)
        {
            _g = e.Graphics;
            _yPos = 0;
            // A ticket width of 80 gives a drawing width of 280 and 9-point fonts; any other
            // width, such as 58, gives 190 and 7.
            _maxWidth = _config.AnchoTicket == 80 ? 280 : 190;
            int fontSize = _config.AnchoTicket == 80 ? 9 : 7;

            // New fonts on every page, disposed once it is drawn.
            _fontRegular = new Font("Consolas", fontSize);
            _fontBold = new Font("Consolas", fontSize, FontStyle.Bold);
            _fontHeader = new Font("Consolas", fontSize + 2, FontStyle.Bold);

            // Header
            DrawCenter("CIERRE DE CAJA", _fontHeader);
            DrawCenter(_config.NombreNegocio, _fontBold);
            DrawLine();

            DrawLeft($"Usuario: {_datos.Usuario}");
            DrawLeft($"Inicio: {_datos.FechaInicio:dd/MM/yyyy HH:mm}");
            DrawLeft($"Cierre: {_datos.FechaCierre:dd/MM/yyyy HH:mm}");
            DrawLine();

            // Ventas
            DrawCenter("VENTAS POR METODO", _fontBold);
            DrawRow("Efectivo:", _datos.TotalEfectivo.ToString("C"));
            DrawRow("Tarjeta:", _datos.TotalTarjeta.ToString("C"));
            DrawRow("QR:", _datos.TotalQR.ToString("C"));
            DrawRow("Cta Corriente:", _datos.TotalCtaCorriente.ToString("C"));
            DrawLine();
            // Sums the four method totals; for example, 1000 cash + 500 card + 0 QR + 250 account
            // prints 1750.
            decimal totalVentas = _datos.TotalEfectivo + _datos.TotalTarjeta + _datos.TotalQR + _datos.TotalCtaCorriente;
            DrawRow("TOTAL VENTAS:", totalVentas.ToString("C"), _fontBold);
            DrawLeft($"Cant. Ventas: {_datos.CantidadVentas}");
            DrawLine();

            // Arqueo
            DrawCenter("BALANCE DE CAJA", _fontBold);
            DrawRow("Saldo Inicial:", _datos.SaldoInicial.ToString("C"));
            DrawRow("Ventas Efectivo:", _datos.TotalEfectivo.ToString("C"));
            DrawRow("Ingresos Man.:", _datos.TotalIngresosManuales.ToString("C"));
            // A minus sign is put in front of the formatted amount, so a stored 200 prints as a
            // negative figure.
            DrawRow("Egresos Man.:", $"-{_datos.TotalEgresosManuales:C}");
            DrawLine();
            DrawRow("Saldo Sistema:", _datos.SaldoSistema.ToString("C"), _fontBold);
            DrawRow("Saldo Real:", _datos.SaldoReal.ToString("C"), _fontBold);

            string diffText = _datos.Diferencia.ToString("C");
            // A positive difference gets a plus sign and SOBRA, a negative one keeps its formatted
            // sign and gets FALTA, and zero prints only OK.
            if (_datos.Diferencia > 0) diffText = "+" + diffText + " (SOBRA)";
            else if (_datos.Diferencia < 0) diffText = diffText + " (FALTA)";
            else diffText = "OK";

            DrawRow("Diferencia:", diffText, _fontBold);

            DrawLine();
            DrawCenter("Firma Cajero", _fontRegular);
            // Leaves blank space above the signature rule.
            _yPos += 30;
            DrawCenter("-----------------------", _fontRegular);
            // HasMorePages is never set, so the report always ends on this page.
            _fontRegular.Dispose(); _fontBold.Dispose(); _fontHeader.Dispose();
        }

        private void DrawCenter(string text, Font? font = null)
        {
            font ??= _fontRegular;
            System.Drawing.SizeF size = _g!.MeasureString(text, font);
            // Centers the text in the drawing width and clamps to 0 when the text is wider; for
            // example, a width of 300 in 280 gives -10, which becomes 0.
            float x = (_maxWidth - size.Width) / 2;
            if (x < 0) x = 0;
            _g!.DrawString(text, font, Brushes.Black, x, _yPos);
            // Moves down by the measured height, truncated to an int, plus 2 units of spacing.
            _yPos += (int)size.Height + 2;
        }

        private void DrawLeft(string text, Font? font = null)
        {
            font ??= _fontRegular;
            _g!.DrawString(text, font, Brushes.Black, 0, _yPos);
            _yPos += (int)_g!.MeasureString(text, font).Height + 2;
        }

        private void DrawRow(string left, string right, Font? font = null)
        {
            font ??= _fontRegular;
            _g!.DrawString(left, font, Brushes.Black, 0, _yPos);

            System.Drawing.SizeF sizeRight = _g!.MeasureString(right, font);
            // Right-aligns the value so that it ends exactly at the drawing width.
            float xRight = _maxWidth - sizeRight.Width;

            _g!.DrawString(right, font, Brushes.Black, xRight, _yPos);

            // Moves down by the taller of the label and the value, so mixed heights do not
            // overlap.
            _yPos += (int)Math.Max(_g!.MeasureString(left, font).Height, sizeRight.Height) + 2;
        }

        private void DrawLine()
        {
            // Uses 40 dashes on 80-wide tickets and 25 otherwise, drawn centered in the regular
            // font.
            string line = new string('-', _config.AnchoTicket == 80 ? 40 : 25);
            DrawCenter(line);
        }
    }
}
