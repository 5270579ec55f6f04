/*
 * Describes a sellable product with prices, stock levels, an optional image, a category and a
 * supplier, plus flags for an on-sale price and a quantity promotion.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace PrivaNo.Core.Entities
{
    public class Producto
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string Codigo { get; set; } = null!;

        [Required]
        public string Nombre { get; set; } = null!;

        public string? Descripcion { get; set; }

        [Column(TypeName = "REAL")]
        public decimal PrecioVenta { get; set; }

        [Column(TypeName = "REAL")]
        public decimal? Costo { get; set; }

        /// <summary>
        /// Stock amounts use the REAL column type, while the offer and promotion amounts below use
        /// decimal(18,2), so the two groups are stored differently.
        /// </summary>
        [Column(TypeName = "REAL")]
        public decimal StockActual { get; set; }

        [Column(TypeName = "REAL")]
        public decimal StockMinimo { get; set; }

        public bool TieneVariantes { get; set; }

        public string UnidadMedida { get; set; } = "Unidad";
        public bool EsFraccionable { get; set; } = true;
        public bool Activo { get; set; } = true;
        public byte[]? Imagen { get; set; }

        /// <summary>
        /// Only has meaning together with OfertaActiva; this class itself applies no pricing rule.
        /// </summary>
        [Column(TypeName = "decimal(18,2)")]
        public decimal PrecioOferta { get; set; }

        public bool OfertaActiva { get; set; }

        /// <summary>Quantity promotion on (CantidadPromocion, TipoPromocion, DatoPromocion).</summary>
        public bool TienePromocionCantidad { get; set; }

        [Column(TypeName = "decimal(18,2)")]
        public decimal CantidadPromocion { get; set; }

        [Column(TypeName = "decimal(18,2)")]
        public decimal DatoPromocion { get; set; }

        /// <summary>
        /// Defaults to "Porcentaje"; it is free text with no check on allowed values.
        /// </summary>
        public string TipoPromocion { get; set; } = "Porcentaje";
        /// <summary>
        /// Category and supplier are both optional, so a product can exist without either.
        /// </summary>
        public int? CategoriaId { get; set; }

        [ForeignKey("CategoriaId")]
        public virtual Categoria? Categoria { get; set; }

        // --- PROVEEDOR ---
        public int? ProveedorId { get; set; }

        [ForeignKey("ProveedorId")]
        public virtual Proveedor? Proveedor { get; set; }
    }
}
