/*
 * Parses the program's arguments into switch settings that the caller reads through the properties
 * once Process returns. Each argument is classified by its first two characters. The file-name
 * switches take the rest of the same argument as their value, with no separating space. Process
 * returns false only when help was requested, after writing the option list to the parent console,
 * so the caller can stop before the main form starts.
 */
using System;
using System.Runtime.InteropServices;

namespace EvnoTec
{
    public class CommandLine
    {
        /// <summary>
        /// Windows console API, used only by the help switch to borrow the parent process's console
        /// and then release it.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);

        [DllImport("kernel32.dll")]
        static extern bool FreeConsole();

        /// <summary>
        /// Backing fields stay at their defaults, null or false, unless the matching switch
        /// appears.
        /// </summary>
        private string m_File;
        private bool m_AutoClose;
        private bool m_CheckInstallOnly;
        private string m_ConfigurationFile;
        private bool m_Verbose;

        public string File
        {
            get { return m_File; }
            set { m_File = value; }
        }

        public bool AutoClose
        {
            get { return m_AutoClose; }
            set { m_AutoClose = value; }
        }

        public bool CheckInstallOnly
        {
            get { return m_CheckInstallOnly; }
            set { m_CheckInstallOnly = value; }
        }

        public string ConfigurationFile
        {
            get { return m_ConfigurationFile; }
            set { m_ConfigurationFile = value; }
        }

        public bool Verbose
        {
            get { return m_Verbose; }
            set { m_Verbose = value; }
        }

        public bool Process(string[] args)
        {
            bool rv = true;
            if (args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments shorter than two characters are used whole and so fall to the
                    // default case; for example "-Flog.txt" yields the key "-F".
                    string s = args[i].Length >= 2 ? args[i].Substring(0, 2) : args[i];

                    switch (s)
                    {
                        case "-f":
                        case "-F":
                            // Everything after the two-character switch becomes the value, so
                            // "-Flog.txt" sets File to "log.txt" and a bare "-F" sets it to an
                            // empty string; a later -F replaces an earlier one.
                            this.File = args[i].Substring(2);
                            break;
                        case "-c":
                        case "-C":
                            this.ConfigurationFile = args[i].Substring(2);
                            break;
                        case "-a":
                        case "-A":
                            this.AutoClose = true;
                            break;
                        case "-i":
                        case "-I":
                            this.CheckInstallOnly = true;
                            break;
                        case "-v":
                        case "-V":
                            this.Verbose = true;
                            break;
                        // Only the literal "-?" shows help, and the loop still goes on to parse
                        // any arguments after it.
                        case "-?":
                            {
                                /* Attach to the console parent */
                                AttachConsole(-1);

                                System.Console.WriteLine(
                                    "Command line options:\n" +
                                    "-F<File Name>  - Save to log file\n" +
                                    "-C<File Name>  - Configuration file\n" +
                                    "-A             - Automatically close application when done\n" +
                                    "-I             - Check Install Only (i.e. don't check processes)\n" +
                                    "-V             - Verbose output"
                                    );

                                FreeConsole();
                                rv = false;

                                break;
                            }
                        default:
                            System.Console.WriteLine("Unsupported command line switch: " + s);
                            break;
                    }
                }
            }

            return (rv);
        }
    }
}
