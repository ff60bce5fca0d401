/*
 * Shows the audio settings page. Init fills the link name, title, description and icon from
 * resources, then adds summary lines that depend on whether audio is enabled. The timer hook
 * refreshes the properties control from the audio configuration while the page is attached. The
 * two link handlers navigate by setting the navigator's current page to a name built from this
 * class's namespace. These methods read configManager and navigator, which Init hands to the base
 * Init.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public partial class AudioPage : Page
    {
        public AudioPage()
        {
            this.InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, Obrotro.HDX.ControlPanel.Configuration.ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);
            pageLinkName = Resources.AUDIOPAGE_LINKNAME;
            pageTitle = Resources.AUDIOPAGE_TITLE;
            pageDescription = Resources.AUDIOPAGE_DESCRIPTION;
            this.icon = Resources.audio_output;

            // Any exception while reading the audio configuration is only traced, so the page
            // still loads with whatever summary lines were added before the failure.
            try
            {
                if (!this.configManager.Audio.Enabled)
                {
                    summary.Add(Resources.AUDIO_DISABLED);
                    // With audio disabled only the advanced diagnostics link stays visible.
                    this.networkPerf.Visible = false;
                }
                else
                {
                    // Each value is looked up by a key taken from the configuration assembly's
                    // resources and formatted into a summary template.
                    summary.Add(String.Format(Resources.AUDIO_CODEC_SUMMARY, this.configManager.Audio.Attributes[Obrotro.HDX.ControlPanel.Configuration.Properties.Resources.AUDIO_OUTPUT_CODEC]));
                    summary.Add(String.Format(Resources.AUDIO_BITRATE_SUMMARY, this.configManager.Audio.Attributes[Obrotro.HDX.ControlPanel.Configuration.Properties.Resources.AUDIO_OUTPUT_MAX_BITRATE])); 
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
            }
        }

        protected override void OnTimerImpl()
        {
            if (this.Parent != null) // if page is active
            {
                this.vcProperties.Update(this.configManager.Audio);
            }
        }

        private void advancedPageLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This gives "Obrotro.HDX.ControlPanel.Console.Pages.AudioAdvanced", the same string
            // the designer stores in the link's Tag.
            this.navigator.CurrentPage = GetType().Namespace + ".AudioAdvanced";
        }

        private void networkPerf_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        { 
            // The name carries a ":Audio" suffix after the class name, giving
            // "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Audio".
            this.navigator.CurrentPage = GetType().Namespace + ".NetworkPage:Audio";
        }

    }
}
