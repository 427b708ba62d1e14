/*
 * Runs the Consolidate wizard as three numbered steps: select sheets, consolidate options and
 * destination. NextClick advances ActiveTab only after the current tab validates, BackClick
 * returns one step without validating, and Next on the destination step has the select-sheets tab
 * prepare the action data before closing with DialogResult.OK. Tab controls are created lazily and
 * cached in fields, so their contents persist across Back and Next.
 */
using System;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using ObroVik.AddIns.XLConsolidate.Actions;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XLConsolidate.Localization;

namespace ObroVik.AddIns.XLConsolidate.UI {
	// Consolidate Wizard
	//
	//    Tabs: Steps
	//
	//    Select Sheets            (1) 
	// -> Consolidate Options      (2)
	// -> Destination              (3)
	//
	[ComVisibleAttribute(false)]
	internal class ConsolidateWizardManager : DefaultWizardManager {
		/// <summary>
		/// Cached tab controls, each null until first requested through its Get method.
		/// </summary>
		private SelectSheetsTab selectSheetsTab;
		private ConsolidateOptionsTab consolidateOptionsTab;
		private DestinationTab destinationTab;
		private FinishTab finishTab;

		public ConsolidateWizardManager(CwwWizard wizard)
			: base(wizard) {
				// Resets the header-exclusion flags of the range-selection dialog shared through
				// AddinManager before the first tab appears.
				AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
				AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
				// initial (active) tab
				ActiveTab = GetSelectSheetsTab();
		}

		/// <summary>
		/// Only the consolidation mode is set here; the header and column-matching options keep
		/// whatever values they already had.
		/// </summary>
		public override void AsyncInitialize() {
            Wizard.Options.DataConsolidationMode = ConsolidationMode.ConsolidateToOneSheet;
        }

		/// <summary>
		/// The three steps share one format string filled with CurrentStep and Steps, for example
		/// step 3 of 3 on the destination tab; the finish tab and unmapped tabs get the plain
		/// caption.
		/// </summary>
		public override string CaptionWizard() {
			switch (ActiveTab.Id) {
				case WizardTabId.SelectSheetsTab:
					return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
				case WizardTabId.ConsolidateOptionsTab:
					return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
				case WizardTabId.DestinationTab:
					return String.Format(ui.CaptionWizardConsolidateWithStep, CurrentStep, Steps);
				case WizardTabId.FinishTab:
					return ui.CaptionWizardConsolidate;
				default:
					return ui.CaptionWizardConsolidate;
			}
		}

		/// <summary>
		/// Heading per tab; unknown ids give an empty string.
		/// </summary>
		public override string CaptionText(WizardTabId wizardTabId) {
			switch (wizardTabId) {
				case WizardTabId.SelectSheetsTab:
					return ui.txtSelectSheetsConsolidation;
				case WizardTabId.ConsolidateOptionsTab:
					return ui.txtConsolidateOptions;
				case WizardTabId.DestinationTab:
					return ui.txtDestination;
				case WizardTabId.FinishTab:
					return ui.txtFinish;
				default:
					return string.Empty;
			}
		}

		public override string StepText(WizardTabId wizardTabId) {
			return string.Empty;
		}

		// total number of steps of the current wizard
		public override int Steps {
			// Fixed at three; Step reuses this value for the finish tab and unmapped ids.
			get { return 3; }
		}

		// number of the current step
		public override int CurrentStep {
			get { return Step(ActiveTab.Id); }
		}

		/// <summary>
		/// Position of each tab in the sequence, used by CurrentStep for the caption.
		/// </summary>
		public override int Step(WizardTabId wizardTabId) {
			switch (wizardTabId) {
				case WizardTabId.SelectSheetsTab:
					return 1;
				case WizardTabId.ConsolidateOptionsTab:
					return 2;
				case WizardTabId.DestinationTab:
					return 3;
				case WizardTabId.FinishTab:
					return Steps;
				default:
					return Steps;
			}
		}

		// less button pressed
		// 
		// back to the predecessor tab
		public override void BackClick() {
			// Back does nothing on the select-sheets tab, and unlike Combine it does not call
			// EnableWizardPages after switching.
			switch (ActiveTab.Id) {
				case WizardTabId.ConsolidateOptionsTab:
					ActiveTab = GetSelectSheetsTab();
					break;
				case WizardTabId.DestinationTab:
					ActiveTab = GetConsolidateOptionsTab();
					break;
			}
		}

