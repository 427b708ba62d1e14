/*
 * Checks how sheet names are cleaned, cut to length and made unique, and how column names are read
 * from a header row. Sheet names are handled by pure string rules, while column names are read
 * from a live worksheet range with one hidden column.
 */
using System.Collections.Generic;
using ObroVik.AddIns.XLConsolidate;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Tests
{
    public class RuleTests
    {
        [Fact]
        public void SheetNamesAreMadeValidShortAndUnique()
        {
            // Each of '/', ':', '[' and ']' becomes '_', one character for one.
            Assert.Equal("Q1_Q2__x_", Utils.MakeValidSheetName("Q1/Q2:[x]", '_'));
            // Forty characters are cut to Excel's 31-character limit.
            Assert.Equal(31, Utils.MakeValidSheetName(new string('a', 40), '_').Length);
            var taken = new Dictionary<string, SheetInfo> { { "Data", null }, { "Data~2", null } };
            // "Data" and "Data~2" are taken, so numbering goes on to 3.
            Assert.Equal("Data~3", Utils.MakeUniqueSheetName("Data", taken, "~{0}"));
            Assert.Equal("Other", Utils.MakeUniqueSheetName("Other", taken, "~{0}"));
            taken.Add(new string('b', 31), null);
            // The "~2" suffix needs two characters, so the base is cut to 29 to stay within 31.
            Assert.Equal(new string('b', 29) + "~2", Utils.MakeUniqueSheetName(new string('b', 31), taken, "~{0}"));
        }

        [Fact]
        public void ColumnNamesComeFromTheVisibleHeaderWithDuplicatesNumbered()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook book = Harness.Book(Harness.Rows(
                new object[] { "Name", "Total", "Hidden", "Total", null },
                new object[] { "Ann", 1, 2, 3, 4 }));
            Excel.Worksheet sheet = (Excel.Worksheet)book.Sheets[1];
            ((Excel.Range)sheet.Columns[3]).Hidden = true;
            var columns = new List<ColumnInfo>();
            SheetInfo.FillColumnNames(columns, sheet.get_Range("A1", "E2"));
            // Hidden column C is skipped, the second "Total" gets " (1)", and the blank header E
            // gives "".
            Assert.Equal(new[] { "Name", "Total", "Total (1)", "" }, columns.ConvertAll(c => c.ColumnName).ToArray());
            Assert.Equal("Ann", columns[0].FirstRowValue);
            Assert.False(columns[3].HaveColumnName);
            Assert.Equal("[" + book.Name + "]Sheet1!C5", columns[3].ToString());
        }
    }
}
