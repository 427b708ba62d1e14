/*
 * Gets sheet names from a workbook file by opening it in the running Excel Application. The open
 * workbook is passed to WorkbookSheetNamesReader, and the file is then closed without saving.
 */
using System;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XL;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.Common.XL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class XLSFileSheetNamesReader
    {
        public static string[] GetWorksheetNames(string fileName, bool visibleOnly)
        {
            string[] ret = null;
            Workbooks workbooks = null;
            Workbook wb = null;
            // Screen updating is switched off so the briefly opened workbook is not drawn; the
            // earlier setting is restored in finally.
            bool screenUpdating = adxExcelUtils.Application.ScreenUpdating;
            adxExcelUtils.Application.ScreenUpdating = false;
            try
            {
                workbooks = adxExcelUtils.Application.Workbooks;
                // Arguments are passed positionally in Workbooks.Open parameter order; the
                // workbook opened here is closed and released once its names are read.
                wb = (Workbook)adxExcelUtils.InvokeMethod(workbooks, "Open", fileName, false, true, System.Type.Missing, System.Type.Missing, System.Type.Missing, true, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, false);
                ret = WorkbookSheetNamesReader.GetWorksheetNames(wb, visibleOnly);
            }
            finally
            {
                // Cleanup runs even if Open or the read throws. When Open fails, wb stays null, so
                // Close is skipped and the exception propagates.
                if (wb != null)
                    wb.Close(false);
                adxExcelUtils.Application.ScreenUpdating = screenUpdating;
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(wb);
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(workbooks);
            }

            return ret;
        }
    }
}
