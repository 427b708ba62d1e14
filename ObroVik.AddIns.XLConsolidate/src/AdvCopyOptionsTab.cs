using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates.CustomControls;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;
namespace ObroVik.AddIns.XLConsolidate {
    /// <summary>
    /// Hides this class from COM clients even if its assembly is otherwise COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    /// <summary>
    /// ADX 'custom wizard tab' class. Handles end-user actions and UI.
    /// </summary>
    public class AdvCopyOptionsTab : CustomTab {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Shows the step caption, which applyLanguage takes from the owner wizard by this tab's
        /// Id.
        /// </summary>
        private WizardStepControl wizardStepControl;
        private CheckBox checkBoxCopyFormats;
        /// <summary>
        /// One checkbox serves both layouts: its text says row or column depending on
        /// SideBySideCopy, but it always writes Options.AddBlankRowBetweenData.
        /// </summary>
        private CheckBox checkBoxAddBlankRowBetweenData;
        private CheckBox checkBoxCopyTablesWithHeader;
        private RadioButton radioPasteLinks;
        private RadioButton radioPasteValues;
        private RadioButton radioPasteAll;
        private RadioButton radioCopySideBySide;
        private RadioButton radioCopyOneUnder;
        private Label lableDataPasteMode;
        private Label lablePasteAll;
        private Label lablePasteValues;
        private Label labelPasteLinks;
        /// <summary>
        /// Bound to the headers checkbox and hidden together with it for Combine and Consolidate.
        /// </summary>
        private InfoTip infoTipCopyTablesWithHeader;
        /// <summary>
        /// The three panels are docked to the top, so when panelPlace is hidden, panelCopy moves up
        /// into its place.
        /// </summary>
        private Panel panelPaste;
        private Panel panelPlace;
        private Panel panelCopy;
        private Label labelDataCopyMode;
        private Label labelDataPlaceMode;
        private InfoTip infoTipSideBySide;
        private InfoTip infoTipUnderAnother;
        /// <summary>
        /// Order matters here: InitializeComponent creates every control the later steps touch, the
        /// options are loaded into the controls next, and applyLanguage runs last so the separator
        /// caption matches the SideBySideCopy value just applied.
        /// </summary>
        public AdvCopyOptionsTab(CwwWizard wizard)
          : base(wizard, WizardTabId.AdvCopyOptionsTab) {
            // Id is read later by applyLanguage to fetch the step caption from the owner.
            this.Id = WizardTabId.AdvCopyOptionsTab;
            this.InitializeComponent();
			// These DPI-aware sprites take over from the fixed SuperTipImage bitmaps assigned in
			// InitializeComponent.
			this.infoTipCopyTablesWithHeader.SuperTipImageSprite = AddinDPISprites.Consolidate_checkbox_headers;
			this.infoTipUnderAnother.SuperTipImageSprite = AddinDPISprites.Place_one_under_another;
			this.infoTipSideBySide.SuperTipImageSprite = AddinDPISprites.Place_side_by_side;
			// This overrides the designer's top padding of 140 with 80 scaled to the current DPI.
			this.resetDPI();
			// Initialize is posted to the async dispatcher rather than called here, so it runs
			// after construction has finished. Until then the paste-mode radios keep their
			// designer default, Paste all.
			this.owner.AsyncDispatcher.PostCallback(new AsyncHandler((param)=>{
                // The callback ignores its parameter, and the null state passed with it is not
                // used.
                this.Initialize();
				return;
			}), null, 50);
			// Setting Checked can raise the CheckedChanged handlers, which write the same values
			// back into Options.
			this.checkBoxCopyFormats.Checked = this.owner.Options.CopyFormats;
			this.checkBoxAddBlankRowBetweenData.Checked = this.owner.Options.AddBlankRowBetweenData;
			this.checkBoxCopyTablesWithHeader.Checked = this.owner.Options.CopyTablesWithHeaders;
			// The headers option is hidden for Combine and Consolidate. Its stored value is still
			// loaded into the checkbox above, so it stays in Options unchanged.
			if( this.owner.WizardType == WizardType.Combine || this.owner.WizardType == WizardType.Consolidate) {
				this.checkBoxCopyTablesWithHeader.Visible = false;
				this.infoTipCopyTablesWithHeader.Visible = false;
			}
			// Exactly one placement radio is checked here, so the designer default, one under
			// another, is replaced whenever SideBySideCopy is set.
			if( this.owner.Options.SideBySideCopy)
				this.radioCopySideBySide.Checked = true;
			else
				this.radioCopyOneUnder.Checked = true;
			this.applyLanguage();
		}

