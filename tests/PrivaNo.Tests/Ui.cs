using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PrivaNo.Data;
using PrivaNo.Helpers;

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
            // Mono's WindowsFormsSynchronizationContext hands every awaited continuation to one
            // control, made on the first thread that built a window. Tests run on several threads,
            // so it is made again on this one, the single UI thread the program has.
            var invoke = typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static);
            var control = new Control();
            control.CreateControl();
            invoke?.SetValue(null, control);
        }

        public void Dispose()
        {
            Profile.Dispose();
            _unexpected.Dispose();
        }
    }

    /// <summary>
    /// Drives windows the way a user does: reads their controls, clicks their buttons and answers
    /// the modal windows (message boxes, file and input dialogs, the program's own dialogs) they open.
    /// </summary>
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

        /// <summary>Lets an awaited handler finish by pumping messages until the condition holds.</summary>
        public static void Until(Func<bool> condition)
        {
            var limit = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.Now > limit) throw new TimeoutException();
                Application.DoEvents();
                Thread.Sleep(10);
            }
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
