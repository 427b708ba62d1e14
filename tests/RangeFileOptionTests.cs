/*
 * Exercises the wizard's range column, added files, saved options, licence gate and protected
 * destinations by working its named controls through the test harness. A typed range is expanded
 * to its table and consolidated. A range with no data is refused and rolled back, and a closed
 * .xlsx written on the fly is opened only for the run. Options chosen in one run are read back by
 * the next wizard. Because AppOptions.Instance is shared across tests, the options test restores
 * Sum and by-category in a finally block. Other tests depend on those settings.
 */
using System.Linq;
using System.Windows.Forms;
using RadioButton = ObroVik.AddIns.AdxControls.RadioButton;
using CheckBox = ObroVik.AddIns.AdxControls.CheckBox;
using ComboBox = ObroVik.AddIns.AdxControls.ComboBox;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.UI;
using Function = ObroVik.AddIns.XLConsolidate.Classes.ConsolidationFunction;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace Tests
{
    public class RangeFileOptionTests
    {
        /// <summary>Clicks a button of the focused sheet's range column, answering the input box with the address.</summary>
        internal static System.Collections.Generic.List<string> ClickRangeButton(CwwWizard wizard, TableNode sheet, string button, string address = null)
        {
            // Shows the wizard only when it is hidden, so the focus change and the button click
            // act on a live form.
            Table tree = Harness.Get<Table>(wizard.ActiveTab, "tree");
            if (!wizard.Visible) wizard.Show();
            tree.FocusedNode = sheet;
            // Pumps pending messages so the tree handles the focus change before the button reads
            // the focused sheet.
            Application.DoEvents();
            // Each form that appears during the click is handed to the callback, and the collected
            // texts are returned to the caller.
            return Harness.Dialogs(() => Harness.Get<ObroVik.AddIns.AdxControls.Button>(wizard.ActiveTab, button).PerformClick(), form =>
            {
                TextBox box = form.Controls.OfType<TextBox>().FirstOrDefault();
                // Message boxes have no TextBox, and auto-expand passes no address, so those forms
                // are left alone here.
                if (box == null || address == null) return;
                box.Text = address;
                // Finds the button by its exact "OK" caption, and First throws if the input form
                // has none.
                form.Controls.OfType<System.Windows.Forms.Button>().First(b => b.Text == "OK").PerformClick();
            });
        }

        /// <summary>A minimal .xlsx file holding one sheet of rows (strings inline, numbers as numbers).</summary>
        static string Xlsx(string sheetName, params object[][] rows)
        {
            // Eight hex characters of a new GUID give a short temp file name that won't collide
            // with other runs.
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N").Substring(0, 8) + ".xlsx");
            // Row numbers are 1-based, so { 10, 20 } at index 0 becomes <row
            // r="1"><c><v>10</v></c><c><v>20</v></c></row>. Cells carry no reference, so column
            // comes from order, and numbers use the invariant culture so decimals are written with
            // '.'.
            string data = string.Concat(rows.Select((row, r) => "<row r=\"" + (r + 1) + "\">" + string.Concat(row.Select(v => v is string
                ? "<c t=\"inlineStr\"><is><t>" + v + "</t></is></c>" : "<c><v>" + System.Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture) + "</v></c>")) + "</row>"));
            // Shared prefix of both relationship elements, finished with either the officeDocument
            // or the worksheet relationship type.
            const string rel = "<Relationship Id=\"r1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
            // The five parts of the smallest SpreadsheetML package are content types, package
            // relationships, workbook relationships, the workbook, and its only sheet. The sheet
            // name given in workbook.xml is the tab name Excel shows.
            var parts = new System.Collections.Generic.Dictionary<string, string>
            {
                { "[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/>"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>" },
                { "_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + rel + "officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>" },
                { "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" + rel + "worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>" },
                { "xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"" + sheetName + "\" sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>" },
                { "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" + data + "</sheetData></worksheet>" },
            };
            // In Create mode a ZipArchive allows one open entry stream at a time, so each writer
            // is disposed before the next entry is created. Disposing the archive writes the zip
            // directory.
            using (var zip = new System.IO.Compression.ZipArchive(System.IO.File.Create(file), System.IO.Compression.ZipArchiveMode.Create))
                foreach (var part in parts)
                    using (var writer = new System.IO.StreamWriter(zip.CreateEntry(part.Key).Open()))
                        writer.Write(part.Value);
            return file;
        }

        static string RangeText(CwwWizard wizard, TableNode sheet)
        {
            // Column 1 of the tree holds the range text, and Convert.ToString turns a null cell
            // value into "".
            return System.Convert.ToString(sheet.GetValue((TableColumn)Harness.Get<Table>(wizard.ActiveTab, "tree").Columns[1]));
        }

        [Fact]
        public void RangeTypedInTheBoxThenExpandedToItsTableIsConsolidated()
        {
            Excel.Application excel = Harness.Excel;
            // Puts one block at A1:B2, an empty third row, and then a second block at D4:E5, since
            // the three nulls shift 5 and 6 into column D.
            Harness.Book(Harness.Rows(new object[] { 1, 2 }, new object[] { 3, 4 }, new object[0],
                new object[] { null, null, null, 5, 6 }, new object[] { null, null, null, 7, 8 }));
            using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
            {
                TableNode sheet = Harness.Get<Table>(wizard.ActiveTab, "tree").Nodes[0].Nodes[0];
                // The typed relative address comes back stored in absolute form.
                ClickRangeButton(wizard, sheet, "buttonSelectRange", "D4:D5");
                Assert.Equal("$D$4:$D$5", RangeText(wizard, sheet));
                ClickRangeButton(wizard, sheet, "buttonAutoExpand");
                // Expansion takes in the filled column E beside the selection but stops at the
                // empty row 3, so the A1:B2 block stays out.
                Assert.Equal("$D$4:$E$5", RangeText(wizard, sheet));
                wizard.NextClick();
                Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByPosition").Checked = true;
                wizard.NextClick();
                Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
                wizard.NextClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                Harness.Run(wizard);
                // Only the expanded block was consolidated, which shows the range column, not the
                // whole used area, chose the data.
                Assert.Equal("5,6|7,8", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
            }
        }

        [Fact]
        public void RangeWithoutDataIsRefusedForCombineAndRolledBack()
        {
            _ = Harness.Excel;
            // The first sheet has a header and one data row, and the second has only the header
            // row.
            Harness.Book(Harness.Rows(new object[] { "Item", "Qty" }, new object[] { "Apples", 3 }), Harness.Rows(new object[] { "Item", "Qty" }));
            using (CwwWizard wizard = Harness.Wizard(WizardType.Combine))
            {
                TableNode sheet = Harness.Get<Table>(wizard.ActiveTab, "tree").Nodes[0].Nodes[0];
                string before = RangeText(wizard, sheet);
                // H10:H12 is empty, so the typed range has no data rows.
                var texts = ClickRangeButton(wizard, sheet, "buttonSelectRange", "H10:H12");
                // The first collected form is the input box, and the single one after it is the
                // refusal message.
                Assert.Equal("The range has no rows with data.", texts.Skip(1).Single());
                // The refusal rolls back both the tree text and the SheetInfo's range, which keeps
                // A1:B2.
                Assert.Equal(before, RangeText(wizard, sheet));
                Assert.Equal("$A$1:$B$2", ((SheetInfo)sheet.Tag).Wrapper.LocalAddressAbsolute);
                Assert.Equal(WizardTabId.SelectSheetsTab, wizard.ActiveTab.Id);
            }
        }

        [Fact]
        public void ClosedFileAddedIsOpenedForTheRunAndClosedAfter()
        {
            Excel.Application excel = Harness.Excel;
            // The closed file holds one sheet named "Feb" with 10,20 and 30,40.
            string file = Xlsx("Feb", new object[] { 10, 20 }, new object[] { 30, 40 });
            Excel.Workbook book = Harness.Book(Harness.Rows(new object[] { 1, 2 }, new object[] { 3, 4 }));
            try
            {
                using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
                {
                    // Presetting the folder and file name lets accepting the file dialog pick the
                    // temp file without typing.
                    var dialog = Harness.Get<OpenFileDialog>(wizard.ActiveTab, "addFileDialog");
                    dialog.InitialDirectory = System.IO.Path.GetDirectoryName(file);
                    dialog.FileName = System.IO.Path.GetFileName(file);
                    wizard.Show();
                    Harness.Dialogs(() => Harness.Get<ObroVik.AddIns.AdxControls.Button>(wizard.ActiveTab, "buttonAddFile").PerformClick(),
                        form => { if (form.AcceptButton != null) form.AcceptButton.PerformClick(); });
                    Table tree = Harness.Get<Table>(wizard.ActiveTab, "tree");
                    // Node 1 is the added file, and checking it and its only sheet makes "Feb" a
                    // source. The 11,22 result shows the open book's sheet is included as well.
                    tree.Nodes[1].Checked = tree.Nodes[1].Nodes[0].Checked = true;
                    wizard.NextClick();
                    Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByPosition").Checked = true;
                    wizard.NextClick();
                    Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
                    wizard.NextClick();
                    // Adding the file to the tree does not open it in Excel.
                    Assert.Equal(1, excel.Workbooks.Count);
                    Harness.Run(wizard);
                    Assert.Equal("11,22|33,44", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
                    // After the run only the original book is open, so the file opened for the run
                    // was closed again.
                    Assert.Equal(new[] { book.FullName }, Enumerable.Range(1, excel.Workbooks.Count).Select(i => excel.Workbooks[i].FullName));
                }
            }
            finally { System.IO.File.Delete(file); }
        }

        [Fact]
        public void OptionsOfARunAreReadBackByTheNextWizard()
        {
            Excel.Application excel = Harness.Excel;
            // Both sheets have a blank top-left cell, the header "Q", and row labels in column A,
            // with "b" only on the first sheet.
            Harness.Book(Harness.Rows(new object[] { null, "Q" }, new object[] { "a", 2 }, new object[] { "b", 4 }),
                Harness.Rows(new object[] { null, "Q" }, new object[] { "a", 4 }));
            AppOptions options = AppOptions.Instance;
            // Saving by-position first means a checked by-category radio in the second wizard can
            // only come from what the run saved.
            options.ConsolidationByCategory = false;
            options.Save();
            try
            {
                using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
                {
                    wizard.NextClick();
                    // The combo's order is mapped through the function table rather than assuming
                    // a fixed index for Average.
                    Harness.Get<ComboBox>(wizard.ActiveTab, "comboBoxConsolidationFunction").SelectedIndex = Function.FindIndexOfFunction(Function.FunctionId.xlAverage);
                    Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByCategory").Checked = true;
                    Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseHeader").Checked = true;
                    Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseLeftColumn").Checked = true;
                    wizard.NextClick();
                    Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
                    wizard.NextClick();
                    Harness.Run(wizard);
                    // Average by category gives a = (2 + 4) / 2 = 3 and b = 4, the only value it
                    // has. The header row keeps the blank corner, giving ",Q".
                    Assert.Equal(",Q|a,3|b,4", Harness.Text((Excel.Worksheet)excel.ActiveSheet));
                }
                // Re-reads the saved options so the second wizard starts from the stored values.
                options.Load();
                using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
                {
                    wizard.NextClick();
                    Assert.Equal("Average", Harness.Get<ComboBox>(wizard.ActiveTab, "comboBoxConsolidationFunction").Text);
                    Assert.True(Harness.Get<RadioButton>(wizard.ActiveTab, "radioConsolidateByCategory").Checked);
                    Assert.True(Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseHeader").Checked && Harness.Get<CheckBox>(wizard.ActiveTab, "checkBoxUseLeftColumn").Checked);
                }
            }
            finally
            {
                // Resets to Sum and by-category and saves them, so later tests don't inherit
                // Average.
                options.ConsolidationFunctionId = Function.FunctionId.xlSum;
                options.ConsolidationByCategory = true;
                options.Save();
            }
        }

        [Fact]
        public void LicenceGateRefusesTheRibbonClickAndTheRun()
        {
            Excel.Application excel = Harness.Excel;
            Excel.Workbook book = Harness.Book(Harness.Rows(new object[] { 1, 2 }));
            AddinManager manager = AddinManager.GetInstance();
            // Raises the ribbon click and collects every dialog it shows, and exactly one is
            // expected.
            var texts = Harness.Dialogs(() => Harness.Get<ObroVik.MSO.ADXRibbonButton>(manager, "consolidateRibbonButton").RaiseOnClick(null, false));
            Assert.Contains("Your trial period has expired.", Assert.Single(texts));
            // A refused click neither stores a wizard on the manager nor leaves a wizard form
            // open.
            Assert.Null(Harness.Get<CwwWizard>(manager, "wizard"));
            Assert.Empty(Application.OpenForms.OfType<CwwWizard>());

            using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
            {
                wizard.NextClick();
                wizard.NextClick();
                Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
                wizard.NextClick();
                Assert.Equal(DialogResult.OK, wizard.DialogResult);
                // A wizard built directly still reaches the gate, because the private run method
                // is invoked by reflection and returns Abort.
                var result = typeof(CwwWizard).GetMethod("processData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(wizard, null);
                Assert.Equal(DialogResult.Abort, result);
                // Abort happens before any output, since no result sheet was added.
                Assert.Equal(1, book.Sheets.Count);
            }
        }

        [Fact]
        public void ProtectedDestinationSheetOrBookIsRefusedWithOneMessage()
        {
            _ = Harness.Excel;
            // The second sheet is empty and gets protected, so it serves only as the destination.
            Excel.Workbook book = Harness.Book(Harness.Rows(new object[] { 1, 2 }), Harness.Rows());
            ((Excel.Worksheet)book.Sheets[2]).Protect();
            using (CwwWizard wizard = Harness.Wizard(WizardType.Consolidate))
            {
                // Unchecks the protected sheet so it is not a source.
                Harness.Get<Table>(wizard.ActiveTab, "tree").Nodes[0].Nodes[1].Checked = false;
                wizard.NextClick();
                wizard.NextClick();
                Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
                Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToExistingSheet").Checked = true;
                // The destination is written in the [book]sheet!cell form.
                Harness.Get<Control>(wizard.ActiveTab, "textBoxDestRange").Text = "[" + book.Name + "]Sheet2!$A$1";
                // Only one message appears, and the wizard stays on the destination tab.
                Assert.Equal(new[] { "The worksheet is protected. Unprotect it and try again." }, Harness.Dialogs(() => wizard.NextClick()));
                Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
                // Structure protection blocks adding sheets, so a new-sheet destination is refused
                // as well.
                book.Protect(Structure: true);
                Harness.Get<RadioButton>(wizard.ActiveTab, "radioCopyToNewSheet").Checked = true;
                Assert.Equal(new[] { "Unable to add a sheet to a protected workbook. Unprotect the workbook and try again." }, Harness.Dialogs(() => wizard.NextClick()));
                Assert.Equal(WizardTabId.DestinationTab, wizard.ActiveTab.Id);
            }
        }
    }
}
