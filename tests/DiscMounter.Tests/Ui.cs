namespace DiscMounter.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using DiscMounter.Properties;

    /// <summary>
    /// Starts each test from the default settings, with a desktop folder of its own.
    /// </summary>
    public abstract class DesktopTests : IDisposable
    {
        protected readonly string desktop = Path.Combine(Path.GetTempPath(), "DiscMounter.Tests." + Guid.NewGuid().ToString("N"));

        protected DesktopTests()
        {
            Settings.Default.Reset();
            Directory.CreateDirectory(this.desktop);
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", this.desktop);
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(this.desktop))
            {
                Directory.Delete(this.desktop, true);
            }
        }
    }

    /// <summary>
    /// Drives the forms as a user would: controls are found by their Name, and a dialog that
    /// blocks the test is handled from a timer on the UI thread.
    /// </summary>
    internal static class Ui
    {
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Counts the entries in ErrorReport.txt, each of which starts with its time.
        /// </summary>
        public static int LoggedErrors()
        {
            return File.Exists("ErrorReport.txt") ? Regex.Matches(File.ReadAllText("ErrorReport.txt"), @"^\d{1,2}:\d{2}(\s?[AP]M)?: ", RegexOptions.Multiline).Count : 0;
        }

        /// <summary>
        /// Runs <paramref name="action"/> once on the first open form that <paramref name="match"/>
        /// picks, while <paramref name="blocking"/> (which opens that form modally) runs.
        /// </summary>
        public static void WhileOpen(Func<Form, bool> match, Action<Form> action, Action blocking)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                    if (form != null)
                    {
                        timer.Stop();
                        action(form);
                    }
                };
                timer.Start();
                blocking();
            }
        }
    }
}
