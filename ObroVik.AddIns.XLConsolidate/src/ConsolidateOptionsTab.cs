/*
 * Runs the consolidation-options page of a wizard. The page holds a function drop-down, a choice
 * between matching by label and by position, and two label-source checkboxes. The constructor
 * loads each control from the owner's saved options and wires the checkbox handlers only
 * afterwards, so loading the checkboxes runs neither checkbox handler. Each later user change
 * writes the matching option on owner.Options at once, then calls
 * ActionProcess.Instance.UpdateSelection with top-row and left-column flags, both false in
 * position mode. The checkbox handlers share a reentrancy flag and keep at least one label source
 * checked, and the label checkboxes are enabled only in label mode.
 */
namespace ObroVik.AddIns.XLConsolidate
{
  using System;
  using System.Windows.Forms;
  using ObroVik.AddIns.XLConsolidate.Classes;
  using ObroVik.AddIns.XLConsolidate.UI;

  /// <summary>
  /// ComVisible(false) keeps this class out of the assembly's COM-exposed types.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class ConsolidateOptionsTab : CustomTab
  {
    /// <summary>
    /// Only touched by Dispose, which disposes it when it is not null.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
    private ObroVik.AddIns.AdxControls.InfoTip infoTipByPosition;
    private ObroVik.AddIns.AdxControls.InfoTip infoTipUseLeftColumn;
    private ObroVik.AddIns.AdxControls.InfoTip infoTipUseHeader;
    private ObroVik.AddIns.AdxControls.CheckBox checkBoxUseLeftColumn;
    private ObroVik.AddIns.AdxControls.CheckBox checkBoxUseHeader;
    private ObroVik.AddIns.AdxControls.RadioButton radioConsolidateByCategory;
    private ObroVik.AddIns.AdxControls.RadioButton radioConsolidateByPosition;
    private ObroVik.AddIns.AdxControls.ComboBox comboBoxConsolidationFunction;
    private ObroVik.AddIns.AdxControls.Label labelConsolidationFunction;

    /// <summary>
    /// The order matters: controls must exist before they are filled, options are applied before
    /// handlers are attached, and the selection refresh at the end sees the final control states.
    /// </summary>
    public ConsolidateOptionsTab(CwwWizard wizard)
      : base(wizard, WizardTabId.ConsolidateOptionsTab)
    {
      Id = WizardTabId.ConsolidateOptionsTab;

      this.InitializeComponent();

      // This runs before any ActionProcess.Instance.UpdateSelection call made later in the
      // constructor.
      ActionProcess.Instance.SetActiveContext();

      // These sprites replace the SuperTipImage values assigned in InitializeComponent.
      this.infoTipByPosition.SuperTipImageSprite = AddinDPISprites.Consolidate_byPosition;
      this.infoTipUseHeader.SuperTipImageSprite = AddinDPISprites.Consolidate_UseHeader;
      this.infoTipUseLeftColumn.SuperTipImageSprite = AddinDPISprites.Consolidate_UseLeftColumn;

      // Initialize only hooks ParentChanged. It is posted through the dispatcher rather than run
      // here, so the selection is not refreshed until the page is re-parented after setup.
      owner.AsyncDispatcher.PostCallback("ConsolidateOptionsTab.Initialize", (param) => Initialize(), null, 50);

      // The function list is copied into an array because AddRange takes the items as an array.
      ConsolidationFunction.FunctionInfo[] functions = new ConsolidationFunction.FunctionInfo[ConsolidationFunction.FunctionList.Count];
      ConsolidationFunction.FunctionList.CopyTo(functions, 0);

      // SelectedIndexChanged is already wired in InitializeComponent, so a changed selection below
      // also runs the handler that stores the chosen function's Id.
      this.comboBoxConsolidationFunction.Items.Clear();
      this.comboBoxConsolidationFunction.Items.AddRange(functions);
      // The combo box is filled before the saved function id is mapped to an index, so the index
      // refers to the list just added.
      this.comboBoxConsolidationFunction.SelectedIndex = ConsolidationFunction.FindIndexOfFunction(this.owner.Options.ConsolidationFunctionId);

      this.radioConsolidateByCategory.Checked = this.owner.Options.ConsolidationByCategory;

      this.checkBoxUseHeader.Checked = this.owner.Options.ConsolidationUseTopRowLabel;
      // Attaching the handler after the saved value is applied means loading the box writes
      // nothing back and triggers no selection update.
      this.checkBoxUseHeader.CheckedChanged += this.onCheckBoxUseHeader_CheckedChanged;

      this.checkBoxUseLeftColumn.Checked = this.owner.Options.ConsolidationUseLeftColumnLabel;
      this.checkBoxUseLeftColumn.CheckedChanged += this.onCheckBoxUseLeftColumn_CheckedChanged;

      // Label mode needs at least one label checkbox. With neither checked, the page starts in
      // position mode whatever the saved by-category flag says.
      if (this.checkBoxUseHeader.Checked || this.checkBoxUseLeftColumn.Checked)
      {
        // The position radio's handler is wired in InitializeComponent, so if this changes its
        // state, the handler runs and stores by-category from the sender.
        this.radioConsolidateByPosition.Checked = !this.radioConsolidateByCategory.Checked;
      }
      else
      {
        this.radioConsolidateByPosition.Checked = true;
      }

      // Only the category radio is first attached here, after its initial state is set, so setting
      // it at load runs no handler.
      this.radioConsolidateByCategory.CheckedChanged += this.onRadioConsolidateByPosition_CheckedChanged;
      this.radioConsolidateByPosition.CheckedChanged += this.onRadioConsolidateByPosition_CheckedChanged;

      // Localized texts replace the designer's default captions after all controls exist.
      this.applyLanguage();
      // Pushes the loaded mode to the selection and sets the checkboxes' enabled state before the
      // page is shown.
      this.SelectedPageChanged();
    }

    /// <summary>
    /// This page turns the wizard's selection manager off.
    /// </summary>
    public override bool SelectionManagerEnabled
    {
      get
      {
        return false;
      }
    }


    /// <summary>
    /// The three caption properties return localized texts, so the buttons follow the add-in's UI
    /// language.
    /// </summary>
    public override string CaptionBackButton
    {
      get
      {
        return XLConsolidate.Localization.ui.btnBack;
      }
    }


    public override string CaptionNextButton
    {
      get
      {
        return XLConsolidate.Localization.ui.btnNext;
      }
    }

    public override string CaptionCancelButton
    {
      get
      {
        return XLConsolidate.Localization.ui.btnCancel;
      }
    }

    /// <summary>
    /// Back, Next, Cancel and the bar are all shown on this page; each property returns a constant.
    /// </summary>
    public override bool BackButtonVisible
    {
      get
      {
        return true;
      }
    }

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

    private void applyLanguage()
    {
      this.checkBoxUseLeftColumn.Text = XLConsolidate.Localization.ui.chUseLeftColumn;
      this.checkBoxUseHeader.Text = XLConsolidate.Localization.ui.chUseHeader;

      this.radioConsolidateByCategory.Text = XLConsolidate.Localization.ui.rbConsolidateByCategory;
      this.radioConsolidateByPosition.Text = XLConsolidate.Localization.ui.rbConsolidateByPosition;

      this.labelConsolidationFunction.Text = XLConsolidate.Localization.ui.lblConsolidationFunction;

      // The step caption comes from the wizard owner by this page's Id, not from the designer
      // default.
      this.wizardStepControl.CaptionText = owner.CaptionText(Id);
    }

    internal override void Initialize()
    {
      // From here on, every time the page gets a parent the selection and checkbox state are
      // rebuilt from the saved options.
      this.ParentChanged += new System.EventHandler(this.OnParentChanged);
    }

    private void OnParentChanged(object sender, EventArgs e)
    {
      // A page detached from the wizard has no parent. Refreshing only when attached keeps a
      // removed page from changing the worksheet selection.
      if (this.Parent != null)
      {
        this.SelectedPageChanged();
      }
    }

    /// <summary>
    /// In position mode the selection update gets no top-row or left-column flags. In label mode it
    /// gets the two saved label options.
    /// </summary>
    internal void SelectedPageChanged()
    {
      // The mode comes from the saved option, while the two label flags are read from
      // AppOptions.Instance.
      if (!this.owner.Options.ConsolidationByCategory)
      {
        ActionProcess.Instance.UpdateSelection(false, false);
      }
      else
      {
        ActionProcess.Instance.UpdateSelection(
          AppOptions.Instance.ConsolidationUseTopRowLabel,
          AppOptions.Instance.ConsolidationUseLeftColumnLabel);
      }

      this.checkboxEnabled();
    }

    private void onComboBoxConsolidationFunction_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // The combo holds FunctionInfo objects, so the selected value is cast back to read its Id.
      this.owner.Options.ConsolidationFunctionId = (this.comboBoxConsolidationFunction.Value as ConsolidationFunction.FunctionInfo).Id;
    }

