using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// The bar at the foot of a wizard: holds the form's buttons and, on its left, the help link
  /// (also reached with F1), which asks the form for the page to open.
  /// </summary>
  [ToolboxItem(false)]
  public class BottomPanel : Panel
  {
    private readonly LinkLabel helpLink = new LinkLabel();
    private bool showBarMenu = true;
    private bool showHelpButton = true;

    public BottomPanel()
    {
      helpLink.AutoSize = true;
      helpLink.Font = ObroVik.AddIns.AdxControls.AdxStyle.Font;
      helpLink.Text = "Help";
      helpLink.Location = new Point(18, 18);
      helpLink.LinkClicked += (s, e) => showHelp(HelpActionSource.HelpButton);
      Controls.Add(helpLink);
    }

    public event EventHandler<HelpLinkNeededEventArgs> AdxHelpLinkNeeded;
    public event EventHandler<AdxAddinNameNeededEventArgs> AdxAddinNameNeeded;

    public int AdditionalLeftIndent { get; set; }
    public bool AutoCheckThreatInfo { get; set; }
    public bool NeverShowActivateButton { get; set; }
    public bool ShowAboutButton { get; set; }
    public bool ShowActivateButton { get; set; }
    public bool ShowCollectionHelp { get; set; }
    public bool ShowHomeButton { get; set; }
    public bool ShowLogoButton { get; set; }
    public bool ShowNoticeButton { get; set; }
    public bool ShowOptionsButton { get; set; }
    public bool ShowSupportButton { get; set; }
    /// <summary>
    /// The licence description the bar's licence buttons would read (none of them is shown here).
    /// </summary>
    public ObroVik.AddIns.Common.AdxThreadInfoProperties ThreadInfoProperties { get; set; }

    public bool ShowBarMenu
    {
      get { return showBarMenu; }
      set { showBarMenu = value; helpLink.Visible = showBarMenu && showHelpButton; }
    }

    public bool ShowHelpButton
    {
      get { return showHelpButton; }
      set { showHelpButton = value; helpLink.Visible = showBarMenu && showHelpButton; }
    }

    /// <summary>
    /// The help link names the add-in, as the form's AdxAddinNameNeeded handler gives it.
    /// </summary>
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      var e = new AdxAddinNameNeededEventArgs();
      if (AdxAddinNameNeeded != null) AdxAddinNameNeeded(this, e);
      if (!string.IsNullOrEmpty(e.AddinName)) helpLink.Text = e.AddinName + " help";
    }

    public void RaiseF1Click()
    {
      showHelp(HelpActionSource.F1);
    }

    private void showHelp(HelpActionSource source)
    {
      var e = new HelpLinkNeededEventArgs(source);
      if (AdxHelpLinkNeeded != null) AdxHelpLinkNeeded(this, e);
      if (string.IsNullOrEmpty(e.Link)) return;
      try
      {
        System.Diagnostics.Process.Start(e.Link);
      }
      catch (Exception)
      {
        // No browser to open the page with: the request is dropped.
      }
    }
  }
}
