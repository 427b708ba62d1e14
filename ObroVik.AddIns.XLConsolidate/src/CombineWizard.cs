/*
 * A four-step wizard that collects the settings for combining data from several sheets into one
 * sheet, on top of the CwwWizard base. The constructor sets the shared range dialog to keep header
 * rows and captures the current selection, and Initialize sets combine mode and opens sheet
 * selection. NextClick validates the active tab before moving on, and it passes through column
 * selection only when AppOptions enables it; BackClick walks the same path in reverse. The
 * destination step prepares the action data and closes with OK. Add-in exceptions raised on the
 * way become warnings or silent aborts, and any other kind is rethrown.
 */
using System;
using System.Windows.Forms;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.XLConsolidate.Localization;
using messages = ObroVik.AddIns.Templates.Localization.messages;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class CombineWizard : CwwWizard
    {
        internal CombineWizard(AddinManager manager, WizardType wizardType)
            : base(manager, wizardType)
        {
            // Both header flags are cleared so ranges picked in the shared selection dialog keep
            // their first row.
            AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
            AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
            // Captures the worksheet selection so the sheet selection step can start from it.
            PrepareSelection();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The mode is set before GetSelectSheetsTab is called, so the first tab is built for
            // combining.
            SetConsolidationMode(ConsolidationMode.CombineToOneSheet);
            // Combining defaults to copying only the columns whose names match across sheets.
            Options.CopyOnlyMatchingColumns = true;
            ActiveTab = GetSelectSheetsTab();
        }

        public override string CaptionWizard()
        {
            // Every numbered tab formats one caption with CurrentStep and the fixed total. For
            // example, with column selection off, the options tab still reads step 3 of 4. The
            // finish tab and any other id get the plain caption.
            switch (ActiveTab.Id)
            {
                case WizardTabId.SelectSheetsTab:
                    return String.Format(ui.CaptionWizardCombineWithStep, CurrentStep, Steps);
                case WizardTabId.SelectColumnsTab:
                    return String.Format(ui.CaptionWizardCombineWithStep, CurrentStep, Steps);
                case WizardTabId.AdvCopyOptionsTab:
                    return String.Format(ui.CaptionWizardCombineWithStep, CurrentStep, Steps);
                case WizardTabId.DestinationTab:
                    return String.Format(ui.CaptionWizardCombineWithStep, CurrentStep, Steps);
                case WizardTabId.FinishTab:
                    return ui.CaptionWizardCombine;
            }
            return ui.CaptionWizardCombine;
        }

        public override string CaptionText(WizardTabId wizardTabId)
        {
            // Each tab id maps to its own localized prompt, and an unmatched id gives an empty
            // string.
            switch (wizardTabId)
            {
                case WizardTabId.SelectSheetsTab:
                    return ui.txtSelectSheetsCombine;
                case WizardTabId.SelectColumnsTab:
                    return ui.txtSelectColumnsToCombine;
                case WizardTabId.AdvCopyOptionsTab:
                    return ui.txtAddOptionsCombine;
                case WizardTabId.DestinationTab:
                    return ui.txtDestination;
                case WizardTabId.FinishTab:
                    return ui.txtProcessing;
            }
            return String.Empty;
        }

        /// <summary>
        /// The count stays at four even when column selection is disabled, so the step number can
        /// jump from 1 to 3.
        /// </summary>
        public override int Steps
        {
            get { return 4; }
        }

        /// <summary>
        /// The finish tab and any unmatched id map to Steps, which is 4, so the counter never goes
        /// past the total.
        /// </summary>
        public override int Step(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                case WizardTabId.SelectSheetsTab:
                    return 1;
                case WizardTabId.SelectColumnsTab:
                    return 2;
                case WizardTabId.AdvCopyOptionsTab:
                    return 3;
                case WizardTabId.DestinationTab:
                    return 4;
                case WizardTabId.FinishTab:
                    return Steps;
            }
            return Steps;
        }

        public override void BackClick()
        {
            // There are no cases for sheet selection or the finish tab, so Back on those tabs
            // leaves the wizard as it is.
            switch (ActiveTab.Id)
            {
                case WizardTabId.DestinationTab:
                    ActiveTab = GetAdvCopyOptionsTab();
                    break;
                case WizardTabId.AdvCopyOptionsTab:
                    // Back has to mirror the forward path: when column selection is off, the
                    // options tab returns straight to sheet selection.
                    if (AppOptions.Instance.EnableSelectColumns)
                    {
                        ActiveTab = GetSelectColumnsTab();
                    }
                    else
                    {
                        ActiveTab = GetSelectSheetsTab();
                    }
                    break;
                case WizardTabId.SelectColumnsTab:
                    ActiveTab = GetSelectSheetsTab();
                    break;
            }
        }

        public override void NextClick()
        {
            try
            {
                // Each case moves on only when Validate returns true. A false result leaves
                // ActiveTab unchanged, so the user stays on the same step.
                switch (ActiveTab.Id)
                {
                    case WizardTabId.SelectSheetsTab:
                        if (ActiveTab.Validate())
                        {
                            if (AppOptions.Instance.EnableSelectColumns)
                            {
                                ActiveTab = GetSelectColumnsTab();
                                // The column tab is reinitialised each time it is entered, because
                                // the column list depends on the sheets just validated.
                                ActiveTab.Initialize();
                            }
                            else
                            {
                                ActiveTab = GetAdvCopyOptionsTab();
                            }
                        }
                        break;
                    case WizardTabId.SelectColumnsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetAdvCopyOptionsTab();
                        }
                        break;
                    case WizardTabId.AdvCopyOptionsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetDestinationTab();
                        }
                        break;
                    case WizardTabId.DestinationTab:
                        if (ActiveTab.Validate())
                        {
                            // Action data is always taken from the select sheets tab, whichever
                            // tab is last.
                            GetSelectSheetsTab().PrepareActionData();
                            // Setting DialogResult before Close lets the code that shows the form
                            // tell a finished run from a cancelled one.
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        break;
                }
            }
            catch (EAdxExcelAddinException x)
            {
                // Abort exceptions are swallowed so that a cancelled validation leaves the wizard
                // open on this step.
                if (x is EAdxExcelAddinAbortException)
                {
                }
                else if (x is EAdxExcelAddinWarning)
                {
                    // The warning carries the exception's own message, and the wizard stays on the
                    // current tab.
                    Messages.ShowWarning(this.getIcon(), x.Message, AddinManager.CurrentMessageCaption);
                }
                else if (x is EAdxExcelUtilsException && (x as EAdxExcelUtilsException).ErrorCode == EAdxExcelUtilsException.InvalidRangeAddress)
                {
                    Messages.ShowWarning(this.getIcon(), messages.WarningSelectValidRange, AddinManager.CurrentMessageCaption);
                }
                else
                {
                    // A bare throw rethrows the same exception with its original stack trace to
                    // the caller of NextClick.
                    throw;
                }
            }
        }

        public override void CancelClick()
        {
            // finishTab is checked for null first, so Cancel before processing starts simply
            // closes the form.
            if (finishTab != null && ActiveTab == finishTab)
            {
                // While the processing tab is showing, the running search is interrupted before
                // the form closes.
                ActionProcess.Instance.InterruptSearch();
            }

            Close();
        }
    }
}
