/*
 * Lists smart card readers and RSA crypto service providers in two drop-down lists, then runs
 * crypto queries against the chosen pair and shows the returned text in a read-only results box.
 * Init first calls the base Init, which stores configManager; only then can the reader list be
 * filled through configManager.SmartCard. The provider list is filled through CryptoCommands,
 * which needs no page state. Each reader-specific link needs both lists to hold items, and
 * changing either selection or showing the page clears the results.
 */
using System;
using System.Collections.Generic;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Properties;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using Obrotro.HDX.ControlPanel.Console.Controls;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
  /// <summary>
  /// Class to act as a UI delegate for smart card functionality.
  /// </summary>
  public class SmartCardAdvanced : Page
  {

    private System.Windows.Forms.ComboBox selectReaderComboBox;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.PictureBox speakerIcon;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox selectRsaCspComboBox;

    private System.Windows.Forms.LinkLabel doEncryptDecryptLinkLabel;
    private System.Windows.Forms.LinkLabel retrieveExchKeyLinkLabel;
    private System.Windows.Forms.LinkLabel listAlgoLinkLabel;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
    private System.Windows.Forms.LinkLabel listProvLinkLabel;
    private RichTextBox resultsTextBox;

    /// <summary>
    /// Designer container released in Dispose; nothing in InitializeComponent assigns it, so it
    /// stays null unless set elsewhere.
    /// </summary>
    private System.ComponentModel.IContainer components = null;


    public SmartCardAdvanced()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Create called by CreatePage factory method
    /// </summary>
    /// <param name="parent">parent page</param>
    /// <param name="navigator">page navigator</param>
    /// <param name="configManager">configuration controller</param>
    public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
    {
      // Must run first, because the reader population below reads configManager, which base Init
      // assigns.
      base.Init(parent, navigator, configManager);

      pageLinkName = Resources.SMARTCARDADVPAGE_LINKNAME;
      pageTitle = Resources.SMARTCARDADVPAGE_TITLE;
      pageDescription = Resources.SMARTCARDADVPAGE_DESCRIPTION;

      icon = Resources.smartcard;

      // Populate the reader name combo box
      PopulateReaderListComboBox();

      // Populate the RSA provider combo box
      PopulateRsaProviderListComboBox();

    }



    #region Populate Combo Boxes

    /// <summary>
    /// Populates the Smart Card reader combo box with available readers
    /// </summary>
    private void PopulateReaderListComboBox()
    {
      // Clearing first keeps repeated Init calls from appending duplicate readers.
      selectReaderComboBox.Items.Clear();

      // Allocate a linked list to hold list of readers
      LinkedList<string> readerList = new LinkedList<string>();

      // Set inside the loop, so it stays false when RetrieveReaderNames leaves the list empty.
      bool readersFound = false;

      try
      {
        configManager.SmartCard.RetrieveReaderNames(readerList);
        foreach (string reader in readerList)
        {
          readersFound = true;
          selectReaderComboBox.Items.Add(reader);
        }

        // Select the 1st reader if any were found
        if (readersFound)
        {
          // Moving from no selection (-1) to index 0 raises SelectedIndexChanged, which clears the
          // results box. With DropDownList style and this default, SelectedItem is non-null
          // whenever the list has items, which the link handlers rely on.
          selectReaderComboBox.SelectedIndex = 0;
        }

      }
      catch (Exception e)
      {
        // Any failure, including a null configManager, is traced and swallowed so Init still
        // completes. The list then has no items, and the reader-specific links show the selection
        // warning instead of running.
        Trace.WriteLine("SmartCardAdvanced::PopulateReaderListComboBox " + e.Message);
      }
    }

    /// <summary>
    /// Populates the Smart Card combo box with available crypto service providers
    /// </summary>
    private void PopulateRsaProviderListComboBox()
    {
      selectRsaCspComboBox.Items.Clear();

      // Allocate a linked list to hold list of providers
      LinkedList<string> serviceProviders = new LinkedList<string>();

      bool providersFound = false;

      // Providers are added only when this call returns an empty string; any other return leaves
      // the list empty even if names were placed in serviceProviders.
      if (CryptoCommands.RetrieveRsaProviderNames(serviceProviders) == "")
      {
        foreach (string provider in serviceProviders)
        {
          providersFound = true;
          selectRsaCspComboBox.Items.Add(provider);
        }
      }

      // Select the 1st provider if any were found
      if (providersFound)
      {
        selectRsaCspComboBox.SelectedIndex = 0;
      }
    }
    #endregion

    #region Event Listeners

    /// <summary>
    /// Method to handle list algorithms link label clicked.
    /// </summary>
    private void listAlgoLinkLabel_LinkClicked(object sender,
                                                LinkLabelLinkClickedEventArgs e)
    {
      // An Items.Count check is enough here, because each populate method selects index 0 whenever
      // it adds items. For example, two readers and zero providers fail this test and show the
      // warning box.
      if (selectReaderComboBox.Items.Count > 0 && selectRsaCspComboBox.Items.Count > 0)
      {
        string readerName = (string)selectReaderComboBox.SelectedItem;
        string providerName = (string)selectRsaCspComboBox.SelectedItem;
        resultsTextBox.Text = CryptoCommands.ListAlgos(providerName, readerName);
      }
      else
      {
        MessageBox.Show(Resources.PLEASE_SELECT_READER_AND_SERVICEPROVIDER, 
                        Resources.APP_TITLE, 
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
      }

    }



    /// <summary>
    /// Method to handle retrieve exchange key link clicked.
    /// </summary>
    private void retrieveExchKeyLinkLabel_LinkClicked(object sender, 
                                                    LinkLabelLinkClickedEventArgs e)
    {
      if (selectReaderComboBox.Items.Count > 0 && selectRsaCspComboBox.Items.Count > 0)
      {
        string readerName = (string)selectReaderComboBox.SelectedItem;
        string providerName = (string)selectRsaCspComboBox.SelectedItem;
        // Same selection rule as the algorithm link; only the CryptoCommands call differs.
        resultsTextBox.Text = CryptoCommands.PrExchKeyCert (providerName, readerName);
      }
      else
      {
        MessageBox.Show(Resources.PLEASE_SELECT_READER_AND_SERVICEPROVIDER, 
                        Resources.APP_TITLE, 
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// Method to Do Encrypt and Decrypt in combination with smart card
    /// </summary>
    private void doEncryptDecryptLinkLabel_LinkClicked(object sender, 
                                                    LinkLabelLinkClickedEventArgs e)
    {
      if (selectReaderComboBox.Items.Count > 0 && selectRsaCspComboBox.Items.Count > 0)
      {
        string readerName = (string)selectReaderComboBox.SelectedItem;
        string providerName = (string)selectRsaCspComboBox.SelectedItem;
        // Same selection rule as the other reader links; the provider name goes first and the
        // reader name second.
        resultsTextBox.Text = CryptoCommands.DoEncryptionDecryption(providerName, 
                                                                readerName);
      }
      else
      {
        MessageBox.Show(Resources.PLEASE_SELECT_READER_AND_SERVICEPROVIDER, 
                        Resources.APP_TITLE, 
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
      }
    }

    /// <summary>
    /// Method to List current crypto service providers
    /// </summary>
    private void listProvLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Needs no reader or provider selection, so this link works even when both lists are empty.
      resultsTextBox.Text = CryptoCommands.ListProviders();
    }

    /// <summary>
    /// Clear the results text box.
    /// </summary>
    private void selectReaderComboBox_SelectedIndexChanged(object sender,
                                                           EventArgs e)
    {
      // Clears results so the text shown never belongs to a previous reader.
      resultsTextBox.Text = "";
    }

    /// <summary>
    /// Clear the results text box.
    /// </summary>
    private void selectRsaCspComboBox_SelectedIndexChanged(object sender, 
                                                           EventArgs e)
    {
      // Clears results for the same reason when the provider changes.
      resultsTextBox.Text = "";
    }

    #endregion Event Listeners


    /// <summary>
    /// Runs through IPage.OnShow each time the page is shown, so results from an earlier visit are
    /// not shown again.
    /// </summary>
    protected override void OnShowImpl()
    {
      // Clear any text in the results box
      resultsTextBox.Text = "";
    }



    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposes the container only on an explicit Dispose call, not during finalization;
      // base.Dispose then releases the child controls.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }


    #region Component Designer generated code

    /// <summary>
    /// Method required for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.selectReaderComboBox = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.speakerIcon = new System.Windows.Forms.PictureBox();
      this.label2 = new System.Windows.Forms.Label();
      this.selectRsaCspComboBox = new System.Windows.Forms.ComboBox();
      this.doEncryptDecryptLinkLabel = new System.Windows.Forms.LinkLabel();
      this.retrieveExchKeyLinkLabel = new System.Windows.Forms.LinkLabel();
      this.listAlgoLinkLabel = new System.Windows.Forms.LinkLabel();
      this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
      this.listProvLinkLabel = new System.Windows.Forms.LinkLabel();
      this.resultsTextBox = new System.Windows.Forms.RichTextBox();
      ((System.ComponentModel.ISupportInitialize)(this.speakerIcon)).BeginInit();
      this.flowLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // selectReaderComboBox
      // 
      this.selectReaderComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.selectReaderComboBox.FormattingEnabled = true;
      this.selectReaderComboBox.Location = new System.Drawing.Point(3, 16);
      this.selectReaderComboBox.Name = "selectReaderComboBox";
      this.selectReaderComboBox.Size = new System.Drawing.Size(367, 21);
      this.selectReaderComboBox.TabIndex = 64;
      this.selectReaderComboBox.SelectedIndexChanged += new System.EventHandler(this.selectReaderComboBox_SelectedIndexChanged);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(122, 13);
      this.label1.TabIndex = 63;
      this.label1.Text = "Select smartcard reader:";
      // 
      // speakerIcon
      // 
      this.speakerIcon.Image = global::Obrotro.HDX.ControlPanel.Console.Properties.Resources.smartcard;
      this.speakerIcon.Location = new System.Drawing.Point(0, 0);
      this.speakerIcon.Name = "speakerIcon";
      this.speakerIcon.Size = new System.Drawing.Size(64, 64);
      this.speakerIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.speakerIcon.TabIndex = 60;
      this.speakerIcon.TabStop = false;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(3, 40);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(89, 13);
      this.label2.TabIndex = 63;
      this.label2.Text = "Select RSA CSP:";
      // 
      // selectRsaCspComboBox
      // 
      this.selectRsaCspComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.selectRsaCspComboBox.FormattingEnabled = true;
      this.selectRsaCspComboBox.Location = new System.Drawing.Point(3, 56);
      this.selectRsaCspComboBox.Name = "selectRsaCspComboBox";
      this.selectRsaCspComboBox.Size = new System.Drawing.Size(367, 21);
      this.selectRsaCspComboBox.TabIndex = 64;
      this.selectRsaCspComboBox.SelectedIndexChanged += new System.EventHandler(this.selectRsaCspComboBox_SelectedIndexChanged);
      // 
      // doEncryptDecryptLinkLabel
      // 
      this.doEncryptDecryptLinkLabel.AutoSize = true;
      this.doEncryptDecryptLinkLabel.Location = new System.Drawing.Point(3, 121);
      this.doEncryptDecryptLinkLabel.Margin = new System.Windows.Forms.Padding(3);
      this.doEncryptDecryptLinkLabel.Name = "doEncryptDecryptLinkLabel";
      this.doEncryptDecryptLinkLabel.Size = new System.Drawing.Size(219, 13);
      this.doEncryptDecryptLinkLabel.TabIndex = 68;
      this.doEncryptDecryptLinkLabel.TabStop = true;
      this.doEncryptDecryptLinkLabel.Text = "Do encryption/decryption with the smart card";
      this.doEncryptDecryptLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.doEncryptDecryptLinkLabel_LinkClicked);
      // 
      // retrieveExchKeyLinkLabel
      // 
      this.retrieveExchKeyLinkLabel.AutoSize = true;
      this.retrieveExchKeyLinkLabel.Location = new System.Drawing.Point(3, 102);
      this.retrieveExchKeyLinkLabel.Margin = new System.Windows.Forms.Padding(3);
      this.retrieveExchKeyLinkLabel.Name = "retrieveExchKeyLinkLabel";
      this.retrieveExchKeyLinkLabel.Size = new System.Drawing.Size(264, 13);
      this.retrieveExchKeyLinkLabel.TabIndex = 67;
      this.retrieveExchKeyLinkLabel.TabStop = true;
      this.retrieveExchKeyLinkLabel.Text = "Retrieve exchange key information from the smart card";
      this.retrieveExchKeyLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.retrieveExchKeyLinkLabel_LinkClicked);
      // 
      // listAlgoLinkLabel
      // 
      this.listAlgoLinkLabel.AutoSize = true;
      this.listAlgoLinkLabel.Location = new System.Drawing.Point(3, 83);
      this.listAlgoLinkLabel.Margin = new System.Windows.Forms.Padding(3);
      this.listAlgoLinkLabel.Name = "listAlgoLinkLabel";
      this.listAlgoLinkLabel.Size = new System.Drawing.Size(228, 13);
      this.listAlgoLinkLabel.TabIndex = 66;
      this.listAlgoLinkLabel.TabStop = true;
      this.listAlgoLinkLabel.Text = "List crypto service provider available algorithms";
      this.listAlgoLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.listAlgoLinkLabel_LinkClicked);
      // 
      // flowLayoutPanel1
      // 
      this.flowLayoutPanel1.Controls.Add(this.label1);
      this.flowLayoutPanel1.Controls.Add(this.selectReaderComboBox);
      this.flowLayoutPanel1.Controls.Add(this.label2);
      this.flowLayoutPanel1.Controls.Add(this.selectRsaCspComboBox);
      this.flowLayoutPanel1.Controls.Add(this.listAlgoLinkLabel);
      this.flowLayoutPanel1.Controls.Add(this.retrieveExchKeyLinkLabel);
      this.flowLayoutPanel1.Controls.Add(this.doEncryptDecryptLinkLabel);
      this.flowLayoutPanel1.Controls.Add(this.listProvLinkLabel);
      this.flowLayoutPanel1.Controls.Add(this.resultsTextBox);
      this.flowLayoutPanel1.Location = new System.Drawing.Point(70, 0);
      this.flowLayoutPanel1.Name = "flowLayoutPanel1";
      this.flowLayoutPanel1.Size = new System.Drawing.Size(373, 415);
      this.flowLayoutPanel1.TabIndex = 69;
      // 
      // listProvLinkLabel
      // 
      this.listProvLinkLabel.AutoSize = true;
      this.listProvLinkLabel.Location = new System.Drawing.Point(3, 140);
      this.listProvLinkLabel.Margin = new System.Windows.Forms.Padding(3);
      this.listProvLinkLabel.Name = "listProvLinkLabel";
      this.listProvLinkLabel.Size = new System.Drawing.Size(154, 13);
      this.listProvLinkLabel.TabIndex = 68;
      this.listProvLinkLabel.TabStop = true;
      this.listProvLinkLabel.Text = "List all crypto service providers ";
      this.listProvLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.listProvLinkLabel_LinkClicked);
      // 
      // resultsTextBox
      // 
      this.resultsTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.resultsTextBox.Location = new System.Drawing.Point(3, 159);
      this.resultsTextBox.Name = "resultsTextBox";
      this.resultsTextBox.ReadOnly = true;
      this.resultsTextBox.Size = new System.Drawing.Size(367, 256);
      this.resultsTextBox.TabIndex = 69;
      this.resultsTextBox.Text = "";
      // 
      // SmartCardAdvanced
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.flowLayoutPanel1);
      this.Controls.Add(this.speakerIcon);
      this.Name = "SmartCardAdvanced";
      this.Size = new System.Drawing.Size(443, 480);
      ((System.ComponentModel.ISupportInitialize)(this.speakerIcon)).EndInit();
      this.flowLayoutPanel1.ResumeLayout(false);
      this.flowLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);

    }


    #endregion
  }
}
