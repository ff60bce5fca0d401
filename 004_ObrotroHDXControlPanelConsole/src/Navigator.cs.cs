using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Console.Properties;


namespace Obrotro.HDX.ControlPanel.Console
{
    /// <summary>
    /// Browser-style history. The top of `history` is the current page, and `forwardHistory` holds
    /// pages that were backed out of.
    /// </summary>
    public class Navigator : INavigator
    {
        /// <summary>
        /// Basically we maintain a history stack in which every page is pushed in the order they were visited.
        /// </summary>
        private Stack<IPage> history;

        /// <summary>
        /// Forward history is used to manage the forward and backword journey in the history stack.
        /// </summary>
        private Stack<IPage> forwardHistory;

        /// <summary>
        /// Mapping between page name and instance
        /// </summary>
        private Dictionary<string, IPage> pages;

        /// <summary>
        /// The home page
        /// </summary>
        private IPage homePage;

        public Navigator()
        {
            history = new Stack<IPage>();
            forwardHistory = new Stack<IPage>();
            pages = new Dictionary<string, IPage>();
        }

        public void AddPage(IPage page)
        {
            // The first page added becomes home until HomePage is set.
            if (pages.Count == 0)
            {
                homePage = page;
            }

            // Page names must be unique, because Add throws on a duplicate.
            pages.Add(page.PageName, page);
        }

        /// <summary>
        /// Returns the current page.
        /// </summary>
        public IPage CurrentIPage
        {
            get
            {
                if (history.Count == 0)
                    return null;
                else
                    return history.Peek();
            }
        }

        public string CurrentPage
        {
            get
            {
                if (history.Count == 0)
                    return null;
                else
                    return history.Peek().PageName;
            }
            set
            {
                try
                {
                    IPage page;
                    // setting the current URL is equivalent of navigating to some arbitrary location
                    // set by typing the URL in the browser window. We handle it by pushing this page
                    // in the history stack and raising the change event.
                    if (value != null)
                        page = pages[value];
                    else
                        page = homePage;

                    // Going to a page ends the forward history, as in a browser.
                    forwardHistory.Clear();
                    history.Push(page);

                    if (Navigate != null)
                        Navigate(page);
                }
                catch (KeyNotFoundException)
                {
                    MessageBox.Show(String.Format(Resources.PAGE_DOESNOT_EXIST, value),
                        Resources.APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // error navigate to home page
                    history.Push(homePage);
                    if (Navigate != null)
                        Navigate(homePage);
                }
            }
        }

        /// <summary>
        /// Fired when navigation occurs e.g back/forward etc.
        /// </summary>
        public event Navigate Navigate;

        /// <summary>
        /// Returns the default home page. This should be used when this property is not set and some navigation
        /// operation occurs.
        /// </summary>
        public IPage HomePage
        {
            get
            {
                return homePage;
            }
            set
            {
                // The page is looked up by name, so it must already be registered. A page that was
                // never added throws.
                homePage = pages[value.PageName];
            }
        }

        /// <summary>
        /// Returns true when there is a page in the backward history
        /// </summary>
        public bool CanBack
        {
            get
            {
                // The current page is always the top entry, so going back needs at least two
                // entries.
                return history.Count > 1;
            }
        }

        /// <summary>
        /// Returns true when there is a page in the forward history
        /// </summary>
        public bool CanForward
        {
            get
            {
                return forwardHistory.Count > 0;
            }
        }

        /// <summary>
        /// Go back
        /// </summary>
        public void Back()
        {
            // The caller must check CanBack. If only one entry remains, Peek on the emptied stack
            // throws.
            IPage oldPage = history.Pop();
            forwardHistory.Push(oldPage);

            if (Navigate != null)
                Navigate(history.Peek());
        }

        /// <summary>
        /// Go forward
        /// </summary>
        public void Forward()
        {
            // The caller must check CanForward, because Pop on an empty stack throws.
            IPage page = forwardHistory.Pop();
            history.Push(page);

            if (Navigate != null)
                Navigate(page);
        }

        /// <summary>
        /// G to default home page
        /// </summary>
        public void GoHome()
        {
            // Going home is a normal push that ends the forward history. It does not clear history,
            // so Back returns to the page shown before.
            forwardHistory.Clear();
            history.Push(homePage);

            if (Navigate != null)
                Navigate(homePage);
        }

        public IPage[] Pages
        {
            get
            {
                return pages.Values.ToArray<IPage>();
            }
        }

    }
}
