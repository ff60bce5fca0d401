/*
 * Shows a virtual channel's state as name/value rows in a two-column details list, filled in by
 * Update. Each row is found by its Name, so calling Update again rewrites the value of an existing
 * row instead of adding a duplicate. A row appears only when its condition holds: the enabled and
 * active flags when the channel is not always active, each bandwidth maximum when it is above
 * zero, and one row for each channel attribute.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;
using Obrotro.HDX.ControlPanel.Configuration.VC;

namespace Obrotro.HDX.ControlPanel.Console.Controls
{
    /// <summary>
    /// User control that wraps one ListView; InitializeComponent sets its columns, sizes and fill
    /// docking.
    /// </summary>
    public class VCProperties : UserControl
    {
        private System.Windows.Forms.ListView propertyView;
        private System.Windows.Forms.ColumnHeader Property;
        private System.Windows.Forms.ColumnHeader Value;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public VCProperties()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds or refreshes rows for the given channel, reading the channel afresh on each call
        /// and keeping no state besides the list rows. A row created on an earlier call stays in
        /// the list even when its condition fails on a later call.
        /// </summary>
        public void Update(IVirtualChannel virtualChannel)
        {
            bool alreadyExists = false;
            if (!virtualChannel.IsAlwaysActive)
            {
                // The string indexer of the item collection finds an item by its Name and returns
                // null when none matches, which is what lets this method reuse rows.
                ListViewItem wrapperItem = propertyView.Items[Resources.ENABLED];
                if (wrapperItem == null)
                {
                    wrapperItem = new ListViewItem();
                    propertyView.Items.Add(wrapperItem);

                    // A new item has only its text column, so an empty subitem is added to make
                    // SubItems[1] exist for the value written below.
                    wrapperItem.SubItems.Add("");
                }

                string tempString;
                // The Name is set to the lookup key; if it differed, the next call would not find
                // this row and would add a second one.
                wrapperItem.Name = tempString = Resources.ENABLED;
                wrapperItem.Text = tempString;
                wrapperItem.SubItems[1].Text = virtualChannel.Enabled.ToString();

                // A disabled channel stops here, so its active, bandwidth and attribute rows are
                // neither added nor refreshed. Inside this block IsAlwaysActive is already false,
                // so only Enabled decides.
                if (!virtualChannel.Enabled && !virtualChannel.IsAlwaysActive)
                    return;

                //hack for USB
                if (virtualChannel.GetType() != typeof(Obrotro.HDX.ControlPanel.Configuration.VC.USB))
                {
                    wrapperItem = propertyView.Items[Resources.ACTIVE];
                    if (wrapperItem == null)
                    {
                        wrapperItem = new ListViewItem();
                        propertyView.Items.Add(wrapperItem);

                        wrapperItem.SubItems.Add("");
                    }
                    wrapperItem.Name = tempString = Resources.ACTIVE;
                    wrapperItem.Text = tempString;
                    wrapperItem.SubItems[1].Text = virtualChannel.Active.ToString();
                }
            }


            // A maximum of 0 adds no row, while any positive value is formatted through
            // BandwidthNumber for display.
            if (virtualChannel.InputBandwidthUsageMax > 0)
            {
                ListViewItem wrapperItem = propertyView.Items[Resources.INPUT_MAX_BANDWIDTH];
                if (wrapperItem == null)
                {
                    wrapperItem = new ListViewItem();
                    propertyView.Items.Add(wrapperItem);

                    wrapperItem.SubItems.Add("");
                }

                string tempString;
                wrapperItem.Name = tempString = Resources.INPUT_MAX_BANDWIDTH;
                wrapperItem.Text = tempString;
                Configuration.Helper.BandwidthNumber inputMaxBandwidth = new Configuration.Helper.BandwidthNumber(virtualChannel.InputBandwidthUsageMax);
                wrapperItem.SubItems[1].Text = inputMaxBandwidth.ToString();
            }

            if (virtualChannel.OutputBandwidthUsageMax > 0)
            {

                ListViewItem wrapperItem = propertyView.Items[Resources.OUTPUT_MAX_BANDWIDTH];
                if (wrapperItem == null)
                {
                    wrapperItem = new ListViewItem();
                    propertyView.Items.Add(wrapperItem);

                    wrapperItem.SubItems.Add("");
                }
                string tempString;
                wrapperItem.Name = tempString = Resources.OUTPUT_MAX_BANDWIDTH;
                wrapperItem.Text = tempString;
                Configuration.Helper.BandwidthNumber outputMaxBandwidth = new Configuration.Helper.BandwidthNumber(virtualChannel.OutputBandwidthUsageMax);
                wrapperItem.SubItems[1].Text = outputMaxBandwidth.ToString();
            }

            // Each attribute adds or updates the row whose Name equals its key, with the key also
            // used as the visible label.
            foreach (KeyValuePair<string, object> attribute in virtualChannel.Attributes)
            {
                ListViewItem wrapperItem = propertyView.Items[attribute.Key];
                if (wrapperItem == null)
                {
                    wrapperItem = new ListViewItem();
                    propertyView.Items.Add(wrapperItem);

                    wrapperItem.SubItems.Add("");
                }

                string tempString;
                wrapperItem.Name = tempString = attribute.Key;
                wrapperItem.Text = tempString;
                wrapperItem.SubItems[1].Text = attribute.Value.ToString();
            }

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        // <summary> 
        // Required method for Designer support - do not modify 
        // the contents of this method with the code editor.
        // </summary>
        private void InitializeComponent()
        {
            this.propertyView = new System.Windows.Forms.ListView();
            this.Property = new System.Windows.Forms.ColumnHeader();
            this.Value = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // propertyView
            // 
            this.propertyView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Property,
            this.Value});
            this.propertyView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyView.Location = new System.Drawing.Point(0, 0);
            this.propertyView.Name = "propertyView";
            this.propertyView.Size = new System.Drawing.Size(331, 171);
            this.propertyView.TabIndex = 0;
            this.propertyView.UseCompatibleStateImageBehavior = false;
            this.propertyView.View = System.Windows.Forms.View.Details;
            // 
            // Property
            // 
            this.Property.Text = "Property";
            this.Property.Width = 220;
            // 
            // Value
            // 
            this.Value.Text = "Value";
            this.Value.Width = 150;
            // 
            // VCProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.propertyView);
            this.Name = "VCProperties";
            this.Size = new System.Drawing.Size(331, 171);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