    private void onRadioConsolidateByPosition_CheckedChanged(object sender, System.EventArgs e)
    {
      // Both radio buttons are routed to this handler. By-category is stored as true only when the
      // sender is the category radio, and the event for the other radio sets it to false.
      this.owner.Options.ConsolidationByCategory = (sender == this.radioConsolidateByCategory);
      // The selection is refreshed before the checkbox enabled state, both from the radios' new
      // state.
      this.UpdateSelection();
      this.checkboxEnabled();
    }

    /// <summary>
    /// It makes the same calls as SelectedPageChanged but picks the mode from the category radio's
    /// current state rather than the saved option, and it leaves the checkboxes' enabled state
    /// alone.
    /// </summary>
    private void UpdateSelection()
    {
      if (this.radioConsolidateByCategory.Checked)
      {
        ActionProcess.Instance.UpdateSelection(
          AppOptions.Instance.ConsolidationUseTopRowLabel,
          AppOptions.Instance.ConsolidationUseLeftColumnLabel);
      }
      else
      {
        ActionProcess.Instance.UpdateSelection(false, false);
      }
    }

    private void checkboxEnabled()
    {
      // The label checkboxes apply only to label matching, so they are disabled whenever position
      // mode is selected.
      bool enabled = !this.radioConsolidateByPosition.Checked;
      // The chained assignment gives both checkboxes the same enabled state.
      this.checkBoxUseHeader.Enabled = this.checkBoxUseLeftColumn.Enabled = enabled;
    }

