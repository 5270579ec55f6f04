/*
 * Entity for a customer's current account, tied to a Cliente by ClienteId, with its own credit
 * limit, current balance and Activa flag; System.Text.Json skips the Cliente navigation when
 * serializing.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class CuentaCorriente
    {
        [Key]
        public int Id { get; set; }

        public int ClienteId { get; set; }
        [System.Text.Json.Serialization.JsonIgnore]
        [ForeignKey("ClienteId")]
        public virtual Cliente? Cliente { get; set; }

        [Column(TypeName = "REAL")]
        public decimal LimiteCredito { get; set; }

        [Column(TypeName = "REAL")]
        public decimal SaldoActual { get; set; } // > 0 significa que me debe plata

        public bool Activa { get; set; } = true;
    }
}
