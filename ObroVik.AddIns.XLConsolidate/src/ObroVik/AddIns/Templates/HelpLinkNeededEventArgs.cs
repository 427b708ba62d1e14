using System;

namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// Where a help request came from: the bar's help link, the F1 key, or the product-wide link.
  /// </summary>
  public enum HelpActionSource { HelpButton, F1, CommonLink }

  /// <summary>
  /// Asks the form for the help page to open; the handler sets Link.
  /// </summary>
  public class HelpLinkNeededEventArgs : EventArgs
  {
    public HelpLinkNeededEventArgs(HelpActionSource source) { Source = source; }
    public HelpActionSource Source { get; private set; }
    public string Link { get; set; }
  }

  /// <summary>
  /// Asks the form for the add-in name shown by the bottom bar; the handler sets AddinName.
  /// </summary>
  public class AdxAddinNameNeededEventArgs : EventArgs
  {
    public string AddinName { get; set; }
  }
}
