/*
 * Adds the consolidation commands to Excel's ribbon and runs the matching wizard for each one. The
 * constructor sets the resource cultures, registers with EnableButtonsManager and hooks the
 * module's lifecycle events. Ribbon controls are built when the host calls GetRibbonTab,
 * GetRibbonGroup or GetRibbonBox, and each is guarded by a flag so it is built once. The buttons
 * start hidden until enableRibbon(true) shows them. Each click calls runWizard. It records the
 * wizard type in static state read by the captions, runs the launch checks, executes the wizard,
 * and disposes it in a posted callback.
 */
using ObroVik.AddIns.Common;
using ObroVik.MSO;
using ObroVik.AddIns.XLConsolidate.Localization;
using ObroVik.AddIns.XLConsolidate.UI;
using ObroVik.AddIns.XL;
using Microsoft.Office.Interop.Excel;
using System;
using System.Drawing;
using System.Windows.Forms;
using ObroVik.NativeMethods;
/// <summary>
/// Contains all the elements of the XLConsolidate modules
/// </summary>
namespace ObroVik.AddIns.XLConsolidate {
	/// <summary>
	/// Implements the shared add-in manager
	/// </summary>
	internal class AddinManager: IModule {
		internal static bool IsCollection { get { return false; } }
		internal static bool IsBusinessVersion { get { return false; } }
		internal static bool IsAutoBackupEnabled { get { return false; } }
		private static Logger logger;
		/// <summary>
		/// Created on first read from the product name and the executing assembly's version, then
		/// reused for every later log call.
		/// </summary>
		public static Logger Logger {
			get {
				if (logger == null) logger = new Logger(strings.ProductName,System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(),IsCollection, true);
				return logger;
			}
		}
		private static SelectRangeDialog selectRangeDialog;
		/// <summary>
		/// The dialog is built and configured only on first access. The title is reassigned on
		/// every read, because CurrentWizardType changes between wizard runs and the caption
		/// follows it.
		/// </summary>
		public static SelectRangeDialog SelectRangeDialog {
			get {
				if (selectRangeDialog == null) {
					selectRangeDialog = new SelectRangeDialog();
					selectRangeDialog.AutoExpandRange = true;
					selectRangeDialog.ForceExpandRange = false;
					selectRangeDialog.ExcludeBoundingBlankCells = true;
					selectRangeDialog.ExcludeHeaderRow = true;
					selectRangeDialog.HideActiveForm = true;
					selectRangeDialog.IncludeListObjectHeaderRow = true;
					selectRangeDialog.Prompt = ui.selectRangeDialog;
					selectRangeDialog.Title = CurrentMessageCaption;
				} else
					selectRangeDialog.Title = CurrentMessageCaption;
				return selectRangeDialog;
			}
		}
		/// <summary>
		/// Set by the constructor from mainModule.Instance. The lifecycle handlers, ribbon builders
		/// and runWizard dereference it without a null check.
		/// </summary>
		internal ADXAddinModule Module;
		/// <summary>
		/// Returns null when Module is unset or when the host application is not an Excel
		/// _Application, because the as-cast yields null.
		/// </summary>
		internal Microsoft.Office.Interop.Excel._Application ExcelApp {
			get {
				if ((this.Module == null))
					return null;
				else
					return this.Module.HostApplication as Microsoft.Office.Interop.Excel._Application;
			}
		}

		#region Add-in Express automatic code - Please do not modify manually!

