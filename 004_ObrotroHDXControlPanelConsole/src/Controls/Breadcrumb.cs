/*
 * Shows the ancestors of the current page as a single non-wrapping row of link labels separated by
 * ">" labels. UpdateLinks rebuilds the row from scratch on each call by walking Parent links
 * upward, so the root page ends up on the left and the page itself is never shown. A page with no
 * parent hides the whole control. Clicks on any link are re-raised through the LinkClicked event,
 * with the clicked LinkLabel as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Console.Pages;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    public class Breadcrumb : UserControl
    {
        private FlowLayoutPanel flowPanel;
        private System.ComponentModel.IContainer components = null;
        public Breadcrumb()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: for page C whose parent is B, whose parent is A, the stack gets B's link, then
        /// "&gt;", then A's link. Popping adds A, "&gt;", B.
        /// </summary>
        public void UpdateLinks(IPage page)
        {
            // The links and separators shown so far are disposed once taken off.
            Control[] shown = new Control[flowPanel.Controls.Count];
            flowPanel.Controls.CopyTo(shown, 0);
            flowPanel.Controls.Clear();
            foreach (Control control in shown)
                control.Dispose();

            IPage parent = page.Parent;
            if (parent == null)
            {
                this.Visible = false;
            }
            else
            {
                Stack<Control> stack = new Stack<Control>();
                while (parent != null)
                {
                    // A separator is pushed only before an older ancestor's link, so after popping
                    // it lands between two links and never trails the last one.
                    if (stack.Count > 0)
                    {
                        Label seperator = new Label();
                        seperator.Text = ">";
                        seperator.AutoSize = true;
                        seperator.Margin = new Padding(0);

                        stack.Push(seperator);
                    }

                    LinkLabel link = new LinkLabel();
                    link.Text = parent.LinkName;
                    // Subscribers get the LinkLabel as sender and can read the page name from its
                    // Tag or Name.
                    link.Tag = link.Name = parent.PageName;
                    link.AutoSize = true;
                    link.Margin = new Padding(0);
                    link.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);

                    stack.Push(link);

                    parent = parent.Parent;
                }

                while(stack.Count > 0)
                {
                    flowPanel.Controls.Add(stack.Pop());
                }

                this.Visible = true;
            }

            flowPanel.Invalidate();
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no subscribers attached, a click does nothing.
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

        private void InitializeComponent()
        {
            this.flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flowPanel
            // 
            this.flowPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowPanel.Dock = DockStyle.Fill;
            this.flowPanel.Location = new System.Drawing.Point(0, 0);
            this.flowPanel.Name = "flowPanel";
            this.flowPanel.Size = new System.Drawing.Size(269, 28);
            this.flowPanel.TabIndex = 0;
            this.flowPanel.WrapContents = false;
            // 
            // Breadcrumb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowPanel);
            this.Name = "Breadcrumb";
            this.Size = new System.Drawing.Size(269, 28);
            this.ResumeLayout(false);
        }
    }
}
