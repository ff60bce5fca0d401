/*
 * A control one pixel high and 400 pixels wide, filled with the system window-frame colour. The
 * pages place it in their flow layouts as a horizontal rule under section headings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    public class Divider : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        public Divider()
        {
            InitializeComponent();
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
            this.SuspendLayout();
            // 
            // Divider
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.Name = "Divider";
            this.Size = new System.Drawing.Size(400, 1);
            this.ResumeLayout(false);
        }
    }
}
