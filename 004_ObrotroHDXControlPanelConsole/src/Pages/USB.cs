/*
 * Shows the USB virtual channel page: its properties, the list of mapped USB devices and a message
 * for an empty list. Init records whether the channel is present, adds two summary entries, and
 * when the channel is missing or disabled replaces the whole panel with a single red explanation.
 * Each timer tick, only for a present and enabled channel on a page with a parent, refreshes the
 * properties control and rebuilds the device list when the mapped names change, switching between
 * the list and the message.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Properties;
using System.Management;
using Obrotro.HDX.ControlPanel.Configuration;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    /// <summary>
    /// Usb page
    /// </summary>
    public class USB : Page
    {
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private Obrotro.HDX.ControlPanel.Console.Controls.VCProperties vcProperties;
        private Obrotro.HDX.ControlPanel.Console.Controls.Divider divider4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox mappedUSBs;
        private Label mappedErrorLabel;
        /// <summary>
        /// Read once from configManager.USB in Init and checked by every timer tick.
        /// </summary>
        private bool vcPresent;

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

        private void InitializeComponent()
        {
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.label2 = new System.Windows.Forms.Label();
            this.divider4 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.label1 = new System.Windows.Forms.Label();
            this.mappedUSBs = new System.Windows.Forms.ListBox();
            this.mappedErrorLabel = new System.Windows.Forms.Label();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.vcProperties);
            this.flowLayoutPanel1.Controls.Add(this.label2);
            this.flowLayoutPanel1.Controls.Add(this.divider4);
            this.flowLayoutPanel1.Controls.Add(this.mappedUSBs);
            this.flowLayoutPanel1.Controls.Add(this.mappedErrorLabel);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(407, 527);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 250);
            this.vcProperties.TabIndex = 48;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label2.Location = new System.Drawing.Point(3, 260);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(138, 17);
            this.label2.TabIndex = 57;
            this.label2.Text = "Mapped USB Device";
            // 
            // divider4
            // 
            this.divider4.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider4.Location = new System.Drawing.Point(0, 280);
            this.divider4.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.divider4.Name = "divider4";
            this.divider4.Size = new System.Drawing.Size(400, 1);
            this.divider4.TabIndex = 46;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.label1.Location = new System.Drawing.Point(3, 398);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(352, 13);
            this.label1.TabIndex = 58;
            this.label1.Text = "USB performance Diagonostics is not availabe in current XenApp Version";
            // 
            // mappedUSBs
            // 
            this.mappedUSBs.FormattingEnabled = true;
            this.mappedUSBs.Location = new System.Drawing.Point(3, 287);
            this.mappedUSBs.Name = "mappedUSBs";
            this.mappedUSBs.Size = new System.Drawing.Size(400, 95);
            this.mappedUSBs.TabIndex = 59;
            // 
            // mappedErrorLabel
            // 
            this.mappedErrorLabel.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.mappedErrorLabel, true);
            this.mappedErrorLabel.ForeColor = System.Drawing.Color.Maroon;
            this.mappedErrorLabel.Location = new System.Drawing.Point(3, 385);
            this.mappedErrorLabel.Name = "mappedErrorLabel";
            this.mappedErrorLabel.Size = new System.Drawing.Size(295, 13);
            this.mappedErrorLabel.TabIndex = 60;
            this.mappedErrorLabel.Text = "There are no USB devices  mapped in your XenApp Session.";
            // 
            // USB
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "USB";
            this.Size = new System.Drawing.Size(407, 527);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;

        public USB()
        {
            InitializeComponent();
            // The list starts empty, so only its message shows until the timer finds devices.
            mappedUSBs.Visible = false;
        }


        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="navigator"></param>
        /// <param name="configManager"></param>
        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.USBPAGE_LINKNAME;

            pageTitle = Resources.USBPAGE_TITLE;
            pageDescription = Resources.USBPAGE_DESCRIPTION;
            icon = Resources.hdx_plugnplay_icon_100;

            vcPresent = configManager.USB.Present;
            
            if (vcPresent)
            {
                summary.Add(Resources.RECEIVER_COMPATIBLE);
            }
            else
            {
                summary.Add(Resources.RECEIVER_NOTCOMPATIBLE);
            }

            // The second summary entry is a blank line when USB is enabled, or the disabled notice
            // when it is not.
            if (configManager.USB.Enabled)
            {
                summary.Add("\n");
            }
            else
            {
                summary.Add(Resources.USB_DISABLED);
            }

            
            // Clearing the panel removes the device list and properties control too; OnTimerImpl
            // returns early in these same two cases, so it never updates the removed controls.
            if (!vcPresent)
            {
                flowLayoutPanel1.Controls.Clear();

                var label = new Label
                {
                    Text = String.Format(Resources.USB_VC_NOT_PRESENT, " "),
                    AutoSize = true,
                    ForeColor = Color.Red,
                };
                flowLayoutPanel1.Controls.Add(label);
            }
            else if (!configManager.USB.Enabled)
            {
                flowLayoutPanel1.Controls.Clear();

                var label = new Label
                {
                    Text = String.Format(Resources.USB_DISABLED_DESCRIPTION, " "),
                    AutoSize = true,
                    ForeColor = Color.Red,
                };
                flowLayoutPanel1.Controls.Add(label);
            }
            
        }

        /// <summary>
        /// Method to handle the timer event.
        /// </summary>
        protected override void OnTimerImpl()
        {
            // Pages without a parent do no work, so controls are only updated while the page has a
            // parent.
            if (!vcPresent || !configManager.USB.Enabled || Parent == null)
                return;

            vcProperties.Update(configManager.USB);

            var temp = configManager.USB.MappedUSBs;
            // The list is rebuilt only when the device names change, so swapping one device for
            // another at the same count is shown too.
            if (!mappedUSBs.Items.Cast<string>().SequenceEqual(temp.Keys))
            {
                mappedUSBs.Items.Clear();

                foreach (string key in temp.Keys)
                {
                    mappedUSBs.Items.Add(key);
                }

                // An empty map shows the red message in place of the list.
                if (mappedUSBs.Items.Count == 0)
                {
                    mappedErrorLabel.Visible = true;
                    mappedUSBs.Visible = false;
                }
                else
                {
                    mappedErrorLabel.Visible = false;
                    mappedUSBs.Visible = true;
                }
            }
        }
    }
}
