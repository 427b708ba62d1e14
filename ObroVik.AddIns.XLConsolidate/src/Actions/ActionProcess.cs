/*
 * Drives one consolidation run over the source and destination books held in an ActionData and
 * records the outcome in ActionResult. InternalRun resets the result, counts the source books and
 * sheets, sets up the progress range, and calls the Run method matching
 * Options.DataConsolidationMode. Callers can subscribe to BeforeStart, ProcessRows and
 * AfterFinish. InterruptSearch sets a flag that CancelProcessing returns after pumping messages,
 * and AfterFinish reports success as the inverse of that flag. Helpers choose or create the
 * destination sheet or workbook, build valid and unique sheet names, and close the source books
 * that are still marked closable.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XLConsolidate.UI;
using ObroVik.AddIns.XLConsolidate.Classes;
using System.Threading;
using Excel = Microsoft.Office.Interop.Excel;
using Utils = ObroVik.AddIns.Common.adxUtils;
using ExcelUtils = ObroVik.AddIns.Common.XL.adxExcelUtils;
using RangeUtils = ObroVik.AddIns.Common.XL.adxRangeUtils;
using WorksheetUtils = ObroVik.AddIns.Common.XL.adxWorksheetUtils;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;
using System.Text;
using System.Runtime.InteropServices;
using ObroVik.AddIns.XLConsolidate.Localization;
using System.Linq;
using ObroVik.AddIns.Common.XL;
using System.Runtime.CompilerServices;


namespace ObroVik.AddIns.XLConsolidate.Actions
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal sealed partial class ActionResult
    {
        public ActionResult() { }
        /// <summary>
        /// Setting the range also stores its local, absolute, external address in the application's
        /// current reference style, so the address is kept as a plain string. Setting null clears
        /// the address.
        /// </summary>
        public Excel.Range DestinationRange
        {
            get
            {
                return destinationRange;
            }

            set
            {
                destinationRange = value;
                if (destinationRange == null)
                {
                    DestinationRangeAddress = null;
                }
                else
                {
                    DestinationRangeAddress = DestinationRange.get_AddressLocal(true, true,
                        adxExcelUtils.Application.ReferenceStyle, true);
                }
            }
        }
        public String DestinationRangeAddress { get; set; }
        public Int32 SourceSheetsCount { get; set; }
        public Int32 SourceWorkbooksCount { get; set; }
        /// <summary>
        /// Called at the start of InternalRun so that counts from an earlier run do not carry over.
        /// </summary>
        public void Clear()
        {
            DestinationRange = null;
            DestinationRangeAddress = null;
            SourceSheetsCount = 0;
            SourceWorkbooksCount = 0;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public sealed partial class ActionProcess
    {
        internal readonly AppOptions Options;
        private DefaultWizardManager _wizardManager;
        private ActionData actionData;
        /// <summary>
        /// Set by InterruptSearch and cleared by DoStartSearch. CancelProcessing returns it, and
        /// DoFinishSearch reports its inverse as success.
        /// </summary>
        private bool searchStopped = false;
        internal readonly ActionResult ActionResult;

        /// <summary>
        /// Read by UpdateSelection; null means there is nothing to select.
        /// </summary>
        internal SheetInfo ActiveSheet { get; set; }

        /// <summary>
        /// Holds one default RangeTextParser, added in the constructor.
        /// </summary>
        public List<IExcelRangeRemember> startRangeRemembers = new List<IExcelRangeRemember>();
        internal ActionProcess(AppOptions AOptions, DefaultWizardManager wizardManager)
        {
            _wizardManager = wizardManager;
            startRangeRemembers.Add(new RangeTextParser(RangeTextParserType.Default));
            Options = AOptions;
            this.ActionResult = new ActionResult();
            ActiveSheet = null;
        }


        /// <summary>
        /// Empty is set only to false, in the constructor, so ToString returns Name for instances
        /// created through it.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        internal class SortItem
        {
            internal string Name { get; private set; }
            internal int Index { get; private set; }
            internal int TableIndex { get; private set; }
            internal Boolean Empty { get; private set; }
            internal SortItem(string name, int index, int tableIndex)
            {
                Name = name;
                Index = index;
                TableIndex = tableIndex;
                Empty = false;
            }
            public override string ToString()
            {
                if (Empty)
                    return "<Empty>";
                return Name;
            }
        }
        public delegate void ActionProcessEvent(ActionProcess Sender);
        public delegate void ActionProcessFinishEvent(ActionProcess Sender, Boolean Success);

        private ActionProcessFinishEvent actionProcessFinishEvent;
        /// <summary>
        /// Handlers are combined into the delegate field inside a compare-and-swap loop. If another
        /// thread replaced the field between the read and the exchange, the loop retries with the
        /// new value, so no subscription is lost and no lock is needed. BeforeStart and ProcessRows
        /// use the same pattern.
        /// </summary>
        public event ActionProcessFinishEvent AfterFinish {
            add { ActionProcessFinishEvent ev, temp; do { ev = actionProcessFinishEvent; temp = (ActionProcessFinishEvent)System.Delegate.Combine(ev, value); } while (ev != System.Threading.Interlocked.CompareExchange<ActionProcessFinishEvent>(ref actionProcessFinishEvent, temp, ev)); }
            remove { ActionProcessFinishEvent ev, temp; do { ev = actionProcessFinishEvent; temp = (ActionProcessFinishEvent)System.Delegate.Remove(ev, value); } while (ev != System.Threading.Interlocked.CompareExchange<ActionProcessFinishEvent>(ref actionProcessFinishEvent, temp, ev)); }
        }
        /// <summary>
        /// Success is the inverse of searchStopped, so a run stopped through InterruptSearch
        /// reports false to AfterFinish handlers.
        /// </summary>
        private void DoFinishSearch()
        {
            if (this.actionProcessFinishEvent != null)
                this.actionProcessFinishEvent(this, !searchStopped);
        }
        /// <summary>
        /// With useHeader or useLeftColumn set, ExcelHelper.ActivateRange selects the range without
        /// its first row and/or first column. Otherwise the sheet is activated first, so that
        /// Select works, and the whole range is selected. The range returned by GetRange is
        /// released here once it has been used.
        /// </summary>
        internal void UpdateSelection(Boolean useHeader, Boolean useLeftColumn = false)
        {
            if (ActiveSheet != null)
            {
                Microsoft.Office.Interop.Excel.Range selection = ActiveSheet.GetRange();
                if (selection != null)
                {
                    if (useHeader || useLeftColumn)
                        ExcelHelper.ActivateRange(selection, useHeader, useLeftColumn);
                    else
                    {
                        ActiveSheet.ActivateWorksheet();
                        selection.Select();
                    }
                    Marshal.ReleaseComObject(selection);
                }
            }
        }

        private ActionProcessEvent actionProcessEvent;
        public event ActionProcessEvent BeforeStart { add { 
            ActionProcessEvent ev, temp; 
            do { 
                ev = actionProcessEvent; 
                temp = (ActionProcessEvent)System.Delegate.Combine(ev, value); } 
            while (ev != Interlocked.CompareExchange<ActionProcessEvent>(ref actionProcessEvent, temp, ev)); } 
            remove { 
                ActionProcessEvent ev, temp; 
                do { ev = actionProcessEvent; temp = (ActionProcessEvent)System.Delegate.Remove(ev, value); } 
            while (ev != Interlocked.CompareExchange<ActionProcessEvent>(ref actionProcessEvent, temp, ev)); } }
        /// <summary>
        /// Pending Windows messages are pumped first, so a UI click that calls InterruptSearch on
        /// this same thread can run before the flag is read.
        /// </summary>
        private Boolean CancelProcessing()
        {
            System.Windows.Forms.Application.DoEvents();
            return searchStopped;
        }
        /// <summary>
        /// Resets ProcessedRowsCount and the stop flag before raising BeforeStart, so handlers
        /// start from a clean state.
        /// </summary>
        private void DoStartSearch()
        {
            this.ProcessedRowsCount = 0;
            this.searchStopped = false;
            if (this.actionProcessEvent != null)
                this.actionProcessEvent(this);
        }
        /// <summary>
        /// Advances progress by exactly one step through UpdatePosition instead of writing position
        /// directly.
        /// </summary>
        private void DoStep(ProgressValueArgs e)
        {
            e.UpdatePosition(e.position + 1);
        }

        private ActionProcessEvent processRows;
        public event ActionProcessEvent ProcessRows { 
            add { 
                ActionProcessEvent ev, temp; 
                do { 
                    ev = processRows; 
                    temp = (ActionProcessEvent)System.Delegate.Combine(ev, value); } 
                while (ev != 
                    System.Threading.Interlocked.CompareExchange<ActionProcessEvent>(ref processRows, temp, ev)); } 
                remove { 
                    ActionProcessEvent ev, temp; 
                    do { 
                        ev = processRows; 
                        temp = (ActionProcessEvent)System.Delegate.Remove(ev, value); } 
                    while (ev !=
                        System.Threading.Interlocked.CompareExchange<ActionProcessEvent>(ref processRows, temp, ev)); } }
        private void DoProcessRows()
        {
            if (this.processRows != null)
                this.processRows(this);
        }

        internal void InternalRun(ProgressValueArgs e)
        {
            this.ActionResult.Clear();
            // The counts come from actionData before any work starts, so GetFinalMessage reports
            // the number of source sheets given as input.
            this.ActionResult.SourceWorkbooksCount = actionData.SourceBooks.Count;
            this.ActionResult.SourceSheetsCount = 0;
            foreach (var sourceBook in actionData.SourceBooks)
            {
                this.ActionResult.SourceSheetsCount += sourceBook.Sheets.Count;
            }
            // For consolidation, MaxValue stays 0 and the final jump to MaxValue below is skipped,
            // so this method sets no progress range in that mode.
            if (this.Options.DataConsolidationMode == ConsolidationMode.ConsolidateToOneSheet)
            {
                e.MaxValue = 0;
                e.position = 0;
            }
            else
            {
                // One step per sheet, plus a tenth of that count, plus one, with position starting
                // at 1. Example: 25 sheets give 25 + 2 + 1 = 28, because 25 / 10 is integer
                // division.
                e.MaxValue = this.ActionResult.SourceSheetsCount + Convert.ToInt32(this.ActionResult.SourceSheetsCount / 10) + 1;
                e.position = 1;
            }
            switch (this.Options.DataConsolidationMode)
            {
                case ConsolidationMode.ConsolidateToOneSheet:
                    this.RunConsolidateToOneSheet(e);
                    break;
                case ConsolidationMode.CopyToOneSheet:
                    this.RunCopyToOneSheet(e);
                    break;
                case ConsolidationMode.CopyToOneSheetPerBook:
                    this.RunCopyToOneSheetPerBook(e);
                    break;
                case ConsolidationMode.CopyAndGroupSameNameSheet:
                    this.RunCopyAndGroupSameNameSheet(e);
                    break;
                case ConsolidationMode.CopySheetsToOneBook:
                    this.RunCopySheetsToOneBook(e);
                    break;
            }
            // Forces the bar to full at the end, whatever number of steps the mode took.
            if (this.Options.DataConsolidationMode != ConsolidationMode.ConsolidateToOneSheet)
                e.UpdatePosition(e.MaxValue);
            // Lets Excel and the UI handle queued messages before returning.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Picks the worksheet for the result from Options.DestinationPlace. It is a new sheet in
        /// the active workbook, the first sheet of a new workbook, or the sheet holding the custom
        /// top-left address. Any other value returns null.
        /// </summary>
        private Excel.Worksheet GetOrCreateDestinationWorksheet()
        {
            Excel.Worksheet destinationWorksheet = null;
            Excel.Workbook workbook = null;
            Excel.Sheets sheets = null;
            Excel.Range range;
            switch (Options.DestinationPlace)
            {
                    // Add a new worksheet to the active workbook.
                case CopyDestination.coNewWorksheet:
                    workbook = ExcelUtils.Application.ActiveWorkbook as Excel.Workbook;
                    sheets = workbook.Sheets as Excel.Sheets;
                    // Both position arguments are Missing and the count is 1, so Excel adds one
                    // worksheet at its default place, before the active sheet.
                    destinationWorksheet = (Excel.Worksheet)sheets.Add(Type.Missing, Type.Missing, 1,
                                    Excel.XlSheetType.xlWorksheet);
                    break;
                    // Add a new worksheet to a new workbook.
                case CopyDestination.coNewWorkbook:
                    workbook = ExcelUtils.Application.Workbooks.Add(System.Reflection.Missing.Value) as Excel.Workbook;
                    workbook.Activate();
                    sheets = workbook.Sheets as Excel.Sheets;
                    destinationWorksheet = sheets[1] as Excel.Worksheet;
                    break;
                // Use the custom range
                case CopyDestination.coExistingWorksheet:
                    range = RangeUtils.RangeByAddressLocal(Options.CustomDestinationTopLeftCellFullAddress);
                    destinationWorksheet = range.Worksheet as Excel.Worksheet;
                    Utils.ReleaseComObject(range);
                    break;
            }
            // A source book that is also the destination workbook is marked not closable, so
            // CloseSourceWorkbooks leaves the result open.
            foreach (var sourceBook in actionData.SourceBooks)
            {
                if (sourceBook.BookInfo.Book == workbook && sourceBook.BookInfo.CanClose)
                {
                    sourceBook.BookInfo.CanClose = false;
                }
            }
            // Only the intermediate Sheets and Workbook references are released. The returned
            // worksheet stays live for the caller.
            Utils.ReleaseComObject(sheets);
            sheets = null;
            Utils.ReleaseComObject(workbook);
            workbook = null;
            return destinationWorksheet;
        }
        /// <summary>
        /// Closes each source book whose CanClose is still true, passing false to Close. Books
        /// cleared by GetOrCreateDestinationWorksheet are skipped.
        /// </summary>
        private void CloseSourceWorkbooks()
        {
            foreach (SourceBook sourceBook in actionData.SourceBooks)
            {
                if (sourceBook.BookInfo.CanClose)
                {
                    sourceBook.BookInfo.Close(false);
                }
            }
        }

        /// <summary>
        /// Wraps the target workbook in a DestBook. The target is the active workbook, a new
        /// workbook, or the parent workbook of the sheet at the custom address.
        /// </summary>
        private DestBook CreateDestBook(CopyDestination destinationPlace)
        {
            Excel.Workbook workbook = null;
            switch (destinationPlace)
            {
                    // Add a new worksheet to the active workbook.
                case CopyDestination.coNewWorksheet:
                    workbook = ExcelUtils.Application.ActiveWorkbook as Excel.Workbook;
                    break;
                    // Add a new worksheet to a new workbook.
                case CopyDestination.coNewWorkbook:
                    Excel.Workbooks workbooks = ExcelUtils.Application.Workbooks as Excel.Workbooks;
                    workbook = workbooks.Add(System.Reflection.Missing.Value) as Excel.Workbook;
                    // A new workbook is cut down to its first sheet before it is wrapped.
                    ExcelHelper.DeleteAllWorkSheet(ExcelUtils.Application.excelApp, workbook);
                    break;
                // Use the custom range
                case CopyDestination.coExistingWorksheet:
                    Excel.Range range = RangeUtils.RangeByAddressLocal(Options.CustomDestinationTopLeftCellFullAddress);
                    Excel.Worksheet worksheet = range.Worksheet as Excel.Worksheet;
                    workbook = worksheet.Parent as Excel.Workbook;
                    Utils.ReleaseComObject(worksheet);
                    Utils.ReleaseComObject(range);
                    break;
            }
            var book = new DestBook(new OpenedWorkbookInfo(workbook));
            return book;
        }
        /// <summary>
        /// Cuts the name to 31 characters, Excel's sheet-name length limit, and then replaces each
        /// of : \ / ? * [ ] with the given character. A replacement that is itself one of those
        /// characters is rejected, so the result never contains them. Example: 'Q1/Q2 [draft]' with
        /// '_' gives 'Q1_Q2 _draft_'. A null or empty name throws.
        /// </summary>
        public static String MakeValidSheetName(String name, Char invalidCharReplacement)
        {
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Sheet name could not be null or empty", "name");
            }
            if (":\\/?*[]".IndexOf(invalidCharReplacement) != -1)
            {
                throw new ArgumentOutOfRangeException("invalidCharReplacement", invalidCharReplacement,
                                                      String.Format(
                                                          "Character could not be any value from invalid characters '{0}'.",
                                                          ":\\/?*[]"));
            }
            StringBuilder sb =
                new StringBuilder(name.Substring(0, Math.Min(name.Length, 31)));
            foreach (Char invalidChar in ":\\/?*[]")
                sb.Replace(invalidChar, invalidCharReplacement);
            return sb.ToString();
        }

        /// <summary>
        /// Tries suffixes 2, 3 and so on, formatted with nameSuffixFormat, until the name is not a
        /// key of sheetNames. The base is cut so that base plus suffix fits in 31 characters.
        /// Example: with format ' ({0})' and 'Sales' taken, the result is 'Sales (2)', or 'Sales
        /// (3)' if that is taken too. The result is not added to sheetNames, so the caller must
        /// record it, or the same name can be returned again.
        /// </summary>
        private static String MakeUniqueSheetName(String name, Dictionary<String, DestSheetInfo> sheetNames, String nameSuffixFormat)
        {
            String uniqueName = name;
            int suffix = 2;
            while (sheetNames.ContainsKey(uniqueName))
            {
                String suffixString = String.Format(nameSuffixFormat, suffix);
                suffix++;
                int length = 31 - suffixString.Length;
                uniqueName = name.Substring(0, Math.Min(name.Length, length)) + suffixString;
            }
            return uniqueName;
        }
        /// <summary>
        /// Only sets the flag. It takes effect wherever CancelProcessing is checked.
        /// </summary>
        public void InterruptSearch()
        {
            this.searchStopped = true;
        }
        /// <summary>
        /// Fills the localized template for the wizard type with the source sheet count. Any other
        /// wizard type returns an empty string.
        /// </summary>
        public String GetFinalMessage(WizardType wizardType)
        {
            String resultMsg = String.Empty;
            switch (wizardType)
            {
                case WizardType.Combine:
                    resultMsg = String.Format(messages.msgFinalResultСombined, this.ActionResult.SourceSheetsCount);
                    break;
                case WizardType.Consolidate:
                    resultMsg = String.Format(messages.msgFinalResult, this.ActionResult.SourceSheetsCount);
                    break;
                case WizardType.CopySeveral:
                    resultMsg = String.Format(messages.msgFinalResultСopied, this.ActionResult.SourceSheetsCount);
                    break;
            }
            return resultMsg;
        }
        /// <summary>
        /// Activates the range's worksheet so the active window shows that sheet's selection, and
        /// treats more than one selected sheet as true. It then reactivates the window that was
        /// active before. Screen updating is off meanwhile and is restored in finally, even on
        /// error.
        /// </summary>
        private static Boolean MultipleSheetsSelected(Excel.Range ARange)
        {
            Boolean result=false;
            Boolean old = ExcelUtils.Application.ScreenUpdating;
            try
            {
                ExcelUtils.Application.ScreenUpdating = false;
                Excel.Window window = ExcelUtils.Application.ActiveWindow;
                WorksheetUtils.Activate(ARange.Worksheet);
                Window win = ExcelUtils.Application.ActiveWindow as Window;
                result = win.SelectedSheets.Count > 1;
                window.Activate();
                return result;
            }
            finally
            {
                ExcelUtils.Application.ScreenUpdating = old;
            }
        }
        public IProgressControl ProgressIndicator
        {
            get;
            set;
        }
        /// <summary>
        /// Reset to 0 in DoStartSearch; only this class can change it.
        /// </summary>
        public int ProcessedRowsCount
        {
            get;
            private set;
        }
        #region Copy data to one sheet per book
        /// <summary>
        /// Pairs a source sheet with the destination sheet it is copied to.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        internal class CopySheetData
        {
            public SheetInfo SourceSheetInfo { get; set; }
            public DestSheetInfo DestSheetInfo { get; set; }
        }
        #endregion

    }
    #region class Defs

    #region class ColumnSorters
    /// <summary>
    /// Keeps an ordered list of distinct trimmed names, matched case-insensitively through IndexOf.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class ColumnSorter
    {
        protected List<String> items;
        internal List<string> Items { get { return items; } }
        internal ColumnSorter()
        {
            items = new List<string>();
        }
        /// <summary>
        /// A null list and null cells are skipped. With onlyExists true nothing new is added, so
        /// the call leaves items unchanged.
        /// </summary>
        internal virtual void Add(List<Object> cells, Boolean onlyExists)
        {
            if (cells == null)
                return;
            if (cells.Count > 0)
            {
                String item;
                Int32 index;
                foreach (Object s in cells)
                {
                    if (s != null)
                    {
                        item = s.ToString().Trim();
                        index = IndexOf(item);
                        if (index < 0)
                        {
                            if (!onlyExists)
                            {
                                items.Add(item);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Linear search comparing ToUpper forms, so 'Total' matches 'TOTAL'. Returns the
        /// zero-based position, or -1 when the name is absent.
        /// </summary>
        internal int IndexOf(String item)
        {
            int result = -1;
            bool found = false;
            foreach (String s in items)
            {
                result++;
                if (s.ToUpper() == item.ToUpper())
                {
                    found = true;
                    break;
                }
            }
            if (!found)
                return -1;
            return result;
        }
    }
    /// <summary>
    /// Merges a header row into the current order. Unknown names wait until a known name appears
    /// and are then inserted just before it, keeping their own order. Names still waiting at the
    /// end are appended. Example: items [A, C] with cells [A, B, C, D] become [A, B, C, D].
    /// </summary>
    class ColumnCollector : ColumnSorter
    {
        /// <summary>
        /// Unlike the base method, cells must not be null here.
        /// </summary>
        internal override void Add(List<Object> cells, Boolean onlyExists)
        {
            if (cells.Count > 0)
            {
                List<String> wait = new List<string>();
                String item;
                Int32 index;
                foreach (var s in cells)
                {
                    if (s != null)
                    {
                        item = s.ToString().Trim();
                        index = IndexOf(item);
                        if (index >= 0)
                        {
                            foreach (var waitingItem in wait)
                                items.Insert(index++, waitingItem);
                            wait.Clear();
                        }
                        else
                        {
                            // wait.Contains is case-sensitive, unlike IndexOf, so a waiting name
                            // is only deduplicated when the case matches exactly.
                            if (!onlyExists && !wait.Contains(item))
                                wait.Add(item);
                        }
                    }
                }
                if (wait.Count > 0)
                {
                    foreach (var waitingItem in wait)
                        items.Add(waitingItem);
                }
            }
        }
    }
    #endregion

    #endregion
}
