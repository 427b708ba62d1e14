/*
 * Opens the consolidation wizard and runs its pages. The static Execute checks Excel's state and
 * the license, shows the wizard as a modal dialog, and puts Excel's UI back afterwards. Instance
 * handlers load page controls from Options when a page is shown, and check the page being left on
 * each forward move. Leaving the destination page rebuilds ActionData from the checked nodes of
 * the sheet tree, which the finish page then lists. The tree is filled from workbooks open in
 * Excel or from files picked on disk. ActionProcess events switch the form into a progress state
 * and set DialogResult when the run ends, which returns control to Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.Common.Windows;
using ObroVik.AddIns.XLConsolidate.Leveling;
using DevExpress.XtraBars;

namespace ObroVik.AddIns.XLConsolidate.Forms
{
  public partial class cdwWizard : XtraForm
  {
    #region Execution
    /// <summary>
    /// Returns true only when the dialog closes with OK. Each early check returns false without
    /// opening the form. Problems the user should see are thrown as EAdxExcelAddinWarning and shown
    /// by the catch at the end. Any other exception type passes on to the caller.
    /// </summary>
    public static bool Execute(ObroVik.MSO.ADXAddinModule addinModule)
    {
      try
      {
        bool result = false;

        // activeForm is static, so a second call while the wizard is already open returns false
        // instead of opening a second wizard.
        if (activeForm != null)
        {
          return false;
        }

        // don't display the wizartd from enterprise excel server
        if (!System.Diagnostics.Debugger.IsAttached && 
            !string.Equals(ObroVik.AddIns.Common.Windows.WinAPI.GetClassName(
              ObroVik.AddIns.Common.Windows.WinAPI.GetForegroundWindow()), 
              "XLMAIN", StringComparison.InvariantCultureIgnoreCase))
        {
          return false;
        }
        if (!adxOfficeUtils.CheckSupportedOfficeVersion(addinModule, "Consolidate Worksheets Wizard", Consts.msgNotSupportedVersion))
          return false;
        if (!adxWorksheetUtils.IsWorksheet(adxExcelUtils.Application.ActiveSheet))
        {
          return false;
        }
        // A sheet group counts as more than one selected sheet. It is reported as a warning rather
        // than processed.
        if (adxExcelUtils.Application.ActiveWindow != null && 
            adxExcelUtils.Application.ActiveWindow.SelectedSheets.Count > 1)
        {
          throw new EAdxExcelAddinWarning(String.Format("Multiple sheets are selected in workbook \"{0}\".\nFor correct work of the {1} please ungroup sheets and run the add-in again.",
            adxExcelUtils.Application.ActiveWorkbook.Name,
            "Consolidate Worksheets Wizard"
            ));
        }
        // CheckInputData throws a warning for a protected sheet or a non-range selection. That
        // happens before any form exists, so the finally block below is not reached on that path.
        CheckInputData();

        using (AdxThreadInfo threadInfo = new AdxThreadInfo())
        {
          // An activated copy opens directly. With TrialDays below 1 the trial form is shown
          // first, and the wizard opens only if that form returns OK. Any other trial state opens
          // the wizard directly.
          if (threadInfo.ActivatedVersion)
            activeForm = new cdwWizard(threadInfo);
          else if (threadInfo.TrialDays < 1)
          {
            if (threadInfo.ShowTrialForm() == DialogResult.OK)
              activeForm = new cdwWizard(threadInfo);
            else
            {
              activeForm = null;
              return false;
            }
          }
          else
            activeForm = new cdwWizard(threadInfo);
        }

        try
        {
          string resultMessage = null;

          result = (activeForm.ShowDialog() == System.Windows.Forms.DialogResult.OK);
          if (result)
          {
            // For versions newer than excl2010, the final message is stored on the add-in module
            // and a uiUserMsg message is posted to it. Older versions show it at once in an HTML
            // message box.
            if (adxExcelUtils.Application.appVersion > ExcelVersion.excl2010)
            {
              resultMessage = activeForm.ActionProcess.GetFinalMessage();
              (AddinModule.CurrentInstance).stResultMessage = resultMessage;
              (AddinModule.CurrentInstance).SendMessage((int)(AddinModule.CurrentInstance).uiUserMsg, IntPtr.Zero, IntPtr.Zero);
            }
            else
              MessageBoxHtml.Show(activeForm.ActionProcess.GetFinalMessage(), "Consolidate Worksheets Wizard for Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
          return result;
        }
        finally
        {
          // The cleanup runs whether the dialog was confirmed, cancelled or threw. The modal form
          // is disposed, and clearing activeForm first lets the wizard open again even if a later
          // Excel call in this block fails.
          activeForm.Dispose();
          activeForm = null;
          adxWorksheetUtils.ResetFindOptions(adxExcelUtils.Application.ActiveSheet as Excel.Worksheet);
          adxExcelUtils.Application.ScreenUpdating = true;

          if (!adxExcelUtils.Application.Interactive)
            adxExcelUtils.Application.Interactive = true;
          adxExcelUtils.Application.Cursor = Excel.XlMousePointer.xlDefault;
        }
      }
      catch (EAdxExcelAddinAbortException)
      {
        // An abort is treated as a silent cancel.
        return false;
      }
      catch (EAdxExcelAddinWarning x)
      {
        MessageBoxHtml.Show(x.Message, "Consolidate Worksheets Wizard", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
    }

    /// <summary>
    /// Checks only that the active sheet and selection can be processed; the range is not kept. The
    /// three COM references are released in finally whether or not a check throws. The cursor is
    /// set to the northwest arrow there, and Execute's finally later resets it to xlDefault.
    /// </summary>
    private static void CheckInputData()
    {
      Excel.Range range = null;
      Excel.Range currentRegion = null;
      Excel.Worksheet sheet = null;
      try
      {
        sheet = (Excel.Worksheet)adxExcelUtils.Application.ActiveSheet;
        // The unprotect hint names the ribbon path from excl2007 onward and the menu path for
        // older versions.
        if (sheet.ProtectContents)
          throw new EAdxExcelAddinWarning(adxExcelUtils.Application.appVersion >= ExcelVersion.excl2007 ? "You can not use the Consolidate Worksheets Wizard on a protected sheet!\n\nTo unprotect the sheet go to\nReview tab -> Changes group -> Unprotect Sheet button.\nYou may be prompted for a password." : "You can not use the Consolidate Worksheets Wizard on a protected sheet!\n\nTo unprotect the sheet go to Tools -> Protection -> Unprotect Sheet.\nYou may be prompted for a password.");

        //check cell region
        try
        {
          // Any failure here becomes the same warning. That covers a selection that does not cast
          // to Range, such as a shape, and a range whose CurrentRegion cannot be read.
          range = (Excel.Range)adxExcelUtils.Application.Selection;
          currentRegion = range.CurrentRegion;
        }
        catch
        {
          throw new EAdxExcelAddinWarning("Consolidate Worksheets Wizard cannot process this selection!\nSelect a single cell within a data range and try again.");
        }
      }
      finally
      {
        adxUtils.ReleaseComObject(sheet);
        adxUtils.ReleaseComObject(range);
        adxUtils.ReleaseComObject(currentRegion);
        adxExcelUtils.Application.Cursor = Excel.XlMousePointer.xlNorthwestArrow;
      }
    }
    #endregion

    private void lblHomePage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // LinkData is opened through the shell as a string, and a null link is ignored.
      if (e.Link.LinkData != null) System.Diagnostics.Process.Start(e.Link.LinkData as string);
    }

    /// <summary>
    /// Clicking the control gives it keyboard focus.
    /// </summary>
    private void tblKeyColumns_MouseClick(object sender, MouseEventArgs e)
    {
      (sender as Control).Focus();
    }

    #region Next and Back buttons support
    private void internalNextClick(object sender, EventArgs e)
    {
      GotoNextPage();
    }

    /// <summary>
    /// Dispatches to whatever delegate is stored in btnNextClickHandler, and does nothing when it
    /// is null. internalNextClick has the matching signature to serve as that target. The Back and
    /// Finish buttons follow the same pattern.
    /// </summary>
    private void btnNext_Click(object sender, EventArgs e)
    {
      if (btnNextClickHandler != null)
        btnNextClickHandler(sender, e);
    }

    private void internalBackClick(object sender, EventArgs e)
    {
      GotoPrevPage();
    }

    private void btnBack_Click(object sender, EventArgs e)
    {
      if (btnBackClickHandler != null)
        btnBackClickHandler(sender, e);
    }

    /// <summary>
    /// Asks the running ActionProcess to interrupt its search.
    /// </summary>
    private void btnStop_Click(object sender, EventArgs e)
    {
      ActionProcess.InterruptSearch();
    }

    private void internalFinishClick(object sender, EventArgs e)
    {
      ProcessData();
    }

    private void btnFinish_Click(object sender, EventArgs e)
    {
      if (btnFinishClickHandler != null)
        btnFinishClickHandler(sender, e);
    }
    #endregion

    #region Navigation buttons support - help, buy now, enter purchase code

    private void ShowHelp()
    {
      adxHtmlHelp.ShowHelp(Consts.ProductHelpFilePath);
    }

    private static void ShowBuyProductPage()
    {
      System.Diagnostics.Process.Start("http://www.vendor.example/purchase/index.php?r1=purchase&r2=xl-consolidate-worksheets&r3=about");
    }
    #endregion

    private void btnBuyNow_Click(object sender, EventArgs e)
    {
      ShowBuyProductPage();
    }

    private void btnEnterCode_Click(object sender, EventArgs e)
    {
      ActivateProduct();
    }

    /// <summary>
    /// These four handlers copy each check box's state straight into Options. The cast assumes the
    /// sender is a CheckEdit.
    /// </summary>
    private void IgnoreExtraSpaces_CheckedChanged(object sender, EventArgs e)
    {
      Options.IgnoreExtraSpaces = (sender as CheckEdit).Checked;
    }

    private void IgnoreEmptyValues_CheckedChanged(object sender, EventArgs e)
    {
      Options.IgnoreEmptyValues = (sender as CheckEdit).Checked;
    }

    private void cbMergeUniqueValues_CheckedChanged(object sender, EventArgs e)
    {
      Options.MergeUniqueValues = (sender as CheckEdit).Checked;
    }

    private void cbMergeNonEmptyValues_CheckedChanged(object sender, EventArgs e)
    {
      Options.MergeNonEmptyValues = (sender as CheckEdit).Checked;
    }

    #region Wizard's tabs support
    /// <summary>
    /// Moves the current-step indicator beside the label mapped to the selected page, then sets the
    /// caption. The welcome page, the pages between welcome and destination, and the destination
    /// page each get their own caption form.
    /// </summary>
    private void Wizard_RefreshCaption(DevExpress.XtraTab.XtraTabPage ASelectedPage)
    {
      //Title
      LabelControl lbl = arrTabPageLabels[ASelectedPage] as LabelControl;
      // When the lookup gives no LabelControl, the indicator stays where it is and only the
      // caption changes.
      if (lbl != null)
      {
        this.StepNamesPanel.SuspendLayout();
        this.CurrentStepIndicatorImage.Top = lbl.Top;
        this.CurrentStepIndicatorImage.Height = lbl.Height;
        this.StepNamesPanel.ResumeLayout(false);
      }

      if (ASelectedPage == tsWelcome)
      {
        //Caption
        this.Text = string.Format("{0}", Consts.ProductNameWithCollectionName);
        return;
      }

      //Full page number
      if (ASelectedPage.TabIndex > tsWelcome.TabIndex && ASelectedPage.TabIndex < tsDestination.TabIndex)
      {
        // The step number counts visible pages ordered after welcome up to and including the
        // selected page by TabIndex, so hidden pages don't use a number. Example: with TabIndex
        // order welcome 0, sheets 1, mode 2, copy options 3 (hidden), consolidate options 4,
        // selecting consolidate options counts 1, 2 and 4, giving Step 3.
        int stepIndex = 0;
        foreach (DevExpress.XtraTab.XtraTabPage page in this.pcMain.TabPages)
        {
          if (page.TabIndex > tsWelcome.TabIndex && page.TabIndex <= ASelectedPage.TabIndex && page.PageVisible)
            stepIndex++;
        }
        //Caption
        this.Text = string.Format("{0}: Step {1}", "Consolidate Worksheets Wizard for Microsoft Excel", stepIndex);
        return;
      }

      if (ASelectedPage == tsDestination)
      {
        //Caption
        this.Text = string.Format("{0}: Final step", "Consolidate Worksheets Wizard for Microsoft Excel");
        return;
      }

      // Any page not matched above gets the plain product title.
      this.Text = string.Format("{0}", "Consolidate Worksheets Wizard for Microsoft Excel");
    }

    /// <summary>
    /// Builds one line per source book (its file name only) followed by one tab-indented line per
    /// sheet. Each line, including the last, ends with a newline.
    /// </summary>
    private string GetFormattedWorksheetList(int maxRowsCount)
    {
      List<string> list = new List<string>();
      foreach (Actions.SourceBook book in ActionData.SourceBooks)
      {
        list.Add(Path.GetFileName(book.BookInfo.FullName));
        foreach (Actions.SheetInfo info in book.Sheets)
        {
          list.Add(string.Format("\t{0}", info.SheetName));
        }
      }
      List<string> shownLines = null;
      if (list.Count > maxRowsCount)
      {
        shownLines = list.GetRange(0, Math.Min(list.Count, maxRowsCount - 1));
        shownLines.Add("".PadRight(MAX_SHOWED_KEY_COLUMNS_COUNT, '.'));
      }
      else shownLines = list;
      StringBuilder sb = new StringBuilder();
      foreach (string item in shownLines)
      {
        sb.AppendLine(item);
      }
      return sb.ToString();
    }

    /// <summary>
    /// The caption is refreshed first. The controls of the newly shown page are then loaded from
    /// Options, so values typed earlier and saved to Options reappear. RefreshButtons runs for
    /// every page, the welcome page included.
    /// </summary>
    private void pcMain_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
    {
      Wizard_RefreshCaption(e.Page);

      DevExpress.XtraTab.XtraTabPage page = e.Page;

      if (page != tsWelcome)
      {
        if (page == tsSelectSheets)
        {
          this.trSheets.Select();
        }
        else if (page == tsMode)
        {
          // Loading the mode first lets EnableWizardPages show or hide the option pages to match
          // it before the user moves on. SelectNextControl then focuses the first tab-stop control
          // in the page.
          ConsolidationMode_RadioButtons.Value = Options.DataConsolidationMode;
          EnableWizardPages();
          page.SelectNextControl(null, true, true, false, true);
        }
        else if (page == tsCopyOptions)
        {
          this.DataCopyMode_RadioButtons.Value = Options.DataCopyMode;
          this.cbCopyFormats.Checked = Options.CopyFormats;
          this.cbAddBlankRowBetweenData.Checked = Options.AddBlankRowBetweenData;
        }
        else if (page == tsConsolidateOptions)
        {
          // The stored function id is turned into a combo index through
          // ConsolidationFunction.FindIndexOfFunction.
          this.cmbConsolidationFunction.SelectedIndex = ConsolidationFunction.FindIndexOfFunction(Options.ConsolidationFunctionId);
          this.cbConsolidationLinksToSource.Checked = Options.ConsolidationLinksToSource;
          this.cbConsolidationUseLeftColumnLabel.Checked = Options.ConsolidationUseLeftColumnLabel;
          this.cbConsolidationUseTopRowLabel.Checked = Options.ConsolidationUseTopRowLabel;
        }
        else if (page == tsDestination)
        {
          this.CopyDestination_RadioButtons.Value = Options.DestinationPlace;
          // For an existing worksheet, the typed address is selected in Excel if it resolves.
          // Otherwise the selection saved when the wizard opened, if it was a range, is restored.
          if (this.CopyDestination_RadioButtons.Value == CopyDestination.coExistingWorksheet)
          {
            string rangeAddress = (this.edCopyDestRange.Text ?? string.Empty).Trim();
            Excel.Range range = string.IsNullOrEmpty(rangeAddress) ? null : adxRangeUtils.RangeByAddressLocal(rangeAddress);
            if (range != null) adxRangeUtils.RangeSelect(range);
            else if (this.localOptions.savedSelectedRange != null) adxRangeUtils.RangeSelect(this.localOptions.savedSelectedRange);
            adxUtils.ReleaseComObject(range);
          }
        }
        else if (page == tsFinish)
        {
          // FillProcessingPageInfo reads ActionData, which the change handler rebuilt when the
          // user left the destination page.
          FillProcessingPageInfo();
        }
      }
      RefreshButtons();
    }

    /// <summary>
    /// ConsolidateToOneSheet shows the consolidate options page and hides the copy options page,
    /// and every other mode does the reverse. The blank-row option is hidden only for
    /// CopySheetsToOneBook.
    /// </summary>
    private void EnableWizardPages()
    {
      bool consolidating = Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet;
      this.tsConsolidateOptions.PageVisible = consolidating;
      this.tsCopyOptions.PageVisible = !consolidating;
      this.cbAddBlankRowBetweenData.Visible = Options.DataConsolidationMode != ConsolidationMode.CopySheetsToOneBook;

      // Only ConsolidateToOneSheet and CopyToOneSheet allow the new-sheet and existing-sheet
      // destinations. Every other mode forces the destination to a new workbook in both Options
      // and the radio group.
      bool appendCopy = Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet ||
        Options.DataConsolidationMode == ConsolidationMode.CopyToOneSheet;
      this.rbCopyToNewSheet.Enabled = appendCopy;
      this.rbCopyToExistingSheet.Enabled = appendCopy;
      if (!appendCopy)
      {
        Options.DestinationPlace = CopyDestination.coNewWorkbook;
        this.CopyDestination_RadioButtons.Value = Options.DestinationPlace;
      }

      // The address box is usable only when the existing-sheet choice is both checked and enabled.
      // Once disabled it is emptied, so an address typed earlier is discarded.
      this.edCopyDestRange.Enabled = (this.rbCopyToExistingSheet.Checked) && this.rbCopyToExistingSheet.Enabled;
      if (!this.edCopyDestRange.Enabled)
      {
        this.edCopyDestRange.Text = null;
      }
    }

    /// <summary>
    /// Runs before the tab switch. Moving to a page with an equal or lower TabIndex is never
    /// checked, so Back always works. A forward move checks the page being left.
    /// </summary>
    private void pcMain_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
    {
      //move forward?
      if (e.Page.TabIndex <= e.PrevPage.TabIndex) return;
      DevExpress.XtraTab.XtraTabPage page = e.PrevPage;
      Control targetControl = null;
      try
      {
        if (page == tsSelectSheets)
        {
          tsSheets_Validate();
        }
        else if (page == tsDestination)
        {
          tsDestination_Validate();
          // ActionData is rebuilt only after the destination check passes, so a rejected
          // destination leaves the previous data in place.
          PrepareActionData();
        }
      }
      catch (EAdxExcelAddinException x)
      {
        if (targetControl != null)
        {
          base.ActiveControl = targetControl;
          if (targetControl is ButtonEdit)
          {
            ButtonEdit be = (targetControl as ButtonEdit);
            be.SelectAll();
          }
          else if (targetControl is TreeList)
          {
            TreeList tl = (targetControl as TreeList);
            if (tl.FocusedNode == null)
            {
              tl.Nodes.FirstNode.Selected = true;
              tl.FocusedNode = tl.Nodes.FirstNode;
            }
          }
        }
        // Any add-in exception keeps the user on the current page. An abort stays silent, a
        // warning shows its message, and ErrorCode 3 from the Excel utilities shows a generic
        // invalid-range message. All other add-in exceptions are rethrown.
        e.Cancel = true;
        if (x is EAdxExcelAddinAbortException) return;
        else if (x is EAdxExcelAddinWarning)
        {
          MessageBoxHtml.Show(x.Message, "Consolidate Worksheets Wizard for Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else if (x is EAdxExcelUtilsException && (x as EAdxExcelUtilsException).ErrorCode == 3)
        {
          MessageBoxHtml.Show("Please select the valid range.", "Consolidate Worksheets Wizard for Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        else throw;
      }
      catch (Exception)
      {
        // Non-add-in exceptions also cancel the switch before being rethrown, so the wizard never
        // moves past a page whose check failed.
        e.Cancel = true;
        throw;
      }
    }

    /// <summary>
    /// Copies the destination choice into Options. The typed address is used only for an existing
    /// worksheet; otherwise the target is cellA1LocalAddress. An empty or null result throws a
    /// warning tied to the address box.
    /// </summary>
    private void tsDestination_Validate()
    {
      this.Options.DestinationPlace = this.CopyDestination_RadioButtons.Value;
      this.Options.DestinationTopLeftCellAddress = Options.DestinationPlace == CopyDestination.coExistingWorksheet ?
        this.edCopyDestRange.Text : cellA1LocalAddress;

      if (string.IsNullOrEmpty(this.Options.DestinationTopLeftCellAddress)) throw new EAdxExcelAddinWarning("Please select the top left cell for the resulting table.", this.edCopyDestRange);
    }

    /// <summary>
    /// Sums the empty-range sheet counts over every checked book node except excludeBookNode. A
    /// null exclusion skips nothing.
    /// </summary>
    private int GetCountOfEmptyCheckedBookNodes(TreeListNodes bookNodes, TreeListNode excludeBookNode)
    {
      int result = 0;
      foreach (TreeListNode node in bookNodes)
      {
        if (node != excludeBookNode && node.Checked)
        {
          result += GetCountOfEmptyCheckedSheetNodes(node, null);
        }
      }
      return result;
    }

    /// <summary>
    /// Counts checked sheet nodes under bookNode whose colSheetsRange cell is null or empty,
    /// skipping excludeSheetNode.
    /// </summary>
    private int GetCountOfEmptyCheckedSheetNodes(TreeListNode bookNode, TreeListNode excludeSheetNode)
    {
      int result = 0;
      foreach (TreeListNode node in bookNode.Nodes)
      {
        if (excludeSheetNode != node && node.Checked && string.IsNullOrEmpty(((string)node.GetValue(colSheetsRange))))
        {
          result++;
        }
      }
      return result;
    }

    /// <summary>
    /// Clears and rebuilds ActionData from the tree on every call, so calling it again does not add
    /// books twice. A checked book is added even if none of its sheets is checked, and then has no
    /// sheets.
    /// </summary>
    private void PrepareActionData()
    {
      ActionData.Clear();
      foreach (TreeListNode bookNode in this.trSheets.Nodes)
      {
        if (bookNode.Checked)
        {
          Actions.SourceBook sourceBook = new Actions.SourceBook(bookNode.Tag as Actions.WorkbookInfo);
          foreach (TreeListNode sheetNode in bookNode.Nodes)
          {
            if (sheetNode.Checked)
            {
              sourceBook.AddSheet(sheetNode.Tag as Actions.SheetInfo);
            }
          }
          ActionData.SourceBooks.Add(sourceBook);
        }
      }
    }

    /// <summary>
    /// An empty tree is reported against btnAddFile. Sheets count only under checked books, so a
    /// checked sheet inside an unchecked book is ignored.
    /// </summary>
    private void tsSheets_Validate()
    {
      if (this.trSheets.Nodes.Count == 0)
      {
        throw new EAdxExcelAddinWarning("You haven’t picked any workbooks.\n Please click \"Add files...\" to choose workbooks for consolidation.", this.btnAddFile);
      }

      bool containsCheckedSheets = false;
      foreach (TreeListNode bookNode in this.trSheets.Nodes)
      {
        if (bookNode.Checked)
        {
          foreach (TreeListNode sheetNode in bookNode.Nodes)
          {
            if (sheetNode.Checked)
            {
              containsCheckedSheets = true;
              // The first checked sheet with no range address is selected and focused before the
              // warning is thrown, so the user lands on the sheet to fix.
              if (string.IsNullOrEmpty((sheetNode.Tag as Actions.SheetInfo).RangeAddressLocal))
              {
                sheetNode.Selected = true;
                sheetNode.TreeList.FocusedNode = sheetNode;

                throw new EAdxExcelAddinWarning("You haven't selected a range for some worksheets.\n\nPlease pick the range next to each sheet name.");
              }
            }
          }
        }

      }

      // Reached only when every checked sheet has a range, so this warning fires only when no
      // sheet under a checked book is checked.
      if (!containsCheckedSheets)
      {
        throw new EAdxExcelAddinWarning("You haven’t selected any worksheets.\nPlease check at least one worksheet.", this.trSheets);
      }
    }

    private void FillProcessingPageInfo()
    {
      // The message for the mode is filled with the typed address for an existing worksheet, or
      // with the wording for the chosen destination otherwise. The source list shows at most 11
      // lines.
      this.lblSingleRangeAction.Text = string.Format(
        Consts.ConsolidationModeProcessingMessage[Options.DataConsolidationMode],
        Options.DestinationPlace == CopyDestination.coExistingWorksheet ? Options.DestinationTopLeftCellAddress : Consts.CopyDestinationProcessingMessage[Options.DestinationPlace]);

      this.lblSourceWorksheets.Text = GetFormattedWorksheetList(11);
    }

    private void ActionProcess_ProcessRows(Actions.ActionProcess Sender)
    {
      this.lblRowsCount.Text = Sender.ProcessedRowsCount.ToString();
    }

    /// <summary>
    /// DoEvents processes pending UI messages before the cursor is reset. Setting DialogResult on
    /// the modal form ends ShowDialog, and Execute treats only OK as success.
    /// </summary>
    void ActionProcess_AfterFinish(Actions.ActionProcess Sender, bool Success)
    {
      Application.DoEvents();
      this.Cursor = Cursors.Default;

      if (Success)
      {
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
      }
      else
      {
        // After a failed run the Stop button becomes a Close button that returns Cancel and
        // answers the Escape key.
        this.btnStop.Text = "&Close";
        this.btnStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelButton = this.btnStop;
        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      }
    }

    /// <summary>
    /// Turning KeyPreview off stops form-level key handling while the run is in progress. The
    /// progress panel is shown with the row counter still hidden.
    /// </summary>
    void ActionProcess_BeforeStart(Actions.ActionProcess Sender)
    {
      Application.DoEvents();
      this.Cursor = Cursors.WaitCursor;

      base.KeyPreview = false;
      this.pnlActionProgress.Visible = true;
      this.lblRowsCountLabel.Visible = false;
      this.lblRowsCount.Visible = false;
    }
    #endregion

    private void cdwWizard_KeyDown(object sender, KeyEventArgs e)
    {
      
    }

    private void cdwWizard_FormClosing(object sender, FormClosingEventArgs e)
    {
      
    }

    private void btnAbout_ItemClick(object sender, ItemClickEventArgs e)
    {
      using (AdxThreadInfo threadInfo = new AdxThreadInfo())
      {
        // After the About form closes, the info panels are refreshed from the same license state,
        // which the About form may have changed.
        threadInfo.ShowAboutForm(false, (Control)pcMain.SelectedTabPage);
        this.UpdateInfoPanelsState(threadInfo);
      }
    }

    private void btnHelp_ItemClick(object sender, ItemClickEventArgs e)
    {
      ShowHelp();
    }

    private void btnSupport_ItemClick(object sender, ItemClickEventArgs e)
    {
      using (AdxThreadInfo threadInfo = new AdxThreadInfo())
      {
        // The generated support mail string is passed to the shell to open.
        System.Diagnostics.Process.Start(threadInfo.GenerateSupportMail());
      }
    }

    private void btnReg_ItemClick(object sender, ItemClickEventArgs e)
    {
      ActivateProduct();
    }

    /// <summary>
    /// addFileDialog can return several files; all of them go to addClosedWorkbooks, even those
    /// already open in Excel.
    /// </summary>
    private void btnAddFiles_Click(object sender, EventArgs e)
    {
      DialogResult result = this.addFileDialog.ShowDialog();
      if (result == DialogResult.OK)
      {
        addClosedWorkbooks(this.addFileDialog.FileNames);
      }
    }

    /// <summary>
    /// Excel collections start at index 1. BeginUnboundLoad and EndUnboundLoad group all node
    /// inserts into one tree update, and EndUnboundLoad runs even if reading a workbook fails. Only
    /// the Workbooks collection is released here; each workbook object is handed to
    /// AddOpenedWorkbook.
    /// </summary>
    private void AddOpenedWorkbooks()
    {
      Excel.Workbooks books = null;
      Excel.Workbook workbook = null;
      books = adxExcelUtils.Application.Workbooks;
      this.trSheets.BeginUnboundLoad();
      try
      {
        for (int iBook = 1; iBook <= books.Count; iBook++)
        {
          workbook = (Excel.Workbook)books[iBook];
          AddOpenedWorkbook(workbook);
        }
      }
      finally
      {
        adxUtils.ReleaseComObject(books); books = null;
        this.trSheets.EndUnboundLoad();
      }
    }

    /// <summary>
    /// Builds a book node from the live workbook with one child node per worksheet name. The tree
    /// is expanded and the book node returned so callers can select it.
    /// </summary>
    private TreeListNode AddOpenedWorkbook(Excel.Workbook workbook)
    {
      Actions.OpenedWorkbookInfo bookInfo = new Actions.OpenedWorkbookInfo(workbook);
      TreeListNode bookNode = AddWorkbookNode(bookInfo);

      foreach (string sheetName in WorkbookSheetNamesReader.GetWorksheetNames(workbook, true))
      {
        Actions.SheetInfo sheetInfo = new Actions.SheetInfo(bookInfo, sheetName);
        AddSheetNode(bookNode, sheetInfo);
      }
      bookNode.ExpandAll();
      return bookNode;
    }

    /// <summary>
    /// Files are sorted case-insensitively by current culture, so new book nodes appear in name
    /// order. Paths already in the tree are skipped. Workbooks open in Excel are read from Excel,
    /// and other files are read by their file format.
    /// </summary>
    private void addClosedWorkbooks(IEnumerable<string> fileNames)
    {
      List<string> fileNameList = new List<string>(fileNames);
      fileNameList.Sort(StringComparer.CurrentCultureIgnoreCase);

      List<string> unreadBooks = new List<string>();

      bool savedUseWaitCursor = Application.UseWaitCursor;

      TreeListNode lastAddedNode = null;

      this.trSheets.BeginUnboundLoad();
      try
      {
        Application.UseWaitCursor = true;                
        foreach (String fullFileName in fileNameList)
        {
          if (IsDuplicateFileName(fullFileName)) continue;
          
          Excel.Workbook openedWorkbook = FindOpenedWorkbook(fullFileName);
          if (openedWorkbook != null)
          {
            lastAddedNode = AddOpenedWorkbook(openedWorkbook);
          }
          else if (IsXMLWorkbook(fullFileName))
          {
            lastAddedNode = addSheetsFromXMLWorkbook(fullFileName);
          }
          else if (IsExcel2003Workbook(fullFileName))
          {
            lastAddedNode = addSheetsFromExcel2003Workbook(fullFileName);
          }
          else
          {
            lastAddedNode = addSheetsFromOtherWorkbook(fullFileName);
          }

          // unreadBooks collects only files that produced no node, such as those with no readable
          // sheets. It is not read after the loop.
          if (lastAddedNode == null)
            unreadBooks.Add(fullFileName);
        }
        if (lastAddedNode != null)
        {
          lastAddedNode.Selected = true;
          lastAddedNode.TreeList.FocusedNode = lastAddedNode;
        }
      }
      finally
      {
        // The caller's wait-cursor state and the tree's batch update are restored even if reading
        // a file throws.
        Application.UseWaitCursor = savedUseWaitCursor;
        this.trSheets.EndUnboundLoad();
      }

    }

    /// <summary>
    /// Compares only the top-level book nodes' WorkbookInfo.FullName, case-insensitively with the
    /// invariant culture.
    /// </summary>
    private bool IsDuplicateFileName(string fileName)
    {
      bool result = false;
      foreach (TreeListNode node in this.trSheets.Nodes)
      {
        if (string.Equals(fileName, ((Actions.WorkbookInfo)node.Tag).FullName, StringComparison.InvariantCultureIgnoreCase))
        { 
          result = true;
          break;
        }
      }
      return result;
    }
    
    /// <summary>
    /// Returns the matching open workbook without releasing it, so the caller owns that reference.
    /// Each workbook that does not match is released right away. The Workbooks collection is
    /// released in finally, even when returning from inside the loop.
    /// </summary>
    private Excel.Workbook FindOpenedWorkbook(string fileName)
    {
      Excel.Workbook result = null;

      Excel.Workbook workbook = null;
      Excel.Workbooks books = adxExcelUtils.Application.Workbooks;
      try
      {
        for (int iBook = 1; iBook <= books.Count; iBook++)
        {
          workbook = (Excel.Workbook)books[iBook];
          if (string.Equals(fileName, workbook.FullName, StringComparison.InvariantCultureIgnoreCase))
          {
            return workbook;
          }
          else
          {
            adxUtils.ReleaseComObject(workbook); workbook = null;
          }
        }
      }
      finally
      {
        adxUtils.ReleaseComObject(books); books = null;
      }
      return result;
    }

    /// <summary>
    /// Sheet names are read from the file itself. A file with no readable names returns null, which
    /// addClosedWorkbooks records as unread.
    /// </summary>
    private TreeListNode addSheetsFromOtherWorkbook(string workbookFileName)
    {
      TreeListNode result = null;

      string[] worksheets = XLSFileSheetNamesReader.GetWorksheetNames(workbookFileName, true);
      if (worksheets.Length != 0)
      {
        result = addSheetsFromClosedWorkbook(workbookFileName, worksheets);
      }
      return result;
    }

    /// <summary>
    /// Takes the same path as addSheetsFromOtherWorkbook: names from XLSFileSheetNamesReader, and
    /// null when none are found.
    /// </summary>
    private TreeListNode addSheetsFromExcel2003Workbook(string workbookFileName)
    {
      TreeListNode result = null;

      string[] worksheets = XLSFileSheetNamesReader.GetWorksheetNames(workbookFileName, true);
      if (worksheets.Length != 0)
      {
        result = addSheetsFromClosedWorkbook(workbookFileName, worksheets);
      }
      return result;
    }
  }
}