		/// <summary>
		/// The base handler runs first, then the top padding is recomputed against the new DPI
		/// value.
		/// </summary>
		public override void OnDPIChanged() {
			base.OnDPIChanged();
			this.resetDPI();
		}
		private void resetDPI() {
			// The 80-unit top margin is scaled by the current DPI, so it must be recomputed on
			// every DPI change.
			this.Padding = new System.Windows.Forms.Padding(0, DPIUtils.GetDPISize(80, this.DPI), 0, 0);
		}
		/// <summary>
		/// Use this property to enable/disable the CelectRangeController in this tab.
		/// </summary>
		public override bool SelectionManagerEnabled {
			get {
				// Returning false keeps range selection off while this tab, which holds only
				// option controls, is shown.
				return false;
			}
		}
		/// <summary>
		/// Use to set a custom Back button caption.
		/// </summary>
		/// <returns>If it returns Null (default), the default Back button caption is being used.</returns>
		public override string CaptionBackButton {
			get {
				return ObroVik.AddIns.XLConsolidate.Localization.ui.btnBack;
			}
		}

		/// <summary>
		/// Use to set a custom Next button caption.
		/// </summary>
		/// <returns>If it returns Null (default), the default Next button caption is being used.</returns>
		public override string CaptionNextButton {
			// The caption is computed on every read from the current WizardType. For example,
			// Copy3Several gives btnNextToCopySeveral, and a type not listed in the switch gives
			// btnNextToFinish.
			get {
				// Consolidate and Combine show the same caption. The copy wizard types lead to
				// another step, and any other type shows the finish caption.
				switch( this.owner.WizardType) {
					case WizardType.Consolidate:
						return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNext;
					case WizardType.Combine:
						return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNext;
					case WizardType.CopySeveral:
					case WizardType.Copy1Several:
					case WizardType.Copy2Several:
					case WizardType.Copy3Several:
					case WizardType.Copy4Several:
						return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNextToCopySeveral;
					default:
						return ObroVik.AddIns.XLConsolidate.Localization.ui.btnNextToFinish;
				}
			}
		}

		/// <summary>
		/// Use to set a custom Cancel button caption.
		/// </summary>
		/// <returns>If it returns Null (default), the default Cancel button caption is being used.</returns>
		public override string CaptionCancelButton {
			get {
				return ObroVik.AddIns.XLConsolidate.Localization.ui.btnCancel;
			}
		}

		/// <summary>
		/// Override to make the Back button always visible.
		/// </summary>
		public override bool BackButtonVisible {
			get {
				return true;
			}
		}

		/// <summary>
		/// Override to make the Next button always visible.
		/// </summary>
		public override bool NextButtonVisible {
			get {
				return true;
			}
		}

