/*
 * Reports the state of the Flash virtual channel in an ICA session. The constructor runs under
 * vcLock and calls the base Init; only if the channel is present does it go on. It then reads the
 * session's Flash policy, registers a window message, checks the Internet Explorer version, checks
 * the content-fetching whitelist against the client version and runs a version-checker program,
 * storing each result in Attributes. Reading Active enumerates top-level windows, keeps those with
 * the matching class name in FlashWindows, and records their count and a latency verdict.
 * ShakeWindows uses the same enumeration to send the registered message to each window.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration.Helper;
using Obrotro.HDX.ControlPanel.Configuration.Properties;

/// <summary>
/// Matches the EnumWindows callback shape: a window handle and the caller's value; returning true
/// continues the enumeration.
/// </summary>
public delegate bool FlashCallBack(IntPtr hwd, int lParam);


namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
    public delegate void updatePerformanceData();

    public class Flash : VirtualChannel
    {
        [DllImport("user32.Dll")]
        public static extern int EnumWindows(FlashCallBack x, int y);

        [DllImport("User32.Dll")]
        public static extern void GetWindowText(IntPtr h, StringBuilder s, int nMaxCount);

        [DllImport("User32.Dll")]
        public static extern void GetClassName(IntPtr h, StringBuilder s, int nMaxCount);

        [DllImport("User32.Dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// Windows returns the same message ID to every process that registers the same string,
        /// which lets the Flash windows recognise the message ShakeWindows sends.
        /// </summary>
        [DllImport("User32.Dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern UInt32 RegisterWindowMessage(string name);

        /// <summary>
        /// Exit code of the version checker, taken as the player's major version; 0 when the player
        /// is not installed or the check failed.
        /// </summary>
        int flashVersion;
        string FlashVersion;
        bool supportsSSCF = false;
        List<string> serverSideContentFetching = new List<string>();
        PerformanceCounter averageLatency;
        /// <summary>
        /// Handles of windows with the matching class name, rebuilt under vcLock by each Active
        /// read and each ShakeWindows call.
        /// </summary>
        List<IntPtr> FlashWindows = new List<IntPtr>();
        uint toroMessage;
        /// <summary>
        /// Compared with the network's estimated latency in Active and shown as the latency
        /// threshold attribute.
        /// </summary>
        int maxLatency = 30;       //30ms
        ConfigManager configManager;

        public Flash(ConfigManager configManager)
        {
            try
            {
                lock (vcLock)
                {
                    // When the base setup reports no channel, the constructor returns before
                    // gathering any attribute.
                    Init("HDX MediaStream for Flash Data", "CTXFLSH", "CtxFlashSvc");
                    if (!hasVirtualChannel)
                        return;
                    // Set before the policy check so that only an explicit 0 in policy turns the
                    // feature off.
                    enabled = true;

                    CheckIfFeatureEnabledOnServer();
                    // Must be assigned before InitServerSideContentFetching, which reads the
                    // client version through it. An exception from any step, including the policy
                    // read above, skips the remaining steps via the outer catch.
                    this.configManager = configManager;
                    InitShakeWindowFunctionality();
                    InitLatencyThresholdCheck();
                    InitServerSideContentFetching();
                    CheckFlashPlayer();
                    GetFlashPlayer();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fail to intialize MediaStream configuration reader module: " + ex.Message);
            }
        }

        void InitShakeWindowFunctionality()
        {
            toroMessage = RegisterWindowMessage("TORO_HDXFLASH_SHAKEWINDOWS");
        }

        void InitLatencyThresholdCheck()
        {
            averageLatency = Perfmon.GetICACounter("Latency - Session Average");
            try
            {
                //IE needs to be at least 7
                RegistryKey rk2 =
                    Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer");

                // A version of "7.0.5730.13" gives index 1 and major 7. A missing key (null rk2)
                // or a version with no dot throws and lands in the catch, which reports the IE
                // version as unknown.
                string ver = (string)rk2.GetValue("Version");
                int index = ver.IndexOf('.');
                int major = int.Parse(ver.Substring(0, index));
                if (major < 7)
                    Attributes[Resources.IE_COMPATIBLE] = string.Format(Resources.IE_COMPATIBLE_MESSAGE_ERROR, major);
                else
                    Attributes[Resources.IE_COMPATIBLE] = string.Format(Resources.IE_COMPATIBLE_MESSAGE, major);
                rk2.Close();
            }
            catch
            {
                Attributes[Resources.IE_COMPATIBLE] = Resources.IE_COMPATIBLE_MESSAGE_UNKNOWN;
            }


            // With maxLatency at 30 this shows "30 ms".
            Attributes[Resources.FLASH_NETWORK_LATENCY_THRESHOLD] = string.Format("{0} ms", maxLatency);
        }

        void CheckIfFeatureEnabledOnServer()
        {
            // Registry key names are case-insensitive, so this is the same policy key that
            // InitServerSideContentFetching opens.
            string keyname = "SoftWare\\Policies\\Obrotro\\" + XenApp.SessionID +
                                                             "\\User\\MultimediaPolicies";
            RegistryKey key;
            key = Registry.LocalMachine.OpenSubKey(keyname, false);

            if (key != null)
            {
                Object o = key.GetValue("HDXFlashEnable");
                // 1 is enable, 0 is disable
                if (o != null && (Int32)o == 0)
                {
                    enabled = false;
                }
                key.Close();
            }
        }

        void InitServerSideContentFetching()
        {
            try
            {

                RegistryKey key;
                string keyName;
                keyName = "Software\\Policies\\Obrotro\\" + XenApp.SessionID + "\\User\\MultimediaPolicies";
                key = Registry.LocalMachine.OpenSubKey(keyName);

                if (key != null && key.GetValue("HDXFlashServerSideContentFetchingWhitelist") != null)
                {
                    // The whitelist must be a multi-string value; any other type fails the cast
                    // and the attribute becomes unknown.
                    serverSideContentFetching.AddRange((string[])key.GetValue("HDXFlashServerSideContentFetchingWhitelist"));
                }

                // A non-empty list leaves the attribute unset, so the client version check below
                // can mark it supported.
                if (serverSideContentFetching.Count == 0)
                {
                    Attributes[Resources.FLASH_SERVER_SIDE_CONTENT_FETCHING] = Resources.NOT_CONFIGURED;
                }

                if (key != null)
                    key.Close();
            }
            catch
            {
                Attributes[Resources.FLASH_SERVER_SIDE_CONTENT_FETCHING] = Resources.UNKNOWN;
            }


            // server side content fetching is supported only in client 12
            string major = configManager.Client.Version.Substring(0, configManager.Client.Version.IndexOf('.'));
            if (!major.Equals("12"))
            {
                Attributes[Resources.FLASH_SERVER_SIDE_CONTENT_FETCHING] = Resources.NOT_SUPPORTED;
                supportsSSCF = false;
            }
            else if (!Attributes.ContainsKey (Resources.FLASH_SERVER_SIDE_CONTENT_FETCHING) )
            {
                // if value has not been set yet, then set it it supported
                Attributes[Resources.FLASH_SERVER_SIDE_CONTENT_FETCHING] = Resources.SUPPORTED;
                supportsSSCF = true;
                
            }
        }


        void CheckFlashPlayer()
        {
            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo(System.IO.Path.Combine("Resources", "FlashVersionChecker.exe"));
                Process proc = new Process();
                proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.FileName = System.IO.Path.Combine("Resources", "FlashVersionChecker.exe");

                proc.Start();
                // Waits with no timeout while the constructor still holds vcLock, so other members
                // that take the lock wait too.
                proc.WaitForExit();

                // The exit code is read as the major version: 0 reports not installed, 9 reports
                // that an upgrade is needed with 9 in the message, and 10 or more reports
                // installed.
                flashVersion = proc.ExitCode;

                if (flashVersion == 0)
                {
                    Attributes[Resources.FLASH_PLAYER] = Resources.NOT_INSTALLED;
                }
                else if (flashVersion < 10)
                {
                    Attributes[Resources.FLASH_PLAYER] = string.Format(Resources.FLASH_PLAYER_NEED_UPGRADE, flashVersion);
                }
                else
                {
                    Attributes[Resources.FLASH_PLAYER] = Resources.INSTALLED;
                }
            }
            catch (Exception ex)
            {
                flashVersion = 0;
                Trace.WriteLine("Fail to check Flash player version: " + ex.Message);
                Attributes[Resources.FLASH_PLAYER] = Resources.NOT_INSTALLED;
            }
        }

        void GetFlashPlayer()
        {
            try
            {
                string keyPath = "Typelib\\{D27CDB6B-AE6D-11CF-96B8-444553540000}\\1.0\\0\\win32";
                RegistryKey rk = Registry.ClassesRoot.OpenSubKey(keyPath);
                // The key's default value is read as the path of the player file.
                string fileName = (string)rk.GetValue(null);// default value
                rk.Close();

                FileVersionInfo fileInfo = FileVersionInfo.GetVersionInfo(fileName);
                string versionStr = fileInfo.ProductVersion;

                // On success this replaces the value CheckFlashPlayer stored under the same key
                // with the file's product version; on failure the earlier value stays.
                Attributes[Resources.FLASH_PLAYER] = versionStr;
            }
            catch (Exception ex)
            {
                FlashVersion = "";
                Trace.WriteLine("Failed to get Flash player version: " + ex.Message);
            }
        }

        /// <summary>
        /// EnumWindows calls this once per top-level window on the calling thread, which already
        /// holds vcLock; a C# lock is reentrant for the same thread, so this does not block.
        /// </summary>
        bool EnumWindowCallBack(IntPtr hwnd, int lParam)
        {
            try
            {
                lock (vcLock)
                {
                    IntPtr handle = hwnd;
                    StringBuilder title = new StringBuilder(256);

                    // Class names up to 255 characters fit the buffer; the comparison below is
                    // exact and case-sensitive.
                    GetClassName(hwnd, title, title.Capacity);
                    if (title.Length > 0)
                    {
                        if (title.ToString().Equals("ObrotroToroWindowClass"))
                        {
                            FlashWindows.Add(handle);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Trace.WriteLine("Failed to EnumWindowCallBack: " + ex.Message);
            }

            // Updated on every callback, so after enumeration the attribute holds the final count
            // of matching windows.
            Attributes[Resources.FLASH_NUMBER_OF_ACTIVE_WINDOWS] = FlashWindows.Count;
            // Returning true lets the enumeration visit every top-level window.
            return true;
        }

        public List<String> ServerSideContentFetchingURLs
        {
            get { return serverSideContentFetching; }
        }

        public bool SupportsServerSideContentFetching
        {
            get { return supportsSSCF; }
        }

        public override bool Active
        {
            get
            {
                try
                {
                    float latency;

                    lock (vcLock)
                    {
                        // Clearing first makes the list, and the count attribute, reflect only the
                        // windows present now.
                        FlashWindows.Clear();

                        EnumWindows(EnumWindowCallBack, 0);

                        latency = configManager.Network.EstimatedLatency;

                        // An estimate of 45 exceeds the 30 ms threshold and gives the high-latency
                        // message, while 30 or less gives the normal one. The latency attribute is
                        // set whether or not any Flash window is found.
                        if (latency > maxLatency)
                        {
                            Attributes[Resources.NETWORK_LATENCY] =
                                string.Format(Resources.FLASH_LATENCY_HIGH, latency);
                        }
                        else
                        {
                            Attributes[Resources.NETWORK_LATENCY] =
                                string.Format(Resources.FLASH_LATENCY_NORMAL, latency);
                        }

                        if (FlashWindows.Count == 0)
                            return false;
                        else
                            return true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while enumerating or reading latency reports not active.
                    Trace.WriteLine("Fail to determine if Flash is active: " + ex.Message);
                    return false;
                }
            }
        }

        public override String Name
        {
            get
            {
                return Resources.FLASH_VC_NAME;
            }
        }

        public override String Description
        {
            get
            {
                return Resources.FLASH_VC_DESCRIPTION;
            }
        }

        /// <summary>
        /// Sends the registered message to each Flash window found now; SendMessage waits for each
        /// window to handle it after vcLock is released, so a hung window blocks no other getter.
        /// </summary>
        public void ShakeWindows()
        {
            List<IntPtr> windows;

            lock (vcLock)
            {
                FlashWindows.Clear();
                EnumWindows(EnumWindowCallBack, 0);
                windows = new List<IntPtr>(FlashWindows);
            }
            foreach (IntPtr hWnd in windows)
            {
                SendMessage(hWnd, toroMessage, 0, 0);
            }

        }

        /// <summary>
        /// Returns the checker's exit code, not the product version string that GetFlashPlayer
        /// stores in Attributes.
        /// </summary>
        public int FlashPlayerVersion
        {
            get
            {
                lock (vcLock)
                {
                    return flashVersion;
                }
            }
        }
    }
}
