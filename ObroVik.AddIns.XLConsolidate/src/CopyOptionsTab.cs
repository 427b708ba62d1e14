/*
 * Edits the copy options that the consolidation wizard keeps in owner.Options: the paste mode,
 * whether tables have headers, whether formatting is kept and whether a blank row separates the
 * ranges. The constructor lays out the controls, registers the three paste buttons in
 * owner.DataCopyMode_RadioButtons, loads the stored values and posts a deferred Initialize that
 * resyncs the controls whenever the tab is attached. Each change handler writes its value straight
 * back to owner.Options. The paste mode also calls owner.EnableWizardPages and UpdateState, and
 * the header flag calls owner.ActionProcess.UpdateSelection. The tab shares Options and the radio
 * group with the wizard, so values set on other tabs show up here.
 */
using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using ObroVik.AddIns.Templates.CustomControls;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    #region WizardWindowControl
    /// <summary>
    /// Wizard step for the paste mode, header, formatting and blank-row options. Every control
    /// change is written straight into owner.Options, so the step keeps no state of its own to save
    /// on Next.
    /// </summary>
    public class CopyOptionsTab : CustomTab
    {
        private System.ComponentModel.IContainer components = null;

        private WizardStepControl headerToolTip;
        private CheckEdit cbTableHaveHeaders;
        private CheckEdit cbCopyFormats;
        private CheckEdit cbAddBlankRowBetweenData;
        private CheckEdit rbPasteLinks;
        private CheckEdit rbPasteValues;
        private CheckEdit rbPasteAll;
        private LabelControl lblDataCopyMode;
        /// <summary>
        /// The wizard passed to the constructor; every handler reads and writes its Options, so it
        /// is set before InitializeComponent wires any handler.
        /// </summary>
        private CwwWizard owner;

        #region Disposed method
        /// <summary>
        /// Releases the components container when one exists, then lets the base class dispose the
        /// child controls.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region InitializeComponent method

        /// <summary>
        /// Layout for the tab. The three paste CheckEdits use the Radio check style with the same
        /// RadioGroupIndex, so checking one clears the others. cbTableHaveHeaders gets no handler
        /// here, and the designer captions are later replaced by applyLanguage.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbTableHaveHeaders = new DevExpress.XtraEditors.CheckEdit();
            this.cbCopyFormats = new DevExpress.XtraEditors.CheckEdit();
            this.cbAddBlankRowBetweenData = new DevExpress.XtraEditors.CheckEdit();
            this.rbPasteLinks = new DevExpress.XtraEditors.CheckEdit();
            this.rbPasteValues = new DevExpress.XtraEditors.CheckEdit();
            this.rbPasteAll = new DevExpress.XtraEditors.CheckEdit();
            this.lblDataCopyMode = new DevExpress.XtraEditors.LabelControl();
            this.headerToolTip = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
            ((System.ComponentModel.ISupportInitialize)(this.cbTableHaveHeaders.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCopyFormats.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAddBlankRowBetweenData.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteLinks.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteValues.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteAll.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerToolTip)).BeginInit();
            this.SuspendLayout();
            // 
            // cbTableHaveHeaders
            // 
            this.cbTableHaveHeaders.Location = new System.Drawing.Point(167, 202);
            this.cbTableHaveHeaders.Name = "cbTableHaveHeaders";
            this.cbTableHaveHeaders.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbTableHaveHeaders.Properties.Appearance.Options.UseFont = true;
            this.cbTableHaveHeaders.Properties.AutoWidth = true;
            this.cbTableHaveHeaders.Properties.Caption = "My tables have headers";
            this.cbTableHaveHeaders.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.cbTableHaveHeaders.Size = new System.Drawing.Size(145, 19);
            this.cbTableHaveHeaders.TabIndex = 4;
            // 
            // cbCopyFormats
            // 
            this.cbCopyFormats.Location = new System.Drawing.Point(167, 226);
            this.cbCopyFormats.Name = "cbCopyFormats";
            this.cbCopyFormats.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbCopyFormats.Properties.Appearance.Options.UseFont = true;
            this.cbCopyFormats.Properties.AutoWidth = true;
            this.cbCopyFormats.Properties.Caption = "Preserve formatting";
            this.cbCopyFormats.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.cbCopyFormats.Size = new System.Drawing.Size(126, 19);
            this.cbCopyFormats.TabIndex = 5;
            this.cbCopyFormats.CheckedChanged += new System.EventHandler(this.cbCopyFormats_CheckedChanged);
            // 
            // cbAddBlankRowBetweenData
            // 
            this.cbAddBlankRowBetweenData.Location = new System.Drawing.Point(167, 250);
            this.cbAddBlankRowBetweenData.Name = "cbAddBlankRowBetweenData";
            this.cbAddBlankRowBetweenData.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cbAddBlankRowBetweenData.Properties.Appearance.Options.UseFont = true;
            this.cbAddBlankRowBetweenData.Properties.AutoWidth = true;
            this.cbAddBlankRowBetweenData.Properties.Caption = "Separate the copied ranges by a blank row";
            this.cbAddBlankRowBetweenData.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.cbAddBlankRowBetweenData.Size = new System.Drawing.Size(244, 19);
            this.cbAddBlankRowBetweenData.TabIndex = 6;
            this.cbAddBlankRowBetweenData.CheckedChanged += new System.EventHandler(this.cbAddBlankRowBetweenData_CheckedChanged);
            // 
            // rbPasteLinks
            // 
            this.rbPasteLinks.Location = new System.Drawing.Point(184, 166);
            this.rbPasteLinks.Name = "rbPasteLinks";
            this.rbPasteLinks.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbPasteLinks.Properties.Appearance.Options.UseFont = true;
            this.rbPasteLinks.Properties.AutoWidth = true;
            this.rbPasteLinks.Properties.Caption = "Create links to source data";
            this.rbPasteLinks.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPasteLinks.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbPasteLinks.Properties.RadioGroupIndex = 707;
            this.rbPasteLinks.Size = new System.Drawing.Size(161, 19);
            this.rbPasteLinks.TabIndex = 3;
            this.rbPasteLinks.TabStop = false;
            this.rbPasteLinks.CheckedChanged += new System.EventHandler(this.rbPasteMode_CheckedChanged);
            // 
            // rbPasteValues
            // 
            this.rbPasteValues.Location = new System.Drawing.Point(184, 142);
            this.rbPasteValues.Name = "rbPasteValues";
            this.rbPasteValues.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbPasteValues.Properties.Appearance.Options.UseFont = true;
            this.rbPasteValues.Properties.AutoWidth = true;
            this.rbPasteValues.Properties.Caption = "Paste values only";
            this.rbPasteValues.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPasteValues.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbPasteValues.Properties.RadioGroupIndex = 707;
            this.rbPasteValues.Size = new System.Drawing.Size(112, 19);
            this.rbPasteValues.TabIndex = 2;
            this.rbPasteValues.TabStop = false;
            this.rbPasteValues.CheckedChanged += new System.EventHandler(this.rbPasteMode_CheckedChanged);
            // 
            // rbPasteAll
            // 
            this.rbPasteAll.Location = new System.Drawing.Point(184, 118);
            this.rbPasteAll.Name = "rbPasteAll";
            this.rbPasteAll.Properties.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rbPasteAll.Properties.Appearance.Options.UseFont = true;
            this.rbPasteAll.Properties.AutoWidth = true;
            this.rbPasteAll.Properties.Caption = "Paste all";
            this.rbPasteAll.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            this.rbPasteAll.Properties.LookAndFeel.SkinName = "Blue_buttons";
            this.rbPasteAll.Properties.RadioGroupIndex = 707;
            this.rbPasteAll.Size = new System.Drawing.Size(65, 19);
            this.rbPasteAll.TabIndex = 1;
            this.rbPasteAll.TabStop = false;
            this.rbPasteAll.CheckedChanged += new System.EventHandler(this.rbPasteMode_CheckedChanged);
            // 
            // lblDataCopyMode
            // 
            this.lblDataCopyMode.Appearance.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblDataCopyMode.Location = new System.Drawing.Point(168, 96);
            this.lblDataCopyMode.LookAndFeel.SkinName = "Blue_buttons";
            this.lblDataCopyMode.Name = "lblDataCopyMode";
            this.lblDataCopyMode.Size = new System.Drawing.Size(160, 15);
            this.lblDataCopyMode.TabIndex = 0;
            this.lblDataCopyMode.Text = "Choose how to paste the data:";
            // 
            // headerToolTip
            // 
            this.headerToolTip.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.headerToolTip.Appearance.Options.UseForeColor = true;
            this.headerToolTip.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.headerToolTip.CaptionFont = new System.Drawing.Font("Segoe UI", 12F);
            this.headerToolTip.CaptionForeColor = System.Drawing.Color.Black;
            this.headerToolTip.CaptionText = "Select consolidation options";
            this.headerToolTip.CaptionToolTipVisible = false;
            this.headerToolTip.Location = new System.Drawing.Point(18, 17);
            this.headerToolTip.LookAndFeel.SkinName = "Blue_buttons";
            this.headerToolTip.Name = "headerToolTip";
            this.headerToolTip.Size = new System.Drawing.Size(538, 28);
            this.headerToolTip.StepFont = new System.Drawing.Font("Segoe UI", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.headerToolTip.StepText = "";
            this.headerToolTip.TabIndex = 0;
            // 
            // CopyOptionsTab
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cbTableHaveHeaders);
            this.Controls.Add(this.cbCopyFormats);
            this.Controls.Add(this.cbAddBlankRowBetweenData);
            this.Controls.Add(this.rbPasteLinks);
            this.Controls.Add(this.rbPasteValues);
            this.Controls.Add(this.rbPasteAll);
            this.Controls.Add(this.lblDataCopyMode);
            this.Controls.Add(this.headerToolTip);
            this.LookAndFeel.SkinName = "Blue_buttons";
            this.Name = "CopyOptionsTab";
            ((System.ComponentModel.ISupportInitialize)(this.cbTableHaveHeaders.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCopyFormats.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbAddBlankRowBetweenData.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteLinks.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteValues.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbPasteAll.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.headerToolTip)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        #region Class constructor
        public CopyOptionsTab( CwwWizard wizard,
            ObroVik.AddIns.XLConsolidate.UI.DefaultWizardManager wizardManager)
            : base( ObroVik.AddIns.XLConsolidate.UI.WizardTabId.CopyOptionsTab, wizardManager )
        {
            owner = wizard;
            this.Id = ObroVik.AddIns.XLConsolidate.UI.WizardTabId.CopyOptionsTab;
            InitializeComponent();
            // Initialize is deferred through the owner's dispatcher instead of running here. It
            // hooks ParentChanged and resyncs the controls once the tab can have been placed on
            // the wizard.
            owner.AsyncDispatcher.PostCallback( "CopyOptionsTab.Initialize", delegate( object param ) { Initialize(); }, null, 50 );

            this.Resize += new EventHandler(OnResize);
            // The value is set before the handler below is attached, so loading it neither writes
            // back to Options nor calls UpdateSelection.
            this.cbTableHaveHeaders.Checked = owner.Options.MyTablesHaveHeaders;
            this.cbTableHaveHeaders.CheckedChanged += new EventHandler(cbTableHaveHeaders_CheckedChanged);
            // The buttons must be registered before Value is assigned further down, so the stored
            // mode can be mapped to one of them.
            owner.DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteAll, this.rbPasteAll);
            owner.DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteValues, this.rbPasteValues);
            owner.DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteLinks, this.rbPasteLinks);

            // These handlers are already wired in InitializeComponent, so a change here fires them
            // and writes the same value back to Options.
            this.cbCopyFormats.Checked = owner.Options.CopyFormats;
            this.cbAddBlankRowBetweenData.Checked = owner.Options.AddBlankRowBetweenData;
            owner.DataCopyMode_RadioButtons.Value = owner.Options.DataCopyMode;
            // Runs after the controls exist, since it overwrites their designer captions. The base
            // DefaultWizardManager returns empty strings for CaptionText and StepText.
            applyLanguage();
            ObroVik.AddIns.Common.DPIUtils.RelocateDPIManually(this, false, false);
        }
        #endregion

        #region CustomTab overrides

        public override bool SelectionManagerEnabled { get { return false; } }     

        public override string CaptionWizard
        {
            // The base DefaultWizardManager returns an empty string here, so the caption comes
            // only from a manager that overrides it.
            get { return WizardManager.CaptionWizard(); }
        }
        public override string CaptionBackButton { get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnBack; } }
        public override string CaptionNextButton { get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNext; } }
        public override string CaptionCancelButton { get { return ObroVik.AddIns.XLConsolidate.Localization.ui.btnCancel; } }

        public override bool BackButtonVisible { get { return true; } }
        public override bool NextButtonVisible { get { return true; } }
        public override bool CancelButtonVisible { get { return true; } }
        public override bool BarVisible { get { return true; } }

        #endregion
        
        #region private member functions

        /// <summary>
        /// Localized captions come from Localization.ui. The header caption and step text are taken
        /// from the wizard manager for this tab's Id.
        /// </summary>
        private void applyLanguage()
        {
            this.cbTableHaveHeaders.Properties.Caption = Localization.ui.checkEdit1;
            this.cbCopyFormats.Properties.Caption = Localization.ui.cbCopyFormats;
            this.cbAddBlankRowBetweenData.Properties.Caption = Localization.ui.cbAddBlankRowBetweenData;
            this.rbPasteLinks.Properties.Caption = Localization.ui.rbPasteLinks;
            this.rbPasteValues.Properties.Caption = Localization.ui.rbPasteValues;
            this.rbPasteAll.Properties.Caption = Localization.ui.rbPasteAll;
            this.lblDataCopyMode.Text = Localization.ui.LabelDataCopyMode;
            this.headerToolTip.CaptionText = WizardManager.CaptionText(this.Id);
            this.headerToolTip.StepText = WizardManager.StepText(this.Id);
        }
        #endregion

        /// <summary>
        /// Runs from the callback posted in the constructor. Each call adds another ParentChanged
        /// subscription.
        /// </summary>
        internal override void Initialize()
        {
            this.ParentChanged += new EventHandler(OnParentChanged);
            // Called once directly in case the tab already has a parent when the deferred callback
            // runs.
            OnParentChanged(null, null);
        }

        private void OnResize(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Resyncs from Options each time the tab is attached, because other tabs get the same
        /// wizard and its Options. Detaching (Parent null) changes nothing.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs e)
        {
            if (this.Parent != null)
            {
                owner.DataCopyMode_RadioButtons.Value = owner.Options.DataCopyMode;
                // If this changes the box, its handler also calls UpdateSelection, so the call
                // below can run a second time.
                this.cbTableHaveHeaders.Checked = owner.Options.MyTablesHaveHeaders;
                UpdateSelection();
            }
        }

        /// <summary>
        /// Called from rbPasteMode_CheckedChanged, so the blank-row box follows the consolidation
        /// mode each time a paste button changes. For example, CopySheetsToOneBook gives Visible
        /// false, and any other mode gives true.
        /// </summary>
        internal void UpdateState()
        {
            // The blank-row option is hidden only for CopySheetsToOneBook; every other mode shows
            // it.
            this.cbAddBlankRowBetweenData.Visible = !(owner.Options.DataConsolidationMode == ConsolidationMode.CopySheetsToOneBook);
        }
        /// <summary>
        /// Shared by all three paste buttons. It fires for the button being cleared as well as the
        /// one being set, so it reads the group's Value rather than the sender.
        /// </summary>
        private void rbPasteMode_CheckedChanged(object sender, EventArgs e)
        {
            // Options is updated first, so that EnableWizardPages and UpdateState both see the new
            // paste mode.
            owner.Options.DataCopyMode = owner.DataCopyMode_RadioButtons.Value;
            owner.EnableWizardPages();
            UpdateState();
        }

        private void cbTableHaveHeaders_CheckedChanged(object sender, EventArgs e)
        {
            // The flag is stored before UpdateSelection runs, so the selection refresh happens
            // after the new value is in Options.
            owner.Options.MyTablesHaveHeaders = cbTableHaveHeaders.Checked;
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            // Takes the header flag from AppOptions.Instance, not from owner.Options, and passes
            // false as the second argument.
            owner.ActionProcess.UpdateSelection(AppOptions.Instance.MyTablesHaveHeaders, false);
        }

        private void cbCopyFormats_CheckedChanged(object sender, EventArgs e)
        {
            // Only stores the flag; nothing else on this tab reads it.
            owner.Options.CopyFormats = cbCopyFormats.Checked;
        }

        private void cbAddBlankRowBetweenData_CheckedChanged(object sender, EventArgs e)
        {
            // Stores the flag even while the box is hidden for CopySheetsToOneBook, because hiding
            // does not change Checked.
            owner.Options.AddBlankRowBetweenData = cbAddBlankRowBetweenData.Checked;
        }
    }
    #endregion
}
