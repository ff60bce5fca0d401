/*
 * Builds the graphics settings page. The designer code lays out a properties panel, a diagnostics
 * heading, a divider and a link. Init fills the page name, title, icon and three summary lines
 * from the configuration's Graphics attributes. After Init, each timer refresh pushes the Graphics
 * settings into the properties panel, and the link switches the navigator to the graphics network
 * performance page.
 */
using System;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class Graphics : Page
    {
        private FlowLayoutPanel flowLayoutPanel2;
        private Controls.VCProperties vcProperties;
        private Controls.Divider divider4;
        private System.Windows.Forms.LinkLabel graphicsPerf;
        private System.Windows.Forms.Label label2;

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
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.label2 = new System.Windows.Forms.Label();
            this.divider4 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.graphicsPerf = new System.Windows.Forms.LinkLabel();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.vcProperties);
            this.flowLayoutPanel2.Controls.Add(this.label2);
            this.flowLayoutPanel2.Controls.Add(this.divider4);
            this.flowLayoutPanel2.Controls.Add(this.graphicsPerf);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(409, 488);
            this.flowLayoutPanel2.TabIndex = 35;
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 250);
            this.vcProperties.TabIndex = 43;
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
            this.label2.TabIndex = 56;
            this.label2.Text = "Diagnostics";
            // 
            // divider4
            // 
            this.divider4.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider4.Location = new System.Drawing.Point(0, 280);
            this.divider4.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.divider4.Name = "divider4";
            this.divider4.Size = new System.Drawing.Size(400, 1);
            this.divider4.TabIndex = 40;
            // 
            // graphicsPerf
            // 
            this.graphicsPerf.AutoSize = true;
            this.graphicsPerf.Location = new System.Drawing.Point(3, 284);
            this.graphicsPerf.Name = "graphicsPerf";
            this.graphicsPerf.Size = new System.Drawing.Size(155, 13);
            this.graphicsPerf.TabIndex = 55;
            this.graphicsPerf.TabStop = true;
            this.graphicsPerf.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Graphics";
            this.graphicsPerf.Text = "Graphics Network Performance";
            this.graphicsPerf.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.graphicsPerf_LinkClicked);
            // 
            // Graphics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel2);
            this.Name = "Graphics";
            this.Size = new System.Drawing.Size(409, 488);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public Graphics()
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

            this.pageLinkName = Resources.GRAPHICSPAGE_LINKNAME;
            this.pageTitle = Resources.GRAPHICSPAGE_TITLE;
            this.pageDescription = Resources.GRAPHICSPAGE_DESCRIPTION;
            this.icon = Resources.graphics;

            // The first summary line puts the maximum frame rate attribute into a resource format
            // string.
            this.summary.Add(String.Format(Resources.GRAPHICS_FPS,
                configManager.Graphics.Attributes[Configuration.Properties.Resources.THINWIRE_MAX_FPS]));

            // The attribute is unboxed to bool, so it must hold a bool or the cast throws;
            // otherwise exactly one progressive display line is added, with the enabled or
            // disabled word lowercased.
            if ((bool)configManager.Graphics.Attributes[Configuration.Properties.Resources.THINWIRE_PROGRESSIVE_DISPLAY])
                this.summary.Add(string.Format(Resources.GRAPHICS_PROGRESSIVE_SUMMARY, Resources.ENABLED.ToLower()));
            else
                this.summary.Add(string.Format(Resources.GRAPHICS_PROGRESSIVE_SUMMARY, Resources.DISABLED.ToLower()));

            // The compression level value is converted with ToString and lowercased so it fits
            // inside the sentence.
            this.summary.Add(string.Format(Resources.GRAPHICS_IMAGE_QUALITY,
                configManager.Graphics.Attributes[Configuration.Properties.Resources.THINWIRE_COMPRESSION_LEVEL].ToString().ToLower()));
        }

        /// <summary>
        /// Refresh page.
        /// </summary>
        protected override void OnTimerImpl()
        {
            // The panel is updated only while Parent is non-null.
            if (this.Parent != null)
                this.vcProperties.Update(this.configManager.Graphics);
        }

        private void graphicsPerf_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // This is the same string as the link's Tag, so keep the two in step when renaming.
            this.navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Graphics";
        }
    }
}
