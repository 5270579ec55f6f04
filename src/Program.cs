/*
 * Starts the desktop application in four stages: it prepares a local configuration, requires a
 * valid license (offering activation if needed), prepares the database for the configured
 * provider, then alternates between the login dialog and the main window. The configuration loaded
 * at the start supplies the database provider and the remembered credentials used later. The
 * program stops before any database work unless the license check passes or activation is
 * confirmed. Database setup and schema repair finish before the first login, and the login and
 * main-window cycle repeats while a session ends with no current user.
 */
using Microsoft.Data.Sqlite;
using PrivaNo.Services;
using PrivaNo.Data;
using PrivaNo.Forms;
using System;
using System.IO;
using System.Windows.Forms;

namespace PrivaNo
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded apartment for its dialogs and
        /// message loop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 1. Setup Básico
            ApplicationConfiguration.Initialize();
            
            // This path is used only to decide whether defaults must be written; reading goes
            // through the service.
            string configPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 
                "PrivaNo", 
                "config.local.json"
            );
            
            // Si no existe el archivo de configuración, lo creamos con valores por defecto.
            var configService = new PrivaNo.Services.LocalConfigService();
            if (!File.Exists(configPath))
            {
                configService.SaveConfig(PrivaNo.Core.Models.LocalConfig.DefaultSQLite()); // Guardará el JSON con defaults (SQLite)
            }
            
            var localConfig = configService.LoadConfig(); // Carga para usar luego en la lógica

            // 2. Licencia
            var licenseService = new LicenseService();
            // The validation result decides whether activation is needed, and licenseInfo carries
            // the license type checked for the demo notice.
            var (isValid, licenseInfo, errorMessage) = licenseService.ValidateLicense();
            
            if (!isValid)
            {
                using (var formActivacion = new FormActivacion())
                {
                    // Any result other than OK, including closing the window, ends the program
                    // before the database or main window are touched.
                    if (formActivacion.ShowDialog() != DialogResult.OK)
                    {
                        MessageBox.Show("El software requiere una licencia válida para funcionar.", 
                            "Licencia Requerida", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Recargar validación tras activar
                (isValid, licenseInfo, errorMessage) = licenseService.ValidateLicense();
            }
            
            // Advertencia DEMO
            if (isValid && licenseInfo != null && licenseInfo.LicenseType == "DEMO")
            {
                // Reached only for a valid DEMO license, so the remaining-day notice appears once
                // per start.
                int days = licenseService.GetDaysRemaining();
                MessageBox.Show(
                    $"⚠️ VERSIÓN DE DEMOSTRACIÓN\n\n" +
                    $"Le quedan {days} días de prueba.\n\n" +
                    $"Para adquirir una licencia completa:\n" +
                    $"📞 WhatsApp: 1100000000",
                    "Licencia DEMO",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
            }
            
            // 3. Base de Datos y UI
            try 
            {
                // The SQLite file is copied into this folder, so the folder must exist before
                // File.Copy runs.
                string appDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrivaNo");
                if (!Directory.Exists(appDataDir)) Directory.CreateDirectory(appDataDir);
                
                // --- MIGRACION / SETUP DB (PROVIDER BASED) ---
                if (localConfig.DatabaseProvider == "MySQL")
                {
                    // Para MySQL, asumimos que la BD ya existe en el servidor (o usamos EnsureCreated)
                    // No copiamos archivos locales.
                    using (var ctx = new AppDbContext())
                    {
                        // A failure here is shown but not rethrown, so startup still goes on to
                        // schema repair and login.
                        try 
                        { 
                            // EnsureCreated para asegurar que existan las tablas en el servidor si es la primera vez
                            ctx.Database.EnsureCreated(); 
                        } 
                        catch (Exception ex)
                        {
                            MessageBox.Show("No se pudo preparar la base de datos MySQL:\n\n" + ex.Message, "Error de Base de Datos", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else // SQLite default
                {
                    // --- MIGRACION / SEEDING NEXUS DB V3 ---
                    string dbPath = Path.Combine(appDataDir, "PrivaNo_v3.db");
                    // Setup runs only when the file is absent, so an existing database is never
                    // replaced or reseeded.
                    if (!File.Exists(dbPath))
                    {
                        string sourceDb = Path.Combine(AppContext.BaseDirectory, "Resources", "PrivaNo_v3.db");
                        if (File.Exists(sourceDb))
                        {
                            // The bundled database next to the executable becomes the starting
                            // file.
                            File.Copy(sourceDb, dbPath);
                            
                            // Any failure while seeding is caught and ignored, so startup
                            // continues even if the admin row was not written.
                            try 
                            {
                                using (var connection = new SqliteConnection($"Data Source={dbPath}"))
                                {
                                    connection.Open();
                                    using var cmd = connection.CreateCommand();
                                    // This is an upsert keyed on Username, which needs a unique
                                    // constraint on that column. If the copied file already holds
                                    // an admin row, its hash is replaced and the row is
                                    // reactivated instead of duplicated.
                                    cmd.CommandText = @"
                                    INSERT INTO Usuarios (Username, PasswordHash, NombreCompleto, Rol, Activo)
                                    VALUES ('admin', '8c6976e5b5410415bde908bd4dee15dfb167a9c873fc4bb8a81f6f2ab448a918', 'Administrador', 'Admin', 1)
                                    ON CONFLICT(Username) DO UPDATE SET
                                        PasswordHash = '8c6976e5b5410415bde908bd4dee15dfb167a9c873fc4bb8a81f6f2ab448a918',
                                        Activo = 1;";
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            catch 
                            { 
                            }
                        }
                        else
                        {
                            // With no bundled file, the context creates the schema instead, and no
                            // admin row is seeded.
                            using (var db = new AppDbContext()) { db.Database.EnsureCreated(); }
                        }
                    }
                }
                
                // Fix schema: Add any missing columns
                PrivaNo.Helpers.DatabaseFixer.FixSchema();
                
                // 4. Bucle de Login via AutoLogin
                bool continuar = true;
                
                // This is set only when the remembered user and token are accepted, which lets the
                // first pass of the loop skip the login dialog.
                bool autoLoginSuccess = false;
                if (!string.IsNullOrEmpty(localConfig.RememberedUsername))
                {
                    var auth = new AuthService();
                    // A false result just falls back to the normal login dialog.
                    if (auth.ForceLogin(localConfig.RememberedUsername, localConfig.RememberedToken))
                    {
                        autoLoginSuccess = true;
                    }
                }

                // Each pass shows login (unless auto-login applies), then runs the main window
                // until it closes.
                while (continuar)
                {
                    if (!autoLoginSuccess)
                    {
                        using (var login = new FormLogin())
                        {
                            // Cancelling login leaves the loop, and Main returns.
                            if (login.ShowDialog() != DialogResult.OK)
                            {
                                continuar = false;
                                break; 
                            }
                        }
                    }
                    autoLoginSuccess = false; // Reset for the next loop iteration (lock screen return)

                    // Application.Run blocks until this window closes, and a new Form1 is created
                    // on every pass.
                    Application.Run(new Form1());

                    // A cleared current user after the window closes sends control back to the
                    // login dialog. A user still set means the program ends.
                    if (PrivaNo.Services.AuthService.UsuarioActual == null)
                    {
                        continuar = true;
                    }
                    else
                    {
                        continuar = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes setup or the loop ends the program after its message
                // and stack trace are shown.
                MessageBox.Show(
                    $"Ocurrió un error crítico al iniciar la aplicación:\n\n{ex.Message}\n\nStack Trace:\n{ex.StackTrace}",
                    "Error Fatal de Inicio",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }
    }
}
