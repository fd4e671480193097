using System;
using System.Threading;
using System.Windows.Forms;

namespace DiscMounter
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The mutex is created already owned; createdNew is false when another process holds
            // the name, and that copy exits before showing any window.
            bool createdNew;
            // Prevent multiple instances
            Mutex mutex = new Mutex(true, "DiscMounter", out createdNew);
            if (!createdNew)
            {
                MessageBox.Show("Only one instance of DiscMounter can run at a time.");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
            // Keeps the mutex referenced until Run returns, so it cannot be collected and released
            // while the form is open.
            GC.KeepAlive(mutex); // Ensure mutex is not garbage collected while application runs
        }
    }
}