    /// <summary>
    /// True only while a checkbox handler is running.
    /// </summary>
    private bool cbupdating = false;

    /// <summary>
    /// Setting Checked inside this handler raises CheckedChanged again, and the other checkbox's
    /// handler may write the same options. The flag is shared by both checkbox handlers, so a
    /// nested change is ignored until the outer handler finishes.
    /// </summary>
    private void onCheckBoxUseHeader_CheckedChanged(object sender, EventArgs e)
    {
      if (this.cbupdating)
        return;

      this.cbupdating = true;
      try
      {
        if (!this.checkBoxUseHeader.Checked)
        {
          // At least one label source must stay checked. Unchecking the header while the left
          // column is also off re-checks the header, so the saved option stays true.
          if (this.checkBoxUseLeftColumn.Checked == false)
          {
            // This raises CheckedChanged again; the nested call finds cbupdating set and returns,
            // so only this outer call writes the option.
            this.checkBoxUseHeader.Checked = true;
          }
        }

        // The option is written after any forced re-check, so it records the box's final state
        // rather than the click; the selection is then refreshed from it.
        this.owner.Options.ConsolidationUseTopRowLabel = this.checkBoxUseHeader.Checked;
        this.UpdateSelection();
      }
      finally
      {
        // The flag is cleared even if the option write or selection update throws; otherwise every
        // later checkbox change would be ignored.
        this.cbupdating = false;
      }
    }

