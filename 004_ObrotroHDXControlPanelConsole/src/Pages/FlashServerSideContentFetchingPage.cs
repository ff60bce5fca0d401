/*
 * Shows the server-side content fetching URLs from configManager.Flash in a single list box. The
 * constructor only builds the controls, so the list stays empty until Init runs. Init first hands
 * the parent, navigator and configuration to the base class. It then sets the page's link name,
 * title, description and icon fields and fills the list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    /// <summary>
    /// Lists the URLs from which Flash content is fetched on the server, as policy sets them.
    /// </summary>
    public class FlashServerSideContentFetchingPage : Page
    {
        private FlowLayoutPanel flowLayoutPanel1;
        private ListBox urlList;

        private IContainer components = null;

        public FlashServerSideContentFetchingPage()
        {
            InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.FLASHPAGE_SSCF_LINKNAME;
            pageTitle = Resources.FLASHPAGE_SSCF_TITLE;
            pageDescription = Resources.FLASHPAGE_SSCF_DESCRIPTION;
            icon = Resources.flash;

            // The list is read once; policy is not read again while the console runs.
            foreach (string url in configManager.Flash.ServerSideContentFetchingURLs)
            {
                // Items are appended in the order the configuration returns them, so an empty URL
                // list leaves the box empty.
                urlList.Items.Add(url);
            }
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
            this.urlList = new System.Windows.Forms.ListBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.urlList);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(400, 390);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // urlList
            // 
            this.urlList.FormattingEnabled = true;
            this.urlList.Location = new System.Drawing.Point(0, 3);
            this.urlList.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.urlList.Name = "urlList";
            this.urlList.Size = new System.Drawing.Size(400, 238);
            this.urlList.TabIndex = 0;
            // 
            // FlashServerSideContentFetchingPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "FlashServerSideContentFetchingPage";
            this.Size = new System.Drawing.Size(400, 390);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