		// more button pressed
		// based on the active tab go to the successor tab
		// 
		// special processing for final tab
		public override void NextClick() {
			try {
				// Forward moves are gated by Validate; a false result leaves ActiveTab unchanged.
				switch (ActiveTab.Id) {
					case WizardTabId.SelectSheetsTab:
						if (ActiveTab.Validate()) {
							ActiveTab = GetConsolidateOptionsTab();
							Wizard.EnableWizardPages();
						}
						break;
					// This case differs from the others: the focus call below sits outside the if,
					// so it runs whether or not validation passed.
					case WizardTabId.ConsolidateOptionsTab:
						if (ActiveTab.Validate())
							ActiveTab = GetDestinationTab();	
						Wizard.btnNext.Focus();			// initially in the sense of design is disabled, and its visibility is determined inside the container
						break;
					case WizardTabId.DestinationTab:
						if (ActiveTab.Validate()) {
                            // Action data is prepared from the select-sheets tab only after the
                            // destination validates, and DialogResult is set before Close so the
                            // caller sees OK.
                            GetSelectSheetsTab().PrepareActionData();       
							Wizard.DialogResult = DialogResult.OK;
							Wizard.Close();
						}
						break;
				}
			}
			catch (EAdxExcelAddinException ex) {
				// common handing exception: warning ...
				if (!(ex is EAdxExcelAddinAbortException)) {
					// Warnings and the select-valid-range utility error become message boxes and leave
					// the wizard open on the same tab; an abort exception is swallowed silently, and every
					// other add-in exception is rethrown.
					if (ex is EAdxExcelAddinWarning) {
						Messages.ShowWarning(ex.Message, strings.ProductNameShort);
					}
					else if ((ex is EAdxExcelUtilsException) && ((ex as EAdxExcelUtilsException).ErrorCode == EAdxExcelUtilsException.eErrorCode.SelectValidRange)) {
						Messages.ShowWarning(Templates.Localization.messages.WarningSelectValidRange, strings.ProductNameShort);
					}
					else
						throw;
				}
			}
			catch {
				// Unexpected error
				// For example, EAdxExcelAddinProtectedException, EAdxExcelUtilsException...
				throw;
			}
		}

		// cancel button pressed
		//
		// interrupt of consolidation operation
		public override void CancelClick() {
			// Calling GetFinishTab creates that tab if needed; the operation is interrupted only
			// while it is active, and the wizard closes either way.
			if (ActiveTab == GetFinishTab()) {
				Wizard.ActionProcess.InterruptSearch();
			}
			Wizard.Close();
		}

		public override void SetFocusedNode(string address) {
			// Uses the field, so no tab is created; the call is ignored unless the select-sheets
			// tab is showing.
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetFocusedNode(address);
		}

		/// <summary>
		/// The address reaches the select-sheets tab or the destination tab, whichever is active;
		/// otherwise it is discarded.
		/// </summary>
		public override void SetRangeText(string address) {
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetRangeText(address, false);
			if (ActiveTab == destinationTab)
				destinationTab.edCopyDestRange.Text = address;
		}

		#region Get Tabs
		/// <summary>
		/// Lazy getters: the first call builds the tab with the wizard and this manager and docks
		/// it to fill; later calls return the same instance.
		/// </summary>
		internal SelectSheetsTab GetSelectSheetsTab() {
			if (selectSheetsTab == null) {
				selectSheetsTab = new SelectSheetsTab(Wizard, this);
				selectSheetsTab.Dock = DockStyle.Fill;
			}
			return selectSheetsTab;
		}
		internal ConsolidateOptionsTab GetConsolidateOptionsTab() {
			if (consolidateOptionsTab == null) {
				consolidateOptionsTab = new ConsolidateOptionsTab(Wizard, this);
				consolidateOptionsTab.Dock = DockStyle.Fill;
			}
			return consolidateOptionsTab;
		}
		internal DestinationTab GetDestinationTab() {
			if (destinationTab == null) {
				destinationTab = new DestinationTab(Wizard, this);
				destinationTab.Dock = DockStyle.Fill;
			}
			return destinationTab;
		}
		internal FinishTab GetFinishTab() {
			if (finishTab == null) {
				finishTab = new FinishTab(Wizard, this);
				finishTab.Dock = DockStyle.Fill;
			}
			return finishTab;
		}
		#endregion
	}
}
