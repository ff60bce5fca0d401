/*
 * Starts the console only inside an ICA session on a compatible VDA; otherwise it shows an error
 * box and returns before any window opens.
 */
using System;
using System.Windows.Forms;

namespace Obrotro.HDX.ControlPanel.Console
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // If not in a session, exit
            if (!Configuration.CtxWsApiInterop.CtxWSIsIcaSession())
            {
                MessageBox.Show(Properties.Resources.NOT_IN_SESSION, Properties.Resources.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (!Configuration.XenApp.VersionCompatible)
            {
                // The detected version is formatted into the message so the user sees which VDA
                // was rejected.
                MessageBox.Show(string.Format(Properties.Resources.VDA_NOT_COMPATIBLE, Configuration.XenApp.Version),
                    Properties.Resources.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Application.Run(new MainForm());
        }
    }
}
