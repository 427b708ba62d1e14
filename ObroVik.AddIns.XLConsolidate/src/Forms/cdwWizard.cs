/*
 * Drives a multi-step wizard dialog inside Excel that collects source worksheets, a consolidation
 * or copy mode, options and a destination, and then runs the action. The pages sit in a tab
 * control with hidden headers, so GotoNextPage and GotoPrevPage move between them, and
 * RefreshButtons sets the Back, Next, Finish, Cancel and Stop buttons for the selected page. The
 * constructor captures the Excel selection and the A1 local address, builds the options and the
 * action process, wires its progress events, and then calls InitializeUserObjects, which picks the
 * start page and fills the sheets tree. Registration and trial state from AdxThreadInfo decide
 * whether the step handlers are connected and whether ProcessData runs. ProcessData switches to
 * the finish page, saves the options and runs the action on the shared ActionData.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ObroVik.MSO;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Common.XL;
using ObroVik.AddIns.XLConsolidate.Actions;
using ObroVik.AddIns.XLConsolidate.Classes;

using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using DevExpress.Skins;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace ObroVik.AddIns.XLConsolidate.Forms
{
    /// <summary>
	/// The Wizard dialog form.
	/// </summary>
    public partial class cdwWizard : DevExpress.XtraEditors.XtraForm {

        #region Global Constants
        private const string emptyDestinationAddress = null;
        /// <summary>
        /// Windows message sent when a different application is activated or deactivated; WndProc
        /// uses it to raise or drop TopMost.
        /// </summary>
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int MAX_SHOWED_KEY_COLUMNS_COUNT = 10;
        #endregion Global Constants

        #region Global Variable Declarations

        /// <summary>
        /// Local-format address of cell A1 on the worksheet that was active when the wizard was
        /// built; set once in the constructor.
        /// </summary>
        private string cellA1LocalAddress;

        private DevExpress.Skins.Skin currentSkin;

        /// <summary>
        /// Options of current Application
        /// </summary>
        public readonly AppOptions Options;
        /// <summary>
        /// Holds the Excel selection captured at construction.
        /// </summary>
        private readonly LocalOptions localOptions;
        /// <summary>
        /// Shared data object handed to ActionProcess.Run when the wizard finishes.
        /// </summary>
        private readonly ActionData ActionData;
        protected readonly ActionProcess ActionProcess;

        /// <summary>
        /// Maps each wizard page to its step label in the left panel. Both option pages map to the
        /// same label, so either one marks the same step.
        /// </summary>
        private readonly Dictionary<XtraTabPage, Control> arrTabPageLabels;

        /// <summary>
        /// Each RadioButtonsEnum ties one enum value to one check editor; the Initialize*Dictionary
        /// methods fill them in the constructor.
        /// </summary>
        readonly RadioButtonsEnum<ConsolidationMode, CheckEdit> ConsolidationMode_RadioButtons = new RadioButtonsEnum<ConsolidationMode, CheckEdit>();
        readonly RadioButtonsEnum<CopyPasteMode, CheckEdit> DataCopyMode_RadioButtons = new RadioButtonsEnum<CopyPasteMode, CheckEdit>();
        readonly RadioButtonsEnum<CopyDestination, CheckEdit> CopyDestination_RadioButtons = new RadioButtonsEnum<CopyDestination, CheckEdit>();

        /// <summary>
        /// Delegate fields that hold the Next, Back and Finish step handlers. ConnectButtonHandlers
        /// and DisconnectButtonHandlers add and strip them according to the licence state.
        /// </summary>
        EventHandler btnNextClickHandler;
        EventHandler btnBackClickHandler;
        EventHandler btnFinishClickHandler;

        #endregion Global Variable Declarations

        #region Designer fields

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl pnlCommand;
        private DevExpress.XtraEditors.SimpleButton btnStop;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnNext;
        private DevExpress.XtraEditors.SimpleButton btnBack;
        private DevExpress.XtraEditors.SimpleButton btnFinish;
        private System.Windows.Forms.ImageList imlWorksheetsTree16x16;
        private DevExpress.XtraEditors.LabelControl AddinNameLabel;
        private DevExpress.XtraEditors.PanelControl StepNamesPanel;
        private DevExpress.XtraEditors.LabelControl DestinationStepLabel;
        private DevExpress.XtraEditors.LabelControl ModeStepLabel;
        private DevExpress.XtraEditors.LabelControl SelectSheetsStepLabel;
        private DevExpress.XtraEditors.LabelControl WelcomeStepLabel;
        private DevExpress.XtraEditors.PanelControl CurrentStepIndicatorImagePanel;
        private System.Windows.Forms.PictureBox CurrentStepIndicatorImage;
        private DevExpress.XtraBars.StandaloneBarDockControl footerBarDockControl;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        public DevExpress.XtraBars.BarManager addinBarManager;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.BarButtonItem btnAbout;
        private DevExpress.XtraBars.BarButtonItem btnHelp;
        private DevExpress.XtraBars.BarButtonItem btnSupport;
        private DevExpress.XtraBars.BarButtonItem btnOptions;
        private DevExpress.XtraBars.BarButtonItem btnReg;
        private DevExpress.XtraBars.BarButtonItem barButtonItem5;
        private DevExpress.XtraTab.XtraTabPage tsFinish;
        private DevExpress.XtraEditors.PanelControl FinishMainPanel;
        private DevExpress.XtraEditors.PanelControl pnlActionProgress;
        private DevExpress.XtraEditors.LabelControl lblRowsCount;
        private DevExpress.XtraEditors.LabelControl lblRowsCountLabel;
        private DevExpress.XtraEditors.ProgressBarControl pbSearch;
        private DevExpress.XtraEditors.GroupControl gbCurrentSettings;
        private DevExpress.XtraEditors.LabelControl lblSourceWorksheets;
        private DevExpress.XtraEditors.LabelControl lblSingleRangeAction;
        private DevExpress.XtraEditors.LabelControl lblFinishMessage;
        private DevExpress.XtraEditors.LabelControl lblFinishHeader;
        private DevExpress.XtraTab.XtraTabPage tsWelcome;
        private DevExpress.XtraEditors.PanelControl WelcomeMainPanel;
        private DevExpress.XtraEditors.LabelControl lblVersion;
        private DevExpress.XtraEditors.LabelControl labelControl21;
        private DevExpress.XtraEditors.LabelControl labelControl20;
        private DevExpress.XtraEditors.LabelControl labelControl19;
        private DevExpress.XtraEditors.LabelControl lblCopyright;
        private System.Windows.Forms.LinkLabel lblSupportPage;
        private System.Windows.Forms.LinkLabel lblHomePage;
        private DevExpress.XtraEditors.LabelControl lblShortDescription;
        private DevExpress.XtraEditors.PanelControl pnlRegistrationInfo;
        private DevExpress.XtraEditors.LabelControl lblRegInfo4;
        private DevExpress.XtraEditors.LabelControl labelControl36;
        private DevExpress.XtraEditors.LabelControl lblRegInfo2;
        private DevExpress.XtraEditors.LabelControl labelControl33;
        private DevExpress.XtraEditors.PanelControl pnlTrialInfo;
        private DevExpress.XtraEditors.LabelControl lblClickNextButton;
        private DevExpress.XtraEditors.LabelControl lblTrialInfo;
        private DevExpress.XtraEditors.SimpleButton btnEnterCode;
        private DevExpress.XtraEditors.SimpleButton btnBuyNow;
        private System.Windows.Forms.Panel WelcomeTitlePanel;
        private System.Windows.Forms.PictureBox WelcomeTitleImage;
        private DevExpress.XtraEditors.LabelControl WelcomeTitleLabel;
        private DevExpress.XtraTab.XtraTabControl pcMain;
        private DevExpress.XtraTab.XtraTabPage tsSelectSheets;
        private DevExpress.XtraTab.XtraTabPage tsMode;
        private System.Windows.Forms.Panel SelectSheetsTitlePanel;
        private DevExpress.XtraEditors.LabelControl SelectSheetsTitleLabel;
        private System.Windows.Forms.PictureBox SelectSheetsTitleImage;
        private DevExpress.XtraEditors.PanelControl ModeMainPanel;
        private System.Windows.Forms.Panel ModeTitlePanel;
        private DevExpress.XtraEditors.LabelControl ModeTitleLabel;
        private System.Windows.Forms.PictureBox ModeTitleImage;
        private DevExpress.XtraTab.XtraTabPage tsExamplePage;
        private DevExpress.XtraEditors.PanelControl panelControl3;
        private System.Windows.Forms.Panel panel3;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private System.Windows.Forms.PictureBox pictureBox3;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyAndGroupSameNameSheet;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyToOneSheetPerBook;
        private DevExpress.XtraEditors.CheckEdit rbModeCopyToOneSheet;
        private DevExpress.XtraEditors.CheckEdit rbModeConsolidateToOneSheet;
        private DevExpress.XtraEditors.LabelControl ModePageSelectModeRadiobuttonsCaption;
        private DevExpress.XtraTreeList.TreeList trSheets;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSheetsName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colSheetsRange;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositorySelectRangeEdit;
        private DevExpress.XtraEditors.LabelControl lblSelectSheets;
        private System.Windows.Forms.OpenFileDialog addFileDialog;
        private System.Windows.Forms.FolderBrowserDialog destinationFolderDialog;
        private DevExpress.XtraEditors.SimpleButton btnAddFile;
        private DevExpress.XtraEditors.SimpleButton btnRemoveFile;
        private ObroVik.AddIns.Common.XL.SelectRangeDialog selectRangeDialog;
        private DevExpress.XtraEditors.CheckEdit rbModeCopySheetsToOneBook;
        private DevExpress.XtraEditors.LabelControl FinishStepLabel;
        private DevExpress.XtraTab.XtraTabPage tsCopyOptions;
        private DevExpress.XtraTab.XtraTabPage tsConsolidateOptions;
        private DevExpress.XtraTab.XtraTabPage tsDestination;
        private DevExpress.XtraEditors.LabelControl OptionsStepLabel;
        private System.Windows.Forms.Panel CopyOptionsTitlePanel;
        private DevExpress.XtraEditors.LabelControl CopyOptionsTitleLabel;
        private System.Windows.Forms.PictureBox CopyOptionsTitleImage;
        private DevExpress.XtraEditors.PanelControl CopyOptionsMainPanel;
        private DevExpress.XtraEditors.PanelControl ConsolidateOptionsMainPanel;
        private System.Windows.Forms.Panel ConsolidateOptionsTitlePanel;
        private DevExpress.XtraEditors.LabelControl ConsolidateOptionsTitleLabel;
        private System.Windows.Forms.PictureBox ConsolidateOptionsTitleImage;
        private DevExpress.XtraEditors.PanelControl DestinationMainPanel;
        private System.Windows.Forms.Panel DestinationTitlePanel;
        private DevExpress.XtraEditors.LabelControl DestinationTitleLabel;
        private System.Windows.Forms.PictureBox DestinationTitleImage;
        private DevExpress.XtraEditors.PanelControl SelectSheetsMainPanel;
        private DevExpress.XtraEditors.CheckEdit rbPasteLinks;
        private DevExpress.XtraEditors.CheckEdit rbPasteValues;
        private DevExpress.XtraEditors.CheckEdit rbPasteAll;
        private DevExpress.XtraEditors.LabelControl lblDataCopyMode;
        private DevExpress.XtraEditors.CheckEdit cbAddBlankRowBetweenData;
        private DevExpress.XtraEditors.CheckEdit cbCopyFormats;
        private DevExpress.XtraEditors.ButtonEdit edCopyDestRange;
        private DevExpress.XtraEditors.CheckEdit rbCopyToExistingSheet;
        private DevExpress.XtraEditors.CheckEdit rbCopyToNewWorkbook;
        private DevExpress.XtraEditors.CheckEdit rbCopyToNewSheet;
        private DevExpress.XtraEditors.LabelControl CopyDestRadiobuttonsCaption;
        private ObroVik.AddIns.Common.XL.SelectRangeDialog selectDestinationCell;
        private DevExpress.XtraEditors.ComboBoxEdit cmbConsolidationFunction;
        private DevExpress.XtraEditors.LabelControl lblConsolidationFunction;
        private DevExpress.XtraEditors.CheckEdit cbConsolidationLinksToSource;
        private DevExpress.XtraEditors.CheckEdit cbConsolidationUseLeftColumnLabel;
        private DevExpress.XtraEditors.CheckEdit cbConsolidationUseTopRowLabel;
        private DevExpress.XtraEditors.GroupControl gcUseLabelsIn;
        private DevExpress.XtraEditors.SimpleButton btnUnselectAllSheets;
        private DevExpress.XtraEditors.SimpleButton btnSelectAllSheets;
        private DevExpress.Utils.ToolTipController sheetsTreeToolTipController;
        private DevExpress.XtraEditors.PanelControl pnlMainLeft;
        private System.Windows.Forms.Panel pnlNavigation;

        #endregion Designer fields
        
        internal cdwWizard(AdxThreadInfo threadInfo) {
            // The skin assembly is registered before InitializeComponent, so the designer-built
            // controls can resolve its skins when they are created.
            DevExpress.Skins.SkinManager.Default.RegisterAssembly(typeof(DevExpress.UserSkins.AblebitsSP).Assembly);
            InitializeComponent();
            InitializeImages();

            // Raised above other windows only for host versions newer than excl2010; WndProc keeps
            // this in step as the host gains or loses focus.
            this.TopMost = (adxExcelUtils.Application.appVersion > ExcelVersion.excl2010);
            this.currentSkin = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
            ApplyDefaultSkinStyle();

            // When the default look and feel changes, the background image is reloaded for the new
            // skin name.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += new EventHandler(DefaultLookAndFeel_StyleChanged);
            
            localHelper.FixGhostWorkbookIssue();

            ActionData = new ActionData();

            this.localOptions = new LocalOptions();

            // The current selection is captured once, at construction; a selection that is not a
            // range (a chart or a shape) is saved as null.
            this.localOptions.savedSelectedRange = adxExcelUtils.Application.Selection as Excel.Range;
            this.Options = new AppOptions();
            // Cell A1 of the active worksheet gives the local-format address. The COM reference is
            // released right after use.
            Excel.Range topLeftReferenceCell = (Excel.Range)((Excel.Worksheet)adxExcelUtils.Application.ActiveSheet).Cells[1, 1];
            this.cellA1LocalAddress = localHelper.GetLocalAddress(topLeftReferenceCell);
            adxUtils.ReleaseComObject(topLeftReferenceCell);

            // No destination cell is chosen yet; the user sets one later on the destination page.
            this.Options.DestinationTopLeftCellAddress = null;

            this.selectRangeDialog.Title = "Consolidate Worksheets Wizard for Microsoft Excel";
            this.selectDestinationCell.Title = "Consolidate Worksheets Wizard for Microsoft Excel";
            arrTabPageLabels = new Dictionary<XtraTabPage, Control>() {
                {tsWelcome, WelcomeStepLabel},
                {tsSelectSheets, SelectSheetsStepLabel},
                {tsMode, ModeStepLabel},
                {tsConsolidateOptions, OptionsStepLabel},
                {tsCopyOptions, OptionsStepLabel},
                {tsDestination, DestinationStepLabel},
                {tsFinish, FinishStepLabel}
            };
            // The action process shares this form's Options object, so option changes made in the
            // wizard are what Run sees. Its progress bar adapter and its start, finish and row
            // events are wired before any run.
            this.ActionProcess = new ActionProcess(this.Options);
            this.ActionProcess.ProgressIndicator = new ProgressBarInetrfaceAdapter(this.pbSearch);
            this.ActionProcess.BeforeStart += new ActionProcess.ActionProcessEvent(ActionProcess_BeforeStart);
            this.ActionProcess.AfterFinish += new ActionProcess.ActionProcessFinishEvent(ActionProcess_AfterFinish);
            this.ActionProcess.ProcessRows += new ActionProcess.ActionProcessEvent(ActionProcess_ProcessRows);

            // Runs last, because it needs the radio-button maps, the tab page labels and the
            // action process built above.
            InitializeUserObjects(threadInfo);
        }

        #region Skinning code

        private void ApplyDefaultSkinStyle() {

            //wizard images
            string currentAppearanceName = DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName;

            // The resource name is the current skin name followed by "_wizard_big_bg"; for a skin
            // named "Dark" it looks up "Dark_wizard_big_bg". ResourceManager.GetObject returns
            // null for a missing name, which leaves the form without a background image.
            string resourceName = string.Format("{0}_{1}", currentAppearanceName, "wizard_big_bg");
            System.Drawing.Bitmap backgroundImage = (Bitmap)global::AddIns.Templates.Properties.Resources.ResourceManager.GetObject(resourceName, global::AddIns.Templates.Properties.Resources.Culture);
            this.BackgroundImage = backgroundImage;

            // Only one skin name gets the extra wizard appearance; every other skin keeps just the
            // background image.
            if (DevExpress.LookAndFeel.UserLookAndFeel.Default.SkinName == "Ablebits_MetroXL") {
                ApplyMetroSkinStyle();
            }
        }

        #region metro xl styling

        /// <summary>
        /// Metro
        /// </summary>
        private void ApplyMetroSkinStyle() {
            adxSkinXL.MetroSkin.ApplyWizardAppearance(this);
        }

        #endregion

        /// <summary>
        /// Keeps the form on top while the host application is active
        /// </summary>
        /// <param name="msg">The window message</param>
        protected override void WndProc(ref System.Windows.Forms.Message msg) {
            // Only the activate-app message is handled here; every message, including this one,
            // still reaches base.WndProc below.
            if (msg.Msg == WM_ACTIVATEAPP) {
                if (adxExcelUtils.Application.appVersion > ExcelVersion.excl2010) {
                    // A non-zero WParam means the host application is being activated; zero means
                    // it is being deactivated.
                    bool fActivate = (msg.WParam != System.IntPtr.Zero);
                    if (this.Visible) {
                        if (fActivate)
                        {
                            // While visible, the form goes back on top and is shown again when the
                            // host is activated. On deactivation TopMost is dropped, so the form
                            // does not float over other applications.
                            this.TopMost = true;
                            this.Show();
                        }
                        else {
                            this.TopMost = false;
                        }
                    }
                }
            }
            base.WndProc(ref msg);
        }

        /// <summary>
        /// OnSkinChangedForm
        /// </summary>
        private void DefaultLookAndFeel_StyleChanged(object sender, EventArgs e) {
            ApplyDefaultSkinStyle();
        }

        #endregion


        #region user interface code
        private void InitializeUserObjects(AdxThreadInfo threadInfo) {
            InitializeModeRadioButtonsDictionary();
            InitializeDataCopyModeRadioButtonsDictionary();
            InitializeDataCopyDestRadioButtonsDictionary();
            cmbConsolidationFunction_Initialize();

            // Hidden tab headers mean pages change only through the wizard buttons and code, not
            // by clicking tabs.
            pcMain.ShowTabHeader = DevExpress.Utils.DefaultBoolean.False;
            
            pcMain.SelectedTabPage = tsWelcome;

            this.lblCopyright.Text = string.Format(lblCopyright.Text, DateTime.Today.Year);
            this.lblVersion.Text = Consts.ProductVersion.ToString();

            bool activated = false;

            UpdateInfoPanelsState(threadInfo);
            // A registered and activated copy skips the welcome page and opens on sheet selection;
            // otherwise the welcome page with its trial information is shown.
            if (threadInfo.RegisteredVersion && threadInfo.ActivatedVersion) {
                activated = true;
                pcMain.SelectedTabPage = tsSelectSheets;
            } else {
                pcMain.SelectedTabPage = tsWelcome;
            }

            this.lblHomePage.Links[0].LinkData = "http://www.vendor.example/consolidate-worksheets-excel/index.php?r1=visitsite&r2=xl-consolidate-worksheets&r3=about";

            // Each query value is escaped on its own. The version part is made of the product
            // version, the registration suffix and the host version.
            this.lblSupportPage.Links[0].LinkData = 
                    string.Format("http://www.vendor.example/support/index.php?addin={0}&version={1}",
                    Uri.EscapeDataString("xl-consolidate-worksheets"),
                    Uri.EscapeDataString(string.Format("{0}{1}{2}/{3}",
                    Consts.ProductVersion.ToString(),
                    Consts.RegSuffixes[activated],
                    "",
                    adxExcelUtils.Application.ProductVersion)));

            // Button state and caption are refreshed only after the start page has been chosen,
            // because both depend on the selected page.
            RefreshButtons();
            Wizard_RefreshCaption(pcMain.SelectedTabPage);

            // The tree is cleared before the open workbooks are added, so the nodes come only from
            // AddOpenedWorkbooks.
            this.trSheets.Nodes.Clear();
            AddOpenedWorkbooks();
            
            // When the tree has entries, the first child of the first top-level node is selected
            // and focused, and the range column gets focus so the user can edit that sheet's range
            // at once.
            if (this.trSheets.Nodes.Count > 0) {
                TreeListNode firstSheetNode = this.trSheets.Nodes[0].Nodes[0];
                firstSheetNode.Selected = true;
                firstSheetNode.TreeList.FocusedNode = firstSheetNode;
                this.trSheets.FocusedColumn = this.colSheetsRange;
            }
        }

#region mode
        private void InitializeModeRadioButtonsDictionary() {
            ConsolidationMode_RadioButtons.Add(ConsolidationMode.ConsolidateToOneSheet, this.rbModeConsolidateToOneSheet);
            ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyToOneSheet, this.rbModeCopyToOneSheet);
            ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyToOneSheetPerBook, this.rbModeCopyToOneSheetPerBook);
            ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopyAndGroupSameNameSheet, this.rbModeCopyAndGroupSameNameSheet);
            ConsolidationMode_RadioButtons.Add(ConsolidationMode.CopySheetsToOneBook, this.rbModeCopySheetsToOneBook);
        }
#endregion

#region data copy options
        private void InitializeDataCopyModeRadioButtonsDictionary() {
            DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteAll, this.rbPasteAll);
            DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteValues, this.rbPasteValues);
            DataCopyMode_RadioButtons.Add(CopyPasteMode.PasteLinks, this.rbPasteLinks);
        }
#endregion

#region destination
        private void InitializeDataCopyDestRadioButtonsDictionary() {
            CopyDestination_RadioButtons.Add(CopyDestination.coNewWorkbook, this.rbCopyToNewWorkbook);
            CopyDestination_RadioButtons.Add(CopyDestination.coNewWorksheet, this.rbCopyToNewSheet);
            CopyDestination_RadioButtons.Add(CopyDestination.coExistingWorksheet, this.rbCopyToExistingSheet);
        }
#endregion

#region Consolidate Options
        void cmbConsolidationFunction_Initialize() {
            // The function list is copied into an array so the whole set can be passed to AddRange
            // in one call.
            ConsolidationFunction.FunctionInfo[] consolidationFuncsArray = new ConsolidationFunction.FunctionInfo[ConsolidationFunction.FunctionList.Count];
            ConsolidationFunction.FunctionList.CopyTo(consolidationFuncsArray, 0);
            // Clearing first keeps the combo from holding duplicate entries if this runs again.
            cmbConsolidationFunction.Properties.Items.Clear();
            cmbConsolidationFunction.Properties.Items.AddRange(consolidationFuncsArray);
        }
#endregion

        /// <summary>
        /// Set images to wizard 
        /// </summary>
        void InitializeImages() {
            // The range editor's first button is switched to a glyph button that shows the
            // range-select image.
            repositorySelectRangeEdit.Buttons[0].Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph;
            repositorySelectRangeEdit.Buttons[0].Image = global::AddIns.Templates.Properties.Resources.range_select;

            //wizard header icon
            Image wizardTitleImage = WelcomeTitleImage.Image;
            
            // Every page header picture box gets the welcome header's image, so all pages share
            // one header icon.
            PictureBox[] wizHeaderPBoxs = new PictureBox[] { WelcomeTitleImage, SelectSheetsTitleImage,
                ModeTitleImage, CopyOptionsTitleImage, ConsolidateOptionsTitleImage, DestinationTitleImage };
            foreach (PictureBox pBox in wizHeaderPBoxs) {
                pBox.Image = wizardTitleImage;
            }
        }

        /// <summary>
        /// Disconnect wizard steps-buttons to event handlers
        /// </summary>
        void DisconnectButtonHandlers() {
            // Delegate.RemoveAll strips every copy of each step handler from its field, however
            // many times it was added.
            this.btnNextClickHandler = (EventHandler)Delegate.RemoveAll(this.btnNextClickHandler, new EventHandler(this.internalNextClick));
            this.btnBackClickHandler = (EventHandler)Delegate.RemoveAll(this.btnBackClickHandler, new EventHandler(this.internalBackClick));
            this.btnFinishClickHandler = (EventHandler)Delegate.RemoveAll(this.btnFinishClickHandler, new EventHandler(this.internalFinishClick));
        }

        /// <summary>
        /// Connect wizard steps-buttons to event handlers
        /// </summary>
        void ConnectButtonHandlers() {
            // Removing first keeps each handler in its field at most once, so repeated calls never
            // add duplicates that would run a step twice per click.
            DisconnectButtonHandlers();
            this.btnNextClickHandler += new EventHandler(this.internalNextClick);
            this.btnBackClickHandler += new EventHandler(this.internalBackClick);
            this.btnFinishClickHandler += new EventHandler(this.internalFinishClick);
        }

        /// <summary>
        /// Start data processing proccess
        /// </summary>
        void ProcessData() {
            // switch to last step: summary inforamtion
            this.pcMain.SelectedTabPage = tsFinish;
            // If the tab control did not switch to the finish page, nothing is run.
            if (this.pcMain.SelectedTabPage != this.tsFinish) {
                //user press cancel of last step
                return;
            }
            using (AdxThreadInfo threadInfo = new AdxThreadInfo()) {
                // The action runs only for a registered and activated copy, or for a trial with at
                // least one day left; with TrialDays at 0 it returns silently.
                if (!(threadInfo.RegisteredVersion && threadInfo.ActivatedVersion)) {
                    if (threadInfo.TrialDays < 1) {
                        return;
                    }
                }
            }
            try {
                // Options are saved before the run, so the choices are kept even if the run
                // throws.
                this.Options.Save();
                this.ActionProcess.Run(ActionData);
            } catch (EAdxExcelAddinWarning warning) {
                MessageBoxHtml.Show(warning.Message, "Consolidate Worksheets Wizard for Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                this.DialogResult = DialogResult.Cancel;
            } catch {
                this.DialogResult = DialogResult.Cancel;
                throw;
            }
        }

        /// <summary>
        /// Show wizard next page due to current.
        /// Emulate wizard steps behavior.
        /// </summary>
        void GotoNextPage() {
            XtraTabPage next_page = null;
            XtraTabPage cur_page = this.pcMain.SelectedTabPage;
            // The search starts just after the current page's TabIndex and takes the first visible
            // page. For example, with TabIndex 2, a hidden page 3 and a visible page 4, it selects
            // page 4. If no visible page follows, the selection stays as it is.
            int old_index = cur_page.TabIndex;
            for (int i = old_index + 1; i < this.pcMain.TabPages.Count; i++) {
                if (this.pcMain.TabPages[i].PageVisible) {
                    next_page = this.pcMain.TabPages[i];
                    break;
                }
            }
            if (next_page != null && next_page.TabIndex > old_index)
                this.pcMain.SelectedTabPage = next_page;
        }

        /// <summary>
        /// Show wizard previous page due to current.
        /// Emulate wizard steps behavior.
        /// </summary>
        void GotoPrevPage() {
            XtraTabPage prev_page = null;
            XtraTabPage cur_page = this.pcMain.SelectedTabPage;
            int old_index = cur_page.TabIndex;

            // Mirrors GotoNextPage: it scans backward from the current TabIndex for the first
            // visible page and stays put when there is none.
            for (int i = old_index - 1; i >= 0; i--) {
                if (this.pcMain.TabPages[i].PageVisible) {
                    prev_page = this.pcMain.TabPages[i];
                    break;
                }
            }
            if (prev_page != null && prev_page.TabIndex < old_index) {
                this.pcMain.SelectedTabPage = prev_page;
            }
        }

        /// <summary>
        /// Change buttons state: visible/invisible, active/inactive
        /// </summary>
        void RefreshButtons() {
            // Every call first resets the default state (Back and Next shown and enabled, Finish
            // and Stop hidden, toolbar shown), and then only the page-specific differences are
            // applied.
            this.btnBack.Visible = true;
            this.btnBack.Enabled = true;
            this.btnNext.Visible = true;
            this.btnNext.Enabled = true;
            this.btnFinish.Visible = false;
            this.btnCancel.Visible = true;
            this.bar1.Visible = true;
            this.btnStop.Visible = false;

            if (this.pcMain.SelectedTabPage == tsWelcome) {
                this.btnBack.Enabled = false;
                this.ActiveControl = this.btnNext;
                return;
            }

            // The destination page is the last input page, so Finish takes the place of Next.
            if (this.pcMain.SelectedTabPage == tsDestination) {
                this.btnNext.Enabled = false;
                this.btnNext.Visible = false;
                this.btnFinish.Enabled = true;
                this.btnFinish.Visible = true;
                return;
            }

            // On the finish page only Stop remains. DialogResult None keeps a click on Stop from
            // closing the form, and making it the CancelButton sends Escape to Stop as well.
            if (this.pcMain.SelectedTabPage == tsFinish) {
                this.btnBack.Visible = false;
                this.btnNext.Visible = false;
                this.btnFinish.Visible = false;
                this.btnCancel.Visible = false;
                this.bar1.Visible = false;                
                this.btnStop.Text = "Stop";
                this.btnStop.DialogResult = DialogResult.None;
                this.btnStop.Visible = true;

                this.CancelButton = btnStop;
            }
        }

        /// <summary>
        /// Refresh dialog GUI due to the user purchase state
        /// </summary>
        /// <param name="thr">ADXThreadInfo contains information about activated state of add-in</param>
        void UpdateInfoPanelsState(AdxThreadInfo thr) {
            // Handlers are stripped first, so each branch starts without them and only connects
            // them when it allows navigation.
            DisconnectButtonHandlers();
            if (thr.RegisteredVersion && thr.ActivatedVersion) {
                this.lblRegInfo2.Text = thr.InfRec;
                this.lblRegInfo4.Text = thr.DataPtr;
                ConnectButtonHandlers();
                this.btnReg.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
                this.pnlRegistrationInfo.Visible = true;
                this.pnlTrialInfo.Visible = false;
            } else {
                // A trial with one or more days left keeps navigation. With 5 or fewer days the
                // text turns red; for example, TrialDays 3 gives red text ending in "3 days left".
                // At 0 days the expired text is shown in bold red, the handlers stay removed and
                // the navigation buttons are hidden.
                if (thr.TrialDays >= 1) {
                    this.lblTrialInfo.Text = string.Format("Fully functional trial version: {0} days left", thr.TrialDays);
                    if (thr.TrialDays <= 5) {
                        this.lblTrialInfo.ForeColor = Color.Red;
                    }
                    ConnectButtonHandlers();
                } else {
                    this.lblTrialInfo.Text = "Your trial period has expired.";
                    this.lblTrialInfo.Font = new System.Drawing.Font(this.lblTrialInfo.Font, FontStyle.Bold);
                    this.lblTrialInfo.ForeColor = Color.Red;
                    DisconnectButtonHandlers();
                    this.btnNext.Visible = false;
                    this.btnBack.Visible = false;
                    this.btnFinish.Visible = false;
                }
                // For every unregistered or unactivated copy the registration toolbar button is
                // shown and the trial panel replaces the registration panel.
                this.btnReg.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
                this.pnlRegistrationInfo.Visible = false;
                this.pnlTrialInfo.Visible = true;
            }
        }

        void ActivateProduct() {
            // A fresh AdxThreadInfo is used so that, after Method2 returns, the panels are rebuilt
            // from the registration state as it is at that moment.
            using (AdxThreadInfo threadInfo = new AdxThreadInfo()) {
                threadInfo.AppObject.Method2("Consolidate Worksheets Wizard for Microsoft Excel", Consts.ProductHelpFilePath, "Excel");
                UpdateInfoPanelsState(threadInfo);
            }
            // Runs after the panels update, so the button layout for the current page is set again
            // after UpdateInfoPanelsState may have hidden buttons.
            RefreshButtons();
        }

        #endregion user interface code

        #region constants

        const int workbookImageIndex = 0;
        const int worksheetImageIndex = 1;

        #endregion
    }
}
