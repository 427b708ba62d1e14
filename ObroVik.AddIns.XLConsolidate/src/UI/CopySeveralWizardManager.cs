/*
 * Runs the CopySeveral wizard as three numbered steps: copy type, select sheets and advanced
 * options, with the destination chosen inside the advanced step. The constructor opens on the
 * copy-type tab, NextClick advances only after Validate succeeds, and Next on the advanced step
 * prepares the action data from the select-sheets tab and closes with DialogResult.OK. Tabs are
 * created on first request and cached, so their input persists when the user goes back.
 * SelectRange is overridden here to activate the chosen range while passing the application-wide
 * header setting.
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
	// CopySeveral Wizard
	//
	//    Tabs: Steps
	//
	//    CopySeveral Type         (1)
	// -> Select Sheets            (2)
	// -> Advanced Options         (3)
	//
	// -> Original
	//    Destination              (Encapsulated within Advanced Options)
	//
	[ComVisibleAttribute(false)]
	internal class CopySeveralWizardManager : DefaultWizardManager {
		/// <summary>
		/// Cached tab controls, each null until its Get method first builds it.
		/// </summary>
		private SelectSheetsTab selectSheetsTab;

		private CopySeveralTypeTab copySeveralTypeTab;
		private ConsolidateOptionsTab consolidateOptionsTab;

		private AdvCopyOptionsTab advCopyOptionsTab;
		private CopyOptionsTab copyOptionsTab;

		private DestinationTab destinationTab;

		private FinishTab finishTab;

		public CopySeveralWizardManager(CwwWizard wizard)
			: base(wizard) {
				// Clears both header-exclusion flags on the shared range-selection dialog; the tab
				// sequence differs from the other wizards, but this setup is the same.
				AddinManager.SelectRangeDialog.ExcludeHeaderRow = false;
				AddinManager.SelectRangeDialog.ExcludeFilteredHeader = false;
				// initial (active) tab
				ActiveTab = GetCopySeveralTypeTab();
		}

		// when button SelectRange (action) is pressed: handling special features
		// called for mark rectangle on arbitrary Sheets
		// attention - in general it is run BEFORE ActivateTab procedure!
		public override void SelectRange(Excel.Range range) {
			// Reads the header flag from AppOptions.Instance, the application-wide options, not
			// from the Wizard.Options that AsyncInitialize fills.
			ExcelHelper.ActivateRange(range, AppOptions.Instance.MyTablesHaveHeaders, false);
		}

		/// <summary>
		/// Defaults for CopySeveral: output goes to a new workbook starting at the wizard's local
		/// A1 address, and the consolidation mode is taken from DataConsolidationMode_NewDesign by
		/// a cast to ConsolidationMode.
		/// </summary>
		public override void AsyncInitialize() {
            Wizard.Options.DestinationPlace = CopyDestination.coNewWorkbook;
            Wizard.Options.DestinationTopLeftCellShortAddress = Wizard.CellA1LocalShortAddress;
            Wizard.Options.DataConsolidationMode = (ConsolidationMode)Wizard.Options.DataConsolidationMode_NewDesign;
        }

		/// <summary>
		/// Unlike the other wizards, the step numbers here are literals rather than values read
		/// from CurrentStep. They match what Step returns, so both must change together if the
		/// order changes.
		/// </summary>
		public override string CaptionWizard() {
			switch (ActiveTab.Id) {
				case WizardTabId.CopySeveralTypeTab:
					return String.Format(ui.CaptionWizardCopySeveralWithStep, 1, Steps);
				case WizardTabId.SelectSheetsTab:
					return String.Format(ui.CaptionWizardCopySeveralWithStep, 2, Steps);
				case WizardTabId.AdvCopyOptionsTab:
					return String.Format(ui.CaptionWizardCopySeveralWithStep, 3, Steps);
				case WizardTabId.FinishTab:
					return ui.CaptionWizardCopySeveral;
				default:
					return ui.CaptionWizardCopySeveral;
			}
		}

		/// <summary>
		/// Heading per tab; ids without a case, including the destination tab, return an empty
		/// string.
		/// </summary>
		public override string CaptionText(WizardTabId wizardTabId) {
			switch (wizardTabId) {
				case WizardTabId.CopySeveralTypeTab:
					return ui.txtTypeCopySeveral;
				case WizardTabId.SelectSheetsTab:
					return ui.txtSelectSheetsCopySeveral;
				case WizardTabId.AdvCopyOptionsTab:
					return ui.txtAddOptionsCopySeveral;
				case WizardTabId.FinishTab:
					return ui.txtFinish;
				default:
					return string.Empty;
			}
		}

		public override string StepText(WizardTabId wizardTabId) {
			return string.Empty;
		}

		// total number of steps of the wizard
		public override int Steps {
			// Three steps; Step returns this value for the finish tab and any other unmapped id.
			get { return 3; }
		}

		// number of the current step
		public override int CurrentStep {
			get { return Step(ActiveTab.Id); }
		}

		// the step number that corresponds to the specified ID
		public override int Step(WizardTabId wizardTabId) {
			// The destination tab has no case here, so it falls to the default and reports step 3.
			switch (wizardTabId) {
				case WizardTabId.CopySeveralTypeTab:
					return 1;
				case WizardTabId.SelectSheetsTab:
					return 2;
				case WizardTabId.AdvCopyOptionsTab:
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
			// On the copy-type tab no case matches, so Back stays on the first step; moving back
			// never validates.
			switch (ActiveTab.Id) {
				case WizardTabId.DestinationTab:
					ActiveTab = GetAdvCopyOptionsTab();
					break;
				case WizardTabId.AdvCopyOptionsTab:
					// back from 'Advanced' to 'Select Sheets' 
					ActiveTab = GetSelectSheetsTab();
					// Called after returning to the select-sheets tab, just as NextClick does when
					// it first arrives there.
					Wizard.EnableWizardPages();
					break;
				case WizardTabId.SelectSheetsTab:
					ActiveTab = GetCopySeveralTypeTab();
					break;
			}
		}

		// more button pressed
		// based on the active tab go to the successor tab
		// 
		// special processing for final tab
		public override void NextClick() {
			try {
				// Every forward move waits for Validate; a false result keeps the current tab.
				switch (ActiveTab.Id) {
					case WizardTabId.CopySeveralTypeTab:
						if (ActiveTab.Validate()) {
							ActiveTab = GetSelectSheetsTab();
							Wizard.EnableWizardPages(); 
							// Initialize runs only on forward entry to the select-sheets tab,
							// after it is active and pages are enabled; coming back to it with
							// Back skips this.
							ActiveTab.Initialize();				// additional settings of the tab
						}
						break;
					case WizardTabId.SelectSheetsTab:
						if (ActiveTab.Validate()) {
							ActiveTab = GetAdvCopyOptionsTab();
						}
						break;
					case WizardTabId.AdvCopyOptionsTab:
						if (ActiveTab.Validate()) {
                            // The advanced step is the last one here, so its Next does what the
                            // destination step does in the other wizards: prepare the action data
                            // from the select-sheets tab, set OK and close.
                            GetSelectSheetsTab().PrepareActionData();
							Wizard.DialogResult = DialogResult.OK;
							Wizard.Close();
						}
						break;
					// Next on the finish tab is accepted and does nothing.
					case WizardTabId.FinishTab:
						break;
				}
			}
			catch (EAdxExcelAddinException ex) {
				// common handing exception: warning ...
				if (!(ex is EAdxExcelAddinAbortException)) {
					// Warnings and the select-valid-range utility error are shown as messages and keep
					// the wizard open; aborts are silently dropped, and other errors are rethrown.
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
		// interrupt of CopySeveral operation
		public override void CancelClick() {
			// GetFinishTab builds the finish tab if it does not exist yet; the operation is
			// interrupted only when that tab is active, and the wizard always closes.
			if (ActiveTab == GetFinishTab()) {
				Wizard.ActionProcess.InterruptSearch();
			}
			Wizard.Close();
		}

		public override void SetFocusedNode(string address) {
			// Checks the field directly, so no tab is created; only the select-sheets tab receives
			// the node.
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetFocusedNode(address);
		}

		public override void SetRangeText(string address) {
			// The address goes to the select-sheets tab or to the destination tab's range box,
			// whichever is active, and is otherwise ignored.
			if (ActiveTab == selectSheetsTab)
				selectSheetsTab.SetRangeText(address, false);
			if (ActiveTab == destinationTab)
				destinationTab.edCopyDestRange.Text = address;
		}

		#region Get Tabs
		/// <summary>
		/// Each getter builds its tab on the first call with the wizard and this manager, docks it
		/// to fill and stores it, then returns that same instance afterwards.
		/// </summary>
		internal SelectSheetsTab GetSelectSheetsTab() {
			if (selectSheetsTab == null) {
				selectSheetsTab = new SelectSheetsTab(Wizard, this);
				selectSheetsTab.Dock = DockStyle.Fill;
			}
			return selectSheetsTab;
		}
		internal CopySeveralTypeTab GetCopySeveralTypeTab() {
			if (copySeveralTypeTab == null) {
				copySeveralTypeTab = new CopySeveralTypeTab(Wizard, this);
				copySeveralTypeTab.Dock = DockStyle.Fill;
			}
			return copySeveralTypeTab;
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
