/*
 * Sets up the USB channel with Init and no counter name. The session's VCPolicies key can turn the
 * channel off. MappedUSBs queries WMI for devices each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Management;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration.Properties;

namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
    /// <summary>
    /// USB channel: no counters; enabled unless the session's policy value AllowUSBRedir is 0.
    /// </summary>
    public class USB : VirtualChannel
    {
        public USB()
        {
            Init(null, "CTXGUSB", null);

            // If the key or its value is absent, enabled keeps whatever the base class left in it.
            RegistryKey sPKey = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Obrotro\" + XenApp.SessionID + @"\User\VCPolicies", false);

            if (sPKey != null)
            {
                Object val = sPKey.GetValue("AllowUSBRedir");

                // Only exactly 0 disables the channel; values such as 1 or 5 leave it as it was.
                if (val != null && (int)val == 0)
                    enabled = false;
            }
        }

        /// <summary>
        /// The USB devices WMI knows, keyed by Caption; each call runs a new query.
        /// </summary>
        public Dictionary<string, ManagementObject> MappedUSBs
        {
            get
            {
                Dictionary<string, ManagementObject> result = new Dictionary<string, ManagementObject>();
                // The pattern 'USB%' matches entities whose DeviceID starts with USB.
                ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_PnPEntity where DeviceID like 'USB%'");

                foreach (ManagementObject mo in mos.Get())
                {
                    // Devices that share a Caption overwrite one another, so the last one WMI
                    // returns is kept.
                    result[(string)mo["Caption"]] = mo;
                }

                return result;
            }
        }

        public override string Name { get { return Resources.USB_VC_NAME; } }

        public override string Description { get { return Resources.USB_VC_DESCRIPTION; } }
    }
}
