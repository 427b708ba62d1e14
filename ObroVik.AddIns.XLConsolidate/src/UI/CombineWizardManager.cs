/*
 * Runs the Combine wizard as four numbered steps: select sheets, select columns, advanced copy
 * options and destination. NextClick moves ActiveTab forward only when the current tab's Validate
 * returns true, while BackClick steps back without validating. Each tab control is built by its
 * Get method on first request and then cached in a field, so input entered on a tab survives
 * moving away and back. On the destination step a successful Next has the select-sheets tab
 * prepare the action data, then closes the wizard with DialogResult.OK. The caption and step
 * counter come from mapping ActiveTab.Id to step numbers.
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
	// Combine Wizard
	//
	//    Tabs: Steps
	//
	//    Select Sheets            (1) 
	// -> Select Columns           (2) 
	// -> Advanced Options         (3)
	// -> Destination              (4)
	// 
	[ComVisibleAttribute(false)]
	internal class CombineWizardManager : DefaultWizardManager {
		/// <summary>
		/// Tab controls, each null until its Get method first creates it and then reused for the
		/// life of this manager.
		/// </summary>
		private SelectSheetsTab selectSheetsTab;
		private SelectColumnsTab selectColumnsTab;

		private ConsolidateTypeTab consolidateTypeTab;
		private ConsolidateOptionsTab consolidateOptionsTab;

		private AdvCopyOptionsTab advCopyOptionsTab;
		private CopyOptionsTab copyOptionsTab;

		private DestinationTab destinationTab;

		private FinishTab finishTab;

		public CombineWizardManager(CwwWizard wizard)
			: base(wizard) {
				// The range-selection dialog is held by AddinManager and shared, so both
				// header-exclusion flags are reset here before the first tab is created; the
				// Consolidate and CopySeveral managers set them the same way in their
				// constructors.
				AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
				AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
				// initial (active) tab
				ActiveTab = GetSelectSheetsTab();
		}

		/// <summary>
		/// Seeds the shared wizard options for Combine: copy into one sheet, treat tables as having
		/// headers, and copy only matching columns. These assignments overwrite whatever values the
		/// options held before.
		/// </summary>
		public override void AsyncInitialize() {
            Wizard.Options.DataConsolidationMode = ConsolidationMode.CopyToOneSheet;
            Wizard.Options.MyTablesHaveHeaders = true;
            Wizard.Options.CopyOnlyMatchingColumns = true;
        }

		/// <summary>
		/// Every numbered step fills one format string with CurrentStep and Steps, so the
		/// select-columns tab shows step 2 of 4. The finish tab and any unmapped tab get the plain
		/// caption with no step.
		/// </summary>
		public override string CaptionWizard() {
			switch (ActiveTab.Id) {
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
				default:
					return ui.CaptionWizardCombine;
			}
		}

		/// <summary>
		/// Heading for a given tab; an id with no case here yields an empty string rather than an
		/// error.
		/// </summary>
		public override string CaptionText(WizardTabId wizardTabId) {
			switch (wizardTabId) {
				case WizardTabId.SelectSheetsTab:
					return ui.txtSelectSheetsCombine;
				case WizardTabId.SelectColumnsTab:
					return ui.txtSelectColumnsToCombine;
				case WizardTabId.AdvCopyOptionsTab:
					return ui.txtAddOptionsCombine;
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
			get {
				return 4;
			}
		}

		// number of the current step
		public override int CurrentStep {
			get {
				return Step(ActiveTab.Id);
			}
		}

		/// <summary>
		/// Maps a tab id to its position in the sequence; CurrentStep and CaptionWizard both rely
		/// on it, so reordering tabs means changing these numbers together with NextClick and
		/// BackClick.
		/// </summary>
		public override int Step(WizardTabId wizardTabId) {
			switch (wizardTabId) {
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
				default:
					return Steps;
			}
		}

		// less button pressed
		// 
		// back to the predecessor tab
		public override void BackClick() {
			// There is no case for the select-sheets tab, so Back on the first step leaves
			// ActiveTab unchanged. Moving back never calls Validate, so an invalid entry on the
			// current tab does not block it.
			switch (ActiveTab.Id) {
				case WizardTabId.DestinationTab:
					ActiveTab = GetAdvCopyOptionsTab();
					break;
				case WizardTabId.AdvCopyOptionsTab:
					// back from 'Advanced' to 'Select Columns' 
					ActiveTab = GetSelectColumnsTab();
					// Called after ActiveTab changes, matching NextClick, which does the same when
					// it first reaches the select-columns tab.
					Wizard.EnableWizardPages(); // for Combine wizard
					break;
				case WizardTabId.SelectColumnsTab:
					ActiveTab = GetSelectSheetsTab();
					break;
			}
		}

		// more button pressed
		// based on the active tab go to the successor tab
		// 
		// special processing for final tab
		public override void NextClick() {
			// Each case validates the active tab and only then advances; a failed Validate leaves
			// the user on the same step with nothing else changed.
			try {
				switch (ActiveTab.Id) {
					case WizardTabId.SelectSheetsTab:
						if (ActiveTab.Validate()) {
							ActiveTab = GetSelectColumnsTab();
							Wizard.EnableWizardPages(); // for Combine wizard
							// Runs after the tab becomes active and pages are enabled, and only on
							// forward entry from the select-sheets step; returning to the columns
							// tab with Back does not repeat it.
							ActiveTab.Initialize();				// additional settings of the tab
						}
						break;

					case WizardTabId.SelectColumnsTab:
						if (ActiveTab.Validate()) {
							ActiveTab = GetAdvCopyOptionsTab();
							Wizard.EnableWizardPages(); // for Combine wizard
						}
						break;

					case WizardTabId.AdvCopyOptionsTab:
						if (ActiveTab.Validate())
							ActiveTab = GetDestinationTab();
						break;

					case WizardTabId.DestinationTab:
						if (ActiveTab.Validate()) {
                            // The select-sheets tab builds the action data only at this final
                            // step, after every tab has validated; DialogResult is set before
                            // Close so the caller reads OK.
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
					// A warning or the select-valid-range utility error shows a message box and keeps
					// the current tab; an abort is ignored, and anything else propagates to the caller.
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
			// GetFinishTab creates the finish tab on its first call, so this comparison can build
			// it even when it was never shown. The interrupt runs only while the finish tab is
			// active; the wizard closes in every case.
			if (ActiveTab == GetFinishTab()) {
				Wizard.ActionProcess.InterruptSearch();
			}
			Wizard.Close();
		}

		public override void SetFocusedNode(string address) {
			// Compared against the field, not the getter, so nothing is created; a node is focused
			// only while the select-sheets tab is showing.
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetFocusedNode(address);
		}

		/// <summary>
		/// A picked address goes to whichever of the two tabs that accept one is active; on any
		/// other tab it is dropped.
		/// </summary>
		public override void SetRangeText(string address) {
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetRangeText(address, false);
			if (ActiveTab == destinationTab)
				destinationTab.edCopyDestRange.Text = address;
		}

		#region Get Tabs
		/// <summary>
		/// Every getter follows one pattern: on the first call construct the tab with the wizard
		/// and this manager, dock it to fill its container and store it; later calls return the
		/// stored instance.
		/// </summary>
		internal SelectSheetsTab GetSelectSheetsTab() {
			if (selectSheetsTab == null) {
				selectSheetsTab = new SelectSheetsTab(Wizard, this);
				selectSheetsTab.Dock = DockStyle.Fill;
			}
			return selectSheetsTab;
		}
		internal ConsolidateTypeTab GetConsolidateTypeTab() {
			if (consolidateTypeTab == null) {
				consolidateTypeTab = new ConsolidateTypeTab(Wizard, this);
				consolidateTypeTab.Dock = DockStyle.Fill;
			}
			return consolidateTypeTab;
		}
		internal SelectColumnsTab GetSelectColumnsTab() {
			if (selectColumnsTab == null) {
				selectColumnsTab = new SelectColumnsTab(Wizard, this);
				selectColumnsTab.Dock = DockStyle.Fill;
			}
			return selectColumnsTab;
		}
		internal ConsolidateOptionsTab GetConsolidateOptionsTab() {
			if (consolidateOptionsTab == null) {
				consolidateOptionsTab = new ConsolidateOptionsTab(Wizard, this);
				consolidateOptionsTab.Dock = DockStyle.Fill;
			}
			return consolidateOptionsTab;
		}
		internal AdvCopyOptionsTab GetAdvCopyOptionsTab() {
			if (advCopyOptionsTab == null) {
				advCopyOptionsTab = new AdvCopyOptionsTab(Wizard, this);
				advCopyOptionsTab.Dock = DockStyle.Fill;
			}
			return advCopyOptionsTab;
		}
		internal CopyOptionsTab GetCopyOptionsTab() {
			if (copyOptionsTab == null) {
				copyOptionsTab = new CopyOptionsTab(Wizard, this);
				copyOptionsTab.Dock = DockStyle.Fill;
			}
			return copyOptionsTab;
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
