using PrivaNo.Data;
using PrivaNo.Core.Entities;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PrivaNo.Services
{
    public class AuthService
    {
        public static Usuario UsuarioActual { get; private set; }

        public bool Login(string username, string password)
        {
            using (var context = new AppDbContext())
            {
                var user = context.Usuarios.FirstOrDefault(u => u.Username == username && u.Activo);
                if (user == null) return false;

                string hashedPassword = ComputeSha256Hash(password);
                if (user.PasswordHash == hashedPassword)
                {
                    UsuarioActual = user;
                    return true;
                }
            }
            return false;
        }

        public void Logout()
        {
            UsuarioActual = null;
        }

        public bool ForceLogin(string username)
        {
            using (var context = new AppDbContext())
            {
                var user = context.Usuarios.FirstOrDefault(u => u.Username == username && u.Activo);
                if (user != null)
                {
                    UsuarioActual = user;
                    return true;
                }
            }
            return false;
        }

        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        public void RegistrarUsuario(string username, string password, string nombre, string rol)
        {
            using (var context = new AppDbContext())
            {
                if (context.Usuarios.Any(u => u.Username == username))
                {
                    throw new Exception("El nombre de usuario ya existe.");
                }

                var nuevoUsuario = new Usuario
                {
                    Username = username,
                    PasswordHash = ComputeSha256Hash(password),
                    NombreCompleto = nombre,
                    Rol = rol,
                    Activo = true
                };

                context.Usuarios.Add(nuevoUsuario);
                context.SaveChanges();
            }
        }
    }
}
