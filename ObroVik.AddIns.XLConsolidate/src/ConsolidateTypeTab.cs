/*
 * Shows a wizard step where the user picks one of five consolidation modes, using check edits that
 * act as radio buttons. The constructor registers these controls with the owning wizard's
 * ConsolidationMode_RadioButtons group, keyed by ConsolidationMode. It then selects the mode
 * stored in owner.Options. Initialize runs later through the wizard's dispatcher and hooks
 * ParentChanged. Each time the tab gets a parent, the stored mode is pushed back into the group.
 * When the user changes a button, the group's value is written into Options. Both paths then call
 * ActionProcess.UpdateSelection(false, false).
 */
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Common.Windows;
using ObroVik.AddIns.Templates.CustomControls;
using ObroVik.AddIns.XLConsolidate.UI;
using DevExpress.XtraEditors;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.AddIns.XLConsolidate
{
    public partial class ConsolidateTypeTab : CustomTab
    {
        /// <summary>
        /// Wizard that owns this tab; it holds the shared options, the radio-button groups, the
        /// dispatcher and the action process.
        /// </summary>
        private CwwWizard owner;

        public ConsolidateTypeTab(CwwWizard wizard, ObroVik.AddIns.XLConsolidate.UI.DefaultWizardManager wizardManager) : 
                base(ObroVik.AddIns.XLConsolidate.UI.WizardTabId.ConsolidateTypeTab, wizardManager)
        {
            owner = wizard;

            this.Id = AddIns.XLConsolidate.UI.WizardTabId.ConsolidateTypeTab;
            InitializeComponent();
            // Initialize is not run inline. It is posted to the owner's dispatcher under a named
            // key, with a null parameter and the argument 50.
            owner.AsyncDispatcher.PostCallback("ConsolidateTypeTab.Initialize", delegate (object param)
            {
                this.Initialize();
            }, null, 50);
            this.Resize += OnResize;

            // init radiobutton
            owner.ConsolidationMode_RadioButtons.Add(ConsolidationMode.ConsolidateToOneSheet, this.rbModeConsolidateToOneSheet);
            owner.ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyToOneSheet, this.rbModeCopyToOneSheet);
            owner.ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyToOneSheetPerBook, this.rbModeCopyToOneSheetPerBook);
            owner.ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyAndGroupSameNameSheet, this.rbModeCopyAndGroupSameNameSheet);
            owner.ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopySheetsToOneBook, this.rbModeCopySheetsToOneBook);
            // These three CopyDestination entries get new CheckEdit instances that are never added
            // to this tab's Controls collection.
            owner.CopyDestination_RadioButtons.Add(CopyDestination.coNewWorkbook, new DevExpress.XtraEditors.CheckEdit());
            owner.CopyDestination_RadioButtons.Add(CopyDestination.coNewWorksheet, new DevExpress.XtraEditors.CheckEdit());
            owner.CopyDestination_RadioButtons.Add(CopyDestination.coExistingWorksheet, new DevExpress.XtraEditors.CheckEdit());
            // All five mode buttons are registered before Value is set, so the group can check the
            // one matching the stored option. This overrides the designer default, which checks
            // rbModeConsolidateToOneSheet.
            owner.ConsolidationMode_RadioButtons.Value = owner.Options.DataConsolidationMode;

            UpdateDPI();

            applyLanguage();
            // Runs after UpdateDPI, so any DPI-specific offset applied to pictureEdit3 is already
            // in place when controls are relocated.
            DPIUtils.RelocateDPIManually(this, false, false);
        }

        #region CustomTab methods implementation 

        /// <summary>
        /// This step turns off the wizard's selection manager.
        /// </summary>
        public override bool SelectionManagerEnabled
        {
            get { return false; }
        }

        public override string CaptionWizard
        {
            get { return WizardManager.CaptionWizard(); }
        }

        public override string CaptionBackButton
        {
            get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnBack; }
        }

        public override string CaptionNextButton
        {
            get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNext; }
        }

        public override string CaptionCancelButton
        {
            get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnCancel; }
        }

        public override bool BackButtonVisible
        {
            // Back is hidden on this tab, while Next and Cancel are shown.
            get { return false; }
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

        #region Privat routines

        private void applyLanguage()
        {
            this.rbModeCopySheetsToOneBook.Properties.Caption = ObroVik.AddIns.XLConsolidate.Localization.ui.rbModeCopySheetsToOneBook;
            this.rbModeCopyAndGroupSameNameSheet.Properties.Caption = ObroVik.AddIns.XLConsolidate.Localization.ui.rbModeCopyAndGroupSameNameSheet;
            this.rbModeCopyToOneSheetPerBook.Properties.Caption = ObroVik.AddIns.XLConsolidate.Localization.ui.rbModeCopyToOneSheetPerBook;
            this.rbModeCopyToOneSheet.Properties.Caption = ObroVik.AddIns.XLConsolidate.Localization.ui.rbModeCopyToOneSheet;
            this.rbModeConsolidateToOneSheet.Properties.Caption = ObroVik.AddIns.XLConsolidate.Localization.ui.rbModeConsolidateToOneSheet;
            this.ModePageSelectModeRadiobuttonsCaption.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.ModePageSelectModeRadiobuttonsCaption;
            // Header caption and step text come from the wizard manager for this tab's Id,
            // replacing the designer's fixed text.
            this.headerToolTip.CaptionText = WizardManager.CaptionText(this.Id);
            this.headerToolTip.StepText = WizardManager.StepText(this.Id);
        }
        #endregion

        #region Privat data

        internal void UpdateDPI()
        {
            // Thresholds are tested from highest to lowest. At 192 DPI or more, pictureEdit3 moves
            // 8 right and 1 up. From 144 to 191 nothing moves. From 120 to 143 it moves 3 left.
            // Below 120 nothing changes. Because Location is offset rather than set, each call
            // shifts the icon again.
            if (WinAPI.GetSystemDpi >= 192)
            {

                pictureEdit3.Location = new System.Drawing.Point(pictureEdit3.Location.X + 8, pictureEdit3.Location.Y - 1);
            }
            else if (WinAPI.GetSystemDpi >= 144)
            {

            }
            else if (WinAPI.GetSystemDpi >= 120)
            {

                pictureEdit3.Location = new System.Drawing.Point(pictureEdit3.Location.X - 3, pictureEdit3.Location.Y);
            }
        }

        #endregion

        internal override void Initialize()
        {
            // The handler is subscribed and also called directly, so a parent that is already set
            // is handled at once. Each call to Initialize adds another subscription.
            this.ParentChanged += OnParentChanged; OnParentChanged(null, null);
        }

        internal override bool Validate()
        {
            return base.Validate();
        }

        private void OnResize(object sender, EventArgs e)
        {
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            // A null Parent means the tab has been detached, so the options and selection are left
            // untouched.
            if (this.Parent != null)
            {
                owner.ConsolidationMode_RadioButtons.Value = owner.Options.DataConsolidationMode;
                owner.ActionProcess.UpdateSelection(false, false);
            }
        }

        /// <summary>
        /// Shared CheckedChanged handler for all five mode buttons. It reads the group's Value
        /// rather than the sender, so it makes no difference which button raised the event.
        /// </summary>
        private void rbMode_CheckedChanged(object sender, EventArgs e)
        {
            owner.Options.DataConsolidationMode = owner.ConsolidationMode_RadioButtons.Value;
            owner.ActionProcess.UpdateSelection(false, false);
        }

        #region Accessor methods

        internal void ModeCheckedChanged()
        {
        }

        #endregion
    }
}
