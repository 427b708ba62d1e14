/*
 * Drives the consolidation wizard's page flow. DefaultWizardManager holds the wizard, its type and
 * the active tab, and its virtual hooks do nothing or return defaults. BeforeRedesignWizardManager
 * builds each tab once on first use and opens on the sheet-selection tab. Its Back and Next
 * handlers choose the next tab from the current tab's id and from
 * Wizard.Options.DataConsolidationMode. Next moves on only when the current tab validates. On the
 * destination tab it prepares the data, runs the processing and closes the wizard, turning
 * selected add-in exceptions into warnings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ObroVik.AddIns.XLConsolidate.UI
{
    /// <summary>
    /// ComVisible(false) hides the class from COM clients, and ToolboxItem(false) keeps it out of
    /// the designer toolbox.
    /// </summary>
    [global::System.Runtime.InteropServices.ComVisible(false),ToolboxItem(false)]
    public class DefaultWizardManager
    {
        #region Creater

        /// <summary>
        /// Builds a new tab on every call, unlike the cached getters in
        /// BeforeRedesignWizardManager. Unknown and any id not listed return null, so callers must
        /// check the result.
        /// </summary>
        public CustomTab GetTab(WizardTabId wizardTabId)
        {
            switch (wizardTabId)
            {
                // Gives the same null as the default branch, so Unknown cannot be told apart from
                // an unlisted id.
                case WizardTabId.Unknown: return null;

                case WizardTabId.SelectSheetsTab:
                    // Each tab gets the wizard and this manager, so it can reach the wizard's
                    // state and ask the manager to navigate.
                    return new SelectSheetsTab(Wizard, this);

                case WizardTabId.SelectColumnsTab:
                    return new SelectColumnsTab(Wizard, this);

                case WizardTabId.FinishTab:
                    return new FinishTab(Wizard, this);

                case WizardTabId.DestinationTab:
                    return new DestinationTab(Wizard, this);

                case WizardTabId.ConsolidateTypeTab:
                    return new ConsolidateTypeTab(Wizard, this);

                case WizardTabId.CopySeveralTypeTab:
                    return new CopySeveralTypeTab(Wizard, this);

                case WizardTabId.CopyOptionsTab:
                    return new CopyOptionsTab(Wizard, this);

                case WizardTabId.ConsolidateOptionsTab:
                    return new ConsolidateOptionsTab(Wizard, this);

                case WizardTabId.AdvCopyOptionsTab:
                    return new AdvCopyOptionsTab(Wizard, this);

                default:
                    return null;
            }
        }
        #endregion

        #region wizard methods

        /// <summary>
        /// Read from the wizard once in the constructor; WizardType returns this stored value and
        /// does not ask the wizard again.
        /// </summary>
        private WizardType _wizardType;
        private CwwWizard _wizard;
        /// <summary>
        /// Holds the tab last assigned through ActiveTab; only the ActiveTab setter writes it.
        /// </summary>
        private CustomTab _activeTab;

        public WizardType WizardType { get { return _wizardType; } }
        #endregion
        #region Constructor
        /// <summary>
        /// wizard must not be null, because its WizardType is read at once.
        /// </summary>
        public DefaultWizardManager(CwwWizard wizard)
        {
            _wizard = wizard;
            _wizardType = wizard.WizardType;
        }
        #endregion

        /// <summary>
        /// This and the hooks below are empty or return defaults here; subclasses override the ones
        /// they need.
        /// </summary>
        public virtual void AsyncInitialize()
        {
        }
        public virtual string CaptionWizard()
        {
            // Gives an empty caption until a subclass supplies one; StepText and CaptionText below
            // do the same.
            return string.Empty;
        }
        public virtual string StepText(WizardTabId wizardTabId)
        {
            return string.Empty;
        }
        public virtual string CaptionText(WizardTabId wizardTabId)
        {
            return string.Empty;
        }
        public CwwWizard Wizard { get { return _wizard; } }
        public CustomTab ActiveTab
        {
            get { return _activeTab; }
            // Every assignment, even of the same tab again, also calls Wizard.SetActiveTab, so the
            // wizard always shows the stored tab.
            set { _activeTab = value; Wizard.SetActiveTab(_activeTab); }
        }

        public virtual void BackClick()
        {
        }
        public virtual void NextClick()
        {
        }
        public virtual void CancelClick()
        {
        }
        public virtual void SetFocusedNode(string address)
        {
        }
        /// <summary>
        /// BeforeRedesignWizardManager does not override this, so range selections are ignored
        /// under it.
        /// </summary>
        public virtual void SelectRange(Microsoft.Office.Interop.Excel.Range range)
        {
        }
        public virtual void SetRangeText(string address)
        {
        }

        public virtual int Steps
        {
            // With Steps, CurrentStep and Step all returning 1, the base manager acts as a
            // one-step wizard.
            get { return 1; }
        }
        public virtual int CurrentStep
        {
            get { return 1; }
        }

        public virtual int Step(WizardTabId wizardTabId)
        {
            return 1;
        }
    }

    [global::System.Runtime.InteropServices.ComVisible(false)]
    class BeforeRedesignWizardManager: DefaultWizardManager
    {
        /// <summary>
        /// One cached instance per tab, made on first request, so going Back and Next shows the
        /// same control with its current state.
        /// </summary>
        private SelectSheetsTab selectSheetsTab;
        private ConsolidateTypeTab consolidateTypeTab;
        private ConsolidateOptionsTab consolidateOptionsTab;
        private AdvCopyOptionsTab advCopyOptionsTab;
        private CopyOptionsTab copyOptionsTab;
        private DestinationTab destinationTab;
        private FinishTab finishTab;

        public BeforeRedesignWizardManager(CwwWizard wizard)
            : base(wizard)
        {
            // The base constructor has already set Wizard, which the tab needs. This assignment
            // also shows the tab at once, so ActiveTab is never null after construction.
            ActiveTab = GetSelectSheetsTab();
        }

        public override void BackClick()
        {
            // The sheet-selection and finish tabs do not move back. Any other id that is not
            // listed is also ignored.
            switch (ActiveTab.Id)
            {
                case WizardTabId.SelectSheetsTab:
                    break;
                case WizardTabId.ConsolidateTypeTab:
                    ActiveTab = GetSelectSheetsTab();
                    break;
                case WizardTabId.CopyOptionsTab:
                case WizardTabId.ConsolidateOptionsTab:
                case WizardTabId.AdvCopyOptionsTab:
                    ActiveTab = GetConsolidateTypeTab();
                    // Mirrors NextClick, which also calls EnableWizardPages when it lands on the
                    // type tab.
                    Wizard.EnableWizardPages();
                    break;
                case WizardTabId.DestinationTab:
                    // Uses the same three-way choice as NextClick, so Back returns to the options
                    // tab Next came from, as long as the mode has not changed since.
                    if (Wizard.Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet)
                    {
                        ActiveTab = GetConsolidateOptionsTab();
                    }
                    else if (Wizard.Options.DataConsolidationMode == ConsolidationMode.CopyToOneSheet)
                    {
                        ActiveTab = GetAdvCopyOptionsTab();
                    }
                    else
                    {
                        ActiveTab = GetCopyOptionsTab();
                    }
                    break;
                case WizardTabId.FinishTab:
                    break;
            }
        }
        public override void NextClick()
        {
            try
            {
                // Each branch moves on only when the current tab's Validate returns true.
                // Otherwise the user stays on the tab.
                switch (ActiveTab.Id)
                {
                    case WizardTabId.SelectSheetsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetConsolidateTypeTab();
                            Wizard.EnableWizardPages();
                        }
                        break;
                    case WizardTabId.ConsolidateTypeTab:
                        if (ActiveTab.Validate())
                        {
                            // For example, ConsolidateToOneSheet leads to ConsolidateOptionsTab
                            // and CopyToOneSheet leads to AdvCopyOptionsTab. Any other mode falls
                            // through to CopyOptionsTab.
                            if (Wizard.Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet)
                            {
                                ActiveTab = GetConsolidateOptionsTab();
                            }
                            else if (Wizard.Options.DataConsolidationMode == ConsolidationMode.CopyToOneSheet)
                            {
                                ActiveTab = GetAdvCopyOptionsTab();
                            }
                            else
                            {
                                ActiveTab = GetCopyOptionsTab();
                            }
                        }
                        break;
                    case WizardTabId.CopyOptionsTab:
                    case WizardTabId.ConsolidateOptionsTab:
                    case WizardTabId.AdvCopyOptionsTab:
                        if (ActiveTab.Validate())
                        {
                            ActiveTab = GetDestinationTab();
                        }
                        // Runs whether or not validation passed, so the Next button gets focus in
                        // both cases.
                        Wizard.btnNext.Focus();
                        break;
                    case WizardTabId.DestinationTab:
                        // The source selection is checked again before running, and && skips the
                        // destination check if it fails. Close runs only after ProcessData
                        // returns, so an exception leaves the wizard open.
                        if (GetSelectSheetsTab().Validate() && ActiveTab.Validate())
                        {
                            // Uses the cached tab the user filled in, and prepares its data before
                            // ProcessData runs.
                            GetSelectSheetsTab().PrepareActionData();
                            Wizard.ProcessData();
                            Wizard.Close();
                        }
                        break;
                    case WizardTabId.FinishTab:
                        break;
                }
            }
            catch (ObroVik.AddIns.Common.XL.EAdxExcelAddinException ex)
            {
                // Abort exceptions are swallowed with no message. Warnings show their own text,
                // and a SelectValidRange utils error shows the localized select-range warning. In
                // these cases the wizard stays on the current tab.
                if (!(ex is ObroVik.AddIns.Common.XL.EAdxExcelAddinAbortException))
                {
                    if (ex is ObroVik.AddIns.Common.XL.EAdxExcelAddinWarning)
                        ObroVik.AddIns.Common.Messages.ShowWarning(ex.Message, ObroVik.AddIns.XLConsolidate.Localization.strings.ProductNameShort);
                    else if (ex is ObroVik.AddIns.Common.XL.EAdxExcelUtilsException && (ex as ObroVik.AddIns.Common.XL.EAdxExcelUtilsException).ErrorCode == ObroVik.AddIns.Common.XL.EAdxExcelUtilsException.eErrorCode.SelectValidRange)
                        ObroVik.AddIns.Common.Messages.ShowWarning(ObroVik.AddIns.Templates.Localization.messages.WarningSelectValidRange, ObroVik.AddIns.XLConsolidate.Localization.strings.ProductNameShort);
                    else
                        throw;
                }
            }
            catch 
            {
                // Exceptions that are not add-in exceptions also go out unchanged.
                throw;
            }
        }
        public override void CancelClick()
        {
            // GetFinishTab creates the finish tab the first time it is called, so this check may
            // build one. The search is stopped only while the finish tab is active, and the wizard
            // closes in every case.
            if (ActiveTab == GetFinishTab())
            {
                Wizard.ActionProcess.InterruptSearch();
            }
            Wizard.Close();
        }
        public override void SetFocusedNode(string address)
        {
            // The address is passed on only while the sheet-selection tab is showing; otherwise it
            // is dropped.
            if (ActiveTab == selectSheetsTab)
            {
                selectSheetsTab.SetFocusedNode(address);
            }
        }
        public override void SetRangeText(string address)
        {
            if (ActiveTab == selectSheetsTab)
            {
                // Passes false as the second argument of SetRangeText on the sheet-selection tab.
                selectSheetsTab.SetRangeText(address, false);
            }
            // At most one of the two branches runs, because the two tabs are different objects.
            // The destination tab gets the address written straight into its edCopyDestRange box.
            if (ActiveTab == destinationTab)
            {
                destinationTab.edCopyDestRange.Text = address;
            }
        }
        internal SelectSheetsTab GetSelectSheetsTab()
        {
            // Same lazy pattern as every getter below: create the tab on the first call, dock it
            // to fill its host, and return the cached instance after that.
            if (selectSheetsTab == null)
            {
                selectSheetsTab = new SelectSheetsTab(Wizard, this);
                selectSheetsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return selectSheetsTab;
        }        
        internal ConsolidateTypeTab GetConsolidateTypeTab()
        {
            if (consolidateTypeTab == null)
            {
                consolidateTypeTab = new ConsolidateTypeTab(Wizard, this);
                consolidateTypeTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return consolidateTypeTab;
        }
        internal ConsolidateOptionsTab GetConsolidateOptionsTab()
        {
            if (consolidateOptionsTab == null)
            {
                consolidateOptionsTab = new ConsolidateOptionsTab(Wizard, this);
                consolidateOptionsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return consolidateOptionsTab;
        }
        internal AdvCopyOptionsTab GetAdvCopyOptionsTab()
        {
            if (advCopyOptionsTab == null)
            {
                advCopyOptionsTab = new AdvCopyOptionsTab(Wizard, this);
                advCopyOptionsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return advCopyOptionsTab;
        }        
        internal CopyOptionsTab GetCopyOptionsTab()
        {
            if (copyOptionsTab == null)
            {
                copyOptionsTab = new CopyOptionsTab(Wizard, this);
                copyOptionsTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return copyOptionsTab;
        }        
        internal DestinationTab GetDestinationTab()
        {
            if (destinationTab == null)
            {
                destinationTab = new DestinationTab(Wizard, this);
                destinationTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return destinationTab;
        }
        internal FinishTab GetFinishTab()
        {
            if (finishTab == null)
            {
                finishTab = new FinishTab(Wizard, this);
                // Fill docking makes the tab take up the whole page area, the same as the other
                // tabs.
                finishTab.Dock = System.Windows.Forms.DockStyle.Fill;
            }
            return finishTab;
        }

    }
}
