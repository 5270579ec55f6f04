using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// Credit account ledger entry. Positive amounts are charges and negative amounts are payments.
    /// </summary>
    public class MovimientoCuenta
    {
        [Key]
        public int Id { get; set; }

        public int ClienteId { get; set; }
        [ForeignKey("ClienteId")]
        public virtual Cliente? Cliente { get; set; }

        public DateTime Fecha { get; set; } = DateTime.Now;

        [Required]
        public string Descripcion { get; set; }

        public int? VentaId { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        [ForeignKey("VentaId")]
        public virtual Venta? Venta { get; set; }

        [Column(TypeName = "decimal(18,2)")]
        public decimal Monto { get; set; } // > 0 debe (cargo), < 0 haber (pago)

        /// <summary>
        /// Not mapped to the database, so it is never persisted and is 0 after loading until it is
        /// calculated.
        /// </summary>
        [NotMapped]
        public decimal SaldoHistorico { get; set; } = 0; // Para mostrar en columnas calculadas dinámicas

        [Column(TypeName = "decimal(18,2)")]
        public decimal SaldoAnterior { get; set; } = 0;

        /// <summary>
        /// Expected to equal SaldoAnterior + Monto, e.g. 500 + (-200) = 300. The customer's
        /// SaldoActual should match it.
        /// </summary>
        [Column(TypeName = "decimal(18,2)")]
        public decimal SaldoNuevo { get; set; } = 0; // Este es el SaldoActual que se debe actualizar en le cliente

        public string TipoMovimiento { get; set; } = "venta"; // venta, pago, ajuste, cuota

        // Campos para cuotas:
        public int? Cuotas { get; set; } // Número total de cuotas
        public int? CuotaActual { get; set; } // Número de esta cuota particular
        
        [Column(TypeName = "decimal(18,2)")]
        public decimal? MontoCuota { get; set; }
        
        [Column(TypeName = "decimal(18,2)")]
        public decimal? MontoPagado { get; set; }

        public int? MovimientoPadreId { get; set; } // Referencia al cargo original
        public DateTime? FechaVencimiento { get; set; }
        public string? EstadoCuota { get; set; } // Pendiente, Parcial, Pagada
    }
}
