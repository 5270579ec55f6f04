using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization; // Necesario para evitar error JSON

namespace PrivaNo.Core.Entities
{
    public class VarianteArticulo
    {
        [Key]
        public int Id { get; set; }

        public int ProductoId { get; set; }

        /// <summary>
        /// Ignored so that serializing a variant does not walk back into its product.
        /// </summary>
        [JsonIgnore] // Evita error al pasar a JSON
        [ForeignKey("ProductoId")]
        public virtual Producto? Producto { get; set; }

        [Required]
        public string Nombre { get; set; } = string.Empty; // "Cargada con", "Vacía", "Rojo"

        /// <summary>
        /// Stored as floating REAL, so fractional stock may not round-trip exactly.
        /// </summary>
        [Column(TypeName = "REAL")]
        public decimal Stock { get; set; } // Stock específico de esta variante

        public string? CodigoBarras { get; set; }
    }
}
