/*
 * Authenticates users against the Usuarios table and keeps the signed-in user in a static property
 * shared by every AuthService instance. Login checks a password with VerifyPassword and rewrites a
 * stored plain SHA-256 hex digest in the salted PBKDF2 format. ForceLogin instead accepts an HMAC
 * token derived from the stored hash. HashPassword and VerifyPassword share the
 * "pbkdf2$count$salt$hash" layout, and RegistrarUsuario creates accounts in it.
 */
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
        /// <summary>
        /// Process-wide session state, set only by Login and ForceLogin and cleared by Logout; it
        /// holds an entity read from a context that is disposed before those methods return.
        /// </summary>
        public static Usuario UsuarioActual { get; private set; }

        public bool Login(string username, string password)
        {
            using (var context = new AppDbContext())
            {
                // Inactive users are filtered out in the query, so they get the same false result
                // as an unknown name.
                var user = context.Usuarios.FirstOrDefault(u => u.Username == username && u.Activo);
                if (user == null) return false;

                if (VerifyPassword(password, user.PasswordHash))
                {
                    // Un hash SHA-256 sin sal (versiones anteriores, admin de fábrica) se reemplaza al entrar.
                    if (!user.PasswordHash.StartsWith("pbkdf2$")) { user.PasswordHash = HashPassword(password); context.SaveChanges(); }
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

        public bool ForceLogin(string username, string token)
        {
            using (var context = new AppDbContext())
            {
                var user = context.Usuarios.FirstOrDefault(u => u.Username == username && u.Activo);
                // The token is recomputed from the current PasswordHash, so a token issued before
                // Login upgraded a legacy hash to PBKDF2 no longer matches.
                if (user != null && token == RememberToken(user))
                {
                    UsuarioActual = user;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prueba de "Recordar usuario" guardada en LocalConfig: sale del hash de la contraseña, así
        /// que no se escribe a mano para otro usuario y deja de valer al cambiar la contraseña.
        /// </summary>
        public static string RememberToken(Usuario user)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(user.PasswordHash)))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(user.Username)));
        }

        /// <summary>Contraseña con sal propia: "pbkdf2$iteraciones$sal$hash" (PBKDF2-SHA256, Base64).</summary>
        public static string HashPassword(string password)
        {
            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            return $"pbkdf2${Iteraciones}${Convert.ToBase64String(salt)}${Convert.ToBase64String(Pbkdf2(password, salt, Iteraciones))}";
        }

        /// <summary>Compara con un hash de HashPassword o con el SHA-256 hexadecimal de antes.</summary>
        public static bool VerifyPassword(string password, string stored)
        {
            string[] parts = stored.Split('$');
            // Anything that is not exactly four '$'-separated parts starting with "pbkdf2" is
            // treated as a legacy digest. That string comparison is case-sensitive, so it matches
            // only lowercase hex of the kind ComputeSha256Hash produces.
            if (parts.Length != 4 || parts[0] != "pbkdf2") return ComputeSha256Hash(password) == stored;
            byte[] expected = Convert.FromBase64String(parts[3]);
            // The iteration count and salt are read from the stored string, so changing
            // Iteraciones affects only hashes created afterwards.
            byte[] actual = Pbkdf2(password, Convert.FromBase64String(parts[2]), int.Parse(parts[1]));
            // Starting with the XOR of the lengths makes any length mismatch non-zero. The loop
            // then ORs in every byte difference without stopping early: 32 matching bytes leave
            // diff at 0, and one differing byte makes it non-zero.
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < Math.Min(expected.Length, actual.Length); i++) diff |= expected[i] ^ actual[i];
            return diff == 0;
        }

        private const int Iteraciones = 100000;

        private static byte[] Pbkdf2(string password, byte[] salt, int iteraciones)
        {
            // 32 bytes is the SHA-256 output size and is the length HashPassword stores.
            using (var kdf = new Rfc2898DeriveBytes(password, salt, iteraciones, HashAlgorithmName.SHA256)) return kdf.GetBytes(32);
        }

        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Two lowercase hex digits per byte give a 64-character string for the 32-byte
                    // digest.
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        public void RegistrarUsuario(string username, string password, string nombre, string rol)
        {
            using (var context = new AppDbContext())
            {
                // The duplicate check ignores Activo, so the name of an inactive user stays taken.
                if (context.Usuarios.Any(u => u.Username == username))
                {
                    throw new Exception("El nombre de usuario ya existe.");
                }

                var nuevoUsuario = new Usuario
                {
                    Username = username,
                    PasswordHash = HashPassword(password),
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
