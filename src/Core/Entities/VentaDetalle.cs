using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// One line of a sale. ProductoId is null for a free item that touches no stock.
    /// </summary>
    public class VentaDetalle
    {
        [Key]
        public int Id { get; set; }

        public int VentaId { get; set; }
        [JsonIgnore]
        [ForeignKey("VentaId")]
        public virtual Venta? Venta { get; set; }

        public int? ProductoId { get; set; }
        public virtual Producto? Producto { get; set; }

        public int? VarianteArticuloId { get; set; }

        public string Codigo { get; set; } = string.Empty;
        [Required]
        public string NombreProducto { get; set; } = string.Empty;

        [Column(TypeName = "REAL")] public decimal Cantidad { get; set; }
        [Column(TypeName = "REAL")] public decimal PrecioUnitario { get; set; }
        [Column(TypeName = "REAL")] public decimal Subtotal { get; set; }
        [Column(TypeName = "REAL")] public decimal DescuentoOferta { get; set; }
        public string? Observaciones { get; set; }
    }
}
