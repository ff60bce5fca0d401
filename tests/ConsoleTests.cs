using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Pages;
using VC = Obrotro.HDX.ControlPanel.Configuration.VC;
using Xunit;
using ConfigurationRes = Obrotro.HDX.ControlPanel.Configuration.Properties.Resources;

namespace Tests
{
    public class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Session 9 keeps this class's counter instances and keys apart from the session 7 that
        /// ConfigurationTests uses.
        /// </summary>
        const string SessionId = "9";
        const string Provider = "console rsa provider";
        /// <summary>
        /// A page's PageName is this prefix plus the page's name; network pages add ':' and the
        /// channel, as in NetworkPage:Printer.
        /// </summary>
        const string Pages = "Obrotro.HDX.ControlPanel.Console.Pages.";
        MainForm form;
        Navigator navigator;
        /// <summary>
        /// Expected texts come from the Console's own resources, so the tests compare against the
        /// strings the window shows, whatever their wording.
        /// </summary>
        static readonly ResourceManager Res = new ResourceManager("Obrotro.HDX.ControlPanel.Console.Properties.Resources", typeof(MainForm).Assembly);

        static string R(string name, params object[] args)
        {
            // string.Format ignores arguments a resource has no placeholder for, so callers may
            // pass arguments that are not used.
            return string.Format(Res.GetString(name), args);
        }

        static RegistryKey Key(string path)
        {
            return Registry.LocalMachine.CreateSubKey(path);
        }

        static void SetCounter(string name, long value)
        {
            // Writes this session's instance through ConfigurationTests.SetCounter, which creates
            // the category if this process has not done so yet.
            ConfigurationTests.SetCounter(name, value, SessionId);
        }