		#region Add-in Express ribbon items
		private ADXRibbonButton consolidateRibbonButton;
		private ADXRibbonButton combineRibbonButton;
		private ADXRibbonButton copySeveralRibbonButton;
		private ADXRibbonSplitButton copySeveralRibbonButtonR2017;
		private ADXRibbonMenu ribbonMenu;
		private ADXRibbonMenuSeparator ribbonMenuSeparator;
		private ADXRibbonMenuSeparator ribbonMenuSeparator2;
		private ADXRibbonButton copy1RibbonButton;
		private ADXRibbonButton copy2RibbonButton;
		private ADXRibbonButton copy3RibbonButton;
		private ADXRibbonButton copy4RibbonButton;
		private ADXRibbonButton copy5RibbonButton;
		private ADXRibbonGroup ribbonGroup;
		private ADXRibbonTab ribbonTab;
		#endregion
		/// <summary>
		/// Static, so GetInstance serves the most recently constructed manager.
		/// </summary>
		private static AddinManager instance;
		internal static AddinManager GetInstance(){
			return instance;
		}
		/// <summary>
		/// ribbonCreated guards the group built by GetRibbonGroup. ribbonCreatedBox1 and
		/// ribbonCreatedBox2 guard the two boxes built by GetRibbonBox, so each box can be filled
		/// independently and only once.
		/// </summary>
		private bool ribbonCreated = false;
		private bool ribbonCreatedBox1 = false;
		private bool ribbonCreatedBox2 = false;
		private ADXExcelAppEvents events;
		/// <summary>
		/// The cultures are set before any handlers are registered, so every localized string read
		/// later uses the add-in culture. The static instance is set here, so GetInstance returns
		/// null until this constructor has run.
		/// </summary>
		internal AddinManager(IMainModule mainModule){
			// Reads display options from the same registry key that OptionsKey returns.
			DisplayModeParameters.Instance = new DisplayModeParameters(adxRegSettings.GetOptionsRegistryKey(strings.ProductName,string.Empty));
			instance = this;
			strings.Culture = adxAddinUtils.AddinCulture;
			messages.Culture = adxAddinUtils.AddinCulture;
			ui.Culture = adxAddinUtils.AddinCulture;
			EnableButtonsManager.InitializeManager(mainModule);
			EnableButtonsManager.Add(this);
			// Module is assigned before the three event subscriptions below, which dereference it.
			// The handlers run later, when the module raises its lifecycle events.
			this.events = mainModule.GetEvents();
			this.Module = mainModule.Instance;
			this.Module.AddinInitialize += new ADXEvents_EventHandler(this.onModule_AddinInitialize);
			this.Module.AddinStartupComplete += new ADXEvents_EventHandler(this.onModule_AddinStartupComplete);
			this.Module.AddinFinalize += new ADXEvents_EventHandler(this.onModule_AddinFinalize);
		}
		/// <summary>
		/// Recomputed on every read rather than cached.
		/// </summary>
		public static string OptionsKey {
			get { return adxRegSettings.GetOptionsRegistryKey(strings.ProductName,string.Empty); }
		}
		/// <summary>
		/// The IModule entry point for enabling and disabling the commands. The constructor
		/// registered this instance with EnableButtonsManager.
		/// </summary>
		void IModule.EnableButtons(Boolean enable) {
			this.enableRibbon(enable);
		}
		/// <summary>
		/// Enabling first reveals the tab, the group and the three main buttons, which are created
		/// with Visible = false. It then sets Enabled on every control that exists. Disabling
		/// leaves visibility unchanged and only clears Enabled. Null checks are needed because
		/// which controls exist depends on which of GetRibbonGroup or GetRibbonBox has run.
		/// </summary>
		private void enableRibbon(Boolean enabled){
			if (enabled){
				if ((this.ribbonTab != null) && !this.ribbonTab.Visible) this.ribbonTab.Visible = true;
				if ((this.ribbonGroup != null) && !this.ribbonGroup.Visible) this.ribbonGroup.Visible = true;
				if ((this.combineRibbonButton != null) && !this.combineRibbonButton.Visible) this.combineRibbonButton.Visible = true;
				if ((this.copySeveralRibbonButton != null) && !this.copySeveralRibbonButton.Visible) this.copySeveralRibbonButton.Visible = true;
				if ((this.consolidateRibbonButton != null) && !this.consolidateRibbonButton.Visible) this.consolidateRibbonButton.Visible = true;
			}
			if ((this.combineRibbonButton != null)) this.combineRibbonButton.Enabled = enabled;
			if ((this.copySeveralRibbonButton != null)) this.copySeveralRibbonButton.Enabled = enabled;
			if ((this.consolidateRibbonButton != null)) this.consolidateRibbonButton.Enabled = enabled;
			if ((this.copy1RibbonButton != null)) this.copy1RibbonButton.Enabled = enabled;
			if ((this.copy2RibbonButton != null)) this.copy2RibbonButton.Enabled = enabled;
			if ((this.copy3RibbonButton != null)) this.copy3RibbonButton.Enabled = enabled;
			if ((this.copy4RibbonButton != null)) this.copy4RibbonButton.Enabled = enabled;
			if ((this.copySeveralRibbonButtonR2017 != null)) this.copySeveralRibbonButtonR2017.Enabled = enabled;
			if ((this.ribbonMenu != null)) this.ribbonMenu.Enabled = enabled;
		}
		private void ShowHelpAbout() {
			// Runs only when the module reports its first start.
			if (this.Module.StartMode == ADXStartMode.smFirstStart){
				Consts.GetThreadInfo(delegate(AdxThreadInfo info) {
					Boolean finish;
					AdxThreadInfoCheck check = new AdxThreadInfoCheck(false);
					check.Execute(info, out finish);
					// The about form and the help page open only when the check leaves finish
					// false.
					if (!finish){
						info.ShowAboutForm(true);
						adxHtmlHelp.ShowHelpWithHostVersion(strings.ProductHelpLink, adxExcelUtils.Application.HelpUrlOfficeVersion);
					}
				});
			}
		}
		#endregion