    private void onCheckBoxUseLeftColumn_CheckedChanged(object sender, EventArgs e)
    {
      if (this.cbupdating)
        return;

      this.cbupdating = true;
      try
      {
        if (!this.checkBoxUseLeftColumn.Checked)
        {
          // This mirrors the header rule: turning off the left column is undone when the header is
          // already off, so label mode never has zero labels.
          if (!this.checkBoxUseHeader.Checked)
          {
            // Example: with the header off and the left column on, unchecking the left column
            // lands here, re-checks it, and the option is then saved as true.
            this.checkBoxUseLeftColumn.Checked = true;
          }
        }

        this.owner.Options.ConsolidationUseLeftColumnLabel = this.checkBoxUseLeftColumn.Checked;
        this.UpdateSelection();
      }
      finally
      {
        this.cbupdating = false;
      }
    }

    private void onCheckBoxUseHeader_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      // Only Up and Left are handled; every other key keeps its default behaviour.
      switch (e.KeyCode)
      {
        // checkBoxUseLeftColumn
        case Keys.Up:
        case Keys.Left:
          {
            // Marking the arrow key as an input key keeps default dialog navigation from consuming
            // it, so focus moves straight to the other label checkbox.
            e.IsInputKey = true;

            // Focus moves to the left-column box whether it sits above or below, because both
            // arrows map to it.
            this.checkBoxUseLeftColumn.Focus();
            break;
          }
      }
    }

    private void onCheckBoxUseLeftColumn_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
    {
      // Right and Down move focus to the header box, the reverse of the header box's keys; other
      // keys are untouched.
      switch (e.KeyCode)
      {
        // checkBoxUseHeader
        case Keys.Right:
        case Keys.Down:
          {
            e.IsInputKey = true;

            this.checkBoxUseHeader.Focus();
            break;
          }
      }
    }

    /// <summary>
    /// The designer container is disposed only on an explicit dispose, then the base class releases
    /// its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the designer layout. The combo items loaded from resources and the default-checked
    /// category radio are both replaced by the constructor, and only the position radio's
    /// CheckedChanged is wired here.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConsolidateOptionsTab));
      this.infoTipByPosition = new ObroVik.AddIns.AdxControls.InfoTip();
      this.radioConsolidateByPosition = new ObroVik.AddIns.AdxControls.RadioButton();
      this.infoTipUseLeftColumn = new ObroVik.AddIns.AdxControls.InfoTip();
      this.checkBoxUseLeftColumn = new ObroVik.AddIns.AdxControls.CheckBox();
      this.infoTipUseHeader = new ObroVik.AddIns.AdxControls.InfoTip();
      this.checkBoxUseHeader = new ObroVik.AddIns.AdxControls.CheckBox();
      this.radioConsolidateByCategory = new ObroVik.AddIns.AdxControls.RadioButton();
      this.comboBoxConsolidationFunction = new ObroVik.AddIns.AdxControls.ComboBox();
      this.labelConsolidationFunction = new ObroVik.AddIns.AdxControls.Label();
      this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
      this.SuspendLayout();
      //
      // infoTipByPosition
      //
      this.infoTipByPosition.AutoSize = true;
      this.infoTipByPosition.BindControl = this.radioConsolidateByPosition;
      this.infoTipByPosition.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Info;
      this.infoTipByPosition.Location = new System.Drawing.Point(289, 288);
      this.infoTipByPosition.Name = "infoTipByPosition";
      this.infoTipByPosition.Size = new System.Drawing.Size(16, 16);
      this.infoTipByPosition.SuperTipImage = AddinImages.Consolidate_byPosition;
      this.infoTipByPosition.TabIndex = 0;
      this.infoTipByPosition.TabStop = false;
      //
      // radioConsolidateByPosition
      //
      this.radioConsolidateByPosition.AutoSize = true;
      this.radioConsolidateByPosition.Location = new System.Drawing.Point(143, 286);
      this.radioConsolidateByPosition.Name = "radioConsolidateByPosition";
      this.radioConsolidateByPosition.Size = new System.Drawing.Size(146, 19);
      this.radioConsolidateByPosition.TabIndex = 3;
      this.radioConsolidateByPosition.Text = "Consolidate by position";
      this.radioConsolidateByPosition.UseDefaultStyle = true;
      this.radioConsolidateByPosition.CheckedChanged += new System.EventHandler(this.onRadioConsolidateByPosition_CheckedChanged);
      //
      // infoTipUseLeftColumn
      //
      this.infoTipUseLeftColumn.AutoSize = true;
      this.infoTipUseLeftColumn.BindControl = this.checkBoxUseLeftColumn;
      this.infoTipUseLeftColumn.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Info;
      this.infoTipUseLeftColumn.Location = new System.Drawing.Point(293, 246);
      this.infoTipUseLeftColumn.Name = "infoTipUseLeftColumn";
      this.infoTipUseLeftColumn.Size = new System.Drawing.Size(16, 16);
      this.infoTipUseLeftColumn.SuperTipImage = AddinImages.Consolidate_UseLeftColumn;
      this.infoTipUseLeftColumn.TabIndex = 0;
      this.infoTipUseLeftColumn.TabStop = false;
      //
      // checkBoxUseLeftColumn
      //
      this.checkBoxUseLeftColumn.AutoSize = true;
      this.checkBoxUseLeftColumn.Location = new System.Drawing.Point(161, 244);
      this.checkBoxUseLeftColumn.Name = "checkBoxUseLeftColumn";
      this.checkBoxUseLeftColumn.Size = new System.Drawing.Size(132, 19);
      this.checkBoxUseLeftColumn.TabIndex = 5;
      this.checkBoxUseLeftColumn.Text = "Use left column label";
      this.checkBoxUseLeftColumn.UseDefaultStyle = true;
      this.checkBoxUseLeftColumn.CheckedChanged += new System.EventHandler(this.onCheckBoxUseLeftColumn_CheckedChanged);
      this.checkBoxUseLeftColumn.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.onCheckBoxUseLeftColumn_PreviewKeyDown);
      //
      // infoTipUseHeader
      //
      this.infoTipUseHeader.AutoSize = true;
      this.infoTipUseHeader.BindControl = this.checkBoxUseHeader;
      this.infoTipUseHeader.InfoTipType = ObroVik.AddIns.AdxControls.InfoTipType.Info;
      this.infoTipUseHeader.Location = new System.Drawing.Point(268, 216);
      this.infoTipUseHeader.Name = "infoTipUseHeader";
      this.infoTipUseHeader.Size = new System.Drawing.Size(16, 16);
      this.infoTipUseHeader.SuperTipImage = AddinImages.Consolidate_UseHeader;
      this.infoTipUseHeader.TabIndex = 0;
      this.infoTipUseHeader.TabStop = false;
      //
      // checkBoxUseHeader
      //
      this.checkBoxUseHeader.AutoSize = true;
      this.checkBoxUseHeader.Location = new System.Drawing.Point(161, 214);
      this.checkBoxUseHeader.Name = "checkBoxUseHeader";
      this.checkBoxUseHeader.Size = new System.Drawing.Size(107, 19);
      this.checkBoxUseHeader.TabIndex = 4;
      this.checkBoxUseHeader.Text = "Use header label";
      this.checkBoxUseHeader.UseDefaultStyle = true;
      this.checkBoxUseHeader.CheckedChanged += new System.EventHandler(this.onCheckBoxUseHeader_CheckedChanged);
      this.checkBoxUseHeader.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.onCheckBoxUseHeader_PreviewKeyDown);
      //
      // radioConsolidateByCategory
      //
      this.radioConsolidateByCategory.AutoSize = true;
      this.radioConsolidateByCategory.Checked = true;
      this.radioConsolidateByCategory.Location = new System.Drawing.Point(143, 184);
      this.radioConsolidateByCategory.Name = "radioConsolidateByCategory";
      this.radioConsolidateByCategory.Size = new System.Drawing.Size(128, 19);
      this.radioConsolidateByCategory.TabIndex = 2;
      this.radioConsolidateByCategory.TabStop = true;
      this.radioConsolidateByCategory.Text = "Consolidate by label";
      this.radioConsolidateByCategory.UseDefaultStyle = true;
      //
      // comboBoxConsolidationFunction
      //
      this.comboBoxConsolidationFunction.AllowOnlyNumbers = false;
      this.comboBoxConsolidationFunction.AllowPopupWhenTextChanged = true;
      this.comboBoxConsolidationFunction.AutoResetErrorMode = true;
      this.comboBoxConsolidationFunction.ErrorMode = ObroVik.AddIns.AdxControls.TextBoxErrorMode.None;
      this.comboBoxConsolidationFunction.IsDropDown = true;
      this.comboBoxConsolidationFunction.IsSymbolsTyping = false;
      this.comboBoxConsolidationFunction.Items = (System.Collections.Generic.List<object>)resources.GetObject("comboBoxConsolidationFunction.Items");
      this.comboBoxConsolidationFunction.Location = new System.Drawing.Point(144, 140);
      this.comboBoxConsolidationFunction.MaxLength = 32767;
      this.comboBoxConsolidationFunction.MaxPopupItemsCount = 10;
      this.comboBoxConsolidationFunction.Name = "comboBoxConsolidationFunction";
      this.comboBoxConsolidationFunction.PasswordChar = '\0';
      this.comboBoxConsolidationFunction.Placeholder = null;
      this.comboBoxConsolidationFunction.SelectedIndex = -1;
      this.comboBoxConsolidationFunction.ShowDropButton = true;
      this.comboBoxConsolidationFunction.Size = new System.Drawing.Size(348, 24);
      this.comboBoxConsolidationFunction.TabIndex = 1;
      this.comboBoxConsolidationFunction.UseDefaultStyle = true;
      this.comboBoxConsolidationFunction.Value = "";
      this.comboBoxConsolidationFunction.SelectedIndexChanged += new System.EventHandler(this.onComboBoxConsolidationFunction_SelectedIndexChanged);
      //
      // labelConsolidationFunction
      //
      this.labelConsolidationFunction.AutoSize = true;
      this.labelConsolidationFunction.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.labelConsolidationFunction.LabelType = ObroVik.AddIns.AdxControls.LabelType.Caption;
      this.labelConsolidationFunction.Location = new System.Drawing.Point(144, 113);
      this.labelConsolidationFunction.Name = "labelConsolidationFunction";
      this.labelConsolidationFunction.Size = new System.Drawing.Size(230, 15);
      this.labelConsolidationFunction.TabIndex = 0;
      this.labelConsolidationFunction.Text = "Select the &function to summarize your data:";
      //
      // wizardStepControl
      //
      this.wizardStepControl.CaptionText = "Select consolidation options";
      this.wizardStepControl.CaptionToolTipVisible = false;
      this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
      this.wizardStepControl.Name = "wizardStepControl";
      this.wizardStepControl.PanelType = ObroVik.AddIns.AdxControls.PanelType.Caption;
      this.wizardStepControl.Size = new System.Drawing.Size(538, 28);
      this.wizardStepControl.StepText = "";
      this.wizardStepControl.TabIndex = 0;
      this.wizardStepControl.Text = null;
      //
      // ConsolidateOptionsTab
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.infoTipByPosition);
      this.Controls.Add(this.infoTipUseLeftColumn);
      this.Controls.Add(this.infoTipUseHeader);
      this.Controls.Add(this.checkBoxUseLeftColumn);
      this.Controls.Add(this.checkBoxUseHeader);
      this.Controls.Add(this.radioConsolidateByCategory);
      this.Controls.Add(this.radioConsolidateByPosition);
      this.Controls.Add(this.comboBoxConsolidationFunction);
      this.Controls.Add(this.labelConsolidationFunction);
      this.Controls.Add(this.wizardStepControl);
      this.Name = "ConsolidateOptionsTab";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
