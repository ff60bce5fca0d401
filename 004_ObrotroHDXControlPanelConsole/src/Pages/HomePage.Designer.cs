namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    partial class HomePage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            this.summaryPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.lessLink = new System.Windows.Forms.LinkLabel();
            this.moreLink = new System.Windows.Forms.LinkLabel();
            this.summaryPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // summaryPanel
            // 
            this.summaryPanel.Controls.Add(this.lessLink);
            this.summaryPanel.Controls.Add(this.moreLink);
            this.summaryPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.summaryPanel.Location = new System.Drawing.Point(0, 0);
            this.summaryPanel.Name = "summaryPanel";
            this.summaryPanel.Size = new System.Drawing.Size(435, 514);
            this.summaryPanel.TabIndex = 0;
            // 
            // lessLink
            // 
            this.lessLink.AutoSize = true;
            this.lessLink.Location = new System.Drawing.Point(0, 6);
            this.lessLink.Margin = new System.Windows.Forms.Padding(0, 6, 300, 0);
            this.lessLink.Name = "lessLink";
            this.lessLink.Size = new System.Drawing.Size(50, 13);
            this.lessLink.TabIndex = 0;
            this.lessLink.TabStop = true;
            this.lessLink.Text = "<<< Less";
            this.lessLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lessLink_LinkClicked);
            // 
            // moreLink
            // 
            this.moreLink.AutoSize = true;
            this.moreLink.Location = new System.Drawing.Point(360, 19);
            this.moreLink.Margin = new System.Windows.Forms.Padding(360, 0, 0, 0);
            this.moreLink.Name = "moreLink";
            this.moreLink.Size = new System.Drawing.Size(52, 13);
            this.moreLink.TabIndex = 0;
            this.moreLink.TabStop = true;
            this.moreLink.Text = "More >>>";
            this.moreLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.moreLink_LinkClicked);
            // 
            // HomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.summaryPanel);
            this.Name = "HomePage";
            this.Size = new System.Drawing.Size(435, 514);
            this.Load += new System.EventHandler(this.HomePage_Load);
            this.summaryPanel.ResumeLayout(false);
            this.summaryPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel summaryPanel;
        private System.Windows.Forms.LinkLabel lessLink;
        private System.Windows.Forms.LinkLabel moreLink;
    }
}
