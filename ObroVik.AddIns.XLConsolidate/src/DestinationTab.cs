/*
 * Runs the wizard step where the user picks where results go: a new workbook, a new worksheet, or
 * an existing sheet starting at a chosen cell. The constructor ticks the radio button matching
 * owner.Options.DestinationPlace, and each radio handler writes its choice back there and calls
 * UpdateState. A posted Initialize hooks ParentChanged, so the tab follows owner.RangeSelected
 * only while it is attached. Validate checks the chosen place, records the top-left address in
 * owner.Options, and releases every Excel COM object it obtained.
 */
using System;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.Templates.CustomControls;
using ObroVik.AddIns.XLConsolidate.Localization;
using Excel = Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DestinationTab : CustomTab
  {
    /// <summary>
    /// Designer container, disposed in Dispose when it was created.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private ObroVik.AddIns.XL.SelectRangeDialog selectDestinationCell;
    private ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
    private ObroVik.AddIns.AdxControls.RadioButton radioCopyToExistingSheet;
    private ObroVik.AddIns.AdxControls.RadioButton radioCopyToNewWorkbook;
    private ObroVik.AddIns.AdxControls.RadioButton radioCopyToNewSheet;
    private ObroVik.AddIns.AdxControls.Label labelRadioButtonsCaption;
    /// <summary>
    /// Holds the local address of the destination's top-left cell; UpdateState enables it only for
    /// the custom location and clears it otherwise.
    /// </summary>
    public ObroVik.AddIns.Templates.CustomControls.SelectRangeButtonEdit textBoxDestRange;

    #region constructor
    public DestinationTab(CwwWizard wizard)
      :
      base(wizard, WizardTabId.DestinationTab)
    {
      Parent = wizard;
      Id = WizardTabId.DestinationTab;
      // Controls exist only after this call, so the switch below must follow it; setting Checked
      // raises the radio handlers, which write DestinationPlace and call UpdateState.
      InitializeComponent();
      // now it is possible to access owner's controls and methods
      switch (owner.Options.DestinationPlace)
      {
        case CopyDestination.coNewWorkbook:
          radioCopyToNewWorkbook.Checked = true;
          break;
        case CopyDestination.coNewWorksheet:
          radioCopyToNewSheet.Checked = true;
          break;
        case CopyDestination.coExistingWorksheet:
          radioCopyToExistingSheet.Checked = true;
          break;
      }
      // Initialize is posted to the dispatcher rather than called here, so the ParentChanged hook
      // and the first UpdateControls happen later.
      owner.AsyncDispatcher.PostCallback("DestinationTab.Initialize", (param) =>
        Initialize(), null, 50);

      Resize += OnResize;
      
      selectDestinationCell.Title = strings.ProductName;
      
      applyLanguage();

      // set initial focus to Next button
      owner.buttonNext.Focus();
    }
    #endregion

    #region Parent properties

    /// <summary>
    /// onTextBoxDestRange_EnabledChanged passes this value to owner.EnabledSelectionManager, so
    /// selection tracking follows the address box's enabled state.
    /// </summary>
    public override bool SelectionManagerEnabled
    {
      get { return textBoxDestRange.Enabled; }
    }

    public override string CaptionBackButton
    {
      get { return ui.btnBack; }
    }

    public override string CaptionNextButton
    {
      get
      {
        // Consolidate and Combine wizards get their own caption; any other wizard type gets the
        // finish caption.
        return owner.WizardType == WizardType.Consolidate ? ui.btnNextToConsolidate :
               owner.WizardType == WizardType.Combine ? ui.btnNextToCombine :
                  ui.btnNextToFinish;
      }
    }

    public override string CaptionCancelButton
    {
      get { return ui.btnCancel; }
    }

    public override bool BackButtonVisible
    {
      get { return true; }
    }

    public override bool NextButtonVisible
    {
      get { return true; }
    }

    public override bool CancelButtonVisible
    {
      get { return true; }
    }

    public override bool BarVisible
    {
      get { return true; }
    }

    #endregion

    private void applyLanguage()
    {
      selectDestinationCell.Prompt = ui.selectDestinationCell;
      radioCopyToExistingSheet.Text = ui.rbCopyToExistingSheet;
      radioCopyToNewWorkbook.Text = ui.rbCopyToNewWorkbook;
      radioCopyToNewSheet.Text = ui.rbCopyToNewSheet;
      labelRadioButtonsCaption.Text = ui.CopyDestRadiobuttonsCaption;
      wizardStepControl.CaptionText = owner.CaptionText(Id);
    }

    internal override void Initialize()
    {
      this.ParentChanged += OnParentChanged;
      // Called once by hand so the current parent state is applied now, not only on the next
      // change.
      OnParentChanged(null, null);
      owner.buttonNext.Focus();
    }

    internal override bool Validate()
    {
      // Each destination fails with its own warning; base.Validate runs only if every check here
      // passed.
      switch (owner.Options.DestinationPlace)
      {
        case CopyDestination.coExistingWorksheet:
          {
            // Check target range

            var xlTargetRange = textBoxDestRange.Text.RangeByAddressLocal();
            // Fails if the address spans more than one area or its sheet is protected; the message
            // is shown here because the check itself shows none.
            if (!CheckSheetNotProtected(xlTargetRange))
            {
              xlTargetRange.ReleaseComObject();
              Messages.ShowWarning(owner.getIcon(), ObroVik.AddIns.Templates.Localization.messages.ProtectedSheet, AddinManager.CurrentMessageCaption);
              return false;
            }

            owner.Options.CustomDestinationTopLeftCellFullAddress = xlTargetRange.GetLocalAddress(true);

            var xlWorksheet = xlTargetRange.Worksheet;
            // Builds the block from the target cell to the sheet's last row and column, e.g.
            // target C5 gives C5 through the bottom-right corner; any value there would be
            // overwritten, so validation stops.
            var xlRangeToSheetEnd = xlWorksheet.RangeByPos(new adxRangeUtils.TExcelRangePos(
              xlTargetRange.Row,
              xlTargetRange.Column,
              xlWorksheet.RowsCount(),
              xlWorksheet.ColumnsCount()));

            // The two ranges and the worksheet are released whether or not the area is empty.
            if (!xlRangeToSheetEnd.IsEmptyValuesRange())
            {
              xlRangeToSheetEnd.ReleaseComObject();
              xlWorksheet.ReleaseComObject();
              xlTargetRange.ReleaseComObject();
              Messages.ShowWarning(owner.getIcon(), ObroVik.AddIns.Templates.Localization.messages.WarningNonEmptyCells, AddinManager.CurrentMessageCaption);
              return false;
            }

            xlRangeToSheetEnd.ReleaseComObject();
            xlWorksheet.ReleaseComObject();
            xlTargetRange.ReleaseComObject();

            // Checked after the COM objects are released; an address that formats as empty still
            // fails here.
            if (string.IsNullOrEmpty(owner.Options.CustomDestinationTopLeftCellFullAddress))
            {
              Messages.ShowWarning(owner.getIcon(), messages.msgWarningSelectDestinationTopLeftCell, AddinManager.CurrentMessageCaption);
              return false;
            }
          }
          break;

        case CopyDestination.coNewWorksheet:
          {
            // Needs an active workbook that is not protected, since a sheet must be added to it.
            if (!CheckBookNotProtected())
            {
              Messages.ShowWarning(owner.getIcon(), messages.msgUnableToAddSheetIntoProtectedWorkbook, AddinManager.CurrentMessageCaption);
              return false;
            }

            // New worksheets and new workbooks both start at cell A1; only the custom location
            // stores a full address instead.
            owner.Options.DestinationTopLeftCellShortAddress = owner.CellA1LocalAddress;
          }
          break;

        default:
          owner.Options.DestinationTopLeftCellShortAddress = owner.CellA1LocalAddress;
          break;
      }
      
      return base.Validate();
    }

    private void OnResize(object sender, EventArgs e)
    {
    }

    private void OnParentChanged(object sender, EventArgs e)
    {
      // Subscribing on attach and unsubscribing on detach keeps a detached tab from reacting to
      // Excel selections.
      if (this.Parent != null)
      {
        owner.RangeSelected += OnRangeSelected;
        this.UpdateControls();
      }
      else
        owner.RangeSelected -= OnRangeSelected;
    }

    private void OnRangeSelected(Excel.Range range)
    {
      selectTargetRange(range);
    }

    internal void UpdateControls()
    {
      UpdateState();

      // Outside one-sheet modes only the new-workbook option stays usable, so it is forced on; its
      // handler then sets DestinationPlace.
      if (!radioCopyToNewSheet.Enabled)
      {
        radioCopyToNewWorkbook.Checked = true;
      }

      if (owner.Options.DestinationPlace == CopyDestination.coExistingWorksheet)
        GetRangeByAddress(textBoxDestRange.Text, (range) => range.RangeSelect());
    }

    private void GetRangeByAddress(string address, Action<Excel.Range> getRange)
    {
      // Reads the trimmed address box; an empty box gives no range and the callback is skipped.
      string location = (textBoxDestRange.Text ?? String.Empty).Trim();
      Excel.Range range = null;
      try
      {
        range = String.IsNullOrEmpty(location) ? null : location.RangeByAddressLocal();
        if (range != null)
        {
          if (getRange != null)
            getRange(range);
          // The range is released after the callback, so callbacks must not keep it.
          adxUtils.ReleaseComObject(range);
        }
      }
      catch (Exception)
      {
        // Parse or callback errors are swallowed, so an invalid address just leaves Excel's
        // selection unchanged.
        range = null;
      }
    }

    private bool CheckBookNotProtected()
    {
      // Returns true only when Check reports Ok for both conditions; MessageType.None leaves the
      // warning to the caller.
      return LaunchConditions.Check(
        owner.getIcon(),
        AddinManager.CurrentMessageCaption,
        new[] 
        { 
          LaunchConditions.lcKind.NoActiveWorkbook,
          LaunchConditions.lcKind.ProtectedBook
        }, null, LaunchConditions.MessageType.None) == LaunchConditions.CheckResult.Ok;
    }

    private bool CheckSheetNotProtected(Excel.Range range)
    {
      return LaunchConditions.Check(
        owner.getIcon(),
        AddinManager.CurrentMessageCaption,
        new[] 
        { 
          LaunchConditions.lcKind.MultipleDataRangesSelected,
          LaunchConditions.lcKind.ProtectedSheet
        },
        range, LaunchConditions.MessageType.None) == LaunchConditions.CheckResult.Ok;
    }

    internal void UpdateState()
    {
      // Only these three modes write to one sheet, and only they allow a new sheet or a custom
      // location.
      var oneSheetMode =
        owner.Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet
        ||
        owner.Options.DataConsolidationMode == ConsolidationMode.CopyToOneSheet
        ||
        owner.Options.DataConsolidationMode == ConsolidationMode.CombineToOneSheet;

      radioCopyToNewSheet.Enabled = oneSheetMode;
      radioCopyToExistingSheet.Enabled = oneSheetMode;

      // Example: in a multi-sheet mode with the custom option checked, both options are disabled,
      // so the box is disabled and its text cleared.
      textBoxDestRange.Enabled = radioCopyToExistingSheet.Checked && radioCopyToExistingSheet.Enabled;
      if (!textBoxDestRange.Enabled)
        textBoxDestRange.Text = null;
    }

    #region radio buttons handling

    private void onRadioCopyToNewWorkbook_CheckedChanged(object sender, EventArgs e)
    {
      // Runs without looking at Checked, so it fires for the button losing its check as well as
      // the one gaining it.
      owner.Options.DestinationPlace = CopyDestination.coNewWorkbook;
      UpdateState();
    }

    private void onRadioCopyToNewSheet_CheckedChanged(object sender, EventArgs e)
    {
      owner.Options.DestinationPlace = CopyDestination.coNewWorksheet;
      UpdateState();
    }

    private void onRadioCopyToExistingSheet_CheckedChanged(object sender, EventArgs e)
    {
      owner.Options.DestinationPlace = CopyDestination.coExistingWorksheet;
      UpdateState();
      if (radioCopyToExistingSheet.Checked)
        textBoxDestRange.Focus();
    }
    #endregion

    #region selectDestinationCell handling
    private void onTextBoxDestRange_ButtonClick(object sender, EventArgs e)
    {
      SelectRangeButtonEdit ed = sender as SelectRangeButtonEdit;
      // Opens the owner's range dialog prefilled with the trimmed address; each picked range goes
      // through selectTargetRange.
      owner.ShowSelectRangeDialog((ed.Text ?? String.Empty).Trim(), (range) =>
        {
          selectTargetRange(range);
          return false;
        });
    }

    private void selectTargetRange(Excel.Range range)
    {
      // Only the first cell is kept: picking B2:D10 puts B2 in the box, while owner.SelectRange
      // still receives the whole range.
      Excel.Range cell = range.Cells[1, 1] as Excel.Range;
      if (cell != null)
      {
        textBoxDestRange.Text = ExcelHelper.GetAddressLocal(AddinManager.GetInstance().ExcelApp, cell, true);
        owner.SelectRange(range);
        // Only the cell obtained here is released; the range belongs to the caller.
        adxUtils.ReleaseComObject(cell);
      }
    }

    private void onTextBoxDestRange_EnabledChanged(object sender, EventArgs e)
    {
      owner.EnabledSelectionManager(SelectionManagerEnabled);
    }
    #endregion

    #region designer

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout; New workbook is checked by default, and applyLanguage replaces the English
    /// texts set here.
    /// </summary>
    private void InitializeComponent()
    {
      this.textBoxDestRange = new ObroVik.AddIns.Templates.CustomControls.SelectRangeButtonEdit();
      this.radioCopyToExistingSheet = new ObroVik.AddIns.AdxControls.RadioButton();
      this.radioCopyToNewWorkbook = new ObroVik.AddIns.AdxControls.RadioButton();
      this.labelRadioButtonsCaption = new ObroVik.AddIns.AdxControls.Label();
      this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
      this.radioCopyToNewSheet = new ObroVik.AddIns.AdxControls.RadioButton();
      this.selectDestinationCell = new ObroVik.AddIns.XL.SelectRangeDialog();
      this.SuspendLayout();
      // 
      // textBoxDestRange
      // 
      this.textBoxDestRange.AllowOnlyNumbers = false;
      this.textBoxDestRange.AutoResetErrorMode = true;
      this.textBoxDestRange.CheckRangeAddress = false;
      this.textBoxDestRange.EnableEvents = true;
      this.textBoxDestRange.ErrorFrame = false;
      this.textBoxDestRange.ErrorMode = ObroVik.AddIns.AdxControls.TextBoxErrorMode.None;
      this.textBoxDestRange.Location = new System.Drawing.Point(274, 200);
      this.textBoxDestRange.MaxLength = 32767;
      this.textBoxDestRange.Multiline = false;
      this.textBoxDestRange.Name = "textBoxDestRange";
      this.textBoxDestRange.PasswordChar = '\0';
      this.textBoxDestRange.Placeholder = null;
      this.textBoxDestRange.RangeAddress = "";
      this.textBoxDestRange.ReadOnly = false;
      this.textBoxDestRange.SelectRange = false;
      this.textBoxDestRange.ShowButtonsOnlyFocused = false;
      this.textBoxDestRange.Size = new System.Drawing.Size(213, 24);
      this.textBoxDestRange.TabIndex = 4;
      this.textBoxDestRange.UseDefaultStyle = true;
      this.textBoxDestRange.ButtonClick += new System.EventHandler(this.onTextBoxDestRange_ButtonClick);
      this.textBoxDestRange.EnabledChanged += new System.EventHandler(this.onTextBoxDestRange_EnabledChanged);
      // 
      // radioCopyToExistingSheet
      // 
      this.radioCopyToExistingSheet.AutoSize = true;
      this.radioCopyToExistingSheet.Location = new System.Drawing.Point(161, 202);
      this.radioCopyToExistingSheet.Name = "radioCopyToExistingSheet";
      this.radioCopyToExistingSheet.Size = new System.Drawing.Size(112, 19);
      this.radioCopyToExistingSheet.TabIndex = 3;
      this.radioCopyToExistingSheet.Text = "&Custom location:";
      this.radioCopyToExistingSheet.UseDefaultStyle = true;
      this.radioCopyToExistingSheet.CheckedChanged += new System.EventHandler(this.onRadioCopyToExistingSheet_CheckedChanged);
      // 
      // radioCopyToNewWorkbook
      // 
      this.radioCopyToNewWorkbook.AutoSize = true;
      this.radioCopyToNewWorkbook.Checked = true;
      this.radioCopyToNewWorkbook.Location = new System.Drawing.Point(161, 142);
      this.radioCopyToNewWorkbook.Name = "radioCopyToNewWorkbook";
      this.radioCopyToNewWorkbook.Size = new System.Drawing.Size(101, 19);
      this.radioCopyToNewWorkbook.TabIndex = 1;
      this.radioCopyToNewWorkbook.TabStop = true;
      this.radioCopyToNewWorkbook.Text = "New &workbook";
      this.radioCopyToNewWorkbook.UseDefaultStyle = true;
      this.radioCopyToNewWorkbook.CheckedChanged += new System.EventHandler(this.onRadioCopyToNewWorkbook_CheckedChanged);
      // 
      // labelRadioButtonsCaption
      // 
      this.labelRadioButtonsCaption.AutoSize = true;
      this.labelRadioButtonsCaption.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.labelRadioButtonsCaption.LabelType = ObroVik.AddIns.AdxControls.LabelType.Header;
      this.labelRadioButtonsCaption.Location = new System.Drawing.Point(144, 114);
      this.labelRadioButtonsCaption.Name = "labelRadioButtonsCaption";
      this.labelRadioButtonsCaption.Size = new System.Drawing.Size(82, 15);
      this.labelRadioButtonsCaption.TabIndex = 0;
      this.labelRadioButtonsCaption.Text = "Place results to:";
      // 
      // wizardStepControl
      // 
      this.wizardStepControl.CaptionText = "Choose where you want to place the results";
      this.wizardStepControl.CaptionToolTipVisible = false;
      this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
      this.wizardStepControl.Name = "wizardStepControl";
      this.wizardStepControl.PanelType = ObroVik.AddIns.AdxControls.PanelType.Header;
      this.wizardStepControl.Size = new System.Drawing.Size(538, 28);
      this.wizardStepControl.StepText = "";
      this.wizardStepControl.TabIndex = 0;
      this.wizardStepControl.Text = null;
      // 
      // radioCopyToNewSheet
      // 
      this.radioCopyToNewSheet.AutoSize = true;
      this.radioCopyToNewSheet.Location = new System.Drawing.Point(161, 172);
      this.radioCopyToNewSheet.Name = "radioCopyToNewSheet";
      this.radioCopyToNewSheet.Size = new System.Drawing.Size(102, 19);
      this.radioCopyToNewSheet.TabIndex = 2;
      this.radioCopyToNewSheet.Text = "New work&sheet";
      this.radioCopyToNewSheet.UseDefaultStyle = true;
      this.radioCopyToNewSheet.CheckedChanged += new System.EventHandler(this.onRadioCopyToNewSheet_CheckedChanged);
      // 
      // selectDestinationCell
      // 
      this.selectDestinationCell.ExcludeFilteredHeader = false;
      this.selectDestinationCell.ExcludeHeaderRow = true;
      this.selectDestinationCell.HideActiveForm = true;
      this.selectDestinationCell.Prompt = "Select the top left cell for the resulting table";
      this.selectDestinationCell.Title = null;
      // 
      // DestinationTab
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.textBoxDestRange);
      this.Controls.Add(this.radioCopyToExistingSheet);
      this.Controls.Add(this.radioCopyToNewWorkbook);
      this.Controls.Add(this.labelRadioButtonsCaption);
      this.Controls.Add(this.wizardStepControl);
      this.Controls.Add(this.radioCopyToNewSheet);
      this.Name = "DestinationTab";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
