using System;
using ObroVik.AddIns.XLConsolidate;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One Excel stand-in with the add-in loaded into it, as the host loads it; each test starts
    /// from no open workbook.
    /// </summary>
    static class Harness
    {
        static Excel.Application excel;
        internal static AddinModule Module;

        internal static Excel.Application Excel
        {
            get
            {
                if (excel == null)
                {
                    excel = new Excel.Application();
                    Module = new AddinModule(excel);
                    Module.RaiseAddinInitialize();
                }
                while (excel.Workbooks.Count > 0) excel.Workbooks[1].Close(false);
                return excel;
            }
        }

        /// <summary>A new workbook whose sheets hold the given rows, sheet by sheet.</summary>
        internal static Excel.Workbook Book(params object[][][] sheets)
        {
            Excel.Workbook book = (Excel.Workbook)excel.Workbooks.Add();
            while (book.Sheets.Count < sheets.Length) book.Sheets.Add(After: book.Sheets[book.Sheets.Count]);
            for (int s = 0; s < sheets.Length; s++)
                Fill((Excel.Worksheet)book.Sheets[s + 1], sheets[s]);
            return book;
        }

        internal static void Fill(Excel.Worksheet sheet, object[][] rows)
        {
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ((Excel.Range)sheet.Cells[r + 1, c + 1]).Value = rows[r][c];
        }

        internal static object[][] Rows(params object[][] rows) { return rows; }

        /// <summary>The used range's values as rows of text, for compact assertions.</summary>
        internal static string Text(Excel.Worksheet sheet)
        {
            object[,] values = sheet.UsedRange.get_Value(Type.Missing) as object[,];
            var lines = new System.Collections.Generic.List<string>();
            for (int r = values.GetLowerBound(0); r <= values.GetUpperBound(0); r++)
            {
                var cells = new System.Collections.Generic.List<string>();
                for (int c = values.GetLowerBound(1); c <= values.GetUpperBound(1); c++)
                    cells.Add(Convert.ToString(values[r, c], System.Globalization.CultureInfo.InvariantCulture));
                lines.Add(string.Join(",", cells));
            }
            return string.Join("|", lines);
        }
    }
}
