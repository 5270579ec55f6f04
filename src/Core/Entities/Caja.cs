using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// Register or point of sale. The hostname links it to a machine for network printing.
    /// </summary>
    public class Caja
    {
        [Key] public int Id { get; set; }
        [Required] public string Nombre { get; set; }
        public int NumeroPuntoVenta { get; set; } = 1;
        public bool Activa { get; set; } = true;
        
        // El hostname de la máquina a la que está atada esta caja (Para impresión por red)
        public string? HostnameVinculado { get; set; }
    }
}
