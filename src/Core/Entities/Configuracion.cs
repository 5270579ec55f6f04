/*
 * Entity for business-wide settings: identity data printed on tickets, the last ticket number
 * used, ticket width, AFIP and MercadoPago tokens and modes, surcharge and margin percentages, and
 * backup scheduling. VentaService reads and updates the row with Id 1. TicketPrinter reads
 * NombreNegocio, Direccion, Telefono, Cuit and AnchoTicket from it.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    public class Configuracion
    {
        [Key]
        public int Id { get; set; } // Usually 1
        [Required]
        public string NombreNegocio { get; set; } = "Mi Negocio";
        public string? Direccion { get; set; }
        public string? Cuit { get; set; }
        public string? Telefono { get; set; }
        /// <summary>
        /// VentaService.FinalizarVenta raises this counter with SQL on the row with Id 1, reloads
        /// it and gives the new value to the sale as its ticket number.
        /// </summary>
        public int UltimoNumeroTicket { get; set; } = 0;
        
        // Impresora
        public int AnchoTicket { get; set; } = 58; // 58 or 80
        public bool ImpresoraActiva { get; set; } = true;

        // AFIP
        public string? AfipAccessToken { get; set; }
        public bool AfipIsProduction { get; set; } = false;
        public int AfipPuntoVenta { get; set; } = 1;

        // MercadoPago
        public string? MPAccessTokenTest { get; set; }
        public string? MPAccessTokenProd { get; set; }
        public bool MPIsProduction { get; set; } = false;
        
        // MercadoPago QR Dinamico
        public string? MPSucursalId { get; set; }
        public string? MpUserId { get; set; } // User ID de la cuenta vendedora
        public string? MpPosId { get; set; } // POS ID del QR
        public bool ImprimirDesgloseRecargo { get; set; } = true;
        public decimal PorcentajeRecargoTarjeta { get; set; } = 10.0m;
        public decimal PorcentajeRecargoDebito { get; set; } = 0.0m;
        public decimal PorcentajeRecargoQR { get; set; } = 0.0m;
        public decimal PorcentajeGanancia { get; set; } = 30.0m;
        public bool AutoCalcularPrecioVenta { get; set; } = true;

        public bool MpModoQrFijo { get; set; } = false;

        // BACKUP
        public bool BackupActivo { get; set; }
        public int BackupDiaSemana { get; set; }
        public DateTime? UltimoBackup { get; set; }
    }
}
