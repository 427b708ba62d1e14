using System;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XL
{
  /// <summary>
  /// Asks the user for a range in Excel (Excel's range input box) and, when AutoExpandRange is
  /// set, grows a single picked cell to the table around it.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class SelectRangeDialog
  {
    private Range selectedRange;

    public bool AutoExpandRange { get; set; }
    /// <summary>Expand a picked range of several cells too, not only a single cell.</summary>
    public bool ForceExpandRange { get; set; }
    public bool ExcludeBoundingBlankCells { get; set; }
    /// <summary>Leave out the first row of a table found by expanding.</summary>
    public bool ExcludeHeaderRow { get; set; }
    public bool ExcludeFilteredHeader { get; set; }
    /// <summary>Move the active form out of sight while the user picks the range.</summary>
    public bool HideActiveForm { get; set; }
    public bool IncludeListObjectHeaderRow { get; set; }
    public string Prompt { get; set; }
    public string Title { get; set; }

    /// <summary>
    /// Shows the input box preset to editRange (when given). OK means a range was picked; read it
    /// with GetSelectedRange.
    /// </summary>
    public DialogResult ShowDialog(Range editRange)
    {
      selectedRange = null;
      Form form = HideActiveForm ? Form.ActiveForm : null;
      Point location = form != null ? form.Location : Point.Empty;
      if (form != null) form.Location = new Point(-32000, -32000);
      object picked;
      try
      {
        object preset = editRange != null ? (object)editRange.get_Address(true, true, XlReferenceStyle.xlA1, true, Type.Missing) : Type.Missing;
        picked = adxExcelUtils.Application.excelApp.InputBox(Prompt ?? string.Empty, Title ?? string.Empty, preset,
          Type.Missing, Type.Missing, Type.Missing, Type.Missing, 8);
      }
      finally
      {
        if (form != null) form.Location = location;
      }
      Range range = picked as Range;
      if (range == null) return DialogResult.Cancel;

      if (AutoExpandRange && (ForceExpandRange || range.Count == 1))
      {
        Range table = ExcelAutoSelect.GetTableRange(range);
        if (table != null)
        {
          adxUtils.ReleaseComObject(range);
          range = table;
          int rows = range.Rows.Count;
          if (ExcludeHeaderRow && rows > 1)
          {
            Range body = range.get_Offset(1, 0).get_Resize(rows - 1, range.Columns.Count);
            adxUtils.ReleaseComObject(range);
            range = body;
          }
        }
      }
      selectedRange = range;
      return DialogResult.OK;
    }

    /// <summary>
    /// The range picked by the last ShowDialog; the caller owns (and releases) it.
    /// </summary>
    public Range GetSelectedRange()
    {
      Range range = selectedRange;
      selectedRange = null;
      return range;
    }
  }
}
