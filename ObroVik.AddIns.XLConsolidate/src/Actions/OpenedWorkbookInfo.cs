using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.Common.XL;

namespace ObroVik.AddIns.XLConsolidate.Actions {
  [System.Runtime.InteropServices.ComVisible(false)]
  internal class OpenedWorkbookInfo : WorkbookInfo {
    /// <summary>
    /// Wraps a workbook that is already open in Excel, taking FullName from the live Book.
    /// The wrapped workbook's FullName is copied once here and does not follow a later Save As.
    /// </summary>
    public OpenedWorkbookInfo(Microsoft.Office.Interop.Excel.Workbook book) : base(false) {
      Book = book;
      FullName = Book.FullName;
    }
  }
}
