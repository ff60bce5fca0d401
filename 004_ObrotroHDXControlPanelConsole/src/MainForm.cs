using System;
using System.Diagnostics;
using System.Windows.Forms;

using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Console.Pages;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console
{
    /// <summary>
    /// The console window: a browser-like frame around the current page, with back, forward and
    /// home buttons, the page's icon, title, description and breadcrumb.
    /// </summary>
    public partial class MainForm : Form
    {
        private ConfigManager configManager;
        private Navigator navigator;

        public MainForm()
        {
            InitializeComponent();

            this.Text = Resources.APP_TITLE;
            this.Icon = Resources.hdx_console_256;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                configManager = new ConfigManager();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fail to create the configuration manager. " + ex.Message);
                MessageBox.Show(string.Format(Resources.FAIL_TO_INIT, ex.Message), Resources.APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            navigator = new Navigator();
            navigator.Navigate += new Navigate(navigator_Navigate);

            // The first page added is the home page. Each page hangs under the page whose link
            // opens it; the others hang under the home page, whose summaries link to them.
            IPage home = AddPage(Page.CreatePage("HomePage", null, navigator, configManager));
            ((HomePage)home).LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);

            AddPage(Page.CreatePage("MonitoringPage", home, navigator, configManager));

            IPage audio = AddPage(Page.CreatePage("AudioPage", home, navigator, configManager));
            AddPage(Page.CreatePage("AudioAdvanced", audio, navigator, configManager));
            AddPage(Page.CreateNetworkPage("Audio", Resources.AUDIO_PERF_PAGE_NAME, Resources.AUDIO_PERF_PAGE_DESCRIPTION, configManager.Audio, audio, navigator, configManager));

            IPage flash = AddPage(Page.CreatePage("FlashPage", home, navigator, configManager));
            AddPage(Page.CreatePage("FlashServerSideContentFetchingPage", flash, navigator, configManager));
            AddPage(Page.CreateNetworkPage("Flash", Resources.FLASH_PERF_PAGE_NAME, Resources.FLASH_PERF_PAGE_DESCRIPTION, configManager.Flash, flash, navigator, configManager));
            AddPage(Page.CreatePage("FlashDynamicFallBack", home, navigator, configManager));

            IPage graphics = AddPage(Page.CreatePage("Graphics", home, navigator, configManager));
            AddPage(Page.CreateNetworkPage("Graphics", Resources.GRAPHICS_PERF_PAGE_NAME, Resources.GRAPHICS_PERF_PAGE_DESCRIPTION, configManager.Graphics, graphics, navigator, configManager));

            IPage mediaStream = AddPage(Page.CreatePage("MediaStreamPage", home, navigator, configManager));
            AddPage(Page.CreateNetworkPage("MediaStream", Resources.MEDIASTREAM_PERF_PAGE_NAME, Resources.MEDIASTREAM_PERF_PAGE_DESCRIPTION, configManager.MediaStream, mediaStream, navigator, configManager));

            IPage printer = AddPage(Page.CreatePage("PrinterPage", home, navigator, configManager));
            AddPage(Page.CreateNetworkPage("Printer", Resources.PRINTER_PERF_PAGE_NAME, Resources.PRINTER_PERF_PAGE_DESCRIPTION, configManager.Printer, printer, navigator, configManager));

            // The smart card page's link to its advanced page is hidden, so that page hangs under home.
            AddPage(Page.CreatePage("SmartCardPage", home, navigator, configManager));
            AddPage(Page.CreatePage("SmartCardAdvanced", home, navigator, configManager));

            AddPage(Page.CreatePage("USB", home, navigator, configManager));
            AddPage(Page.CreatePage("MessagesPage", home, navigator, configManager));

            navigator.GoHome();
            timer.Start();
        }

        /// <summary>
        /// A page that failed to be created comes as null and is left out.
        /// </summary>
        private IPage AddPage(IPage page)
        {
            if (page != null)
                navigator.AddPage(page);
            return page;
        }

        private void navigator_Navigate(IPage currentPage)
        {
            // Only the shown page stays attached; the others see no Parent and skip their display
            // updates. The page keeps the width it was designed with.
            contentPanel.Controls.Clear();
            currentPage.Control.Dock = DockStyle.Left;
            contentPanel.Controls.Add(currentPage.Control);

            pageIcon.Image = currentPage.Icon;
            titleLabel.Text = currentPage.Title;
            descriptionLabel.Text = currentPage.Description;
            breadcrumb.UpdateLinks(currentPage);

            backButton.Enabled = navigator.CanBack;
            forwardButton.Enabled = navigator.CanForward;

            currentPage.OnShow();
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's Tag holds the name of the page it leads to.
            navigator.CurrentPage = (string)((LinkLabel)sender).Tag;
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            navigator.Back();
        }

        private void forwardButton_Click(object sender, EventArgs e)
        {
            navigator.Forward();
        }

        private void homeButton_Click(object sender, EventArgs e)
        {
            navigator.GoHome();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            navigator.CurrentIPage.OnTimer();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            timer.Stop();
            if (configManager == null)
                return;

            foreach (IPage page in navigator.Pages)
            {
                page.Dispose();
            }
            configManager.Close();
        }
    }
}
