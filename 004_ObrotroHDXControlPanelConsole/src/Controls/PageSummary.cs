/*
 * Builds a home page entry from an IPage: the icon, link text and summary come from the page.
 * UpdateSummary redraws the summary text. Link clicks are passed on through LinkClicked for the
 * owner to handle.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    /// <summary>
    /// One entry of the home page: the page's icon, a link to it and its summary lines.
    /// </summary>
    public class PageSummary : UserControl
    {
        private PictureBox pageIcon;
        private LinkLabel pageLink;
        private Label summaryLabel;
        private IPage page;
        private System.ComponentModel.IContainer components = null;

        public PageSummary(IPage page)
        {
            InitializeComponent();

            this.page = page;
            pageIcon.Image = page.Icon;
            pageLink.Text = page.LinkName;
            // The page name goes in Tag, as in the breadcrumb, so the click handler can navigate by it.
            pageLink.Tag = pageLink.Name = page.PageName;
            // Filled once here; later refreshes come through calls to UpdateSummary.
            UpdateSummary();
        }

        public IPage Page
        {
            get
            {
                return page;
            }
        }

        /// <summary>
        /// Shows the page's current summary lines; the "\n" placeholders pages keep for lines
        /// their timer fills in later show nothing.
        /// </summary>
        public void UpdateSummary()
        {
            StringBuilder text = new StringBuilder();
            foreach (string line in page.Summary)
            {
                // Lines made only of whitespace are dropped; for example, {"A", "\n", "B"} gives A
                // and B on two lines.
                if (line.Trim().Length > 0)
                    text.AppendLine(line);
            }
            // TrimEnd removes the line break AppendLine adds after the last line. An empty Summary
            // gives an empty label.
            summaryLabel.Text = text.ToString().TrimEnd();
        }

        private void pageLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Raised only when a handler is subscribed. The sender stays the LinkLabel, so
            // handlers can read its Tag.
            if (LinkClicked != null) LinkClicked(sender, e);
        }
        public event LinkLabelLinkClickedEventHandler LinkClicked;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// summaryLabel's maximum width of 370 wraps long lines while its height grows. The control
        /// itself auto-sizes with a minimum of 400 by 26.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageIcon = new System.Windows.Forms.PictureBox();
            this.pageLink = new System.Windows.Forms.LinkLabel();
            this.summaryLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pageIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pageIcon
            // 
            this.pageIcon.Location = new System.Drawing.Point(0, 0);
            this.pageIcon.Name = "pageIcon";
            this.pageIcon.Size = new System.Drawing.Size(24, 24);
            this.pageIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pageIcon.TabIndex = 0;
            this.pageIcon.TabStop = false;
            // 
            // pageLink
            // 
            this.pageLink.AutoSize = true;
            this.pageLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pageLink.Location = new System.Drawing.Point(30, 0);
            this.pageLink.Name = "pageLink";
            this.pageLink.Size = new System.Drawing.Size(60, 17);
            this.pageLink.TabIndex = 1;
            this.pageLink.TabStop = true;
            this.pageLink.Text = "Page";
            this.pageLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.pageLink_LinkClicked);
            // 
            // summaryLabel
            // 
            this.summaryLabel.AutoSize = true;
            this.summaryLabel.Location = new System.Drawing.Point(30, 16);
            this.summaryLabel.MaximumSize = new System.Drawing.Size(370, 0);
            this.summaryLabel.Name = "summaryLabel";
            this.summaryLabel.Size = new System.Drawing.Size(0, 13);
            this.summaryLabel.TabIndex = 2;
            // 
            // PageSummary
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.pageIcon);
            this.Controls.Add(this.pageLink);
            this.Controls.Add(this.summaryLabel);
            this.Margin = new System.Windows.Forms.Padding(0, 0, 30, 4);
            this.MinimumSize = new System.Drawing.Size(400, 26);
            this.Name = "PageSummary";
            this.Size = new System.Drawing.Size(400, 26);
            ((System.ComponentModel.ISupportInitialize)(this.pageIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
