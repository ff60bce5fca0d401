/*
 * Page for printer redirection. Init builds a two-entry summary: receiver compatibility, then
 * either the mapped-printer count or a disabled notice. When the printer virtual channel is
 * absent, Init empties the flow panel and shows only a red notice. On each timer tick, while the
 * channel is present and the page is hosted, the page updates the properties panel. It then
 * compares the list box against the current mapped printer names and, only when they differ,
 * rebuilds the list and the count text. It also swaps between the list and the "no printers"
 * message. Init must run before the timer starts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public class PrinterPage : Page
    {
        /// <summary>
        /// Set once in Init. All timer work is gated on it, so the controls removed in Init are
        /// never touched afterwards.
        /// </summary>
        private bool vcPresent = false;

        private VCProperties vcProperties;
        private FlowLayoutPanel flowLayoutPanel1;
        private Divider mappedPrintersDivider;
        private LinkLabel printingPerf;
        private Label mappedPrintersLabel;
        private Label label1;
        private Divider divider1;
        private ListBox mappedPrinters;
        private Label mappedErrorLabel;

        private IContainer components = null;
        public PrinterPage()
        {
            InitializeComponent();

            // The list starts empty, so its message is shown in its place until the timer finds
            // printers.
            mappedErrorLabel.Visible = true;
            mappedPrinters.Visible = false;

            weight = 10;
        }

        public override void Init(IPage parent, Navigator navigator, ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);

            pageLinkName = Resources.PRINTERPAGE_LINKNAME;
            pageTitle = Resources.PRINTERPAGE_TITLE;
            pageDescription = Resources.PRINTERPAGE_DESCRIPTION;
            icon = Resources.printer_icon;

            vcPresent = configManager.Printer.Present;

            
            if (vcPresent)
            {
                summary.Add(Resources.RECEIVER_COMPATIBLE);
            }

            else
            {
                summary.Add(Resources.RECEIVER_NOTCOMPATIBLE);
            }

            if (configManager.Printer.Enabled)
            {
                Dictionary<string, ManagementObject> printers = configManager.Printer.MappedPrinters;
                // The count picks one of three resource texts. For example, 3 printers gives the
                // multiple-printers text formatted with 3.
                if (printers.Count == 0)
                {
                    summary.Add(Resources.NO_MAPPED_PRINTERS);
                }
                else if (printers.Count == 1)
                {
                    summary.Add(Resources.ONE_MAPPED_PRINTERS);
                }
                else
                {
                    summary.Add(string.Format(Resources.MULTIPLE_MAPPED_PRINTERS, printers.Count));
                }
            }
            else
            {
                summary.Add(Resources.PRINTER_DISABLED);
            }

            if (!vcPresent)
            {
                // Clearing removes every designer control from the panel, including the properties
                // panel, the printer list and the diagnostics link, so the notice added next is
                // the only thing shown.
                flowLayoutPanel1.Controls.Clear();

                Label label = new Label();
                label.Text = string.Format(Resources.PRINTER_VC_NOT_PRESENT, " ");
                label.AutoSize = true;
                label.ForeColor = Color.Red;
                flowLayoutPanel1.Controls.Add(label);
            }
        }

        protected override void OnTimerImpl()
        {
            if (vcPresent)
            {
                // A null Parent means the page is not hosted in any container, so neither the
                // properties panel nor the list is refreshed.
                if (this.Parent != null)
                {
                    vcProperties.Update(configManager.Printer);

                    // Mapped printers list

                    Dictionary<string, ManagementObject> printers = configManager.Printer.MappedPrinters;

                    // Rebuilding happens whenever the names change, so a rename that keeps the
                    // count the same is picked up too.
                    if (!mappedPrinters.Items.Cast<string>().SequenceEqual(printers.Keys))
                    {
                        // SequenceEqual compares in order, so the same names arriving in a
                        // different order also count as a change. With no printers at startup,
                        // empty equals empty, so nothing is rebuilt and the summary text from Init
                        // and the message shown by the constructor stay.
                        if (printers.Count == 0)
                        {
                            // This also overwrites the disabled text at index 1 whenever the
                            // names differ.
                            summary[1] = Resources.NO_MAPPED_PRINTERS;
                        }
                        else if (printers.Count == 1)
                        {
                            summary[1] = Resources.ONE_MAPPED_PRINTERS;
                        }
                        else
                        {
                            summary[1] = string.Format(Resources.MULTIPLE_MAPPED_PRINTERS, printers.Count);
                        }

                        // Clearing and then re-adding in key order makes the list match
                        // printers.Keys exactly. The next tick's comparison depends on that match.
                        mappedPrinters.Items.Clear();

                        foreach (string printerName in printers.Keys)
                        {
                            mappedPrinters.Items.Add(printerName);
                        }

                        // Only one of the two is visible at a time. An empty list is replaced by
                        // the message label, which sits right after it in the flow.
                        if (mappedPrinters.Items.Count == 0)
                        {
                            mappedErrorLabel.Visible = true;
                            mappedPrinters.Visible = false;
                        }
                        else
                        {
                            mappedErrorLabel.Visible = false;
                            mappedPrinters.Visible = true;
                        }
                    }
                }
            }
        }

        private void printingPerf_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Moves the navigator to the network page by its string key, which has a suffix after
            // the colon.
            navigator.CurrentPage = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Printer";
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
            this.vcProperties = new Obrotro.HDX.ControlPanel.Console.Controls.VCProperties();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.mappedPrintersLabel = new System.Windows.Forms.Label();
            this.mappedPrintersDivider = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.mappedPrinters = new System.Windows.Forms.ListBox();
            this.mappedErrorLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.divider1 = new Obrotro.HDX.ControlPanel.Console.Controls.Divider();
            this.printingPerf = new System.Windows.Forms.LinkLabel();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // vcProperties
            // 
            this.vcProperties.Location = new System.Drawing.Point(3, 3);
            this.vcProperties.Name = "vcProperties";
            this.vcProperties.Size = new System.Drawing.Size(400, 168);
            this.vcProperties.TabIndex = 53;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.vcProperties);
            this.flowLayoutPanel1.Controls.Add(this.mappedPrintersLabel);
            this.flowLayoutPanel1.Controls.Add(this.mappedPrintersDivider);
            this.flowLayoutPanel1.Controls.Add(this.mappedPrinters);
            this.flowLayoutPanel1.Controls.Add(this.mappedErrorLabel);
            this.flowLayoutPanel1.Controls.Add(this.label1);
            this.flowLayoutPanel1.Controls.Add(this.divider1);
            this.flowLayoutPanel1.Controls.Add(this.printingPerf);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(410, 427);
            this.flowLayoutPanel1.TabIndex = 1;
            // 
            // mappedPrintersLabel
            // 
            this.mappedPrintersLabel.AutoSize = true;
            this.mappedPrintersLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mappedPrintersLabel.ForeColor = System.Drawing.SystemColors.Highlight;
            this.mappedPrintersLabel.Location = new System.Drawing.Point(3, 184);
            this.mappedPrintersLabel.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.mappedPrintersLabel.Name = "mappedPrintersLabel";
            this.mappedPrintersLabel.Size = new System.Drawing.Size(111, 17);
            this.mappedPrintersLabel.TabIndex = 57;
            this.mappedPrintersLabel.Text = "Mapped printers";
            // 
            // mappedPrintersDivider
            // 
            this.mappedPrintersDivider.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.mappedPrintersDivider.Location = new System.Drawing.Point(3, 204);
            this.mappedPrintersDivider.Name = "mappedPrintersDivider";
            this.mappedPrintersDivider.Size = new System.Drawing.Size(400, 1);
            this.mappedPrintersDivider.TabIndex = 51;
            // 
            // mappedPrinters
            // 
            this.mappedPrinters.FormattingEnabled = true;
            this.mappedPrinters.Location = new System.Drawing.Point(3, 211);
            this.mappedPrinters.Name = "mappedPrinters";
            this.mappedPrinters.Size = new System.Drawing.Size(400, 95);
            this.mappedPrinters.TabIndex = 58;
            // 
            // mappedErrorLabel
            // 
            this.mappedErrorLabel.AutoSize = true;
            this.flowLayoutPanel1.SetFlowBreak(this.mappedErrorLabel, true);
            this.mappedErrorLabel.ForeColor = System.Drawing.Color.Maroon;
            this.mappedErrorLabel.Location = new System.Drawing.Point(3, 309);
            this.mappedErrorLabel.Name = "mappedErrorLabel";
            this.mappedErrorLabel.Size = new System.Drawing.Size(286, 13);
            this.mappedErrorLabel.TabIndex = 59;
            this.mappedErrorLabel.Text = "There are no client printers mapped in you XenApp Session";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.label1.Location = new System.Drawing.Point(3, 346);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 10, 3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(81, 17);
            this.label1.TabIndex = 57;
            this.label1.Text = "Diagnostics";
            // 
            // divider1
            // 
            this.divider1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.divider1.Location = new System.Drawing.Point(3, 366);
            this.divider1.Name = "divider1";
            this.divider1.Size = new System.Drawing.Size(400, 1);
            this.divider1.TabIndex = 51;
            // 
            // printingPerf
            // 
            this.printingPerf.AutoSize = true;
            this.printingPerf.Location = new System.Drawing.Point(3, 370);
            this.printingPerf.Name = "printingPerf";
            this.printingPerf.Size = new System.Drawing.Size(148, 13);
            this.printingPerf.TabIndex = 54;
            this.printingPerf.TabStop = true;
            this.printingPerf.Tag = "Obrotro.HDX.ControlPanel.Console.Pages.NetworkPage:Printer";
            this.printingPerf.Text = "Printing Network Performance";
            this.printingPerf.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.printingPerf_LinkClicked);
            // 
            // PrinterPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "PrinterPage";
            this.Size = new System.Drawing.Size(410, 427);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
