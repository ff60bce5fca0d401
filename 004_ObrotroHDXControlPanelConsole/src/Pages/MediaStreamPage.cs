/*
 * Builds the MediaStream channel page. The designer code lays out a properties panel, an
 * explanatory label, a diagnostics heading, a divider and a link. Init reads whether the channel
 * is present and enabled, adds two summary lines, and replaces the whole layout with a red warning
 * when the channel is absent. The timer refresh acts only while the channel is present: it
 * rewrites the second summary line with in-use status and updates the properties panel. The link
 * sends the navigator to the MediaStream network performance page.
 */
using System;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Properties;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Console.Controls;
using System.Drawing;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    /// <summary>
    /// A UI for the MediaStream virtual channel.
    /// </summary>
    public class MediaStreamPage : Page
    {
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private VCProperties vcProperties;
        private Divider divider4;
        private System.Windows.Forms.LinkLabel mediaStreamPerf;
        private Label label2;
        private Label label1;
        /// <summary>
        /// Set once in Init and read on every timer tick, so presence is not checked again later.
        /// </summary>
        private bool vcPresent;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MediaStreamPage));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.label2 = new System.Windows.Forms.Label();
            this.divider4 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.mediaStreamPerf = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.vcProperties);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.divider4);
            this.flowLayoutPanel1.Controls.Add(this.mediaStreamPerf);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(406, 439);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 150);
            this.vcProperties.TabIndex = 53;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(3, 215);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 17);
            this.label2.TabIndex = 55;
            this.label2.Text = "Diagnostics";
            // 
            // divider4
            // 
            this.divider4.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider4.Location = new System.Drawing.Point(0, 235);
            this.divider4.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.divider4.Name = "divider4";
            this.divider4.Size = new System.Drawing.Size(400, 1);
            this.divider4.TabIndex = 51;
            // 
            // mediaStreamPerf
            // 
            this.mediaStreamPerf.AutoSize = true;
            this.mediaStreamPerf.Location = new System.Drawing.Point(3, 239);
            this.mediaStreamPerf.Name = "mediaStreamPerf";
            this.mediaStreamPerf.Size = new System.Drawing.Size(175, 13);
            this.mediaStreamPerf.TabIndex = 54;
            this.mediaStreamPerf.TabStop = true;
            this.mediaStreamPerf.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:MediaStream";
            this.mediaStreamPerf.Text = "MediaStream Network Performance";
            this.mediaStreamPerf.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mediaStreamPerf_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.label1.Location = new System.Drawing.Point(3, 153);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(400, 52);
            this.label1.TabIndex = 56;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // MediaStreamPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "MediaStreamPage";
            this.Size = new System.Drawing.Size(406, 439);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public MediaStreamPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Init page.
        /// </summary>
        /// <param name="parent">The page is there listed as a submenu.</param>
        /// <param name="navigator">The page that has this objet).</param>
        /// <param name="configManager">The configuration.</param>
        public override void Init(IPage parent, Navigator navigator, Configuration.ConfigManager configManager)
        {
            // base.Init must be call at first
            base.Init(parent, navigator, configManager);

            this.pageLinkName = Resources.MEDIASTREAMPAGE_LINKNAME;
            this.pageTitle = Resources.MEDIASTREAMPAGE_TITLE;
            this.pageDescription = Resources.MEDIASTREAMPAGE_DESCRIPTION;
            this.icon = Resources.mediaplayer;

            vcPresent = configManager.MediaStream.Present;
            if (vcPresent)
                summary.Add(Resources.RECEIVER_COMPATIBLE);
            else
                summary.Add(Resources.RECEIVER_NOTCOMPATIBLE);

            // When the channel is enabled, a newline placeholder takes the second slot so the
            // timer can overwrite it with in-use status.
            if (configManager.MediaStream.Enabled)
                summary.Add("\n");
            else
                summary.Add(Resources.MEDIASTREAM_DISABLED);

            // Clearing the panel also removes the properties panel and the link; the timer skips
            // their update because vcPresent stays false.
            if (!vcPresent)
            {
                flowLayoutPanel1.Controls.Clear();
                Label warning = new Label();
                warning.Text = String.Format(Resources.MEDIASTREAM_VC_NOT_PRESENT, " ");
                warning.AutoSize = true;
                warning.ForeColor = Color.Red;
                flowLayoutPanel1.Controls.Add(warning);
            }
        }

        /// <summary>
        /// Refresh page.
        /// </summary>
        protected override void OnTimerImpl()
        {
            if(vcPresent)
            {
                if(configManager.MediaStream.Enabled)
                {
                    // Index 1 is the second line Init added, provided the list held nothing before
                    // Init, so [compatible, "\n"] becomes [compatible, in use]. When the channel
                    // is disabled, the line keeps the disabled message.
                    if (configManager.MediaStream.Active)
                     summary[1] = Resources.MEDIASTREAM_INUSE;
                    else
                        summary[1] = Resources.MEDIASTREAM_NOTINUSE;
                }

                // The panel is updated only while Parent is non-null.
                if (this.Parent != null)
                    vcProperties.Update(configManager.MediaStream);
            }
        }

        private void mediaStreamPerf_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This matches the link's Tag string.
            this.navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:MediaStream";
        }
    }
}