		/// <summary>
		/// Override to make the Cancel button always visible.
		/// </summary>
		public override bool CancelButtonVisible {
			get {
				return true;
			}
		}
		/// <summary>
		/// Override to make the navigation bar visible in the tab.
		/// </summary>
		public override bool BarVisible {
			get {
				return true;
			}
		}
		/// <summary>
		/// The separator checkbox text follows the placement. Side by side uses "blank column" and
		/// one under another uses "blank row".
		/// </summary>
		private void applyLanguage() {
            // Every text is reassigned from the localized resources, which replaces the designer's
            // placeholder texts set in InitializeComponent.
            this.checkBoxCopyFormats.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.cbCopyFormats;
            // SideBySideCopy is read at call time. OnParentChanged and the placement handlers set
            // the same text again when the option changes.
            this.checkBoxAddBlankRowBetweenData.Text = (this.owner.Options.SideBySideCopy) ? ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankColumnBetweenData : ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankRowBetweenData;
            this.checkBoxCopyTablesWithHeader.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.cbCopyTablesWithTheirHeaders;
            this.radioPasteLinks.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.rbPasteLinks;
            this.radioPasteValues.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.rbPasteValues;
            this.radioPasteAll.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.rbPasteAll;
			this.lableDataPasteMode.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.LabelDataPasteMode;
			this.labelDataCopyMode.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.LabelDataCopyMode;
			this.labelDataPlaceMode.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.LabelDataPlaceMode;
			this.lablePasteAll.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.laPasteAllDescriptionAdvCopyOptions;
            this.lablePasteValues.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.laPasteValuesDescriptionAdvCopyOptions;
            this.labelPasteLinks.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.laPasteLinksDescriptionAdvCopyOptions;
            // This caption comes from the owner, keyed by this tab's Id, rather than from the
            // resource class used for the other texts.
            wizardStepControl.CaptionText = this.owner.CaptionText(this.Id);
            radioCopySideBySide.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.rbCopySideBySide;
            radioCopyOneUnder.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.rbCopyOneUnder;
        }
        /// <summary>
        /// Each call adds another ParentChanged subscription, so this must run only once per tab.
        /// </summary>
        internal override void Initialize() {
            // The constructor posts a deferred call to this method, so the subscription is made
            // after construction has finished.
            this.ParentChanged += new System.EventHandler(OnParentChanged);
            // The sync is run once directly because the tab may already have a parent when the
            // deferred call arrives.
            OnParentChanged(null, null);
        }
        /// <summary>
        /// Options are pushed into the controls only while the tab is attached to a parent.
        /// </summary>
        private void OnParentChanged(object sender, System.EventArgs e) {
            // When the tab is detached, the parent is null, so nothing is written and the controls
            // keep their last state.
            if( this.Parent != null) {
                // There is no default case. An unrecognised mode leaves whichever paste radio was
                // last checked.
                switch( this.owner.Options.DataCopyMode) {
                    // Checking a radio here can raise its handler, which writes the mode back into
                    // Options and calls UpdateState.
                    case CopyPasteMode.PasteAll:
                        this.radioPasteAll.Checked = true;
                        break;
                    case CopyPasteMode.PasteValues:
                        this.radioPasteValues.Checked = true;
                        break;
                    case CopyPasteMode.PasteLinks:
                        this.radioPasteLinks.Checked = true;
                        break;
                }
                // The separator text is refreshed here as well, because SideBySideCopy may have
                // changed on another step.
                this.checkBoxAddBlankRowBetweenData.Text = this.owner.Options.SideBySideCopy ? ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankColumnBetweenData : ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankRowBetweenData;
                // Placement applies only to the copy wizard types, and not when whole sheets are
                // copied into one book.
                this.panelPlace.Visible = (this.owner.WizardType == WizardType.CopySeveral ||
                                          this.owner.WizardType == WizardType.Copy1Several ||
                                            this.owner.WizardType == WizardType.Copy2Several ||
                                              this.owner.WizardType == WizardType.Copy3Several ||
                                                this.owner.WizardType == WizardType.Copy4Several) && (this.owner.Options.DataConsolidationMode != ConsolidationMode.CopySheetsToOneBook);
                // UpdateState is also called directly, because setting a radio that is already
                // checked raises no handler. Without this call, the separator's enabled state
                // would not be refreshed for the current consolidation mode.
                this.UpdateState();
            }
        }
        /// <summary>
        /// Blank separators are disabled when whole sheets are copied into one book. The condition
        /// reads only DataConsolidationMode, not the paste mode.
        /// </summary>
        internal void UpdateState() {
            // With CopySheetsToOneBook the box is disabled, and with any other mode it is enabled.
            // Disabling it leaves both its Checked value and Options.AddBlankRowBetweenData as
            // they were.
            this.checkBoxAddBlankRowBetweenData.Enabled = (this.owner.Options.DataConsolidationMode != ConsolidationMode.CopySheetsToOneBook);
        }
        private void onCheckBoxCopyFormats_CheckedChanged(object sender, System.EventArgs e) {
            // Writes straight into the owner's Options with no further check. The constructor's
            // initial assignment of Checked also passes through here.
            this.owner.Options.CopyFormats = this.checkBoxCopyFormats.Checked;
        }
        private void onCheckBoxAddBlankRowBetweenData_CheckedChanged(object sender, System.EventArgs e) {
            // The value is stored under the row option even when the text offers a blank column.
            this.owner.Options.AddBlankRowBetweenData = this.checkBoxAddBlankRowBetweenData.Checked;
        }
        /// <summary>
        /// Each paste radio handler records its own mode and then re-evaluates the separator state.
        /// </summary>
        private void onRadioPasteAll_CheckedChanged(object sender, System.EventArgs e) {
            this.owner.Options.DataCopyMode = CopyPasteMode.PasteAll;
            // The paste mode is not part of UpdateState's condition, so this call only re-applies
            // the consolidation-mode rule after each paste change.
            this.UpdateState();
        }
        private void onRadioPasteValues_CheckedChanged(object sender, System.EventArgs e) {
            this.owner.Options.DataCopyMode = CopyPasteMode.PasteValues;
            this.UpdateState();
        }
        private void onRadioPasteLinks_CheckedChanged(object sender, System.EventArgs e) {
            this.owner.Options.DataCopyMode = CopyPasteMode.PasteLinks;
            this.UpdateState();
        }
        private void onCheckBoxCopyTablesWithHeader_CheckedChanged(object sender, System.EventArgs e) {
            // The handler reads the sender, so it is attached only to
            // checkBoxCopyTablesWithHeader.
            this.owner.Options.CopyTablesWithHeaders = (sender as CheckBox).Checked;
        }
        /// <summary>
        /// Switching placement also relabels the separator checkbox to keep it consistent with the
        /// new layout.
        /// </summary>
        private void onRadioCopyOneUnder_CheckedChanged(object sender, System.EventArgs e) {
            // Only this one text is set directly, not through applyLanguage, so the other captions
            // are left as they are.
            this.owner.Options.SideBySideCopy = false;
            this.checkBoxAddBlankRowBetweenData.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankRowBetweenData;
        }
        private void onRadioCopySideBySide_CheckedChanged(object sender, System.EventArgs e) {
            // This is the mirror of the one-under handler: SideBySideCopy true selects the
            // blank-column wording.
            this.owner.Options.SideBySideCopy = true;
            this.checkBoxAddBlankRowBetweenData.Text = ObroVik.AddIns.XLConsolidate.Localization.ui.cbAddBlankColumnBetweenData;
        }

        
        /// <summary>
        /// Only the components container is disposed here. Child controls are released by the base
        /// class.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // With disposing false, as when called from a finalizer, the managed container is left
            // alone and only the base cleanup runs.
            if( disposing && (this.components != null)) {
                this.components.Dispose();
            }
            // The base Dispose is called whatever the value of disposing.
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer's top padding of 140 puts panelPaste (height 282) at y 140, panelPlace
        /// (height 116) at 422 and panelCopy at 538. Top-docked controls lay out in reverse of the
        /// order they are added, so panelPaste, added last of the three, comes first. The default
        /// radios get Checked = true before their handlers are attached, so these defaults write
        /// nothing into Options.
        /// </summary>
        private void InitializeComponent() {
            this.lableDataPasteMode = new Label();
            this.checkBoxCopyFormats = new CheckBox();
            this.checkBoxAddBlankRowBetweenData = new CheckBox();
            this.radioPasteLinks = new RadioButton();
            this.radioPasteValues = new RadioButton();
            this.radioPasteAll = new RadioButton();
            this.wizardStepControl = new WizardStepControl();
            this.lablePasteAll = new Label();
            this.lablePasteValues = new Label();
            this.labelPasteLinks = new Label();
            this.checkBoxCopyTablesWithHeader = new CheckBox();
            this.infoTipCopyTablesWithHeader = new InfoTip();
            this.panelPaste = new Panel();
            this.panelPlace = new Panel();
            this.infoTipSideBySide = new InfoTip();
            this.radioCopySideBySide = new RadioButton();
            this.infoTipUnderAnother = new InfoTip();
            this.radioCopyOneUnder = new RadioButton();
            this.labelDataPlaceMode = new Label();
            this.panelCopy = new Panel();
            this.labelDataCopyMode = new Label();
            this.panelPaste.SuspendLayout();
            this.panelPlace.SuspendLayout();
            this.panelCopy.SuspendLayout();
            this.SuspendLayout();
            //
            // lableDataPasteMode
            //
            this.lableDataPasteMode.AutoSize = true;
            this.lableDataPasteMode.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.lableDataPasteMode.LabelType = LabelType.Header;
            this.lableDataPasteMode.Location = new System.Drawing.Point(32, 18);
            this.lableDataPasteMode.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lableDataPasteMode.Name = "lableDataPasteMode";
            this.lableDataPasteMode.Size = new System.Drawing.Size(280, 60);
            this.lableDataPasteMode.TabIndex = 0;
            this.lableDataPasteMode.Text = "Choose how to paste the data:";
            //
            // checkBoxCopyFormats
            //
            this.checkBoxCopyFormats.AutoSize = true;
            this.checkBoxCopyFormats.Location = new System.Drawing.Point(360, 23);
            this.checkBoxCopyFormats.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.checkBoxCopyFormats.Name = "checkBoxCopyFormats";
            this.checkBoxCopyFormats.Size = new System.Drawing.Size(216, 37);
            this.checkBoxCopyFormats.TabIndex = 1;
            this.checkBoxCopyFormats.Text = "Preserve formatting";
            this.checkBoxCopyFormats.UseDefaultStyle = true;
            this.checkBoxCopyFormats.CheckedChanged += new System.EventHandler(this.onCheckBoxCopyFormats_CheckedChanged);
            //
            // checkBoxAddBlankRowBetweenData
            //
            this.checkBoxAddBlankRowBetweenData.AutoSize = true;
            this.checkBoxAddBlankRowBetweenData.Location = new System.Drawing.Point(360, 65);
            this.checkBoxAddBlankRowBetweenData.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.checkBoxAddBlankRowBetweenData.Name = "checkBoxAddBlankRowBetweenData";
            this.checkBoxAddBlankRowBetweenData.Size = new System.Drawing.Size(428, 37);
            this.checkBoxAddBlankRowBetweenData.TabIndex = 2;
            this.checkBoxAddBlankRowBetweenData.Text = "Separate the copied ranges by a blank row";
            this.checkBoxAddBlankRowBetweenData.UseDefaultStyle = true;
            this.checkBoxAddBlankRowBetweenData.CheckedChanged += new System.EventHandler(this.onCheckBoxAddBlankRowBetweenData_CheckedChanged);
            //
            // radioPasteLinks
            //
            this.radioPasteLinks.AutoSize = true;
            this.radioPasteLinks.Location = new System.Drawing.Point(360, 173);
            this.radioPasteLinks.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.radioPasteLinks.Name = "radioPasteLinks";
            this.radioPasteLinks.Size = new System.Drawing.Size(280, 37);
            this.radioPasteLinks.TabIndex = 5;
            this.radioPasteLinks.Text = "Create links to source data";
            this.radioPasteLinks.UseDefaultStyle = true;
            this.radioPasteLinks.CheckedChanged += new System.EventHandler(this.onRadioPasteLinks_CheckedChanged);
            //
            // radioPasteValues
            //
            this.radioPasteValues.AutoSize = true;
            this.radioPasteValues.Location = new System.Drawing.Point(360, 94);
            this.radioPasteValues.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.radioPasteValues.Name = "radioPasteValues";
            this.radioPasteValues.Size = new System.Drawing.Size(192, 37);
            this.radioPasteValues.TabIndex = 3;
            this.radioPasteValues.Text = "Paste values only";
            this.radioPasteValues.UseDefaultStyle = true;
            this.radioPasteValues.CheckedChanged += new System.EventHandler(this.onRadioPasteValues_CheckedChanged);
            //
            // radioPasteAll
            //
            this.radioPasteAll.AutoSize = true;
            this.radioPasteAll.Checked = true;
            this.radioPasteAll.Location = new System.Drawing.Point(360, 16);
            this.radioPasteAll.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.radioPasteAll.Name = "radioPasteAll";
            this.radioPasteAll.Size = new System.Drawing.Size(110, 37);
            this.radioPasteAll.TabIndex = 1;
            this.radioPasteAll.TabStop = true;
            this.radioPasteAll.Text = "Paste all";
            this.radioPasteAll.UseDefaultStyle = true;
            this.radioPasteAll.CheckedChanged += new System.EventHandler(this.onRadioPasteAll_CheckedChanged);
            //
            // wizardStepControl
            //
            this.wizardStepControl.CaptionText = "Select consolidation options";
            this.wizardStepControl.CaptionToolTipVisible = false;
            this.wizardStepControl.Location = new System.Drawing.Point(32, 30);
            this.wizardStepControl.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.wizardStepControl.Name = "wizardStepControl";
            this.wizardStepControl.PanelType = PanelType.Content;
            this.wizardStepControl.Size = new System.Drawing.Size(942, 49);
            this.wizardStepControl.StepText = "";
            this.wizardStepControl.TabIndex = 3;
            this.wizardStepControl.Text = null;
            //
            // lablePasteAll
            //
            this.lablePasteAll.AutoSize = true;
            this.lablePasteAll.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.lablePasteAll.LabelType = LabelType.Description;
            this.lablePasteAll.Location = new System.Drawing.Point(392, 51);
            this.lablePasteAll.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lablePasteAll.Name = "lablePasteAll";
            this.lablePasteAll.Size = new System.Drawing.Size(581, 30);
            this.lablePasteAll.TabIndex = 2;
            this.lablePasteAll.Text = "### Paste formulas along with the values";
            //
            // lablePasteValues
            //
            this.lablePasteValues.AutoSize = true;
            this.lablePasteValues.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.lablePasteValues.LabelType = LabelType.Description;
            this.lablePasteValues.Location = new System.Drawing.Point(392, 130);
            this.lablePasteValues.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lablePasteValues.Name = "lablePasteValues";
            this.lablePasteValues.Size = new System.Drawing.Size(581, 30);
            this.lablePasteValues.TabIndex = 4;
            this.lablePasteValues.Text = "### Don't copy formulas into the resulting table";
            //
            // labelPasteLinks
            //
            this.labelPasteLinks.AutoSize = true;
            this.labelPasteLinks.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.labelPasteLinks.LabelType = LabelType.Description;
            this.labelPasteLinks.Location = new System.Drawing.Point(392, 208);
            this.labelPasteLinks.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelPasteLinks.Name = "labelPasteLinks";
            this.labelPasteLinks.Size = new System.Drawing.Size(634, 90);
            this.labelPasteLinks.TabIndex = 6;
            this.labelPasteLinks.Text = "### Auto-update the results when the data in the source table\r\nare changed\r\n";
            //
            // checkBoxCopyTablesWithHeader
            //
            this.checkBoxCopyTablesWithHeader.AutoSize = true;
            this.checkBoxCopyTablesWithHeader.Location = new System.Drawing.Point(360, 107);
            this.checkBoxCopyTablesWithHeader.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.checkBoxCopyTablesWithHeader.Name = "checkBoxCopyTablesWithHeader";
            this.checkBoxCopyTablesWithHeader.Size = new System.Drawing.Size(314, 37);
            this.checkBoxCopyTablesWithHeader.TabIndex = 3;
            this.checkBoxCopyTablesWithHeader.Text = "Copy tables with their headers";
            this.checkBoxCopyTablesWithHeader.UseDefaultStyle = true;
            this.checkBoxCopyTablesWithHeader.CheckedChanged += new System.EventHandler(this.onCheckBoxCopyTablesWithHeader_CheckedChanged);
            //
            // infoTipCopyTablesWithHeader
            //
            this.infoTipCopyTablesWithHeader.AutoSize = true;
            this.infoTipCopyTablesWithHeader.BindControl = this.checkBoxCopyTablesWithHeader;
            this.infoTipCopyTablesWithHeader.InfoTipType = InfoTipType.Info;
            this.infoTipCopyTablesWithHeader.Location = new System.Drawing.Point(674, 114);
            this.infoTipCopyTablesWithHeader.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.infoTipCopyTablesWithHeader.Name = "infoTipCopyTablesWithHeader";
            this.infoTipCopyTablesWithHeader.Size = new System.Drawing.Size(24, 24);
            this.infoTipCopyTablesWithHeader.SuperTipImage = AddinImages.consolidate_checkbox_headers;
            this.infoTipCopyTablesWithHeader.TabIndex = 4;
            this.infoTipCopyTablesWithHeader.TabStop = false;
            //
            // panelPaste
            //
            this.panelPaste.Controls.Add(this.labelPasteLinks);
            this.panelPaste.Controls.Add(this.lablePasteValues);
            this.panelPaste.Controls.Add(this.lablePasteAll);
            this.panelPaste.Controls.Add(this.radioPasteLinks);
            this.panelPaste.Controls.Add(this.radioPasteValues);
            this.panelPaste.Controls.Add(this.radioPasteAll);
            this.panelPaste.Controls.Add(this.lableDataPasteMode);
            this.panelPaste.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPaste.Location = new System.Drawing.Point(0, 140);
            this.panelPaste.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelPaste.Name = "panelPaste";
            this.panelPaste.PanelType = PanelType.Content;
            this.panelPaste.Size = new System.Drawing.Size(1060, 282);
            this.panelPaste.TabIndex = 0;
            this.panelPaste.Text = null;
            //
            // panelPlace
            //
            this.panelPlace.Controls.Add(this.infoTipSideBySide);
            this.panelPlace.Controls.Add(this.infoTipUnderAnother);
            this.panelPlace.Controls.Add(this.labelDataPlaceMode);
            this.panelPlace.Controls.Add(this.radioCopySideBySide);
            this.panelPlace.Controls.Add(this.radioCopyOneUnder);
            this.panelPlace.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelPlace.Location = new System.Drawing.Point(0, 422);
            this.panelPlace.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelPlace.Name = "panelPlace";
            this.panelPlace.PanelType = PanelType.Content;
            this.panelPlace.Size = new System.Drawing.Size(1060, 116);
            this.panelPlace.TabIndex = 1;
            this.panelPlace.Text = null;
            //
            // infoTipSideBySide
            //
            this.infoTipSideBySide.AutoSize = true;
            this.infoTipSideBySide.BindControl = this.radioCopySideBySide;
            this.infoTipSideBySide.InfoTipType = InfoTipType.Info;
            this.infoTipSideBySide.Location = new System.Drawing.Point(734, 73);
            this.infoTipSideBySide.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.infoTipSideBySide.Name = "infoTipSideBySide";
            this.infoTipSideBySide.Size = new System.Drawing.Size(24, 24);
            this.infoTipSideBySide.SuperTipImage = AddinImages.place_side_by_side;
            this.infoTipSideBySide.TabIndex = 4;
            this.infoTipSideBySide.TabStop = false;
            //
            // radioCopySideBySide
            //
            this.radioCopySideBySide.AutoSize = true;
            this.radioCopySideBySide.Location = new System.Drawing.Point(360, 66);
            this.radioCopySideBySide.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.radioCopySideBySide.Name = "radioCopySideBySide";
            this.radioCopySideBySide.Size = new System.Drawing.Size(374, 37);
            this.radioCopySideBySide.TabIndex = 3;
            this.radioCopySideBySide.Text = "Place the copied ranges side by side.";
            this.radioCopySideBySide.UseDefaultStyle = true;
            this.radioCopySideBySide.CheckedChanged += new System.EventHandler(this.onRadioCopySideBySide_CheckedChanged);
            //
            // infoTipUnderAnother
            //
            this.infoTipUnderAnother.AutoSize = true;
            this.infoTipUnderAnother.BindControl = this.radioCopyOneUnder;
            this.infoTipUnderAnother.InfoTipType = InfoTipType.Info;
            this.infoTipUnderAnother.Location = new System.Drawing.Point(800, 30);
            this.infoTipUnderAnother.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.infoTipUnderAnother.Name = "infoTipUnderAnother";
            this.infoTipUnderAnother.Size = new System.Drawing.Size(24, 24);
            this.infoTipUnderAnother.SuperTipImage = AddinImages.place_one_under_another;
            this.infoTipUnderAnother.TabIndex = 2;
            this.infoTipUnderAnother.TabStop = false;
            //
            // radioCopyOneUnder
            //
            this.radioCopyOneUnder.AutoSize = true;
            this.radioCopyOneUnder.Checked = true;
            this.radioCopyOneUnder.Location = new System.Drawing.Point(360, 23);
            this.radioCopyOneUnder.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.radioCopyOneUnder.Name = "radioCopyOneUnder";
            this.radioCopyOneUnder.Size = new System.Drawing.Size(440, 37);
            this.radioCopyOneUnder.TabIndex = 1;
            this.radioCopyOneUnder.TabStop = true;
            this.radioCopyOneUnder.Text = "Place the copied ranges one under another ";
            this.radioCopyOneUnder.UseDefaultStyle = true;
            this.radioCopyOneUnder.CheckedChanged += new System.EventHandler(this.onRadioCopyOneUnder_CheckedChanged);
            //
            // labelDataPlaceMode
            //
            this.labelDataPlaceMode.AutoSize = true;
            this.labelDataPlaceMode.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.labelDataPlaceMode.LabelType = LabelType.Header;
            this.labelDataPlaceMode.Location = new System.Drawing.Point(32, 24);
            this.labelDataPlaceMode.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelDataPlaceMode.Name = "labelDataPlaceMode";
            this.labelDataPlaceMode.Size = new System.Drawing.Size(280, 60);
            this.labelDataPlaceMode.TabIndex = 0;
            this.labelDataPlaceMode.Text = "Choose how to place the data:";
            //
            // panelCopy
            //
            this.panelCopy.Controls.Add(this.labelDataCopyMode);
            this.panelCopy.Controls.Add(this.infoTipCopyTablesWithHeader);
            this.panelCopy.Controls.Add(this.checkBoxCopyTablesWithHeader);
            this.panelCopy.Controls.Add(this.checkBoxCopyFormats);
            this.panelCopy.Controls.Add(this.checkBoxAddBlankRowBetweenData);
            this.panelCopy.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelCopy.Location = new System.Drawing.Point(0, 538);
            this.panelCopy.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelCopy.Name = "panelCopy";
            this.panelCopy.PanelType = PanelType.Content;
            this.panelCopy.Size = new System.Drawing.Size(1060, 173);
            this.panelCopy.TabIndex = 2;
            this.panelCopy.Text = null;
            //
            // labelDataCopyMode
            //
            this.labelDataCopyMode.AutoSize = true;
            this.labelDataCopyMode.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.labelDataCopyMode.LabelType = LabelType.Header;
            this.labelDataCopyMode.Location = new System.Drawing.Point(32, 24);
            this.labelDataCopyMode.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.labelDataCopyMode.Name = "labelDataCopyMode";
            this.labelDataCopyMode.Size = new System.Drawing.Size(276, 60);
            this.labelDataCopyMode.TabIndex = 0;
            this.labelDataCopyMode.Text = "Choose how to copy the data:";
            //
            // AdvCopyOptionsTab
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(168F, 168F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelCopy);
            this.Controls.Add(this.panelPlace);
            this.Controls.Add(this.panelPaste);
            this.Controls.Add(this.wizardStepControl);
            this.Margin = new System.Windows.Forms.Padding(9, 9, 9, 9);
            this.Name = "AdvCopyOptionsTab";
            this.Padding = new System.Windows.Forms.Padding(0, 140, 0, 0);
            this.panelPaste.ResumeLayout(false);
            this.panelPaste.PerformLayout();
            this.panelPlace.ResumeLayout(false);
            this.panelPlace.PerformLayout();
            this.panelCopy.ResumeLayout(false);
            this.panelCopy.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
