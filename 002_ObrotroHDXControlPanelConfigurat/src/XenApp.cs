using System;
using Microsoft.Win32;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    /// <summary>
    /// The session host: this session's id and the host's version as the host records it.
    /// </summary>
    public class XenApp
    {
        public static uint SessionID
        {
            get
            {
                return CtxWsApiInterop.CtxWSGetCurrentSessionId();
            }
        }

        /// <summary>
        /// Null when the host records no version.
        /// </summary>
        public static string Version
        {
            get
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Obrotro\XenApp", false);

                if (key == null)
                    return null;

                return (string)key.GetValue("Version");
            }
        }

        /// <summary>
        /// This console supports hosts of version 6.x only.
        /// </summary>
        public static bool VersionCompatible
        {
            get
            {
                string version = Version;
                return version != null && version.Split('.')[0] == "6";
            }
        }
    }
}
