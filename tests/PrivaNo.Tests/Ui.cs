using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UglyToad.PdfPig;

namespace PrivaNo.Tests
{
    /// <summary>Drives forms through their own controls, as a user would.</summary>
    public static class Ui
    {
        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>
        /// Runs the action and answers each MessageBox it shows with its first button (OK / Yes),
        /// so nothing blocks; returns the boxes' captions in order.
        /// </summary>
        public static List<string> AnswerMessageBoxes(Action action)
        {
            var captions = new List<string>();
            using var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    captions.Add(box.Text);
                    box.Controls.OfType<Button>().First().PerformClick();
                }
            };
            timer.Start();
            action();
            return captions;
        }

        /// <summary>A key pressed on the control: its KeyDown handlers run.</summary>
        public static void Press(Control control, Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });

        /// <summary>
        /// Runs the action and, once a dialog of type T is shown (modal, so the action waits for
        /// it), hands it to <paramref name="drive"/>, which should close it.
        /// </summary>
        public static void Drive<T>(Action action, Action<T> drive) where T : Form
        {
            using var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null) return;
                timer.Stop();
                drive(dialog);
            };
            timer.Start();
            action();
        }

        /// <summary>
        /// The words of the page printed since <paramref name="desde"/> that holds the text: the
        /// default printer is CUPS' cups-pdf, which writes each job as a PDF to ~/PDF of the
        /// printing user (the home in the user database, not $HOME). The file is removed.
        /// </summary>
        public static string Printed(DateTime desde, string texto)
        {
            string home = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
            string dir = Path.Combine(home, "PDF");
            var reloj = Stopwatch.StartNew();
            while (reloj.Elapsed.TotalSeconds < 30)
            {
                var nuevos = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*.pdf").Where(f => f.LastWriteTime >= desde) : Enumerable.Empty<FileInfo>();
                foreach (var file in nuevos)
                {
                    string text;
                    try
                    {
                        using var pdf = PdfDocument.Open(file.FullName);
                        text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                    }
                    catch (Exception) { continue; } // still being written
                    if (!text.Contains(texto)) continue;
                    file.Delete();
                    return text;
                }
                System.Threading.Thread.Sleep(200);
            }
            throw new Xunit.Sdk.XunitException($"No printed page holding \"{texto}\" reached {dir}. Printing goes to the default CUPS printer (cups-pdf); ./run.sh test starts cupsd and adds it.");
        }
    }
}