        /// <summary>
        /// The sample session's kind of host state, run from the Console's build folder as its start
        /// command does (the pages start their tools from Resources there).
        /// </summary>
        static void SetUpSession(string protocol = "1", string version = "6.5")
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // Goes up three levels from the test output folder and into the Console project's bin
            // folder with the same last folder name, so both builds must use that folder name.
            Directory.SetCurrentDirectory(Path.Combine(bin, "..", "..", "..", "004_ObrotroHDXControlPanelConsole", "bin", new DirectoryInfo(bin).Name));
            Environment.SetEnvironmentVariable("HDX_SESSION_ID", SessionId);
            Environment.SetEnvironmentVariable("HDX_SESSION_PROTOCOL", protocol);
            Environment.SetEnvironmentVariable("HDX_CHANNELS", "CTXCPM ,CTXMM  ,CTXFLSH,CTXTW  ,CTXSCRD,CTXGUSB");
            Environment.SetEnvironmentVariable("HDX_WINDOWS", "ObrotroToroWindowClass|Toro");
            Environment.SetEnvironmentVariable("HDX_READERS", "Card Reader|3B8F8001;Empty Reader|");
            // 6.5 passes the compatibility check; ProgramTellsWhyItDoesNotOpen passes 7.0 here to
            // make the check fail.
            Key(@"Software\Obrotro\XenApp").SetValue("Version", version);
            Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Connection").SetValue("ClientVersion", "12.1.0.30");
            RegistryKey audio = Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Audio");
            audio.SetValue("OutputCodec", "Vorbis");
            audio.SetValue("OutputBitRate", 96000);
            // The audio tool reads it in its own process.
            audio.Flush();
            foreach (string service in new[] { "cpsvc", "CtxAudioSvc", "CtxFlashSvc", "SCardSvr" })
                Key(@"SYSTEM\CurrentControlSet\Services\" + service).SetValue("Status", "Running");
            string policies = @"Software\Policies\Obrotro\" + SessionId + @"\User\";
            Key(policies + "MultimediaPolicies").SetValue("HDXFlashEnable", 1);
            // SetValue stores a string array as a multi-string value, and the server-side fetching
            // page lists this entry.
            Key(policies + "MultimediaPolicies").SetValue("HDXFlashServerSideContentFetchingWhitelist", new[] { "http://media.test/*" });
            Key(policies + "VCPolicies").SetValue("AllowPrinterRedir", 1);
            Key(policies + "VCPolicies").SetValue("AllowUSBRedir", 1);
            Key(policies + "VCPolicies").SetValue("LimitPrintBw", 64);
            // The graphics policy is removed so the Graphics page shows its defaults, which
            // EachPageShowsItsContent expects as high quality and 30 fps.
            Registry.LocalMachine.DeleteSubKeyTree(policies + "GraphicsPolicies", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Cryptography\Defaults\Provider", false);
            Key(@"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + Provider).SetValue("Type", 1);
            // Printers and USB devices are each replaced by a single entry, so the pages show only
            // "laser" and "Test Drive".
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Control\Print\Printers", false);
            Key(@"SYSTEM\CurrentControlSet\Control\Print\Printers\laser").SetValue("Description", "Client Printer");
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB", false);
            Key(@"SYSTEM\CurrentControlSet\Enum\USB\VID_0781&PID_5567\1").SetValue("DeviceDesc", "Test Drive");
            // The dynamic fallback list lives under the current user, with each URL as a value
            // name; Clear on the FlashDynamicFallBack page empties it.
            Registry.CurrentUser.CreateSubKey(@"Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist").SetValue("http://fallback.test/a.swf", 1);
            // A line speed of 2,000,000 bps is shown as 2 Mbps, and the monitoring summary expects
            // a usage of 0.25, which is 500000 / 2000000.
            SetCounter("Output Session Line Speed", 2000000);
            SetCounter("Latency - Session Average", 40);
            SetCounter("Output Session Bandwidth", 500000);
            SetCounter("Input Session Bandwidth", 800);
            // Above 90: a branch repeater may be compressing, so detection goes on.
            SetCounter("Output Session Compression", 95);
            // ChannelNetworkPagesGraphTheirChannelsCounters later raises the output to 6000 to
            // make the line step.
            SetCounter("Output Printer Bandwidth", 3000);
            SetCounter("Input Printer Bandwidth", 1000);
            // The graphics counters stay at zero, so its network page draws flat lines.
            SetCounter("Output ThinWire Bandwidth", 0);
            SetCounter("Input ThinWire Bandwidth", 0);
        }

        static List<Form> OpenForms()
        {
            // Enumerating OpenForms can throw while a form opens or closes on another thread; an
            // empty list only delays that round, and the next poll tries again.
            try { return Application.OpenForms.Cast<Form>().ToList(); }
            catch (InvalidOperationException) { return new List<Form>(); }
        }

        /// <summary>
        /// Runs the action while closing every message box the Console shows; gives their texts.
        /// </summary>
        static List<string> ClosingBoxes(Action action)
        {
            List<string> texts = new List<string>();
            bool done = false;
            // Polls every 100 ms until the action ends; a form counts as a box when it carries the
            // application title and is not MainForm.
            Thread closer = new Thread(() =>
            {
                // Remembers the boxes already handled, because a box stays in OpenForms until its
                // Close has run on its own thread.
                HashSet<Form> closed = new HashSet<Form>();
                while (!done)
                {
                    foreach (Form box in OpenForms().Where(f => f.Text == R("APP_TITLE") && !(f is MainForm) && closed.Add(f)))
                    {
                        // The box's message is one of its string fields.
                        texts.Add(string.Join("\n", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                            .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
                        // Invoke runs Close on the thread that owns the box, not on this poller
                        // thread.
                        box.Invoke((MethodInvoker)box.Close);
                    }
                    Thread.Sleep(100);
                }
            });
            closer.Start();
            // The finally block stops and joins the closer even when the action throws, so no
            // poller outlives the test and texts is complete when it is returned.
            try { action(); }
            finally { done = true; closer.Join(); }
            return texts;
        }

        static void Pump(int milliseconds)
        {
            // Processes queued window messages every 20 ms for the given time, which lets the
            // form's timers fire and its controls repaint on this thread.
            for (Stopwatch watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < milliseconds; Thread.Sleep(20))
                Application.DoEvents();
        }

        /// <summary>The Console's window, created as Program creates it, shown.</summary>
        void Show()
        {
            SetUpSession();
            // The window is created on the test thread, so Pump on this same thread is what runs
            // its timers.
            form = new MainForm();
            form.Show();
            // 300 ms lets the first page load before the navigator is read.
            Pump(300);
            navigator = (Navigator)Field(form, "navigator");
        }

        static object Field(object o, string name)
        {
            // GetField returns null when the type has no such private instance field, so a wrong
            // name ends in a NullReferenceException.
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public void Dispose()
        {
            // xUnit creates a new instance for each test and disposes it afterwards, so each shown
            // window is closed; form stays null in tests that never call Show.
            if (form != null)
                form.Close();
        }

        static T Find<T>(Control control, string name) where T : Control
        {
            // Searches all descendants and takes the first match; First throws when no control has
            // the name.
            return (T)control.Controls.Find(name, true).First();
        }

        static void Click(LinkLabel link)
        {
            // LinkClicked has no public trigger, so the protected OnLinkClicked is called with the
            // first link, raising the event as a user's click would.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            Pump(100);
        }

        static IPage PageNamed(Navigator navigator, string name)
        {
            // First throws when no page has that full name.
            return navigator.Pages.First(p => p.PageName == Pages + name);
        }

        /// <summary>Every text a control shows, its lists' items included.</summary>
        static string Texts(Control control)
        {
            // A ListView item adds its second column's text, so every item needs at least one
            // subitem; ListBox and ComboBox items add their ToString.
            IEnumerable<string> items = control is ListView ? ((ListView)control).Items.Cast<ListViewItem>().Select(i => i.Text + " " + i.SubItems[1].Text)
                : control is ListBox ? ((ListBox)control).Items.Cast<object>().Select(i => i.ToString())
                : control is ComboBox ? ((ComboBox)control).Items.Cast<object>().Select(i => i.ToString()) : new string[0];
            // Hidden children, and everything below them, are left out, so the tests see only what
            // is shown.
            return string.Join("\n", new[] { control.Text }.Concat(items).Concat(control.Controls.Cast<Control>().Where(c => c.Visible).Select(Texts)));
        }

        [Theory]
        [InlineData("0", "6.5", "NOT_IN_SESSION")]
        [InlineData("1", "7.0", "VDA_NOT_COMPATIBLE")]
        [InlineData("1", "6.5", "FAIL_TO_INIT")]
        public void ProgramTellsWhyItDoesNotOpen(string protocol, string version, string text)
        {
            SetUpSession(protocol, version);
            // Without the audio tool beside it, the configuration fails and the window closes.
            if (text == "FAIL_TO_INIT")
                Directory.SetCurrentDirectory(Path.GetTempPath());
            // Program and Main are not public, so Main is found by reflection and run on its own
            // STA thread, as a Windows Forms Main needs.
            MethodInfo main = typeof(MainForm).Assembly.GetType("Obrotro.HDX.ControlPanel.Console.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            Thread program = new Thread(() => main.Invoke(null, null));
            program.SetApartmentState(ApartmentState.STA);

            // Main returns once its box is closed: no window stays open.
            List<string> boxes = ClosingBoxes(() => { program.Start(); Assert.True(program.Join(30000)); });

            Assert.Single(boxes);
            // FAIL_TO_INIT is formatted with an empty string and the other messages with the
            // version, matching the argument each box is built with.
            Assert.Contains(R(text, text == "FAIL_TO_INIT" ? "" : version), boxes[0]);
        }

        [Theory]
        [InlineData("10,2,152,26", "INSTALLED")]
        [InlineData("9,0,45,0", "FLASH_PLAYER_NEED_UPGRADE")]
        [InlineData(null, "NOT_INSTALLED")]
        public void FlashPlayerRowFollowsTheRecordedPlayer(string recorded, string text)
        {
            SetUpSession();
            RegistryKey player = Key(@"SOFTWARE\Macromedia\FlashPlayer");
            // With false, a missing value is no error, so the null row also works when no player
            // was ever recorded.
            if (recorded == null)
                player.DeleteValue("CurrentVersion", false);
            else
                player.SetValue("CurrentVersion", recorded);
            // The version checker reads it in its own process.
            player.Flush();

            // A fresh ConfigManager is built after the version is written, and Close in the
            // finally block runs even when the assertion fails.
            ConfigManager manager = new ConfigManager();
            try
            {
                // Every resource is formatted with 9, which those without a placeholder ignore;
                // the row 10,2,152,26 expects installed, and 9,0,45,0 expects an upgrade is
                // needed.
                Assert.Equal(string.Format(ConfigurationRes.ResourceManager.GetString(text), 9), manager.Flash.Attributes[ConfigurationRes.FLASH_PLAYER]);
            }
            finally
            {
                manager.Close();
            }
        }

        [Fact]
        public void HomePageSummariesToggleAndRefresh()
        {
            Show();
            // The home page is the current page right after Show.
            HomePage home = (HomePage)navigator.CurrentIPage;
            List<PageSummary> summaries = home.Controls.Find("summaryPanel", true)[0].Controls.OfType<PageSummary>().ToList();
            Control reliability = home.Controls.Find("summaryPanel", true)[0].Controls.OfType<SessionReliabilitySummary>().Single();
            Func<string, PageSummary> summary = name => summaries.Single(s => s.Page.PageName == Pages + name);
            // The pages no link reaches hang under home, each with its summary.
            Assert.Equal(new[] { "MonitoringPage", "AudioPage", "FlashPage", "FlashDynamicFallBack", "Graphics", "MediaStreamPage", "PrinterPage",
                "SmartCardPage", "SmartCardAdvanced", "USB", "MessagesPage" }, summaries.Select(s => s.Page.PageName.Substring(Pages.Length)));
            Assert.Contains(R("AUDIO_CODEC_SUMMARY", "Vorbis"), Texts(summary("AudioPage")));
            Assert.Contains(R("DETECTING_BRANCH_REPEATER"), Texts(home));

            // Before More is clicked, the printer summary and the session reliability summary are
            // both hidden.
            Assert.False(summary("PrinterPage").Visible || reliability.Visible);
            Click(Find<LinkLabel>(home, "moreLink"));
            Assert.True(summary("PrinterPage").Visible && summary("SmartCardPage").Visible && reliability.Visible);
            Click(Find<LinkLabel>(home, "lessLink"));
            Assert.False(summary("SmartCardPage").Visible || reliability.Visible);

            // After 1.5 s, a collection round has reached the summaries.
            Pump(1500);
            Assert.Contains(R("LATENCY_SUMMARY", 40), Texts(summary("MonitoringPage")));
            Assert.Contains(R("FLASH_INUSE"), Texts(summary("FlashPage")));
            // Once no window is listed and compression is 50, the next rounds report Flash not in
            // use and no branch repeater.
            Environment.SetEnvironmentVariable("HDX_WINDOWS", "");
            SetCounter("Output Session Compression", 50);
            Pump(2500);
            Assert.Contains(R("FLASH_NOTINUSE"), Texts(summary("FlashPage")));
            Assert.Contains(R("BRANCHREPEATER_IS_NOT_PRESENT"), Texts(home));
        }

        [Fact]
        public void LinksAndButtonsReachTheRightPage()
        {
            Show();
            Button back = Find<Button>(form, "backButton"), forward = Find<Button>(form, "forwardButton"), home = Find<Button>(form, "homeButton");
            foreach (PageSummary summary in navigator.HomePage.Control.Controls.Find("summaryPanel", true)[0].Controls.OfType<PageSummary>())
            {
                // Each summary's link is named after its page's full name, and clicking it puts
                // that page's control into contentPanel.
                Click(Find<LinkLabel>(summary, summary.Page.PageName));
                Assert.Equal(summary.Page.PageName, navigator.CurrentPage);
                Assert.Same(summary.Page.Control, Find<Control>(form, "contentPanel").Controls[0]);
                home.PerformClick();
            }

            // Each row gives the start page, the link's name on it and the expected target; every
            // target hangs under the page that links to it.
            foreach (string[] link in new[] { new[] { "AudioPage", "advancedPageLink", "AudioAdvanced" }, new[] { "AudioPage", "networkPerf", "NetworkPage:Audio" },
                new[] { "FlashPage", "sscfLink", "FlashServerSideContentFetchingPage" }, new[] { "FlashPage", "flashPerf", "NetworkPage:Flash" },
                new[] { "Graphics", "graphicsPerf", "NetworkPage:Graphics" }, new[] { "MediaStreamPage", "mediaStreamPerf", "NetworkPage:MediaStream" },
                new[] { "PrinterPage", "printingPerf", "NetworkPage:Printer" } })
            {
                navigator.CurrentPage = Pages + link[0];
                Click(Find<LinkLabel>(navigator.CurrentIPage.Control, link[1]));
                Assert.Equal(Pages + link[2], navigator.CurrentPage);
                Assert.Same(navigator.CurrentIPage.Parent, PageNamed(navigator, link[0]));
                Assert.Equal(navigator.CurrentIPage.Title, Find<Label>(form, "titleLabel").Text);
                // The breadcrumb leads back to the page the link was on.
                Click(Find<LinkLabel>(form, Pages + link[0]));
                Assert.Equal(Pages + link[0], navigator.CurrentPage);
            }

            // After the loop, the history ends PrinterPage, NetworkPage:Printer, PrinterPage, so
            // Back leads to the network page and Forward returns to the newest entry.
            back.PerformClick();
            Assert.Equal(Pages + "NetworkPage:Printer", navigator.CurrentPage);
            Assert.True(forward.Enabled);
            forward.PerformClick();
            Assert.Equal(Pages + "PrinterPage", navigator.CurrentPage);
            Assert.False(forward.Enabled);
            home.PerformClick();
            Assert.Same(navigator.HomePage, navigator.CurrentIPage);
            // Going home adds a history entry, so Back stays available from the home page.
            Assert.True(back.Enabled);

            // Going to a page or home after Back ends the forward history.
            back.PerformClick();
            Click(Find<LinkLabel>(navigator.CurrentIPage.Control, "printingPerf"));
            Assert.False(forward.Enabled);
            back.PerformClick();
            home.PerformClick();
            Assert.False(forward.Enabled);
        }

        [Fact]
        public void MonitoringShowsConditionsGraphsAndEstimates()
        {
            Show();
            navigator.CurrentPage = Pages + "MonitoringPage";
            // 2.5 s lets samples be collected and merged before the page is read.
            Pump(2500);
            Control page = navigator.CurrentIPage.Control;

            // The usage of 0.25 is the output bandwidth of 500000 over the line speed of 2000000,
            // and the first line names the condition for 2 Mbps at 40 ms.
            Assert.Equal(new[] { R("WAN_CONDITIONS"), R("LATENCY_SUMMARY", 40), R("BANDWIDTH_USAGE_SUMMARY", 0.25f) }, navigator.CurrentIPage.Summary);
            Assert.Equal(R("CURRENT_ESTIMTED_BANDWIDTH", "2 Mbps"), Find<Label>(page, "estimatedBandwidth").Text);
            Assert.Equal(R("CURRENT_ESTIMTED_LATENCY", 40), Find<Label>(page, "estimatedLatency").Text);
            // Output is plotted in Kbps and input in bps, and each graph must have some line
            // drawn.
            foreach (string[] graph in new[] { new[] { "outputGraph", "Kbps" }, new[] { "inputGraph", "bps" } })
            {
                NPlot.Windows.PlotSurface2D surface = Find<NPlot.Windows.PlotSurface2D>(page, graph[0]);
                Assert.Equal(R("BANDWIDTH_USAGE") + " (" + graph[1] + ")", surface.YAxis1.Label);
                Assert.NotEmpty(Line(surface));
            }

            // LAN needs more than 10 Mbps and at most 30 ms; below that, DSL above 1.5 Mbps, dial-up at 256 Kbps or less.
            foreach (object[] figures in new[] { new object[] { 20000000L, 10L, "LAN_CONDITIONS" }, new object[] { 2000000L, 20L, "DSL_CONDITIONS" },
                new object[] { 100000L, 20L, "DIALUP_CONDITIONS" } })
            {
                SetCounter("Output Session Line Speed", (long)figures[0]);
                SetCounter("Latency - Session Average", (long)figures[1]);
                // Collected, merged on one tick, summed up on the next.
                Pump(3200);
                Assert.Equal(R((string)figures[2]), navigator.CurrentIPage.Summary[0]);
            }
        }

        /// <summary>The points of a graph drawn in its line's blue.</summary>
        static List<Point> Line(NPlot.Windows.PlotSurface2D surface)
        {
            // Renders the graph into a bitmap and keeps the pixels whose blue is above 200 and red
            // below 100; every pixel is read with GetPixel, so large graphs are slow.
            Bitmap bitmap = new Bitmap(surface.Width, surface.Height);
            surface.DrawToBitmap(bitmap, new Rectangle(0, 0, surface.Width, surface.Height));
            return Enumerable.Range(0, bitmap.Width * bitmap.Height).Select(i => new Point(i % bitmap.Width, i / bitmap.Width))
                .Where(p => bitmap.GetPixel(p.X, p.Y).B > 200 && bitmap.GetPixel(p.X, p.Y).R < 100).ToList();
        }

        [Fact]
        public void ChannelNetworkPagesGraphTheirChannelsCounters()
        {
            Show();
            navigator.CurrentPage = Pages + "NetworkPage:Printer";
            SetCounter("Output Printer Bandwidth", 6000);
            // 3.2 s spans ticks before and after the change, so the output line holds samples at
            // both 3000 and 6000.
            Pump(3200);
            // The printer's output steps up; its input stays level.
            Assert.True(Line(Find<NPlot.Windows.PlotSurface2D>(navigator.CurrentIPage.Control, "outputGraph")).Select(p => p.Y).Distinct().Count() > 1);
            Assert.NotEmpty(Line(Find<NPlot.Windows.PlotSurface2D>(navigator.CurrentIPage.Control, "inputGraph")));

            // No graphics traffic: flat lines at zero.
            navigator.CurrentPage = Pages + "NetworkPage:Graphics";
            Pump(1200);
            foreach (string graph in new[] { "outputGraph", "inputGraph" })
                Assert.Single(Line(Find<NPlot.Windows.PlotSurface2D>(navigator.CurrentIPage.Control, graph)).Select(p => p.Y).Distinct());
        }

        [Fact]
        public void EachPageShowsItsContent()
        {
            Show();
            // A session that starts with no printer or device mapped: the message in place of the list.
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Control\Print\Printers");
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB");
            foreach (string[] page in new[] { new[] { "PrinterPage", "mappedPrinters" }, new[] { "USB", "mappedUSBs" } })
            {
                navigator.CurrentPage = Pages + page[0];
                Pump(1200);
                // The error label takes the list's place, and the page name serves as the failure
                // message.
                Assert.True(Find<Label>(form, "mappedErrorLabel").Visible && !Find<ListBox>(form, page[1]).Visible, page[0]);
            }
            // Records the state again so the pages below see printers, devices and counters; 1.5 s
            // lets a collection round run.
            SetUpSession();
            Pump(1500);
            // Each row gives a page name, then texts expected among the form's texts, the page
            // summary and its input graph's axis label; 65.54 Kbps is LimitPrintBw 64 → 65536 bps
            // shown in Kbps.
            foreach (string[] page in new[] {
                new[] { "AudioPage", "Vorbis", R("AUDIO_BITRATE_SUMMARY", "") },
                new[] { "AudioAdvanced", "Vorbis" },
                new[] { "FlashPage", R("RECEIVER_COMPATIBLE"), R("FLASH_INUSE"), R("ENABLED") + " True" },
                new[] { "FlashServerSideContentFetchingPage", "http://media.test/*" },
                new[] { "FlashDynamicFallBack", "http://fallback.test/a.swf" },
                new[] { "Graphics", R("GRAPHICS_IMAGE_QUALITY", "high"), R("GRAPHICS_FPS", 30) },
                new[] { "MediaStreamPage", R("MEDIASTREAM_NOTINUSE") },
                new[] { "PrinterPage", "laser", R("ONE_MAPPED_PRINTERS"), "65.54 Kbps" },
                new[] { "SmartCardPage", "Card Reader", R("RECEIVER_HAS_SMARTCARD") },
                new[] { "SmartCardAdvanced", "Card Reader" },
                new[] { "USB", "Test Drive" },
                new[] { "MessagesPage", R("MESSAGESPAGE_TITLE") },
                new[] { "NetworkPage:Printer", R("BANDWIDTH_USAGE") } })
            {
                navigator.CurrentPage = Pages + page[0];
                Pump(1200);
                IPage shown = navigator.CurrentIPage;
                // Pages without an inputGraph add nothing here, and ?. turns a graph with no Y
                // axis into an empty label.
                string texts = Texts(form) + "\n" + string.Join("\n", shown.Summary) + "\n" + string.Join("\n", shown.Control.Controls.Find("inputGraph", true).Select(g => ((NPlot.Windows.PlotSurface2D)g).YAxis1?.Label));
                foreach (string text in page.Skip(1))
                    Assert.True(texts.Contains(text), page[0] + " lacks " + text + " in:\n" + texts);
            }

            // No device mapped any more: the message in place of the list.
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB");
            navigator.CurrentPage = Pages + "USB";
            Pump(1200);
            Assert.True(Find<Label>(form, "mappedErrorLabel").Visible);

            // A channel with no counters: the missing-data message in place of the graphs.
            VC.Printer closed = new VC.Printer();
            closed.Close();
            // A Printer closed before use has no history, so a network page built on it shows the
            // missing-data message in place of graphs.
            Assert.Contains(R("PERFMON_MISSING"), Texts(Page.CreateNetworkPage("Printer", "", "", closed, null, navigator, (ConfigManager)Field(form, "configManager")).Control));
        }

        /// <summary>
        /// dup and dup2 from the C library redirect file descriptor 1 itself, which also catches
        /// output written straight to that descriptor, not only output through Console.
        /// </summary>
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);

        [Fact]
        public void PageActionsDoTheirWork()
        {
            Show();
            // Shake: the window stand-in prints each message it delivers on standard output.
            Control flash = PageNamed(navigator, "FlashPage").Control;
            navigator.CurrentPage = Pages + "FlashPage";
            string output = Path.GetTempFileName();
            // A copy of descriptor 1 is kept so it can be restored after the click.
            int stdout = dup(1);
            using (FileStream file = File.Create(output))
            {
                dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
                Click(Find<LinkLabel>(flash, "shakeFlash"));
                // Descriptor 1 is restored before the file is closed, so later output goes to the
                // real stdout again.
                dup2(stdout, 1);
            }
            Assert.Contains("TORO_HDXFLASH_SHAKEWINDOWS", File.ReadAllText(output));

            // The verifier runs on flash.ctv until it is closed.
            string verifier = null;
            // Scans /proc for up to 10 s (100 rounds of 100 ms) for a process whose command line
            // names the verifier's executable and whose working directory holds the script; the
            // process is killed once found, so the click can return.
            Thread killer = new Thread(() =>
            {
                for (int i = 0; i < 100 && verifier == null; i++, Thread.Sleep(100))
                    foreach (string process in Directory.GetDirectories("/proc").Where(d => char.IsDigit(Path.GetFileName(d)[0])))
                    {
                        try
                        {
                            // cmdline separates arguments with NUL, and turning each NUL into a
                            // space leaves a trailing space, which the EndsWith check below
                            // includes.
                            string line = File.ReadAllText(Path.Combine(process, "cmdline")).Replace('\0', ' ');
                            if (line.Contains("EvnoTec.exe") && File.Exists(Path.Combine(process, "cwd", "Resources", "System_Verifier", "flash.ctv")))
                            {
                                verifier = line;
                                Process.GetProcessById(int.Parse(Path.GetFileName(process))).Kill();
                            }
                        }
                        catch (IOException) { }
                        catch (UnauthorizedAccessException) { }
                    }
            });
            killer.Start();
            Click(Find<LinkLabel>(flash, "linkSystemVerifier"));
            killer.Join();
            Assert.EndsWith(" -C" + Path.Combine("Resources", "System_Verifier", "flash.ctv") + " ", verifier);

            // A fallback list change reported before that page has a window is no error.
            typeof(FlashDynamicFallBack).GetMethod("HandleEvent", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Page.CreatePage("FlashDynamicFallBack", null, navigator, (ConfigManager)Field(form, "configManager")), new object[] { null, null });
            // Dynamic fallback: Clear empties the list.
            navigator.CurrentPage = Pages + "FlashDynamicFallBack";
            // Any box that Clear shows is closed, so the click returns.
            ClosingBoxes(() => Find<Button>(form, "clearButton").PerformClick());
            Assert.Empty(Find<ListBox>(form, "urlList").Items);
            // Clearing also removes every value from the current user's fallback key.
            Assert.Empty(Registry.CurrentUser.OpenSubKey(@"Software\Obrotro\HdxMediaStreamForFlash\Server\PseudoServer\DynamicBlacklist").GetValueNames());

            // Smart card: the reader's status and a transaction, then the advanced commands.
            navigator.CurrentPage = Pages + "SmartCardPage";
            Click(Find<LinkLabel>(form, "readerStatus"));
            Assert.Contains("3B 8F 80 01", Find<TextBox>(form, "smartCardResults").Text);
            Click(Find<LinkLabel>(form, "doTransaction"));
            Assert.Contains("90 00", Find<TextBox>(form, "smartCardResults").Text);
            // Choosing the other reader clears the results of the first.
            Find<ComboBox>(form, "selectReaderComboBox").SelectedIndex = 1;
            // The results box is emptied as soon as the selected reader changes.
            Assert.Equal("", Find<TextBox>(form, "smartCardResults").Text);
            // Advanced: each link shows what its command gives for the reader and provider chosen,
            // the card in the reader holding an exchange key.
            CspParameters card = new CspParameters(1, Provider, @"\\.\Card Reader\");
            card.KeyNumber = (int)KeyNumber.Exchange;
            new RSACryptoServiceProvider(card).PersistKeyInCsp = true;
            navigator.CurrentPage = Pages + "SmartCardAdvanced";
            // The expected texts come from calling CryptoCommands directly, and only their last
            // lines are compared with the end of the results box.
            foreach (KeyValuePair<string, string> command in new Dictionary<string, string> {
                { "listProvLinkLabel", CryptoCommands.ListProviders() }, { "listAlgoLinkLabel", CryptoCommands.ListAlgos(Provider, "Card Reader") },
                { "retrieveExchKeyLinkLabel", CryptoCommands.PrExchKeyCert(Provider, "Card Reader") },
                { "doEncryptDecryptLinkLabel", CryptoCommands.DoEncryptionDecryption(Provider, "Card Reader") } })
            {
                Click(Find<LinkLabel>(form, command.Key));
                Assert.EndsWith(command.Value.Split('\n').Last().Trim(), Find<RichTextBox>(form, "resultsTextBox").Text.Trim());
            }
            // With no reader, those needing one say so.
            Environment.SetEnvironmentVariable("HDX_READERS", "");
            // With no readers recorded, a page built afresh has no reader to select.
            Control noReader = Page.CreatePage("SmartCardAdvanced", null, navigator, (ConfigManager)Field(form, "configManager")).Control;
            // Exactly one box is expected, and it asks for a reader and a provider.
            Assert.Contains(R("PLEASE_SELECT_READER_AND_SERVICEPROVIDER"), Assert.Single(ClosingBoxes(() => Click(Find<LinkLabel>(noReader, "listAlgoLinkLabel")))));
        }
    }
}
