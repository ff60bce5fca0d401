/*
 * Page for Flash redirection. Init builds a two-entry summary: receiver compatibility, then the
 * enabled state. When the Flash virtual channel is present, each timer tick refreshes the second
 * entry and the channel properties panel. When the channel is absent, Init hides the properties
 * panel and three of the links, and puts a red notice at the top of the flow panel. The links
 * shake Flash windows, move the navigator to other pages by string key, or run an external
 * verifier and wait for it to finish. Init must run before the timer, because OnTimerImpl reads
 * configManager, vcPresent and summary[1].
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class FlashPage : Page
    {
        /// <summary>
        /// Set once in Init. While false, OnTimerImpl does nothing, so the hidden controls are
        /// never updated.
        /// </summary>
        private bool vcPresent = false;

        private FlowLayoutPanel flowLayoutPanel1;
        private VCProperties vcProperties;
        private Label label2;
        private Divider divider1;
        private LinkLabel shakeFlash;
        private LinkLabel linkSystemVerifier;
        private LinkLabel flashPerf;
        private LinkLabel sscfLink;

        private IContainer components = null;

        public FlashPage()
        {
            InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.FLASHPAGE_LINKNAME;
            pageTitle = Resources.FLASHPAGE_TITLE;
            pageDescription = Resources.FLASHPAGE_DESCRIPTION;
            icon = Resources.flash;

            vcPresent = configManager.Flash.Present;

            if (vcPresent)
            {
                summary.Add(Resources.RECEIVER_COMPATIBLE);
            }

            else
            {
                summary.Add(Resources.RECEIVER_NOTCOMPATIBLE);
            }

            // When enabled, the second entry starts as a line break and the first tick replaces it
            // with the in-use text. When disabled, the text added here stays, because OnTimerImpl
            // only rewrites the entry when Flash is enabled.
            if (configManager.Flash.Enabled)
            {
                summary.Add("\n");
            }

            else
            {
                summary.Add(Resources.FLASH_DISABLED);
            }

            if (!vcPresent)
            {
                vcProperties.Visible = false;
                shakeFlash.Visible = false;
                flashPerf.Visible = false;
                sscfLink.Visible = false;

                Label label = new Label();
                label.Text = string.Format(Resources.FLASH_VC_NOT_PRESENT, " ");
                label.ForeColor = Color.Red;
                label.AutoSize = true;
                flowLayoutPanel1.Controls.Add(label);
                // Moving the notice to index 0 puts it above the controls that remain visible,
                // which are the Diagnostics heading, the divider and the system verifier link.
                flowLayoutPanel1.Controls.SetChildIndex(label, 0);
            }
            else
            {
                // With the channel present, the content-fetching link is shown only when the
                // configuration reports support for it.
                sscfLink.Visible = configManager.Flash.SupportsServerSideContentFetching;
            }
        }

        protected override void OnTimerImpl()
        {
            if (vcPresent)
            {
                // Rewrites index 1, the enabled-state entry Init added, on every tick. This lets
                // the text follow changes in Active.
                if (configManager.Flash.Enabled)
                {
                    if (configManager.Flash.Active)
                    {
                        summary[1] = Resources.FLASH_INUSE;
                    }
                    else
                    {
                        summary[1] = Resources.FLASH_NOTINUSE;
                    }
                }

                // A null Parent means the page is not hosted in any container. The properties
                // panel is then left alone, but the summary is still kept current.
                if (this.Parent != null)
                {
                    vcProperties.Update(configManager.Flash);
                }
            }
        }

        private void shakeFlash_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            configManager.Flash.ShakeWindows();
        }

        private void linkSystemVerifier_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Both paths are relative (Path.Combine), so they resolve against the working directory.
            Process runVerifier = new Process();
            runVerifier.StartInfo.FileName = System.IO.Path.Combine("Resources", "System_Verifier", "EvnoTec.exe");
            runVerifier.StartInfo.Arguments = "-C" + System.IO.Path.Combine("Resources", "System_Verifier", "flash.ctv");
            // WaitForExit keeps this click handler, and so the UI thread, from returning until the
            // verifier exits. Close then releases the Process object's resources.
            runVerifier.Start();

            runVerifier.WaitForExit();
            runVerifier.Close();
        }

        private void flashPerf_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The navigator switches pages by string key. Here the key is a full type name
            // followed by a suffix after a colon.
            navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Flash";
        }

        private void sscfLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.FlashServerSideContentFetchingPage";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.label2 = new System.Windows.Forms.Label();
            this.divider1 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.shakeFlash = new System.Windows.Forms.LinkLabel();
            this.sscfLink = new System.Windows.Forms.LinkLabel();
            this.flashPerf = new System.Windows.Forms.LinkLabel();
            this.linkSystemVerifier = new System.Windows.Forms.LinkLabel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.vcProperties);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.divider1);
            this.flowLayoutPanel1.Controls.Add(this.shakeFlash);
            this.flowLayoutPanel1.Controls.Add(this.sscfLink);
            this.flowLayoutPanel1.Controls.Add(this.flashPerf);
            this.flowLayoutPanel1.Controls.Add(this.linkSystemVerifier);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Padding = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Size = new System.Drawing.Size(412, 430);
            this.flowLayoutPanel1.TabIndex = 49;
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 250);
            this.vcProperties.TabIndex = 47;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(3, 260);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(81, 17);
            this.label2.TabIndex = 52;
            this.label2.Text = "Diagnostics";
            // 
            // divider1
            // 
            this.divider1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider1.Location = new System.Drawing.Point(0, 280);
            this.divider1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.divider1.Name = "divider1";
            this.divider1.Size = new System.Drawing.Size(400, 1);
            this.divider1.TabIndex = 49;
            // 
            // shakeFlash
            // 
            this.shakeFlash.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.shakeFlash, true);
            this.shakeFlash.Location = new System.Drawing.Point(3, 287);
            this.shakeFlash.Margin = new System.Windows.Forms.Padding(3);
            this.shakeFlash.Name = "shakeFlash";
            this.shakeFlash.Size = new System.Drawing.Size(142, 13);
            this.shakeFlash.TabIndex = 54;
            this.shakeFlash.TabStop = true;
            this.shakeFlash.Text = "Shake active Flash windows";
            this.shakeFlash.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.shakeFlash_LinkClicked);
            // 
            // sscfLink
            // 
            this.sscfLink.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.sscfLink, true);
            this.sscfLink.Location = new System.Drawing.Point(3, 325);
            this.sscfLink.Margin = new System.Windows.Forms.Padding(3);
            this.sscfLink.Name = "sscfLink";
            this.sscfLink.Size = new System.Drawing.Size(170, 13);
            this.sscfLink.TabIndex = 56;
            this.sscfLink.TabStop = true;
            this.sscfLink.Text = "Server side content fetching URLs";
            this.sscfLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.sscfLink_LinkClicked);
            // 
            // flashPerf
            // 
            this.flashPerf.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.flashPerf, true);
            this.flashPerf.Location = new System.Drawing.Point(3, 344);
            this.flashPerf.Margin = new System.Windows.Forms.Padding(3);
            this.flashPerf.Name = "flashPerf";
            this.flashPerf.Size = new System.Drawing.Size(138, 13);
            this.flashPerf.TabIndex = 58;
            this.flashPerf.TabStop = true;
            this.flashPerf.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Printer";
            this.flashPerf.Text = "Flash Network Performance";
            this.flashPerf.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.flashPerf_LinkClicked);
            // 
            // linkSystemVerifier
            // 
            this.linkSystemVerifier.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.linkSystemVerifier, true);
            this.linkSystemVerifier.Location = new System.Drawing.Point(3, 363);
            this.linkSystemVerifier.Margin = new System.Windows.Forms.Padding(3);
            this.linkSystemVerifier.Name = "linkSystemVerifier";
            this.linkSystemVerifier.Size = new System.Drawing.Size(153, 13);
            this.linkSystemVerifier.TabIndex = 57;
            this.linkSystemVerifier.TabStop = true;
            this.linkSystemVerifier.Text = "Run HDX Flash System Verifier";
            this.linkSystemVerifier.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkSystemVerifier_LinkClicked);
            // 
            // FlashPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FlashPage";
            this.Size = new System.Drawing.Size(412, 430);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
