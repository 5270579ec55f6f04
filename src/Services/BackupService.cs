/*
 * Copies the application's local database file to a timestamped temporary file, posts it as
 * multipart form data to a backup endpoint, and records the upload time in the first
 * Configuraciones row. CreateAndUploadBackupAsync runs the whole path: it copies, notes whether a
 * backup date already exists, uploads, and after a first successful upload generates an
 * identification ticket PDF. The upload tries to delete the temporary copy whatever its outcome.
 * The remaining methods read and toggle the weekly schedule kept in that same settings row, which
 * ShouldAutoBackup evaluates.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using PrivaNo.Data;
using PrivaNo.Core.Entities;

namespace PrivaNo.Services
{
    public class BackupService
    {
        /// <summary>
        /// The variable is read on each access rather than once, and the built-in address is used
        /// when it is unset.
        /// </summary>
        private static string BACKUP_UPLOAD_URL => Environment.GetEnvironmentVariable("PRIVANO_BACKUP_URL") ?? "https://backup.example/ventas-escritorio/backup_upload.php";
        private const string BACKUP_TOKEN = "YOUR_BACKUP_TOKEN";
        private static readonly HttpClient _httpClient = new HttpClient();

        public static string GetDatabasePath()
        {
            string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string dbFolder = Path.Combine(baseDir, "PrivaNo");
            // This is a per-user location under LocalApplicationData\PrivaNo. CreateLocalBackup
            // throws FileNotFoundException when the file is not there.
            return Path.Combine(dbFolder, "PrivaNo_v3.db");
        }

        public static string CreateLocalBackup()
        {
            string dbPath = GetDatabasePath();
            if (!File.Exists(dbPath))
                throw new FileNotFoundException("No se encontró la base de datos.");

            string tempDir = Path.Combine(Path.GetTempPath(), "PrivaNo_Backups");
            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            // Names carry the time to the second, and File.Copy overwrites, so two backups made in
            // the same second share one file.
            string backupFileName = $"backup_{DateTime.Now:yyyyMMdd_HHmmss}.db";
            string backupPath = Path.Combine(tempDir, backupFileName);
            File.Copy(dbPath, backupPath, true);

            return backupPath;
        }

        public static async Task<(bool ok, string mensaje)> UploadBackupToServerAsync(string backupPath)
        {
            try
            {
                if (!File.Exists(backupPath))
                    return (false, "Archivo de backup no encontrado.");

                var licenseService = new LicenseService();
                string identifier = licenseService.GetHardwareId();
                // The dash-free identifier is sent both as a form field and inside the uploaded
                // file name backup_{identifier}.db.
                identifier = identifier.Replace("-", "");

                using var content = new MultipartFormDataContent();
                content.Add(new StringContent(BACKUP_TOKEN), "token");
                content.Add(new StringContent(identifier), "identifier");

                var fileBytes = File.ReadAllBytes(backupPath);
                var fileContent = new ByteArrayContent(fileBytes);
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                content.Add(fileContent, "backup", $"backup_{identifier}.db");

                var response = await _httpClient.PostAsync(BACKUP_UPLOAD_URL, content);
                string responseBody = await response.Content.ReadAsStringAsync();

                // A 2xx status alone is not enough, because the body must also contain "OK"
                // somewhere. Any other reply is returned with its numeric status and body text.
                if (response.IsSuccessStatusCode && responseBody.Contains("OK"))
                {
                    // Only a confirmed upload advances UltimoBackup, which ShouldAutoBackup and
                    // the first-backup check in CreateAndUploadBackupAsync both read.
                    UpdateLastBackupDate();
                    return (true, "Backup subido correctamente.");
                }
                else
                {
                    return (false, $"Error del servidor (HTTP {(int)response.StatusCode}): {responseBody}");
                }
            }
            catch (Exception ex)
            {
                return (false, "Error: " + ex.Message);
            }
            finally
            {
                // This runs on every exit, including the early return and exceptions, so the
                // temporary copy is removed. A failed delete is ignored so it cannot replace the
                // result.
                try { if (File.Exists(backupPath)) File.Delete(backupPath); } catch { }
            }
        }

        public static async Task<(bool ok, string mensaje)> CreateAndUploadBackupAsync()
        {
            try
            {
                string backupPath = CreateLocalBackup();
                // This is read before uploading, because a successful upload sets UltimoBackup and
                // a check afterwards would then find a date.
                bool isFirstBackup = GetLastBackupDate() == null;
                var result = await UploadBackupToServerAsync(backupPath);

                if (result.ok && isFirstBackup)
                {
                    try
                    {
                        // A failure while generating the PDF is swallowed so it cannot turn a
                        // successful upload into an error.
                        var pdfService = new PdfTicketService();
                        string generado = pdfService.GenerarTicketIdentificacionPdf();
                        if (!string.IsNullOrEmpty(generado))
                        {
                            result.mensaje += "\n\n¡PRIMER BACKUP EXITOSO!\nSe ha generado el TICKET DE IDENTIFICACIÓN en su Escritorio.\n(" + Path.GetFileName(generado) + ")";
                        }
                    }
                    catch { }
                }

                return result;
            }
            catch (Exception ex)
            {
                return (false, "Error al crear backup: " + ex.Message);
            }
        }

        public static bool ShouldAutoBackup()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                // A backup is due only on the configured weekday; BackupDiaSemana is cast to
                // DayOfWeek, so 0 is Sunday and 3 is Wednesday. A missing settings row or disabled
                // backups also return false.
                if (config == null || !config.BackupActivo || DateTime.Today.DayOfWeek != (DayOfWeek)config.BackupDiaSemana)
                    return false;
                if (config.UltimoBackup.HasValue)
                {
                    var ultimaFecha = config.UltimoBackup.Value.Date;
                    var hoy = DateTime.Today;
                    // Comparing dates rather than times prevents a second run on the same day.
                    // With Wednesday configured and a backup made earlier today this returns
                    // false, while a backup from last Wednesday lets it return true.
                    if (ultimaFecha == hoy)
                        return false;
                }
                return true;
            }
        }

        public static void UpdateLastBackupDate()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    // Without a settings row nothing is recorded, so GetLastBackupDate keeps
                    // returning null.
                    config.UltimoBackup = DateTime.Now;
                    context.SaveChanges();
                }
            }
        }

        public static DateTime? GetLastBackupDate()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                return config?.UltimoBackup;
            }
        }

        public static void ActivateAutoBackup()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    config.BackupActivo = true;
                    context.SaveChanges();
                }
            }
        }

        public static void DeactivateAutoBackup()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                if (config != null)
                {
                    config.BackupActivo = false;
                    context.SaveChanges();
                }
            }
        }

        public static bool IsAutoBackupActive()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                return config?.BackupActivo ?? false;
            }
        }

        public static DayOfWeek GetBackupDayOfWeek()
        {
            using (var context = new AppDbContext())
            {
                var config = context.Configuraciones.FirstOrDefault();
                // With no settings row this falls back to 0, which is Sunday.
                return (DayOfWeek)(config?.BackupDiaSemana ?? 0);
            }
        }

    }
}
