using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Helpers;
using UglyToad.PdfPig;

namespace PrivaNo.Tests
{
    /// <summary>
    /// A fresh profile with the database as the program creates it on first start.
    /// </summary>
    public abstract class ProfileTest : IDisposable
    {
        protected readonly TestProfile Profile = new TestProfile();
        private readonly Modal _unexpected = new Modal();

        protected ProfileTest()
        {
            using (var db = new AppDbContext()) db.Database.EnsureCreated();
            DatabaseFixer.FixSchema();
        }

        public void Dispose()
        {
            Profile.Dispose();
            _unexpected.Dispose();
        }
    }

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
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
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
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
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
            string home = System.IO.File.ReadLines("/etc/passwd").Select(l => l.Split(':')).First(f => f[0] == Environment.UserName)[5];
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

        public static T Ctl<T>(object form, string field) where T : class =>
            (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form);

        public static void Click(object form, string button) => Ctl<Button>(form, button).PerformClick();

        public static void Seleccionar(DataGridView grid, int fila) =>
            grid.CurrentCell = grid.Rows[fila].Cells.Cast<DataGridViewCell>().First(c => c.Visible);

        /// <summary>Message box text (Mono keeps it in a field), else the window title.</summary>
        public static string Describe(Form f) =>
            f.Text + ": " + (f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) ?? "");

        public static Action<Form> Answer(DialogResult result) => f => f.DialogResult = result;
        public static readonly Action<Form> Ok = Answer(DialogResult.OK), Yes = Answer(DialogResult.Yes);

        /// <summary>Types into the first text box (input box) and accepts.</summary>
        public static Action<Form> Type(string text) => f =>
        {
            f.Controls.OfType<TextBox>().First().Text = text;
            f.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
        };

        /// <summary>Types a full path as the file name of an open or save dialog and accepts it.</summary>
        public static Action<Form> File(string path) => f =>
        {
            f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        };

        /// <summary>
        /// Runs the action (e.g. a click on a button whose handler awaits a server) and then what
        /// the window awaits, on this thread, until the condition holds or time is up. Under Mono
        /// the forms' own context hands awaited work to the thread that first used Windows Forms,
        /// which may be another test's, so it would never run here.
        /// </summary>
        public static void RunUntil(Action action, Func<bool> condition, double seconds = 20)
        {
            var before = SynchronizationContext.Current;
            var queue = new Queue();
            SynchronizationContext.SetSynchronizationContext(queue);
            // Mono's Control constructor would put the forms' context back (e.g. for a message box
            // shown halfway through a handler), sending what is awaited after it elsewhere.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            try
            {
                action();
                var clock = Stopwatch.StartNew();
                while (!condition() && clock.Elapsed.TotalSeconds < seconds) { Application.DoEvents(); queue.Run(); Thread.Sleep(20); }
            }
            finally
            {
                WindowsFormsSynchronizationContext.AutoInstall = true;
                SynchronizationContext.SetSynchronizationContext(before);
            }
        }

        private sealed class Queue : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _work = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => _work.Enqueue((d, state));
            public void Run() { while (_work.TryDequeue(out var w)) w.Item1(w.Item2); }
        }
    }

    /// <summary>
    /// Answers, in order, each modal window opened while it is alive. A window no step is left
    /// for is cancelled after two seconds and fails the test on Dispose, so a test never hangs on
    /// a dialog (every test has one with no steps, see ProfileTest).
    /// </summary>
    public sealed class Modal : IDisposable
    {
        private static readonly HashSet<Form> Answered = new HashSet<Form>();
        private readonly Queue<Action<Form>> _steps;
        private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
        private Form? _waiting;
        private DateTime _since;
        private Exception? _error;

        /// <summary>Title and text of every window answered, in order.</summary>
        public List<string> Seen { get; } = new List<string>();

        public Modal(params Action<Form>[] steps)
        {
            _steps = new Queue<Action<Form>>(steps);
            _timer.Tick += (s, e) =>
            {
                var top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !f.IsDisposed);
                if (top == null || Answered.Contains(top)) return;
                if (top != _waiting) { _waiting = top; _since = DateTime.Now; }
                if (_steps.Count == 0 && DateTime.Now - _since < TimeSpan.FromSeconds(2)) return;
                Answered.Add(top);
                Seen.Add(Ui.Describe(top));
                var step = _steps.Count > 0 ? _steps.Dequeue() : f => throw new InvalidOperationException("Ventana no esperada: " + Ui.Describe(f));
                // Run from the dialog's own message loop, not inside Tick, so that a dialog the
                // step opens in turn is answered too.
                top.BeginInvoke((Action)(() =>
                {
                    try { step(top); }
                    catch (Exception ex)
                    {
                        _error ??= ex;
                        if (!top.IsDisposed) top.DialogResult = DialogResult.Cancel;
                    }
                }));
            };
            _timer.Start();
        }

        public void Dispose()
        {
            _timer.Dispose();
            if (_error != null) throw new Exception("Diálogo: " + _error.Message, _error);
            if (_steps.Count > 0) throw new Exception($"Quedaron {_steps.Count} diálogos sin abrir. Vistos: " + string.Join(" | ", Seen));
        }
    }
}
