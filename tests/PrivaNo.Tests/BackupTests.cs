/*
 * Tests the backup settings window, the upload to the local backup server and the backups that run
 * when the program starts. The constructor prepares the schema in the test profile. `Dispose`
 * restores the upload URL, which one test points at a path the server refuses. Uploads are found
 * by listing the server's data folder before and after a click. The start-up test configures the
 * AFIP CUIT and token, the weekly day and the desktop folder, then shows `Form1` and waits for its
 * dialogs and its AFIP session.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Forms;
using PrivaNo.Helpers;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    /// <summary>
    /// FormBackup driven through its controls; "backup now" uploads to the stand-in server that
    /// ./run.sh test starts (PRIVANO_BACKUP_URL), which keeps the file under PRIVANO_SERVERS_DATA.
    /// </summary>
    [Collection("Profile")]
    public class BackupTests : IDisposable
    {
        private readonly TestProfile _profile = new TestProfile();
        /// <summary>
        /// The URL as the run started, kept so `Dispose` can put it back after a test changes it.
        /// </summary>
        private readonly string _uploadUrl = Environment.GetEnvironmentVariable("PRIVANO_BACKUP_URL");

        public BackupTests()
        {
            // The tables are created first and `FixSchema` then runs on them, before any form
            // reads the settings.
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PRIVANO_BACKUP_URL", _uploadUrl);
            _profile.Dispose();
        }

        private static FormBackup Open()
        {
            var form = new FormBackup();
            form.Show();
            return form;
        }

        /// <summary>Clicks "backup now", lets the upload finish and answers its message; returns the message's caption.</summary>
        private static string BackupNow(Form form)
        {
            var boton = Ui.Find<Button>(form, "btnBackupAhora");
            // `Single` fails if the upload raised no message box, or more than one.
            return Ui.AnswerMessageBoxes(() => Ui.RunUntil(boton.PerformClick, () => boton.Enabled)).Single();
        }

        [Fact]
        public void WeeklySettings_SavedAndReadBack_OnlyTheChosenDayBacksUp()
        {
            // `DayOfWeek` counts from Sunday as 0, and the combo's index is compared against that
            // count.
            int hoy = (int)DateTime.Today.DayOfWeek;
            using (var form = Open())
            {
                Assert.False(Ui.Find<CheckBox>(form, "chkBackupActivo").Checked);
                Ui.Find<CheckBox>(form, "chkBackupActivo").Checked = true;
                // Picks tomorrow, wrapping around the week: on a Saturday (6), (6 + 1) % 7 = 0,
                // which is Sunday. No backup is due today.
                Ui.Find<ComboBox>(form, "cmbDiaSemana").SelectedIndex = (hoy + 1) % 7;
                Assert.Equal(new[] { "Éxito" }, Ui.AnswerMessageBoxes(Ui.Find<Button>(form, "btnGuardar").PerformClick));
            }
            Assert.False(BackupService.ShouldAutoBackup());

            using (var form = Open())
            {
                Assert.True(Ui.Find<CheckBox>(form, "chkBackupActivo").Checked);
                Assert.Equal((hoy + 1) % 7, Ui.Find<ComboBox>(form, "cmbDiaSemana").SelectedIndex);
                Ui.Find<ComboBox>(form, "cmbDiaSemana").SelectedIndex = hoy;
                Ui.AnswerMessageBoxes(Ui.Find<Button>(form, "btnGuardar").PerformClick);
            }
            // With today's day saved the backup is due. Unticking the box below turns it off
            // again, whatever the day.
            Assert.True(BackupService.ShouldAutoBackup());

            using (var form = Open())
            {
                Ui.Find<CheckBox>(form, "chkBackupActivo").Checked = false;
                Ui.AnswerMessageBoxes(Ui.Find<Button>(form, "btnGuardar").PerformClick);
            }
            Assert.False(BackupService.ShouldAutoBackup());
        }

        [Fact]
        public void BackupNow_ServerKeepsTheDatabase_LastDateFollows()
        {
            string data = Environment.GetEnvironmentVariable("PRIVANO_SERVERS_DATA");
            if (string.IsNullOrEmpty(_uploadUrl) || string.IsNullOrEmpty(data))
                throw new InvalidOperationException("PRIVANO_BACKUP_URL no apunta al servidor local: ejecute ./run.sh test");
            using (var db = new AppDbContext())
            {
                db.Configuraciones.Find(1).UltimoBackup = new DateTime(2024, 3, 1, 10, 0, 0); // not the first backup
                db.SaveChanges();
            }
            string carpeta = Path.Combine(data, "backups");
            // Lists every uploaded `.db` file under the server's backups folder, or none when the
            // folder is not there yet.
            string[] Subidos() => Directory.Exists(carpeta) ? Directory.GetFiles(carpeta, "*.db", SearchOption.AllDirectories) : new string[0];
            var antes = Subidos();

            using var form = Open();
            Assert.Equal("Último backup: 01/03/2024 10:00", Ui.Find<Label>(form, "lblUltimoBackup").Text);
            Assert.Equal("Backup", BackupNow(form));

            // The upload is the one file that was not there before the click.
            string subido = Assert.Single(Subidos().Except(antes));
            // A SQLite database file begins with the 15-byte header "SQLite format 3", so the
            // upload is the database itself.
            Assert.StartsWith("SQLite format 3", Encoding.ASCII.GetString(File.ReadAllBytes(subido), 0, 15));
            Assert.Equal(DateTime.Today, BackupService.GetLastBackupDate()?.Date);
            // The label updates at once, with the new date formatted dd/MM/yyyy.
            Assert.StartsWith("Último backup: " + DateTime.Today.ToString("dd/MM/yyyy"), Ui.Find<Label>(form, "lblUltimoBackup").Text);
        }

        [Fact]
        public void Start_OpensTheAfipSession_OffersTheUpdate_RunsTheDueWeeklyBackup_FirstWritesTheTicket()
        {
            // The identification ticket goes to the desktop: point it into the profile, at a folder not made yet.
            string escritorio = Path.Combine(_profile.Root, "Escritorio");
            Directory.CreateDirectory(Path.Combine(_profile.Root, "config"));
            File.WriteAllText(Path.Combine(_profile.Root, "config", "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{escritorio}\"\n");
            using (var db = new AppDbContext())
            {
                var config = db.Configuraciones.Find(1);
                (config.Cuit, config.AfipAccessToken) = ("20000000001", Environment.GetEnvironmentVariable("PRIVANO_SERVERS_AFIP_TOKEN") ?? "privano-afip-token");
                (config.BackupActivo, config.BackupDiaSemana) = (true, (int)DateTime.Today.DayOfWeek);
                db.SaveChanges();
            }
            // With no session stored, the AFIP session the start opens can be seen below.
            AfipConfig.Token = AfipConfig.Sign = null;
            // Answers No to the update offer and OK to every other dialog.
            Action<Form> answer = f => f.DialogResult = f.Text == "Actualización Disponible" ? DialogResult.No : DialogResult.OK;

            using (var form = new Form1())
            using (var modal = new Modal(answer, answer))
            {
                // Waits until both dialogs have shown and the AFIP session has been opened.
                Ui.RunUntil(form.Show, () => modal.Seen.Count == 2 && AfipConfig.Token != null);
                Assert.Contains(modal.Seen, s => s.StartsWith("Actualización Disponible: ¡Nueva versión disponible!"));
                Assert.Contains(modal.Seen, s => s.StartsWith("Backup Automático"));
            }
            Assert.NotNull(AfipConfig.Sign);
            Assert.Equal(DateTime.Today, BackupService.GetLastBackupDate()?.Date);
            // Exactly one ticket PDF was written, into the desktop folder the program created.
            Assert.Single(Directory.GetFiles(escritorio, "Nexus_Ticket_ID_*.pdf"));
        }

        [Fact]
        public void BackupNow_ServerRefuses_ReportsFailure_LastDateKept()
        {
            // Appending "-no-existe" sends the upload to a path the server refuses. The fallback
            // address is used when the variable is unset.
            Environment.SetEnvironmentVariable("PRIVANO_BACKUP_URL", (_uploadUrl ?? "http://127.0.0.1:9/backup/upload") + "-no-existe");
            using var form = Open();
            Assert.Equal("Error de Backup", BackupNow(form));
            Assert.Equal("El backup no se pudo subir.", Ui.Find<Label>(form, "lblEstado").Text);
            // No date is stored after a failed upload, so the label still reads "nunca".
            Assert.Null(BackupService.GetLastBackupDate());
            Assert.Equal("Último backup: nunca", Ui.Find<Label>(form, "lblUltimoBackup").Text);
        }
    }
}
