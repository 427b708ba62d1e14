using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XL
{
    /// <summary>
    /// Finds the table a user means by a range or by the selection.
    /// </summary>
    [ComVisible(false)]
    public static class ExcelAutoSelect
    {
        /// <summary>
        /// The table around a single cell (its current region), or the range itself for a block;
        /// either way without its blank bounding rows and columns. Of several areas the first is
        /// taken. A range without values gives its first cell.
        /// </summary>
        public static Range GetTableRange(Range range)
        {
            if (range == null)
                return null;
            Range area = range.Areas[1];
            if (area.Rows.Count == 1 && area.Columns.Count == 1)
                area = area.CurrentRegion;
            return adxRangeUtils.DataBounds(area) ?? area.Cells[1, 1] as Range;
        }

        /// <summary>
        /// The table around the selection of the application.
        /// </summary>
        public static Range GetTableRange(_Application app)
        {
            return GetTableRange(app.Selection as Range);
        }
    }

    [ComVisible(false)]
    public static class CellValue
    {
        /// <summary>
        /// The value of a cell, or a 1-based two-dimensional array for a block.
        /// </summary>
        public static object GetValue(Range range)
        {
            return range.get_Value(Type.Missing);
        }
    }
}
