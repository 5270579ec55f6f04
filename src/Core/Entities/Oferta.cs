using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization; // Necesario para evitar loop infinito en JSON

namespace PrivaNo.Core.Entities
{
    public class Oferta
    {
        [Key]
        public int Id { get; set; }

        public int ProductoId { get; set; }

        /// <summary>
        /// Without this, serializing an offer would follow Producto back into the offer graph and
        /// loop.
        /// </summary>
        [JsonIgnore] // 👈 CRUCIAL: Evita el error de serialización circular
        [ForeignKey("ProductoId")]
        public virtual Producto? Producto { get; set; }

        [Required]
        public string Tipo { get; set; } = "Normal"; // "Normal" o "Nx2"

        /// <summary>
        /// Read as a price or as a percentage depending on Tipo, so it cannot be interpreted alone.
        /// </summary>
        [Column(TypeName = "REAL")]
        public decimal Valor { get; set; } // Precio de oferta o % descuento

        /// <summary>
        /// Both dates are optional, so an offer may have no start or end bound.
        /// </summary>
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        
        public bool Activa { get; set; } = true;
    }
}