		#region Ribbon handlers
		/// <summary>
		/// Shared static state. runWizard writes it first, and CurrentMessageCaption and the
		/// SelectRangeDialog title read it.
		/// </summary>
		public static WizardType CurrentWizardType;
		public static string CurrentMessageCaption {
			get {
				// All five copy variants share one caption. Any value not listed falls back to the
				// short product name.
				switch (CurrentWizardType) {
					case WizardType.Combine:
						return ui.CaptionWizardCombine;
					case WizardType.Consolidate:
						return ui.CaptionWizardConsolidate;
					case WizardType.CopySeveral:
					case WizardType.Copy1Several:
					case WizardType.Copy2Several:
					case WizardType.Copy3Several:
					case WizardType.Copy4Several:
						return ui.CaptionWizardCopySeveral;
					default:
						return strings.ProductNameShort;
				}
			}
		}
		
		/// <summary>
		/// Holds the running wizard from creation until the posted callback disposes it and clears
		/// the field. The range-selection handler reads it in between.
		/// </summary>
		CwwWizard wizard;
		private void runWizard(WizardType wizardType) {
			// Set before anything else, so every caption shown by the checks below already names
			// this wizard.
			CurrentWizardType = wizardType;
			Icon image = null;
			// An unknown type throws here, before any launch check or window lookup runs.
			switch (wizardType) {
				case WizardType.Consolidate:
					image = AddinImages.consolidate_worksheets_all_16_64;
					break;
				case WizardType.Combine:
					image = AddinImages.combine_by_headers_all_16_64;
					break;
				case WizardType.CopySeveral:
				case WizardType.Copy1Several:
				case WizardType.Copy2Several:
				case WizardType.Copy3Several:
				case WizardType.Copy4Several:
					image = AddinImages.copy_worksheets_into_one_all_16_64;
					break;
				default:
					throw new ArgumentOutOfRangeException("wizardType", wizardType, null);
			}

			// Each of these early returns leaves CurrentWizardType set but creates no wizard.
			if (!LaunchConditions.CheckBeforeStartAnyAddin(image, CurrentMessageCaption)) return;

			// Falls back to the thread's active window when Excel reports no active window handle,
			// so the wizard still gets an owner handle.
			IntPtr hWnd = adxExcelUtils.GetActiveWindowHandle(this.Module.HostApplication as Microsoft.Office.Interop.Excel._Application);
			if (hWnd == IntPtr.Zero) hWnd = WinAPI.GetActiveWindow();
			AdxThreadInfoProperties props = Consts.GetThreadInfoProperties();
			AdxThreadInfoCheck check = new AdxThreadInfoCheck(props.IsCollection);
			if (!check.Execute(props, global::AddIns.Templates.Statistic.Statistic.GetInstance())) return;

			// Only ciFailed aborts the run; any other CheckResult lets the wizard start.
			if (LaunchConditions.Check(image, CurrentMessageCaption,
				LaunchConditions.lcKind.lcExcel2003AndNewerSupported,
				LaunchConditions.lcKind.lcExcelMinimum,
				LaunchConditions.lcKind.lcColumnCountIs256NecessaryToImportWorkbook,
				LaunchConditions.lcKind.lcExcelCellMaxCountLimitXLS,
				LaunchConditions.lcKind.lcExcelWorkbookSheetCount) == LaunchConditions.CheckResult.ciFailed) return;

			switch (wizardType) {
				case WizardType.Consolidate:
					wizard = new ConsolidateWizard(this, wizardType);
					break;
				case WizardType.Combine:
					wizard = new CombineWizard(this, wizardType);
					break;
				case WizardType.CopySeveral:
				case WizardType.Copy1Several:
				case WizardType.Copy2Several:
				case WizardType.Copy3Several:
				case WizardType.Copy4Several:
					wizard = new CopySeveralWizard(this, wizardType);
					break;
				default:
					wizard = new CwwWizard(this, wizardType);
					break;
			}
			// Lets the wizard ask for a range through Excel's own InputBox. A chosen range is
			// passed to the current wizard.
			wizard.SelectionManager.ShowRangeDialog += delegate () {
				try {
					// Type 8 asks Excel's InputBox for a Range reference; when the user cancels,
					// Excel returns a Boolean, which the test below filters out.
					object selection = ExcelApp.InputBox("Select range", Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, 8);
					// The selection is released only on this path; a cancelled Boolean result or a
					// null result is never passed to ReleaseComObject.
					if (selection != null && !(selection is Boolean)) {
						// The as-cast yields null for a non-Range result, so DoRangeSelected sees
						// only real ranges, while the COM object is still released below.
						var range = selection as Range;
						if (range != null) {
							// The shared field is checked again because the posted callback sets
							// it to null.
							if (wizard != null) {
								wizard.DoRangeSelected(range);
							}
						}
						adxUtils.ReleaseComObject(selection);
					}
				} catch (Exception unhandledException) {
					// Errors from the input box or from DoRangeSelected are logged and swallowed,
					// so they do not propagate out of the handler.
					Logger.AddException("ShowInputBox()", unhandledException);
				}
			};
			// Execute returns the text to show when the wizard finishes. An empty or null result
			// shows nothing.
			string message = wizard.Execute(Module, hWnd);
			// Screen updating is turned back on right after Execute returns, so Excel redraws even
			// if the wizard left it off.
			adxExcelUtils.Application.ScreenUpdating = true;
			// Disposal is deferred to this callback, which receives the message and 50. The
			// callback shows the message with the wizard's icon, then disposes the wizard, clears
			// the field, and asks the Excel utilities to release memory.
			wizard.PostCallback(
				delegate (object param) {
					string msg = (string)param;
					if (!string.IsNullOrEmpty(msg))
						Messages.ShowInformation(null, wizard.getIcon(), msg, CurrentMessageCaption);
					if (wizard != null) wizard.Dispose();
					wizard = null;
					
					adxExcelUtils.ReleaseMemory();
				},
				message,
				50);
		}
		private void onRibbonButtonConsolidate_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Consolidate);
		}
		private void onRibbonButtonCombine_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Combine);
		}
		/// <summary>
		/// Both the plain copy button and the split button route here. copy5RibbonButton also calls
		/// this handler, so all three open the generic CopySeveral wizard.
		/// </summary>
		private void onRibbonButtonCopySeveral_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.CopySeveral);
		}
		private void onRibbonButtonCopy1Several_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Copy1Several);
		}
		private void onRibbonButtonCopy2Several_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Copy2Several);
		}
		private void onRibbonButtonCopy3Several_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Copy3Several);
		}
		private void onRibbonButtonCopy4Several_Click(Object sender, IRibbonControl control, Boolean pressed) {
			this.runWizard(WizardType.Copy4Several);
		}
		#endregion
		/// <summary>
		/// Runs after the constructor has subscribed it. It initializes the shared Excel utilities
		/// with the host application. It then sets the thread culture to Excel's culture, while the
		/// resource cultures set in the constructor stay on the add-in culture.
		/// </summary>
		private void onModule_AddinInitialize(System.Object sender, EventArgs e) {
			if (!IsCollection){
				adxExcelUtils.Initialize(this.Module.HostApplication as Microsoft.Office.Interop.Excel._Application, this.Module);
				System.Threading.Thread.CurrentThread.CurrentCulture = adxExcelUtils.Application.excelCulture;
			}
		}
		private void onModule_AddinFinalize(System.Object sender, EventArgs e) {
			if (!IsCollection){
				AdxHelper.FormsManager.DisposeStatic();
			}
		}
		/// <summary>
		/// The unsupported-version message appears only when Excel is under user control and its
		/// version was not recognized. ShowHelpAbout runs either way.
		/// </summary>
		private void onModule_AddinStartupComplete(object sender, EventArgs e){
			Microsoft.Office.Interop.Excel._Application excelApp = this.Module.HostApplication as Microsoft.Office.Interop.Excel._Application;
			if (((excelApp != null) && excelApp.UserControl) && (adxExcelUtils.Application.appVersion == ExcelVersion.exclUnknown)){
				string assemblyProductVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
				if (IsCollection){
 					Messages.ShowMessage(AddinImages.consolidate_worksheets_all_16_64, adxOfficeUtils.GetNotSupportedVersionCollectionMessage(CurrentMessageCaption, assemblyProductVersion), strings.ProductNameShort );          
				}else{
 					Messages.ShowMessage(AddinImages.consolidate_worksheets_all_16_64, adxOfficeUtils.GetNotSupportedVersionMessage(CurrentMessageCaption, assemblyProductVersion), strings.ProductNameShort );          
				}
			}
			this.ShowHelpAbout();
		}

		#region Support for the Reload ribbon button
		#region Localization
		/// <summary>
		/// Builds the group inside the given tab and then passes it to GetRibbonGroup. The group
		/// gets the Id that GetRibbonGroup checks, so the three main buttons are added to it.
		/// </summary>
		public void GetRibbonTab(ADXRibbonTab tab) {
			this.ribbonTab = tab;
			this.ribbonGroup = new ADXRibbonGroup(tab.Container);
			tab.Controls.Add(this.ribbonGroup);
			this.ribbonGroup.Visible = true;
			this.ribbonGroup.Caption = ui.ribbonGroupCaption;
			this.ribbonGroup.Shared = true;
			this.ribbonGroup.Id = "TabIxnenex_GroupMerge";
			this.ribbonGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.ribbonGroup.Ribbons = ADXRibbons.msrExcelWorkbook;
			// At 144 DPI or more, the short tab name is used only when DPIUtils reports short
			// names. Otherwise the tab caption is left as the host supplied it. Below 144, the
			// full single name is used.
			if (WinAPI.GetSystemDpi() >= 144) {
				if (DPIUtils.IsShortRibbonTabNames(Module.NativeWindowHandle)) {
					tab.Caption = ObroVik.AddIns.Templates.Localization.ui.RibbonTabSingleNameShort;
				}
			} else {
				tab.Caption = ObroVik.AddIns.Templates.Localization.ui.RibbonTabSingleName;
			}
			this.ribbonGroup.Glyph = AddinImages.merge_group;
			this.GetRibbonGroup(this.ribbonGroup);
		}
		#endregion
		/// <summary>
		/// Adds the combine, copy-several and consolidate buttons only to the group with the
		/// matching Id, and only once. A repeated call, or a call with another group or null,
		/// changes nothing. The buttons stay hidden until enableRibbon(true).
		/// </summary>
		public void GetRibbonGroup(ADXRibbonGroup group){
			if ((this.ribbonCreated == false) && (group != null)){
				if (group.Id == "TabIxnenex_GroupMerge"){
					this.combineRibbonButton = new ADXRibbonButton(this.Module.GetContainer());
					group.Controls.Add(this.combineRibbonButton);
					this.combineRibbonButton.Caption = ui.ribbonButtonCombineCaption;
					this.combineRibbonButton.Visible = false;
					this.combineRibbonButton.Id = "TabIxnenex_GroupMerge_CombineWorksheets";
					this.combineRibbonButton.Size = ADXRibbonXControlSize.Large;
					this.combineRibbonButton.ScreenTip = ui.ribbonButtonCombineScreenTip;
					this.combineRibbonButton.SuperTip = ui.ribbonButtonCombineSuperTip;
					this.combineRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
					this.combineRibbonButton.Glyph = AddinImages.combine_by_headers_all_16_64;
					this.combineRibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
					this.combineRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCombine_Click);
					this.combineRibbonButton.KeyTip = "VBS";
					this.copySeveralRibbonButton = new ADXRibbonButton(this.Module.GetContainer());
					group.Controls.Add(this.copySeveralRibbonButton);
					this.copySeveralRibbonButton.Caption = ui.ribbonButtonCopySeveralCaption;
					this.copySeveralRibbonButton.Visible = false;
					this.copySeveralRibbonButton.Id = "TabIxnenex_GroupMerge_CopySeveralWorksheets";
					this.copySeveralRibbonButton.Size = ADXRibbonXControlSize.Large;
					this.copySeveralRibbonButton.ScreenTip = ui.ribbonButtonCopySeveralScreenTip;
					this.copySeveralRibbonButton.SuperTip = ui.ribbonButtonCopySeveralSuperTip;
					this.copySeveralRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
					this.copySeveralRibbonButton.Glyph = AddinImages.copy_worksheets_into_one_all_16_64;
					this.copySeveralRibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
					this.copySeveralRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopySeveral_Click);
					this.copySeveralRibbonButton.KeyTip = "VPS";
					this.consolidateRibbonButton = new ADXRibbonButton(this.Module.GetContainer());
					group.Controls.Add(this.consolidateRibbonButton);
					this.consolidateRibbonButton.Caption = ui.ribbonButtonConsolidateCaption;
					this.consolidateRibbonButton.Visible = false;
					this.consolidateRibbonButton.Id = "TabIxnenex_GroupMerge_ConsolidateWorksheets";
					this.consolidateRibbonButton.Size = ADXRibbonXControlSize.Large;
					this.consolidateRibbonButton.ScreenTip = ui.ribbonButtonConsolidateScreenTip;
					this.consolidateRibbonButton.SuperTip = ui.ribbonButtonConsolidateSuperTip;
					this.consolidateRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
					this.consolidateRibbonButton.Glyph = AddinImages.consolidate_worksheets_all_16_64;
					this.consolidateRibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
					this.consolidateRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonConsolidate_Click);
					this.consolidateRibbonButton.KeyTip = "VNS";
					this.ribbonCreated = true;
				}
			}
		}
		/// <summary>
		/// Fills two boxes by Id. Box1 gets the combine button. Box2 gets the consolidate button
		/// and a split button that carries a menu of copy variants. Each box is built at most once,
		/// and the method returns at once when both flags are set. The fields hold the button
		/// created last, so a button made here replaces any made by GetRibbonGroup as the target of
		/// enableRibbon.
		/// </summary>
		public void GetRibbonBox(ADXRibbonBox box){
			if ((this.ribbonCreatedBox1 == false) || (this.ribbonCreatedBox2 == false)){
				if (box != null){
					if ((box.Id == "TabIxnenexData_GroupMerge_Box1") && (this.ribbonCreatedBox1 == false)){
						this.combineRibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						box.Controls.Add(this.combineRibbonButton);
						this.combineRibbonButton.Caption = ui.ribbonButtonCombineCaptionR2017;
						this.combineRibbonButton.Visible = false;
						this.combineRibbonButton.Id = "TabIxnenexData_GroupMerge_CombineSheets";
						this.combineRibbonButton.Size = ADXRibbonXControlSize.Large;
						this.combineRibbonButton.ScreenTip = ui.ribbonButtonCombineScreenTip;
						this.combineRibbonButton.SuperTip = ui.ribbonButtonCombineSuperTip;
						this.combineRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.combineRibbonButton.Glyph = AddinImages.combine_by_headers_all_16_64;
						this.combineRibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.combineRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCombine_Click);
						this.combineRibbonButton.KeyTip = "VBS";
						this.ribbonCreatedBox1 = true;
					}
					if ((box.Id == "TabIxnenexData_GroupMerge_Box2") && (this.ribbonCreatedBox2 == false)){
            this.consolidateRibbonButton = new ADXRibbonButton(this.Module.GetContainer());
            box.Controls.Add(this.consolidateRibbonButton);
						this.consolidateRibbonButton.Caption = ui.ribbonButtonConsolidateCaptionR2017;
            this.consolidateRibbonButton.Visible = false;
            this.consolidateRibbonButton.Id = "TabIxnenexData_GroupMerge_ConsolidateSheets";
            this.consolidateRibbonButton.Size = ADXRibbonXControlSize.Large;
            this.consolidateRibbonButton.ScreenTip = ui.ribbonButtonConsolidateScreenTip;
            this.consolidateRibbonButton.SuperTip = ui.ribbonButtonConsolidateSuperTip;
            this.consolidateRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.consolidateRibbonButton.Glyph = AddinImages.consolidate_worksheets_all_16_64;
            this.consolidateRibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
            this.consolidateRibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonConsolidate_Click);
						this.consolidateRibbonButton.KeyTip = "VNS";
						// The separator and the five copy buttons are not added to the box. They
						// are collected into ribbonMenu below, and that menu is placed inside the
						// split button.
						this.ribbonMenuSeparator = new ADXRibbonMenuSeparator(this.Module.GetContainer());
						this.ribbonMenuSeparator.Caption = ui.ribbonMenuSeparator;
						this.ribbonMenuSeparator.Id = "TabIxnenexData_GroupMerge_SeparatorCopySheets";
						this.ribbonMenuSeparator.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy1RibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						this.copy1RibbonButton.Caption = ui.ribbonButtonCopy1Caption;
						this.copy1RibbonButton.Description = ui.ribbonButtonCopy1Description;
						this.copy1RibbonButton.Size = ADXRibbonXControlSize.Large;
						this.copy1RibbonButton.Id = "TabIxnenexData_GroupMerge_MenuCopySheets_Copy1";
						this.copy1RibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.copy1RibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy1RibbonButton.Glyph = AddinImages.sheets_in_each_workbook_to_one_sheet_all_16_64;
						this.copy1RibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopy1Several_Click);
						this.copy1RibbonButton.KeyTip = "B01";
						this.copy2RibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						this.copy2RibbonButton.Caption = ui.ribbonButtonCopy2Caption;
						this.copy2RibbonButton.Description = ui.ribbonButtonCopy2Description;
						this.copy2RibbonButton.Size = ADXRibbonXControlSize.Large;
						this.copy2RibbonButton.Id = "TabIxnenexData_GroupMerge_MenuCopySheets_Copy2";
						this.copy2RibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.copy2RibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy2RibbonButton.Glyph = AddinImages.data_from_the_sheets_to_one_sheet_all_16_64;
						this.copy2RibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopy2Several_Click);
						this.copy2RibbonButton.KeyTip = "B02";
						this.copy3RibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						this.copy3RibbonButton.Caption = ui.ribbonButtonCopy3Caption;
						this.copy3RibbonButton.Description = ui.ribbonButtonCopy3Description;
						this.copy3RibbonButton.Size = ADXRibbonXControlSize.Large;
						this.copy3RibbonButton.Id = "TabIxnenexData_GroupMerge_MenuCopySheets_Copy3";
						this.copy3RibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.copy3RibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy3RibbonButton.Glyph = AddinImages.worksheets_to_one_workbook_all_16_64;
						this.copy3RibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopy3Several_Click);
						this.copy3RibbonButton.KeyTip = "B03";
						this.copy4RibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						this.copy4RibbonButton.Caption = ui.ribbonButtonCopy4Caption;
						this.copy4RibbonButton.Description = ui.ribbonButtonCopy4Description;
						this.copy4RibbonButton.Size = ADXRibbonXControlSize.Large;
						this.copy4RibbonButton.Id = "TabIxnenexData_GroupMerge_MenuCopySheets_Copy4";
						this.copy4RibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.copy4RibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy4RibbonButton.Glyph = AddinImages.data_from_the_worksheets_to_one_sheet_all_16_64;
						this.copy4RibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopy4Several_Click);
						this.copy4RibbonButton.KeyTip = "B04";
						this.ribbonMenuSeparator2 = new ADXRibbonMenuSeparator(this.Module.GetContainer());
						this.ribbonMenuSeparator2.Caption = string.Empty;
						this.ribbonMenuSeparator2.Id = "TabIxnenexData_GroupMerge_SeparatorCopySheets2";
						this.ribbonMenuSeparator2.Ribbons = ADXRibbons.msrExcelWorkbook;
						// This button starts hidden. enableRibbon never changes its Visible or
						// Enabled state, so it stays hidden unless other code shows it.
						this.copy5RibbonButton = new ADXRibbonButton(this.Module.GetContainer());
						this.copy5RibbonButton.Visible = false;
						this.copy5RibbonButton.Caption = ui.ribbonButtonCopy5Caption;
						this.copy5RibbonButton.Description = string.Empty;
						this.copy5RibbonButton.ScreenTip = ui.ribbonButtonCopySeveralScreenTip;
						this.copy5RibbonButton.SuperTip = ui.ribbonButtonCopySeveralSuperTip;
						this.copy5RibbonButton.Size = ADXRibbonXControlSize.Large;
						this.copy5RibbonButton.Id = "TabIxnenexData_GroupMerge_MenuCopySheets_Copy5";
						this.copy5RibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.copy5RibbonButton.Ribbons = ADXRibbons.msrExcelWorkbook;
						this.copy5RibbonButton.Glyph = AddinImages.copy_worksheets_into_one_all_16_64;
						this.copy5RibbonButton.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopySeveral_Click);
						this.copy5RibbonButton.KeyTip = "B05";
						this.ribbonMenu = new ADXRibbonMenu(this.Module.GetContainer());
						this.ribbonMenu.Controls.Add(this.ribbonMenuSeparator);
						this.ribbonMenu.Controls.Add(this.copy1RibbonButton);
						this.ribbonMenu.Controls.Add(this.copy2RibbonButton);
						this.ribbonMenu.Controls.Add(this.copy3RibbonButton);
						this.ribbonMenu.Controls.Add(this.copy4RibbonButton);
						this.ribbonMenu.Controls.Add(this.copy5RibbonButton);
						this.ribbonMenu.Id = "TabIxnenexData_GroupMerge_MenuCopySheets";
						this.ribbonMenu.ItemSize = ADXRibbonXItemSize.Large;
						this.ribbonMenu.ScreenTip = ui.ribbonButtonCopySeveralScreenTip;
						this.ribbonMenu.SuperTip = ui.ribbonButtonCopySeveralSuperTip;
						this.ribbonMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
						this.ribbonMenu.Ribbons = ADXRibbons.msrExcelWorkbook;
						// Unlike the other buttons, the split button is created visible. Clicking
						// its main part opens the generic CopySeveral wizard, and its menu items
						// open the numbered copy wizards.
						this.copySeveralRibbonButtonR2017 = new ADXRibbonSplitButton(this.Module.GetContainer());
						box.Controls.Add(copySeveralRibbonButtonR2017);
						copySeveralRibbonButtonR2017.Caption = ui.ribbonButtonCopySeveralCaptionR2017;
						this.copySeveralRibbonButtonR2017.Controls.Add(this.ribbonMenu);
						copySeveralRibbonButtonR2017.Visible = true;
						copySeveralRibbonButtonR2017.Id = "TabIxnenexData_GroupMerge_CopySheets";
						copySeveralRibbonButtonR2017.Size = ADXRibbonXControlSize.Large;
						copySeveralRibbonButtonR2017.ScreenTip = ui.ribbonButtonCopySeveralScreenTip;
						copySeveralRibbonButtonR2017.SuperTip = ui.ribbonButtonCopySeveralSuperTip;
						copySeveralRibbonButtonR2017.ImageTransparentColor = System.Drawing.Color.Transparent;
						copySeveralRibbonButtonR2017.Glyph = AddinImages.copy_worksheets_into_one_all_16_64;
						copySeveralRibbonButtonR2017.Ribbons = ADXRibbons.msrExcelWorkbook;
						copySeveralRibbonButtonR2017.OnClick += new ADXRibbonOnAction_EventHandler(this.onRibbonButtonCopySeveral_Click);
						copySeveralRibbonButtonR2017.KeyTip = "VPS";
						this.ribbonCreatedBox2 = true;
					}
				}
			}
		}
		#endregion
		public void Undo(string operationId){
		}
	}
}
