/*
 * Exercises the EvnoTec checker end to end by writing a configuration file into a per-test
 * temporary folder, seeding registry entries, starting MainForm the way its command line would,
 * and reading the report, issue list and saved files it produces. A Windows Forms timer records
 * and answers every message box, so modal prompts never block a test. MainForm's private controls
 * and methods are reached by reflection through their field and method names. Each test calls Run
 * or builds a MainForm before reading form, and Dispose tears down the timer, the last form and
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using EvnoTec;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class EvnoTecTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per instance keeps tests apart, since xUnit builds a new instance
        /// for every test; Dispose deletes it recursively.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "evnotec-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Text of every message box seen, in the order the timer found them.
        /// </summary>
        readonly List<string> boxes = new List<string>();
        MainForm form;
        Timer timer = new Timer();
        /// <summary>
        /// Zero keeps the form's own width; Run applies it only when positive.
        /// </summary>
        int width;

        public EvnoTecTests()
        {
            Directory.CreateDirectory(dir);
            // Gives the file check one existing target; absent.txt is never written, so it must
            // fail.
            File.WriteAllText(Path.Combine(dir, "present.txt"), "x");
            // The Windows host's installed components and the values the configuration checks.
            string components = @"SOFTWARE\Microsoft\Active Setup\Installed Components\";
            // Versions use commas, as the configuration's minimums do: 2,5 meets 2 while 1,0 falls
            // below 1,2.
            Component(components + "{evnotec-1}", "EvnoTec Tool", "2,5");
            Component(components + "{evnotec-2}", "EvnoTec Old", "1,0");
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\EvnoTecTest");
            key.SetValue("Mode", "on");
            key.SetValue("Version", "6.5");
            // Passing false makes the delete quiet when the value is already gone, so the Absent
            // check always sees no value.
            key.DeleteValue("Absent", false);
            key.Close();
            // Every message box EvnoTec opens is recorded and answered with Yes (OK boxes just close).
            timer.Interval = 50;
            timer.Tick += delegate
            {
                // The message box implementation in use shows each box as a form of a type named
                // MessageBoxForm; the list is copied first because closing boxes changes
                // OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    // Reads the box's private text field, which is where the recorded message
                    // comes from.
                    boxes.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    // Setting DialogResult closes the modal box and returns Yes to the code that
                    // showed it.
                    box.DialogResult = DialogResult.Yes;
                }
            };
        }

        public void Dispose()
        {
            timer.Dispose();
            if (form != null)
                form.Dispose();
            Directory.Delete(dir, true);
        }

        static void Component(string path, string name, string version)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(path);
            // The key's default value carries the display name that the configuration's Name
            // entries match.
            key.SetValue("", name);
            key.SetValue("Version", version);
            key.Close();
        }

        string Configuration()
        {
            // The install folder resolves to dir only under the context matching this process's
            // pointer size; the other context points to /nonexistent, so choosing the wrong one
            // would make present.txt fail.
            string bits = IntPtr.Size == 8 ? "64 Bit" : "32 Bit";
            string other = IntPtr.Size == 8 ? "32 Bit" : "64 Bit";
            string xml =
                "<Configuration><Variables>" +
                "<V><Name>$(MinimumOSVersion)</Name><Value>1.0</Value></V>" +
                "<V><Name>$(InstallDir)</Name><ContextValues>" +
                "<C><Context>" + other + "</Context><Value>/nonexistent</Value></C>" +
                "<C><Context>" + bits + "</Context><Value>" + dir + "</Value></C></ContextValues></V></Variables>" +
                "<Messages><Missing><Text>Something is missing.</Text><Type>Error</Type></Missing>" +
                "<Old><Text>Something is old.</Text><Type>Warning</Type></Old></Messages>" +
                "<InstalledComponents>" +
                "<C><Name>EvnoTec Tool</Name><MinimumProductVersion>2</MinimumProductVersion><Message>Missing</Message></C>" +
                "<C><Name>EvnoTec Old</Name><MinimumProductVersion>1,2</MinimumProductVersion><Message>Old</Message></C>" +
                "<C><Name>EvnoTec Absent</Name><Message>Missing</Message></C></InstalledComponents>" +
                "<Registry>" +
                "<R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecTest\\Mode</Name><Part>Value</Part><Operation>CompareValue</Operation><Argument>on</Argument><Message>Old</Message></R>" +
                "<R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecTest\\Version</Name><Part>Value</Part><Operation>CompareVersion</Operation><Argument>7</Argument><Message>Old</Message></R>" +
                "<R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecTest\\Absent</Name><Part>Value</Part><Message>Missing</Message></R></Registry>" +
                "<Files><F><File>$(InstallDir)/present.txt</File><Context>" + bits + "</Context><Message>Missing</Message></F>" +
                "<F><File>$(InstallDir)/absent.txt</File><Context>" + bits + "</Context><Message>Missing</Message></F></Files>" +
                "<Processes><P><Name>" + Process.GetCurrentProcess().ProcessName + "</Name><Message>Missing</Message></P>" +
                "<P><Name>EvnoTecNoSuchProcess</Name><Message>Missing</Message></P></Processes></Configuration>";
            // Expected tally from this file: errors are EvnoTec Absent, the Absent value,
            // absent.txt and EvnoTecNoSuchProcess (4); warnings are EvnoTec Old at 1,0 against 1,2
            // and Version 6.5 against 7 (2).
            return Write("test.ctv", xml);
        }

        string Write(string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        // A configuration with only the given sections; its one message is a warning.
        string Plain(string sections)
        {
            return Write("plain.ctv", "<Configuration><Variables><V><Name>$(InstallDir)</Name><Value>" + dir + "</Value></V></Variables>" +
                "<Messages><M><Text>Not there.</Text><Type>Warning</Type></M></Messages>" + sections + "</Configuration>");
        }

        // Starts EvnoTec as Program.Main does and shows the form (as wide as width, when set),
        // answering its message boxes until the test ends.
        void Run(params string[] args)
        {
            CommandLine commandLine = new CommandLine();
            // Process returns true when the program should go on, so a help request here would
            // fail the test.
            Assert.True(commandLine.Process(args));
            form = new MainForm(ref commandLine);
            if (width > 0)
                form.Width = width;
            // Started before Show so boxes raised while the form loads are answered too; a modal
            // box runs its own message loop, which is where these ticks fire.
            timer.Start();
            form.Show();
            // Pumps the messages queued by Show so the form's start-up work has run before the
            // test reads its controls.
            Application.DoEvents();
        }

        T Field<T>(string name)
        {
            // Fields are found by name, so renaming a private MainForm control breaks these tests
            // at this lookup.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Report
        {
            get { return Field<RichTextBox>("StatusTextBox").Text; }
        }

        void Click(string button)
        {
            Field<Button>(button).PerformClick();
        }

        [Fact]
        public void HelpPrintsTheOptionsAndUnknownSwitchesAreReported()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            CommandLine commandLine = new CommandLine();
            try
            {
                // An unknown switch is printed but does not stop processing, and the file name
                // follows -C with no space.
                Assert.True(commandLine.Process(new string[] { "-X", "-Cflash.ctv" }));
                // Help prints the options and returns false, telling the caller to stop.
                Assert.False(new CommandLine().Process(new string[] { "-?" }));
            }
            finally
            {
                // Restored in finally so a failing assertion cannot leave later tests writing to
                // this StringWriter.
                Console.SetOut(console);
            }
            Assert.Contains("-C<File Name>  - Configuration file", output.ToString());
            Assert.Contains("Unsupported command line switch: -X", output.ToString());
            Assert.Equal("flash.ctv", commandLine.ConfigurationFile);
        }

        [Fact]
        public void ReportMarksEachCheckAndListsTheIssuesByType()
        {
            Run("-C" + Configuration());

            string report = Report;
            Assert.Contains("Physical Memory = ", report);
            Assert.Contains("Free Disk Space = ", report);
            Assert.Contains("EvnoTec Tool = 2,5 [REQUIRED] [GOOD PRODUCT VERSION]", report);
            Assert.Contains("EvnoTec Old = 1,0 [BAD PRODUCT VERSION (Less than minimum)]", report);
            Assert.Contains("EvnoTec Absent [NOT FOUND] Something is missing.", report);
            Assert.Contains("Mode=on [REQUIRED][GOOD VALUE]", report);
            Assert.Contains("Version=6.5 [REQUIRED][BAD VERSION] Something is old.", report);
            Assert.Contains("Absent [VALUE NOT FOUND] Something is missing.", report);
            Assert.Matches(@"present\.txt, 1, .* \[REQUIRED\] \[GOOD PRODUCT VERSION\]", report);
            Assert.Contains("absent.txt [REQUIRED][NOT FOUND] Something is missing.", report);
            Assert.Contains(Process.GetCurrentProcess().ProcessName + " [RUNNING]", report);
            Assert.Contains("EvnoTecNoSuchProcess [NOT RUNNING] Something is missing.", report);

            ListView issues = Field<ListView>("IssuesListView");
            List<string> rows = issues.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + ": " + i.SubItems[2].Text).ToList();
            Assert.Equal(4, rows.Count(r => r == "Error: Something is missing."));
            Assert.Equal(2, rows.Count(r => r == "Warning: Something is old."));
            // Every row that is not one of the six issues must be a passed item.
            Assert.Equal(rows.Count - 6, rows.Count(r => r == ": Item Passed"));
            // Single also proves the summary is the only box shown in a normal run.
            Assert.StartsWith("6 total issue(s) were detected:", boxes.Single());
            Assert.Contains("    Error = 4\n", boxes[0]);
            Assert.Contains("    Warning = 2\n", boxes[0]);
        }

        [Fact]
        public void KeyEntriesReportAFoundKeyAndAMissingOne()
        {
            Run("-C" + Plain("<Registry><R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecTest</Name><Part>Key</Part><Message>M</Message></R>" +
                "<R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecNoSuchKey</Name><Part>Key</Part><Message>M</Message></R>" +
                // A key whose context is only set later in the first pass is met by the direct look-up: its operation runs there.
                "<R><Name>HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft</Name><Part>Key</Part><Context>Later</Context><Operation>SetContextVariable</Operation><Argument>Seen</Argument></R>" +
                "<R><Operation>TestAndSetContextVariable</Operation><Argument1>Never</Argument1><Argument2>Later</Argument2></R></Registry>"));

            Assert.Contains("\tHKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecTest [REQUIRED]\n", Report);
            Assert.Contains("\tHKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft [REQUIRED]\n", Report);
            Assert.Contains(",Later,Seen\n", Report);
            Assert.Contains("\tHKEY_LOCAL_MACHINE\\SOFTWARE\\EvnoTecNoSuchKey [KEY NOT FOUND] Not there.\n", Report);
            // Only the missing key raises an issue; it takes Plain's single message, which is a
            // warning.
            Assert.Single(Field<ListView>("IssuesListView").Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "Warning");
            Assert.StartsWith("1 total issue(s) were detected:", boxes.Single());
            Assert.Contains("    Warning = 1\n", boxes[0]);
        }

        [Fact]
        public void ProcessesThatExitDuringTheCheckDoNotStopTheRun()
        {
            // Twenty entries for a process that never exists, so the check walks the process list
            // many times per run.
            string ctv = Plain("<Processes>" + string.Concat(Enumerable.Repeat("<P><Name>EvnoTecNoSuchProcess</Name><Message>M</Message></P>", 20)) + "</Processes>");
            bool done = false;
            // Keeps starting and reaping short-lived processes so some exit while the checker is
            // reading them.
            System.Threading.Thread churn = new System.Threading.Thread(() => { while (!done) Process.Start("true").WaitForExit(); });
            churn.Start();
            try
            {
                // Several runs raise the chance of meeting a process that exits mid-check.
                for (int run = 0; run < 5; run++)
                {
                    string file = Path.Combine(dir, "run" + run + ".txt");
                    // With -F and -A the report is written to the file and the form closes without
                    // waiting for input.
                    Run("-C" + ctv, "-F" + file, "-A");
                    Assert.Contains("EvnoTecNoSuchProcess [NOT RUNNING]", File.ReadAllText(file));
                    Assert.False(form.Visible);
                    // Disposed here because the next Run replaces form; Dispose only sees the last
                    // one.
                    form.Dispose();
                }
            }
            finally
            {
                done = true;
                churn.Join();
            }
            // No box may appear, so an exit race must not surface as an error prompt.
            Assert.Empty(boxes);
        }

        [Fact]
        public void AnIssueWhereTheReportWrapsStillLoadsSavesAndCloses()
        {
            // At this width the line breaks just after the process name, where its issue starts.
            width = 220;
            string file = Path.Combine(dir, "wrapped.txt");
            Run("-C" + Plain("<Processes><P><Name>EvnoTecNoSuchProcess</Name><Message>M</Message></P></Processes>"), "-F" + file, "-A");

            // The saved report still holds the issue text after the wrapped line.
            Assert.Contains("[NOT RUNNING] Not there.", File.ReadAllText(file));
            Assert.Empty(boxes);
            Assert.False(form.Visible);
        }

        [Fact]
        public void ConfigurationThatIsNotXmlIsReportedAndTheChecksGoOn()
        {
            string path = Write("broken.ctv", "<Configuration><Variables>");
            string error = null;
            try
            {
                // The expected message comes from the same XML parser on the same file, so the
                // test does not depend on its exact wording.
                new XmlDocument().Load(path);
            }
            catch (XmlException exception)
            {
                error = exception.Message;
            }

            Run("-C" + path);

            // The parse error is the first box shown, and the later sections still appear in the
            // report.
            Assert.Equal(error, boxes[0]);
            Assert.Contains("Installed Components", Report);
            Assert.Contains("Files Verification", Report);
            Assert.Contains("Analysis", Report);
        }

        [Fact]
        public void NextAndPreviousWalkTheIssuesAndSelectTheirLines()
        {
            Run("-C" + Configuration());
            ListView issues = Field<ListView>("IssuesListView");
            RichTextBox report = Field<RichTextBox>("StatusTextBox");

            Click("NextButton");
            // Next moves from the first item to index 1.
            Assert.Equal(1, issues.SelectedIndices[0]);
            Click("PreviousButton");
            Assert.Equal(0, issues.SelectedIndices[0]);
            // Previous at index 0 asks whether to wrap; the timer answers Yes, so the selection
            // moves to the last item.
            Click("PreviousButton");
            Assert.Equal("This is the first issue, do you wish to go to the last issue?", boxes.Last());
            Assert.Equal(issues.Items.Count - 1, issues.SelectedIndices[0]);
            // The last row is the final process check, and selecting it highlights the start of
            // its line in the report.
            Assert.Equal("\tEvnoTecNoSuchProcess", report.SelectedText);
        }

        [Fact]
        public void CopyPutsTheReportOnTheClipboard()
        {
            Run("-C" + Configuration());
            Click("CopyToClipBoardButton");
            // The copied text must include the report's last section.
            Assert.Contains("EvnoTecNoSuchProcess [NOT RUNNING]", Clipboard.GetText());
        }

        [Theory]
        [InlineData("report.rtf", true)]
        [InlineData("report.txt", false)]
        [InlineData("report.RTF", false)]
        public void FileOptionSavesTheReportAndAutoCloseEndsTheProgram(string name, bool rich)
        {
            string file = Path.Combine(dir, name);
            Run("-C" + Configuration(), "-F" + file, "-A");

            string saved = File.ReadAllText(file);
            Assert.Equal(rich, saved.StartsWith("{\\rtf"));
            Assert.Contains("EvnoTecNoSuchProcess", saved);
            // Auto-close mode must finish without showing the summary box.
            Assert.Empty(boxes);
            Assert.False(form.Visible);
        }

        [Theory]
        [InlineData("7", "6.5", false)]
        [InlineData("1.9", "1.10", true)]
        [InlineData("10", "10,2,152,26", true)]
        [InlineData("6.1.7601", "6.1", true)]
        [InlineData("6.x", "6.1", false)]
        public void VersionsCompareByNumberedParts(string minimum, string actual, bool passes)
        {
            CommandLine commandLine = new CommandLine();
            // No configuration file is given; the form is only needed as the instance for the
            // private comparison.
            form = new MainForm(ref commandLine);
            MethodInfo compare = typeof(MainForm).GetMethod("CompareVersions", BindingFlags.NonPublic | BindingFlags.Instance);
            // Invoke returns the boxed bool, which Assert.Equal compares with passes by value.
            Assert.Equal(passes, compare.Invoke(form, new object[] { minimum, actual }));
        }
    }
}
