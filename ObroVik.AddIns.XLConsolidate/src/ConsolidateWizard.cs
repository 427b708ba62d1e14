/*
 * Runs a three-step consolidation wizard: sheet selection, consolidation options, then
 * destination. Construction turns off header-row exclusion in the shared range dialog and prepares
 * the selection. Initialize fixes the mode to ConsolidateToOneSheet and opens the sheet selection
 * tab. NextClick moves forward only when the active tab's Validate returns true. On the
 * destination tab it builds the action data from the sheet selection tab and closes with OK, while
 * BackClick walks the same tabs in reverse.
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
    internal class ConsolidateWizard : CwwWizard
    {
        internal ConsolidateWizard(AddinManager manager, WizardType wizardType)
            : base(manager, wizardType)
        {
            // Both header flags are cleared before PrepareSelection runs, so the selection is
            // prepared with header exclusion turned off.
            AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
            AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
            PrepareSelection();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The mode here is fixed, whatever the WizardType passed to the constructor.
            SetConsolidationMode(ConsolidationMode.ConsolidateToOneSheet);
            ActiveTab = GetSelectSheetsTab();
        }

        public override string CaptionWizard()
        {
            switch (ActiveTab.Id)
            {
                case WizardTabId.SelectSheetsTab:
                    // The three step tabs share one format string filled with CurrentStep and
                    // Steps; the finish tab and unmatched ids get the plain caption with no step
                    // numbers.
                    return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
                case WizardTabId.ConsolidateOptionsTab:
                    return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
                case WizardTabId.DestinationTab:
                    return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
                case WizardTabId.FinishTab:
                    return ui.CaptionWizardConsolidate;
            }
            return ui.CaptionWizardConsolidate;
        }

        public override string CaptionText(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                case WizardTabId.SelectSheetsTab:
                    return ui.txtSelectSheetsConsolidation;
                case WizardTabId.ConsolidateOptionsTab:
                    return ui.txtConsolidateOptions;
                case WizardTabId.DestinationTab:
                    return ui.txtDestination;
                case WizardTabId.FinishTab:
                    return ui.txtProcessing;
            }
            return String.Empty;
        }

        public override int Steps
        {
            // Fixed at three; Step maps the three step tabs to 1, 2 and 3, and the finish tab to 3
            // as well.
            get { return 3; }
        }

        public override int Step(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                case WizardTabId.SelectSheetsTab:
                    return 1;
                case WizardTabId.ConsolidateOptionsTab:
                    return 2;
                case WizardTabId.DestinationTab:
                    return 3;
                case WizardTabId.FinishTab:
                    // The finish tab and any unmatched id report the last step, so the counter
                    // reads 3 of 3 there.
                    return Steps;
            }
            return Steps;
        }

        public override void BackClick()
        {
            // There is no case for SelectSheetsTab or FinishTab, so Back does nothing on those
            // tabs.
            switch (ActiveTab.Id)
            {
                case WizardTabId.DestinationTab:
                    ActiveTab = GetConsolidateOptionsTab();
                    break;
                case WizardTabId.ConsolidateOptionsTab:
                    ActiveTab = GetSelectSheetsTab();
                    buttonNext.Focus();
                    break;
            }
        }

        public override void NextClick()
        {
            try
            {
                switch (ActiveTab.Id)
                {
                    case WizardTabId.SelectSheetsTab:
                        // When Validate returns false, the wizard stays on the current tab.
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetConsolidateOptionsTab();
                        }
                        break;
                    case WizardTabId.ConsolidateOptionsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetDestinationTab();
                        }
                        break;
                    case WizardTabId.DestinationTab:
                        if (ActiveTab.Validate())
                        {
                            // After all three tabs have validated, the action data is built from
                            // the sheet selection tab, not the destination tab; then the OK result
                            // is set before Close so the caller can read it.
                            GetSelectSheetsTab().PrepareActionData();
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        break;
                }
            }
            catch (EAdxExcelAddinException x)
            {
                // An abort exception is swallowed with no message and leaves the wizard on its
                // current tab.
                if (x is EAdxExcelAddinAbortException)
                {
                }
                else if (x is EAdxExcelAddinWarning)
                {
                    Messages.ShowWarning(this.getIcon(), x.Message, AddinManager.CurrentMessageCaption);
                }
                else if (x is EAdxExcelUtilsException && (x as EAdxExcelUtilsException).ErrorCode == EAdxExcelUtilsException.InvalidRangeAddress)
                {
                    // An invalid range address is reported as a generic prompt to select a valid
                    // range, not as the exception's own text.
                    Messages.ShowWarning(this.getIcon(), messages.WarningSelectValidRange, AddinManager.CurrentMessageCaption);
                }
                else
                {
                    // Any other add-in exception is rethrown to the caller; exceptions outside
                    // EAdxExcelAddinException are never caught here.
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
