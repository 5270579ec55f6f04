/*
 * Stores and checks a software license kept as an AES-encrypted JSON file in the user's local
 * application data folder. ValidateLicense decrypts and deserializes the file, then checks
 * hardware ID, expiry and signature in that order. When no file exists, it first creates a 30-day
 * demo license. The demo start date is also kept, encrypted, in the current user's registry, so a
 * recreated demo keeps its first expiry. GenerateLicenseKey builds the same encrypted format that
 * ActivateLicense accepts and stores, and encryption and signing both derive from SECRET_KEY.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Management;

namespace PrivaNo.Services
{
    /// <summary>
    /// Payload of a license file; Signature covers every other field, with ExpirationDate included
    /// only to the day.
    /// </summary>
    public class LicenseInfo
    {
        public string HardwareId { get; set; } = "";
        public string LicensedTo { get; set; } = "";
        public DateTime ExpirationDate { get; set; }
        public string LicenseType { get; set; } = "Standard";
        public string Signature { get; set; } = "";
    }

    public partial class LicenseService
    {
        /// <summary>
        /// Feeds the signature hash and, padded or cut, the AES key and IV; changing it makes every
        /// existing license file and stored registry value unreadable.
        /// </summary>
        private const string SECRET_KEY = "YOUR_LICENSE_SECRET_KEY"; // Clave secreta para firmar licencias
        private const string LICENSE_FILE = "license.lic";
        private const string APP_FOLDER = "PrivaNo";

        private string _licensePath;

        /// <summary>
        /// Creates the folder up front so later writes to _licensePath need not check for it.
        /// </summary>
        public LicenseService()
        {
            string appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), APP_FOLDER);
            if (!Directory.Exists(appDataPath))
                Directory.CreateDirectory(appDataPath);
            
            _licensePath = Path.Combine(appDataPath, LICENSE_FILE);
        }

        /// <summary>
        /// Obtiene el Hardware ID único de la máquina usando múltiples identificadores: CPU ID, Motherboard Serial y Disco Serial
        /// </summary>
        public string GetHardwareId()
        {
            try
            {
                string cpuId = GetWMIValue("Win32_Processor", "ProcessorId");
                string boardId = GetWMIValue("Win32_BaseBoard", "SerialNumber");
                string diskId = GetWMIValue("Win32_DiskDrive", "SerialNumber");

                string combined = $"{cpuId}-{boardId}-{diskId}";

                using (SHA256 sha256 = SHA256.Create())
                {
                    byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(combined));
                    // The SHA-256 of the three values joined by dashes is cut to its first 16
                    // uppercase hex digits and grouped as XXXX-XXXX-XXXX-XXXX, so unchanged
                    // hardware gives the same ID on every call.
                    string hexHash = BitConverter.ToString(hash).Replace("-", "").Substring(0, 16);
                    return $"{hexHash.Substring(0, 4)}-{hexHash.Substring(4, 4)}-{hexHash.Substring(8, 4)}-{hexHash.Substring(12, 4)}";
                }
            }
            catch
            {
                // Fallback estático por si falla WMI
                return "DEMO-0000-0000-0000";
            }
        }

        /// <summary>
        /// Valida la licencia actual del sistema
        /// </summary>
        public (bool isValid, LicenseInfo license, string message) ValidateLicense()
        {
            try
            {
                if (!File.Exists(_licensePath))
                {
                    // Si no hay licencia, crear una de prueba por defecto
                    CreateDemoLicense();
                }

                // Any exception from reading, Base64 decoding, decryption or JSON parsing lands in
                // the catch below and is reported as a failed validation.
                string encryptedData = File.ReadAllText(_licensePath);
                string decryptedData = Decrypt(encryptedData);
                LicenseInfo? license = JsonConvert.DeserializeObject<LicenseInfo>(decryptedData);

                if (license == null)
                    return (false, null!, "Licencia corrupta.");

                // Verificar Hardware ID
                string currentHardwareId = GetHardwareId();
                // A case-sensitive string comparison against the ID computed now.
                if (license.HardwareId != currentHardwareId)
                {
                    // Si es DEMO y cambió el hardware, se regenera el demo para este equipo
                    if (license.LicenseType == "DEMO")
                    {
                        CreateDemoLicense();
                        // The new demo carries the current hardware ID, so the recursive call
                        // passes this check, and the registry start date keeps its expiry
                        // unchanged.
                        return ValidateLicense();
                    }
                    return (false, license, "Licencia no válida para este equipo.\nHardware ID actual: " + currentHardwareId);
                }

                // Verificar Expiración
                if (license.ExpirationDate < DateTime.Now)
                {
                    // Whole days overdue, truncated: 2.7 days past expiry reports 2.
                    int diasAtrasados = (int)(DateTime.Now - license.ExpirationDate).TotalDays;
                    if (license.LicenseType == "DEMO")
                    {
                        return (false, license, $"Período de prueba DEMO expirado hace {diasAtrasados} días.\n\n📞 Contacto para adquirir licencia:\n    WhatsApp: 5550000000");
                    }
                    return (false, license, $"Licencia expirada el {license.ExpirationDate:dd/MM/yyyy}\n\n📞 Contacto para renovar:\n    WhatsApp: 5550000000");
                }

                // Verificar Firma
                string calculatedSignature = GenerateSignature(license);
                // Checked after expiry, so an expired license reports its expiry even if its
                // signature does not match.
                if (license.Signature != calculatedSignature)
                {
                    return (false, license, "Firma de licencia inválida.");
                }

                // Sincronizar fecha de inicio en el registro para persistencia
                if (license.LicenseType == "DEMO")
                {
                    // Restores a missing registry start date from a valid demo license, so
                    // deleting the registry value does not reset the demo period.
                    SyncRegistryDemoDate(license.ExpirationDate);
                }

                return (true, license, "Licencia válida");
            }
            catch (Exception ex)
            {
                return (false, null!, "Error al validar licencia: " + ex.Message);
            }
        }

        /// <summary>
        /// Crea una licencia de prueba de 30 días válida para este hardware, recuperando la fecha de inicio de la demo del registro
        /// </summary>
        public void CreateDemoLicense()
        {
            string hardwareId = GetHardwareId();
            
            // Obtener o establecer la fecha de inicio del DEMO en el registro para que persista incluso si borran el archivo .lic
            DateTime demoStart = GetOrSetDemoStartDate();
            // The demo lasts 30 days from the stored start, and the license file is overwritten.
            DateTime expirationDate = demoStart.AddDays(30);

            string license = GenerateLicenseKey(
                hardwareId,
                "Versión DEMO - Prueba 30 días",
                expirationDate,
                "DEMO");

            File.WriteAllText(_licensePath, license);
        }

        /// <summary>
        /// Returns the demo start stored in DemoInit under HKCU\Software\PrivaNo\Preferences,
        /// creating the key if needed. A value that cannot be decrypted or parsed is replaced with
        /// the current time. If the registry cannot be used at all, the current time is returned
        /// without storing anything.
        /// </summary>
        private DateTime GetOrSetDemoStartDate()
        {
            try
            {
                using (RegistryKey? key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaNo\Preferences"))
                {
                    if (key != null)
                    {
                        object? val = key.GetValue("DemoInit");
                        if (val != null)
                        {
                            try
                            {
                                string decrypted = Decrypt(val.ToString() ?? "");
                                if (DateTime.TryParse(decrypted, out DateTime start))
                                    return start;
                            }
                            catch { }
                        }

                        // No existe registro previo de inicio de DEMO: registrar ahora
                        DateTime now = DateTime.Now;
                        // The round-trip "O" format lets DateTime.TryParse read the value back
                        // with its time.
                        key.SetValue("DemoInit", Encrypt(now.ToString("O")));
                        return now;
                    }
                }
            }
            catch { }
            return DateTime.Now;
        }

        /// <summary>
        /// Writes only when the value is absent and never overwrites an existing start date.
        /// </summary>
        private void SyncRegistryDemoDate(DateTime expirationDate)
        {
            try
            {
                using (RegistryKey? key = Registry.CurrentUser.CreateSubKey(@"Software\PrivaNo\Preferences"))
                {
                    if (key != null && key.GetValue("DemoInit") == null)
                    {
                        // Mirrors the 30 days in CreateDemoLicense, so an expiry 30 days after a
                        // start maps back to that start.
                        DateTime calculatedStart = expirationDate.AddDays(-30);
                        key.SetValue("DemoInit", Encrypt(calculatedStart.ToString("O")));
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Obtiene el número de días restantes de la licencia actual
        /// </summary>
        public int GetDaysRemaining()
        {
            // Goes through ValidateLicense, so this call may create a demo license file as a side
            // effect.
            var (isValid, license, _) = ValidateLicense();
            if (isValid && license != null)
            {
                // Truncated toward zero: 2.9 days left returns 2, and less than a day returns 0,
                // the same as an invalid license.
                return (int)(license.ExpirationDate - DateTime.Now).TotalDays;
            }
            return 0;
        }

        /// <summary>
        /// Activa una licencia a partir de una clave proporcionada
        /// </summary>
        public (bool success, string message) ActivateLicense(string licenseKey)
        {
            try
            {
                // The key is the same Base64 text that the license file holds.
                string decryptedData = Decrypt(licenseKey);
                LicenseInfo? license = JsonConvert.DeserializeObject<LicenseInfo>(decryptedData);

                if (license == null)
                    return (false, "Clave de licencia inválida.");

                string currentHardwareId = GetHardwareId();
                // Hardware and signature are checked here but expiry is not; ValidateLicense
                // reports it on the next check.
                if (license.HardwareId != currentHardwareId)
                {
                    return (false, "Esta licencia es para otro equipo.\nSu Hardware ID es: " + currentHardwareId);
                }

                string expectedSignature = GenerateSignature(license);
                if (license.Signature != expectedSignature)
                {
                    return (false, "Clave de licencia corrupta o manipulada.");
                }

                // Guardar licencia
                File.WriteAllText(_licensePath, licenseKey);

                return (true, $"Licencia activada correctamente.\nVálida hasta: {license.ExpirationDate:dd/MM/yyyy}");
            }
            catch
            {
                return (false, "Clave de licencia inválida o corrupta.");
            }
        }

        /// <summary>
        /// Genera una clave de licencia cifrada (para usar en el generador de claves)
        /// </summary>
        public static string GenerateLicenseKey(string hardwareId, string licensedTo, DateTime expirationDate, string licenseType = "Standard")
        {
            LicenseInfo license = new LicenseInfo
            {
                HardwareId = hardwareId,
                LicensedTo = licensedTo,
                ExpirationDate = expirationDate,
                LicenseType = licenseType
            };

            // Computed while Signature is still empty; the signed data excludes Signature, so
            // ValidateLicense can recompute it from the deserialized fields.
            license.Signature = GenerateSignature(license);
            string json = JsonConvert.SerializeObject(license);
            return Encrypt(json);
        }

        private static string GenerateSignature(LicenseInfo license)
        {
            // Fields are joined with '|' plus the secret. The date uses yyyyMMdd, so two expiries
            // on the same day with different times share a signature.
            string data = $"{license.HardwareId}|{license.LicensedTo}|{license.ExpirationDate:yyyyMMdd}|{license.LicenseType}|{SECRET_KEY}";
            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(data));
                // Base64 of the 32-byte digest, 44 characters long.
                return Convert.ToBase64String(hash);
            }
        }

        private static string Encrypt(string plainText)
        {
            // The secret is padded with spaces and cut to 32 characters for the key and 16 for the
            // IV; for ASCII text that gives 32 and 16 bytes, an AES-256 key and one block. Encrypt
            // and Decrypt must derive them identically.
            byte[] key = Encoding.UTF8.GetBytes(SECRET_KEY.PadRight(32).Substring(0, 32));
            byte[] iv = Encoding.UTF8.GetBytes(SECRET_KEY.PadRight(16).Substring(0, 16));

            // Uses the default Aes mode and padding, CBC with PKCS7, which Decrypt must match.
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
                    byte[] encrypted = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
                    return Convert.ToBase64String(encrypted);
                }
            }
        }

        /// <summary>
        /// Inverse of Encrypt. Bad Base64 throws FormatException, and a wrong key or bad padding
        /// throws CryptographicException; both are left to the caller.
        /// </summary>
        private static string Decrypt(string encryptedText)
        {
            byte[] key = Encoding.UTF8.GetBytes(SECRET_KEY.PadRight(32).Substring(0, 32));
            byte[] iv = Encoding.UTF8.GetBytes(SECRET_KEY.PadRight(16).Substring(0, 16));

            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                    byte[] decrypted = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
                    return Encoding.UTF8.GetString(decrypted);
                }
            }
        }

        /// <summary>
        /// Obtiene información del estado de licencia para mostrar en UI
        /// </summary>
        public string GetLicenseStatus()
        {
            // On failure, the message from ValidateLicense is shown under the cross.
            var (isValid, license, message) = ValidateLicense();
            
            if (isValid && license != null)
            {
                return $"✓ Licenciado a: {license.LicensedTo}\n" +
                       $"  Tipo: {license.LicenseType}\n" +
                       $"  Válido hasta: {license.ExpirationDate:dd/MM/yyyy}";
            }
            
            return $"✗ Sin licencia válida\n  {message}";
        }
    }
}
