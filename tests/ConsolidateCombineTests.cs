using System.Linq;
using DialogResult = System.Windows.Forms.DialogResult;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;
using ObroVik.AddIns.Templates.CustomControls;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Tests
{
    public class ConsolidateCombineTests
    {
        /// <summary>The Consolidate wizard through its options tab: by labels of the top row and left column, with the function picked in the combo box.</summary>
        static CwwWizard ConsolidateByLabels(ConsolidationFunction.FunctionId function)
        {
            CwwWizard wizard = Harness.Wizard(WizardType.Consolidate);
            Table tree = Harness.Get<Table>(wizard.ActiveTab, "tree");
            // Checks the first three sheets of LabelledBook and leaves out the fourth, whose lone
            // 'Totals' cell later sits above the Average test's destination.
            for (int i = 0; i < 4; i++) tree.Nodes[0].Nodes[i].Checked = i < 3;
            // Auto-expand on the first sheet's node selects that sheet's data, A1:C4, in the
            // active sheet; the assertions below read this selection back.
            RangeFileOptionTests.ClickRangeButton(wizard, tree.Nodes[0].Nodes[0], "buttonAutoExpand");
            wizard.NextClick();
            Assert.Equal(WizardTabId.ConsolidateOptionsTab, wizard.ActiveTab.Id);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByCategory").Checked = true;
            CheckBox header = Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseHeader"), left = Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseLeftColumn");
            // Both label options start on, so each toggle below turns off just one of them.
            header.Checked = left.Checked = true;
            // The selection in the active sheet (A1:C4) leaves out the labels as they are checked now.
            header.Checked = false;
            // With the top row no longer a label, the selection takes row 1 back but still skips
            // column A: B1:C4.
            Assert.Equal("$B$1:$C$4", Selected());
            header.Checked = true;
            Assert.Equal("$B$2:$C$4", Selected());
            left.Checked = false;
            // With the left column off and the top row still on, column A returns and row 1 stays
            // out.
            Assert.Equal("$A$2:$C$4", Selected());
            left.Checked = true;
            Assert.Equal("$B$2:$C$4", Selected());
            // The combo's items follow ConsolidationFunction's order, so the index is looked up
            // from the function id.
            Harness.Get<ComboBox>(wizard.ActiveTab, "comboBoxConsolidationFunction").SelectedIndex = ConsolidationFunction.FindIndexOfFunction(function);
            wizard.NextClick();
            Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
            // Lets the destination tab's posted work run before the caller sets its options.
            Harness.Settle();
            return wizard;
        }

        static string Selected()
        {
            // Absolute row and column, A1 style, with no book or sheet name, so the string
            // compares directly with '$B$2:$C$4'.
            return ObroVik.AddIns.XL.adxExcelUtils.Application.Selection.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false);
        }

        /// <summary>A book of four sheets, the first one active.</summary>
        static Excel.Workbook LabelledBook()
        {
            Excel.Workbook book = Harness.Book(
                Harness.Rows(new object[] { "Item", "Q1", "Q2" }, new object[] { "A", 1, 2 }, new object[] { "B", 3, 4 }, new object[] { "A", 3, 6 }),
                Harness.Rows(new object[] { "Item", "Q2", "Q1", "Q3" }, new object[] { "C", 10, 20, 30 }, new object[] { "A", 100, 200, 300 }),
                Harness.Rows(new object[] { "Name", "Q1" }, new object[] { "b", 1000 }),
                Harness.Rows(new object[] { "Totals" }));
            ((Excel.Worksheet)book.Sheets[1]).Activate();
            return book;
        }

        [Fact]
        public void ConsolidateSumByLabelsToANewWorkbook()
        {
            // Read before the book is built; reading it afterwards would close that book.
            Excel.Application excel = Harness.Excel;
            LabelledBook();
            CwwWizard wizard = ConsolidateByLabels(ConsolidationFunction.FunctionId.xlSum);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewWorkbook").Checked = true;
            wizard.NextClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            string message = Harness.Run(wizard);
            // The source book plus the new one holding the result.
            Assert.Equal(2, excel.Workbooks.Count);
            // Rows are matched by label regardless of case, and columns by header in order of
            // first appearance. A gives Q1 = 1 + 3 + 200 = 204, Q2 = 2 + 6 + 100 = 108 and Q3 =
            // 300. B takes the third sheet's 'b', so Q1 = 3 + 1000 = 1003, and its Q3 cell stays
            // empty.
            Assert.Equal("Item,Q1,Q2,Q3|A,204,108,300|B,1003,4,|C,20,10,30", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
            // 3 is both the number of checked sheets and the number of result rows.
            Assert.Contains("3", message);
        }

        /// <summary>The place must be empty to its right and below; the result's top-left label goes into it, not into the title above.</summary>
        [Fact]
        public void ConsolidateAverageByLabelsToAnExistingRangeThatMustBeEmpty()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook book = LabelledBook();
            CwwWizard wizard = ConsolidateByLabels(ConsolidationFunction.FunctionId.xlAverage);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToExistingSheet").Checked = true;
            var place = Harness.Get<SelectRangeButtonEdit>(wizard.ActiveTab, "textBoxDestRange");
            // B3 lies inside Sheet1's data, so the place is refused and the wizard stays on the
            // destination tab.
            place.Text = "Sheet1!$B$3";
            Assert.Contains("are not empty", Assert.Single(Harness.Dialogs(wizard.NextClick)));
            Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
            // A2 of the fourth sheet has nothing to its right or below; A1 keeps its 'Totals'
            // title.
            place.Text = "Sheet4!$A$2";
            wizard.NextClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            string message = Harness.Run(wizard);
            // An existing range as the destination adds no sheet.
            Assert.Equal(4, book.Sheets.Count);
            // Averages over the same cells as the sum test: A Q1 = 204 / 3 = 68, A Q2 = 108 / 3 =
            // 36, and B Q1 = (3 + 1000) / 2 = 501.5. The result starts on row 2, under the
            // untouched title.
            Assert.Equal("Totals,,,|Item,Q1,Q2,Q3|A,68,36,300|B,501.5,4,|C,20,10,30", Harness.Text((Excel.Worksheet)book.Sheets[4]));
            Assert.Contains("3", message);
        }

        /// <summary>The Combine wizard over both sheets of a book whose second sheet has the first one's columns in another order and an extra one.</summary>
        static CwwWizard Combine(bool selectColumns)
        {
            // The second sheet orders its columns City, Name, Zip, Age, so matching by position
            // would mix the values.
            Harness.Book(
                Harness.Rows(new object[] { "Name", "Age", "City" }, new object[] { "Ann", 30, "Oslo" }, new object[] { "Bob", 40, "Rome" }),
                Harness.Rows(new object[] { "City", "Name", "Zip", "Age" }, new object[] { "Paris", "Cid", 75, 50 }));
            CwwWizard wizard = Harness.Wizard(WizardType.Combine);
            // Checks every sheet of the one book just made, the only one open.
            foreach (TableNode sheet in Harness.Get<Table>(wizard.ActiveTab, "tree").Nodes[0].Nodes) sheet.Checked = true;
            // Decides whether Next goes to the SelectColumns tab or straight to the copy options.
            Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxSelectColumn").Checked = selectColumns;
            wizard.NextClick();
            return wizard;
        }

        /// <summary>The AdvCopyOptions tab set to paste values with no blank rows, then a new sheet as the destination.</summary>
        static string FinishCombine(CwwWizard wizard)
        {
            Assert.Equal(WizardTabId.AdvCopyOptionsTab, wizard.ActiveTab.Id);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioPasteValues").Checked = true;
            Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxAddBlankRowBetweenData").Checked = false;
            wizard.NextClick();
            Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
            wizard.NextClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            return Harness.Run(wizard);
        }

        [Fact]
        public void CombineMatchesColumnsByHeaderInTheFirstSheetsLayout()
        {
            Excel.Application excel = Harness.Excel;
            string message = FinishCombine(Combine(false));
            // Cid's row is rearranged into the first sheet's Name, Age, City order; Zip, absent
            // from the first sheet, is dropped.
            Assert.Equal("Name,Age,City|Ann,30,Oslo|Bob,40,Rome|Cid,50,Paris", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
            Assert.Contains("2", message);
        }

        [Fact]
        public void CombineOnlyTheColumnsCheckedOnTheSelectColumnsTab()
        {
            Excel.Application excel = Harness.Excel;
            CwwWizard wizard = Combine(true);
            Assert.Equal(WizardTabId.SelectColumnsTab, wizard.ActiveTab.Id);
            Table columns = Harness.Get<Table>(wizard.ActiveTab, "table");
            // The column list fills in after the tab is shown, so the loop pumps messages until
            // the list has rows or five seconds pass.
            var until = System.DateTime.Now.AddSeconds(5);
            while (columns.Nodes.Count == 0 && System.DateTime.Now < until) System.Windows.Forms.Application.DoEvents();
            // The first sheet's headers come first, then those only the second sheet has.
            Assert.Equal(new[] { "Name", "Age", "City", "Zip" }, columns.Nodes.Cast<TableNode>().Select(n => ((ColumnInfo)n.Tag).ColumnName));
            foreach (TableNode column in columns.Nodes) column.Checked = false;
            Assert.Contains("No columns are selected", Assert.Single(Harness.Dialogs(wizard.NextClick)));
            Assert.Equal(WizardTabId.SelectColumnsTab, wizard.ActiveTab.Id);
            // Keeps every column except Age, the second node.
            foreach (TableNode column in columns.Nodes) column.Checked = column != columns.Nodes[1];
            wizard.NextClick();
            // Going back to the sheets tab and forward again must keep the column choice, which
            // the final assertion checks.
            wizard.BackClick();
            Assert.Equal(WizardTabId.SelectColumnsTab, wizard.ActiveTab.Id);
            wizard.BackClick();
            Assert.Equal(WizardTabId.SelectSheetsTab, wizard.ActiveTab.Id);
            wizard.NextClick();
            wizard.NextClick();
            FinishCombine(wizard);
            // Zip is kept this time, so Ann and Bob, whose sheet lacks it, get an empty cell and
            // Cid gets 75.
            Assert.Equal("Name,City,Zip|Ann,Oslo,|Bob,Rome,|Cid,Paris,75", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
        }
    }
}
