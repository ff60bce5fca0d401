/*
 * Provides a page for checking smart card readers: it reports whether the smart card channel and
 * any reader are present, lists the readers, and runs status or transaction queries against the
 * selected one. Init must run before the page is used, because it fills the reader list and, when
 * nothing is found, replaces the diagnostic controls with a red notice. After that, a timer
 * callback keeps the channel property list current, and the link handlers pass the selected reader
 * name to the configuration's smart card object and show the returned text in a read-only box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Properties;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using System.Diagnostics;
using System.Drawing;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class SmartCardPage : Page
    {        
        /// <summary>
        /// Set in Init from the channel's Present flag; it decides whether the reader list is
        /// queried at all.
        /// </summary>
        private bool vcPresent;
        private Obrotro.HDX.ControlPanel.Console.Controls.VCProperties vcProperties;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Panel diagnosticsPanel;
        private System.Windows.Forms.LinkLabel advanceDiagnostics;
        private Obrotro.HDX.ControlPanel.Console.Controls.Divider divider1;
        private System.Windows.Forms.TextBox smartCardResults;
        private System.Windows.Forms.Label diagnosticsLabel;
        private System.Windows.Forms.LinkLabel doTransaction;
        private Obrotro.HDX.ControlPanel.Console.Controls.Divider divider4;
        private System.Windows.Forms.PictureBox speakerIcon;
        private System.Windows.Forms.LinkLabel readerStatus;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox selectReaderComboBox;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SmartCardPage()
        {
            InitializeComponent();
            weight = 10;
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            // The base setup runs first, before the code below reads configManager and adds to
            // summary.
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.SMARTCARDPAGE_LINKNAME;
            pageTitle = Resources.SMARTCARDPAGE_TITLE;
            pageDescription = Resources.SMARTCARDPAGE_DESCRIPTION;
            icon = Resources.smartcard;

            // SmartCard is cast to VirtualChannel to reach Present; an object of another type
            // throws InvalidCastException here.
            vcPresent = ((VirtualChannel)configManager.SmartCard).Present;
            bool receiverHasSmartCardReader = false;
            if (vcPresent)
            {
                receiverHasSmartCardReader = PopulateReaderListComboBox();
            }

            // A missing channel and an empty reader list lead to the same message; the reader flag
            // stays false when the channel is missing, because no query ran.
            if (!vcPresent || !receiverHasSmartCardReader)
            {
                summary.Add(Resources.RECEIVER_DOESNOT_HAS_SMARTCARD);
                   
                //modify page layout
                flowLayoutPanel1.Controls.Clear();

                // The flow panel held only the diagnostics panel, so after clearing it this label
                // is its only child and every reader control is hidden.
                Label label = new Label();
                label.Text = Resources.RECEIVER_DOESNOT_HAS_SMARTCARD;
                label.AutoSize = true;
                label.ForeColor = Color.Red;
                
                flowLayoutPanel1.Controls.Add(label);
                flowLayoutPanel1.Controls.SetChildIndex(label, 0);
            }
            else
            {
                summary.Add(Resources.RECEIVER_HAS_SMARTCARD);
            }
        }
      
        /// <summary>
        /// Returns true when at least one reader name was added to the combo box. On an exception
        /// the error is traced and the current result returned, so names added before a failure
        /// still yield true.
        /// </summary>
        private bool PopulateReaderListComboBox()
        {
            selectReaderComboBox.Items.Clear();

            LinkedList<string> readerNames = new LinkedList<string>();
            bool retval = false;
            try
            {               
                // The call fills the supplied list in place instead of returning one.
                configManager.SmartCard.RetrieveReaderNames(readerNames);
                                              
                foreach (string readerName in readerNames)
                {
                    retval = true;
                    selectReaderComboBox.Items.Add(readerName);
                }

                if (retval == true) // Since atleast 1 reader exists inside the combo, initial index should be 0 and not -1
                {
                    selectReaderComboBox.SelectedIndex = 0;
                }
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine("SmartCardPage::PopulateReaderListComboBox " + e.Message);
            }

            return retval;
        }

        protected override void OnTimerImpl()
        {
            // No refresh happens while the page is not placed in a parent control.
            if (this.Parent == null) return;
            vcProperties.Update(configManager.SmartCard);
        }

        private void readerStatus_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no readers nothing is queried; otherwise Init already selected the first
            // reader, and the DropDownList style means the selection is always one of the listed
            // names.
            if (selectReaderComboBox.Items.Count > 0)
            {
                string selectedReader = (string)selectReaderComboBox.SelectedItem;                
                smartCardResults.Text = configManager.SmartCard.RetrieveReaderDetailedStatusText(selectedReader);
            }
        }

        private void doTransaction_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (selectReaderComboBox.Items.Count > 0)
            {
                string selectedReader = (string)selectReaderComboBox.SelectedItem;                
                smartCardResults.Text = configManager.SmartCard.DoSCardTransaction(selectedReader);
            }
        }

        private void advanceDiagnostics_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Navigation uses the full type name as a string; this link is hidden by the designer
            // settings, so the handler runs only once something makes it visible.
            navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.SmartCardAdvanced";
        }

        private void selectReaderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Output is cleared so results from one reader are not left showing under another
            // reader's selection.
            smartCardResults.Text = "";
        }

        protected override void OnShowImpl()
        {
            // Results from an earlier visit are cleared each time the page is shown.
            smartCardResults.Text = "";
        }

        #region Component Designer generated code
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

        private void InitializeComponent()
        {
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.diagnosticsPanel = new System.Windows.Forms.Panel();
            this.advanceDiagnostics = new System.Windows.Forms.LinkLabel();
            this.divider1 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.smartCardResults = new System.Windows.Forms.TextBox();
            this.diagnosticsLabel = new System.Windows.Forms.Label();
            this.doTransaction = new System.Windows.Forms.LinkLabel();
            this.divider4 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.speakerIcon = new System.Windows.Forms.PictureBox();
            this.readerStatus = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.selectReaderComboBox = new System.Windows.Forms.ComboBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.diagnosticsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.speakerIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(0, 0);
            this.vcProperties.Margin = new System.Windows.Forms.Padding(0);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 100);
            this.vcProperties.TabIndex = 54;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.diagnosticsPanel);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 109);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(400, 400);
            this.flowLayoutPanel1.TabIndex = 63;
            // 
            // diagnosticsPanel
            // 
            this.diagnosticsPanel.Controls.Add(this.advanceDiagnostics);
            this.diagnosticsPanel.Controls.Add(this.divider1);
            this.diagnosticsPanel.Controls.Add(this.smartCardResults);
            this.diagnosticsPanel.Controls.Add(this.diagnosticsLabel);
            this.diagnosticsPanel.Controls.Add(this.doTransaction);
            this.diagnosticsPanel.Controls.Add(this.divider4);
            this.diagnosticsPanel.Controls.Add(this.speakerIcon);
            this.diagnosticsPanel.Controls.Add(this.readerStatus);
            this.diagnosticsPanel.Controls.Add(this.label1);
            this.diagnosticsPanel.Controls.Add(this.selectReaderComboBox);
            this.diagnosticsPanel.Location = new System.Drawing.Point(0, 0);
            this.diagnosticsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.diagnosticsPanel.Name = "diagnosticsPanel";
            this.diagnosticsPanel.Size = new System.Drawing.Size(400, 273);
            this.diagnosticsPanel.TabIndex = 63;
            // 
            // advanceDiagnostics
            // 
            this.advanceDiagnostics.AutoSize = true;
            this.advanceDiagnostics.Location = new System.Drawing.Point(0, 240);
            this.advanceDiagnostics.Name = "advanceDiagnostics";
            this.advanceDiagnostics.Size = new System.Drawing.Size(112, 13);
            this.advanceDiagnostics.TabIndex = 64;
            this.advanceDiagnostics.TabStop = true;
            this.advanceDiagnostics.Text = "Advanced diagnostics";
            this.advanceDiagnostics.Visible = false;
            this.advanceDiagnostics.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.advanceDiagnostics_LinkClicked);
            // 
            // divider1
            // 
            this.divider1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider1.Location = new System.Drawing.Point(0, 236);
            this.divider1.Name = "divider1";
            this.divider1.Size = new System.Drawing.Size(400, 1);
            this.divider1.TabIndex = 63;
            this.divider1.Visible = false;
            // 
            // smartCardResults
            // 
            this.smartCardResults.BackColor = System.Drawing.SystemColors.Window;
            this.smartCardResults.Location = new System.Drawing.Point(73, 97);
            this.smartCardResults.Multiline = true;
            this.smartCardResults.Name = "smartCardResults";
            this.smartCardResults.ReadOnly = true;
            this.smartCardResults.Size = new System.Drawing.Size(326, 131);
            this.smartCardResults.TabIndex = 62;
            // 
            // diagnosticsLabel
            // 
            this.diagnosticsLabel.AutoSize = true;
            this.diagnosticsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.diagnosticsLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.diagnosticsLabel.Location = new System.Drawing.Point(0, 0);
            this.diagnosticsLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.diagnosticsLabel.Name = "diagnosticsLabel";
            this.diagnosticsLabel.Size = new System.Drawing.Size(238, 17);
            this.diagnosticsLabel.TabIndex = 57;
            this.diagnosticsLabel.Text = "Smart Card PC/SC Level Diagnostics";
            // 
            // doTransaction
            // 
            this.doTransaction.AutoSize = true;
            this.doTransaction.Location = new System.Drawing.Point(149, 67);
            this.doTransaction.Name = "doTransaction";
            this.doTransaction.Size = new System.Drawing.Size(147, 13);
            this.doTransaction.TabIndex = 61;
            this.doTransaction.TabStop = true;
            this.doTransaction.Text = "Do transaction with smartcard";
            this.doTransaction.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.doTransaction_LinkClicked);
            // 
            // divider4
            // 
            this.divider4.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider4.Location = new System.Drawing.Point(0, 20);
            this.divider4.Name = "divider4";
            this.divider4.Size = new System.Drawing.Size(400, 1);
            this.divider4.TabIndex = 56;
            // 
            // speakerIcon
            // 
            this.speakerIcon.Image = (System.Drawing.Image)Resources.smartcard;
            this.speakerIcon.Location = new System.Drawing.Point(0, 27);
            this.speakerIcon.Name = "speakerIcon";
            this.speakerIcon.Size = new System.Drawing.Size(64, 64);
            this.speakerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.speakerIcon.TabIndex = 55;
            this.speakerIcon.TabStop = false;
            // 
            // readerStatus
            // 
            this.readerStatus.AutoSize = true;
            this.readerStatus.Location = new System.Drawing.Point(70, 67);
            this.readerStatus.Name = "readerStatus";
            this.readerStatus.Size = new System.Drawing.Size(73, 13);
            this.readerStatus.TabIndex = 61;
            this.readerStatus.TabStop = true;
            this.readerStatus.Text = "Reader status";
            this.readerStatus.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.readerStatus_LinkClicked);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(70, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(122, 13);
            this.label1.TabIndex = 58;
            this.label1.Text = "Select smartcard reader:";
            // 
            // selectReaderComboBox
            // 
            this.selectReaderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.selectReaderComboBox.FormattingEnabled = true;
            this.selectReaderComboBox.Location = new System.Drawing.Point(73, 43);
            this.selectReaderComboBox.Name = "selectReaderComboBox";
            this.selectReaderComboBox.Size = new System.Drawing.Size(323, 21);
            this.selectReaderComboBox.TabIndex = 59;
            this.selectReaderComboBox.SelectedIndexChanged += new System.EventHandler(this.selectReaderComboBox_SelectedIndexChanged);
            // 
            // SmartCardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.vcProperties);
            this.Name = "SmartCardPage";
            this.Size = new System.Drawing.Size(410, 524);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.diagnosticsPanel.ResumeLayout(false);
            this.diagnosticsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.speakerIcon)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
