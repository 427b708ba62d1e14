/*
 * Runs the CopySeveral wizard in each of its four ways: all sheets to one sheet, one sheet per
 * book, sheets grouped by name, or all sheets into one book. Each test then checks the values,
 * formulas, formats and sheet names of the result. ToOptions goes from the type tab through the
 * sheet tree, checking every sheet, and stops on the options tab. Run sets every option, ends the
 * wizard and runs the job through Harness.Run. Next fails the test if any message appears, then
 * lets posted work run, so each step sees a settled tab. Each test reads Harness.Excel before
 * making books, since that getter closes every open workbook.
 */
using System.Linq;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Tests
{
    public class CopySheetsTests
    {
        /// <summary>
        /// Gathers one row's cells, so a sheet's rows read as a list of R(...) inside Harness.Rows.
        /// </summary>
        static object[] R(params object[] cells) { return cells; }

        /// <summary>The wizard up to its options tab: the way's radio on the type tab (none when the ribbon fixed it), every sheet checked.</summary>
        static CwwWizard ToOptions(WizardType type, string way)
        {
            CwwWizard wizard = Harness.Wizard(type);
            Harness.Settle();
            // With no way given, the test expects the wizard to have started on the sheets tab,
            // skipping the type tab.
            if (way != null)
            {
                Assert.Equal(WizardTabId.CopySeveralTypeTab, wizard.ActiveTab.Id);
                Harness.Get<RadioButton>(wizard.ActiveTab, way).Checked = true;
                Next(wizard);
            }
            Assert.Equal(WizardTabId.SelectSheetsTab, wizard.ActiveTab.Id);
            // Every book node and every sheet under it, so the sources are all sheets of all open
            // books.
            foreach (TableNode book in Harness.Get<Table>(wizard.ActiveTab, "tree").Nodes)
                foreach (TableNode sheet in book.Nodes) sheet.Checked = true;
            Next(wizard);
            Assert.Equal(WizardTabId.AdvCopyOptionsTab, wizard.ActiveTab.Id);
            return wizard;
        }

        /// <summary>Next, with no message shown; then the new tab's posted work runs.</summary>
        static void Next(CwwWizard wizard)
        {
            // A message here, such as a validation refusal, fails the test rather than blocking
            // it.
            Assert.Empty(Harness.Dialogs(wizard.NextClick));
            Harness.Settle();
        }

        /// <summary>Sets every option on the options tab, runs the job and gives the final message.</summary>
        static string Run(CwwWizard wizard, string paste, bool formats, bool blank, bool headers, bool sideBySide)
        {
            CustomTab tab = wizard.ActiveTab;
            Harness.Get<RadioButton>(tab, paste).Checked = true;
            Harness.Get<CheckBox>(tab, "checkBoxCopyFormats").Checked = formats;
            Harness.Get<CheckBox>(tab, "checkBoxAddBlankRowBetweenData").Checked = blank;
            Harness.Get<CheckBox>(tab, "checkBoxCopyTablesWithHeader").Checked = headers;
            Harness.Get<RadioButton>(tab, sideBySide ? "radioCopySideBySide" : "radioCopyOneUnder").Checked = true;
            // Next from the options tab ends this wizard; DialogResult OK shows it accepted the
            // settings.
            Next(wizard);
            Assert.Equal(System.Windows.Forms.DialogResult.OK, wizard.DialogResult);
            return Harness.Run(wizard);
        }

        static Excel.Worksheet Sheet(Excel.Workbook book, int index) { return (Excel.Worksheet)book.Sheets[index]; }

        [Fact]
        public void ToOneSheet_ValuesBlankRowHeaderOnce()
        {
            Excel.Application excel = Harness.Excel;
            // '=B2' in each data row copies the row's Qty into Same, so a pasted value can be told
            // from a pasted formula.
            Excel.Workbook one = Harness.Book(Harness.Rows(R("Name", "Qty", "Same"), R("a", 1, "=B2"), R("b", 2, "=B3")));
            Excel.Workbook two = Harness.Book(Harness.Rows(R("Name", "Qty", "Same"), R("c", 3, "=B2")));
            CwwWizard wizard = ToOptions(WizardType.CopySeveral, "radioModeCopyToOneSheet");
            // Values only, no formats, a blank row between sources, the header copied once,
            // sources one under another.
            string message = Run(wizard, "radioPasteValues", false, true, false, false);
            Excel.Worksheet result = (Excel.Worksheet)excel.ActiveSheet;
            // Book two's header is dropped, blank row 4 separates the sources, and book two's row
            // c lands on row 5.
            Assert.Equal("Name,Qty,Same|a,1,1|b,2,2|,,|c,3,3", Harness.Text(result));
            // Row 5's Same holds the number 3, not '=B2' or a shifted '=B5', because values were
            // pasted.
            Assert.Equal("3", ((Excel.Range)result.Cells[5, 3]).Formula);
            Assert.Contains("2", message);
            // Both sources plus the new workbook holding the result.
            Assert.Equal(3, excel.Workbooks.Count);
        }

        [Fact]
        public void ToOneSheet_SideBySideLinksWithFormatsBlankColumn()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook one = Harness.Book(Harness.Rows(R("Name", "Qty"), R("a", 1), R("b", 2)));
            ((Excel.Range)Sheet(one, 1).Cells[2, 2]).NumberFormat = "0.00";
            Excel.Workbook two = Harness.Book(Harness.Rows(R("Name", "Qty"), R("c", 3)));
            CwwWizard wizard = ToOptions(WizardType.CopySeveral, "radioModeCopyToOneSheet");
            // Links with formats, sources side by side with a blank column between them.
            Run(wizard, "radioPasteLinks", true, true, false, true);
            Excel.Worksheet result = (Excel.Worksheet)excel.ActiveSheet;
            // Book two's block starts at column D, after blank column C; its shorter data leaves
            // row 3 empty there.
            Assert.Equal("Name,Qty,,Name,Qty|a,1,,c,3|b,2,,,", Harness.Text(result));
            // Each cell links to the same cell of its source: result B2 to book one's B2, result
            // D2 to book two's A2.
            Assert.Equal("=[" + one.Name + "]Sheet1!B2", ((Excel.Range)result.Cells[2, 2]).Formula);
            Assert.Equal("=[" + two.Name + "]Sheet1!A2", ((Excel.Range)result.Cells[2, 4]).Formula);
            // The link cell takes the source's '0.00' format, so the 1 shows as 1.00.
            Assert.Equal("1.00", ((Excel.Range)result.Cells[2, 2]).Text);
        }

        [Fact]
        public void OneSheetPerBook_AllWithHeadersEachTime()
        {
            Excel.Application excel = Harness.Excel;
            // Book one has two sheets and book two has one, so the result should get one sheet per
            // book, two in all.
            Excel.Workbook one = Harness.Book(
                Harness.Rows(R("Name", "Qty", "Same"), R("a", 1, "=B2")),
                Harness.Rows(R("Name", "Qty", "Same"), R("b", 2, "=B2")));
            Excel.Workbook two = Harness.Book(Harness.Rows(R("Name", "Qty", "Same"), R("c", 3, "=B2")));
            CwwWizard wizard = ToOptions(WizardType.CopySeveral, "radioModeCopyToOneSheetPerBook");
            // Paste all, header with every table, no blank row.
            Run(wizard, "radioPasteAll", false, false, true, false);
            Excel.Workbook result = (Excel.Workbook)excel.ActiveWorkbook;
            Assert.Equal(2, result.Sheets.Count);
            // Each result sheet takes its source book's name.
            Assert.Equal(one.Name, Sheet(result, 1).Name);
            Assert.Equal("Name,Qty,Same|a,1,1|Name,Qty,Same|b,2,2", Harness.Text(Sheet(result, 1)));
            // The second sheet's '=B2' moved from row 2 to row 4, so its relative reference shifts
            // by 2 to '=B4'.
            Assert.Equal("=B4", ((Excel.Range)Sheet(result, 1).Cells[4, 3]).Formula);
            Assert.Equal(two.Name, Sheet(result, 2).Name);
            Assert.Equal("Name,Qty,Same|c,3,3", Harness.Text(Sheet(result, 2)));

            // Cancelled from the progress dialog: no source book is copied into the new workbook.
            wizard = ToOptions(WizardType.CopySeveral, "radioModeCopyToOneSheetPerBook");
            // From the options tab, Next ends the wizard without changing the options.
            Next(wizard);
            // Calls the job directly with Cancel already set, as when the progress dialog is
            // cancelled, instead of going through Harness.Run.
            var cancelled = new ObroVik.AddIns.Templates.ProgressValueArgs { DataObj = new Wrapper<System.Exception>(), Cancel = true };
            ActionProcess.Instance.Run(cancelled);
            // The last workbook is the one the cancelled job created.
            Excel.Workbook empty = (Excel.Workbook)excel.Workbooks[excel.Workbooks.Count];
            Assert.NotSame(result, empty);
            // It holds only its default first sheet, so nothing was copied in.
            Assert.Equal("Sheet1", Assert.Single(empty.Sheets.Cast<Excel.Worksheet>()).Name);
        }

        [Fact]
        public void GroupSameNameSheets()
        {
            Excel.Application excel = Harness.Excel;
            // Both books have a Sheet1; only book one has a Sheet2.
            Excel.Workbook one = Harness.Book(Harness.Rows(R("Name", "Qty"), R("a", 1)), Harness.Rows(R("Name", "Qty"), R("b", 2)));
            Excel.Workbook two = Harness.Book(Harness.Rows(R("Name", "Qty"), R("c", 3)));
            CwwWizard wizard = ToOptions(WizardType.CopySeveral, "radioModeCopyAndGroupSameNameSheet");
            Run(wizard, "radioPasteValues", false, false, false, false);
            Excel.Workbook result = (Excel.Workbook)excel.ActiveWorkbook;
            Assert.Equal(2, result.Sheets.Count);
            Assert.Equal("Sheet1", Sheet(result, 1).Name);
            // Sheet1 gathers a from book one and c from book two under one header row; b stays
            // alone on Sheet2.
            Assert.Equal("Name,Qty|a,1|c,3", Harness.Text(Sheet(result, 1)));
            Assert.Equal("Sheet2", Sheet(result, 2).Name);
            Assert.Equal("Name,Qty|b,2", Harness.Text(Sheet(result, 2)));
        }

        [Fact]
        public void SheetsToOneBook_KeepsNumberFormats()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook one = Harness.Book(Harness.Rows(R("Name", "Qty"), R("a", 1)), Harness.Rows(R("Name", "Qty"), R("b", 2)));
            ((Excel.Range)Sheet(one, 1).Cells[2, 2]).NumberFormat = "0.00";
            Excel.Workbook two = Harness.Book(Harness.Rows(R("Name", "Qty"), R("c", 3)));
            CwwWizard wizard = ToOptions(WizardType.CopySeveral, "radioModeCopySheetsToOneBook");
            Run(wizard, "radioPasteAll", true, false, false, false);
            Excel.Workbook result = (Excel.Workbook)excel.ActiveWorkbook;
            Assert.Equal(3, result.Sheets.Count);
            // Book two's Sheet1 clashes with the name already taken, so it is renamed 'Sheet1~2'.
            Assert.Equal("Sheet1|Sheet2|Sheet1~2", string.Join("|", Enumerable.Range(1, 3).Select(i => Sheet(result, i).Name)));
            Assert.Equal("Name,Qty|a,1", Harness.Text(Sheet(result, 1)));
            // Pasting all keeps the '0.00' format, so the 1 shows as 1.00.
            Assert.Equal("1.00", ((Excel.Range)Sheet(result, 1).Cells[2, 2]).Text);
            Assert.Equal("Name,Qty|b,2", Harness.Text(Sheet(result, 2)));
            Assert.Equal("Name,Qty|c,3", Harness.Text(Sheet(result, 3)));
        }

        [Fact]
        public void RibbonCopy1To4_StartOnSheetsWithTheirWay()
        {
            // Reading Harness.Excel closes every workbook; one new book gives the wizards a sheet
            // to list.
            Harness.Excel.Workbooks.Add();
            // Each ribbon button's wizard type, paired with the way it must preset.
            var ways = new[] {
                new { Type = WizardType.Copy1Several, Mode = ConsolidationMode.CopyToOneSheetPerBook },
                new { Type = WizardType.Copy2Several, Mode = ConsolidationMode.CopyAndGroupSameNameSheet },
                new { Type = WizardType.Copy3Several, Mode = ConsolidationMode.CopySheetsToOneBook },
                new { Type = WizardType.Copy4Several, Mode = ConsolidationMode.CopyToOneSheet } };
            foreach (var way in ways)
            {
                CwwWizard wizard = Harness.Wizard(way.Type);
                // These types skip the type tab: the wizard opens on the sheets tab with
                // DataConsolidationMode already set.
                Assert.Equal(WizardTabId.SelectSheetsTab, wizard.ActiveTab.Id);
                Assert.Equal(way.Mode, wizard.Options.DataConsolidationMode);
                // Disposed without running, so no wizard stays open when the next type is created.
                wizard.Dispose();
            }
        }
    }
}
