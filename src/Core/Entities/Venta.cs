using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// One sale (ticket). NumeroFactura is the ticket number taken from Configuracion when the
    /// sale is finished; Estado is "COMPLETADA" for a finished sale.
    /// </summary>
    public class Venta
    {
        [Key]
        public int Id { get; set; }
        public DateTime Fecha { get; set; } = DateTime.Now;

        public int? ClienteId { get; set; }
        [ForeignKey("ClienteId")]
        public virtual Cliente? Cliente { get; set; }

        [Column(TypeName = "REAL")] public decimal Subtotal { get; set; }
        [Column(TypeName = "REAL")] public decimal Descuento { get; set; }
        [Column(TypeName = "REAL")] public decimal Recargo { get; set; }
        [Column(TypeName = "REAL")] public decimal Total { get; set; }
        [Column(TypeName = "REAL")] public decimal MontoInteres { get; set; }
        [Column(TypeName = "REAL")] public decimal PorcentajeInteres { get; set; }

        [Required]
        public string MetodoPago { get; set; } = "Efectivo"; // Efectivo, Tarjeta, Debito, QR, Cuenta Corriente, Transferencia
        [Required]
        public string Estado { get; set; } = "COMPLETADA";
        public string TipoComprobante { get; set; } = "Ticket";
        public int NumeroFactura { get; set; }
        public string? Cajero { get; set; }
        public int NumeroCaja { get; set; } = 1;

        public virtual List<VentaDetalle> Detalles { get; set; } = new List<VentaDetalle>();
    }
}
