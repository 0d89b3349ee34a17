using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BackEnd.Tests
{
    /// <summary>Answers the modal dialogs that a WinForms action opens, as a user would.</summary>
    internal static class Dialogs
    {
        /// <summary>
        /// Runs the action while a timer hands each modal dialog it opens, once, to answer; the
        /// names of the dialogs' types come back in the order they opened.
        /// </summary>
        public static List<string> Answer(Action action, Action<Form> answer)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(form => form.Modal && answered.Add(form)).ToList())
                    {
                        seen.Add(form.GetType().Name);
                        answer(form);
                    }
                };
                timer.Start();
                action();
                Application.DoEvents();
            }

            return seen;
        }

        /// <summary>Chooses the file in a file dialog's form and gives true, or gives false for another form.</summary>
        public static bool ChooseFile(Form form, string path)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            if (!(form.GetType().GetField("owner", flags)?.GetValue(form) is FileDialog fileDialog))
                return false;

            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", flags).GetValue(fileDialog)).Text = path;
            ((Button)typeof(FileDialog).GetField("openSaveButton", flags).GetValue(fileDialog)).PerformClick();
            return true;
        }

        /// <summary>Waits for the condition while the UI thread's messages are handled.</summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }

            return true;
        }

        /// <summary>
        /// Does the action once the condition holds, checked by a timer of the UI thread, so a
        /// modal dialog's loop runs on meanwhile.
        /// </summary>
        public static void Once(Func<bool> condition, Action action)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                if (!condition())
                    return;
                timer.Dispose();
                action();
            };
            timer.Start();
        }

        public static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));
    }
}
