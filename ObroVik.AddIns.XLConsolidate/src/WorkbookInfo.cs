/*
 * Tracks the workbooks and worksheets taking part in a consolidation and moves data between them.
 * WorkbookInfo wraps one Excel workbook. It is either attached to a workbook already open or
 * opened later from a path, and it keeps two lists of SheetInfo: the sheets being processed and a
 * name-unique list of known sheets. SheetInfo caches a worksheet and a RangeWrapper holding its
 * data range, reads header names from that range, and appends source data into a lazily built
 * DestRange. CopyRangeOption copies the application options for a run. GetNew goes through the
 * shared ActionProcess.Instance.WorkBooks list, so one file path maps to one WorkbookInfo. COM
 * objects are released explicitly once they are no longer needed.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.Common;
using System.Drawing;
using ObroVik.AddIns.XLConsolidate.Classes;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Instances are created only through the static GetNew overloads, which reuse an entry from
    /// the shared WorkBooks list when the full path matches without regard to case.
    /// </summary>
    [ComVisible(false)]
    public class WorkbookInfo
    {
        /// <summary>
        /// Backing field for Book. The constructors and the error path in Close write it directly,
        /// so FullName and Name are not reread from Excel there.
        /// </summary>
        private _Workbook book;

        /// <summary>
        /// Shared base constructor. The path-based constructor passes true and the workbook-based
        /// one passes false, so by default Close only shuts workbooks that this object opened
        /// itself.
        /// </summary>
        private WorkbookInfo(bool canClose)
        {
            this.CanClose = canClose;
            this.ProcessSheets = new List<SheetInfo>();
            this.Sheets = new List<SheetInfo>();
        }

        /// <summary>
        /// Attaches to a workbook that is already open. A null workbook is accepted and leaves
        /// FullName and Name unset.
        /// </summary>
        private WorkbookInfo(_Workbook book) : this(false)
        {
            this.book = book;
            if (this.book != null)
            {
                this.FullName = this.book.FullName;
                this.Name = this.book.Name;
            }
        }

        /// <summary>
        /// Records only the path, and the workbook stays closed until Open is called. Name is the
        /// file-name part, so reports\q1.xlsx gives q1.xlsx.
        /// </summary>
        private WorkbookInfo(string fileName) : this(true)
        {
            this.book = null;
            this.FullName = fileName;
            this.Name = System.IO.Path.GetFileName(fileName);
        }

        /// <summary>
        /// Assigning a workbook refreshes FullName and Name from it. Assigning null keeps the last
        /// values, so the path is still there for a later Open.
        /// </summary>
        public _Workbook Book
        {
            get { return this.book; }
            protected set
            {
                this.book = value;
                if (this.book != null)
                {
                    this.FullName = this.book.FullName;
                    this.Name = this.book.Name;
                }
            }
        }

        public string FullName { get; protected set; }
        public string Name { get; protected set; }

        public string StartSheetName { get; set; }
        public bool CanClose { get; set; }

        /// <summary>
        /// ProcessSheets lists the sheets used in the current run. Sheets is the wider list of
        /// known sheets, kept unique by case-insensitive name through the AppendSheet overloads.
        /// </summary>
        public List<SheetInfo> ProcessSheets { get; private set; }
        public List<SheetInfo> Sheets { get; private set; }

        public bool IsOpened
        {
            get { return this.Book != null; }
        }

        /// <summary>
        /// Best-effort activation: does nothing while the workbook is closed and swallows any COM
        /// error.
        /// </summary>
        public void Activate()
        {
            if (this.Book != null)
            {
                try
                {
                    this.Book.Activate();
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the file only when no workbook is attached, then binds each visible worksheet
        /// whose name exactly matches a ProcessSheets entry. The match here is case-sensitive. A
        /// hidden sheet is not bound here, but SheetInfo.Sheet can still look it up by name later.
        /// </summary>
        public virtual void Open()
        {
            if (this.Book == null)
            {
                this.Book = ExcelHelper.OpenWorkbook(AddinManager.GetInstance().ExcelApp, this.FullName);

                ExcelHelper.EnumWorksheets(this.Book,
                    (sheet) =>
                    {
                        if (sheet.Visible == XlSheetVisibility.xlSheetVisible)
                        {
                            var sInfo = this.ProcessSheets.FirstOrDefault(s => s.SheetName == sheet.Name);
                            if (sInfo != null)
                            {
                                sInfo.Sheet = sheet as Worksheet;
                                return false;
                            }
                        }
                        return true;
                    });

            }
        }

        /// <summary>
        /// Obtains or creates the destination worksheet for the chosen place and optionally renames
        /// it. It then wraps the sheet in a SheetInfo anchored at destinationTopLeftCellAddress and
        /// registers it in both lists. The two new-sheet modes need Book to be open.
        /// </summary>
        public SheetInfo AddSheetInfo(CopyDestination destinationPlace, string destinationTopLeftCellAddress, string sheetName)
        {
            Worksheet sheet = null;

            switch (destinationPlace)
            {
                // Adds a sheet after the last one. If that Add throws, it retries by inserting
                // before the first sheet. The finally block releases the helper references and the
                // Sheets collection whichever branch ran.
                case CopyDestination.coNewWorksheet:
                    {
                        Sheets sheets = this.Book.Worksheets as Sheets;
                        if (sheets != null)
                        {
                            _Worksheet lastSheet = sheets[sheets.Count] as _Worksheet;
                            _Worksheet firstSheet = null;
                            try
                            {
                                sheet = (Worksheet)sheets.Add(Missing.Value, lastSheet, Missing.Value, XlSheetType.xlWorksheet);
                            }
                            catch
                            {
                                firstSheet = sheets[1] as _Worksheet;
                                sheet = (Worksheet)sheets.Add(firstSheet, Missing.Value, Missing.Value, XlSheetType.xlWorksheet);
                            }
                            finally
                            {
                                if (lastSheet != null)
                                    adxUtils.ReleaseComObject(lastSheet);
                                if (firstSheet != null)
                                    adxUtils.ReleaseComObject(firstSheet);
                                adxUtils.ReleaseComObject(sheets);
                            }
                        }
                    }
                    break;
                // A workbook with a single sheet and nothing processed yet reuses that sheet, and
                // each later call appends a sheet after the last one. A new one-sheet workbook
                // therefore ends with three sheets after three calls.
                case CopyDestination.coNewWorkbook:
                    {
                        Sheets sheets = this.Book.Sheets as Sheets;
                        if (sheets != null)
                        {
                            if (sheets.Count == 1 && this.ProcessSheets.Count == 0)
                            {
                                sheet = sheets[1] as Worksheet;
                            }
                            else
                            {
                                sheet = (Worksheet)sheets.Add(Missing.Value, sheets[sheets.Count], Missing.Value, XlSheetType.xlWorksheet);
                            }

                            adxUtils.ReleaseComObject(sheets);
                        }
                    }
                    break;
                // The worksheet comes from the range that the address resolves to. The range
                // object is released while its worksheet is kept.
                case CopyDestination.coExistingWorksheet:
                    {
                        Range range = adxRangeUtils.RangeByAddressLocal(destinationTopLeftCellAddress);
                        if (range != null)
                        {
                            sheet = range.Worksheet;
                            adxUtils.ReleaseComObject(range);
                        }
                    }
                    break;
            }

            // The rename happens before the SheetInfo is built, so the wrapper address it stores
            // uses the new sheet name.
            if (!String.IsNullOrEmpty(sheetName))
            {
                sheet.Name = sheetName;
            }
            
            var sheetInfo = new SheetInfo(this, sheet, destinationTopLeftCellAddress);            

            this.ProcessSheets.Add(sheetInfo);
            // When Sheets already holds an entry with this name, AppendSheet leaves that older
            // entry in place, while ProcessSheets still receives this new one.
            AppendSheet(sheetInfo);

            return sheetInfo;
        }

        /// <summary>
        /// Returns true when the entry was added and false when an entry with the same name already
        /// exists, ignoring case. For example, 'Data' and 'DATA' count as one sheet.
        /// </summary>
        public bool AppendSheet(SheetInfo sheetInfo)
        {
            var sheetName = sheetInfo.SheetName;
            var existingSheet = this.Sheets.FirstOrDefault(s => String.Compare(s.SheetName, sheetName, true) == 0);
            if (existingSheet == null)
            {
                this.Sheets.Add(sheetInfo);
            }
            return existingSheet == null;
        }

        /// <summary>
        /// Get-or-create variant keyed by case-insensitive name. A new entry holds only the name,
        /// and its worksheet is resolved later from Book.
        /// </summary>
        public SheetInfo AppendSheet(string sheetName)
        {
            var existingSheet = this.Sheets.FirstOrDefault(s => String.Compare(s.SheetName, sheetName, true) == 0);
            if (existingSheet == null)
            {
                existingSheet = new SheetInfo(this, sheetName);
                this.Sheets.Add(existingSheet);
            }

            return existingSheet;
        }

        /// <summary>
        /// Releases the cached worksheet of each entry in Sheets first, then closes the workbook
        /// only when CanClose is set. On success the setter clears Book; on an exception only the
        /// field is cleared. Either way IsOpened reads false afterwards.
        /// </summary>
        public virtual void Close(bool saveChanges)
        {
            this.Sheets.ForEach(sheet => { if (sheet != null) sheet.Sheet = null; });

            if (this.Book != null && this.CanClose)
            {
                try
                {
                    this.Book.Close(saveChanges, Missing.Value, false);
                    this.Book = null;
                }
                catch (Exception)
                {
                    this.book = null;
                }
            }
        }

        /// <summary>
        /// Clears Book without closing it, then disposes every SheetInfo in both lists and empties
        /// them. An entry held by both lists is disposed twice, which SheetInfo.Dispose tolerates
        /// because it nulls each field it releases.
        /// </summary>
        public void Dispose()
        {
            this.Book = null;
            foreach (var s in this.ProcessSheets)
            {
                s.Dispose();
            }
            this.ProcessSheets.Clear();

            foreach (var sheet in this.Sheets)
            {
                sheet.Dispose();
            }
            this.Sheets.Clear();
        }

        /// <summary>
        /// Returns the registered entry whose FullName matches fileName without regard to case.
        /// Otherwise it creates a path-only entry and registers it, so repeated calls for one file
        /// return the same object.
        /// </summary>
        public static WorkbookInfo GetNew(string fileName)
        {
            WorkbookInfo info = null;

            var wbooks = ActionProcess.Instance.WorkBooks;
            if (wbooks != null)
            {
                info = wbooks.FirstOrDefault(b => String.Compare(fileName, b.FullName, true) == 0);
            }

            if (info == null)
            {
                info = new WorkbookInfo(fileName);
                wbooks.Add(info);
            }

            return info;
        }

        /// <summary>
        /// Same lookup keyed by the open workbook's FullName. A new entry is attached to that
        /// workbook and starts with CanClose false.
        /// </summary>
        public static WorkbookInfo GetNew(_Workbook book)
        {
            WorkbookInfo info = null;
            var fileName = book.FullName;
            var wbooks = ActionProcess.Instance.WorkBooks;
            if (wbooks != null)
            {
                info = wbooks.FirstOrDefault(b => String.Compare(fileName, b.FullName, true) == 0);
            }

            if (info == null)
            {
                info = new WorkbookInfo(book);
                wbooks.Add(info);
            }

            return info;
        }
    }

    /// <summary>
    /// One worksheet in a consolidation. It is either a source whose data range InitData detects,
    /// or a destination from WorkbookInfo.AddSheetInfo with a fixed top-left address. Data appended
    /// to a destination goes through DestRange.
    /// </summary>
    [ComVisible(false)]
    public class SheetInfo
    {
        /// <summary>
        /// Rebuilt by FillColumnNames from the current range. The list object is cleared and
        /// refilled in place rather than replaced.
        /// </summary>
        private List<ColumnInfo> rangeColumns = new List<ColumnInfo>();

        public List<ColumnInfo> RangeColumns
        {
            get { return rangeColumns; }
        }

        /// <summary>
        /// Number of completed appends into this sheet. Append uses it to decide whether to copy
        /// the header and whether to add a separator.
        /// </summary>
        int appendCount = 0;
        /// <summary>
        /// Reset to true by SetRangeAddressValid, which is the only code here that can set it
        /// false.
        /// </summary>
        public bool RangeIsValid = true;
        public RangeWrapper Wrapper { get; set; }

        private Worksheet sheet;
        private string sheetName = string.Empty;

        internal bool IsFirstActive;
        public readonly WorkbookInfo BookInfo;

        
        /// <summary>
        /// Fits the name to Excel's sheet-name limits: it is cut to 31 characters, then square
        /// brackets become parentheses. For example, 'Sales [EU]' becomes 'Sales (EU)'.
        /// </summary>
        internal SheetInfo(WorkbookInfo bookInfo, string sheetName)
        {            
            this.BookInfo = bookInfo;

            if (sheetName != null && sheetName.Length > 31)
            {
                sheetName = sheetName.Substring(0, 31);
            }
            if (!string.IsNullOrEmpty(sheetName))
            {
                sheetName = sheetName.Replace("[", "(").Replace("]", ")");
            }

            this.sheetName = sheetName;            
        }

        
        /// <summary>
        /// Destination constructor. It builds a reference of the form '[path]SheetName'!address
        /// from the workbook path, the sheet name and rangeAddress, and stores it in the wrapper.
        /// The stored name stays empty, so SheetName is read from the worksheet on first use.
        /// </summary>
        public SheetInfo(WorkbookInfo bookInfo, Worksheet xlSheet, string rangeAddress)
            : this(bookInfo, string.Empty)
        {
            this.Wrapper = new RangeWrapper();
            var address = string.Format("'[{0}]{1}'!{2}", bookInfo.FullName, xlSheet.Name, rangeAddress);
            this.Wrapper.Set(address, false);            
            this.sheet = xlSheet;
        }

        /// <summary>
        /// The getter looks the worksheet up by SheetName in the open workbook on first access and
        /// caches it, and it returns null while the workbook is closed. The setter releases the
        /// previously cached COM object, which is how Close and Dispose drop their references.
        /// </summary>
        public Worksheet Sheet
        {
            get
            {
                if (this.sheet == null && this.BookInfo.Book != null)
                {
                    var sheets = this.BookInfo.Book.Sheets as Sheets;
                    this.sheet = sheets[this.SheetName] as Worksheet;
                    adxUtils.ReleaseComObject(sheets);
                }
                return this.sheet;
            }
            set
            {
                if (this.sheet != null)
                {
                    adxUtils.ReleaseComObject(this.sheet);
                }
                this.sheet = value;
            }
        }


        /// <summary>
        /// An empty stored name is filled once from the cached worksheet. This reads the field
        /// rather than Sheet, because Sheet itself looks the worksheet up through SheetName and
        /// would call back into this getter.
        /// </summary>
        public string SheetName
        {
            get
            {
                if (string.IsNullOrEmpty(this.sheetName) && this.sheet != null)
                {
                    this.sheetName = this.sheet.Name;
                }

                return this.sheetName;
            }
        }


        /// <summary>
        /// Releases the wrapper reference, the destination range and the cached worksheet. Each is
        /// nulled, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            this.Wrapper = null;

            if (destRange != null)
            {
                destRange.Dispose();
            }
            destRange = null;

            this.Sheet = null;
        }

        /// <summary>
        /// Detects the data range only when none is stored. Passing true makes InitData search the
        /// used range instead of the current Excel selection.
        /// </summary>
        internal void CreateWrapper()
        {
            if (this.Wrapper != null)
                return;

            this.InitData(null, true);
        }

        /// <summary>
        /// Exact, case-sensitive name test used when making header names unique.
        /// </summary>
        private static bool hasColumnWithName(List<ColumnInfo> rangeColumns, string name)
        {
            if (rangeColumns == null)
                return false;

            foreach (var col in rangeColumns)
            {
                if (col.ColumnName == name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds rangeColumns from range with one ColumnInfo for each visible header column,
        /// giving duplicate names a suffix and keeping the first visible data row's text as a
        /// sample. A null range leaves the list untouched. When no header range is found, the list
        /// is cleared and stays empty.
        /// </summary>
        public static void FillColumnNames(List<ColumnInfo> rangeColumns, Range range)
        {
            if (range != null)
            {
                rangeColumns.Clear();

                string sheetlink = ExcelHelper.GetSheetAddress(range);

                int headerRows = 0;
                // GetHeaderRange also returns, through headerRows, how many header rows it found;
                // that count is used below to locate the first data row.
                Range headerRange = ExcelHelper.GetHeaderRange(range, ref headerRows);
                Range firstRowRange = null;

                if (headerRange != null)
                {
                    ExcelHelper.GetVisibleCells(
                      range,
                      (visibleRange, mask, visibleRowsCount, visibleColsCount) =>
                      {
                          // Converts to a 1-based row index within range. For example, with
                          // StartRow 5 and a first visible row of 8, this gives 4. If no row
                          // object comes back, the first data row after the header is used
                          // instead.
                          int firstVisibleRow = mask.GetFirstVisibleRow(headerRows) - mask.StartRow + 1;
                          firstRowRange = ExcelHelper.GetRow(range, firstVisibleRow);
                          if (firstRowRange == null)
                          {
                              firstRowRange = ExcelHelper.GetFirstDataRow(range, headerRows);
                          }
                          object[,] listFirstRow = ExcelHelper.GetValues(firstRowRange);
                          object[,] listWholeHeader = ExcelHelper.GetValues(headerRange);
                          if (listWholeHeader.GetLength(0) > 1) // Including possibility of several rows of header
                          {
                              listWholeHeader = ExcelHelper.GroupRows(listWholeHeader, v => v.ToString() != string.Empty);
                          }

                          int offset = mask.StartColumn; // Get original column number
                          int firstRowNumber = 1;
                          int headerColumnNumber = 1;
                          // The loop counter is 0-based, while the value arrays are indexed from 1
                          // here. headerColumnNumber carries the 1-based index and also advances
                          // past hidden columns.
                          for (int columnNumber = 0; columnNumber < listWholeHeader.GetLength(1); columnNumber++)
                          {
                              // headerColumnNumber is the 1-based column index inside the
                              // header. Adding StartColumn minus 1 gives the sheet column that is
                              // checked for visibility.
                              if (mask.IsColumnVisible(headerColumnNumber + offset - 1))
                              {
                                  string columnName = string.Empty;
                                  // Row 1 of the header values holds the name. Line breaks inside
                                  // a header cell become spaces before trimming.
                                  object columnHeaderCell = listWholeHeader[firstRowNumber, headerColumnNumber];
                                  if (columnHeaderCell != null)
                                  {
                                      columnName = columnHeaderCell.ToString().Replace("\n", " ").Trim();
                                  }
                                  // A repeated name takes the first free numeric suffix. With
                                  // 'Total' and 'Total (1)' already present, a third 'Total'
                                  // becomes 'Total (2)'. An empty name is handled the same way, so
                                  // a second empty header becomes ' (1)'.
                                  string columnNameBase = columnName;
                                  if (hasColumnWithName(rangeColumns, columnName))
                                  {
                                      int i = 1;
                                      while (hasColumnWithName(rangeColumns, columnName))
                                      {
                                          columnName = string.Format("{0} ({1})", columnNameBase, i);
                                          i++;
                                      }
                                  }
                                  ColumnInfo columnInfo = new ColumnInfo(columnName);
                                  columnInfo.HaveColumnName = !String.IsNullOrEmpty(columnName);
                                  // The address is the sheet reference followed by C and the sheet
                                  // column number. With StartColumn 3, the first header column
                                  // gives C3.
                                  columnInfo.Address = sheetlink + "C" + (headerColumnNumber + offset - 1).ToString();

                                  // The displayed cell text is preferred. The raw value from the
                                  // first-row array is the fallback when no text comes back.
                                  object firstRowCell = ExcelHelper.GetCellText(firstRowRange, firstRowNumber, headerColumnNumber);
                                  if (firstRowCell == null)
                                  {
                                      firstRowCell = listFirstRow != null ? listFirstRow[firstRowNumber, headerColumnNumber] : null;
                                  }
                                  if (firstRowCell != null)
                                  {
                                      columnInfo.FirstRowValue = firstRowCell.ToString();
                                  }
                                  rangeColumns.Add(columnInfo);
                              }
                              headerColumnNumber++;
                          }
                          listFirstRow = null;
                          listWholeHeader = null;
                      }
                    );
                }
                // The header and first-row ranges are released only after the visible-cell
                // callback has finished using them.
                if (headerRange != null) adxUtils.ReleaseComObject(headerRange);
                if (firstRowRange != null) adxUtils.ReleaseComObject(firstRowRange);
            }
        }

        /// <summary>
        /// Re-reads column names only when a stored range exists and the worksheet can be resolved.
        /// A range whose cells are all empty leaves the previous list in place.
        /// </summary>
        public void RefreshRangeColumns()
        {
            if (this.Wrapper != null && this.Sheet != null)
            {
                var table = this.Wrapper.GetRange();
                if (table != null)
                {
                    if (!adxRangeUtils.IsEmptyValuesRange(table))
                    {
                        FillColumnNames(this.rangeColumns, table);
                    }
                    adxUtils.ReleaseComObject(table);
                }
            }
        }

        /// <summary>
        /// Marks the range valid, then resolves the stored range only when none is passed in and
        /// runs the launch-condition check on it without showing messages. RangeIsValid turns false
        /// only when force is set and the range either cannot be resolved or fails the check. A
        /// range passed in is not checked. An exception is logged and leaves the flag as it stood
        /// at that moment.
        /// </summary>
        public void SetRangeAddressValid(Range range, bool force, LaunchConditions.lcKind[] conditions, System.Drawing.Icon icon)
        {
            this.RangeIsValid = true;
            try
            {
                if (range == null)
                {
                    range = this.GetRange();
                    if (range != null)
                    {
                        if (LaunchConditions.Check(icon, string.Empty, conditions, range, LaunchConditions.MessageType.None) == LaunchConditions.CheckResult.Failed)
                        {
                            if (force)
                                this.RangeIsValid = false;
                        }
                        adxUtils.ReleaseComObject(range);
                    }
                    else if (force)
                    {
                        this.RangeIsValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                AddinManager.Logger.AddException("SetRangeAddressValid()", ex);
            }
        }

        /// <summary>
        /// Activates the workbook before the sheet. It does nothing while the workbook is closed.
        /// </summary>
        public void ActivateWorksheet()
        {
            if (this.BookInfo != null && this.BookInfo.Book != null)
            {
                this.BookInfo.Activate();
                if (this.Sheet != null)
                {
                    this.Sheet.Activate();
                }
            }
        }

        /// <summary>
        /// Returns a new Range from the stored address, which the callers in this code release. It
        /// returns null when there is no wrapper or the lookup throws.
        /// </summary>
        public virtual Range GetRange()
        {
            try
            {
                if (this.Wrapper != null)
                    return this.Wrapper.GetRange();
            }
            catch
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Detects the data range once and stores it in Wrapper, so later calls reuse the stored
        /// address. With alldata, the table is found within the used range. Otherwise the sheet is
        /// activated and the table is found from the Excel application's current state. The
        /// callback, if given, receives the table and the absolute local address, and the table is
        /// released afterwards.
        /// </summary>
        internal void InitData(Action<Range, string> getTable, bool alldata = false)
        {
            Range table = null;

            if (this.Wrapper == null)
            {
                if (this.Sheet != null)
                {
                    // try to get current region
                    Range range = null;

                    if (alldata)
                    {
                        range = this.Sheet.UsedRange;
                        if (range != null)
                        {
                            table = ExcelAutoSelect.GetTableRange(range);                           
                        }
                    }
                    else
                    {
                        ActivateWorksheet();
                        table = ExcelAutoSelect.GetTableRange(AddinManager.GetInstance().ExcelApp);
                        // A one-cell result is discarded and the table is detected again within
                        // the used range.
                        if (table != null && ExcelHelper.IsSingleCell(table))
                        {
                            adxUtils.ReleaseComObject(table);
                            table = null;

                            range = this.Sheet.UsedRange;
                            if (range != null)
                            {
                                table = ExcelAutoSelect.GetTableRange(range);                                
                            }
                        }
                    }
                    if (range != null)
                        adxUtils.ReleaseComObject(range);
                }

                if (table != null)
                {
                    // Stores the address and refreshes the column list in one step.
                    this.UpdateData(table);
                }
            }
            else
            {
                // use cached
                table = this.GetRange();                
            }

            if (table != null)
            {
                // Wrapper cannot be null here: either it already existed or UpdateData just
                // created it.
                if (getTable != null)
                    getTable(table, this.Wrapper.LocalAddressAbsolute);
                adxUtils.ReleaseComObject(table);
            }
        }

        /// <summary>
        /// Replaces the stored address with the one of table, creating the wrapper when needed,
        /// then rebuilds the column list so the range and its columns stay in step.
        /// </summary>
        internal void UpdateData(Range table)
        {            
            var rangeAddress = RangeWrapper.GetRangeAddress(table);

            if (this.Wrapper == null)
                this.Wrapper = new RangeWrapper();
            this.Wrapper.Set(rangeAddress, false);

            this.RefreshRangeColumns();
        }
        
        private DestRange destRange;
        /// <summary>
        /// Built on first use from the wrapper address on this sheet and kept until Dispose.
        /// Changing Wrapper afterwards does not move an existing DestRange.
        /// </summary>
        internal DestRange DestRange
        {
            get
            {
                if (this.destRange == null)
                {
                    this.destRange = new DestRange(adxWorksheetUtils.RangeByAddressLocal(this.Sheet, this.Wrapper.LocalAddressAbsolute));
                }
                return this.destRange;
            }
        }

        /// <summary>
        /// True after at least one completed append, so no separator comes before the first block.
        /// </summary>
        public bool CanInsertBlankRow
        {
            get { return appendCount > 0; }
        }

        /// <summary>
        /// Copies one source range into DestRange. Stacked copying writes the header rows on the
        /// first append, or on every append when CopyTableWithHeader is set, followed by the data
        /// body. Side-by-side copying writes the whole actual range. For example, three stacked
        /// sources without CopyTableWithHeader give one header and three data bodies, with blank
        /// rows between them when requested.
        /// </summary>
        internal void Append(SheetInfo sourceSheet, CopyRangeOption copyOption)
        {
            var table = new RangeTable(sourceSheet.GetRange());

            // The separator is a blank column for side-by-side copying and a blank row otherwise.
            if (copyOption.AddBlankRowBetweenData &
                this.CanInsertBlankRow)
            {
                if (copyOption.SideBySideCopy)
                {
                    this.DestRange.AddEmptyColumn();
                }
                else
                {
                    this.DestRange.AddEmptyRow();
                }
            }

            if (copyOption.SideBySideCopy)
            {
                this.DestRange.CopyRows(table.ActualRange, copyOption);
            }
            else
            {
                if (appendCount == 0 || copyOption.CopyTableWithHeader)
                {
                    if (table.HasHeaderRowRange)
                    {
                        this.DestRange.CopyRows(table.HeaderRowRange, copyOption);
                    }
                }
                if (table.HasDataBodyRange)
                {
                    this.DestRange.CopyRows(table.DataBodyRange, copyOption);
                }
            }
            // The count grows after each call, including one where the source table had no header
            // or data body.
            table.Dispose();

            appendCount++;
        }

        /// <summary>
        /// Copies by matching columns. The source range, possibly first copied through a temporary
        /// workbook by NormalizeRange, goes to DestRange.CopyByColumns. The count grows only when
        /// the progress args were not cancelled, so a cancelled first source adds no separator
        /// before the next one.
        /// </summary>
        internal void AppendByColumns(SheetInfo sourceSheet, CopyRangeOption copyOption, List<ColumnInfo> columnNames, ProgressValueArgs e)
        {
            Range sourceRange = sourceSheet.GetRange();
            if (sourceRange != null)
            {
                if (copyOption.AddBlankRowBetweenData && CanInsertBlankRow)
                {
                    this.DestRange.AddEmptyRow();
                }

                NormalizeRange(sourceRange, copyOption, delegate(Range newRange)
                {
                    this.DestRange.CopyByColumns(newRange, copyOption, columnNames, e);
                });
                adxUtils.ReleaseComObject(sourceRange);
                Utils.ReleaseMemory();

                if (!e.Cancel)
                {
                    appendCount++;
                }
            }
        }

        /// <summary>
        /// Runs action on a pasted copy when the range reports merged cells and CheckActiveFilter
        /// returns true. MergeCells can be true, or a non-bool value when the range is mixed. The
        /// range is copied and pasted at the same address into a temporary new workbook, resized to
        /// the visible row count. That workbook is closed unsaved in the finally block. In every
        /// other case action receives the original range.
        /// </summary>
        private void NormalizeRange(Range range, CopyRangeOption copyOption, Action<Range> action)
        {
            if (action == null)
                return;

            var processed = false;
            var xlApp = AddinManager.GetInstance().ExcelApp;
            bool? merged = range.MergeCells as bool?;

            if (merged == null || merged.Value == true)
            {
                // make new workbook
                if (ExcelHelper.CheckActiveFilter(xlApp, range, true))
                {
                    var book = ExcelHelper.GetNewWorkbook(xlApp);
                    if (book != null)
                    {
                        try
                        {
                            var sheet = book.ActiveSheet as _Worksheet;
                            if (sheet != null)
                            {
                                ExcelHelper.GetVisibleCells(range, delegate(Range visibleRange, ExcelHelper.RangeMask mask, int visibleRowsCount, int visibleColumnsCount)
                                {
                                    string rangeAddresslocal = ExcelHelper.GetAddressLocal(xlApp, range, false);
                                    Range newRange = ExcelHelper.GetRangeByAddress(xlApp, sheet, rangeAddresslocal, null);
                                    if (newRange != null)
                                    {
                                        Range newR = newRange.get_Resize(visibleRowsCount);
                                        if (newR != null)
                                        {
                                            // DataCopyMode is saved before the action and restored
                                            // after it, so a change made while copying does not
                                            // carry into later sources.
                                            var mode = copyOption.DataCopyMode;
                                            range.Copy();
                                            sheet.Paste(newR);

                                            action(newR);

                                            copyOption.DataCopyMode = mode;
                                            processed = true;
                                            adxUtils.ReleaseComObject(newR);
                                        }
                                        adxUtils.ReleaseComObject(newRange);
                                    }
                                });

                                adxUtils.ReleaseComObject(sheet);
                            }
                        }
                        finally
                        {
                            book.Close(false);
                            adxUtils.ReleaseComObject(book);
                        }
                    }
                }
            }

            // The fallback path covers unmerged ranges, a failed filter check, a missing workbook
            // or sheet, and a paste range that could not be built.
            if (!processed)
            {
                action(range);
            }
        }
    }

    /// <summary>
    /// Per-run copy of AppOptions. Only DataCopyMode, IsFilteredRange, AbsoluteLink and
    /// SideBySideCopy can change after construction.
    /// </summary>
    [ComVisible(false)]
    internal class CopyRangeOption
    {
        public CopyPasteMode DataCopyMode { get; set; }
        public bool CopyFormats { get; private set; }
        public bool AddBlankRowBetweenData { get; private set; }
        public ConsolidationMode DataConsolidationMode { get; private set; }
        public bool IsFilteredRange { get; set; }
        public bool CopyTableWithHeader { get; private set; }

        internal CopyRangeOption(AppOptions options)
        {
            this.DataCopyMode = options.DataCopyMode;
            this.CopyFormats = options.CopyFormats;
            this.AddBlankRowBetweenData = options.AddBlankRowBetweenData;
            this.DataConsolidationMode = options.DataConsolidationMode;
            this.IsFilteredRange = options.IsFilteredRange;
            this.CopyTableWithHeader = options.CopyTablesWithHeaders;
            this.AbsoluteLink = false;
            this.SideBySideCopy = false;

            // The side-by-side option is honoured only for the three copy-to-sheet modes. Every
            // other consolidation mode leaves it false.
            switch (this.DataConsolidationMode)
            {
                case ConsolidationMode.CopyToOneSheetPerBook:
                case ConsolidationMode.CopyAndGroupSameNameSheet:
                case ConsolidationMode.CopyToOneSheet:
                    this.SideBySideCopy = options.SideBySideCopy;
                    break;
            }
        }

        public bool AbsoluteLink { get; set; }
        public bool SideBySideCopy { get; set; }
    }
}
