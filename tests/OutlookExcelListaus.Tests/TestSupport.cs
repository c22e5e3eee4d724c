using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinForms and Loc.Language are shared by all tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookExcelListaus.Tests
{
    internal static class TestSupport
    {
        public static string MailboxPath
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs", "mailbox")))
                    dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs", "mailbox");
            }
        }

        /// <summary>
        /// Runs <paramref name="run"/> and hands each other form that opens meanwhile, modal ones too, once to
        /// <paramref name="onForm"/>; message boxes are closed and their texts returned. The hand-over is posted,
        /// since Mono does not tick a timer again inside its own tick.
        /// </summary>
        public static List<string> WithDialogs(Action run, Action<Form> onForm)
        {
            HashSet<Form> seen = new HashSet<Form>();
            List<string> messages = new List<string>();
            Exception failure = null;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible && seen.Add(form)) form.BeginInvoke(new Action(delegate
                        {
                            // A failure closes the form, so that a modal loop cannot hang the test run.
                            try
                            {
                                string text = MessageText(form);
                                if (text == null) onForm(form);
                                else { messages.Add(text); form.Close(); }
                            }
                            catch (Exception e) { failure = failure ?? e; form.Close(); }
                        }));
                };
                timer.Start();
                run();
            }
            if (failure != null) throw failure;
            return messages;
        }

        /// <summary>The text of a message box, or null for another form. Mono draws it from a private field.</summary>
        private static string MessageText(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return text == null ? null : (string)text.GetValue(form);
        }

        public static List<T> All<T>(Control root) where T : Control
        {
            List<T> found = new List<T>();
            foreach (Control c in root.Controls)
            {
                if (c is T t) found.Add(t);
                found.AddRange(All<T>(c));
            }
            return found;
        }

        public static T ByText<T>(Control root, string key) where T : Control
        {
            return All<T>(root).Single(c => c.Text == Loc.T(key));
        }
    }
}
