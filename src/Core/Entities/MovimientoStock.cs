/*
 * Records one change to a product's stock, optionally tied to a variant and a sale. It keeps the
 * quantity together with the stock level before and after, so each entry stands on its own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace PrivaNo.Core.Entities
{
    public class MovimientoStock
    {
        [Key]
        public int Id { get; set; }

        public int ProductoId { get; set; }

        [JsonIgnore] // Evita error al pasar a JSON
        [ForeignKey("ProductoId")]
        public virtual Producto? Producto { get; set; }

        public int? VarianteArticuloId { get; set; }

        [JsonIgnore]
        [ForeignKey("VarianteArticuloId")]
        public virtual VarianteArticulo? VarianteArticulo { get; set; }

        [Required]
        public string Tipo { get; set; } = "Entrada";

        [Column(TypeName = "REAL")]
        public decimal Cantidad { get; set; }

        [Column(TypeName = "REAL")]
        public decimal StockAnterior { get; set; }

        [Column(TypeName = "REAL")]
        public decimal StockNuevo { get; set; }

        /// <summary>
        /// Set from the local clock when the object is built, not when it is saved, unless it is
        /// overwritten.
        /// </summary>
        public DateTime Fecha { get; set; } = DateTime.Now;
        public string? Motivo { get; set; }
        public int? VentaId { get; set; }
    }
}
