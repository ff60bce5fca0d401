namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    partial class AudioPage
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
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.label2 = new System.Windows.Forms.Label();
            this.micDiv = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.advancedPageLink = new System.Windows.Forms.LinkLabel();
            this.networkPerf = new System.Windows.Forms.LinkLabel();
            this.flowLayoutPanel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel1);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(413, 430);
            this.flowLayoutPanel2.TabIndex = 34;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.vcProperties);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.micDiv);
            this.flowLayoutPanel1.Controls.Add(this.advancedPageLink);
            this.flowLayoutPanel1.Controls.Add(this.networkPerf);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(413, 401);
            this.flowLayoutPanel1.TabIndex = 44;
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 250);
            this.vcProperties.TabIndex = 44;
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
            this.label2.TabIndex = 57;
            this.label2.Text = "Diagnostics";
            // 
            // micDiv
            // 
            this.micDiv.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.micDiv.Location = new System.Drawing.Point(0, 280);
            this.micDiv.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.micDiv.Name = "micDiv";
            this.micDiv.Size = new System.Drawing.Size(400, 1);
            this.micDiv.TabIndex = 39;
            // 
            // advancedPageLink
            // 
            this.advancedPageLink.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.advancedPageLink, true);
            this.advancedPageLink.Location = new System.Drawing.Point(3, 287);
            this.advancedPageLink.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.advancedPageLink.Name = "advancedPageLink";
            this.advancedPageLink.Size = new System.Drawing.Size(112, 13);
            this.advancedPageLink.TabIndex = 36;
            this.advancedPageLink.TabStop = true;
            this.advancedPageLink.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.AudioAdvanced";
            this.advancedPageLink.Text = "Advanced diagnostics";
            this.advancedPageLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.advancedPageLink_LinkClicked);
            // 
            // networkPerf
            // 
            this.networkPerf.AutoSize = true;
            this.networkPerf.Location = new System.Drawing.Point(3, 303);
            this.networkPerf.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.networkPerf.Name = "networkPerf";
            this.networkPerf.Size = new System.Drawing.Size(140, 13);
            this.networkPerf.TabIndex = 36;
            this.networkPerf.TabStop = true;
            this.networkPerf.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.AudioAdvanced";
            this.networkPerf.Text = "Audio Network Performance";
            this.networkPerf.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.networkPerf_LinkClicked);
            // 
            // AudioPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flowLayoutPanel2);
            this.Name = "AudioPage";
            this.Size = new System.Drawing.Size(413, 430);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private Controls.Divider micDiv;
        private System.Windows.Forms.LinkLabel advancedPageLink;
        private System.Windows.Forms.LinkLabel networkPerf;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Controls.VCProperties vcProperties;
        private System.Windows.Forms.Label label2;
    }
}
