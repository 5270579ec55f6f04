using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// User of the program. PasswordHash and RespuestaSeguridadHash are SHA-256 hex strings
    /// (AuthService.ComputeSha256Hash); the answer is hashed trimmed and in lower case.
    /// </summary>
    public class Usuario
    {
        [Key] public int Id { get; set; }
        [Required] public string Username { get; set; } = string.Empty;
        [Required] public string PasswordHash { get; set; } = string.Empty;
        public string NombreCompleto { get; set; } = string.Empty;
        [Required] public string Rol { get; set; } = "Cajero"; // Admin u otro rol
        public bool Activo { get; set; } = true;
        public string? PreguntaSeguridad { get; set; }
        public string? RespuestaSeguridadHash { get; set; }
    }
}
