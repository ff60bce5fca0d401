/*
 * Shows one fixed line on the home page: a network icon, a title, and a status label. The status
 * reads the ENABLED or DISABLED resource string, chosen by
 * configManager.Network.UsingSessionReliability. The constructor builds the controls first,
 * because statusLabel is null until InitializeComponent runs. It then sets the status once and
 * never reads the setting again.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    /// <summary>
    /// Home page line telling whether the session's connection uses session reliability, as the
    /// network found it when it was created.
    /// </summary>
    public class SessionReliabilitySummary : UserControl
    {
        private PictureBox networkIcon;
        private Label titleLabel;
        private Label statusLabel;
        private System.ComponentModel.IContainer components = null;

        public SessionReliabilitySummary(ConfigManager configManager)
        {
            InitializeComponent();

            statusLabel.Text = configManager.Network.UsingSessionReliability ? Resources.ENABLED : Resources.DISABLED;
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
            this.networkIcon = new System.Windows.Forms.PictureBox();
            this.titleLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.networkIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // networkIcon
            // 
            this.networkIcon.Image = Obrotro.HDX.ControlPanel.Console.Properties.Resources.network;
            this.networkIcon.Location = new System.Drawing.Point(0, 0);
            this.networkIcon.Name = "networkIcon";
            this.networkIcon.Size = new System.Drawing.Size(24, 24);
            this.networkIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.networkIcon.TabIndex = 0;
            this.networkIcon.TabStop = false;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.titleLabel.Location = new System.Drawing.Point(30, 0);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(125, 17);
            this.titleLabel.TabIndex = 1;
            this.titleLabel.Text = "Session Reliability";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(30, 16);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 13);
            this.statusLabel.TabIndex = 2;
            // 
            // SessionReliabilitySummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.networkIcon);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.statusLabel);
            this.Margin = new System.Windows.Forms.Padding(0, 0, 30, 4);
            this.Name = "SessionReliabilitySummary";
            this.Size = new System.Drawing.Size(400, 30);
            ((System.ComponentModel.ISupportInitialize)(this.networkIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
