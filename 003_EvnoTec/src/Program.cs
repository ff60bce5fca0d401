using System;
using System.Windows.Forms;

namespace EvnoTec
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Switches are parsed before any window exists. Process returns false only after
            // printing help for -?, and in that case the program ends without showing the form.
            CommandLine oCommandLine = new CommandLine();

            // Process the command line
            if (!oCommandLine.Process(args))
                return;

            // Run the main form
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(ref oCommandLine));
        }
    }
}
