/*
 * Entity for a customer with optional document and contact fields, a credit limit in a REAL
 * column, a responsibility type defaulting to "Consumidor Final", and an Activo flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class Cliente
    {
        [Key] public int Id { get; set; }
        [Required] public string Nombre { get; set; } = string.Empty;
        public string? Documento { get; set; }
        public string? Direccion { get; set; }
        public string? Telefono { get; set; }
        public string? Email { get; set; }
        [Column(TypeName = "REAL")] public decimal LimiteCredito { get; set; }
        public string TipoResponsabilidad { get; set; } = "Consumidor Final";
        public bool Activo { get; set; } = true;
    }
}
