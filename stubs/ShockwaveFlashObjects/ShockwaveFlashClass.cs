// Stand-in for the Flash player's COM class ShockwaveFlashObjects.ShockwaveFlashClass, which only an
// installed Flash player registers on Windows. It answers from the registry value the player's
// installer records (HKLM\SOFTWARE\Macromedia\FlashPlayer, CurrentVersion such as "10,2,152,26").
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ShockwaveFlashObjects
{
    public class ShockwaveFlashClass
    {
        string currentVersion;

        public ShockwaveFlashClass()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Macromedia\FlashPlayer"))
            {
                currentVersion = key == null ? null : key.GetValue("CurrentVersion") as string;
            }

            // With no player recorded the class is not registered: COM answers REGDB_E_CLASSNOTREG.
            if (string.IsNullOrEmpty(currentVersion))
                throw new COMException("Class not registered", unchecked((int)0x80040154));
        }

        /// <summary>
        /// The player's version packed as major in the upper 16 bits and minor in the lower 16.
        /// </summary>
        public int FlashVersion()
        {
            string[] parts = currentVersion.Split(',');
            int major = int.Parse(parts[0].Trim());
            int minor = parts.Length > 1 ? int.Parse(parts[1].Trim()) : 0;
            return (major << 16) | (minor & 0xFFFF);
        }
    }
}
