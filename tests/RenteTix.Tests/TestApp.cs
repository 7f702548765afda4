using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenteTix.Tests
{
    /// <summary>
    /// Starts the program once, through its own Main, on a UI thread of its own; the tests then
    /// work on the MainForm that Main shows. Message boxes and dialogs that a command opens are
    /// answered from the test thread while the command runs.
    /// </summary>
    internal static class TestApp
    {
        private static MainForm mainForm;
        private static readonly object startLock = new object();

        public static MainForm Form
        {
            get
            {
                lock (startLock)
                {
                    if (mainForm == null) Start();
                    return mainForm;
                }
            }
        }

        private static void Start()
        {
            // The program keeps its settings and colour ramps under the user's configuration
            // folder; the tests give it a folder of their own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
            var thread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            mainForm = WaitFor(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(f => f.Visible), 60);
        }

        public static T WaitFor<T>(Func<T> probe, int seconds = 30) where T : class
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                var value = probe();
                if (value != null) return value;
                Thread.Sleep(50);
            }
            throw new TimeoutException("Timed out waiting.");
        }

        public static void Ui(Action<MainForm> action)
        {
            var form = Form;
            form.Invoke(new Action(() => action(form)));
        }

        public static T Ui<T>(Func<MainForm, T> func)
        {
            T result = default(T);
            Ui(form => { result = func(form); });
            return result;
        }

        /// <summary>
        /// Runs the command on the UI thread; each message box it shows is closed and its text
        /// returned, each other form of type TDialog is handed to answer on the UI thread.
        /// </summary>
        public static List<string> Run<TDialog>(Action<MainForm> command, Action<TDialog> answer) where TDialog : Form
        {
            var messages = new List<string>();
            var handled = new HashSet<Form>();
            var done = false;
            var watcher = new Thread(() =>
            {
                while (!Volatile.Read(ref done))
                {
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToList())
                    {
                        var textField = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (textField != null)
                        {
                            handled.Add(f);
                            lock (messages) messages.Add((string)textField.GetValue(f));
                            f.BeginInvoke(new Action(f.Close));
                        }
                        else if (f is TDialog)
                        {
                            handled.Add(f);
                            f.BeginInvoke(new Action(() =>
                            {
                                // An error the dialog raises is returned as a message, and the dialog closed.
                                try { answer((TDialog)f); }
                                catch (Exception e) { lock (messages) messages.Add(e.Message); f.Close(); }
                            }));
                        }
                    }
                    Thread.Sleep(50);
                }
            }) { IsBackground = true };
            watcher.Start();
            try
            {
                Ui(command);
            }
            finally
            {
                Volatile.Write(ref done, true);
                watcher.Join();
            }
            return messages;
        }

        public static List<string> Run(Action<MainForm> command)
        {
            return Run<NoDialog>(command, null);
        }

        private class NoDialog : Form
        {
        }

        /// <summary>
        /// Clicks the button once it shows, from a timer on the UI thread.
        /// </summary>
        public static void ClickWhenVisible(Button button)
        {
            var timer = new System.Windows.Forms.Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (!button.Visible || !button.Enabled) return;
                timer.Stop();
                button.PerformClick();
            };
            timer.Start();
        }

        /// <summary>
        /// Clicks the main menu's command with this text.
        /// </summary>
        public static void Command(MainForm form, string text)
        {
            var items = form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>());
            items.Single(i => i.Text == text).PerformClick();
        }

        /// <summary>
        /// Sends a mouse event ("Down", "Up", "Move", "DoubleClick", "Wheel") to the control, as
        /// Windows Forms would.
        /// </summary>
        public static void Mouse(Control control, string kind, MouseButtons button, System.Drawing.Point at, int delta = 0)
        {
            var handler = typeof(Control).GetMethod("OnMouse" + kind, BindingFlags.NonPublic | BindingFlags.Instance);
            handler.Invoke(control, new object[] { new MouseEventArgs(button, kind == "DoubleClick" ? 2 : 1, at.X, at.Y, delta) });
        }

        public static void Click(Control control, MouseButtons button, System.Drawing.Point at)
        {
            Mouse(control, "Move", MouseButtons.None, at);
            Mouse(control, "Down", button, at);
            Mouse(control, "Up", button, at);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// A new empty folder under the temp folder, for data made at test time.
        /// </summary>
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "rentetix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Runs a gdal-bin tool (ogr2ogr, gdal_translate) and fails on its error.
        /// </summary>
        public static void Gdal(string tool, string arguments)
        {
            var info = new ProcessStartInfo("/usr/bin/" + tool, arguments) { UseShellExecute = false, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, tool + " " + arguments + ": " + error);
            }
        }
    }
}
