using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.XLConsolidate;

namespace ObroVik.AddIns.XLConsolidate.Actions
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    internal class OpenedWorkbookInfo : WorkbookInfo
    {
        /// <summary>
        /// The wrapped workbook's FullName is copied once here and does not follow a later Save As.
        /// </summary>
        public OpenedWorkbookInfo(Workbook book)
            : base(false)
        {
            this.Book = book;
            this.FullName = this.Book.FullName;
        }
    }
}
