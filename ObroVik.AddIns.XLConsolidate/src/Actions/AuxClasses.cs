/*
 * Static Excel range helpers, plus two derived properties of RangeTable. GetColumnByName and
 * GetNestedRange find parts of a range, and DeleteAllWorkSheet trims a workbook down to one sheet.
 * ActivateRange and GetResizeRange select a range without its header row or left column. The
 * helpers release the intermediate COM objects they read and hand only their result to the caller.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate.Actions
{
    #region class ExcelHelper
    internal class ExcelHelper
    {
        /// <summary>
        /// Scans the columns left to right and returns the first one whose trimmed top cell matches
        /// name, ignoring case. An empty top cell is named by its R1C1 local address instead.
        /// Columns that do not match are released, the matching column is returned unreleased, and
        /// null is returned when nothing matches.
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Range GetColumnByName(Microsoft.Office.Interop.Excel.Range range, String name)
        {
            Microsoft.Office.Interop.Excel.Range result = null;
            if (range != null)
            {
                Microsoft.Office.Interop.Excel.Range columns = range.Columns;
                if (columns != null)
                {
                    for (Int32 i = 1; i <= columns.Count; i++)
                    {
                        Microsoft.Office.Interop.Excel.Range column = columns[i] as Microsoft.Office.Interop.Excel.Range;
                        if (column != null)
                        {
                            Microsoft.Office.Interop.Excel.Range cellFirst = column.Cells[1, 1] as Microsoft.Office.Interop.Excel.Range;
                            String colName = String.Empty;
                            if (cellFirst != null)
                            {
                                Object headerData = cellFirst.Value;
                                if (headerData != null)
                                    colName = headerData.ToString().Trim();
                                if (String.IsNullOrEmpty(colName))
                                {
                                    colName = cellFirst.get_AddressLocal(Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlR1C1, true, Type.Missing);
                                }
                                Marshal.ReleaseComObject(cellFirst);
                            }
                            if (!String.IsNullOrEmpty(colName) && colName.Equals(name, StringComparison.OrdinalIgnoreCase))
                            {
                                result = column;
                                break;
                            }
                            else
                            {
                                Marshal.ReleaseComObject(column);
                            }
                        }
                    }
                    Marshal.ReleaseComObject(columns);
                }
            }
            return result;
        }
        /// <summary>
        /// Row and column numbers are 1-based and relative to range, and Cells can index past its
        /// edges. Example: (2, 1, 5, 3) on a range starting at B2 gives B3:D6. The result is null
        /// if either corner cell cannot be read.
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Range GetNestedRange(Microsoft.Office.Interop.Excel.Range range, Int32 row1, Int32 col1, Int32 row2, Int32 col2)
        {
            Microsoft.Office.Interop.Excel.Range result = null;
            Microsoft.Office.Interop.Excel.Range c1 = range.Cells[row1, col1] as Microsoft.Office.Interop.Excel.Range;
            Microsoft.Office.Interop.Excel.Range c2 = range.Cells[row2, col2] as Microsoft.Office.Interop.Excel.Range;
            if (c1 != null && c2 != null)
            {
                result = range.get_Range(c1, c2);
            }
            if (c1 != null)
            {
                Marshal.ReleaseComObject(c1);
            }
            if (c2 != null)
            {
                Marshal.ReleaseComObject(c2);
            }
            return result;
        }
        /// <summary>
        /// Deletes the second sheet repeatedly until one sheet is left, so the first sheet
        /// survives. DisplayAlerts is off meanwhile so Excel does not ask to confirm each delete,
        /// and it is restored in finally.
        /// </summary>
        internal static void DeleteAllWorkSheet(Microsoft.Office.Interop.Excel._Application xlApp, Microsoft.Office.Interop.Excel.Workbook wb)
        {
            Boolean displayAlerts = xlApp.DisplayAlerts; xlApp.DisplayAlerts = false;
            try
            {
                Microsoft.Office.Interop.Excel.Sheets sheets = wb.Worksheets as Microsoft.Office.Interop.Excel.Sheets;
                if (sheets != null)
                {
                    while (sheets.Count > 1)
                    {
                        Microsoft.Office.Interop.Excel.Worksheet sheet = sheets[2] as Microsoft.Office.Interop.Excel.Worksheet;
                        if (sheet != null)
                        {
                            sheet.Delete();
                            Marshal.ReleaseComObject(sheet);
                        }
                    }
                    Marshal.ReleaseComObject(sheets);
                }
            }
            finally
            {
                xlApp.DisplayAlerts = displayAlerts;
            }
        }
        internal static void ActivateRange(Microsoft.Office.Interop.Excel.Range selection, Boolean useHeader)
        {
            ActivateRange(selection, useHeader, false);
        }
        /// <summary>
        /// The range's sheet is activated first because Select works only on the active sheet.
        /// </summary>
        internal static void ActivateRange(Microsoft.Office.Interop.Excel.Range selection, Boolean useHeader, Boolean useLeftColumn)
        {
            if (selection != null)
            {
                Microsoft.Office.Interop.Excel._Worksheet sheet = selection.Worksheet;
                if (sheet != null)
                {
                    sheet.Activate();
                    Marshal.ReleaseComObject(sheet);
                }
                if (useHeader || useLeftColumn)
                {
                    // The flags become offsets of 1 or 0: the header skips one row and the left
                    // column skips one column.
                    Int32 intLeft = useLeftColumn ? 1 : 0;
                    Int32 intTop = useHeader ? 1 : 0;
                    Microsoft.Office.Interop.Excel.Range tempRange = GetResizeRange(selection, intLeft, intTop);
                    if (tempRange != null)
                    {
                        tempRange.Select();
                        Marshal.ReleaseComObject(tempRange);
                    }
                }
                else
                    selection.Select();
            }
        }
        /// <summary>
        /// Shrinks the range by top rows and shifts it down by the same amount, giving the part
        /// below the skipped edge. Example: A1:D10 with top 1 and left 0 gives A2:D10, because rows
        /// 10 - 1 = 9, the resize gives A1:D9 and the offset gives A2:D10.
        /// </summary>
        internal static Microsoft.Office.Interop.Excel.Range GetResizeRange(Microsoft.Office.Interop.Excel.Range range, Int32 left, Int32 top)
        {
            Int32 rowCount = 0;
            Int32 colCount = 0;
            Microsoft.Office.Interop.Excel.Range result = null;
            if (top != 0)
            {
                Microsoft.Office.Interop.Excel.Range rows = range.Rows;
                if (rows != null)
                {
                    rowCount = rows.Count - top;
                    // When the range has no more rows than top, the count becomes rows.Count - 1.
                    // A one-row range gives 0, which is passed below as Missing, so the height
                    // stays at one row and is then shifted down.
                    if (rows.Count <= top) rowCount = rows.Count - 1;
                    Marshal.ReleaseComObject(rows);
                }
            }
            if (left != 0)
            {
                Microsoft.Office.Interop.Excel.Range cols = range.Columns;
                if (cols != null)
                {
                    colCount = cols.Count - left;
                    if (cols.Count <= colCount) colCount = cols.Count - 1;
                    Marshal.ReleaseComObject(cols);
                }
            }
            // A zero count is passed as Missing, so Excel keeps that dimension unchanged.
            Microsoft.Office.Interop.Excel.Range resized = range.get_Resize(rowCount != 0 ? rowCount : Type.Missing,
                colCount != 0 ? colCount : Type.Missing);
            if (resized != null)
            {
                result = resized.get_Offset(top != 0 ? top : Type.Missing, left != 0 ? left : Type.Missing);
                Marshal.ReleaseComObject(resized);
            }
            return result;
        }
    }
    #endregion

    #region class RangeTable
    [ComVisible(false)]
    public partial class RangeTable
    {
        /// <summary>
        /// A table has a header row or a data body exactly when that range is not null.
        /// </summary>
        public bool HasHeaderRowRange { get { return !(HeaderRowRange == null); } }
        public bool HasDataBodyRange { get { return !(DataBodyRange == null); } }
    }
    #endregion
}
