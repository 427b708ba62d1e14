/*
 * Wizard step that loads the sheets of the source workbooks, builds the list of columns to combine
 * in ActionProcess.Instance.ActionData, and shows that list as a checkbox table. Initialize hooks
 * ParentChanged, and each time the tab gets a parent a posted callback runs InitWorkbooks under a
 * progress dialog, offers a retry after a cancel, then calls PrepareColumns and FillColumns. The
 * Tag of each table row is its ColumnInfo, so ticking a row changes what gets combined. Validate
 * blocks the next step until at least one row is ticked. The isCanceled flag carries the outcome
 * of one load over to the next time the tab is shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ObroVik.AddIns.AdxControls;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.Common;
using System.Drawing;
using ObroVik.AddIns.XLConsolidate.Localization;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    #region SelectColumnsTab

    /// <summary>
    /// Wizard tab for choosing columns; it reads and writes the shared ActionProcess singleton
    /// rather than holding its own copy of the column data.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SelectColumnsTab : CustomTab
    {
        private const int workbookImageIndex = 0;
        private const int worksheetImageIndex = 1;
        /// <summary>
        /// Set by the first Initialize call, so later calls don't add a second ParentChanged
        /// handler.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Copied from the progress Cancel flag after each load, and read when the tab is shown
        /// again to force a reload even when CombineColumns is already filled.
        /// </summary>
        private bool isCanceled = false;
        /// <summary>
        /// Designer container, disposed together with the tab in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ObroVik.AddIns.Templates.CustomControls.WizardStepControl wizardStepControl;
        private SelectRangeDialog selectRangeDialog;
        private OpenFileDialog addFileDialog;
        private ObroVik.AddIns.AdxControls.Label labelTabDescription;
        private ObroVik.AddIns.AdxControls.Table table;
        private ObroVik.AddIns.AdxControls.TableColumn tableColumnNames;
        private ObroVik.AddIns.AdxControls.TableColumn tableColumnFirstRangeRowContent;
        private ObroVik.AddIns.AdxControls.TableColumn tableColumnNumberOccurrences;
        private ObroVik.AddIns.AdxControls.Label labelCount;

        /// <summary>
        /// InitializeComponent must run before applyLanguage, because it creates the controls that
        /// applyLanguage writes into.
        /// </summary>
        public SelectColumnsTab(CwwWizard wizard)
            : base(wizard, WizardTabId.SelectColumnsTab)
        {
            this.owner = wizard;
            this.Id = WizardTabId.SelectColumnsTab;
            InitializeComponent();
            wizardStepControl.CaptionSuperToolTipImageSprite = AddinDPISprites.Combine_Worksheets_Step_2;
            applyLanguage();
        }

        /// <summary>
        /// Replaces the designer placeholder texts, such as "#Columns", with localized strings; the
        /// step caption comes from the owner wizard by this tab's Id.
        /// </summary>
        private void applyLanguage()
        {
            this.tableColumnNames.Caption = ui.NamesColumnCaption;
            this.tableColumnFirstRangeRowContent.Caption = ui.FirstRangeRowContentCaption;
            this.tableColumnNumberOccurrences.Caption = ui.NumberOccurrences;
            selectRangeDialog.Prompt = ui.selectRangeDialog;
            addFileDialog.Title = ui.addFileDialogTitle;
            addFileDialog.Filter = ui.addFileDialogFilter;
            this.labelTabDescription.Text = ui.txtSelectColumnsTabDescriptionCombine;
            wizardStepControl.CaptionText = owner.CaptionText(this.Id);
        }

        private void updateState()
        {
            // Shows the ticked rows against the total, e.g. "Selected 2 of 5".
            labelCount.Text = string.Format(Templates.Localization.ui.SelectedColumnsFormat, table.CheckedNodesCount.ToString(), table.Nodes.Count.ToString());
        }

        internal override void Initialize()
        {
            // Subscribe only once. The direct call covers a tab that already has a parent, since
            // no ParentChanged event would come for it.
            if (!this.initialized)
            {
                this.ParentChanged += new EventHandler(onParentChanged);
                onParentChanged(null, null);
                this.initialized = true;
            }
        }

        /// <summary>
        /// Rebuilds the table from scratch out of CombineColumns. Entries with a null value get no
        /// row, so they are not counted in the total either.
        /// </summary>
        internal void FillColumns()
        {
            // Batch the node changes between BeginLoadNodes and EndLoadNodes.
            table.BeginLoadNodes();
            try
            {
                ActionProcess ap = ActionProcess.Instance;
                table.Nodes.Clear();
                foreach (var column in ap.ActionData.CombineColumns)
                {
                    if (column.Value != null)
                    {
                        // Every column starts ticked, so the default is to combine all of them.
                        column.Value.Checked = true;
                        // The Tag links the row to its ColumnInfo, and table_NodeCheckedChanged writes
                        // checkbox changes back through it.
                        table.Nodes.Add(true, column.Key, column.Value.FirstRowValue, column.Value.CountOccurences).Tag = column.Value;
                    }
                }
            }
            finally
            {
                // Ending the load and refreshing the counter run even if filling throws, so the
                // table is not left in loading state.
                table.EndLoadNodes();
                updateState();
            }
        }

        /// <summary>
        /// Runs the base validation only when the local check has passed.
        /// </summary>
        internal override bool Validate()
        {
            // At least one column must be ticked to leave this step. Otherwise a warning is raised
            // instead of returning false.
            if (getCheckedCount() < 1)
                throw new EAdxExcelAddinWarning(messages.msgWarningNoColumnsSelected);
            return base.Validate();
        }

        /// <summary>
        /// Counts ticked rows by walking every node; an empty table gives 0, which makes Validate
        /// warn.
        /// </summary>
        private int getCheckedCount()
        {
            int count = 0;
            foreach (TableNode node in this.table.Nodes)
            {
                if (node.Checked) count++;
            }
            return count;
        }

        private void onParentChanged(object sender, EventArgs e)
        {
            if (this.Parent == null)
                return;

            // The load is posted rather than run inside the event, and the callback receives null
            // as its parameter.
            owner.AsyncDispatcher.PostCallback("SelectColumnsTab.OnParentChanged", (param) =>
                {
                    // The callback runs later, so the tab may have been removed from its parent in
                    // the meantime. Check again before doing anything.
                    if (this.Parent == null) return;

                    ActionProcess ap = ActionProcess.Instance;
                    // Skip reloading when columns are already prepared and the last load was not
                    // cancelled. After a cancel, re-entering this step loads the workbooks again.
                    if (ap.ActionData.CombineColumns.Count > 0 && !isCanceled)
                        return;

                    // Both counts are taken once and reused by the retry below, so a retry sizes
                    // and shows the dialog the same way.
                    int sheetsCount = 0;
                    int notOpenedWorkbooks = 0;
                    // Count the workbooks that are not open and the total sheets. The counts size
                    // the progress bar and decide whether the dialog is shown.
                    ap.ActionData.SourceBooks.ForEach(b =>
                    {
                        if (!b.IsOpened)
                            notOpenedWorkbooks++;

                        sheetsCount += b.ProcessSheets.Count;
                    });

                    isCanceled = false;
                    ProgressForm.Caption = AddinManager.CurrentMessageCaption;
                    // The same load routine is used for the first attempt and for the retry; it
                    // sets the progress maximum to the total sheet count before loading.
                    ProgressMethod loadSheets = (progress) =>
                    {
                        try
                        {
                            progress.MaxValue = sheetsCount;
                            ap.InitWorkbooks(progress, () => owner.OwnerHandle = IntPtr.Zero);
                        }
                        catch (Exception ex)
                        {
                            // The error is logged and not rethrown, so the step still goes on to
                            // PrepareColumns with whatever was loaded.
                            Logger.Instance.AddException("InitWorkbooks", ex);
                        }
                        finally
                        {
                            // Set in finally so a cancel is recorded even when InitWorkbooks
                            // throws. The exception itself is only logged.
                            isCanceled = progress.Cancel;
                        }
                    };
                    // Show the progress dialog only when some workbook must be opened or there are
                    // more than 5 sheets. For example, 6 sheets in open books shows it, but 3 does
                    // not.
                    ProgressForm.DialogExecuteThread(loadSheets, notOpenedWorkbooks > 0 || sheetsCount > 5);
                    if (isCanceled)
                    {
                        // After a cancel, the user can retry the whole load with Yes. With No, the
                        // step continues with whatever was loaded, so the column list may be
                        // incomplete.
                        if (Messages.ShowQuestion(
                            owner.getIcon(),
                            ui.txtProceedNextStepWillbeIncomplete,
                            AddinManager.CurrentMessageCaption,
                            MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                        {
                            // isCanceled is not cleared before the retry. The finally block in
                            // loadSheets sets it again, and if the retry is also cancelled the
                            // step just continues, with no second prompt.
                            ProgressForm.DialogExecuteThread(loadSheets, notOpenedWorkbooks > 0 || sheetsCount > 5);
                        }
                    }

                    // The offset starts at 0 and is passed by reference to PrepareColumns.
                    int startOffset = 0;
                    ap.ActionData.PrepareColumns(ref startOffset);
                    // Columns must be prepared before FillColumns reads CombineColumns.
                    FillColumns();
                    // After filling, keyboard focus ends on the Next button and the owner's
                    // selection manager is switched off with false.
                    table.Select();
                    owner.buttonNext.Focus();
                    owner.EnabledSelectionManager(false);
                }, null, 100);
        }

        /// <summary>
        /// Posts the focus change with 20 as the delay argument instead of focusing at once.
        /// </summary>
        void setAsyncFocus(Control control)
        {
            // The delayed callback receives the control through its parameter.
            owner.AsyncDispatcher.PostCallback("SetAsyncFocus", (param) =>
                {
                    (param as Control).Focus();
                }, control, 20);
        }

        /// <summary>
        /// Rows without a ColumnInfo Tag still refresh focus and the counter.
        /// </summary>
        private void table_NodeCheckedChanged(object sender, ObroVik.AddIns.AdxControls.TableCheckedChangedEventArgs e)
        {
            ColumnInfo column = e.Node.Tag as ColumnInfo;
            if (column != null)
            {
                // Keep the ColumnInfo in step with the checkbox, because the combine reads
                // ColumnInfo.Checked.
                column.Checked = e.Node.Checked;
            }
            // Focus is posted asynchronously so it is applied after the check-change handling
            // finishes.
            setAsyncFocus(table);

            // The counter uses the table's own CheckedNodesCount, so it changes with every click.
            updateState();
        }

        /// <summary>
        /// Disposes the designer components only on an explicit dispose, then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Designer layout. The table is anchored on all four sides so it grows with the tab, while
        /// labelCount stays at the bottom right; its "Selected 0 of 0" text is replaced by
        /// updateState.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectColumnsTab));
            this.wizardStepControl = new ObroVik.AddIns.Templates.CustomControls.WizardStepControl();
            this.selectRangeDialog = new ObroVik.AddIns.XL.SelectRangeDialog();
            this.addFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.labelTabDescription = new ObroVik.AddIns.AdxControls.Label();
            this.table = new ObroVik.AddIns.AdxControls.Table();
            this.tableColumnNames = new ObroVik.AddIns.AdxControls.TableColumn();
            this.tableColumnFirstRangeRowContent = new ObroVik.AddIns.AdxControls.TableColumn();
            this.tableColumnNumberOccurrences = new ObroVik.AddIns.AdxControls.TableColumn();
            this.labelCount = new ObroVik.AddIns.AdxControls.Label();
            this.SuspendLayout();
            // 
            // wizardStepControl
            // 
            this.wizardStepControl.CaptionSuperToolTipImage = AddinImages.Combine_Worksheets_Step_2;
            this.wizardStepControl.CaptionText = "Select worksheets for consolidation";
            this.wizardStepControl.CaptionToolTipVisible = true;
            this.wizardStepControl.Location = new System.Drawing.Point(18, 17);
            this.wizardStepControl.Name = "wizardStepControl";
            this.wizardStepControl.PanelType = ObroVik.AddIns.AdxControls.PanelType.Panel3D;
            this.wizardStepControl.Size = new System.Drawing.Size(570, 28);
            this.wizardStepControl.StepText = "";
            this.wizardStepControl.TabIndex = 2;
            this.wizardStepControl.Text = null;
            // 
            // selectRangeDialog
            // 
            this.selectRangeDialog.AutoExpandRange = true;
            this.selectRangeDialog.ExcludeBoundingBlankCells = true;
            this.selectRangeDialog.ExcludeFilteredHeader = false;
            this.selectRangeDialog.ExcludeHeaderRow = true;
            this.selectRangeDialog.HideActiveForm = true;
            this.selectRangeDialog.IncludeListObjectHeaderRow = true;
            this.selectRangeDialog.Prompt = "Select a table with the header row";
            this.selectRangeDialog.Title = "";
            // 
            // addFileDialog
            // 
            this.addFileDialog.AutoUpgradeEnabled = false;
            this.addFileDialog.Filter = "Excel files|*.xlsx;*.xlsm;*.xlsb;*.xls;*.csv|Excel 2007-2016 Workbook (*.xlsx;*.xl" +
    "sm;*.xlsb)|*.xlsx;*.xlsm;*.xlsb|Excel 97-2003 Workbook (*.xls)|*.xls";
            this.addFileDialog.Multiselect = true;
            this.addFileDialog.Title = "Select files";
            // 
            // labelTabDescription
            // 
            this.labelTabDescription.AutoSize = true;
            this.labelTabDescription.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.labelTabDescription.LabelType = ObroVik.AddIns.AdxControls.LabelType.FieldLabel;
            this.labelTabDescription.Location = new System.Drawing.Point(18, 69);
            this.labelTabDescription.Name = "labelTabDescription";
            this.labelTabDescription.Size = new System.Drawing.Size(540, 45);
            this.labelTabDescription.TabIndex = 10;
            this.labelTabDescription.Text = "### The columns you choose will be joined based on their name and placed to a new" +
    " location. Keep all\r\ncheck-boxes selected to combine data from all columns.";
            // 
            // table
            // 
            this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.table.AutoHeightMaxValue = 0;
            this.table.ColumnHeadersVisible = true;
            this.table.Columns.Add(this.tableColumnNames);
            this.table.Columns.Add(this.tableColumnFirstRangeRowContent);
            this.table.Columns.Add(this.tableColumnNumberOccurrences);
            this.table.EditorBehavior = ObroVik.AddIns.AdxControls.TableEditorBehavior.None;
            this.table.HeaderCheckState = System.Windows.Forms.CheckState.Unchecked;
            this.table.HighlightCheckedNode = false;
            this.table.HighlightedText = null;
            this.table.Location = new System.Drawing.Point(18, 116);
            this.table.MultiSelect = false;
            this.table.Name = "table";
            this.table.ShowCheckboxes = true;
            this.table.Size = new System.Drawing.Size(570, 254);
            this.table.TabIndex = 11;
            this.table.UseDefaultStyle = true;
            this.table.NodeCheckedChanged += new ObroVik.AddIns.AdxControls.TableCheckedChangedEventHandler(this.table_NodeCheckedChanged);
            // 
            // tableColumnNames
            // 
            this.tableColumnNames.AllowHighlightText = true;
            this.tableColumnNames.AllowSort = false;
            this.tableColumnNames.Caption = "#Columns";
            this.tableColumnNames.Checked = false;
            this.tableColumnNames.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableColumnNames.ColumnType = ObroVik.AddIns.AdxControls.TableColumnType.TextBox;
            this.tableColumnNames.FieldName = "Columns";
            this.tableColumnNames.Fixed = false;
            this.tableColumnNames.FullSizeButtons = false;
            this.tableColumnNames.Image = null;
            this.tableColumnNames.ImageSprite = null;
            this.tableColumnNames.Items = resources.GetObject("tableColumnNames.Items") as List<object>;
            this.tableColumnNames.MaxPopupItemsCount = 10;
            this.tableColumnNames.MinimumWidth = 5;
            this.tableColumnNames.NullValue = "";
            this.tableColumnNames.ShowHeaderCheckBox = false;
            this.tableColumnNames.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tableColumnNames.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tableColumnNames.Visible = true;
            this.tableColumnNames.Width = 189;
            // 
            // tableColumnFirstRangeRowContent
            // 
            this.tableColumnFirstRangeRowContent.AllowHighlightText = true;
            this.tableColumnFirstRangeRowContent.AllowSort = false;
            this.tableColumnFirstRangeRowContent.Caption = "#1st row content";
            this.tableColumnFirstRangeRowContent.Checked = false;
            this.tableColumnFirstRangeRowContent.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableColumnFirstRangeRowContent.ColumnType = ObroVik.AddIns.AdxControls.TableColumnType.TextBox;
            this.tableColumnFirstRangeRowContent.FieldName = "1st row content";
            this.tableColumnFirstRangeRowContent.Fixed = false;
            this.tableColumnFirstRangeRowContent.FullSizeButtons = false;
            this.tableColumnFirstRangeRowContent.Image = null;
            this.tableColumnFirstRangeRowContent.ImageSprite = null;
            this.tableColumnFirstRangeRowContent.Items = resources.GetObject("tableColumnFirstRangeRowContent.Items") as List<object>;
            this.tableColumnFirstRangeRowContent.MaxPopupItemsCount = 10;
            this.tableColumnFirstRangeRowContent.MinimumWidth = 5;
            this.tableColumnFirstRangeRowContent.NullValue = "";
            this.tableColumnFirstRangeRowContent.ShowHeaderCheckBox = false;
            this.tableColumnFirstRangeRowContent.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tableColumnFirstRangeRowContent.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tableColumnFirstRangeRowContent.Visible = true;
            this.tableColumnFirstRangeRowContent.Width = 183;
            // 
            // tableColumnNumberOccurrences
            // 
            this.tableColumnNumberOccurrences.AllowHighlightText = true;
            this.tableColumnNumberOccurrences.AllowSort = false;
            this.tableColumnNumberOccurrences.Caption = "#Number of occurrences";
            this.tableColumnNumberOccurrences.Checked = false;
            this.tableColumnNumberOccurrences.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.tableColumnNumberOccurrences.ColumnType = ObroVik.AddIns.AdxControls.TableColumnType.TextBox;
            this.tableColumnNumberOccurrences.FieldName = "Number of occurrences";
            this.tableColumnNumberOccurrences.Fixed = false;
            this.tableColumnNumberOccurrences.FullSizeButtons = false;
            this.tableColumnNumberOccurrences.Image = null;
            this.tableColumnNumberOccurrences.ImageSprite = null;
            this.tableColumnNumberOccurrences.Items = resources.GetObject("tableColumnNumberOccurrences.Items") as List<object>;
            this.tableColumnNumberOccurrences.MaxPopupItemsCount = 10;
            this.tableColumnNumberOccurrences.MinimumWidth = 5;
            this.tableColumnNumberOccurrences.NullValue = "";
            this.tableColumnNumberOccurrences.ShowHeaderCheckBox = false;
            this.tableColumnNumberOccurrences.SortOrder = System.Windows.Forms.SortOrder.None;
            this.tableColumnNumberOccurrences.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tableColumnNumberOccurrences.Visible = true;
            this.tableColumnNumberOccurrences.Width = 169;
            // 
            // labelCount
            // 
            this.labelCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelCount.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.labelCount.LabelType = ObroVik.AddIns.AdxControls.LabelType.HeaderLabel;
            this.labelCount.Location = new System.Drawing.Point(374, 383);
            this.labelCount.Name = "labelCount";
            this.labelCount.Size = new System.Drawing.Size(214, 19);
            this.labelCount.TabIndex = 12;
            this.labelCount.Text = "Selected 0 of 0";
            this.labelCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SelectColumnsTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.labelCount);
            this.Controls.Add(this.table);
            this.Controls.Add(this.labelTabDescription);
            this.Controls.Add(this.wizardStepControl);
            this.Name = "SelectColumnsTab";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
    #endregion
}
