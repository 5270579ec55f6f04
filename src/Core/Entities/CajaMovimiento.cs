/*
 * Entity for one money movement recorded against a cash-register session, linked through
 * CajaSesionId, with an optional VentaId pointing to a sale.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class CajaMovimiento
    {
        [Key]
        public int Id { get; set; }
        public int CajaSesionId { get; set; }
        [ForeignKey("CajaSesionId")] public virtual CajaSesion? CajaSesion { get; set; }
        [Required] public string Tipo { get; set; } // Ingreso, Retiro, Venta
        [Required] public string Descripcion { get; set; }
        /// <summary>
        /// Mapped to a REAL column type, like the other amount fields of the cash entities.
        /// </summary>
        [Column(TypeName = "REAL")] public decimal Monto { get; set; }
        public int? VentaId { get; set; }
        public DateTime Fecha { get; set; } = DateTime.Now;
    }
}
