/*
 * Lists a workbook's worksheet names through the Excel object model, in collection order. When
 * visibleOnly is set, only sheets whose Visible is xlSheetVisible are kept, so hidden and very
 * hidden sheets are skipped.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.Common.XL;

namespace ObroVik.AddIns.Common.XL
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class WorkbookSheetNamesReader
	{
		public static string[] GetWorksheetNames(Microsoft.Office.Interop.Excel.Workbook wb, bool visibleOnly)
		{
            List<string> ret = new List<string>();

            Microsoft.Office.Interop.Excel.Sheets worksheets = wb.Worksheets;
            // Excel collections are 1-based, so the loop runs from 1 through Count.
            for (int i = 1; i <= worksheets.Count; i++)
            {
                Worksheet ws = (Worksheet)worksheets[i];

                if (!visibleOnly || (visibleOnly && ws.Visible == XlSheetVisibility.xlSheetVisible))
                {
                    ret.Add(ws.Name);
                }

                // Each sheet's COM reference is released as soon as its name has been read.
                ObroVik.AddIns.Common.adxUtils.ReleaseComObject(ws);
                ws = null;
            }
            ObroVik.AddIns.Common.adxUtils.ReleaseComObject(worksheets);
            worksheets = null;

            return ret.ToArray();
		}
	}
}
