/*
 * Runs UI code under test while a WinForms timer answers its modal windows from a queue of
 * prepared answers, and adds small reflection and lookup helpers. The timer ticks on the UI
 * thread, so it keeps firing inside the nested message loop of each ShowDialog or MessageBox that
 * the action opens. Each modal form is answered once, and a test fails if answers are left over.
 * Application.OpenForms is process-wide, and parallel test runs are turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SSDTS.Tests
{
    /// <summary>
    /// Answers the modal windows that a user would answer: each MessageBox with OK is noted and
    /// closed; every other modal window takes the next answer: a DialogResult, a path for a file or
    /// folder dialog (a folder keeps the file name the dialog suggests), or an Action on the form.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        public static List<string> Run(Action action, params object[] answers)
        {
            var messages = new List<string>();
            var queue = new Queue<object>(answers);
            var handled = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                {
                    // handled.Add is false for a form already answered, so a form still visible on
                    // a later tick, such as one waiting on its BeginInvoke, is not answered twice.
                    if (handled.Add(form))
                    {
                        Answer(form, messages, queue);
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            // Every answer must have been used; a surplus means a dialog the test expected never
            // appeared.
            Xunit.Assert.Empty(queue);
            return messages;
        }

        private static void Answer(Form form, List<string> messages, Queue<object> queue)
        {
            // The message text is read from private fields. A box whose buttons are OK only is
            // closed without taking an answer, and any other box falls through to the queue.
            if (form.GetType().Name == "MessageBoxForm")
            {
                messages.Add((string)form.GetType().GetField("msgbox_text", Hidden).GetValue(form));
                if ((MessageBoxButtons)form.GetType().GetField("msgbox_buttons", Hidden).GetValue(form) == MessageBoxButtons.OK)
                {
                    form.DialogResult = DialogResult.OK;
                    return;
                }
            }
            // With the queue empty, the window is cancelled.
            object answer = queue.Count > 0 ? queue.Dequeue() : DialogResult.Cancel;
            // For a common dialog, the private owner field holds the dialog component behind the
            // form; this is null when the form has no such field.
            object dialog = form.GetType().GetField("owner", Hidden)?.GetValue(form);
            if (answer is DialogResult)
            {
                form.DialogResult = (DialogResult)answer;
            }
            else if (answer is Action<Form>)
            {
                ((Action<Form>)answer)(form);
            }
            else if (dialog is FileDialog)
            {
                string path = (string)answer;
                // For example, a folder answer out with suggested name two.xls becomes
                // out\two.xls.
                if (Directory.Exists(path))
                {
                    path = Path.Combine(path, Path.GetFileName(((FileDialog)dialog).FileName));
                }
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Hidden).GetValue(dialog)).Text = path;
                // Later, not in this tick: the dialog may open a message box of its own.
                form.BeginInvoke((MethodInvoker)(() => typeof(FileDialog).GetMethod("OnClickOpenSaveButton", Hidden).Invoke(dialog, new object[] { null, EventArgs.Empty })));
            }
            else
            {
                // Any other answer is taken as the selected path of a folder browser.
                typeof(FolderBrowserDialog).GetField("selectedPath", Hidden).SetValue(dialog, answer);
                form.DialogResult = DialogResult.OK;
            }
        }

        public static object Invoke(object target, string method, params object[] arguments)
        {
            return target.GetType().GetMethod(method, Hidden | BindingFlags.Public).Invoke(target, arguments);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches all descendants; index 0 throws when no control has that name.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static void Click(Form form, string text)
        {
            form.MainMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
        }

        public static string TempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "ssdts-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
