using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.VC;

namespace Obrotro.HDX.ControlPanel.Console.Pages
{
  /// <summary>
  /// Base class of all monitor pages
  /// Defines content and actions of a page
  /// </summary>
  public class Page : UserControl, IPage
  {
    protected string pageName;
    protected string pageLinkName;
    protected string pageTitle;
    protected string pageDescription;
    protected IPage parent;
    protected Navigator navigator;
    protected ConfigManager configManager;
    protected Image icon;
    protected long weight;

    /// <summary>
    /// Defines static factory method to create pages
    /// </summary>
    /// <param name="name"></param>
    /// <param name="parent"></param>
    /// <param name="navigator"></param>
    /// <param name="configManager"></param>
    /// <returns></returns>
    public static IPage CreatePage(string name, IPage parent, Navigator navigator, ConfigManager configManager)
    {
      Trace.WriteLine("Creating page: " + name);
      try
      {
        System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

        // The type name is built from the namespace plus the given name, so name must be a class
        // name in this namespace. CreateInstance returns null for an unknown name, which fails in
        // Init and lands in the catch, so the caller gets null rather than an exception.
        Page newPage = (Page)thisExe.CreateInstance("Obrotro.HDX.ControlPanel.Console.Pages." + name);
        newPage.Init(parent, navigator, configManager);
        return newPage;
      }
      catch (Exception e)
      {
        // Any failure, including a bad cast when the type is not a Page, is only traced; callers
        // must handle a null page.
        Trace.WriteLine("Fail to create page " + name + ". " + e.Message);
        return null;
      }
    }


    /// <summary>
    /// Unlike CreatePage, this builds a NetworkPage directly from the supplied title, description
    /// and virtual channel instead of by type name.
    /// </summary>
    public static IPage CreateNetworkPage(string name, string title, string description, VirtualChannel vc, IPage parent, Navigator navigator, ConfigManager configManager)
    {
      Trace.WriteLine("Creating network page: " + name);
      try
      {
        System.Reflection.Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();

        // Init runs after construction, so the fields it sets are not yet available inside the
        // NetworkPage constructor.
        NetworkPage newPage = new NetworkPage(name, title, description, vc);
        newPage.Init(parent, navigator, configManager);
        return newPage;
      }
      catch (Exception e)
      {
        Trace.WriteLine("Fail to create network page " + name + ". " + e.Message);
        return null;
      }
    }

    /// <summary>
    /// Create called by CreatePage factory method
    /// </summary>
    /// <param name="parent">parent page</param>
    /// <param name="navigator">page navigator</param>
    /// <param name="controller">configuration controller</param>
    public virtual void Init(IPage parent, Navigator navigator, ConfigManager controller)
    {
      this.parent = parent;
      this.navigator = navigator;
      this.configManager = controller;
    }

    /// <summary>
    /// Parent page accessor
    /// </summary>
    IPage IPage.Parent
    {
      get
      {
        return parent;
      }
    }

    /// <summary>
    /// page weight accessor, for page sorting
    /// </summary>
    long IPage.Weight
    {
      get
      {
        return weight;
      }
    }

    /// <summary>
    /// Page name accessor
    /// </summary>
    public virtual string PageName
    {
      get
      {
        // Returns the full type name, not the pageName field, unless a subclass overrides it.
        return this.GetType().ToString();
      }
    }

    /// <summary>
    /// Page link name accessor
    /// </summary>
    string IPage.LinkName
    {
      get
      {
        return pageLinkName;
      }
    }

    /// <summary>
    /// Page title accessor
    /// </summary>
    string IPage.Title
    {
      get
      {
        return pageTitle;
      }
    }

    /// <summary>
    /// Page description accessor
    /// </summary>
    string IPage.Description
    {
      get
      {
        return pageDescription;
      }
    }

    /// <summary>
    /// Page icon accessor
    /// </summary>
    Image IPage.Icon
    {
      get
      {
        return icon;
      }
    }


    /// <summary>
    /// Created once per page and handed out by reference, so callers that change the list change
    /// the page's summary.
    /// </summary>
    protected List<string> summary = new List<string>();

    /// <summary>
    /// Page summary text accessor.
    /// </summary>
    List<string> IPage.Summary
    {
      get
      {
        return summary;
      }
    }

    /// <summary>
    /// Entry for page to update displayed data
    /// </summary>
    void IPage.OnTimer()
    {
      OnTimerImpl();
    }

    /// <summary>
    /// Entry for parent page to dispose child pages
    /// </summary>
    void IPage.Dispose()
    {
      DisposeImpl();
    }

    /// <summary>
    /// Entry for parent page to be notified for the page show up
    /// </summary>
    void IPage.OnShow()
    {
      OnShowImpl();
    }

    /// <summary>
    /// Provides the UI control for the page.
    /// </summary>
    Control IPage.Control
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Internal logic to handle entry OnTimer
    /// <see cref="IPage.OnTimer"/>
    /// </summary>
    protected virtual void OnTimerImpl()
    {
    }

    /// <summary>
    /// Internal logic to handle entry OnShow
    /// <see cref="IPage.OnShow"/>
    /// </summary>
    protected virtual void OnShowImpl()
    {
    }

    /// <summary>
    /// Update Y axis scale for system graph plot
    /// </summary>
    /// <param name="surface"></param>
    /// <param name="label"></param>
    protected void UpdateYAxisScale(NPlot.Windows.PlotSurface2D surface, string label)
    {
      // Thresholds are strict: a WorldMax of exactly 1000000 is still labelled Kbps, and exactly
      // 1000 is labelled bps.
      if (surface.YAxis1.WorldMax > 1000000)
      {
        surface.YAxis1.Label = string.Format("{0} (Mbps)", label);
        // Each comma placed right before the decimal point divides the shown value by 1000, so two
        // commas turn 2500000 into 2.5 under the Mbps label.
        surface.YAxis1.NumberFormat = "{0,4:#,#,,.##}";
      }
      else if (surface.YAxis1.WorldMax > 1000)
      {
        surface.YAxis1.Label = string.Format("{0} (Kbps)", label);
        // One scaling comma divides by 1000, so 2500 is shown as 2.5 under the Kbps label.
        surface.YAxis1.NumberFormat = "{0,4:#,#,.##}";
      }
      else
      {
        surface.YAxis1.Label = string.Format("{0} (bps)", label);
        surface.YAxis1.NumberFormat = "{0,4:#,.##}";
      }
    }

    /// <summary>
    /// Internal logic to handle entry Dispose
    /// <see cref="IPage.Dispose"/>
    /// </summary>
    protected virtual void DisposeImpl()
    {
    }

    protected void ClosePage(DialogResult res)
    {
      // Nothing is raised when no handler is attached.
      if (OnClosePage != null)
        OnClosePage(this, res);
    }

    public event ClosePage OnClosePage;
  }
}
