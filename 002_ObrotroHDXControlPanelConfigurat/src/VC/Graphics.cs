/*
 * Sets up the thinwire channel's attributes. Init registers the channel, then fixed defaults are
 * stored. Any value found in the session's GraphicsPolicies key replaces its default.
 */
using System;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration.Properties;

namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
    /// <summary>
    /// Graphics (thinwire) channel: bandwidth counters plus the session's graphics policy, with
    /// the defaults 30 frames per second, progressive display on and high compression.
    /// </summary>
    public class Graphics : VirtualChannel
    {
        public Graphics()
        {
            Init("ThinWire", "CTXTW  ", null);

            Attributes[Resources.THINWIRE_MAX_FPS] = 30;
            Attributes[Resources.THINWIRE_PROGRESSIVE_DISPLAY] = true;
            Attributes[Resources.THINWIRE_COMPRESSION_LEVEL] = Resources.HIGH;

            // The path holds the session id, so each session reads its own policy. A missing key
            // leaves all three defaults in place.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Obrotro\" + XenApp.SessionID + @"\User\GraphicsPolicies", false);

            if (key != null)
            {
                Object val = key.GetValue("MaxFramesPerSecond");

                // Each value overrides only when present, so a key that holds just some of the
                // values keeps the defaults for the rest.
                if (val != null)
                    Attributes[Resources.THINWIRE_MAX_FPS] = (int)val;

                val = key.GetValue("ProgressiveDisplay");

                // Any nonzero number counts as on; for example, 1 and 2 both give true, and only 0
                // gives false.
                if (val != null)
                    Attributes[Resources.THINWIRE_PROGRESSIVE_DISPLAY] = (int)val != 0;

                val = key.GetValue("CompressionLevel");

                // 0 is high, 1 medium and 2 low.
                if (val != null)
                    Attributes[Resources.THINWIRE_COMPRESSION_LEVEL] = new string[] { Resources.HIGH, Resources.MEDIUM, Resources.LOW }[(int)val];
            }
        }

        public override string Name { get { return Resources.THINWIRE_VC_NAME; } }

        public override string Description { get { return Resources.THINWIRE_VC_DESCRIPTION; } }
    }
}
