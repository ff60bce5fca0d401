/*
 * Declares the page-close and list-box update callback delegates for the pages namespace.
 */
using System;
using System.Windows.Forms;
using Obrotro.HDX.ControlPanel.Configuration;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
    public delegate void ClosePage(IPage currentPage, DialogResult result);
    public delegate void updateListBoxDelegate();
}
