using System.ComponentModel.DataAnnotations;

namespace PrivaNo.Core.Entities
{
    /// <summary>
    /// User of the program. PasswordHash is salted (AuthService.HashPassword; an older SHA-256 hex
    /// string is still accepted and replaced at login). RespuestaSeguridadHash is a SHA-256 hex
    /// string (AuthService.ComputeSha256Hash) of the answer, trimmed and in lower case.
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
