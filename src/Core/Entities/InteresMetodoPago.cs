/*
 * Entity holding one percentage per payment-method name, with an Activo flag; MetodoPago is
 * required and starts empty, and Porcentaje is stored in a REAL column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class InteresMetodoPago
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string MetodoPago { get; set; } = string.Empty; // Efectivo, Transferencia, QR, Debito, CuentaCorriente, ModoDebito, ModoQR

        [Column(TypeName = "REAL")]
        public decimal Porcentaje { get; set; }

        public bool Activo { get; set; } = true;
    }
}
