namespace ObroVik.AddIns.Templates
{
  /// <summary>
  /// How a range is picked and expanded: which areas, sheets and books are allowed, whether a
  /// single cell grows to its table, and the texts of the range dialog.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SelectRangeOptions
  {
    public bool AutoExpand { get; set; }
    public bool AutoDetectHeader { get; set; }
    public bool AllowMultiareas { get; set; }
    public bool OnlyCurrentSheet { get; set; }
    public bool OnlyCurrentWorkbook { get; set; }
    public bool SelectionChangeEventEnabled { get; set; }
    public string RangeDialogText { get; set; }
    public string RangeDialogTitle { get; set; }
  }
}
