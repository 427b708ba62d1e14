/*
 * Builds one wizard tab where the user picks one of four ways to copy data from several sheets,
 * shown as four radio buttons, each with an info tip beside it. The constructor creates the
 * controls, gives the tips DPI-aware images, shifts one tip for the current DPI, fills in
 * localized text and posts Initialize to run later. Once Initialize has run, each ParentChanged
 * checks the radio that matches the mode stored in the owner's options. Each radio's
 * CheckedChanged handler writes its own mode into the options and passes it to the owner through
 * SetConsolidationMode. The button properties tell the wizard bar to show Next and Cancel but hide
 * Back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// ComVisible(false) keeps this WinForms tab out of what the assembly exposes to COM.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CopySeveralTypeTab : CustomTab
    {
        #region "STAFF"

        /// <summary>
        /// Dispose frees this container only when disposing is true and the container is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Each info tip is a 16 by 16 icon linked to one radio through BindControl in
        /// InitializeComponent. The tip names do not line up with the radio names, so check
        /// BindControl before editing one of them.
        /// </summary>
        private ObroVik.AddIns.AdxControls.InfoTip infoTipCopySelected;
        private ObroVik.AddIns.AdxControls.InfoTip infoTipCopyData;
        private ObroVik.AddIns.AdxControls.InfoTip infoTipCopySheets;
        private ObroVik.AddIns.AdxControls.InfoTip infoTipCopyDataSelected;
        /// <summary>
        /// On screen the radios sit 36 pixels apart, top to bottom: per-book at Y 148, same-name
        /// group at 184, sheets to one book at 220 and one sheet at 256. TabIndex counts up in that
        /// order, so each radio's tip comes right after it in tab order.
        /// </summary>
        private ObroVik.AddIns.AdxControls.RadioButton radioModeCopySheetsToOneBook;
        private ObroVik.AddIns.AdxControls.RadioButton radioModeCopyAndGroupSameNameSheet;
        private ObroVik.AddIns.AdxControls.RadioButton radioModeCopyToOneSheetPerBook;
        private ObroVik.AddIns.AdxControls.RadioButton radioModeCopyToOneSheet;
        private ObroVik.AddIns.AdxControls.Label labelRadioButtonsCaption;
        private ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
        private ObroVik.AddIns.AdxControls.Label labelTabDescription;

        public CopySeveralTypeTab(CwwWizard wizard)
            : base(wizard, WizardTabId.CopySeveralTypeTab)
        {
            // Id must be set before applyLanguage, which looks up the step caption by Id.
            this.Id = WizardTabId.CopySeveralTypeTab;
            // InitializeComponent must run first because it creates the info tips that the next
            // lines assign to. Called any earlier, those assignments would throw a
            // NullReferenceException.
            this.InitializeComponent();
            // Sprites replace the designer's fixed SuperTipImage so the tip images follow the DPI.
            this.infoTipCopySelected.SuperTipImageSprite = AddinDPISprites.Consolidate5_copy_sheets;
            this.infoTipCopySheets.SuperTipImageSprite = AddinDPISprites.Consolidate3_book_to_sheet;
            this.infoTipCopyData.SuperTipImageSprite = AddinDPISprites.Consolidate4_same_name;
            this.infoTipCopyDataSelected.SuperTipImageSprite = AddinDPISprites.Consolidate2_copy_data;

            // Initialize is posted to the add-in's dispatcher rather than called here, so the
            // ParentChanged hookup and the first radio sync run only after the constructor has
            // returned.
            owner.AsyncDispatcher.PostCallback(
                new AsyncHandler(param =>
                {
                    this.Initialize();
                }), null, 50);
            // Runs after InitializeComponent because it offsets the designer-set location of
            // infoTipCopySheets.
            this.UpdateDPI();
            this.applyLanguage();
        }

        /// <summary>
        /// Base DPI handling runs before the tip is nudged. Because UpdateDPI moves the tip from
        /// where it is now, each DPI change adds one more offset.
        /// </summary>
        public override void OnDPIChanged()
        {
            base.OnDPIChanged();
            this.UpdateDPI();
        }

        /// <summary>
        /// This tab only chooses a mode, so the wizard's selection manager stays off here.
        /// </summary>
        public override bool SelectionManagerEnabled
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The captions are read from Localization on every get, so the bar shows whatever strings
        /// are current at that moment.
        /// </summary>
        public override string CaptionBackButton
        {
            get
            {
                return Localization.ui.btnBack;
            }
        }

        public override string CaptionNextButton
        {
            get
            {
                return Localization.ui.btnNext;
            }
        }

        public override string CaptionCancelButton
        {
            get
            {
                return Localization.ui.btnCancel;
            }
        }

        /// <summary>
        /// Back is hidden because this tab offers no earlier step to return to.
        /// </summary>
        public override bool BackButtonVisible
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Next and Cancel are always shown, and the bar is always visible.
        /// </summary>
        public override bool NextButtonVisible
        {
            get
            {
                return true;
            }
        }

        public override bool CancelButtonVisible
        {
            get
            {
                return true;
            }
        }

        public override bool BarVisible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Replaces the designer's English text on every label, radio and step caption with
        /// localized strings. The constructor calls it once.
        /// </summary>
        private void applyLanguage()
        {
            this.radioModeCopySheetsToOneBook.Text = Localization.ui.rbModeCopySheetsToOneBook;
            this.radioModeCopyAndGroupSameNameSheet.Text = Localization.ui.rbModeCopyAndGroupSameNameSheet;
            this.radioModeCopyToOneSheetPerBook.Text = Localization.ui.rbModeCopyToOneSheetPerBook;
            this.radioModeCopyToOneSheet.Text = Localization.ui.rbModeCopyToOneSheet;
            this.labelRadioButtonsCaption.Text = Localization.ui.ModePageSelectModeRadiobuttonsCaption;
            this.labelTabDescription.Text = Localization.ui.laTabDescriptionCopySeveralType;
            // The caption comes from the owner for this step, not from the localized strings.
            this.wizardStepControl.CaptionText = this.owner.CaptionText(this.Id);
            this.wizardStepControl.CaptionSuperToolTipText = Localization.ui.CopySeveralStep1Tooltip;
        }

        internal void UpdateDPI()
        {
            // 192 DPI is 200% scaling and 120 DPI is 125%. Only those bands get a nudge, so 144 to
            // 191 and anything below 120 keep the designer position. Each call shifts the current
            // location again rather than setting a fixed point.
            if (this.DPI >= 192)
            {
                // Example for the 192 DPI branch: a location of (543, 150) becomes (551, 149).
                this.infoTipCopySheets.Location = new Point(this.infoTipCopySheets.Location.X + 8, this.infoTipCopySheets.Location.Y - 1);
                return;
            }
            if (this.DPI < 144 && this.DPI >= 120)
            {
                // Example for the 120 DPI branch: (543, 150) becomes (540, 150), so the tip moves
                // 3 pixels left and stays at the same height.
                this.infoTipCopySheets.Location = new Point(this.infoTipCopySheets.Location.X - 3, this.infoTipCopySheets.Location.Y);
                return;
            }
        }

        internal override void Initialize()
        {
            // Initialize should run only once, because each call adds another ParentChanged
            // subscription and the handler would then run once per subscription.
            this.ParentChanged += new System.EventHandler(OnParentChanged);
            // Runs the handler once directly, with null sender and args, so a tab that already has
            // a parent is synced without waiting for the next ParentChanged. The handler does not
            // read either argument.
            this.OnParentChanged(null, null);
        }

        private void UpdateState()
        {
        }

        /// <summary>
        /// Adds no check of its own, so this tab's validity is whatever the base class decides.
        /// </summary>
        internal override bool Validate()
        {
            return base.Validate();
        }

        /// <summary>
        /// Runs in two ways: as the ParentChanged subscriber, and directly from Initialize with
        /// null arguments.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs e)
        {
            // The radio state and range selection are refreshed only while the tab is attached to
            // a parent. Detaching does nothing.
            if (this.Parent != null)
            {   //set isChecked of radioButton
                // Setting Checked raises that button's CheckedChanged handler, which writes the
                // same mode back to the owner, so showing the tab also reapplies the stored mode.
                switch (owner.Options.DataConsolidationMode)
                {
                    // If the stored mode is none of these four values, no radio is changed, but
                    // the range selection below is still refreshed.
                    case ConsolidationMode.CopyToOneSheet:
                        this.radioModeCopyToOneSheet.Checked = true;
                        break;
                    case ConsolidationMode.CopyToOneSheetPerBook:
                        this.radioModeCopyToOneSheetPerBook.Checked = true;
                        break;
                    case ConsolidationMode.CopyAndGroupSameNameSheet:
                        this.radioModeCopyAndGroupSameNameSheet.Checked = true;
                        break;
                    case ConsolidationMode.CopySheetsToOneBook:
                        this.radioModeCopySheetsToOneBook.Checked = true;
                        break;
                }
                // Range selection is refreshed after the radio has been set from the stored mode.
                ActionProcess.Instance.UpdateSelection(false, false);
            }
        }

        /// <summary>
        /// Because the handler does not test Checked, switching from one radio to another raises
        /// two handlers: the one being unchecked first and the one being checked second. The last
        /// write therefore comes from the newly checked radio.
        /// </summary>
        private void onRadioModeCopyToOneSheetPerBook_CheckedChanged(object sender, EventArgs e)
        {
            // The assignment expression stores the mode in the options and passes that same value
            // to the owner. This handler runs on every Checked change, unchecking included, since
            // it does not test Checked.
            owner.SetConsolidationMode(owner.Options.DataCopySeveralMode = ConsolidationMode.CopyToOneSheetPerBook);
            this.UpdateState();
        }

        private void onRadioModeCopyAndGroupSameNameSheet_CheckedChanged(object sender, EventArgs e)
        {
            // Works the same way as the per-book handler, with the same-name grouping mode.
            owner.SetConsolidationMode(owner.Options.DataCopySeveralMode = ConsolidationMode.CopyAndGroupSameNameSheet);
            this.UpdateState();
        }

        private void onRadioModeCopySheetsToOneBook_CheckedChanged(object sender, EventArgs e)
        {
            // Works the same way, with the mode that copies sheets into one workbook.
            owner.SetConsolidationMode(owner.Options.DataCopySeveralMode = ConsolidationMode.CopySheetsToOneBook);
            this.UpdateState();
        }

        private void onRadioModeCopyToOneSheet_CheckedChanged(object sender, EventArgs e)
        {
            // Works the same way, with the mode that copies everything to one sheet.
            owner.SetConsolidationMode(owner.Options.DataCopySeveralMode = ConsolidationMode.CopyToOneSheet);
            this.UpdateState();
        }
        
        #region Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	    protected override void Dispose(bool disposing) 
	    {
		    // On the finalizer path (disposing false), managed components are left alone and only
		    // the base cleanup runs.
		    if (disposing && (components != null))
            {
                components.Dispose();
            }
		    // The base call comes last so the child components are released before the control
		    // itself.
		    base.Dispose(disposing);
	    }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.radioModeCopySheetsToOneBook = new ObroVik.AddIns.AdxControls.RadioButton();
            this.radioModeCopyAndGroupSameNameSheet = new ObroVik.AddIns.AdxControls.RadioButton();
            this.radioModeCopyToOneSheetPerBook = new ObroVik.AddIns.AdxControls.RadioButton();
            this.radioModeCopyToOneSheet = new ObroVik.AddIns.AdxControls.RadioButton();
            this.labelRadioButtonsCaption = new ObroVik.AddIns.AdxControls.Label();
            this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
            this.labelTabDescription = new ObroVik.AddIns.AdxControls.Label();
            this.infoTipCopySelected = new ObroVik.AddIns.AdxControls.InfoTip();
            this.infoTipCopyData = new ObroVik.AddIns.AdxControls.InfoTip();
            this.infoTipCopySheets = new ObroVik.AddIns.AdxControls.InfoTip();
            this.infoTipCopyDataSelected = new ObroVik.AddIns.AdxControls.InfoTip();
            this.SuspendLayout();
            // 
            // radioModeCopySheetsToOneBook
            // 
            this.radioModeCopySheetsToOneBook.AutoSize = true;
            this.radioModeCopySheetsToOneBook.Location = new System.Drawing.Point(35, 220);
            this.radioModeCopySheetsToOneBook.Name = "radioModeCopySheetsToOneBook";
            this.radioModeCopySheetsToOneBook.Size = new System.Drawing.Size(270, 19);
            this.radioModeCopySheetsToOneBook.TabIndex = 7;
            this.radioModeCopySheetsToOneBook.Text = "Copy the selected worksheets to one workbook";
            this.radioModeCopySheetsToOneBook.UseDefaultStyle = true;
            this.radioModeCopySheetsToOneBook.CheckedChanged += new System.EventHandler(this.onRadioModeCopySheetsToOneBook_CheckedChanged);
            // 
            // radioModeCopyAndGroupSameNameSheet
            // 
            this.radioModeCopyAndGroupSameNameSheet.AutoSize = true;
            this.radioModeCopyAndGroupSameNameSheet.Location = new System.Drawing.Point(35, 184);
            this.radioModeCopyAndGroupSameNameSheet.Name = "radioModeCopyAndGroupSameNameSheet";
            this.radioModeCopyAndGroupSameNameSheet.Size = new System.Drawing.Size(384, 19);
            this.radioModeCopyAndGroupSameNameSheet.TabIndex = 5;
            this.radioModeCopyAndGroupSameNameSheet.Text = "Copy data from the selected sheets with the same name to one sheet";
            this.radioModeCopyAndGroupSameNameSheet.UseDefaultStyle = true;
            this.radioModeCopyAndGroupSameNameSheet.CheckedChanged += new System.EventHandler(this.onRadioModeCopyAndGroupSameNameSheet_CheckedChanged);
            // 
            // radioModeCopyToOneSheetPerBook
            // 
            this.radioModeCopyToOneSheetPerBook.AutoSize = true;
            this.radioModeCopyToOneSheetPerBook.Location = new System.Drawing.Point(35, 148);
            this.radioModeCopyToOneSheetPerBook.Name = "radioModeCopyToOneSheetPerBook";
            this.radioModeCopyToOneSheetPerBook.Size = new System.Drawing.Size(508, 19);
            this.radioModeCopyToOneSheetPerBook.TabIndex = 3;
            this.radioModeCopyToOneSheetPerBook.Text = "Copy sheets in each workbook to one sheet. Place the resulting worksheets to one w" +
                "orkbook";
            this.radioModeCopyToOneSheetPerBook.UseDefaultStyle = true;
            this.radioModeCopyToOneSheetPerBook.CheckedChanged += new System.EventHandler(this.onRadioModeCopyToOneSheetPerBook_CheckedChanged);
            // 
            // radioModeCopyToOneSheet
            // 
            this.radioModeCopyToOneSheet.AutoSize = true;
            this.radioModeCopyToOneSheet.Location = new System.Drawing.Point(35, 256);
            this.radioModeCopyToOneSheet.Name = "radioModeCopyToOneSheet";
            this.radioModeCopyToOneSheet.Size = new System.Drawing.Size(300, 19);
            this.radioModeCopyToOneSheet.TabIndex = 9;
            this.radioModeCopyToOneSheet.Text = "Copy data from the selected worksheets to one sheet";
            this.radioModeCopyToOneSheet.UseDefaultStyle = true;
            this.radioModeCopyToOneSheet.CheckedChanged += new System.EventHandler(this.onRadioModeCopyToOneSheet_CheckedChanged);
            // 
            // labelRadioButtonsCaption
            // 
            this.labelRadioButtonsCaption.AutoSize = true;
            this.labelRadioButtonsCaption.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.labelRadioButtonsCaption.LabelType = ObroVik.AddIns.AdxControls.LabelType.CUInstruction;
            this.labelRadioButtonsCaption.Location = new System.Drawing.Point(18, 112);
            this.labelRadioButtonsCaption.Name = "labelRadioButtonsCaption";
            this.labelRadioButtonsCaption.Size = new System.Drawing.Size(252, 15);
            this.labelRadioButtonsCaption.TabIndex = 2;
            this.labelRadioButtonsCaption.Text = "Choose how you want to consolidate your data:";
            // 
            // wizardStepControl
            // 
            this.wizardStepControl.CaptionSuperToolTipText = "The result will be placed to a new workbook";
            this.wizardStepControl.CaptionText = "Specify how you want to copy your worksheets";
            this.wizardStepControl.CaptionToolTipVisible = true;
            this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
            this.wizardStepControl.Name = "wizardStepControl";
            this.wizardStepControl.PanelType = ObroVik.AddIns.AdxControls.PanelType.Primary;
            this.wizardStepControl.Size = new System.Drawing.Size(538, 28);
            this.wizardStepControl.StepText = "";
            this.wizardStepControl.TabIndex = 0;
            this.wizardStepControl.Text = null;
            // 
            // labelTabDescription
            // 
            this.labelTabDescription.AutoSize = true;
            this.labelTabDescription.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.labelTabDescription.LabelType = ObroVik.AddIns.AdxControls.LabelType.CUHint;
            this.labelTabDescription.Location = new System.Drawing.Point(18, 76);
            this.labelTabDescription.Name = "labelTabDescription";
            this.labelTabDescription.Size = new System.Drawing.Size(500, 15);
            this.labelTabDescription.TabIndex = 1;
            this.labelTabDescription.Text = "The add-in will process only visible rows if your tables contain filtered, group" +
                "ed, or hidden data";
            // 
            // infoTipCopySelected
            // 
            this.infoTipCopySelected.AutoSize = true;
            this.infoTipCopySelected.BindControl = this.radioModeCopySheetsToOneBook;
            this.infoTipCopySelected.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Information;
            this.infoTipCopySelected.Location = new System.Drawing.Point(305, 222);
            this.infoTipCopySelected.Name = "infoTipCopySelected";
            this.infoTipCopySelected.Size = new System.Drawing.Size(16, 16);
            this.infoTipCopySelected.SuperTipImage = global::ObroVik.AddIns.XLConsolidate.AddinImages.Consolidate5_copy_sheets;
            this.infoTipCopySelected.TabIndex = 8;
            this.infoTipCopySelected.TabStop = false;
            // 
            // infoTipCopyData
            // 
            this.infoTipCopyData.AutoSize = true;
            this.infoTipCopyData.BindControl = this.radioModeCopyAndGroupSameNameSheet;
            this.infoTipCopyData.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Information;
            this.infoTipCopyData.Location = new System.Drawing.Point(419, 186);
            this.infoTipCopyData.Name = "infoTipCopyData";
            this.infoTipCopyData.Size = new System.Drawing.Size(16, 16);
            this.infoTipCopyData.SuperTipImage = global::ObroVik.AddIns.XLConsolidate.AddinImages.Consolidate4_same_name;
            this.infoTipCopyData.TabIndex = 6;
            this.infoTipCopyData.TabStop = false;
            // 
            // infoTipCopySheets
            // 
            this.infoTipCopySheets.AutoSize = true;
            this.infoTipCopySheets.BindControl = this.radioModeCopyToOneSheetPerBook;
            this.infoTipCopySheets.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Information;
            this.infoTipCopySheets.Location = new System.Drawing.Point(543, 150);
            this.infoTipCopySheets.Name = "infoTipCopySheets";
            this.infoTipCopySheets.Size = new System.Drawing.Size(16, 16);
            this.infoTipCopySheets.SuperTipImage = global::ObroVik.AddIns.XLConsolidate.AddinImages.Consolidate3_book_to_sheet;
            this.infoTipCopySheets.TabIndex = 4;
            this.infoTipCopySheets.TabStop = false;
            // 
            // infoTipCopyDataSelected
            // 
            this.infoTipCopyDataSelected.AutoSize = true;
            this.infoTipCopyDataSelected.BindControl = this.radioModeCopyToOneSheet;
            this.infoTipCopyDataSelected.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Information;
            this.infoTipCopyDataSelected.Location = new System.Drawing.Point(335, 258);
            this.infoTipCopyDataSelected.Name = "infoTipCopyDataSelected";
            this.infoTipCopyDataSelected.Size = new System.Drawing.Size(16, 16);
            this.infoTipCopyDataSelected.SuperTipImage = global::ObroVik.AddIns.XLConsolidate.AddinImages.Consolidate2_copy_data;
            this.infoTipCopyDataSelected.TabIndex = 10;
            this.infoTipCopyDataSelected.TabStop = false;
            // 
            // CopySeveralTypeTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelTabDescription);
            this.Controls.Add(this.wizardStepControl);
            this.Controls.Add(this.infoTipCopySelected);
            this.Controls.Add(this.infoTipCopyData);
            this.Controls.Add(this.infoTipCopySheets);
            this.Controls.Add(this.infoTipCopyDataSelected);
            this.Controls.Add(this.radioModeCopySheetsToOneBook);
            this.Controls.Add(this.radioModeCopyAndGroupSameNameSheet);
            this.Controls.Add(this.radioModeCopyToOneSheetPerBook);
            this.Controls.Add(this.radioModeCopyToOneSheet);
            this.Controls.Add(this.labelRadioButtonsCaption);
            this.Name = "CopySeveralTypeTab";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
        #endregion
    }
}
