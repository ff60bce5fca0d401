/*
 * Runs a configurable diagnostic of the local machine and shows the results as a colored report,
 * with a list of checks the user can step through. On load, MainForm reads an XML configuration
 * into variables, required components, registry values, files, processes and messages. It then
 * runs system, registry, file and optional process checks in that order. Each check appends lines
 * to StatusTextBox and adds one Issue per checked item to IssuesList. The shared "$(Context)"
 * variable is a comma list of tags such as OS version and bitness; it is built and extended as
 * checks run, and it decides which configured entries apply to later steps. At the end the issues
 * list is filled and a summary box is shown, after which the user can navigate issues, copy the
 * report or save it.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Xml;

namespace EvnoTec
{
    /// <summary>
    /// Main window of the tool. Its collections are filled during MainForm_Load; afterwards the
    /// buttons and the issues list only read them.
    /// </summary>
    public class MainForm : Form
    {
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel tableLayoutPanel1;
        private RichTextBox StatusTextBox;
        private Button CopyToClipBoardButton;
        private TableLayoutPanel tableLayoutPanel2;
        private Button PreviousButton;
        private Button NextButton;
        private Button SaveButton;
        private SplitContainer splitContainer1;
        private ListView IssuesListView;
        private ColumnHeader IndexColumnHeader;
        private ColumnHeader IssueColumnHeader;
        private ColumnHeader TypeColumnHeader;
        /// <summary>
        /// Set in VerifySystem from the pointer size of the running process. It decides whether
        /// $(Wow6432NodeKey) holds "\\Wow6432Node" or an empty string.
        /// </summary>
        private bool m_fIs64bitOS = false;
        /// <summary>
        /// Index of the highlighted check in both IssuesList and IssuesListView. Each list row
        /// carries the same index as its text.
        /// </summary>
        private int CurrentIssue = 0;
        /// <summary>
        /// Index of the previously highlighted issue. SelectCurrentIssue clears its yellow
        /// background before painting the new one.
        /// </summary>
        private int LastIssue = 0;
        private CommandLine m_CommandLine;
        /// <summary>
        /// Holds one entry per checked item, passing or failing. Each entry stores the report
        /// position of its line and, for failures, a message ID into Messages.
        /// </summary>
        private List<Issue> IssuesList = new List<Issue>();
        /// <summary>
        /// Keyed by the full "$(Name)" token, so direct lookups and ResolveVariableString use the
        /// same spelling.
        /// </summary>
        private Dictionary<string, Variable> Variables = new Dictionary<string, Variable>();
        /// <summary>
        /// Kept in configuration order. VerifySystem builds the dictionary below from this list,
        /// keyed by component display name.
        /// </summary>
        private List<RequiredInstalledComponent> RequiredInstalledComponents = new List<RequiredInstalledComponent>();
        private Dictionary<string, RequiredInstalledComponent> RequiredInstalledComponentsDictionary = new Dictionary<string, RequiredInstalledComponent>();
        private List<RequiredFile> RequiredFiles = new List<RequiredFile>();
        /// <summary>
        /// Keyed by the file path after variable substitution. Keys are matched exactly, including
        /// case, against the paths met during the directory walk.
        /// </summary>
        private Dictionary<string, RequiredFile> RequiredFilesDictionary = new Dictionary<string, RequiredFile>();
        private List<RequiredProcess> RequiredProcesses = new List<RequiredProcess>();
        private List<RegistryValue> RequiredRegistryValues = new List<RegistryValue>();
        /// <summary>
        /// Keyed by the full resolved registry path including the hive name. This is the same form
        /// RegistryKey.Name reports, which lets AppendSubKey match entries while it walks keys.
        /// </summary>
        private Dictionary<string, RegistryValue> RequiredRegistryValuesDictionary = new Dictionary<string, RegistryValue>();
        /// <summary>
        /// Keyed by the element name of each message node in the configuration. Issue.Message and
        /// the Message fields of configured entries refer to these keys.
        /// </summary>
        private Dictionary<string, Message> Messages = new Dictionary<string, Message>();

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. A one-column table holds the report RichTextBox above the issues
        /// ListView in a horizontal split. Below them is a fixed 37-pixel row with the Save,
        /// Previous, Next and Copy buttons. The ListView columns are Index, Type and Issue, which
        /// is the order UpdateIssuesListView fills them in.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.CopyToClipBoardButton = new System.Windows.Forms.Button();
            this.PreviousButton = new System.Windows.Forms.Button();
            this.NextButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.StatusTextBox = new System.Windows.Forms.RichTextBox();
            this.IssuesListView = new System.Windows.Forms.ListView();
            this.IndexColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.IssueColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.TypeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(542, 281);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 179F));
            this.tableLayoutPanel2.Controls.Add(this.CopyToClipBoardButton, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.PreviousButton, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.NextButton, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.SaveButton, 0, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 247);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(536, 31);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // CopyToClipBoardButton
            // 
            this.CopyToClipBoardButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.CopyToClipBoardButton.Location = new System.Drawing.Point(414, 3);
            this.CopyToClipBoardButton.Name = "CopyToClipBoardButton";
            this.CopyToClipBoardButton.Size = new System.Drawing.Size(119, 23);
            this.CopyToClipBoardButton.TabIndex = 3;
            this.CopyToClipBoardButton.Text = "Copy To Clipboard";
            this.CopyToClipBoardButton.UseVisualStyleBackColor = true;
            this.CopyToClipBoardButton.Click += new System.EventHandler(this.CopyToClipBoardButton_Click);
            // 
            // PreviousButton
            // 
            this.PreviousButton.Location = new System.Drawing.Point(93, 3);
            this.PreviousButton.Name = "PreviousButton";
            this.PreviousButton.Size = new System.Drawing.Size(75, 23);
            this.PreviousButton.TabIndex = 1;
            this.PreviousButton.Text = "Previous";
            this.PreviousButton.UseVisualStyleBackColor = true;
            this.PreviousButton.Click += new System.EventHandler(this.PreviousButton_Click);
            // 
            // NextButton
            // 
            this.NextButton.Location = new System.Drawing.Point(183, 3);
            this.NextButton.Name = "NextButton";
            this.NextButton.Size = new System.Drawing.Size(75, 23);
            this.NextButton.TabIndex = 2;
            this.NextButton.Text = "Next";
            this.NextButton.UseVisualStyleBackColor = true;
            this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(3, 3);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(75, 23);
            this.SaveButton.TabIndex = 0;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.StatusTextBox);
            this.splitContainer1.Panel1MinSize = 100;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.IssuesListView);
            this.splitContainer1.Size = new System.Drawing.Size(536, 238);
            this.splitContainer1.SplitterDistance = 150;
            this.splitContainer1.TabIndex = 3;
            // 
            // StatusTextBox
            // 
            this.StatusTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StatusTextBox.Location = new System.Drawing.Point(0, 0);
            this.StatusTextBox.Name = "StatusTextBox";
            this.StatusTextBox.ReadOnly = true;
            this.StatusTextBox.Size = new System.Drawing.Size(536, 150);
            this.StatusTextBox.TabIndex = 0;
            this.StatusTextBox.Text = "";
            // 
            // IssuesListView
            // 
            this.IssuesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.IndexColumnHeader,
            this.TypeColumnHeader,
            this.IssueColumnHeader});
            this.IssuesListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.IssuesListView.FullRowSelect = true;
            this.IssuesListView.GridLines = true;
            this.IssuesListView.HideSelection = false;
            this.IssuesListView.Location = new System.Drawing.Point(0, 0);
            this.IssuesListView.MultiSelect = false;
            this.IssuesListView.Name = "IssuesListView";
            this.IssuesListView.Size = new System.Drawing.Size(536, 84);
            this.IssuesListView.TabIndex = 0;
            this.IssuesListView.UseCompatibleStateImageBehavior = false;
            this.IssuesListView.View = System.Windows.Forms.View.Details;
            this.IssuesListView.SelectedIndexChanged += new System.EventHandler(this.IssuesListView_SelectedIndexChanged);
            // 
            // IndexColumnHeader
            // 
            this.IndexColumnHeader.Text = "Index";
            // 
            // IssueColumnHeader
            // 
            this.IssueColumnHeader.Text = "Issue";
            this.IssueColumnHeader.Width = 400;
            // 
            // TypeColumnHeader
            // 
            this.TypeColumnHeader.Text = "Type";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(542, 281);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "EvnoTec";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The command line is kept for MainForm_Load, which reads the configuration path, the
        /// output file and the flags from it.
        /// </summary>
        public MainForm(ref CommandLine commandLine)
        {
            m_CommandLine = commandLine;
            
            InitializeComponent();
        }

        /// <summary>
        /// Runs the whole check when the form first loads. The order matters: the configuration
        /// comes first, then VerifySystem creates $(Context) and $(Wow6432NodeKey), and only then
        /// run the registry and file checks that resolve and filter by them. Registry operations
        /// may extend the context used by the file and process checks. Any exception not handled
        /// inside a step lands in the outer catch, which closes the progress dialog and shows the
        /// message, leaving whatever report was already written.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The progress dialog is shown while the checks run and is closed on both the success
            // path and the failure path.
            LoadProgressDialog ProgressDialog = new LoadProgressDialog(7);

            // Tab stops every 20 pixels give each nesting level of the tab-indented report a fixed
            // width.
            StatusTextBox.SelectionTabs = new int[] { 20, 40, 60, 80, 100, 120, 140, 160 }; 

            try 
            {
                ProgressDialog.Show(this);

                StatusTextBox.AppendText(Application.ProductName + " " + Application.ProductVersion + "\n");
                StatusTextBox.AppendText(DateTime.Now.ToString() + "\n");

                // This is a relative name, so without a ConfigurationFile option the file is
                // looked up in the current working directory.
                string configurationFile = "default.ctv";
                if (!string.IsNullOrEmpty(m_CommandLine.ConfigurationFile))
                {
                    configurationFile = m_CommandLine.ConfigurationFile;
                }

                ProgressDialog.Update("Loading configuration");

                // The return value is not used here. If the file does not exist, nothing is loaded
                // and the checks run against empty lists.
                LoadConfiguration(configurationFile);

                // An optional $(Title) variable from the configuration replaces the window
                // caption. An empty value keeps the default caption.
                if (Variables.ContainsKey("$(Title)"))
                {
                    string title = Variables["$(Title)"].Value;
                    if (!string.IsNullOrEmpty(title))
                    {
                        this.Text = title;
                    }
                }

                ProgressDialog.Update("Verifying System");
                VerifySystem();

                ProgressDialog.Update("Verifying Registry");
                VerifyRegistry();

                ProgressDialog.Update("Verifying Files");
                VerifyFiles();

                // CheckInstallOnly skips the running-process check and leaves only the
                // installation checks.
                if (!m_CommandLine.CheckInstallOnly)
                {
                    ProgressDialog.Update("Verifying Current State");
                    CheckCurrentState();
                }

                ProgressDialog.Update("Analyzing");
                ShowAnalysis();

                ProgressDialog.Update("Updating");
                UpdateIssuesListView();

                ProgressDialog.Update("Done");
                // Selecting the first row raises IssuesListView_SelectedIndexChanged, which
                // highlights that issue's line in the report.
                IssuesListView.Items[CurrentIssue].Selected = true;

                // When an output file is given, the finished report is saved at once. An
                // IOException is shown to the user but does not stop the rest of the load.
                if (!string.IsNullOrEmpty(m_CommandLine.File))
                {
                    try 
                    {
                        SaveFile(m_CommandLine.File);
                    } 
                    catch (IOException fileException)
                    {
                        MessageBox.Show(fileException.Message, Application.ProductName, MessageBoxButtons.OK);
                    }
                }

                ProgressDialog.Update("Done");

                ProgressDialog.Close();

                // AutoClose closes the window right after any save, for runs that only need the
                // report file.
                if (m_CommandLine.AutoClose)
                {
                    Close();
                }
                else
                {
                    // Counts only issues whose message ID is defined in Messages, grouped by the
                    // message Type; passing checks and failures with unknown IDs are left out. For
                    // example, two failures of Type "Error" and one of "Warning" give "3 total
                    // issue(s) were detected:" followed by the lines "Error = 2" and "Warning =
                    // 1".
                    int iIssues = 0;
                    Dictionary<string, int> TypeCounts = new Dictionary<string, int>();
                    foreach (Issue issue in IssuesList)
                    {
                        if (!string.IsNullOrEmpty(issue.Message))
                        {
                            if (Messages.ContainsKey(issue.Message))
                            {
                                Message message = Messages[issue.Message];
                                string type = message.Type;
                                if (TypeCounts.ContainsKey(type))
                                {
                                    TypeCounts[type]++;
                                }
                                else
                                {
                                    TypeCounts[type] = 1;
                                }
                                iIssues++;
                            }
                        }
                    }

                    if (iIssues > 0)
                    {
                        string issues = "";
                        string types = "";
                        foreach(KeyValuePair<string, int> typeCount in TypeCounts)
                        {
                            types += "    " + typeCount.Key + " = " + typeCount.Value.ToString() + "\n";
                        }

                        issues = iIssues.ToString() + " total issue(s) were detected:\n" + types + "\n";

                        // The support address comes from the optional $(SupportEmail) variable.
                        // Without it, the mailing instructions are left out of the message.
                        string supportEmail = "";
                        if (Variables.ContainsKey("$(SupportEmail)"))
                        {
                            supportEmail = Variables["$(SupportEmail)"].Value;
                        }
                        if (!string.IsNullOrEmpty(supportEmail))
                        {
                            issues += "Copy the report displayed after this message into an email\n" +
                                    "and send to " + supportEmail + "\n";
                        }
                        MessageBox.Show(issues, Application.ProductName);
                    }
                    else
                    {
                        // With no counted issues, the user may still keep the report open;
                        // answering No closes the form.
                        string copy = "No issues were detected!\n";
                        string supportEmail = "";
                        if (Variables.ContainsKey("$(SupportEmail)"))
                        {
                            supportEmail = Variables["$(SupportEmail)"].Value;
                        }
                        if (!string.IsNullOrEmpty(supportEmail))
                        {
                            copy += "If you are still experiencing problems, copy the report displayed \n" +
                                    "after this message into an email, add a brief description of the\n" +
                                    "problem and send to " + supportEmail + "\n";
                        }
                        copy += "\nContinue to copy report?";

                        if (MessageBox.Show(copy, Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            Close();
                        }
                    }
                }
            }
            catch(Exception exception)
            { 
                // The dialog must be closed here as well, because the close call on the success
                // path was skipped.
                ProgressDialog.Close();
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Appends text and colors only the new part. The text length before and after the append
        /// bounds the new range, which is selected and recolored. The selection is then collapsed
        /// to zero length so the next append does not inherit the color.
        /// </summary>
        private void AppendText(RichTextBox box, Color color, string text)
        {
            int SelStart = box.TextLength;
            box.AppendText(text);
            int SelEnd = box.TextLength;
            box.Select(SelStart, SelEnd - SelStart);
            box.SelectionColor = color;
            box.SelectionLength = 0;
        }

        private void AppendLineBreak(RichTextBox box)
        {
            box.AppendText("=========================================================================\n");
        }

        /// <summary>
        /// Returns true when version v2 meets the minimum v1, that is v1 &lt;= v2, comparing parts
        /// split on comma, space or dot from the left, and the first differing part decides. For
        /// ("2.5", "2.4.9"), 2 equals 2 and then 5 &gt; 4, so it returns false; ("6.1",
        /// "10.0.19045") returns true at 6 &lt; 10. Called with the arguments swapped as (version,
        /// max), it tests version &lt;= max.
        /// </summary>
        private bool CompareVersions(string v1, string v2)
        {   
            // An empty or null bound or value counts as satisfied, so a missing version never
            // fails a check.
            if (string.IsNullOrEmpty(v1))
            {
                return true;
            }
            if (string.IsNullOrEmpty(v2))
            {
                return true;
            }

            char[] separator = {',', ' ', '.'};
            string[] v1list = v1.Split(separator);
            string[] v2list = v2.Split(separator);

            // Only as many parts as the shorter string has are compared, and equal shared parts
            // give true. So ("1.2", "1.2.3") is true.
            for (int i = 0; ((i < v1list.Length) && (i < v2list.Length)); i++)
            {
                try
                {
                    int v1value = int.Parse(v1list[i].Trim());
                    int v2value = int.Parse(v2list[i].Trim());
                    if (v1value > v2value)
                    {
                        return false;
                    }
                    else if (v1value < v2value)
                    {
                        return true;
                    }
                }
                catch (FormatException)
                {
                    // A part that is not a plain integer, such as "0a", makes the comparison fail.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns total physical memory in kilobytes from WMI Win32_ComputerSystem, whose
        /// TotalPhysicalMemory is in bytes. If several objects are returned, the last one wins. Any
        /// failure is swallowed and the method returns whatever size holds, which is 0 when the
        /// query failed before a value was read.
        /// </summary>
        public UInt64 GetRAMSize()
        {
            UInt64 size = 0;

            try
            {
                ManagementScope Scope = new ManagementScope();
                ObjectQuery Query = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher(Scope, Query);

                foreach (ManagementObject WmiObject in Searcher.Get())
                {
                    size = Convert.ToUInt64(WmiObject["TotalPhysicalMemory"].ToString());
                }
                size = size / 1024;
            }
            catch
            {
            }

            return size;
        }

        /// <summary>
        /// Returns the free space of one drive letter in kilobytes. The value comes from the WMI
        /// Win32_LogicalDisk instance whose DeviceID is the letter plus a colon, for example "C:".
        /// Exceptions are not caught here, so a failing lookup propagates to MainForm_Load's
        /// handler.
        /// </summary>
        private static UInt64 GetFreeDiskSpaceInKilobytes(string drive)
        {
            ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            disk.Get();
            UInt64 space = (UInt64)(disk["FreeSpace"]) / 1024;
            return space;
        }

        /// <summary>
        /// Lists every Active Setup component under HKLM whose subkey has a non-empty default
        /// value, printing that name and its Version value. Each one is checked against
        /// RequiredInstalledComponentsDictionary, which must be filled first. A match is tagged
        /// orange when its version is below the minimum or above the maximum, and green when it is
        /// in range. The green branch is the only one that sets Found and FoundVersion.
        /// </summary>
        private void AppendInstalledComponents()
        {
            StatusTextBox.AppendText("\tInstalled Components\n");

            string keyName = "SOFTWARE\\Microsoft\\Active Setup\\Installed Components";

            RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName);
            string[] valueNames = key.GetSubKeyNames();

            foreach (string valueName in valueNames)
            {
                RegistryKey subKey = key.OpenSubKey(valueName);
                // The unnamed default value holds the display name used as the match key. Subkeys
                // without one are skipped entirely.
                string name = (string)subKey.GetValue(null);
                if (!string.IsNullOrEmpty(name))
                {
                    string version = (string)subKey.GetValue("Version");
                    StatusTextBox.AppendText("\t\t" + name + (version != null ? " = " + version : ""));

                    if (RequiredInstalledComponentsDictionary.ContainsKey(name))
                    {
                        // Checks that minimum <= installed version. A null installed version
                        // passes, because CompareVersions treats empty input as satisfied.
                        if (!CompareVersions(RequiredInstalledComponentsDictionary[name].MinimumProductVersion, version))
                        {
                            IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                            AppendText(StatusTextBox, Color.Orange, " [BAD PRODUCT VERSION (Less than minimum)]");
                        }
                        else
                        {
                            string maxVersion = RequiredInstalledComponentsDictionary[name].MaximumProductVersion;
                            // The maximum is optional. When one is set, installed <= maximum must
                            // also hold.
                            if ((maxVersion != null) && !CompareVersions(version, maxVersion))
                            {
                                IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                                AppendText(StatusTextBox, Color.Orange, " [BAD PRODUCT VERSION (Greater than maximum)]");
                            }
                            else
                            {
                                // A passing component is still recorded as an Issue, with no
                                // message ID, so it appears in the list as a passed item.
                                IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                                AppendText(StatusTextBox, Color.Green, " [REQUIRED]");
                                // Components left unflagged here are reported as not found
                                // afterwards by VerifySystem, and that includes components whose
                                // version is out of range.
                                RequiredInstalledComponentsDictionary[name].Found = true;
                                RequiredInstalledComponentsDictionary[name].FoundVersion = version;
                                AppendText(StatusTextBox, Color.Green, " [GOOD PRODUCT VERSION]");
                            }
                        }
                    }
                    StatusTextBox.AppendText("\n");
                }
            }
        }

        /// <summary>
        /// Writes the system section and seeds the variables that later steps depend on:
        /// $(OSVersion), $(Wow6432NodeKey) and the $(Context) list. After this, $(Context) holds
        /// something like "OSVersion=10.0,64 Bit" plus any values already configured. The method
        /// then checks the OS against $(MinimumOSVersion), reports hardware facts and matches
        /// installed components against the configuration.
        /// </summary>
        private void VerifySystem()
        {
            AppendLineBreak(StatusTextBox);
            StatusTextBox.AppendText("System Verification\n");
            AppendLineBreak(StatusTextBox);
            StatusTextBox.AppendText("\tOS = " + System.Environment.OSVersion.ToString());
            SetVariable("$(OSVersion)", System.Environment.OSVersion.ToString());
            AppendVariable("$(Context)", "OSVersion=" + System.Environment.OSVersion.Version.Major + "." + System.Environment.OSVersion.Version.Minor);
            string MinimumOSVersion = GetVariable("$(MinimumOSVersion)");
            if (MinimumOSVersion != null)
            {
                // The whole OSVersion.Version string, for example "10.0.19045.0", must be at least
                // the configured minimum.
                if (!CompareVersions(MinimumOSVersion, System.Environment.OSVersion.Version.ToString()))
                {
                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart, "MessageBadOS"));
                    AppendText(StatusTextBox, Color.Red, "[BAD OS VERSION] " + GetMessageText("MessageBadOS"));
                }
                else
                {
                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                    AppendText(StatusTextBox, Color.Green, "[GOOD OS]");
                }
            }
            StatusTextBox.AppendText("\n");
            StatusTextBox.AppendText("\tVersion = " + System.Environment.Version.ToString() + "\n");

            // Uses the pointer size of the running process: 4 bytes means 32-bit, anything else
            // 64-bit.
            m_fIs64bitOS = (Marshal.SizeOf(typeof(IntPtr)) == 4 ? false : true);

            if (m_fIs64bitOS)
            {
                // Configured registry paths can embed $(Wow6432NodeKey), so one path template
                // points under Wow6432Node in the 64-bit case and directly under the key
                // otherwise.
                SetVariable("$(Wow6432NodeKey)", "\\Wow6432Node");
                AppendVariable("$(Context)", "64 Bit");
            }
            else
            {
                SetVariable("$(Wow6432NodeKey)", "");
                AppendVariable("$(Context)", "32 Bit");
            }
            string Context = Variables["$(Context)"].Value;

            StatusTextBox.AppendText("\tBits = " + (m_fIs64bitOS ? 64 : 32).ToString() + "\n");
            StatusTextBox.AppendText("\tProcessor Count = " + System.Environment.ProcessorCount.ToString() + "\n");
            StatusTextBox.AppendText("\tPhysical Memory = " + GetRAMSize().ToString() + "KB\n");
            // Only drive C is reported.
            StatusTextBox.AppendText("\tFree Disk Space = " + GetFreeDiskSpaceInKilobytes("C").ToString() + "KB\n");
            StatusTextBox.AppendText("\tCulture = " + CultureInfo.CurrentCulture.ToString() + "\n");

            // Dictionary.Add throws on a duplicate component Name, and that exception stops the
            // load in MainForm_Load's handler.
            for (int i = 0; i < RequiredInstalledComponents.Count; i++)
            {
                RequiredInstalledComponentsDictionary.Add(RequiredInstalledComponents[i].Name,RequiredInstalledComponents[i]);
            }
            AppendInstalledComponents();

            // Each required component not flagged Found is reported in red when its Context is
            // absent or is contained in the current context.
            foreach (KeyValuePair<string, RequiredInstalledComponent> rc in RequiredInstalledComponentsDictionary)
            {
                if (rc.Value.Found == false)
                {
                    if ((rc.Value.Context == null) || InContext(Context, rc.Value.Context))
                    {
                        IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rc.Value.Message));
                        AppendText(StatusTextBox, Color.Red, "\t" + rc.Key + " [NOT FOUND] " + GetMessageText(rc.Value.Message) + "\n");
                    }
                }
            }
        }

        /// <summary>
        /// Returns the product version string of a file. VerifyFile reaches this only for files
        /// found by the walk or confirmed with File.Exists.
        /// </summary>
        private string GetFileProductVersion(string Filename)
        {
            FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(Filename);
            return fileInfo.ProductVersion;

        }

        /// <summary>
        /// Writes the body of one tab-indented line: path, size, creation date, file version and
        /// product version, separated by commas. Errors are swallowed, so an unreadable or missing
        /// file shows only its path or part of the details.
        /// </summary>
        private void AppendFile(RichTextBox box, string Filename)
        { 
            box.AppendText("\t" + Filename);
            try
            {
                FileInfo fileInfo = new FileInfo(Filename);
                box.AppendText(", " + fileInfo.Length.ToString() + ", " + fileInfo.CreationTime.ToShortDateString());
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(Filename);
                box.AppendText(", " + version.FileVersion + ", " + version.ProductVersion);
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Tags a file found on disk as required and marks it Found, so the final pass in
        /// VerifyFiles does not report it again. It then checks the product version against the
        /// configured minimum and optional maximum, in the same way as installed components.
        /// Filename must be a key of RequiredFilesDictionary.
        /// </summary>
        private void VerifyFile(RichTextBox box, string Filename)
        {
            AppendText(box, System.Drawing.Color.Green, " [REQUIRED]");
            RequiredFilesDictionary[Filename].Found = true;
            if (!CompareVersions(RequiredFilesDictionary[Filename].MinimumProductVersion, GetFileProductVersion(Filename)))
            {
                IssuesList.Add(new Issue(box.SelectionStart, RequiredFilesDictionary[Filename].Message));
                AppendText(box, System.Drawing.Color.Red, " [BAD PRODUCT VERSION (Less than minimum)] " + GetMessageText(RequiredFilesDictionary[Filename].Message));
            }
            else
            {
                string maxVersion = RequiredFilesDictionary[Filename].MaximumProductVersion;
                if ((maxVersion != null) && !CompareVersions(GetFileProductVersion(Filename), maxVersion))
                {
                    IssuesList.Add(new Issue(box.SelectionStart, RequiredFilesDictionary[Filename].Message));
                    AppendText(box, System.Drawing.Color.Red, " [BAD PRODUCT VERSION (Greater than maximum)] " + GetMessageText(RequiredFilesDictionary[Filename].Message));
                }
                else
                {
                    IssuesList.Add(new Issue(box.SelectionStart));
                    AppendText(box, System.Drawing.Color.Green, " [GOOD PRODUCT VERSION]");
                }
            }
        }

        /// <summary>
        /// Lists every file under SubDir depth-first, then recurses into its subdirectories. Paths
        /// returned by Directory.GetFiles start with SubDir, and the dictionary match is exact and
        /// case-sensitive. A configured path is therefore verified here only when it is spelled the
        /// way the walk produces it. The method always returns true.
        /// </summary>
        private bool AppendSubDir(string SubDir, string Context)
        {
            foreach (string Filename in Directory.GetFiles(SubDir))
            {
                AppendFile(StatusTextBox, Filename);

                if (RequiredFilesDictionary.ContainsKey(Filename))
                {
                    VerifyFile(StatusTextBox, Filename);
                }

                StatusTextBox.AppendText("\n");
            }

            foreach (string Dir in Directory.GetDirectories(SubDir))
            {
                AppendSubDir(Dir, Context);
            }
            return true;
        }

        /// <summary>
        /// Builds RequiredFilesDictionary from the configured files that apply to the current
        /// context. It then walks every $(InstallDir) directory for that context, and finally
        /// checks directly any required file the walk did not find. One try block covers
        /// everything, so an exception such as a duplicate resolved path in Add skips the remaining
        /// file checks and is shown in a message box.
        /// </summary>
        private void VerifyFiles()
        {
            try
            {
                AppendLineBreak(StatusTextBox);
                StatusTextBox.AppendText("Files Verification\n");
                AppendLineBreak(StatusTextBox);

                string Context = Variables["$(Context)"].Value;
                if (m_CommandLine.Verbose)
                {
                    AppendText(StatusTextBox, Color.Blue, "Context = " + Context);
                    StatusTextBox.AppendText("\n");
                }

                for (int i = 0; i < RequiredFiles.Count; i++)
                {
                    if (InContext(Context, RequiredFiles[i].Context))
                    {
                        // Variables in the path are resolved with the file's own Context string.
                        // For example, "$(InstallDir)\\bin\\app.dll" becomes
                        // "C:\\App\\bin\\app.dll" when the value for that context is "C:\\App".
                        string ResolvedFile = ResolveVariableString(RequiredFiles[i].File, RequiredFiles[i].Context);
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "ResolvedFile = " + ResolvedFile);
                            StatusTextBox.AppendText("\n");
                        }
                        RequiredFilesDictionary.Add(ResolvedFile, RequiredFiles[i]);
                    }
                }

                // $(InstallDir) may hold several values per context, and each one is walked in
                // turn. A missing variable is reported once as a failure.
                List<string> InstallDirs = GetVariable("$(InstallDir)", Context);
                if (InstallDirs == null)
                {
                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart, "MessageNoInstallDir"));
                    AppendText(StatusTextBox, System.Drawing.Color.Red, "\t[NO INSTALL DIRECTORY FOUND] " + GetMessageText("MessageNoInstallDir") + "\n");
                }
                else
                {
                    foreach (string InstallDir in InstallDirs)
                    {
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "InstallDir = " + InstallDir);
                            StatusTextBox.AppendText("\n");
                        }                        
                        if (!Directory.Exists(InstallDir))
                        {
                            IssuesList.Add(new Issue(StatusTextBox.SelectionStart, "MessageNoInstallDir"));
                            AppendText(StatusTextBox, System.Drawing.Color.Red, "\t" + InstallDir + " [NO INSTALL DIRECTORY FOUND] " + GetMessageText("MessageNoInstallDir") + "\n");
                        }
                        else
                        {
                            AppendSubDir(InstallDir, Context);
                        }
                    }
                }

                // Files not seen during the walk, for example files outside every install
                // directory, are checked here by their path. If such a file exists, it still goes
                // through VerifyFile.
                foreach (KeyValuePair<string, RequiredFile> rf in RequiredFilesDictionary)
                {
                    if (!rf.Value.Found)
                    {
                        if ((rf.Value.Context == null) || InContext(Context, rf.Value.Context))
                        {
                            if (m_CommandLine.Verbose)
                            {
                                AppendText(StatusTextBox, Color.Blue, "Checking file = " + rf.Key);
                                StatusTextBox.AppendText("\n");
                            }

                            AppendFile(StatusTextBox, rf.Key);

                            try
                            {
                                // A missing file and any error while checking it are both reported
                                // as not found, with the file's message.
                                if (!File.Exists(rf.Key))
                                {
                                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rf.Value.Message));
                                    AppendText(StatusTextBox, System.Drawing.Color.Red, " [REQUIRED][NOT FOUND] " + GetMessageText(rf.Value.Message));
                                }
                                else
                                {
                                    VerifyFile(StatusTextBox, rf.Key);
                                }
                            }
                            catch (Exception)
                            {
                                IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rf.Value.Message));
                                AppendText(StatusTextBox, System.Drawing.Color.Red, " [REQUIRED][NOT FOUND] " + GetMessageText(rf.Value.Message));
                            }
                            StatusTextBox.AppendText("\n");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (m_CommandLine.Verbose)
                {
                    AppendText(StatusTextBox, Color.Blue, "Exception: " + exception.Message);
                    StatusTextBox.AppendText("\n");
                }
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Recursively prints a registry key, its values and its subkeys. The key line is indented
        /// with Tabs-1 tabs and its values with Tabs tabs, so the base key at Tabs=1 has no indent
        /// and its values one tab. SubKey.Name is the full path with the hive, the same form used
        /// for RequiredRegistryValuesDictionary keys. Any configured key or value met on the walk
        /// is therefore tagged, flagged Found and has its operation run. The method always returns
        /// true.
        /// </summary>
        private bool AppendSubKey(RegistryKey SubKey, int Tabs)
        {
            string sTabs = "";
            for(int i = 0; i < Tabs - 1; i++)
            {
                sTabs += "\t";
            }
            
            StatusTextBox.AppendText(sTabs + SubKey.Name);

            if (RequiredRegistryValuesDictionary.ContainsKey(SubKey.Name))
            {
                IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                if (RequiredRegistryValuesDictionary[SubKey.Name].Required)
                {
                    AppendText(StatusTextBox, Color.Green, " [REQUIRED]");
                }
                else
                {
                    AppendText(StatusTextBox, Color.Green, " [OPTIONAL]");
                }

                RequiredRegistryValuesDictionary[SubKey.Name].Found = true;
                // A matched key has no value, so its operation receives null.
                PerformOperation(RequiredRegistryValuesDictionary[SubKey.Name], null);
            }
            StatusTextBox.AppendText("\n");

            sTabs += "\t";

            foreach (string valueName in SubKey.GetValueNames())
            {
                StatusTextBox.AppendText(sTabs + valueName.ToString() + " = " + SubKey.GetValue(valueName).ToString());

                // Value entries are keyed as the key path, a backslash and the value name.
                string fullValueName = SubKey.Name + "\\" + valueName;

                if (RequiredRegistryValuesDictionary.ContainsKey(fullValueName))
                {
                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                    if (RequiredRegistryValuesDictionary[fullValueName].Required)
                    {
                        AppendText(StatusTextBox, Color.Green, " [REQUIRED]");
                    }
                    else
                    {
                        AppendText(StatusTextBox, Color.Green, " [OPTIONAL]");
                    }
                    RequiredRegistryValuesDictionary[fullValueName].Found = true;
                    PerformOperation(RequiredRegistryValuesDictionary[fullValueName], SubKey.GetValue(valueName).ToString());
                }
                StatusTextBox.AppendText("\n");
            }

            // A subkey that throws when opened is printed with the exception message in orange,
            // and the walk continues with its siblings.
            foreach (string keyName in SubKey.GetSubKeyNames())
            {
                try
                {
                    RegistryKey registryKey = SubKey.OpenSubKey(keyName);
                    if (registryKey != null)
                    {
                        AppendSubKey(registryKey, Tabs + 1);
                        // Each child key is closed after its subtree has been printed.
                        registryKey.Close();
                    }
                }
                catch (Exception exception)
                {
                    StatusTextBox.AppendText(sTabs + SubKey.Name + "\\" + keyName + " ");
                    AppendText(StatusTextBox, System.Drawing.Color.Orange, "[" + exception.Message + "]");
                    StatusTextBox.AppendText("\n");
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the configured operation to a found key or value; o is the value read, or null
        /// for a key. CompareValue needs an exact string match with Argument1, and CompareVersion
        /// needs o to be at least Argument1. The Set operations only update variables and write a
        /// blue line in verbose mode, so they add no Issue. Operations not listed in the switch do
        /// nothing.
        /// </summary>
        private void PerformOperation(RegistryValue rv, object o)
        {
            switch (rv.Operation)
            {
                case RegistryValue.OperationType.CompareValue:
                    {
                        if (rv.Argument1 == o.ToString())
                        {
                            AppendText(StatusTextBox, Color.Green, "[GOOD VALUE]");
                        }
                        else
                        {
                            IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rv.Message));
                            AppendText(StatusTextBox, Color.Red, "[BAD VALUE] " + GetMessageText(rv.Message));
                        }
                    }
                    break;
                case RegistryValue.OperationType.CompareVersion:
                    {
                        if (CompareVersions(rv.Argument1, o.ToString()))
                        {
                            AppendText(StatusTextBox, Color.Green, "[GOOD VERSION]");
                        }
                        else
                        {
                            IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rv.Message));
                            AppendText(StatusTextBox, Color.Red, "[BAD VERSION] " + GetMessageText(rv.Message));
                        }
                    }
                    break;
                case RegistryValue.OperationType.SetVariable:
                    {
                        SetVariable(rv.Argument1, o.ToString());
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Set variable " + rv.Argument1);
                            StatusTextBox.AppendText("\n");
                        }
                    }
                    break;
                case RegistryValue.OperationType.SetDirVariable:
                    {
                        // Trailing backslashes are trimmed so that paths built as "$(Dir)\\file"
                        // get a single separator. For example, "C:\\App\\" is stored as "C:\\App",
                        // as the value for rv.Context.
                        string value = o.ToString();
                        value = value.TrimEnd(new char[] {'\\'});
                        SetVariable(rv.Argument1, rv.Context, value);
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Set Dir " + rv.Argument1 + " to " + value + " Context = " + rv.Context);
                            StatusTextBox.AppendText("\n");
                        }
                    }
                    break;
                case RegistryValue.OperationType.SetFlagVariable:
                    {
                        // A flag stores the text "true", whatever value was read.
                        SetVariable(rv.Argument1, "true");
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Flag set " + rv.Argument1);
                            StatusTextBox.AppendText("\n");
                        }
                    }
                    break;
                case RegistryValue.OperationType.SetContextVariable:
                    {
                        // Adds Argument1 to the $(Context) list unless it is already there.
                        AppendVariable("$(Context)", rv.Argument1);
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Context set to " + rv.Argument1);
                            StatusTextBox.AppendText("\n");
                        }
                    }
                    break;
                    case RegistryValue.OperationType.TestAndSetContextVariable:
                    {
                        // Adds Argument2 to the context only when some part of Argument1 is
                        // missing from it. For example, Argument1 "64 Bit" leaves
                        // "OSVersion=10.0,64 Bit" unchanged. The verbose line is written either
                        // way.
                        string Context = Variables["$(Context)"].Value;
                        if (!InContext(Context, rv.Argument1))
                        {
                            AppendVariable("$(Context)", rv.Argument2);
                        }
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Tested and Context set to " + rv.Argument2);
                            StatusTextBox.AppendText("\n");
                        }
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when every comma-separated part of Subcontext, trimmed, equals some trimmed
        /// part of Context. For the Context "OSVersion=10.0,64 Bit,Pro", the Subcontext "64 Bit,
        /// Pro" gives true and "32 Bit" gives false. An empty Subcontext matches anything, and an
        /// empty Context matches only an empty Subcontext.
        /// </summary>
        private bool InContext(string Context, string Subcontext)
        {
            if (string.IsNullOrEmpty(Subcontext))
            {
                return true;
            }
            if (string.IsNullOrEmpty(Context))
            {
                return false;
            }

            char[] separator = {','};
            string[] Contexts = Context.Split(separator);
            string[] Subcontexts = Subcontext.Split(separator);

            foreach (string s in Subcontexts)
            {
                bool fFound = false;
                foreach (string c in Contexts)
                {
                    if (c.Trim() == s.Trim())
                    {
                        fFound = true;
                    }
                }
                if (!fFound)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Maps the hive name in spec to its root key and strips the hive and the backslash after
        /// it from spec through the ref parameter. For example, "HKEY_LOCAL_MACHINE\\SOFTWARE\\X"
        /// leaves "SOFTWARE\\X" and returns Registry.LocalMachine. Only these three hives are
        /// recognised; any other spec is left unchanged and null is returned.
        /// </summary>
        private RegistryKey GetRegistryKey(ref string spec)
        {
            RegistryKey parent = null;

            if (spec.Contains("HKEY_LOCAL_MACHINE"))
            {
                spec = spec.Replace("HKEY_LOCAL_MACHINE\\", "");
                parent = Registry.LocalMachine;
            }
            else if (spec.Contains("HKEY_CLASSES_ROOT"))
            {
                spec = spec.Replace("HKEY_CLASSES_ROOT\\", "");
                parent = Registry.ClassesRoot;
            }
            else if (spec.Contains("HKEY_CURRENT_USER"))
            {
                spec = spec.Replace("HKEY_CURRENT_USER\\", "");
                parent = Registry.CurrentUser;
            }
            return parent;
        }

        /// <summary>
        /// Runs the variable-setting operations before any other registry check, in configuration
        /// order, so later entries and the main pass see the variables and context values they
        /// produce. $(Context) is reread for each entry because an earlier entry may have extended
        /// it. An exception shows a message box, and the loop moves on to the next entry.
        /// </summary>
        private void DoRegistryFirstPass()
        {
            for (int i = 0; i < RequiredRegistryValues.Count; i++)
            {
                RegistryValue rv = RequiredRegistryValues[i];
                if ((rv.Operation == RegistryValue.OperationType.SetFlagVariable) ||
                    (rv.Operation == RegistryValue.OperationType.SetContextVariable) ||
                    (rv.Operation == RegistryValue.OperationType.TestAndSetContextVariable) || 
                    (rv.Operation == RegistryValue.OperationType.SetDirVariable))
                {
                    string Context = Variables["$(Context)"].Value;

                    try
                    {
                        if (InContext(Context, rv.Context))
                        {
                            // TestAndSetContextVariable needs no registry read and runs as soon as
                            // its Context matches.
                            if (rv.Operation == RegistryValue.OperationType.TestAndSetContextVariable)
                            {
                                RequiredRegistryValues[i].Found = true;
                                PerformOperation(rv, null);
                            }
                            else
                            {
                                // The resolved name is split into the hive, the key path and, for
                                // value entries, a final value name.
                                string ResolvedValueName = ResolveVariableString(rv.ValueName, Context);
                                RegistryKey ParentRegistryKey = GetRegistryKey(ref ResolvedValueName);

                                if (ParentRegistryKey != null)
                                {
                                    string KeyName = "";
                                    string ValueName = "";

                                    // For a key entry, the whole remainder is the key path. For a
                                    // value entry, all parts but the last form the key and the
                                    // last part is the value name.
                                    if (rv.Part == RegistryValue.PartType.Key)
                                    {
                                        KeyName = ResolvedValueName;
                                    }
                                    else
                                    {
                                        string[] KeyParts = ResolvedValueName.Split(new char[] {'\\'});
                                        for (int j = 0; j < KeyParts.Length - 1; j++)
                                        {
                                            if (!string.IsNullOrEmpty(KeyName))
                                            {
                                                KeyName += "\\";
                                            }
                                            KeyName += KeyParts[j] + "\\";
                                        }

                                        ValueName = KeyParts[KeyParts.Length - 1];
                                    }
                                    ParentRegistryKey = ParentRegistryKey.OpenSubKey(KeyName);

                                    if (ParentRegistryKey != null)
                                    {
                                        if (rv.Part == RegistryValue.PartType.Key)
                                        {
                                            RequiredRegistryValues[i].Found = true;
                                            PerformOperation(rv, null);
                                        }
                                        else
                                        {
                                            // The configuration writes the unnamed default value
                                            // as "(Default)", which the registry API reads with an
                                            // empty name.
                                            if (ValueName == "(Default)")
                                            {
                                                ValueName = "";
                                            }
                                            object value = ParentRegistryKey.GetValue(ValueName);
                                            // A value that does not exist leaves the entry
                                            // unfound, so VerifyRegistry's final pass tries it
                                            // again. Only verbose mode reports it here.
                                            if (value != null)
                                            {
                                                RequiredRegistryValues[i].Found = true;
                                                PerformOperation(rv, value);
                                            }
                                            else if (m_CommandLine.Verbose)
                                            {
                                                AppendText(StatusTextBox, Color.Blue, KeyName + ValueName + "Not found");
                                                StatusTextBox.AppendText("\n");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
                    }
                }
            }
        }

        /// <summary>
        /// Three stages follow the first pass. First, every configured entry that applies to the
        /// current context is indexed by its resolved path. Next, each $(BaseKey) tree is walked,
        /// printing everything it contains and matching entries along the way. Last, each
        /// applicable entry still not found is looked up directly. Missing required keys and values
        /// are reported in red, while missing optional ones are passed over silently.
        /// </summary>
        private void VerifyRegistry()
        {
            AppendLineBreak(StatusTextBox);
            StatusTextBox.AppendText("Registry Verification\n");
            AppendLineBreak(StatusTextBox);
            DoRegistryFirstPass();

            string Context = "";

            if (Variables.ContainsKey("$(Context)"))
            {
                Context = Variables["$(Context)"].Value;
            }

            for (int i = 0; i < RequiredRegistryValues.Count; i++)
            {
                // Entries with no Name are not indexed for lookup.
                if (!string.IsNullOrEmpty(RequiredRegistryValues[i].ValueName))
                {
                    try
                    {
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, RequiredRegistryValues[i].ValueName);
                            StatusTextBox.AppendText("\n");
                        }

                        // The context is read once before this loop. A later entry with the same
                        // resolved path replaces the earlier one in the dictionary.
                        if (InContext(Context, RequiredRegistryValues[i].Context))
                        {
                            string ResolvedValueName = ResolveVariableString(RequiredRegistryValues[i].ValueName, Context);

                            if (RequiredRegistryValuesDictionary.ContainsKey(ResolvedValueName))
                            {
                                RequiredRegistryValuesDictionary[ResolvedValueName] = RequiredRegistryValues[i];
                            }
                            else
                            {
                                RequiredRegistryValuesDictionary.Add(ResolvedValueName, RequiredRegistryValues[i]);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        if (m_CommandLine.Verbose)
                        {
                            AppendText(StatusTextBox, Color.Blue, "Exception: " + exception.Message);
                            StatusTextBox.AppendText("\n");
                        }
                        MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
                    }
                }
            }

            try
            {
                // Base keys are resolved for the current context. An empty entry is skipped, and
                // one that does not exist is reported with MessageBaseKeyNotFound.
                List<string> BaseKeys = GetVariable("$(BaseKey)", Context);
                if (BaseKeys != null)
                {
                    foreach (string BaseKeySpec in BaseKeys)
                    {
                        if (!string.IsNullOrEmpty(BaseKeySpec))
                        {
                            string BaseKeyName = BaseKeySpec;
                            RegistryKey ParentRegistryKey = GetRegistryKey(ref BaseKeyName);
                            ParentRegistryKey = ParentRegistryKey.OpenSubKey(BaseKeyName);
                            if (ParentRegistryKey == null)
                            {
                                IssuesList.Add(new Issue(StatusTextBox.SelectionStart, "MessageBaseKeyNotFound"));
                                AppendText(StatusTextBox, System.Drawing.Color.Red, "\t" + BaseKeyName + " [BASE KEY NOT FOUND] " + GetMessageText("MessageBaseKeyNotFound") + "\n");
                            }
                            else
                            {
                                AppendSubKey(ParentRegistryKey, 1);
                                ParentRegistryKey.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                if (m_CommandLine.Verbose)
                {
                    AppendText(StatusTextBox, Color.Blue, "Exception: " + exception.Message);
                    StatusTextBox.AppendText("\n");
                }
                MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
            }

            // Entries marked Found by the first pass or by the walk are skipped. $(Context) is
            // reread each time because operations run here may extend it.
            foreach (KeyValuePair<string, RegistryValue> rv in RequiredRegistryValuesDictionary)
            {
                Context = Variables["$(Context)"].Value;

                try
                {
                    if (!rv.Value.Found && InContext(Context, rv.Value.Context))
                    {
                        // The key is resolved again so that any variable set since indexing is
                        // applied, and then the hive prefix is stripped.
                        string ResolvedValueName = ResolveVariableString(rv.Key, Context);
                        RegistryKey ParentRegistryKey = GetRegistryKey(ref ResolvedValueName);

                        if (ParentRegistryKey != null)
                        {
                            string KeyName = "";
                            string ValueName = "";

                            if (rv.Value.Part == RegistryValue.PartType.Key)
                            {
                                KeyName = ResolvedValueName;
                            }
                            else
                            {
                                string[] KeyParts = ResolvedValueName.Split(new char[] {'\\'});
                                for (int i = 0; i < KeyParts.Length - 1; i++)
                                {
                                    if (!string.IsNullOrEmpty(KeyName))
                                    {
                                        KeyName += "\\";
                                    }
                                    KeyName += KeyParts[i] + "\\";
                                }

                                ValueName = KeyParts[KeyParts.Length - 1];
                            }
                            // The key path is opened without the value name. A missing key is
                            // reported only for required entries.
                            ParentRegistryKey = ParentRegistryKey.OpenSubKey(KeyName);

                            if (ParentRegistryKey == null)
                            {
                                if (rv.Value.Required)
                                {
                                    IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rv.Value.Message));
                                    AppendText(StatusTextBox, Color.Red, "\t" + rv.Key + " [KEY NOT FOUND] " + GetMessageText(rv.Value.Message) + "\n");
                                }
                            }
                            else
                            {
                                if (rv.Value.Part == RegistryValue.PartType.Key)
                                {
                                    AppendText(StatusTextBox, Color.Green, "\t" + rv.Key + (rv.Value.Required ? " [REQUIRED]\n" : " [OPTIONAL]\n"));
                                    rv.Value.Found = true;
                                    PerformOperation(rv.Value, null);
                                }
                                else
                                {
                                    if (ValueName == "(Default)")
                                    {
                                        ValueName = "";
                                    }
                                    object value = ParentRegistryKey.GetValue(ValueName);
                                    if (value == null)
                                    {
                                        if (rv.Value.Required)
                                        {
                                            IssuesList.Add(new Issue(StatusTextBox.SelectionStart, rv.Value.Message));
                                            AppendText(StatusTextBox, Color.Red, "\t" + rv.Key + " [VALUE NOT FOUND] " + GetMessageText(rv.Value.Message) + "\n");
                                        }
                                    }
                                    else
                                    {
                                        // A found value is printed in green with the value read,
                                        // tagged required or optional, and then passed to the
                                        // configured operation.
                                        AppendText(StatusTextBox, Color.Green, "\t" + rv.Key + "=" + value.ToString());
                                        if (rv.Value.Required)
                                        {
                                            AppendText(StatusTextBox, Color.Green, " [REQUIRED]");
                                        }
                                        else
                                        {
                                            AppendText(StatusTextBox, Color.Green, " [OPTIONAL]");
                                        }

                                        rv.Value.Found = true;
                                        PerformOperation(rv.Value, value);
                                    }
                                    StatusTextBox.AppendText("\n");
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    if (m_CommandLine.Verbose)
                    {
                        AppendText(StatusTextBox, Color.Blue, "Exception: " + exception.Message);
                        StatusTextBox.AppendText("\n");
                    }
                    MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively against Process.ProcessName, which has no file extension. A
        /// configured name must therefore look like "notepad", not "notepad.exe".
        /// </summary>
        public bool IsProcessOpen(string name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                try
                {
                    if (string.Compare(clsProcess.ProcessName, name, true) == 0)
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process exited after the listing: not a match.
                }
            }
            return false;
        }

        /// <summary>
        /// Each process that applies to the current context gives one Issue. The Issue is passed
        /// when the process is running and failed with its message when it is not.
        /// </summary>
        private void CheckCurrentState()
        {
            AppendLineBreak(StatusTextBox);
            StatusTextBox.AppendText("Checking Current State\n");
            AppendLineBreak(StatusTextBox);

            string Context = Variables["$(Context)"].Value;

            for (int i = 0; i < RequiredProcesses.Count; i++)
            {
                if ((RequiredProcesses[i].Context == null) || InContext(Context, RequiredProcesses[i].Context))
                {
                    StatusTextBox.AppendText("\t" + RequiredProcesses[i].Name);

                    if (IsProcessOpen(RequiredProcesses[i].Name))
                    {
                        IssuesList.Add(new Issue(StatusTextBox.SelectionStart));
                        AppendText(StatusTextBox, Color.Green, " [RUNNING]");
                    }
                    else
                    {
                        IssuesList.Add(new Issue(StatusTextBox.SelectionStart, RequiredProcesses[i].Message));
                        AppendText(StatusTextBox, Color.Red, " [NOT RUNNING] " + GetMessageText(RequiredProcesses[i].Message));
                    }
                    StatusTextBox.AppendText("\n");
                }
            }
        }

        /// <summary>
        /// Prints the final $(Context), which shows every tag added by the checks above.
        /// </summary>
        private void ShowAnalysis()
        {
            AppendLineBreak(StatusTextBox);
            StatusTextBox.AppendText("Analysis\n");
            AppendLineBreak(StatusTextBox);

            string Context = Variables["$(Context)"].Value;
            StatusTextBox.AppendText("Context = " + Context + "\n");
        }

        /// <summary>
        /// Moves the yellow highlight from the previous issue to the current one. For each issue, a
        /// one-character selection at its Position puts the caret on its line, and
        /// GetFirstCharIndexOfCurrentLine finds where that line starts. The span between the two is
        /// then recolored: an issue at 135 on a line starting at 120 colors characters 120 to 134.
        /// The first call clears LastIssue, which is 0 at startup, before painting.
        /// </summary>
        private void SelectCurrentIssue()
        {
            StatusTextBox.Select(IssuesList[LastIssue].Position, 1);
            int SelStart = StatusTextBox.GetFirstCharIndexOfCurrentLine();
            StatusTextBox.Select(Math.Min(SelStart, IssuesList[LastIssue].Position), Math.Abs(IssuesList[LastIssue].Position - SelStart));
            StatusTextBox.SelectionBackColor = Control.DefaultBackColor;
            StatusTextBox.Select();

            // LastIssue is updated before painting, so the next call clears this line.
            LastIssue = CurrentIssue;

            StatusTextBox.Select(IssuesList[CurrentIssue].Position, 1);
            SelStart = StatusTextBox.GetFirstCharIndexOfCurrentLine();
            StatusTextBox.Select(Math.Min(SelStart, IssuesList[CurrentIssue].Position), Math.Abs(IssuesList[CurrentIssue].Position - SelStart));
            StatusTextBox.SelectionBackColor = Color.Yellow;
            StatusTextBox.Select();
        }

        /// <summary>
        /// Selects the whole report and copies it to the clipboard.
        /// </summary>
        private void CopyToClipBoardButton_Click(object sender, EventArgs e)
        {
            StatusTextBox.SelectAll();
            StatusTextBox.Copy();
        }

        /// <summary>
        /// Steps to the next issue. At the last issue the user may wrap to the first; otherwise the
        /// selection stays where it is. Selecting the row raises
        /// IssuesListView_SelectedIndexChanged, which does the highlighting.
        /// </summary>
        private void NextButton_Click(object sender, EventArgs e)
        {
            if (CurrentIssue == IssuesList.Count - 1)
            {
                if (MessageBox.Show("You have reached the last issue, do you wish to start again at the beginning?", Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    CurrentIssue = 0;
                }
            }
            else
            {
                CurrentIssue++;
            }
            IssuesListView.Items[CurrentIssue].Selected = true;
        }

        /// <summary>
        /// Works like NextButton_Click in reverse: at the first issue the user may jump to the
        /// last.
        /// </summary>
        private void PreviousButton_Click(object sender, EventArgs e)
        {
            if (CurrentIssue == 0)
            {
                if (MessageBox.Show("This is the first issue, do you wish to go to the last issue?", Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    CurrentIssue = IssuesList.Count - 1;
                }
            }
            else
            {
                CurrentIssue--;
            }
            IssuesListView.Items[CurrentIssue].Selected = true;
        }

        /// <summary>
        /// Saves as rich text only for an exact ".rtf" extension. The comparison is case-sensitive,
        /// so any other name, including ".RTF", is saved as plain text without colors.
        /// </summary>
        private void SaveFile(string FileName)
        {
            if (Path.GetExtension(FileName) == ".rtf")
            {
                StatusTextBox.SaveFile(FileName, RichTextBoxStreamType.RichText);
            }
            else
            {
                StatusTextBox.SaveFile(FileName, RichTextBoxStreamType.PlainText);
            }
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "txt files (*.txt)|*.txt|Rich Text (*.rtf)|*.rtf";
            // FilterIndex is 1-based, so 2 preselects Rich Text.
            dialog.FilterIndex = 2;
            if (dialog.ShowDialog() == DialogResult.OK)
            {   
                SaveFile(dialog.FileName);
            }
        }

        /// <summary>
        /// Reads the XML configuration into the fields. The section tags are Variables,
        /// InstalledComponents, Registry, Files, Processes and Messages, and each is looked for
        /// anywhere in the document. For each section found, the matching collection is cleared and
        /// refilled. Every child of a section is one entry, and that entry's children are its
        /// fields, matched by element name. Unknown names are ignored and invalid entries are
        /// dropped. The method returns false when the file is missing or parsing fails, and
        /// sections read before a failure stay loaded.
        /// </summary>
        public bool LoadConfiguration(string Filename)
        {
            bool fResult = true;

            if (!File.Exists(Filename))
            {
                return false;
            }

            try 
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver set, DTDs and other external resources referenced by the file
                // are not fetched.
                xmlDoc.XmlResolver = null;
                using (FileStream fileStream = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    xmlDoc.Load(fileStream);
                }

                XmlNodeList VariablesList = xmlDoc.GetElementsByTagName("Variables");
                if (VariablesList.Count > 0)
			    {
				    Variables.Clear();
				    foreach (XmlNode VariablesNode in VariablesList)
				    {
					    foreach (XmlNode VariableNode in VariablesNode.ChildNodes)
					    {
						    string Name = "";
						    Variable variable = new Variable();
						    foreach (XmlNode Item in VariableNode.ChildNodes)
						    {
							    string itemName = Item.Name;
							    switch (itemName)
							    {
							    case "Name":
								    Name = Item.InnerText;
								    break;
							    case "Value":
								    variable.Value = Item.InnerText;
								    break;
							    // Per-context values: each child holds a Context and Value pair,
							    // and the pair is kept only when it is valid.
							    case "ContextValues":
								    foreach (XmlNode Value in Item.ChildNodes)
								    {
									    ContextValue Cv = new ContextValue();
									    foreach (XmlNode ValuePart in Value.ChildNodes)
									    {
										    string itemValuePart = ValuePart.Name;
										    switch (itemValuePart)
										    {
										    case "Context":
											    Cv.Context = ValuePart.InnerText;
											    break;
										    case "Value":
											    Cv.Value = ValuePart.InnerText;
											    break;
										    }
									    }
									    if (Cv.IsValid())
									    {
										    variable.SetContextValue(Cv);
									    }
								    }
								    break;
							    }
						    }
						    if (!string.IsNullOrEmpty(Name) && variable.IsValid())
						    {
							    // Add throws on a duplicate variable name, which ends loading
							    // through the generic handler.
							    Variables.Add(Name, variable);
						    }
					    }
				    }
			    }
                
			
                XmlNodeList InstalledComponentsList = xmlDoc.GetElementsByTagName("InstalledComponents");
                if (InstalledComponentsList.Count > 0)
			    {
				    RequiredInstalledComponents.Clear();
				    foreach (XmlNode InstalledComponents in InstalledComponentsList)
				    {
					    foreach (XmlNode InstalledComponent in InstalledComponents.ChildNodes)
					    {
						    RequiredInstalledComponent ric = new RequiredInstalledComponent();
						    foreach (XmlNode Item in InstalledComponent.ChildNodes)
						    {
							    string itemName = Item.Name;
							    switch (itemName)
							    {
							    case "Name":
								    ric.Name = Item.InnerText;
								    break;
							    case "Message":
								    ric.Message = Item.InnerText;
								    break;
							    case "Context":
								    ric.Context = Item.InnerText;
								    break;
							    case "MinimumProductVersion":
								    ric.MinimumProductVersion = Item.InnerText;
								    break;
							    case "MaximumProductVersion":
								    ric.MaximumProductVersion = Item.InnerText;
								    break;
							    }
						    }
						    if (ric.IsValid())
						    {
							    RequiredInstalledComponents.Add(ric);
						    }
					    }
				    }
			    }


                XmlNodeList RegistryList = xmlDoc.GetElementsByTagName("Registry");
                if (RegistryList.Count > 0)
                {
                    RequiredRegistryValues.Clear();
                    foreach (XmlNode RegistryNode in RegistryList)
                    {
                        foreach (XmlNode RegistryValueNode in RegistryNode.ChildNodes)
                        {
                            RegistryValue regValue = new RegistryValue();
                            foreach (XmlNode Item in RegistryValueNode.ChildNodes)
                            {
                                string itemName = Item.Name;
                                switch (itemName)
                                {
                                    case "Name":
                                        regValue.ValueName = Item.InnerText;
                                        break;
                                    case "Message":
                                        regValue.Message = Item.InnerText;
                                        break;
                                    case "Part":
                                        regValue.Part = RegistryValue.ParsePartType(Item.InnerText);
                                        break;
                                    case "Operation":
                                        regValue.Operation = RegistryValue.ParseOperationType(Item.InnerText);
                                        break;
                                    // Argument is accepted as another spelling of Argument1.
                                    case "Argument":
                                    case "Argument1":
                                        regValue.Argument1 = Item.InnerText;
                                        break;
                                    case "Argument2":
                                        regValue.Argument2 = Item.InnerText;
                                        break;
                                    case "Context":
                                        regValue.Context = Item.InnerText;
                                        break;
                                    case "Required":
                                        // bool.Parse accepts only "true" or "false", in any case
                                        // and with surrounding whitespace. Anything else throws
                                        // and stops loading.
                                        regValue.Required = bool.Parse(Item.InnerText);
                                        break;
                                }
                            }
                            if (regValue.IsValid())
                            {
                                RequiredRegistryValues.Add(regValue);
                            }
                        }
                    }
                }

                XmlNodeList FilesList = xmlDoc.GetElementsByTagName("Files");
                if (FilesList.Count > 0)
                {
                    RequiredFiles.Clear();
                    foreach (XmlNode Files in FilesList)
                    {
                        foreach (XmlNode FileNode in Files.ChildNodes)
                        {
                            RequiredFile file = new RequiredFile();
                            foreach (XmlNode Item in FileNode.ChildNodes)
                            {
                                string itemName = Item.Name;
                                switch (itemName)
                                {
                                    case "File":
                                        file.File = Item.InnerText;
                                        break;
                                    case "Context":
                                        file.Context = Item.InnerText;
                                        break;
                                    case "Message":
                                        file.Message = Item.InnerText;
                                        break;
                                    case "MinimumProductVersion":
                                        file.MinimumProductVersion = Item.InnerText;
                                        break;
                                    case "MaximumProductVersion":
                                        file.MaximumProductVersion = Item.InnerText;
                                        break;
                                }
                            }
                            if (file.IsValid())
                            {
                                RequiredFiles.Add(file);
                            }
                        }
                    }
                }

                XmlNodeList ProcessesList = xmlDoc.GetElementsByTagName("Processes");
                if (ProcessesList.Count > 0)
			    {
				    RequiredProcesses.Clear();
				    foreach (XmlNode Processes in ProcessesList)
				    {
					    foreach (XmlNode ProcessNode in Processes.ChildNodes)
					    {
                            RequiredProcess process = new RequiredProcess();
						    foreach (XmlNode Item in ProcessNode.ChildNodes)
						    {
							    string itemName = Item.Name;
							    switch (itemName)
							    {
							    case "Name":
								    process.Name = Item.InnerText;
								    break;
							    case "Context":
								    process.Context = Item.InnerText;
								    break;
							    case "Message":
								    process.Message = Item.InnerText;
								    break;
							    }
						    }
						    if (process.IsValid())
						    {
							    RequiredProcesses.Add(process);
						    }
					    }
				    }
			    }

                XmlNodeList MessagesList = xmlDoc.GetElementsByTagName("Messages");
                if (MessagesList.Count > 0)
			    {
				    Messages.Clear();
				    foreach (XmlNode MessagesNode in MessagesList)
				    {
					    foreach (XmlNode MessageNode in MessagesNode.ChildNodes)
					    {
                            Message message = new Message();
						    foreach (XmlNode Item in MessageNode.ChildNodes)
						    {
							    string itemName = Item.Name;
							    switch (itemName)
							    {
							    case "Text":
								    message.Text = Item.InnerText;
								    break;
							    case "Type":
								    message.Type = Item.InnerText;
								    break;
							    }
						    }
						    if (message.IsValid())
						    {
							    // Messages are keyed by the element name of each message node. For
							    // example, a MessageBadOS element supplies the text for the
							    // MessageBadOS ID used in VerifySystem.
							    Messages.Add(MessageNode.Name, message);
						    }
					    }
				    }
			    }

            }
			catch (XmlException exception)
			{ 
				MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
				Trace.TraceError(exception.Message);
				fResult = false;
			}
			catch(Exception exception)
			{ 
				MessageBox.Show(exception.Message, Application.ProductName, MessageBoxButtons.OK);
				Trace.TraceError(exception.Message);
				fResult = false;
			}
            return fResult;
        }

        /// <summary>
        /// Returns the first value of a variable without a context, after variable substitution.
        /// Returns null when the variable is missing or has no values.
        /// </summary>
        private string GetVariable(string VariableName)
        {
            List<string> Result = GetVariable(VariableName, null);
            if ((Result == null) || (Result.Count == 0))
            {
                return null;
            }
            return Result[0];
        }

        /// <summary>
        /// Returns all values of a variable for Context, each passed once through
        /// ResolveVariableString so that values can refer to other variables. Returns null when the
        /// variable is missing or GetContextValue throws.
        /// </summary>
        private List<string> GetVariable(string VariableName, string Context)
        {
            if (!Variables.ContainsKey(VariableName))
            {
                return null;
            }

            List<string> Result = new List<string>();

            try
            {
                Result = Variables[VariableName].GetContextValue(Context);
            }
            catch (Exception)
            {
                return null;
            }

            for (int i = 0; i < Result.Count; i++)
            {
                Result[i] = ResolveVariableString(Result[i], Context);
            }

            return Result;
        }

        /// <summary>
        /// Sets the plain value, creating the variable if needed.
        /// </summary>
        private void SetVariable(string VariableName, string Value)
        {
            if (Variables.ContainsKey(VariableName))
            {
                Variables[VariableName].Value = Value;
            }
            else
            {
                Variables.Add(VariableName, new Variable(Value));
            }
        }

        /// <summary>
        /// Sets the value for one context, creating the variable if needed.
        /// </summary>
        private void SetVariable(string VariableName, string Context, string Value)
        {
            if (Variables.ContainsKey(VariableName))
            {
                Variables[VariableName].SetContextValue(Context, Value);
            }
            else
            {
                Variables.Add(VariableName, new Variable(Context, Value));
            }
        }

        /// <summary>
        /// Treats a variable as a comma-separated set: Value, trimmed, is appended unless an equal
        /// trimmed part already exists. Appending "64 Bit" to "OSVersion=10.0" gives
        /// "OSVersion=10.0,64 Bit", and appending it again changes nothing. An existing empty value
        /// is replaced by Value, and a missing variable is created with Value untrimmed.
        /// </summary>
        private void AppendVariable(string VariableName, string Value)
        {
            string CurrentValue = GetVariable(VariableName);

            if (CurrentValue != null)
            {
                char[] separator = {','};
                string[] Values = CurrentValue.Split(separator);
                foreach (string s in Values)
                {
                    if (s.Trim() == Value.Trim())
                    {
                        return;
                    }
                }

                if (string.IsNullOrEmpty(CurrentValue))
                {
                    CurrentValue = Value.Trim();
                }
                else
                {
                    CurrentValue = CurrentValue + "," + Value.Trim();
                }

                SetVariable(VariableName, CurrentValue);
            }
            else
            {
                SetVariable(VariableName, Value);
            }
        }

        /// <summary>
        /// Finds the first $(Name) token and replaces every occurrence of it with the first value
        /// of that variable for Context; other tokens stay as written. Unknown variables leave the
        /// string unchanged, and null or empty input gives null.
        /// </summary>
        private string ResolveVariableString(string VariableString, string Context)
        {
            if (string.IsNullOrEmpty(VariableString))
            {
                return null;
            }

            string Result = VariableString;

            if (Result.Contains("$("))
            {
                int index = Result.IndexOf("$(");
                int endIndex = Result.IndexOf(")", index);
                string VariableName = Result.Substring(index, endIndex - index + 1);

                List<string> VariableValue = GetVariable(VariableName, Context);
                if (VariableValue != null)
                {
                    Result = Result.Replace(VariableName, VariableValue[0]);
                }
            }

            return Result;
        }

        /// <summary>
        /// Also fires when the selection is cleared; with no selected item, the event is ignored.
        /// Row text is the IssuesList index written by UpdateIssuesListView, so parsing it gives
        /// CurrentIssue.
        /// </summary>
        private void IssuesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection selectedItems = IssuesListView.SelectedItems;

            if (selectedItems.Count > 0)
            {
                CurrentIssue = int.Parse(selectedItems[0].Text);
                SelectCurrentIssue();
                IssuesListView.EnsureVisible(CurrentIssue);
                IssuesListView.Focus();
            }
        }

        /// <summary>
        /// Adds one row per IssuesList entry: its index, then the Type and the text of its message.
        /// Entries without a message ID show "Item Passed". An ID not in Messages shows "Issue has
        /// no description" with an empty Type. The row's Tag keeps the report position.
        /// </summary>
        private void UpdateIssuesListView()
        {
            for (int idx = 0; idx < IssuesList.Count; idx++)
            {
                ListViewItem item = IssuesListView.Items.Add(idx.ToString());
                item.Tag = IssuesList[idx].Position;
                string MessageText = "Item Passed";
                string Type = "";
                if (!string.IsNullOrEmpty(IssuesList[idx].Message))
                {
                    MessageText = "Issue has no description";
                    if (!string.IsNullOrEmpty(IssuesList[idx].Message) && Messages.ContainsKey(IssuesList[idx].Message))
                    {
                        MessageText = Messages[IssuesList[idx].Message].Text;
                    }
                    if (!string.IsNullOrEmpty(IssuesList[idx].Message) && Messages.ContainsKey(IssuesList[idx].Message))
                    {
                        Type = Messages[IssuesList[idx].Message].Type;
                    }
                }
                item.SubItems.Add(Type);
                item.SubItems.Add(MessageText);
            }
        }

        /// <summary>
        /// Returns the text for a message ID, or an empty string when the ID is not defined, so
        /// report lines still print without a description.
        /// </summary>
        private string GetMessageText(string MessageID)
        {
            string MessageText = "";
            if (Messages.ContainsKey(MessageID))
            {
                MessageText = Messages[MessageID].Text;
            }
            return MessageText;
        }
    }
}
