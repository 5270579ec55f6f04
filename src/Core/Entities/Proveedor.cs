using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// Supplier. ProveedorService lists active ones unless asked for all, and deactivates instead
    /// of deleting.
    /// </summary>
    public class Proveedor
    {
        [Key] public int Id { get; set; }
        [Required] public string Nombre { get; set; } = string.Empty;
        public string? Telefono { get; set; }
        public string? Email { get; set; }
        public string? Direccion { get; set; }
        public string? CUIT { get; set; }
        public string? Observaciones { get; set; }
        public bool Activo { get; set; } = true;
    }
}
