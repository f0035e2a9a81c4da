/*
 * Starts the main window only if no other instance of the same executable already holds the named
 * mutex; otherwise it shows a message and returns.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace readZENVEREX
{
    static partial class Program
    {
        /// <summary>
        /// 應用程式的主要進入點。
        /// </summary>
        [STAThread]
        internal static void Run()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Backslashes are replaced because Windows reads them in mutex names as a namespace
            // separator.
            string AppName = Application.ExecutablePath.Replace("\\", "_");
            using (Mutex mutex = new Mutex(false, AppName))
            {
                bool hasHandle = mutex.WaitOne(0, false);
                if (!hasHandle)
                {
                    MessageBox.Show("ZENVEREX-Recorder is already running !");
                    return;
                }
                Application.Run(new MainForm());
            }
        }
    }
}
