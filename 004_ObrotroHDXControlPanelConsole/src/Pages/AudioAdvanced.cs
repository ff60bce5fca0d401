/*
 * Shows audio diagnostic text in a read-only, multiline text box that fills the page and scrolls
 * vertically. Init first runs the base Init, then sets the link name, title, description and icon
 * from resources, then copies the audio configuration's diagnostic lines into the box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class AudioAdvanced : Page
    {
        private System.Windows.Forms.TextBox textDump;

        private IContainer components = null;
        public AudioAdvanced()
        {
            InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);
            pageLinkName = Resources.AUDIOADVPAGE_LINKNAME;
            pageTitle = Resources.AUDIOADVPAGE_TITLE;
            pageDescription = Resources.AUDIOADVPAGE_DESCRIPTION;
            icon = Resources.audio_output;

            // The text is copied once, here. Nothing in this class refreshes it later, so changes
            // to DiagnosticData made afterwards are not shown.
            textDump.Lines = configManager.Audio.DiagnosticData;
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
            this.textDump = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textDump
            // 
            this.textDump.BackColor = System.Drawing.SystemColors.Window;
            this.textDump.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textDump.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textDump.Location = new System.Drawing.Point(0, 0);
            this.textDump.Multiline = true;
            this.textDump.Name = "textDump";
            this.textDump.ReadOnly = true;
            this.textDump.ScrollBars = ScrollBars.Vertical;
            this.textDump.Size = new System.Drawing.Size(432, 426);
            this.textDump.TabIndex = 0;
            // 
            // AudioAdvanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.textDump);
            this.Name = "AudioAdvanced";
            this.Size = new System.Drawing.Size(432, 426);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
