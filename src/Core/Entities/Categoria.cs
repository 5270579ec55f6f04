/*
 * Entity for a product category; Productos is the navigation collection and starts as an empty
 * list, so new objects can add products without a null check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    public class Categoria
    {
        [Key]
        public int Id { get; set; }
        
        [Required]
        public string Nombre { get; set; }

        public virtual ICollection<Producto> Productos { get; set; } = new List<Producto>();
    }
}
