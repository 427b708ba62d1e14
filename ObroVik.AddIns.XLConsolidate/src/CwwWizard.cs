/*
 * Runs a multi-step Excel wizard that consolidates, combines or copies worksheets. It swaps one
 * tab control at a time into a shared content panel, with Back, Next and Cancel buttons on a
 * bottom panel. The constructor chooses an icon by wizard type, saves the current selection,
 * initializes the shared ActionProcess and calls the virtual Initialize before using ActiveTab, so
 * a derived wizard must set ActiveTab by then. Execute shows the form modally and records start
 * and finish counts. On OK it runs ActionProcess on a progress-form thread, selects the
 * destination range and returns a message string or null. Navigation, captions and step numbers
 * are virtual hooks, and tabs are built lazily and reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XL;
using ObroVik.MSO;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;
using Application = System.Windows.Forms.Application;
using Panel = ObroVik.AddIns.AdxControls.Panel;
using Button = ObroVik.AddIns.AdxControls.Button;
using Timer = System.Windows.Forms.Timer;
using Point = System.Drawing.Point;

namespace ObroVik.AddIns.XLConsolidate
{
  /// <summary>
  /// Kept out of COM. Derived wizards override Initialize, the caption hooks and the
  /// Back/Next/Cancel hooks to drive their own sequence of tabs.
  /// </summary>
  [ComVisible(false)]
  public class CwwWizard : FloatingForm
  {
    /// <summary>
    /// Starts false, so Back and Next stay hidden until updateState runs from the thread-info
    /// callback posted by the constructor.
    /// </summary>
    private bool admited;
    private CustomTab activeTab;
    internal AppOptions Options;
    internal LocalOptions localOptions;
    internal WizardType _wizardType;
    private SelectRangeOptions _selectRangeOptions;

    /// <summary>
    /// Set by processData when the run throws; Execute returns it after a Cancel result.
    /// </summary>
    private string resultWarning;
    /// <summary>
    /// Final summary from ActionProcess after a successful run; Execute returns it when there is no
    /// abort and no warning.
    /// </summary>
    private string resultMessage;

    protected SelectSheetsTab selectSheetsTab;
    protected CopySeveralTypeTab copySeveralTypeTab;
    protected ConsolidateOptionsTab consolidateOptionsTab;
    protected AdvCopyOptionsTab advCopyOptionsTab;
    protected DestinationTab destinationTab;
    protected SelectColumnsTab selectColumnsTab;
    protected FinishTab finishTab;
    private IContainer components;
    public Button buttonCancel;
    public Button buttonBack;
    internal Panel panelTabs;
    public Button buttonNext;
    public BottomPanel panelBottom;
    /// <summary>
    /// Cached address of cell A1 written in the host's reference style; see CellA1LocalAddress.
    /// </summary>
    private string _cellA1LocalAddress = string.Empty;

    internal string CellA1LocalAddress
    {
      get
      {
        // Computed once and then cached, so a reference-style change made while the form is open
        // does not change it.
        if (string.IsNullOrEmpty(_cellA1LocalAddress))
        {
          if (adxExcelUtils.Application.ReferenceStyle == XlReferenceStyle.xlA1)
          {
            _cellA1LocalAddress = "$A$1";
          }
          else
          {
            _cellA1LocalAddress = "R1C1";
          }
        }
        return _cellA1LocalAddress;
      }
    }

    internal WizardType WizardType { get { return _wizardType; } }

    /// <summary>
    /// Created in the constructor, then disposed and set to null in Dispose; PostCallback checks
    /// for null for that reason.
    /// </summary>
    internal AsyncDispatcher AsyncDispatcher { get; private set; }

    internal XL.SelectRangeDialog SelectRangeDialog { get { return AddinManager.SelectRangeDialog; } }

    internal CustomTab ActiveTab
    {
      get { return activeTab; }
      set
      {
        // Assigning the tab that is already shown does nothing, so the panel, buttons and DPI are
        // not reset.
        if (activeTab == value) return;

        // Layout is suspended so removing the old tab and adding the new one cause a single layout
        // pass.
        SuspendLayout();
        try
        {
          panelTabs.Controls.Remove(activeTab);
          activeTab = value;
          panelTabs.Controls.Add(value);
          // Captions and button visibility follow the new tab; the selection manager is on only
          // when the tab asks for it.
          updateButtons(value);
          EnabledSelectionManager(value != null && value.SelectionManagerEnabled);
          // A tab may have been created at a different DPI, so it is rescaled to the form's
          // current DPI each time it is shown.
          ControlDPIExtensions.ResetDPI(activeTab, DPI, DPIFactor);
        }
        finally
        {
          ResumeLayout();
        }
        
      }
    }

    /// <summary>
    /// Raised through DoRangeSelected.
    /// </summary>
    internal event Action<Range> RangeSelected;

    /// <summary>
    /// Matches the constructor's icon choice, but falls back to the consolidate icon for other
    /// types; Execute uses it for warning boxes.
    /// </summary>
    public Icon getIcon()
    {
      switch (_wizardType)
      {
        case WizardType.Consolidate:
          return AddinImages.consolidate_worksheets_all_16_64;
        case WizardType.Combine:
          return AddinImages.combine_by_headers_all_16_64;
        case WizardType.CopySeveral:
        case WizardType.Copy1Several:
        case WizardType.Copy2Several:
        case WizardType.Copy3Several:
        case WizardType.Copy4Several:
          return AddinImages.copy_worksheets_into_one_all_16_64;
        default:
          return AddinImages.consolidate_worksheets_all_16_64;
      }
    }

    internal SelectRangeOptions SelectRangeOptions
    {
      get
      {
        // Built on first use and then shared: a single area, limited to the current sheet and
        // workbook, auto-expanded, with no header detection.
        if (_selectRangeOptions == null)
        {
          _selectRangeOptions = new SelectRangeOptions
          {
            AutoExpand = true,
            AutoDetectHeader = false,
            AllowMultiareas = false,
            OnlyCurrentSheet = true,
            OnlyCurrentWorkbook = true,
            SelectionChangeEventEnabled = false,
            
            RangeDialogText = Localization.ui.stepSheetsSelectRangePrompt,
            RangeDialogTitle = Localization.strings.ProductNameShort,
          };
        }
        return _selectRangeOptions;
      }
    }

    internal CwwWizard(AddinManager manager, WizardType wizardType)
    {
      // The type must be set before InitializeComponent and the icon switch below, because both
      // the help and name handlers read it.
      _wizardType = wizardType;
      AsyncDispatcher = new AsyncDispatcher();
      InitializeComponent();
      // Gives the bottom panel the license/thread properties it uses for its bar and checks.
      panelBottom.ThreadInfoProperties = Consts.GetThreadInfoProperties();
      panelBottom.AdxHelpLinkNeeded += onPanelBottom_HelpLinkNeeded;

      HasShadow = false;
      Flat = false;
      EnableDock = false;
      ShowInTaskbar = true;

      Options = AppOptions.Instance;
      // Sets default button texts; updateButtons later replaces them with the active tab's
      // captions.
      applyLanguage();

      localOptions = new LocalOptions();

      // Types not listed keep the icon loaded from the form resources in InitializeComponent.
      switch (wizardType)
      {
        case WizardType.Consolidate:
          Icon = AddinImages.consolidate_worksheets_all_16_64;
          break;
        case WizardType.Combine:
          Icon = AddinImages.combine_by_headers_all_16_64;
          break;
        case WizardType.CopySeveral:
        case WizardType.Copy1Several:
        case WizardType.Copy2Several:
        case WizardType.Copy3Several:
        case WizardType.Copy4Several:
          Icon = AddinImages.copy_worksheets_into_one_all_16_64;
          break;
      }

      // Saves the Excel selection at opening time in localOptions, which is disposed with the
      // form.
      localOptions.savedSelectedRange = adxExcelUtils.Application.Selection;

      // The shared ActionProcess is prepared here for each wizard, and Execute disposes it in its
      // finally block.
      ActionProcess.Instance.Initialize();

      // Virtual. The lines below dereference ActiveTab, so an override must have assigned it
      // before returning.
      Initialize();

      // The tab stays hidden until on_Shown, which avoids showing it before the form is laid out.
      ActiveTab.Visible = false;
      ActiveTab.Initialize();

      // Deferred work: it syncs the selection manager with the first tab, fetches license info to
      // set admited and refresh the buttons, and focuses Next.
      AsyncDispatcher.PostCallback(param =>
      {
        EnabledSelectionManager(ActiveTab.SelectionManagerEnabled);
        Consts.GetThreadInfo(info =>
        {
          updateState(info);
        });
        buttonNext.Focus();
      }, null, 100);
    }

    /// <summary>
    /// Hides the tab before rescaling; OnDPIChanged shows it again in its finally block, so the tab
    /// is never seen half-scaled.
    /// </summary>
    protected override void OnBeforeDPIChanged()
    {
      base.OnBeforeDPIChanged();

      if (ActiveTab != null)
      {
        ActiveTab.Visible = false;
      }
    }

    protected override void OnDPIChanged(int dpi, float dpiFactor)
    {
      base.OnDPIChanged(dpi, dpiFactor);
      // ResumeLayout and the re-show sit in finally, so a failed rescale does not leave layout
      // suspended or the tab hidden.
      try
      {
        SuspendLayout();
        ControlDPIExtensions.ResetDPI(this, dpi, dpiFactor);
      }
      finally
      {
        ResumeLayout();
        if (ActiveTab != null)
        {
          ActiveTab.Visible = true;
        }
      }
    }

    /// <summary>
    /// A CommonLink source gets the wizard-level link. Any other source gets the link for the
    /// active tab's step. Example: the Combine wizard showing selectColumnsTab returns the Step2
    /// link. A tab not listed falls back to the wizard link, and an unknown type falls back to the
    /// general product link.
    /// </summary>
    private string getHelpLink(HelpActionSource source)
    {
      string helpLink = Localization.strings.ProductHelpLink;
      switch (_wizardType)
      {
        case WizardType.Consolidate:
          helpLink = Localization.strings.ProductHelpLinkConsolidateWorksheets;
          if (source == HelpActionSource.CommonLink) return helpLink;

          if (ActiveTab == selectSheetsTab) return Localization.strings.ProductHelpLinkConsolidateWorksheetsStep1;
          if (ActiveTab == consolidateOptionsTab) return Localization.strings.ProductHelpLinkConsolidateWorksheetsStep2;
          if (ActiveTab == destinationTab) return Localization.strings.ProductHelpLinkConsolidateWorksheetsStep3;
          break;
        case WizardType.Combine:
          helpLink = Localization.strings.ProductHelpLinkCombineWorksheets;
          if (source == HelpActionSource.CommonLink) return helpLink;

          if (ActiveTab == selectSheetsTab) return Localization.strings.ProductHelpLinkCombineWorksheetsStep1;
          if (ActiveTab == selectColumnsTab) return Localization.strings.ProductHelpLinkCombineWorksheetsStep2;
          if (ActiveTab == advCopyOptionsTab) return Localization.strings.ProductHelpLinkCombineWorksheetsStep3;
          if (ActiveTab == destinationTab) return Localization.strings.ProductHelpLinkCombineWorksheetsStep4;
          break;
        case WizardType.CopySeveral:
        case WizardType.Copy1Several:
        case WizardType.Copy2Several:
        case WizardType.Copy3Several:
        case WizardType.Copy4Several:
          helpLink = Localization.strings.ProductHelpLinkCopySeveralSheets;
          if (source == HelpActionSource.CommonLink) return helpLink;

          if (ActiveTab == copySeveralTypeTab) return Localization.strings.ProductHelpLinkCopySeveralSheetsStep1;
          if (ActiveTab == selectSheetsTab) return Localization.strings.ProductHelpLinkCopySeveralSheetsStep2;
          if (ActiveTab == advCopyOptionsTab) return Localization.strings.ProductHelpLinkCopySeveralSheetsStep3;
          break;
      }
      return helpLink;
    }

    internal void PrepareSelection()
    {
    }

    /// <summary>
    /// The dispatcher and localOptions are released whatever the disposing flag is, then set to
    /// null so a second Dispose skips them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (AsyncDispatcher != null) AsyncDispatcher.Dispose();
      AsyncDispatcher = null;
      if (localOptions != null) localOptions.Dispose();
      localOptions = null;
      if ((disposing) && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Clears the destination addresses on the shared AppOptions instance, so each run starts with
    /// no destination cell chosen.
    /// </summary>
    protected virtual void Initialize()
    {
      Options.DestinationTopLeftCellShortAddress = null;
      Options.CustomDestinationTopLeftCellFullAddress = null;
    }

    #region Language
    private void applyLanguage()
    {
      buttonCancel.Text = Localization.ui.btnCancel;
      buttonNext.Text = Localization.ui.btnNext;
      buttonBack.Text = Localization.ui.btnBack;
    }

    #endregion

    /// <summary>
    /// A null tab changes nothing. Back and Next appear only when the tab wants them and admited is
    /// true. Next's Enabled follows the tab flag even while the button is hidden.
    /// </summary>
    private void updateButtons(CustomTab tab)
    {
      if (tab != null)
      {
        Text = CaptionWizard();

        buttonBack.Text = tab.CaptionBackButton;
        buttonNext.Text = tab.CaptionNextButton;
        buttonCancel.Text = tab.CaptionCancelButton;

        buttonBack.Visible = tab.BackButtonVisible && admited;
        buttonNext.Enabled = tab.NextButtonVisible;
        buttonNext.Visible = tab.NextButtonVisible && admited;
        buttonCancel.Visible = tab.CancelButtonVisible;
        panelBottom.ShowBarMenu = tab.BarVisible;
      }
    }

    /// <summary>
    /// admited is true for a registered and activated build; otherwise only while TrialDays is at
    /// least 1. Example: unregistered with TrialDays 0 gives false, and Back and Next stay hidden.
    /// </summary>
    private void updateState(AdxThreadInfo info)
    {
      admited = true;
      if (!info.RegisteredVersion || !info.ActivatedVersion)
      {
        if (info.TrialDays < 1) admited = false;
      }
      updateButtons(ActiveTab);
    }

    internal string Execute(ADXAddinModule module, IntPtr activeWindow)
    {
      var result = DialogResult.OK;
      
      try
      {
        object activeSheet = null;
        try
        {
          // If the active sheet is not a worksheet (a chart sheet, for example), the wizard is not
          // shown and null is returned. The COM reference is released either way.
          activeSheet = adxExcelUtils.Application.ActiveSheet;
          if (!adxWorksheetUtils.IsWorksheet(activeSheet))
          {
            return null;
          }
        }
        finally
        {
          if (activeSheet != null)
            adxUtils.ReleaseComObject(activeSheet);

          activeSheet = null;
        }


        try
        {
          // Modal display; the DialogResult decides whether any processing happens.
          result = ShowDialogEx(activeWindow);
          try
          {
            // Start counts every showing, and Finish counts only OK results. Any exception here,
            // including the one for an unknown type, is swallowed, so counting cannot stop
            // processing.
            var type = global::AddIns.Templates.Statistic.Addin.ConsolidateWizard;
            switch (_wizardType)
            {
              case WizardType.Consolidate:
                type = global::AddIns.Templates.Statistic.Addin.ConsolidateWizard;
                break;
              case WizardType.Combine:
                type = global::AddIns.Templates.Statistic.Addin.CombineWizard;
                break;
              case WizardType.CopySeveral:
              case WizardType.Copy1Several:
              case WizardType.Copy2Several:
              case WizardType.Copy3Several:
              case WizardType.Copy4Several:
                type = global::AddIns.Templates.Statistic.Addin.CopyWizard;
                break;
              default:
                throw new ArgumentOutOfRangeException();
            }
            var statistic = global::AddIns.Templates.Statistic.Statistic.GetInstance();
            if (statistic != null)
            {
              statistic[type].Start++;
              if (result == DialogResult.OK) statistic[type].Finish++;
              statistic.Save();
            }
          }
          catch { }

          if (result == DialogResult.OK)
          {
            // Both are cleared before the run so that only this run's outcome is returned.
            resultWarning = null;
            resultMessage = null;

            result = processData();
            if (result == DialogResult.OK)
            {
              // On success the destination range is selected, with its workbook activated, and
              // then released.
              Range range = ActionProcess.Instance.ActionResult.DestinationRange;
              if (range != null)
              {
                rangeSelect(range, true);
                adxUtils.ReleaseComObject(range);
                range = null;
              }
              resultMessage = ActionProcess.Instance.GetFinalMessage(_wizardType).ToString();
              var info = Consts.GetThreadInfoProperties();
              new AdxThreadInfoCheck(info.IsCollection).Execute(info, AdxThreadInfoCheck.DialogueMode.WarningMessageBox, DisplayModeParameters.Instance);
            }
          }
          // Order of results: Abort returns the stopped notice; Cancel with a warning returns the
          // warning; otherwise the final message if there is one; otherwise null.
          if (result == DialogResult.Abort)
            return Templates.Localization.messages.WarningAddInStopped;
          if (result == DialogResult.Cancel && (!string.IsNullOrEmpty(resultWarning))) return resultWarning;
          if (!string.IsNullOrEmpty(resultMessage)) return resultMessage;
        }
        finally
        {
          // Runs once the dialog has been attempted, even on exceptions: it resets find options on
          // the active sheet and disposes ActionProcess.
          ExcelHelper.GetActiveSheet(module.HostApplication as _Application, sheet =>
          {
            adxWorksheetUtils.ResetFindOptions(sheet as Worksheet);
          });
          ActionProcess.Instance.Dispose();
        }
      }
      catch (EAdxExcelAddinAbortException)
      {
      }
      catch (EAdxExcelAddinWarning ex)
      {
        // An abort exception ends silently with null, while a warning exception is shown in a box
        // with the wizard's icon.
        Messages.ShowWarning(getIcon(), ex.Message, AddinManager.CurrentMessageCaption);
      }

      return null;
    }

    private DialogResult processData()
    {
      // License is checked again before work begins: an unregistered or unactivated build with no
      // trial days left returns Abort.
      using (AdxThreadInfo tempInfo = new AdxThreadInfo(Consts.GetThreadInfoProperties()))
      {
        if (!tempInfo.RegisteredVersion || !tempInfo.ActivatedVersion)
        {
          if (tempInfo.TrialDays < 1)
            return DialogResult.Abort;
        }
      }
      
      // Options are saved before the run, so ActionProcess and later sessions see the wizard's
      // choices.
      Options.Save();
      Wrapper<Exception> ex = new Wrapper<Exception>();

      ProgressForm.Caption = AddinManager.CurrentMessageCaption;
      // ActionProcess.Run executes on a worker thread under the progress form. Exceptions come
      // back through the wrapper instead of being thrown here.
      DialogResult result = ProgressForm.DialogExecuteThread(ActionProcess.Instance.Run, true, ex, AddinManager.CurrentMessageCaption);
      // Any result other than OK from the progress form becomes Abort, which Execute reports as
      // the stopped notice.
      if (result != DialogResult.OK)
        return DialogResult.Abort;
      if (ex.Value != null)
      {
        // Leading and trailing periods are trimmed before formatting. Example: "Sheet is
        // protected." becomes "Sheet is protected".
        resultWarning = string.Format(Localization.messages.msgGeneralError, ex.Value.Message.Trim('.'));
        return DialogResult.Cancel;
      }
      return DialogResult.OK;
    }

    internal void EnabledSelectionManager(bool Enable)
    {
      SelectionManager.Enabled = Enable;
    }

    /// <summary>
    /// Modes other than the three one-sheet modes always force the destination to a new workbook.
    /// </summary>
    internal void SetConsolidationMode(ConsolidationMode mode)
    {
      Options.DataConsolidationMode = mode;
      if (!(mode == ConsolidationMode.ConsolidateToOneSheet || mode == ConsolidationMode.CopyToOneSheet
         || mode == ConsolidationMode.CombineToOneSheet))
        Options.DestinationPlace = CopyDestination.coNewWorkbook;
    }

    /// <summary>
    /// When asked, the owning workbook is activated first, so a range in another workbook can be
    /// activated and selected. The worksheet and workbook references are released here; the caller
    /// releases ARange.
    /// </summary>
    private void rangeSelect(Range ARange, bool WorkbookActivate)
    {
      var worksheet = ARange.Worksheet;

      if (worksheet != null)
      {
        if (WorkbookActivate)
        {
          var workbook = ((_Worksheet)worksheet).Parent as Workbook;
          if (workbook != null)
          {
            adxWorksheetUtils.Activate(workbook);
            adxUtils.ReleaseComObject(workbook);
          }
        }
        adxWorksheetUtils.Activate(worksheet);
        ARange.Select();
        adxUtils.ReleaseComObject(worksheet);
      }
    }

    /// <summary>
    /// Does nothing when there are no subscribers.
    /// </summary>
    internal void DoRangeSelected(Range selection)
    {
      if (RangeSelected != null)
      {
        RangeSelected(selection);
      }
    }

    public virtual void SelectRange(Range range) { adxRangeUtils.RangeSelect(range); }

    /// <summary>
    /// An empty or unparseable address opens the dialog with no starting range, because the parse
    /// error is ignored.
    /// </summary>
    internal void ShowSelectRangeDialog(string rangeAddress, Func<Range, bool> getRange)
    {
      Range editRange = null;
      try
      {
        editRange = string.IsNullOrEmpty(rangeAddress) ? null : adxRangeUtils.RangeByAddressLocal(rangeAddress);
      }
      catch (Exception)
      {
      }
      try
      {
        // The selection manager is off while the dialog is open and is turned on again in finally,
        // whatever its state was before.
        EnabledSelectionManager(false);
        if (SelectRangeDialog.ShowDialog(editRange) == DialogResult.OK)
        {
          var range = SelectRangeDialog.GetSelectedRange();
          if (range != null)
          {
            try
            {
              // The callback decides whether the chosen range should also be selected in the
              // sheet. The range is released in both cases.
              if (getRange(range))
              {
                SelectRange(range);
              }
            }
            finally
            {
              adxUtils.ReleaseComObject(range);
            }
          }
        }
      }
      finally
      {
        if (editRange != null)
        {
          adxUtils.ReleaseComObject(editRange);
          editRange = null;
        }

        EnabledSelectionManager(true);
      }
    }

    /// <summary>
    /// Ignored once the form has been disposed and the dispatcher is null.
    /// </summary>
    internal void PostCallback(AsyncHandler callback, object param, int delay)
    {
      if (AsyncDispatcher != null)
        AsyncDispatcher.PostCallback(callback, param, delay);
    }

    #region Wizard Members

    /// <summary>
    /// The base wizard has no caption, does nothing on Back, Next or Cancel, and counts one step;
    /// derived wizards supply real values.
    /// </summary>
    public virtual string CaptionWizard() { return string.Empty; }

    public virtual string CaptionText(WizardTabId wizardTabId) { return string.Empty; }

    public virtual void BackClick() { }

    public virtual void NextClick() { }

    public virtual void CancelClick() { }

    public virtual int Steps { get { return 1; } }

    /// <summary>
    /// Throws if ActiveTab is null.
    /// </summary>
    public virtual int CurrentStep { get { return Step(ActiveTab.Id); } }

    public virtual int Step(WizardTabId wizardTabId) { return 1; }

    #endregion
    #region Tabs

    /// <summary>
    /// Each tab getter creates its tab once, with this wizard as owner, docked to fill and scaled
    /// to the current DPI. The same instance is returned afterwards, so a tab keeps its state
    /// across Back and Next.
    /// </summary>
    internal SelectSheetsTab GetSelectSheetsTab()
    {
      if (selectSheetsTab == null)
      {
        selectSheetsTab = new SelectSheetsTab(this);
        selectSheetsTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(selectSheetsTab, DPI, DPIFactor);
      }

      return selectSheetsTab;
    }

    internal SelectColumnsTab GetSelectColumnsTab()
    {
      if (selectColumnsTab == null)
      {
        selectColumnsTab = new SelectColumnsTab(this);
        selectColumnsTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(selectColumnsTab, DPI, DPIFactor);
      }

      return selectColumnsTab;
    }

    internal ConsolidateOptionsTab GetConsolidateOptionsTab()
    {
      if (consolidateOptionsTab == null) 
      { 
        consolidateOptionsTab = new ConsolidateOptionsTab(this);
        consolidateOptionsTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(consolidateOptionsTab, DPI, DPIFactor);
      }

      return consolidateOptionsTab;
    }

    internal CopySeveralTypeTab GetCopySeveralTypeTab()
    {
      if (copySeveralTypeTab == null)
      {
        copySeveralTypeTab = new CopySeveralTypeTab(this);
        copySeveralTypeTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(copySeveralTypeTab, DPI, DPIFactor);
      }

      return copySeveralTypeTab;
    }

    internal AdvCopyOptionsTab GetAdvCopyOptionsTab()
    {
      if (advCopyOptionsTab == null)
      {
        advCopyOptionsTab = new AdvCopyOptionsTab(this);
        advCopyOptionsTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(advCopyOptionsTab, DPI, DPIFactor);
      }

      return advCopyOptionsTab;
    }

    internal DestinationTab GetDestinationTab()
    {
      if (destinationTab == null) 
      {
        destinationTab = new DestinationTab(this);
        destinationTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(destinationTab, DPI, DPIFactor);
      }

      return destinationTab;
    }

    internal FinishTab GetFinishTab()
    {
      if (finishTab == null)
      {
        finishTab = new FinishTab(this);
        finishTab.Dock = DockStyle.Fill;
        ControlDPIExtensions.ResetDPI(finishTab, DPI, DPIFactor);
      }

      return finishTab;
    }

    #endregion

    /// <summary>
    /// KeyPreview is on, so Escape reaches the form first. It cancels the dialog unless the active
    /// tab has a popup open.
    /// </summary>
    private void on_KeyDown(object sender, KeyEventArgs e)
    {
      bool popupActive = ActiveTab != null ? ActiveTab.IsPopupActive() : false;
      if (e.KeyCode == Keys.Escape && !popupActive)
        DialogResult = DialogResult.Cancel;
    }

    private void onButtonBack_Click(object sender, EventArgs e)
    {
      BackClick();
    }

    private void onButtonNext_Click(object sender, EventArgs e)
    {
      NextClick();
    }

    private void onButtonCancel_Click(object sender, EventArgs e)
    {
      CancelClick();
    }

    private void onPanelBottom_Paint(object sender, PaintEventArgs e)
    {
      // Draws the grip one pixel in from the bottom-right corner. Example: a 604×49 panel with a
      // 16×16 image gives (587, 32).
      Image image = DPISprites.Grip.GetImage(DPI);
      Point p = new Point(panelBottom.Width - image.Width - 1, panelBottom.Height - image.Height - 1);
      e.Graphics.DrawImage(image, p);
    }

    void onPanelBottom_HelpLinkNeeded(object sender, HelpLinkNeededEventArgs e)
    {
      e.Link = getHelpLink(e.Source);
    }

    /// <summary>
    /// The cancel notice is deferred with a 50 ms WinForms timer, so it runs from the message loop
    /// after this handler returns. The timer disposes itself on its first tick, so it fires once.
    /// </summary>
    private void on_FormClosing(object sender, FormClosingEventArgs e)
    {
      Timer timer = new Timer { Interval = 50 };
      timer.Tick += (obj, args) =>
      {
        ActionProcess.Instance.DoCancelWizard();
        (obj as Timer).Dispose();
      };
      timer.Start();
    }

    private void on_Shown(object sender, EventArgs e)
    {
      // Shows the tab hidden in the constructor, focuses Next, and shows a non-blocking license
      // warning.
      if (ActiveTab != null && !ActiveTab.Visible) ActiveTab.Visible = true;
      ActiveControl = buttonNext;
      new AdxThreadInfoCheck(true).Execute(Consts.GetThreadInfoProperties(), AdxThreadInfoCheck.DialogueMode.WarningNonBlocking, DisplayModeParameters.Instance);
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // F1 goes to the bottom panel's help action before any control sees it; returning true marks
      // the key as handled.
      if (keyData == Keys.F1)
      {
        panelBottom.RaiseF1Click();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    private void onPanelBottom_AddinNameNeeded(object sender, AdxAddinNameNeededEventArgs e)
    {
      // Wizard types not listed leave AddinName unchanged.
      switch (_wizardType)
      {
        case WizardType.Consolidate:
          e.AddinName = Localization.strings.ProductNameShort;
          break;
        case WizardType.Combine:
          e.AddinName = Localization.strings.ProductNameCombine;
          break;
        case WizardType.CopySeveral:
        case WizardType.Copy1Several:
        case WizardType.Copy2Several:
        case WizardType.Copy3Several:
        case WizardType.Copy4Several:
          e.AddinName = Localization.strings.ProductNameCopySeveral;
          break;
      }
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Next starts disabled and Back starts hidden until updateButtons applies the tab's settings.
    /// Cancel's DialogResult closes the modal form without any handler code.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(CwwWizard));
      panelBottom = new BottomPanel();
      buttonCancel = new Button();
      buttonNext = new Button();
      buttonBack = new Button();
      panelTabs = new Panel();
      panelBottom.SuspendLayout();
      SuspendLayout();
      // 
      // panelBottom
      // 
      panelBottom.AdditionalLeftIndent = 0;
      panelBottom.AutoCheckThreatInfo = true;
      panelBottom.BackColor = Color.FromArgb(250, 250, 250);
      panelBottom.Controls.Add(buttonCancel);
      panelBottom.Controls.Add(buttonNext);
      panelBottom.Controls.Add(buttonBack);
      panelBottom.Dock = DockStyle.Bottom;
      panelBottom.Location = new Point(0, 426);
      panelBottom.Name = "panelBottom";
      panelBottom.NeverShowActivateButton = false;
      panelBottom.ShowAboutButton = true;
      panelBottom.ShowActivateButton = false;
      panelBottom.ShowBarMenu = true;
      panelBottom.ShowCollectionHelp = false;
      panelBottom.ShowHelpButton = true;
      panelBottom.ShowHomeButton = false;
      panelBottom.ShowLogoButton = false;
      panelBottom.ShowNoticeButton = false;
      panelBottom.ShowOptionsButton = false;
      panelBottom.ShowSupportButton = true;
      panelBottom.Size = new Size(604, 49);
      panelBottom.TabIndex = 1;
      panelBottom.ThreadInfoProperties = null;
      panelBottom.AdxAddinNameNeeded += onPanelBottom_AddinNameNeeded;
      panelBottom.Paint += onPanelBottom_Paint;
      // 
      // buttonCancel
      // 
      buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonCancel.Badge = -1;
      buttonCancel.BadgeImage = null;
      buttonCancel.BadgePaddings = new Padding(0);
      buttonCancel.ButtonType = ButtonType.Normal;
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.DisabledBadgeImage = null;
      buttonCancel.DisabledImage = null;
      buttonCancel.DisableTableStyle = false;
      buttonCancel.Image = null;
      buttonCancel.ImageSprite = null;
      buttonCancel.Location = new Point(502, 14);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new Size(84, 24);
      buttonCancel.TabIndex = 12;
      buttonCancel.Text = "Cancel";
      buttonCancel.WithArrow = false;
      buttonCancel.Click += onButtonCancel_Click;
      // 
      // buttonNext
      // 
      buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonNext.Badge = -1;
      buttonNext.BadgeImage = null;
      buttonNext.BadgePaddings = new Padding(0);
      buttonNext.ButtonType = ButtonType.Primary;
      buttonNext.DisabledBadgeImage = null;
      buttonNext.DisabledImage = null;
      buttonNext.DisableTableStyle = false;
      buttonNext.Enabled = false;
      buttonNext.Image = null;
      buttonNext.ImageSprite = null;
      buttonNext.Location = new Point(412, 14);
      buttonNext.Name = "buttonNext";
      buttonNext.Size = new Size(84, 24);
      buttonNext.TabIndex = 11;
      buttonNext.Text = "Next >";
      buttonNext.WithArrow = false;
      buttonNext.Click += onButtonNext_Click;
      // 
      // buttonBack
      // 
      buttonBack.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonBack.Badge = -1;
      buttonBack.BadgeImage = null;
      buttonBack.BadgePaddings = new Padding(0);
      buttonBack.ButtonType = ButtonType.Normal;
      buttonBack.DisabledBadgeImage = null;
      buttonBack.DisabledImage = null;
      buttonBack.DisableTableStyle = false;
      buttonBack.Image = null;
      buttonBack.ImageSprite = null;
      buttonBack.Location = new Point(322, 14);
      buttonBack.Name = "buttonBack";
      buttonBack.Size = new Size(84, 24);
      buttonBack.TabIndex = 10;
      buttonBack.Text = "< Back";
      buttonBack.Visible = false;
      buttonBack.WithArrow = false;
      buttonBack.Click += onButtonBack_Click;
      // 
      // panelTabs
      // 
      panelTabs.BackColor = Color.Transparent;
      panelTabs.Dock = DockStyle.Fill;
      panelTabs.Location = new Point(0, 0);
      panelTabs.Name = "panelTabs";
      panelTabs.PanelType = PanelType.Content;
      panelTabs.Size = new Size(604, 426);
      panelTabs.TabIndex = 2;
      panelTabs.Text = null;
      // 
      // CwwWizard
      // 
      AutoScaleDimensions = new SizeF(96F, 96F);
      AutoScaleMode = AutoScaleMode.Dpi;
      BackColor = Color.FromArgb(250, 250, 250);
      ClientSize = new Size(604, 475);
      Controls.Add(panelTabs);
      Controls.Add(panelBottom);
      Icon = (Icon)resources.GetObject("$this.Icon");
      KeyPreview = true;
      MinimumSize = new Size(620, 514);
      Name = "CwwWizard";
      Text = "Wizard";
      FormClosing += on_FormClosing;
      Shown += on_Shown;
      KeyDown += on_KeyDown;
      panelBottom.ResumeLayout(false);
      panelBottom.PerformLayout();
      ResumeLayout(false);
    }

    #endregion
  }
}
