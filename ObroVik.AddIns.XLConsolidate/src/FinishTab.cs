/*
 * The last wizard page, shown while consolidation runs. It states the chosen mode and destination,
 * lists the source workbooks with their sheets, and listens to events from the shared
 * ActionProcess singleton. The constructor subscribes to BeforeStart and ProcessRows, and Dispose
 * unsubscribes, so the singleton does not hold or call a disposed tab. The texts are filled once
 * at construction from owner.Options and ActionProcess.Instance.ActionData, so both must already
 * be set when the tab is created.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ObroVik.AddIns.XLConsolidate.Localization;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
    [ComVisible(false)]
    public partial class FinishTab : CustomTab
    {

        /// <summary>
        /// FillProcessingPageInfo looks this up directly by owner.Options.DataConsolidationMode, so
        /// a mode with no entry makes it throw KeyNotFoundException. The {0} in each message
        /// receives the destination text.
        /// </summary>
        public static readonly Dictionary<ConsolidationMode, string> ConsolidationModeProcessingMessage = new Dictionary<ConsolidationMode, string>
                                                                         {
                                                                             { ConsolidationMode.ConsolidateToOneSheet, "Combine data to {0} from:" },
                                                                             { ConsolidationMode.CombineToOneSheet, "Combine data to {0} from:" },
                                                                             { ConsolidationMode.CopyToOneSheet, "Copy data to {0} from:"  },
                                                                             { ConsolidationMode.CopyToOneSheetPerBook, "Copy data to {0} from:" },
                                                                             { ConsolidationMode.CopyAndGroupSameNameSheet, "Copy data to {0} from:"  },
                                                                             { ConsolidationMode.CopySheetsToOneBook, "Copy data to {0} from:"  }
                                                                         };

        /// <summary>
        /// Read only when the destination is a new worksheet or a new workbook. For
        /// coExistingWorksheet, FillProcessingPageInfo shows the top-left cell address instead of
        /// this entry.
        /// </summary>
        public static readonly Dictionary<CopyDestination, string> CopyDestinationProcessingMessage = new Dictionary<CopyDestination, string>
                                                                        {
                                                                            { CopyDestination.coNewWorksheet, "new worksheet" },
                                                                            { CopyDestination.coNewWorkbook, "new workbook" },
                                                                            { CopyDestination.coExistingWorksheet, "selected place" }
                                                                        };

        public FinishTab(CwwWizard wizard)
            : base(wizard, WizardTabId.FinishTab)
        {
            Id = WizardTabId.FinishTab;
            // Must run before applyLanguage and FillProcessingPageInfo, because both write to the
            // labels created here. applyLanguage then replaces the designer texts with localized
            // strings.
            InitializeComponent();
            Resize += OnResize;

            // These handlers live on a process-wide singleton, so they must be removed in Dispose.
            ActionProcess.Instance.BeforeStart += ActionProcess_BeforeStart;
            ActionProcess.Instance.ProcessRows += ActionProcess_ProcessRows;
            applyLanguage();
            FillProcessingPageInfo();

        }


        protected override void Dispose(bool disposing)
        {
            // Detaching happens before the disposing check, so the handlers are removed even when
            // disposing is false.
            ActionProcess.Instance.BeforeStart -= ActionProcess_BeforeStart;
            ActionProcess.Instance.ProcessRows -= ActionProcess_ProcessRows;
            if (disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        public override bool SelectionManagerEnabled { get { return false; } }

        public override string CaptionBackButton { get { return ui.btnBack; } }

        public override string CaptionNextButton { get { return ui.btnNext; } }
        public override string CaptionCancelButton { get { return ui.btnCancelToStop; } }

        public override bool BackButtonVisible { get { return false; } }

        public override bool NextButtonVisible { get { return false; } }

        public override bool CancelButtonVisible { get { return true; } }

        public override bool BarVisible { get { return false; } }

        private void applyLanguage()
        {
            labelFinishMessage.Text = ui.lblFinishMessage;
            labelRowsCountLabel.Text = ui.lblRowsCountLabel;
            labelCurrentSettings.Text = ui.gbCurrentSettings;
            labelSingleRangeAction.Text = ui.lblSingleRangeAction;
            // The caption comes from the owning wizard for this tab's Id, which the constructor
            // sets before this runs.
            wizardStepControl.CaptionText = owner.CaptionText(Id);
        }

        internal override void Initialize()
        {
            ParentChanged += OnParentChanged;
            // Calls the handler once right away, so the current parent is handled without waiting
            // for a change event.
            OnParentChanged(null, null);
        }

        void OnResize(object sender, EventArgs e)
        {
        }

        void OnParentChanged(object sender, EventArgs e)
        {
        }

        internal void FillProcessingPageInfo()
        {
            // For example, CopyToOneSheet with coNewWorkbook gives "Copy data to new workbook
            // from:". With coExistingWorksheet, the destination's short cell address fills {0}.
            labelSingleRangeAction.Text = string.Format(ConsolidationModeProcessingMessage[owner.Options.DataConsolidationMode],
                                                               owner.Options.DestinationPlace == CopyDestination.coExistingWorksheet ? owner.Options.DestinationTopLeftCellShortAddress : CopyDestinationProcessingMessage[owner.Options.DestinationPlace]);

            // Limits the list to at most 10 lines, with the last line becoming a dotted marker
            // when entries are cut.
            labelSourceWorksheets.Text = GetFormattedWorksheetList(10);
        }

        private string GetFormattedWorksheetList(int maxRowsCount)
        {
            List<string> lstWorkBook = new List<string>();
            foreach (WorkbookInfo item in ActionProcess.Instance.ActionData.SourceBooks)
            {
                // Each workbook appears as its file name without the path, followed by its
                // processed sheets, each indented with a tab.
                lstWorkBook.Add(System.IO.Path.GetFileName(item.FullName));

                foreach (SheetInfo sheet in item.ProcessSheets)
                {
                    lstWorkBook.Add(string.Format("\t{0}", sheet.SheetName));
                }
            }

            List<string> lstResultWorkBook = null;
            // A worked case: 15 lines with maxRowsCount 10 keeps the first 9 and adds the dotted
            // line, for 10 in total. Exactly 10 lines are kept unchanged.
            if (lstWorkBook.Count > maxRowsCount)
            {
                lstResultWorkBook = lstWorkBook.GetRange(0, Math.Min(lstWorkBook.Count, maxRowsCount - 1));
                lstResultWorkBook.Add("...........".PadRight(10, '.'));
            }
            else
            {
                lstResultWorkBook = lstWorkBook;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string item in lstResultWorkBook)
            {
                // AppendLine leaves a newline after the last entry, and no source books gives an
                // empty string.
                sb.AppendLine(item);
            }

            return sb.ToString();
        }


        private void ActionProcess_BeforeStart(ActionProcess Sender)
        {
            // Lets pending UI messages run before processing starts. Then it stops the owner form
            // from previewing keys and hides the worksheet counter labels.
            Application.DoEvents();
            owner.KeyPreview = false;
            labelRowsCountLabel.Visible = false;
            labelRowsCount.Visible = false;
        }

        private void ActionProcess_ProcessRows(ActionProcess Sender)
        {
        }




    }
}
