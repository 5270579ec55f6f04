using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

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
            try
            {
                action();
                var clock = Stopwatch.StartNew();
                while (!condition() && clock.Elapsed.TotalSeconds < seconds) { Application.DoEvents(); queue.Run(); Thread.Sleep(20); }
            }
            finally { SynchronizationContext.SetSynchronizationContext(before); }
        }

        private sealed class Queue : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _work = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => _work.Enqueue((d, state));
            public void Run() { while (_work.TryDequeue(out var w)) w.Item1(w.Item2); }
        }
    }
}
