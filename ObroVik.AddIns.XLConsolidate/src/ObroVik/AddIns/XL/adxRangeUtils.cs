using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XL
{
    [ComVisible(false)]
    public static class adxRangeUtils
    {
        /// <summary>
        /// A block of cells by its first and last row and column.
        /// </summary>
        public struct TExcelRangePos
        {
            public int Row1, Column1, Row2, Column2;

            public TExcelRangePos(int row1, int column1, int row2, int column2)
            {
                Row1 = row1; Column1 = column1; Row2 = row2; Column2 = column2;
            }
        }

        /// <summary>
        /// Activates the range's workbook and sheet, then selects the range.
        /// </summary>
        public static void RangeSelect(Range range)
        {
            _Worksheet sheet = range.Worksheet;
            _Workbook book = sheet.Parent as _Workbook;
            if (book != null)
                book.Activate();
            sheet.Activate();
            range.Select();
        }

        /// <summary>
        /// Finds the range an address in the host's reference style names: "A1", "Sheet1!A1",
        /// "'[Book1.xlsx]My sheet'!$A$1:$B$2", or a full path in the brackets. Without a book the
        /// active workbook is meant, without a sheet the active sheet. An address that names no
        /// range throws EAdxExcelUtilsException with ErrorCode 3.
        /// </summary>
        public static Range RangeByAddressLocal(string address)
        {
            try
            {
                string text = address.Trim();
                int bang = text.LastIndexOf('!');
                if (bang < 0)
                    return adxWorksheetUtils.RangeByAddressLocal((Worksheet)adxExcelUtils.Application.ActiveSheet, text);

                string prefix = text.Substring(0, bang);
                if (prefix.EndsWith("'"))
                {
                    // A quoted name starts at the last "'[" (an address may follow another one), else at the start.
                    int quote = Math.Max(prefix.LastIndexOf("'["), 0);
                    prefix = prefix.Substring(quote + 1, prefix.Length - quote - 2).Replace("''", "'");
                }
                else
                    prefix = prefix.Substring(prefix.LastIndexOf('!') + 1);

                Workbook book = adxExcelUtils.Application.ActiveWorkbook;
                int open = prefix.IndexOf('['), close = prefix.LastIndexOf(']');
                if (open >= 0 && close > open)
                {
                    book = FindWorkbook(prefix.Substring(0, open) + prefix.Substring(open + 1, close - open - 1));
                    prefix = prefix.Substring(close + 1);
                }
                return adxWorksheetUtils.RangeByAddressLocal((Worksheet)book.Worksheets[prefix], text.Substring(bang + 1));
            }
            catch (Exception ex)
            {
                throw new EAdxExcelUtilsException(EAdxExcelUtilsException.InvalidRangeAddress,
                    string.Format("'{0}' is not a valid range address: {1}", address, ex.Message));
            }
        }

        /// <summary>
        /// An open workbook by its full name or its file name.
        /// </summary>
        private static Workbook FindWorkbook(string name)
        {
            Workbooks books = adxExcelUtils.Application.Workbooks;
            for (int i = 1; i <= books.Count; i++)
            {
                Workbook book = books[i];
                if (string.Equals(book.FullName, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(book.Name, Path.GetFileName(name), StringComparison.OrdinalIgnoreCase))
                    return book;
            }
            throw new ArgumentException("No open workbook is named " + name);
        }

        /// <summary>
        /// True when no cell of the range holds a value; only the part inside the used range is read.
        /// </summary>
        public static bool IsEmptyValuesRange(Range range)
        {
            Areas areas = range.Areas;
            for (int i = 1; i <= areas.Count; i++)
            {
                if (DataBounds(areas[i]) != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The smallest block of the area that holds all its values, or null when it holds none.
        /// </summary>
        internal static Range DataBounds(Range area)
        {
            Worksheet sheet = area.Worksheet;
            Range data = sheet.Application.Intersect(area, sheet.UsedRange);
            if (data == null)
                return null;
            object value = data.get_Value(Type.Missing);
            object[,] values = value as object[,];
            if (values == null)
                return IsBlank(value) ? null : data;

            int lb0 = values.GetLowerBound(0), lb1 = values.GetLowerBound(1);
            int top = int.MaxValue, bottom = -1, left = int.MaxValue, right = -1;
            for (int r = lb0; r <= values.GetUpperBound(0); r++)
                for (int c = lb1; c <= values.GetUpperBound(1); c++)
                {
                    if (IsBlank(values[r, c]))
                        continue;
                    top = Math.Min(top, r); bottom = Math.Max(bottom, r);
                    left = Math.Min(left, c); right = Math.Max(right, c);
                }
            if (bottom < 0)
                return null;
            return sheet.Range[data.Cells[top - lb0 + 1, left - lb1 + 1], data.Cells[bottom - lb0 + 1, right - lb1 + 1]];
        }

        private static bool IsBlank(object value)
        {
            return value == null || (value is string && ((string)value).Length == 0);
        }

        /// <summary>
        /// The R1C1 address of the range, relative to relativeTo's first cell where a part is not absolute.
        /// </summary>
        public static string AddressR1C1(Range range, bool rowAbsolute, bool columnAbsolute, bool external, Range relativeTo = null)
        {
            return range.get_Address(rowAbsolute, columnAbsolute, XlReferenceStyle.xlR1C1, external, (object)relativeTo ?? Type.Missing);
        }

        public static void set_FormulaR1C1(Range range, string formula)
        {
            range.FormulaR1C1 = formula;
        }
    }

    [ComVisible(false)]
    public static class adxWorksheetUtils
    {
        public static bool IsWorksheet(object sheet)
        {
            return sheet is _Worksheet;
        }

        /// <summary>
        /// Activates a workbook or a worksheet.
        /// </summary>
        public static void Activate(object workbookOrSheet)
        {
            if (workbookOrSheet is _Workbook)
                ((_Workbook)workbookOrSheet).Activate();
            else if (workbookOrSheet is _Worksheet)
                ((_Worksheet)workbookOrSheet).Activate();
        }

        /// <summary>
        /// The range of the sheet at an address without book or sheet, in the host's reference style.
        /// </summary>
        public static Range RangeByAddressLocal(Worksheet sheet, string address)
        {
            Application2 app = adxExcelUtils.Application;
            return sheet.Range[app.ConvertFormulaLocal(address, app.ReferenceStyle, XlReferenceStyle.xlA1)];
        }

        /// <summary>
        /// Excel keeps the options of the last search for the user's next one; a search with the
        /// default options puts them back. A host without Find keeps no options.
        /// </summary>
        public static void ResetFindOptions(Worksheet sheet)
        {
            if (sheet == null)
                return;
            try
            {
                // What "", LookIn xlFormulas, LookAt xlPart, SearchOrder xlByRows, xlNext, no case match.
                adxExcelUtils.InvokeMethod(sheet.Cells, "Find", string.Empty, Type.Missing, -4123, 2, 1, 1, false);
            }
            catch (MissingMethodException)
            {
            }
        }
    }

    /// <summary>
    /// The helpers above as extension methods, as the add-in calls them.
    /// </summary>
    [ComVisible(false)]
    public static class XLExtensions
    {
        public static Range RangeByAddressLocal(this string address) => adxRangeUtils.RangeByAddressLocal(address);
        public static string GetLocalAddress(this Range range, bool external) => range.get_AddressLocal(true, true, adxExcelUtils.Application.ReferenceStyle, external);
        public static Range RangeByPos(this Worksheet sheet, adxRangeUtils.TExcelRangePos pos) => sheet.Range[sheet.Cells[pos.Row1, pos.Column1], sheet.Cells[pos.Row2, pos.Column2]];
        public static int RowsCount(this Worksheet sheet) => sheet.Rows.Count;
        public static int ColumnsCount(this Worksheet sheet) => sheet.Columns.Count;
        public static bool IsEmptyValuesRange(this Range range) => adxRangeUtils.IsEmptyValuesRange(range);
        public static bool RangeHasData(this Range range) => !adxRangeUtils.IsEmptyValuesRange(range);
        public static bool IsSingleCellRange(this Range range) => range.Rows.Count == 1 && range.Columns.Count == 1;
        public static void RangeSelect(this Range range) => adxRangeUtils.RangeSelect(range);
        public static Range RangeOffset(this Range range, int rows, int columns) => range.Offset[rows, columns];
        public static bool HasListObject(this Range range) => range.ListObject != null;
        public static object GetListObject(this Range range) => range.ListObject;

        // A list object is read late-bound, as the callers hold it as an object.
        public static bool HasHeaderRow(this object listObject) => (bool)adxExcelUtils.GetProperty(listObject, "ShowHeaders");
        public static Range Get_HeaderRowRange(this object listObject) => adxExcelUtils.GetProperty(listObject, "HeaderRowRange") as Range;
        public static Range Get_DataBodyRange(this object listObject) => adxExcelUtils.GetProperty(listObject, "DataBodyRange") as Range;
        public static int GetListRowsCount(this object listObject) => (int)adxExcelUtils.GetProperty(adxExcelUtils.GetProperty(listObject, "ListRows"), "Count");
        public static void ReleaseComObject(this object obj) => ObroVik.AddIns.Common.adxUtils.ReleaseComObject(obj);
    }
}
