/*
 * Runs a wizard for copying several sheets, which starts in one of two ways. A plain CopySeveral
 * starts at a tab where the copy type is chosen. Copy1Several to Copy4Several each preset a
 * ConsolidationMode and skip that tab. Forward steps go from type to sheet selection to advanced
 * options, each gated by Validate. The last step builds the action data from the sheet selection
 * tab and closes with OK. The selectionPrepared flag lets PrepareSelection run at most once per
 * wizard, whether sheet selection is reached from Initialize or from NextClick.
 */
using System;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.XLConsolidate.Localization;
using messages = ObroVik.AddIns.Templates.Localization.messages;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class CopySeveralWizard : CwwWizard
    {
        /// <summary>
        /// Becomes true after the first PrepareSelection call, so going back to the type tab and
        /// pressing Next again does not prepare the selection a second time.
        /// </summary>
        private bool selectionPrepared;

        internal CopySeveralWizard(AddinManager manager, WizardType wizardType)
            : base(manager, wizardType)
        {
            // Unlike ConsolidateWizard, the constructor does not call PrepareSelection; it is
            // deferred until the sheet selection tab is first shown.
            AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
            AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The defaults are written before any mode is applied: the copy goes to a new
            // workbook, with its top-left cell at CellA1LocalAddress.
            Options.DestinationPlace = CopyDestination.coNewWorkbook;
            Options.DestinationTopLeftCellShortAddress = CellA1LocalAddress;
            // The mode already held in Options is applied first; each preset case below overwrites
            // Options.DataCopySeveralMode and applies it again.
            SetConsolidationMode(Options.DataCopySeveralMode);

            switch (WizardType)
            {
                case WizardType.CopySeveral:
                    // Only this case leaves PrepareSelection to NextClick, which calls it when the
                    // user leaves the type tab.
                    ActiveTab = GetCopySeveralTypeTab();
                    break;
                case WizardType.Copy1Several:
                    // Each preset pairs one WizardType with one mode, here Copy1Several with
                    // CopyToOneSheetPerBook. It then opens and initializes the sheet selection tab
                    // directly.
                    Options.DataCopySeveralMode = ConsolidationMode.CopyToOneSheetPerBook;
                    SetConsolidationMode(Options.DataCopySeveralMode);
                    ActiveTab = GetSelectSheetsTab();
                    ActiveTab.Initialize();
                    if (!selectionPrepared)
                    {
                        PrepareSelection();
                        selectionPrepared = true;
                    }
                    break;
                case WizardType.Copy2Several:
                    Options.DataCopySeveralMode = ConsolidationMode.CopyAndGroupSameNameSheet;
                    SetConsolidationMode(Options.DataCopySeveralMode);
                    ActiveTab = GetSelectSheetsTab();
                    ActiveTab.Initialize();
                    if (!selectionPrepared)
                    {
                        PrepareSelection();
                        selectionPrepared = true;
                    }
                    break;
                case WizardType.Copy3Several:
                    Options.DataCopySeveralMode = ConsolidationMode.CopySheetsToOneBook;
                    SetConsolidationMode(Options.DataCopySeveralMode);
                    ActiveTab = GetSelectSheetsTab();
                    ActiveTab.Initialize();
                    if (!selectionPrepared)
                    {
                        PrepareSelection();
                        selectionPrepared = true;
                    }
                    break;
                case WizardType.Copy4Several:
                    Options.DataCopySeveralMode = ConsolidationMode.CopyToOneSheet;
                    SetConsolidationMode(Options.DataCopySeveralMode);
                    ActiveTab = GetSelectSheetsTab();
                    ActiveTab.Initialize();
                    if (!selectionPrepared)
                    {
                        PrepareSelection();
                        selectionPrepared = true;
                    }
                    break;
            }
        }

        public override void SelectRange(Range range)
        {
            // Selecting a range here passes it to ExcelHelper.ActivateRange with both flags false.
            ExcelHelper.ActivateRange(range, false, false);
        }

        public override string CaptionWizard()
        {
            switch (ActiveTab.Id)
            {
                case WizardTabId.CopySeveralTypeTab:
                    // The step numbers are literals, not CurrentStep, so sheet selection always
                    // reads step 2, even when a preset type skipped the type tab.
                    return String.Format(ui.CaptionWizardCopySeveralWithStep, 1, Steps);
                case WizardTabId.SelectSheetsTab:
                    return String.Format(ui.CaptionWizardCopySeveralWithStep, 2, Steps);
                case WizardTabId.AdvCopyOptionsTab:
                    return String.Format(ui.CaptionWizardCopySeveralWithStep, 3, Steps);
                case WizardTabId.FinishTab:
                    return ui.CaptionWizardCopySeveral;
            }
            return ui.CaptionWizardCopySeveral;
        }

        public override string CaptionText(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                case WizardTabId.CopySeveralTypeTab:
                    return ui.txtTypeCopySeveral;
                case WizardTabId.SelectSheetsTab:
                    return ui.txtSelectSheetsCopySeveral;
                case WizardTabId.AdvCopyOptionsTab:
                    return ui.txtAddOptionsCopySeveral;
                case WizardTabId.FinishTab:
                    return ui.txtProcessing;
            }
            return String.Empty;
        }

        public override int Steps
        {
            // Counts the type, sheet selection and advanced options tabs; the finish tab and
            // unmatched ids also report 3.
            get { return 3; }
        }

        public override int Step(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                case WizardTabId.CopySeveralTypeTab:
                    return 1;
                case WizardTabId.SelectSheetsTab:
                    return 2;
                case WizardTabId.AdvCopyOptionsTab:
                    return 3;
                case WizardTabId.FinishTab:
                    return Steps;
            }
            return Steps;
        }

        public override void BackClick()
        {
            switch (ActiveTab.Id)
            {
                case WizardTabId.DestinationTab:
                    ActiveTab = GetAdvCopyOptionsTab();
                    break;
                case WizardTabId.AdvCopyOptionsTab:
                    ActiveTab = GetSelectSheetsTab();
                    buttonNext.Focus();
                    break;
                case WizardTabId.SelectSheetsTab:
                    // Back from sheet selection returns to the type tab, even when the wizard
                    // started with a preset type.
                    ActiveTab = GetCopySeveralTypeTab();
                    break;
            }
        }

        public override void NextClick()
        {
            try
            {
                switch (ActiveTab.Id)
                {
                    case WizardTabId.CopySeveralTypeTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetSelectSheetsTab();
                            // The sheet tab is re-initialized on every forward move from the type
                            // tab, while the selection is prepared only the first time.
                            ActiveTab.Initialize();
                            if (!selectionPrepared)
                            {
                                PrepareSelection();
                                selectionPrepared = true;
                            }
                        }
                        break;
                    case WizardTabId.SelectSheetsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetAdvCopyOptionsTab();
                        }
                        break;
                    case WizardTabId.AdvCopyOptionsTab:
                        if (ActiveTab.Validate())
                        {
                            // Once advanced options validate, the action data comes from the sheet
                            // selection tab; the OK result is set before Close so the caller can
                            // read it.
                            GetSelectSheetsTab().PrepareActionData();
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        break;
                }
            }
            catch (EAdxExcelAddinException x)
            {
                // An abort is swallowed silently. Warnings and invalid range addresses are shown
                // as messages, and the wizard stays on its current tab.
                if (x is EAdxExcelAddinAbortException)
                {
                }
                else if (x is EAdxExcelAddinWarning)
                {
                    Messages.ShowWarning(this.getIcon(), x.Message, AddinManager.CurrentMessageCaption);
                }
                else if (x is EAdxExcelUtilsException && (x as EAdxExcelUtilsException).ErrorCode == EAdxExcelUtilsException.InvalidRangeAddress)
                {
                    Messages.ShowWarning(this.getIcon(), messages.WarningSelectValidRange, AddinManager.CurrentMessageCaption);
                }
                else
                {
                    // Other add-in exceptions are rethrown to the caller.
                    throw;
                }
            }
        }

        public override void CancelClick()
        {
            // The running process is interrupted only when the finish tab is showing; on any other
            // tab Cancel just closes.
            if (ActiveTab == finishTab)
            {
                ActionProcess.Instance.InterruptSearch();
            }

            Close();
        }
    }
}
