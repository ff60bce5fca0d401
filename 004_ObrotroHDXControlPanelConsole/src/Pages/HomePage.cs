/*
 * Builds the home page as summaries of its child pages, followed by branch repeater and session
 * reliability summaries, with a More/Less toggle. On load it walks every page the navigator lists
 * and keeps those whose parent is this page and whose weight is below 100. Pages of weight zero or
 * less are shown at once, and the rest are held as hidden extras. While the page is attached, the
 * timer hook refreshes the child summaries and the branch repeater summary. Clicks on child
 * summary links are re-raised through this page's LinkClicked event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Console.Controls;
using Obrotro.HDX.ControlPanel.Console.Properties;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public partial class HomePage : Page
    {
        /// <summary>
        /// Every child-page summary in the order added; the timer refresh walks this list.
        /// </summary>
        private List<PageSummary> pageSummaries = new List<PageSummary>();
        /// <summary>
        /// Subset of pageSummaries whose page weight is above zero; these appear only after More is
        /// clicked.
        /// </summary>
        private List<PageSummary> hiddenSummaryItems = new List<PageSummary>();
        private BranchRepeaterSummary brSummary;
        private SessionReliabilitySummary srSummary;

        public HomePage()
        {
            InitializeComponent();
        }

        public override void Init(IPage parent, Navigator navigator, Obrotro.HDX.ControlPanel.Configuration.ConfigManager configManager)
        {
            base.Init(parent, navigator, configManager);
            
            pageLinkName = Resources.HOMEPAGE_LINKNAME;
            pageTitle = Resources.HOMEPAGE_TITLE;
            pageDescription = Resources.HOMEPAGE_DESCRIPTION;
        }

        private void HomePage_Load(object sender, EventArgs e)
        {
            // Add Summary - including hidden ones
            foreach (IPage p in this.navigator.Pages)
            {
                // Example: weights 0, 5 and 100 give a visible summary, a hidden extra and no
                // summary at all.
                if ((p.Parent == this) && (p.Weight < 100))  // only allow weights below 100
                {
                    PageSummary s = new PageSummary(p);
                    s.LinkClicked += new LinkLabelLinkClickedEventHandler(link_LinkClicked);
                    this.pageSummaries.Add(s);
                    this.summaryPanel.Controls.Add(s);
                    if (p.Weight > 0)
                    {
                        this.hiddenSummaryItems.Add(s);
                        s.Visible = false;
                    }
                }
            }

            // Add divider
            Divider div = new Divider();
            // Spans the full panel width to separate the page summaries from the fixed summaries
            // added below it.
            div.Width = this.summaryPanel.Width;
            div.Margin = new Padding(0, 0, 0, 10);
            this.summaryPanel.Controls.Add(div);

            // Add branch repeater summary
            this.brSummary = new BranchRepeaterSummary(this.configManager);
            this.summaryPanel.Controls.Add(this.brSummary);

            // Add Session Reliability summary
            this.srSummary = new SessionReliabilitySummary(this.configManager);
            this.summaryPanel.Controls.Add(this.srSummary);

            // Move less and more links to the bottom
            int index = this.summaryPanel.Controls.IndexOf(this.srSummary);
            this.summaryPanel.Controls.SetChildIndex(this.moreLink, index);
            this.summaryPanel.Controls.SetChildIndex(this.lessLink, index);

            // Hide session reliability stuff
            this.lessLink.Visible = false;
            this.srSummary.Visible = false;
        }

        private void link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // With no subscriber attached the click is simply dropped.
            if (LinkClicked != null)
                LinkClicked(sender, e);
        }

        public event LinkLabelLinkClickedEventHandler LinkClicked;

        protected override void OnTimerImpl()
        {
            if (this.Parent != null) // if on the home page
            {
                foreach (PageSummary s in this.pageSummaries)
                {
                    // Each child page's own timer hook runs before its summary is redrawn, so the
                    // summary reads fresh values; the session reliability summary is not refreshed
                    // here.
                    s.Page.OnTimer();
                    s.UpdateSummary();
                }
                this.brSummary.UpdateSummary();
            }
        }

        private void lessLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Reverses every visibility change made by the moreLink handler.
            this.lessLink.Visible = false;
            this.moreLink.Visible = true;
            this.srSummary.Visible = false;
            foreach (PageSummary s in this.hiddenSummaryItems)
            {
                s.Visible = false;
            }
        }

        private void moreLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.lessLink.Visible = true;
            this.moreLink.Visible = false;
            this.srSummary.Visible = true;
            foreach (PageSummary s in this.hiddenSummaryItems)
            {
                s.Visible = true;
            }
        }
    }
}
