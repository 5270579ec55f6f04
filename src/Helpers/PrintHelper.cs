using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using PrivaNo.Core.Entities;
using PrivaNo.Services;

namespace PrivaNo.Helpers
{
    /// <summary>
    /// Sends a page drawn by TicketPrinter or CierreCajaPrinter to the ticket printer: the one named
    /// in LocalConfig.ImpresoraTicket, or the default printer when empty.
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// Returns false without printing when the printer is turned off in Configuracion. Print
        /// errors are shown and swallowed, so a failed print never undoes what was printed for.
        /// </summary>
        public static bool Imprimir(Configuracion config, PrintPageEventHandler pagina)
        {
            if (!config.ImpresoraActiva) return false;

            using var pd = new PrintDocument();
            string impresora = new LocalConfigService().LoadConfig().ImpresoraTicket;
            if (!string.IsNullOrEmpty(impresora)) pd.PrinterSettings.PrinterName = impresora;
            pd.PrintPage += pagina;
            try
            {
                pd.Print();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al imprimir: " + ex.Message, "Error de Impresión", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return true;
        }
    }
}
