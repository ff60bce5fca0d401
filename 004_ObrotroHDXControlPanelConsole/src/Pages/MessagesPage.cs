/*
 * Page that sets its link name, title and description from resources after the base Init, and
 * holds an empty flow panel docked to fill it. Unlike the other pages, it sets no icon, adds no
 * summary entries and has no timer override.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class MessagesPage : Page
    {
        private FlowLayoutPanel messagesPanel;

        private IContainer components = null;

        public MessagesPage()
        {
            InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.MESSAGESPAGE_LINKNAME;
            pageTitle = Resources.MESSAGESPAGE_TITLE;
            pageDescription = Resources.MESSAGESPAGE_DESCRIPTION;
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
            this.messagesPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // messagesPanel
            // 
            this.messagesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.messagesPanel.Location = new System.Drawing.Point(0, 0);
            this.messagesPanel.Name = "messagesPanel";
            this.messagesPanel.Size = new System.Drawing.Size(447, 354);
            this.messagesPanel.TabIndex = 0;
            // 
            // MessagesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.messagesPanel);
            this.Name = "MessagesPage";
            this.Size = new System.Drawing.Size(447, 354);
            this.ResumeLayout(false);
        }
    }
}
