using System;
using System.Collections.Generic;
using System.Linq;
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
    }
}
