/*
 * Drives the consolidation wizard from start to finish on a workbook of three small sheets, then
 * checks the sheet it writes and the message the run returns. The test picks sources on the first
 * tab, position matching on the options tab and a new sheet on the destination tab. It asserts
 * which tab is active after each Next, so a change in tab order fails at that step.
 */
using DialogResult = System.Windows.Forms.DialogResult;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.UI;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Tests
{
    public class ConsolidateJobTests
    {
        [Fact]
        public void SumByPositionOverThreeSheetsToANewSheet()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook book = Harness.Book(
                Harness.Rows(new object[] { 1, 2 }, new object[] { 3, 4 }),
                Harness.Rows(new object[] { 10, 20 }, new object[] { 30, 40 }),
                Harness.Rows(new object[] { 100, 200 }, new object[] { 300, 400 }));
            CwwWizard wizard = Harness.Wizard(WizardType.Consolidate);
            Table tree = Harness.Get<Table>(wizard.ActiveTab, "tree");
            // Checks every sheet under the first workbook node, which makes all three sheets the
            // sources.
            foreach (TableNode sheet in tree.Nodes[0].Nodes) sheet.Checked = true;
            wizard.NextClick();
            Assert.Equal(WizardTabId.ConsolidateOptionsTab, wizard.ActiveTab.Id);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByPosition").Checked = true;
            wizard.NextClick();
            Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
            Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
            wizard.NextClick();
            Assert.Equal(DialogResult.OK, wizard.DialogResult);
            string message = Harness.Run(wizard);
            Excel.Worksheet result = (Excel.Worksheet)excel.ActiveSheet;
            // Three source sheets plus the one new result sheet.
            Assert.Equal(4, book.Sheets.Count);
            // Position sums cell by cell, for example 1 + 10 + 100 = 111 and 4 + 40 + 400 = 444;
            // rows are split by '|' and cells by ','.
            Assert.Equal("111,222|333,444", Harness.Text(result));
            // This check is loose, since any '3' anywhere in the returned message passes.
            Assert.Contains("3", message);
        }
    }
}
