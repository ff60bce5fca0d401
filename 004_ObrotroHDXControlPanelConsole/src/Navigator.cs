/*
 * Declares the navigation contracts: callbacks for page changes and page closes, an INavigator
 * with back/forward history and a home page, and the IPage members that let a page be listed,
 * shown, refreshed on a timer and disposed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Obrotro.HDX.ControlPanel.Console
{
    public delegate void Navigate(IPage currentPage);
    public delegate void ClosePage(IPage currentPage, DialogResult result);

    interface INavigator
    {
        void AddPage(IPage page);
        /// <summary>
        /// Pages are selected by string, as with the "TypeName:Suffix" values the pages assign to
        /// this property.
        /// </summary>
        string CurrentPage { get; set; }
        IPage HomePage { get; set; }
        bool CanBack { get; }
        bool CanForward { get; }
        void Back();
        void Forward();
        void GoHome();
    }

    /// <summary>
    /// Implementing IPage, then can be used in Navigator.
    /// </summary>
    public interface IPage
    {
        IPage Parent { get; }
        long Weight { get; }
        string PageName { get; }
        string LinkName { get; }
        string Title { get; }
        string Description { get; }
        Control Control { get; }
        Image Icon { get; }
        List<string> Summary { get; }
        void OnTimer();
        void OnShow();
        void Dispose();
    }

}
