using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Microsoft.CSharp;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.Helper;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Xunit;
using Res = Obrotro.HDX.ControlPanel.Configuration.Properties.Resources;

namespace Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Session 7 names this class's registry keys, policy keys and counter instance;
        /// ConsoleTests uses session 9, so the two classes' counter instances stay apart.
        /// </summary>
        const string SessionId = "7";
        /// <summary>
        /// Listed first in HDX_READERS with an ATR, so the transaction, status and crypto tests
        /// that name it find a card in it.
        /// </summary>
        const string CardReader = "Card Reader";
        const string Provider = "test rsa provider";

        static RegistryKey Key(string path)
        {
            // CreateSubKey opens the key when it exists and creates it, with any missing parents,
            // otherwise, so the setters below can run again in every test.
            return Registry.LocalMachine.CreateSubKey(path);
        }

        static RegistryKey PolicyKey(string name)
        {
            // Gives the per-session user policy key; for example, PolicyKey("VCPolicies") opens
            // ...\7\User\VCPolicies under HKLM.
            return Key(@"Software\Policies\Obrotro\" + SessionId + @"\User\" + name);
        }

        /// <summary>
        /// This session's host state: the native stand-in's environment, the connection key and
        /// the services the channels ask for.
        /// </summary>
        static void SetUpSession()
        {
            // The test output folder becomes the current directory, so relative paths resolve
            // there; MissingCounterCategoryGivesNoDataValues writes NoCounters.exe into it and
            // starts it by that relative name.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Environment.SetEnvironmentVariable("HDX_SESSION_ID", SessionId);
            Environment.SetEnvironmentVariable("HDX_SESSION_PROTOCOL", "1");
            // Each channel name is padded to seven characters, and the names are separated by
            // commas.
            Environment.SetEnvironmentVariable("HDX_CHANNELS", "CTXCPM ,CTXMM  ,CTXFLSH,CTXTW  ,CTXSCRD,CTXGUSB");
            Environment.SetEnvironmentVariable("HDX_WINDOWS", "ObrotroToroWindowClass|Toro");
            // Readers are separated by ';' and each is written as name|ATR. The second reader's
            // ATR is empty, and SmartCardGivesTheReadersStatus expects an error text for it
            // instead of a status.
            Environment.SetEnvironmentVariable("HDX_READERS", CardReader + "|3B8F8001;Empty Reader|");
            // FlashReadsPolicyClientAndLatency overwrites this value with the client version its
            // row needs.
            Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Connection").SetValue("ClientVersion", "12.1.0.30");
            foreach (string service in new[] { "cpsvc", "CtxAudioSvc", "CtxFlashSvc", "SCardSvr" })
                Key(@"SYSTEM\CurrentControlSet\Services\" + service).SetValue("Status", "Running");
            RegistryKey audio = Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Audio");
            audio.SetValue("OutputCodec", "Vorbis");
            audio.SetValue("CaptureEnabled", 0);
            // Flush writes the key out, so the audio tool, which reads it in its own process, sees
            // these values.
            audio.Flush();
        }

        /// <summary>
        /// Writes this session's instance of an "ICA Session" counter, making the category first.
        /// Under Mono, NextValue of a NumberOfItems counter reads the raw value, as on Windows.
        /// </summary>
        internal static void SetCounter(string name, long value, string session = SessionId)
        {
            // Only the first call in a process creates the category, with these nine counters;
            // later calls skip creation, so a category made here holds just these nine.
            if (!PerformanceCounterCategory.Exists("ICA Session"))
            {
                CounterCreationDataCollection counters = new CounterCreationDataCollection();
                foreach (string counter in new[] { "Output Session Line Speed", "Latency - Session Average", "Output Session Bandwidth",
                    "Input Session Bandwidth", "Output Session Compression", "Output Printer Bandwidth", "Input Printer Bandwidth",
                    "Output ThinWire Bandwidth", "Input ThinWire Bandwidth" })
                    counters.Add(new CounterCreationData(counter, "", PerformanceCounterType.NumberOfItems64));
                PerformanceCounterCategory.Create("ICA Session", "", PerformanceCounterCategoryType.MultiInstance, counters);
            }
            // The counter is opened writable (readOnly false), which setting RawValue requires,
            // and each session id names its own instance.
            new PerformanceCounter("ICA Session", name, session, false).RawValue = value;
        }

        [Fact]
        public void MissingCounterCategoryGivesNoDataValues()
        {
            // Under Mono a counter category stays for the life of the process that made it, so
            // this runs in a new one.
            SetUpSession();
            // Compiles a small program against System.dll and the Configuration assembly at its
            // loaded location, and writes it as NoCounters.exe into the current directory, which
            // is the folder that holds that assembly.
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", typeof(Network).Assembly.Location }, "NoCounters.exe");
            options.GenerateExecutable = true;
            // The program prints five values, separated by spaces: the latency estimate, the
            // printer's output bandwidth, whether the printer's history is null, whether the
            // printer is present, and whether the branch repeater is detecting or active after one
            // detection.
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, "using Obrotro.HDX.ControlPanel.Configuration; using Obrotro.HDX.ControlPanel.Configuration.VC;"
                + " class P { static void Main() { Network n = new Network(); Printer p = new Printer(); BranchRepeater b = new BranchRepeater(); b.DetectBranchRepeater();"
                + " System.Console.Write(n.EstimatedLatency + \" \" + p.OutputBandwidthUsage + \" \" + (p.InputBandwidthUsageHistory == null) + \" \" + p.Present"
                + " + \" \" + (b.DetectingBranchRepeater || b.Active)); } }").Errors.HasErrors);
            // The child inherits the environment variables set by SetUpSession, so it sees the
            // same session and channels, but it runs in a process that has no counter category.
            Process program = Process.Start(new ProcessStartInfo("mono", "NoCounters.exe") { UseShellExecute = false, RedirectStandardOutput = true });

            // Both readings come out as -1, and the history is null. The printer is still present,
            // because presence comes from the channel list, and with no counters detection ends in
            // neither state.
            Assert.Equal("-1 -1 True True False", program.StandardOutput.ReadToEnd());
        }

        [Fact]
        public void ConfigManagerCollectsEverySecondUntilClosed()
        {
            SetUpSession();
            // Both counters start at 1000 before the manager exists, which gives the 1000 found in
            // the second-to-last history point.
            SetCounter("Output Session Bandwidth", 1000);
            SetCounter("Output Printer Bandwidth", 1000);

            ConfigManager manager = new ConfigManager();
            Network network = manager.Network;
            Printer printer = manager.Printer;
            SetCounter("Output Session Bandwidth", 5000);
            SetCounter("Output Printer Bandwidth", 5000);
            // 1.5 s lets the one-second collection run after the change; the channel objects only
            // see the new points after MergeNewDataPoints.
            Thread.Sleep(1500);
            network.MergeNewDataPoints();
            printer.MergeNewDataPoints();

            Assert.Equal(5000, network.OutputBandwidthUsage);
            // The history has a fixed length of NumberOfPerformanceDataPoints after only a couple
            // of samples, so its earlier slots are filled without real samples.
            Assert.Equal(VirtualChannel.NumberOfPerformanceDataPoints, network.OutputSessionBandwidthHistory.Count);
            // The last two points, 1000 and then 5000, are one sample taken before the counters
            // changed and one taken during the wait.
            Assert.Equal(new float[] { 1000, 5000 }, printer.OutputBandwidthUsageHistory.Skip(VirtualChannel.NumberOfPerformanceDataPoints - 2));
            Assert.Equal(5000, printer.OutputBandwidthUsageMax);

            manager.Close();
            // Close puts the channels back into their no-data state: -1 for current usage and a
            // null history.
            Assert.Equal(-1, network.OutputBandwidthUsage);
            Assert.Equal(-1, printer.OutputBandwidthUsage);
            Assert.Null(printer.OutputBandwidthUsageHistory);
        }

        [Fact]
        public void BranchRepeaterIsActiveOnlyWhenEverySampleStaysAbove90()
        {
            SetUpSession();
            SetCounter("Output Session Compression", 95);
            BranchRepeater repeater = new BranchRepeater();
            // At 95, ten samples leave detection running and the eleventh ends it with the branch
            // repeater found active, so a verdict needs more than ten samples above 90.
            for (int i = 0; i < 10; i++)
                repeater.DetectBranchRepeater();
            Assert.True(repeater.DetectingBranchRepeater);
            repeater.DetectBranchRepeater();
            Assert.False(repeater.DetectingBranchRepeater);
            Assert.True(repeater.Active);

            repeater = new BranchRepeater();
            repeater.DetectBranchRepeater();
            // A value of exactly 90 on the second sample ends detection with no branch repeater,
            // which shows the limit is strictly above 90.
            SetCounter("Output Session Compression", 90);
            repeater.DetectBranchRepeater();
            Assert.False(repeater.DetectingBranchRepeater || repeater.Active);
        }

        [Fact]
        public void ClientReadsThisSessionsConnectionKey()
        {
            SetUpSession();
            RegistryKey connection = Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Connection");
            connection.SetValue("ClientName", "PC-7");
            // The hardware id is stored as a DWORD, and INetClient 1 reads as InternetClient true.
            connection.SetValue("ClientHardwareId", 42);
            connection.SetValue("INetClient", 1);

            Client client = new Client();

            Assert.Equal("12.1.0.30", client.Version);
            Assert.Equal("PC-7", client.Name);
            Assert.Equal(42, client.HardwareId);
            Assert.True(client.InternetClient);
        }

        [Theory]
        [InlineData("6.5", true)]
        [InlineData("7.0", false)]
        [InlineData(null, false)]
        public void XenAppGivesTheRecordedVersion(string version, bool compatible)
        {
            RegistryKey key = Key(@"Software\Obrotro\XenApp");
            // With false, DeleteValue does nothing when the value is absent, so the null row also
            // works on a first run.
            if (version == null)
                key.DeleteValue("Version", false);
            else
                key.SetValue("Version", version);

            Assert.Equal(version, XenApp.Version);
            // Version 6.5 counts as compatible and 7.0 does not; with no value recorded, the
            // version is null and not compatible.
            Assert.Equal(compatible, XenApp.VersionCompatible);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(0)]
        public void AudioReadsTheToolsLines(int capture)
        {
            SetUpSession();
            RegistryKey audio = Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Audio");
            // The tool prints only settings that are recorded; these add the bit rates, capture
            // and input codec to the output codec that SetUpSession recorded.
            audio.SetValue("OutputBitRate", 64000);
            audio.SetValue("InputBitRate", 32000);
            audio.SetValue("CaptureEnabled", capture);
            audio.SetValue("InputCodec", "Speex");
            audio.Flush();

            Audio channel = new Audio();

            Assert.True(channel.Enabled);
            // The recorded text "Vorbis" is reported as the VORBIS resource string, not as the
            // tool printed it.
            Assert.Equal(Res.VORBIS, channel.Attributes[Res.AUDIO_OUTPUT_CODEC]);
            // Each bit rate is wrapped in a BandwidthNumber that holds the bps figure.
            Assert.Equal(64000, ((BandwidthNumber)channel.Attributes[Res.AUDIO_OUTPUT_MAX_BITRATE]).Bandwidth);
            Assert.Equal(32000, ((BandwidthNumber)channel.Attributes[Res.AUDIO_INPUT_MAX_BITRATE]).Bandwidth);
            Assert.Equal(capture == 1, channel.Attributes[Res.AUDIO_CAPTURE_ENABLED]);
            // The input codec is recorded in both rows, yet it is reported only when capture is
            // on.
            Assert.Equal(capture == 1, channel.Attributes.ContainsKey(Res.AUDIO_INPUT_CODEC));
        }

        [Theory]
        [InlineData(1, "12.1.0.30", 45, true, true, "High (45 ms)")]
        [InlineData(0, "13.0.0.6", 30, false, false, "Normal (30 ms)")]
        public void FlashReadsPolicyClientAndLatency(int policy, string clientVersion, long latency, bool enabled, bool sscf, string latencyText)
        {
            SetUpSession();
            RegistryKey multimedia = PolicyKey("MultimediaPolicies");
            multimedia.SetValue("HDXFlashEnable", policy);
            // A string array stored as a MultiString value, which is the kind used for the
            // server-side fetching whitelist.
            multimedia.SetValue("HDXFlashServerSideContentFetchingWhitelist", new[] { "http://video.example/" }, RegistryValueKind.MultiString);
            Key(@"Software\Obrotro\Ica\Session\" + SessionId + @"\Connection").SetValue("ClientVersion", clientVersion);
            // 45 ms is expected to read as High and 30 ms as Normal, so the boundary lies between
            // the two.
            SetCounter("Latency - Session Average", latency);

            ConfigManager manager = new ConfigManager();
            Flash flash = manager.Flash;

            Assert.Equal(enabled, flash.Enabled);
            Assert.Equal(sscf, flash.SupportsServerSideContentFetching);
            // Active is expected in both rows, whatever the policy, because the HDX_WINDOWS entry
            // from SetUpSession is the same in each.
            Assert.True(flash.Active);
            Assert.Equal(latencyText, flash.Attributes[Res.NETWORK_LATENCY]);
            manager.Close();
        }

        [Fact]
        public void ShakingWithoutTheFlashChannelDoesNotThrow()
        {
            SetUpSession();
            // Only CTXCPM remains in the channel list, so Flash reports not present, and
            // ShakeWindows must then return without throwing.
            Environment.SetEnvironmentVariable("HDX_CHANNELS", "CTXCPM ");

            ConfigManager manager = new ConfigManager();

            Assert.False(manager.Flash.Present);
            manager.Flash.ShakeWindows();
            manager.Close();
        }

        [Fact]
        public void AChannelThatIsPresentHandsOnItsData()
        {
            SetUpSession();
            Environment.SetEnvironmentVariable("HDX_CHANNEL_DATA_CTXFLSH", "v2");
            byte[] details;

            Assert.True(CtxWsApiInterop.IsVCPresent("CTXFLSH", out details));
            Assert.Equal(new byte[] { (byte)'v', (byte)'2' }, details);
            // A name that is missing from HDX_CHANNELS gives false.
            Assert.False(CtxWsApiInterop.IsVCPresent("CTXNONE", out details));
        }

        [Theory]
        [InlineData(1, true, 65536f)]
        [InlineData(0, false, null)]
        public void PrinterReadsPolicyAndMappedPrinters(int allow, bool mapping, float? limit)
        {
            SetUpSession();
            RegistryKey policy = PolicyKey("VCPolicies");
            policy.SetValue("AllowPrinterRedir", allow);
            policy.SetValue("LimitPrintBw", 64);
            // The printers are cleared first because ConsoleTests leaves a printer behind; with
            // false, a missing tree does not throw.
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Control\Print\Printers", false);
            Key(@"SYSTEM\CurrentControlSet\Control\Print\Printers\office (from pc-7)").SetValue("Description", "Auto Created Client Printer");
            // Of the two printers, only the first is expected in MappedPrinters.
            Key(@"SYSTEM\CurrentControlSet\Control\Print\Printers\Local Fax").SetValue("Description", "Fax");

            Printer printer = new Printer();

            Assert.Equal(mapping, printer.Attributes[Res.PRINTER_MAPPING_AT_LOGON]);
            // When redirection is allowed, LimitPrintBw 64 becomes a bandwidth of 65536 (64 ×
            // 1024); with redirection off, no bandwidth attribute is given at all.
            Assert.Equal(limit, printer.Attributes.ContainsKey(Res.BANDWIDTH_ALLOWED) ? ((BandwidthNumber)printer.Attributes[Res.BANDWIDTH_ALLOWED]).Bandwidth : (float?)null);
            Assert.Equal(new[] { "office (from pc-7)" }, printer.MappedPrinters.Keys);
        }

        [Theory]
        [InlineData(null, 30, true, "High")]
        [InlineData(15, 15, false, "Low")]
        public void GraphicsReadsThePolicyOrItsDefaults(int? fps, int expectedFps, bool progressive, string level)
        {
            SetUpSession();
            // The policy is deleted so the null row sees no policy and gets the defaults: 30 fps,
            // progressive display on and High compression.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Policies\Obrotro\" + SessionId + @"\User\GraphicsPolicies", false);
            if (fps != null)
            {
                RegistryKey policy = PolicyKey("GraphicsPolicies");
                policy.SetValue("MaxFramesPerSecond", fps);
                policy.SetValue("ProgressiveDisplay", 0);
                // With this policy, the test expects compression level 2 to read as Low.
                policy.SetValue("CompressionLevel", 2);
            }

            Graphics graphics = new Graphics();

            Assert.Equal(expectedFps, graphics.Attributes[Res.THINWIRE_MAX_FPS]);
            Assert.Equal(progressive, graphics.Attributes[Res.THINWIRE_PROGRESSIVE_DISPLAY]);
            Assert.Equal(level, graphics.Attributes[Res.THINWIRE_COMPRESSION_LEVEL]);
        }

        [Fact]
        public void UsbReadsPolicyAndMappedDevices()
        {
            SetUpSession();
            // The redirection policy is off, so the channel stays present but is not enabled.
            PolicyKey("VCPolicies").SetValue("AllowUSBRedir", 0);
            Registry.LocalMachine.DeleteSubKeyTree(@"SYSTEM\CurrentControlSet\Enum\USB", false);
            Key(@"SYSTEM\CurrentControlSet\Enum\USB\VID_0781&PID_5567\1").SetValue("DeviceDesc", "Flash Drive");

            USB usb = new USB();

            Assert.True(usb.Present);
            Assert.False(usb.Enabled);
            Assert.Equal(new[] { "Flash Drive" }, usb.MappedUSBs.Keys);
        }

        [Fact]
        public void SmartCardListsReadersAndTransacts()
        {
            SetUpSession();
            SmartCard smartCard = new SmartCard();
            LinkedList<string> readers = new LinkedList<string>();
            // Readers come back in the order HDX_READERS gives them, including the reader that
            // holds no card.
            smartCard.RetrieveReaderNames(readers);

            Assert.Equal(new[] { CardReader, "Empty Reader" }, readers);
            // RUNNING reflects the SCardSvr service status that SetUpSession recorded.
            Assert.Equal(Res.RUNNING, smartCard.Attributes[Res.SMARTCARD_RESOURCE_MANAGER]);
            // The text shows the command sent and the card's response, each as space-separated hex
            // bytes, on two lines joined by CR LF.
            Assert.Equal("Command: 00 A4 00 00 02 3F 00\r\nResponse: 90 00", smartCard.DoSCardTransaction(CardReader));
        }

        [Theory]
        [InlineData(CardReader, "Smart card reader status: Specific\r\nSmart card reader ATR: 3B 8F 80 01")]
        [InlineData("Empty Reader", "Last Error: 0x8010000C")]
        [InlineData("Missing Reader", "Last Error: 0x80100009")]
        public void SmartCardGivesTheReadersStatus(string reader, string text)
        {
            SetUpSession();
            // The ATR recorded as 3B8F8001 is shown split into byte pairs, while the empty reader
            // and an unknown reader each give their own last error.
            Assert.Equal(text, new SmartCard().RetrieveReaderDetailedStatusText(reader));
        }

        [Fact]
        public void CryptoCommandsUseTheKeyOfTheCardInTheReader()
        {
            // Provider entries under Defaults\Provider give a name and a Type; the key is cleared
            // first, so only these two entries exist.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Cryptography\Defaults\Provider", false);
            Key(@"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + Provider).SetValue("Type", 1);
            Key(@"SOFTWARE\Microsoft\Cryptography\Defaults\Provider\test dss provider").SetValue("Type", 3);
            // The card in the reader holds an exchange key.
            CspParameters card = new CspParameters(1, Provider, @"\\.\" + CardReader + @"\");
            card.KeyNumber = (int)KeyNumber.Exchange;
            new RSACryptoServiceProvider(card).PersistKeyInCsp = true;
            LinkedList<string> rsaProviders = new LinkedList<string>();

            Assert.Equal("", CryptoCommands.RetrieveRsaProviderNames(rsaProviders));
            // Only the type-1 provider is returned as RSA; the type-3 provider still shows up in
            // ListProviders with its type.
            Assert.Equal(new[] { Provider }, rsaProviders);
            Assert.Contains("test dss provider (type 3)", CryptoCommands.ListProviders());
            Assert.Contains("RSA-PKCS1-KeyEx", CryptoCommands.ListAlgos(Provider, CardReader));
            Assert.Contains("<RSAKeyValue>", CryptoCommands.PrExchKeyCert(Provider, CardReader));
            Assert.EndsWith("OK", CryptoCommands.DoEncryptionDecryption(Provider, CardReader));
            // An unknown reader yields a "Last Error" text, not an exception.
            Assert.StartsWith("Last Error: ", CryptoCommands.DoEncryptionDecryption(Provider, "Missing Reader"));
        }
    }
}
