/*
 * When Excel has exactly one workbook open, and that workbook reports itself saved but has never
 * been written to disk, it is marked unsaved. The COM references taken along the way are released
 * afterwards.
 */
using System;
using System.Windows.Forms;
using System.IO;

using Microsoft.Office.Interop.Excel;

using ObroVik.AddIns.XL;

namespace ObroVik.AddIns.XLConsolidate
{
    class localHelper
    {
       
        public static void FixGhostWorkbookIssue()
        {
            Application2 app = adxExcelUtils.Application;
            Workbooks books = null;
            Workbook wb = null;
            try
            {
                books = app.Workbooks;
                if (books.Count == 1)
                {
                    wb = books[1];
                    // An empty Path means the workbook has no file yet. Only that case, together
                    // with Saved being true, clears the flag.
                    Boolean fix = wb.Saved && String.IsNullOrEmpty(wb.Path);
                    if (fix)
                        wb.Saved = false;
                }
            }
            finally
            {
                // Released in finally so the references are freed even if a COM call throws; wb is
                // still null here when the count was not one.
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(wb);
                wb = null;
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(books);
                books = null;
            }
        }
    }
}
