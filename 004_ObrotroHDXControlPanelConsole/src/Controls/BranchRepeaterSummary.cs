/*
 * Shows one status line for the branch repeater, read from the ConfigManager's BranchRepeater
 * module. The constructor fills it once. UpdateSummary is public so the text can be refreshed as
 * that module's state changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    /// <summary>
    /// Home page line telling whether a branch repeater is in the path: detecting at first, then
    /// its result.
    /// </summary>
    public class BranchRepeaterSummary : UserControl
    {
        private PictureBox networkIcon;
        private Label titleLabel;
        private Label statusLabel;
        private ConfigManager configManager;
        private System.ComponentModel.IContainer components = null;

        public BranchRepeaterSummary(ConfigManager configManager)
        {
            InitializeComponent();

            this.configManager = configManager;
            // Called here so the label has text before the control is first shown.
            UpdateSummary();
        }

        /// <summary>
        /// ConfigManager's background collection updates the module, so this reads whatever the
        /// last round left. The order of checks matters: an ongoing detection wins, then the policy
        /// case, then Active. Only when none of these holds does it report no repeater.
        /// </summary>
        public void UpdateSummary()
        {
            BranchRepeater branchRepeater = configManager.BranchRepeater;
            if (branchRepeater.DetectingBranchRepeater)
            {
                statusLabel.Text = Resources.DETECTING_BRANCH_REPEATER;
            }
            else if (branchRepeater.Enabled)
            {
                // Enabled reports that compression is disabled, which leaves nothing to detect by.
                statusLabel.Text = Resources.BRANCHREPEATER_DISABLED_BY_POLICY;
            }
            else if (branchRepeater.Active)
            {
                statusLabel.Text = Resources.ACTIVE;
            }
            else
            {
                statusLabel.Text = Resources.BRANCHREPEATER_IS_NOT_PRESENT;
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

        /// <summary>
        /// The icon sits at the left, and the title and status are stacked at x 30. statusLabel
        /// starts empty until the constructor's UpdateSummary call fills it.
        /// </summary>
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
            this.titleLabel.Size = new System.Drawing.Size(110, 17);
            this.titleLabel.TabIndex = 1;
            this.titleLabel.Text = "Branch Repeater";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.Location = new System.Drawing.Point(30, 16);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 13);
            this.statusLabel.TabIndex = 2;
            // 
            // BranchRepeaterSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.networkIcon);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.statusLabel);
            this.Margin = new System.Windows.Forms.Padding(0, 0, 30, 4);
            this.Name = "BranchRepeaterSummary";
            this.Size = new System.Drawing.Size(400, 30);
            ((System.ComponentModel.ISupportInitialize)(this.networkIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
