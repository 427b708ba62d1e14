/*
 * Runs one consolidate or copy job in Excel over the source workbooks held in ActionData, and puts
 * the result range into ActionResult. Call Initialize first. Run then saves and switches off
 * Excel's events, AutoExpandListRange, automatic calculation, alerts and screen updating, and
 * calls InternalRun. InternalRun counts the source sheets and dispatches on
 * Options.DataConsolidationMode to one of six Run* methods. Each of these opens the source books
 * in turn, reads their sheets, writes into a destination made by CreateDestBook or
 * GetOrCreateDestinationWorksheet, and closes each book. Run's finally then closes the books in
 * WorkBooks, restores every saved setting and raises AfterFinish. InterruptSearch sets a flag that
 * only the consolidate and combine modes check.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.XLConsolidate.Classes;
using ObroVik.AddIns.XLConsolidate.UI;

namespace ObroVik.AddIns.XLConsolidate
{
	using XL = Microsoft.Office.Interop.Excel;

	/// <summary>
	/// Drives the job for the add-in and holds its per-run state. One shared object is created at
	/// type load and reused through Instance.
	/// </summary>
	[ComVisible(false)]
	public sealed class ActionProcess
    {
	    /// <summary>
	    /// The constructor only captures the options. The three collections stay null until
	    /// Initialize runs.
	    /// </summary>
	    internal static ActionProcess Instance = new ActionProcess();
		internal AppOptions Options { get; private set; }

		/// <summary>
		/// Books that CloseSourceWorkbooks closes and Dispose disposes. This is a separate list
		/// from ActionData.SourceBooks, which the Run* modes walk.
		/// </summary>
		internal List<WorkbookInfo> WorkBooks { get; private set; }
		/// <summary>
		/// The sheet that SetActiveContext and UpdateSelection work on. While it is null, both
		/// methods do nothing.
		/// </summary>
		internal SheetInfo ActiveSheet { get; set; }

        /// <summary>
        /// Filled during a run: InternalRun sets SourceSheetsCount, and the Run* modes set
        /// DestinationRange. GetFinalMessage reads the count.
        /// </summary>
        internal ActionResult ActionResult { get; private set; }
        /// <summary>
        /// Holds the source books, the destination books and the combine columns used by the Run*
        /// modes.
        /// </summary>
        internal ActionData ActionData { get; private set; }


        /// <summary>
        /// Options points at the shared AppOptions instance, so settings changed elsewhere are seen
        /// here at run time.
        /// </summary>
        internal ActionProcess()
	    {
	        this.Options = AppOptions.Instance;
	    }

        /// <summary>
        /// Must run before Run or Dispose, because both use these objects without null checks.
        /// Calling it again replaces the old collections without disposing the WorkbookInfo objects
        /// they held.
        /// </summary>
        internal void Initialize()
	    {
            this.ActionData = new ActionData();
	        this.WorkBooks = new List<WorkbookInfo>();
	        this.ActionResult = new ActionResult();
	        this.ActiveSheet = null;
	    }

	    /// <summary>
	    /// Clears the per-run state and disposes each WorkbookInfo in WorkBooks before emptying the
	    /// list. ActionData.SourceBooks entries are not disposed here.
	    /// </summary>
	    public void Dispose()
	    {
	        this.ActiveSheet = null;
	        this.ActionData.Clear();
	        this.ActionResult.Clear();
	        foreach (WorkbookInfo book in this.WorkBooks)
	        {
	            book.Dispose();
	        }
	        this.WorkBooks.Clear();
	    }

	    /// <summary>
	    /// Run calls this before it changes any application setting.
	    /// </summary>
	    private void openAtLeastOneWorkbook()
	    {
		    XL.Workbooks books = null;
		    XL.Workbook workbook = null;

		    try
		    {
				// The Workbooks collection is a COM object. The finally block releases it even
				// when the method returns early from one of the checks.
				books = adxExcelUtils.Application.excelApp.Workbooks;
			    // If any workbook is already open, nothing is opened. Otherwise the first source
			    // book is opened, unless there are no source books or it is already open.
			    if (books.Count != 0) return;
				if (this.ActionData.SourceBooks == null) return;
				if (this.ActionData.SourceBooks.Count == 0) return;
				if (this.ActionData.SourceBooks[0].IsOpened) return;
				this.ActionData.SourceBooks[0].Open();
			}
		    finally
		    {
				if (books != null) adxUtils.ReleaseComObject(books);
				books = null;
				if (workbook != null) adxUtils.ReleaseComObject(workbook);
				workbook = null;
			}
	    }

		/// <summary>
		/// The inner try/finally puts Excel back even when InternalRun throws. The exception then
		/// reaches the outer catch, which logs it and hands it to the caller through e.DataObj
		/// instead of rethrowing. e.DataObj must be a Wrapper&lt;Exception&gt;; otherwise the cast
		/// yields null and the assignment itself throws out of Run.
		/// </summary>
		internal void Run(ProgressValueArgs e)
		{
			// Both flags are overwritten with the user's live values before anything is switched
			// off, and the inner finally writes them back.
			bool enableEvents = false;
			bool autoExpandListRange = false;

			try
			{
				this.openAtLeastOneWorkbook();
				// Resets the stop flag and raises BeforeStart before any Excel setting is touched.
				this.DoStartSearch();

				// speed up work with excel
				adxExcelUtils.Application.ClipboardWindowVisible = false;
				enableEvents = adxExcelUtils.Application.EnableEvents;
				adxExcelUtils.Application.EnableEvents = false;

				XL.AutoCorrect autocorrect = null;

				// AutoCorrect is only read and changed on Excel 2003 or later. On earlier versions
				// autocorrect stays null.
				if (adxExcelUtils.Application.appVersion >= ExcelVersion.excl2003)
				{
					autocorrect = adxExcelUtils.Application.excelApp.AutoCorrect;
					autoExpandListRange = autocorrect.AutoExpandListRange;
					autocorrect.AutoExpandListRange = false;
				}

				// The user's calculation mode is kept here and restored in the finally block.
				// Manual mode stops recalculation while cells are being written.
				XL.XlCalculation calculation = adxExcelUtils.Application.Calculation;
				adxExcelUtils.Application.Calculation = XL.XlCalculation.xlCalculationManual;
				adxExcelUtils.Application.DisplayAlerts = false;
				adxExcelUtils.Application.ScreenUpdating = false;

				try
				{
					// The status bar shows a processing message until the finally block sets it
					// back to false.
					adxExcelUtils.Application.StatusBar = Localization.strings.ProductCompanyName + " " + AddinManager.CurrentMessageCaption + ": " + Localization.ui.txtProcessing;

					this.InternalRun(e);
				}
				finally
				{
					try
					{
						// Closing failures are only logged, so the settings restore that follows
						// still runs.
						this.CloseSourceWorkbooks();
					}
					catch (Exception ex)
					{
						AddinManager.Logger.AddException("Run()", ex);
					}

					adxExcelUtils.Application.DisplayAlerts = true;
					// Setting CutCopyMode to 0 ends any copy mode left behind by the copy
					// operations.
					adxExcelUtils.Application.excelApp.CutCopyMode = 0;

					// The same version test as above, so autocorrect is only touched on the
					// versions where it was captured.
					if (adxExcelUtils.Application.appVersion >= ExcelVersion.excl2003)
						autocorrect.AutoExpandListRange = autoExpandListRange;

					adxExcelUtils.Application.EnableEvents = enableEvents;
					// Setting StatusBar to false hands the status bar back to Excel.
					adxExcelUtils.Application.StatusBar = false;
					adxUtils.ReleaseComObject(autocorrect);
					adxExcelUtils.Application.Calculation = calculation;
					adxExcelUtils.Application.ScreenUpdating = true;

					// Raised last, so AfterFinish handlers see Excel with its settings already
					// restored.
					this.DoFinishSearch();
				}
			}
			catch (Exception ex)
			{
				AddinManager.Logger.AddException("Run()", ex);
				(e.DataObj as Wrapper<Exception>).Value = ex;
			}
		}

		/// <summary>
		/// SourceSheetsCount is the sum of ProcessSheets counts over the source books: for example,
		/// books with 3 and 2 sheets give 5. The combine mode uses it for the progress maximum, and
		/// GetFinalMessage reports it. A mode value not listed in the switch does nothing.
		/// </summary>
		internal void InternalRun(ObroVik.AddIns.Templates.ProgressValueArgs e)
		{
			this.ActionResult.Clear();
			this.ActionResult.SourceSheetsCount = 0;
			foreach(WorkbookInfo book in this.ActionData.SourceBooks)
			{
				this.ActionResult.SourceSheetsCount += book.ProcessSheets.Count;
			}

			switch (Options.DataConsolidationMode)
			{
				case ConsolidationMode.ConsolidateToOneSheet:
					this.RunConsolidateToOneSheet(e);
					break;
				case ConsolidationMode.CombineToOneSheet:
					this.RunCombineToOneSheet(e);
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
		}

		/// <summary>
		/// Closes the source books with screen updating off. Any error is logged, and screen
		/// updating is switched back on either way.
		/// </summary>
		internal void DoCancelWizard()
		{
			adxExcelUtils.Application.ScreenUpdating = false;

			try
			{
				this.CloseSourceWorkbooks();
			}
			catch (Exception ex)
			{
				AddinManager.Logger.AddException("DoCancelWizard()", ex);
			}
			finally
			{
				adxExcelUtils.Application.ScreenUpdating = true;
			}
		}

		/// <summary>
		/// Handlers run synchronously on the calling thread before the job starts.
		/// </summary>
		private void DoStartSearch()
		{
			this.searchStopped = false;
			if (this.BeforeStart != null)
				this.BeforeStart(this);
		}

		/// <summary>
		/// The flag passed to handlers is true unless InterruptSearch was called during the run.
		/// </summary>
		private void DoFinishSearch()
		{
			if (this.AfterFinish != null)
				this.AfterFinish(this, !(this.searchStopped));
		}

		#region Functions & Procedures

		/// <summary>
		/// Activates the workbook that owns ActiveSheet. Nothing happens when the sheet or its
		/// BookInfo is null.
		/// </summary>
		internal void SetActiveContext()
		{
			SheetInfo si = this.ActiveSheet;
			if (si == null)
				return;
			WorkbookInfo wi = si.BookInfo;
			if (wi == null)
				return;
			wi.Activate();
		}

		/// <summary>
		/// With either label flag set, ExcelHelper.ActivateRange handles the activation. Otherwise
		/// the sheet is activated first and its range selected. The COM range is released
		/// afterwards, and a null range does nothing.
		/// </summary>
		internal void UpdateSelection(bool useHeader, bool useLeftColumn = false)
		{
			if (this.ActiveSheet == null)
				return;
			XL.Range rng = this.ActiveSheet.GetRange();
			if (rng != null)
			{
				if (useHeader || useLeftColumn)
					ExcelHelper.ActivateRange(rng, useHeader, useLeftColumn);
				else
				{
					this.ActiveSheet.ActivateWorksheet();
					adxRangeUtils.RangeSelect(rng);
				}
				adxUtils.ReleaseComObject(rng);
			}
		}

		/// <summary>
		/// Only RunConsolidateToOneSheet and RunCombineToOneSheet call this. The other modes stop
		/// only on e.Cancel.
		/// </summary>
		private bool CancelProcessing()
		{
			return this.searchStopped;
		}

		/// <summary>
		/// Chooses the destination workbook by option. A new worksheet goes into the active
		/// workbook. A new workbook is added and emptied by ExcelHelper.DeleteAllWorkSheet. An
		/// existing worksheet means the workbook that owns the cell at
		/// CustomDestinationTopLeftCellFullAddress. For any other value, or a failed lookup,
		/// WorkbookInfo.GetNew receives null.
		/// </summary>
		private WorkbookInfo CreateDestBook(CopyDestination destinationPlace)
		{
			XL.Workbook workbook = null;
			switch (destinationPlace)
			{
				case CopyDestination.coNewWorksheet:
				    workbook = adxExcelUtils.Application.ActiveWorkbook;
					break;
				case CopyDestination.coNewWorkbook:
                    XL.Workbooks books = adxExcelUtils.Application.Workbooks;
					if (books != null)
					{
						workbook = books.Add();
						adxUtils.ReleaseComObject(books);
					}
					ExcelHelper.DeleteAllWorkSheet(adxExcelUtils.Application.excelApp, workbook); 
					break;
				case CopyDestination.coExistingWorksheet:
                    XL.Range range = adxRangeUtils.RangeByAddressLocal(this.Options.CustomDestinationTopLeftCellFullAddress);
					if (range != null)
					{
						Microsoft.Office.Interop.Excel._Worksheet workSheet = range.Worksheet as XL.Worksheet;
						if (workSheet != null)
						{
							workbook = workSheet.Parent as XL.Workbook;
							adxUtils.ReleaseComObject(workSheet);
						}
						adxUtils.ReleaseComObject(range);
					}
					break;
			}
			return WorkbookInfo.GetNew(workbook);
		}

		/// <summary>
		/// Used only by the consolidate mode. A new worksheet is added to the active workbook. A
		/// new workbook is added, activated, and its first sheet is used. An existing worksheet is
		/// taken from the configured top-left cell. The caller owns the returned sheet and must
		/// release it.
		/// </summary>
		private XL.Worksheet GetOrCreateDestinationWorksheet()
		{
		    XL.Worksheet destWorkSheet = null;
			XL.Workbook workbook = null;
			CopyDestination destinationPlace = this.Options.DestinationPlace;
			switch (destinationPlace)
			{
				case CopyDestination.coNewWorksheet:
                    workbook = adxExcelUtils.Application.ActiveWorkbook;
					destWorkSheet = ExcelHelper.AddSheet(workbook);
					break;
				case CopyDestination.coNewWorkbook:
                    XL.Workbooks books = adxExcelUtils.Application.Workbooks;
					if (books != null)
					{
						workbook = books.Add();
						workbook.Activate();
						XL.Sheets sheets = workbook.Sheets;
						if (sheets != null)
						{
							destWorkSheet = sheets[1] as XL.Worksheet;
							adxUtils.ReleaseComObject(sheets);
						}
						adxUtils.ReleaseComObject(books);
					}
					break;
				case CopyDestination.coExistingWorksheet:
                    XL.Range range = adxRangeUtils.RangeByAddressLocal(this.Options.CustomDestinationTopLeftCellFullAddress);
					if (range != null)
					{
						destWorkSheet = range.Worksheet as XL.Worksheet;
						adxUtils.ReleaseComObject(range);
					}
					break;
			}
			// Any source book that is the destination workbook is kept open, so the closing code
			// does not close the destination.
			foreach(WorkbookInfo currBook in this.ActionData.SourceBooks)
			{
				if ((currBook.Book == workbook) && currBook.CanClose)
					currBook.CanClose = false;
			}
			if (workbook != null)
			{
				adxUtils.ReleaseComObject(workbook);
				workbook = null;
			}
			return destWorkSheet;
		}

		/// <summary>
		/// Undoes the destination after a failed consolidation. A new sheet is removed, and a new
		/// workbook is closed with false. For an existing worksheet nothing is removed.
		/// </summary>
		private void DeleteDestinationWorkSheet(XL.Worksheet destWorkSheet)
		{
			if (destWorkSheet == null)
				return;
			CopyDestination destinationPlace = this.Options.DestinationPlace;
			switch (destinationPlace)
			{
				case CopyDestination.coNewWorksheet:
					ExcelHelper.RemoveSheet(destWorkSheet);
					break;
				case CopyDestination.coNewWorkbook:
					XL.Workbook workbook = destWorkSheet.Parent as XL.Workbook;
					if (workbook != null)
					{
						workbook.Close(false);
						adxUtils.ReleaseComObject(workbook);
					}
					break;
			}
		}

		/// <summary>
		/// Reads the data of every source book that still has a sheet without a Wrapper. Books that
		/// were already read are skipped. e may be null; when it is set, its Cancel stops the
		/// reading. wbClosing is called just before each closable book is closed.
		/// </summary>
		internal void InitWorkbooks(ProgressValueArgs e, Action wbClosing)
		{
			string activeBookFullName = null;
			string activeSheetName = string.Empty;

            var excelApp = AddinManager.GetInstance().ExcelApp;

			// Remembers the active book's FullName so it can be activated again at the end.
			ExcelHelper.GetActiveWorkbook(excelApp, workbook =>
			{
				activeBookFullName = workbook.FullName;
				object sheet = workbook.ActiveSheet;
				if (sheet != null)
				{
					// ActiveSheet comes back as a plain object, so Name is read by late binding.
					// This works whatever kind of sheet is active.
					activeSheetName = (string)sheet.GetType().InvokeMember("Name", BindingFlags.GetProperty, null, sheet, null);
					adxUtils.ReleaseComObject(sheet);
				}
			});
			WorkbookInfo activeWorkbookInfo = null;

            excelApp.ScreenUpdating = false;
            // Open books that will be closed again have their first window hidden, with screen
            // updating off.
            foreach (WorkbookInfo book in this.ActionData.SourceBooks)
            {
                if (book.IsOpened && book.CanClose)
                {
                    XL.Window wnd = book.Book.Windows[1];
                    if (wnd != null)
                    {
                        wnd.Visible = false;
                        adxUtils.ReleaseComObject(wnd);
                    }
                }
            }
            excelApp.ScreenUpdating = true;

            foreach (WorkbookInfo book in this.ActionData.SourceBooks)
            {
                if (book.ProcessSheets.Exists(si => si.Wrapper == null))
                {
                    // A case-insensitive match on full path finds the book that was active when
                    // the method started.
                    if (String.Compare(book.FullName, activeBookFullName, true) == 0)
                        activeWorkbookInfo = book;
                    excelApp.ScreenUpdating = false;
                    if (e != null)
                        e.Text = Localization.ui.txtReading + ": " + Path.GetFileName(book.FullName);
                    if (!book.IsOpened)
                        book.Open();

                    // The book's own active sheet is captured before InitData and activated again
                    // afterwards, so its sheet selection is put back after reading.
                    Object activeSheetObj = (book.Book != null) ? book.Book.ActiveSheet : null;
                    foreach (SheetInfo si in book.ProcessSheets)
                    {
                        si.InitData(null, true);
                        if (e != null)
                        {
                            if (e.Cancel)
                                break;
                            e.UpdatePosition();
                        }
                    }
                    if (activeSheetObj != null)
                    {
                        XL._Worksheet activeWrkSheet = activeSheetObj as XL._Worksheet;
                        if (activeWrkSheet != null)
                            activeWrkSheet.Activate();
                        adxUtils.ReleaseComObject(activeSheetObj);
                    }

                    if (book.CanClose)
                    {
                        if (wbClosing != null) wbClosing();
                        book.Close(false);
                    }
                    excelApp.ScreenUpdating = true;
                    // The cancel check comes after screen updating is switched back on, so a
                    // cancelled read does not leave Excel frozen.
                    if (e != null && e.Cancel)
                        break;
                }
            }
            if (activeWorkbookInfo != null)
                activeWorkbookInfo.Activate();
		}

		/// <summary>
		/// Works in two passes over WorkBooks: first it hides the first window of each closable
		/// book, then it closes those books. excludeBook is skipped in both passes. A failure to
		/// hide a window is only logged, so the second pass still closes every closable book.
		/// </summary>
		private void CloseSourceWorkbooks(WorkbookInfo excludeBook = null)
		{
			// Сначала сделаем все рабочие книги невидимы
			foreach (WorkbookInfo book in this.WorkBooks)
			{
				if ((book != excludeBook) && book.CanClose && book.Book != null)
				{
					XL.Window window = book.Book.Windows[1];
                    try
                    {
                        window.Visible = false;
                    }
                    catch (Exception ex)
                    {
                        AddinManager.Logger.AddException("CloseSourceWorkbooks()", ex);
                    }
					adxUtils.ReleaseComObject(window);
				}
			}

			// Затем просто закрываем
			foreach (WorkbookInfo book in this.WorkBooks)
			{
				if( (book != excludeBook) && book.CanClose)
					book.Close(false);
			}
		}

		/// <summary>
		/// Collects one R1C1 address per processed sheet range, then calls Range.Consolidate once
		/// at the destination cell. If the call fails, the error is logged and replaced by
		/// EAdxExcelAddinExceedsTheLimitException. The new destination is then deleted and the
		/// exception rethrown to Run. The finally block releases the target cell and the
		/// destination sheet.
		/// </summary>
		private void RunConsolidateToOneSheet(ProgressValueArgs e)
		{
			XL.Range range = null;
			XL.Worksheet destSheet = null;

			try
			{
				destSheet = this.GetOrCreateDestinationWorksheet();
                adxWorksheetUtils.Activate(destSheet);
				if (this.Options.DestinationPlace == CopyDestination.coExistingWorksheet)
					range = adxRangeUtils.RangeByAddressLocal(this.Options.CustomDestinationTopLeftCellFullAddress);
				else 
					range = adxWorksheetUtils.RangeByAddressLocal(destSheet, this.Options.DestinationTopLeftCellShortAddress);

				XL.Range rngFirstCat = null;
				// True only when top-row labels, left-column labels and by-category consolidation
				// are all on. Only then is the first source's top-left cell value copied into the
				// top-left cell of the result.
				bool moveContents = this.Options.ConsolidationUseTopRowLabel && this.Options.ConsolidationUseLeftColumnLabel && this.Options.ConsolidationByCategory;
				List<string> ranges = new List<string>();
				foreach (WorkbookInfo book in this.ActionData.SourceBooks)
				{
					e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(book.FullName);
					if (!book.IsOpened)
						book.Open();
					foreach (SheetInfo si in book.ProcessSheets)
					{
						if (si.Wrapper == null)
							si.InitData(null, true);
						if ((e != null) && e.Cancel) break;
					}

					((XL._Worksheet)destSheet).Activate();

					foreach (SheetInfo si in book.ProcessSheets)
					{
						XL.Range sheetRange = si.GetRange();

						if (moveContents && rngFirstCat == null)
						{
							// Taken from the first sheet range only, because later sheets see
							// rngFirstCat already set.
							rngFirstCat = sheetRange.Cells[1, 1] as XL.Range;
						}
                        string rangeAddress = adxRangeUtils.AddressR1C1(sheetRange, true, true, true);
                        ranges.Add(rangeAddress);
						e.UpdatePosition();
						// Returning here skips the consolidation. The destination sheet already
						// created is left in place, and the finally block still releases the COM
						// objects.
						if (e.Cancel || this.CancelProcessing()) return;
					}
				}
                
				string[] rangesArr = ranges.ToArray();
                
                Exception aex = null;
                adxRangeUtils.RangeSelect(range);
                try
                {
                    // Labels are used only when their option and ConsolidationByCategory are both
                    // on. Otherwise the data is consolidated by position.
                    range.Consolidate(SourceRange: rangesArr, Function: Options.ConsolidationFunctionId,
                                              TopRow: Options.ConsolidationUseTopRowLabel && Options.ConsolidationByCategory,
                                              LeftColumn: Options.ConsolidationUseLeftColumnLabel && Options.ConsolidationByCategory,
                                              CreateLinks: Options.ConsolidationLinksToSource);
                }
                catch (Exception ex)
                {
                    AddinManager.Logger.AddException("RangeSelect()", ex);
                    aex = new EAdxExcelAddinExceedsTheLimitException(Localization.messages.msgExceptionExceedsTheLimitConsolidate);
                }

                if (aex == null)
                {
                    // CurrentRegion spans the whole consolidated block (with any data touching it),
                    // and that block becomes the reported result range.
                    XL.Range destRange = range.CurrentRegion;

                    if (moveContents && rngFirstCat != null)
                    {
                        XL.Range destRangeFirstCat = null;
                        if (destRange != null)
                        {
                            // The label value goes into the top-left cell of the destination
                            // anchor range.
                            destRangeFirstCat = range.Cells[1, 1] as XL.Range;
                        }
                        if (destRangeFirstCat != null)
                        {
                            destRangeFirstCat.set_Value(Type.Missing, CellValue.GetValue(rngFirstCat));
                            adxUtils.ReleaseComObject(destRangeFirstCat);
                        }
                        adxUtils.ReleaseComObject(rngFirstCat);
                    }

                    ExcelHelper.RangeSelect(destRange);
                    // ActionResult keeps this COM range, so it is not released here.
                    this.ActionResult.DestinationRange = destRange;
                }
                else
                {
                    this.DeleteDestinationWorkSheet(destSheet);
                    throw aex;
                }
			}
			finally
			{
				adxUtils.ReleaseComObject(range);
				range = null;
				adxUtils.ReleaseComObject(destSheet);
				destSheet = null;
			}
		}

		/// <summary>
		/// The destination columns come from CombineColumns: only the checked ones, or all of them
		/// when EnableSelectColumns is off. If that leaves none, the first source sheet's
		/// RangeColumns are used. The progress maximum is SourceSheetsCount × 2, one tick for
		/// reading and one for appending each sheet; for example, 5 sheets give 10.
		/// </summary>
		private void RunCombineToOneSheet(ProgressValueArgs e)
		{
			CopyRangeOption copyRangeOption = new CopyRangeOption(this.Options);
			WorkbookInfo destBook = this.CreateDestBook(this.Options.DestinationPlace);
            // Marked non-closable so the closing code never closes the destination.
            destBook.CanClose = false;

		    this.ActionData.DestBooks.Add(destBook);
			string destTopLeftCell = this.Options.DestinationPlace == CopyDestination.coExistingWorksheet
			                         	? this.Options.CustomDestinationTopLeftCellFullAddress
			                         	: this.Options.DestinationTopLeftCellShortAddress;

			SheetInfo destSheet = destBook.AddSheetInfo(this.Options.DestinationPlace, destTopLeftCell, null);
			ColumnSorter columns = new ColumnSorter();
			foreach (KeyValuePair<string, ColumnInfo> columnInfo in ActionData.CombineColumns)
			{
				if (columnInfo.Value.Checked || !Options.EnableSelectColumns) 
					columns.Add(columnInfo.Value, false);
			}

			e.MaxValue = this.ActionResult.SourceSheetsCount * 2;
			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				if (e.Cancel) return;
				e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(sourceBook.FullName);
				if (!sourceBook.IsOpened) sourceBook.Open();

				foreach (SheetInfo si in sourceBook.ProcessSheets)
				{
					if (si.Wrapper == null)
						si.InitData(null, true);
					e.UpdatePosition();
					if ((e != null) && e.Cancel) break;
				}
				if (!e.Cancel)
				foreach (SheetInfo sourceSheet in sourceBook.ProcessSheets)
				{
					// Filled from a source sheet only while the list is still empty, so every
					// later sheet is matched against the same columns.
					if (columns.Items.Count <= 0)
					{
						columns.Add(sourceSheet.RangeColumns, false);
					}
					destSheet.AppendByColumns(sourceSheet, copyRangeOption, columns.Items, e);
					e.UpdatePosition();
					if (e.Cancel || this.CancelProcessing()) return;
				}

				// Each source book is closed as soon as its sheets have been appended.
				sourceBook.Close(false);
			}
			if (e.Cancel) return;

			// A result range is reported only when AddSheetInfo registered a destination sheet.
			if (destBook.ProcessSheets.Count > 0)
			{
                XL.Range destRange = destSheet.DestRange.GetRange();
				adxRangeUtils.RangeSelect(destRange);
                this.ActionResult.DestinationRange = destRange;
			}
		}

		/// <summary>
		/// Appends every processed sheet one below another on a single destination sheet. The
		/// progress maximum is the number of books plus twice the number of sheets: for books with
		/// 3 and 1 sheets, 2 + 8 = 10. There is one tick per book, one per sheet read and one per
		/// sheet appended.
		/// </summary>
		private void RunCopyToOneSheet(ProgressValueArgs e)
		{
			CopyRangeOption copyRangeOption = new CopyRangeOption(Options);
			WorkbookInfo destBook = CreateDestBook(Options.DestinationPlace);
            destBook.CanClose = false;

            this.ActionData.DestBooks.Add(destBook);
			string destTopLeftCell = Options.DestinationPlace == CopyDestination.coExistingWorksheet
									 ? Options.CustomDestinationTopLeftCellFullAddress
									 : Options.DestinationTopLeftCellShortAddress;

			SheetInfo destSheet = destBook.AddSheetInfo(Options.DestinationPlace, destTopLeftCell, null);
			int maxValue = this.ActionData.SourceBooks.Count;
			this.ActionData.SourceBooks.ForEach(sb => maxValue += (sb.ProcessSheets != null ? sb.ProcessSheets.Count * 2 : 0));
			e.MaxValue = maxValue;
			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				if (e.Cancel) return;
				e.UpdatePosition();
				e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(sourceBook.FullName);
				if (!sourceBook.IsOpened) sourceBook.Open();

				foreach (SheetInfo si in sourceBook.ProcessSheets)
				{
					if (si.Wrapper == null)
						si.InitData(null, true);
					e.UpdatePosition();
					if ((e != null) && e.Cancel) break;
				}

				// Opening a source book can change the active book, so the destination is
				// activated again before appending.
				destBook.Activate();
				if (!e.Cancel)
					foreach (SheetInfo sourceSheet in sourceBook.ProcessSheets)
					{
						destSheet.Append(sourceSheet, copyRangeOption);
						e.UpdatePosition();
						if ((e != null) && e.Cancel) break;
					}

				sourceBook.Close(false);
			}

			if (e.Cancel) return;

			if (destBook.ProcessSheets.Count > 0)
            {
                XL.Range destRange = destSheet.DestRange.GetRange();
				adxRangeUtils.RangeSelect(destRange);
                this.ActionResult.DestinationRange = destRange;
			}
		}

		/// <summary>
		/// Gives each source book its own destination sheet, named after the file name without
		/// extension. The name is made valid with '_' as the replacement and made unique with the
		/// pattern "~{0}". The name dictionary ignores case, so names that differ only in case
		/// count as duplicates.
		/// </summary>
		private void RunCopyToOneSheetPerBook(ProgressValueArgs e)
		{
			CopyRangeOption copyRangeOption = new CopyRangeOption(Options);
			WorkbookInfo destBook = CreateDestBook(Options.DestinationPlace);
            destBook.CanClose = false;

            this.ActionData.DestBooks.Add(destBook);
			Dictionary<string, SheetInfo> sheetNames = new Dictionary<string, SheetInfo>(StringComparer.CurrentCultureIgnoreCase);
			int maxValue = this.ActionData.SourceBooks.Count;
			this.ActionData.SourceBooks.ForEach(sb => maxValue += (sb.ProcessSheets != null ? sb.ProcessSheets.Count*2: 0));
			e.MaxValue = maxValue;

			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				if (e.Cancel) return;
				e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(sourceBook.FullName);
				if (!sourceBook.IsOpened) sourceBook.Open();

				e.UpdatePosition();
				foreach (SheetInfo si in sourceBook.ProcessSheets)
				{
					e.UpdatePosition();
					if (si.Wrapper == null)
						si.InitData(null, true);
					if ((e != null) && e.Cancel) break;
				}

				destBook.Activate();
				string newSheetName = Utils.MakeUniqueSheetName(Utils.MakeValidSheetName(Path.GetFileNameWithoutExtension(sourceBook.FullName), '_'), sheetNames, "~{0}");
				SheetInfo destSheet = destBook.AddSheetInfo(Options.DestinationPlace, Options.DestinationTopLeftCellShortAddress, newSheetName);
				// Registering the name means a later book with the same file name gets a different
				// sheet name.
				sheetNames.Add(newSheetName, destSheet);
				foreach (SheetInfo sourceSheet in sourceBook.ProcessSheets)
				{
					e.UpdatePosition();
					destSheet.Append(sourceSheet, copyRangeOption);
					if ((e != null) && e.Cancel) break;
				}

                destSheet.DestRange.SelectRange();

                sourceBook.Close(false);
			}

			// Assumes at least one destination sheet was added. The first sheet's range becomes
			// the selection and the reported result.
			XL.Range destRangeFirst = destBook.ProcessSheets[0].DestRange.GetRange();
			adxRangeUtils.RangeSelect(destRangeFirst);
            this.ActionResult.DestinationRange = destRangeFirst;
		}

		/// <summary>
		/// A first pass gathers the distinct sheet names, ignoring case, with null placeholders. A
		/// destination sheet is then created the first time each name is met. Example: Book1 {Jan,
		/// Feb} and Book2 {jan} give the destination sheets Jan and Feb, and Book2's jan is
		/// appended below Book1's Jan.
		/// </summary>
		private void RunCopyAndGroupSameNameSheet(ProgressValueArgs e)
		{
			CopyRangeOption copyRangeOption = new CopyRangeOption(Options);
			Dictionary<string, SheetInfo> destSheetInfos = new Dictionary<string, SheetInfo>(StringComparer.CurrentCultureIgnoreCase);

			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				foreach (SheetInfo sheetInfo in sourceBook.ProcessSheets)
				{
					if (!destSheetInfos.ContainsKey(sheetInfo.SheetName))
						destSheetInfos.Add(sheetInfo.SheetName, null);
				}
			}

			WorkbookInfo destBook = CreateDestBook(Options.DestinationPlace);
            destBook.CanClose = false;

			this.ActionData.DestBooks.Add(destBook);
			int maxValue = this.ActionData.SourceBooks.Count;
			this.ActionData.SourceBooks.ForEach(sb => maxValue += (sb.ProcessSheets != null ? sb.ProcessSheets.Count*2 : 0));
			e.MaxValue = maxValue;

			if (e != null && e.Cancel) return;
			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				if (e.Cancel) return;
				// A source book that is itself the destination workbook must stay open.
				if ((sourceBook.Book == destBook.Book) && sourceBook.CanClose)
					sourceBook.CanClose = false;

				e.UpdatePosition();
				e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(sourceBook.FullName);
				if (!sourceBook.IsOpened) sourceBook.Open();

				foreach (SheetInfo si in sourceBook.ProcessSheets)
				{
					e.UpdatePosition();
					if (si.Wrapper == null)
						si.InitData(null, true);
					if ((e != null) && e.Cancel) break;
				}

				destBook.Activate();
				foreach (SheetInfo sourceSheet in sourceBook.ProcessSheets)
				{
					e.UpdatePosition();
					SheetInfo destSheet = null;
					string sheetName = sourceSheet.SheetName;
					// A null value from TryGetValue means no destination sheet exists yet for this
					// name, so one is created and stored under it.
					destSheetInfos.TryGetValue(sheetName, out destSheet);
					if (destSheet == null)
					{
						destSheet = destBook.AddSheetInfo(Options.DestinationPlace, Options.DestinationTopLeftCellShortAddress, sheetName);
						destSheetInfos[sheetName] = destSheet;
					}
					destSheet.Append(sourceSheet, copyRangeOption);
					if ((e != null) && e.Cancel) break;
				}

				sourceBook.Close(false);
			}

            // Selects the range on each destination sheet in turn, before the first sheet's range
            // is selected last.
            foreach (SheetInfo destSheet in destBook.ProcessSheets)
            {
                destSheet.DestRange.SelectRange();
            }

            XL.Range destRangeFirst = destBook.ProcessSheets[0].DestRange.GetRange();
            adxRangeUtils.RangeSelect(destRangeFirst);
            this.ActionResult.DestinationRange = destRangeFirst;
		}

		/// <summary>
		/// Copies every processed sheet to its own sheet in the destination book. The sheet keeps
		/// its name, made unique with "~{0}" across all books, ignoring case.
		/// </summary>
		private void RunCopySheetsToOneBook(ProgressValueArgs e)
		{
			CopyRangeOption copyRangeOption = new CopyRangeOption(Options);
			WorkbookInfo destBook = CreateDestBook(Options.DestinationPlace);
            destBook.CanClose = false;

            this.ActionData.DestBooks.Add(destBook);

			Dictionary<string, SheetInfo> sheetNames = new Dictionary<string, SheetInfo>(StringComparer.CurrentCultureIgnoreCase);
			int maxValue = this.ActionData.SourceBooks.Count;
			this.ActionData.SourceBooks.ForEach(sb => maxValue += (sb.ProcessSheets != null ? sb.ProcessSheets.Count * 2 : 0));
			e.MaxValue = maxValue;
			foreach (WorkbookInfo sourceBook in this.ActionData.SourceBooks)
			{
				if (e.Cancel) return;
				if ((sourceBook.Book == destBook.Book) && sourceBook.CanClose)
					sourceBook.CanClose = false;

				e.UpdatePosition();
				e.Text = Localization.ui.pbProcessing + " " + Path.GetFileName(sourceBook.FullName);
				if (!sourceBook.IsOpened) sourceBook.Open();

				foreach (SheetInfo si in sourceBook.ProcessSheets)
				{
					if (si.Wrapper == null)
						si.InitData(null, true);
					e.UpdatePosition();
					if ((e != null) && e.Cancel) break;
				}

				destBook.Activate();

				foreach (SheetInfo sourceSheet in sourceBook.ProcessSheets)
				{
					string newSheetName = Utils.MakeUniqueSheetName(sourceSheet.SheetName, sheetNames, "~{0}");
					SheetInfo destSheet = destBook.AddSheetInfo(Options.DestinationPlace, Options.DestinationTopLeftCellShortAddress, newSheetName);
					sheetNames.Add(newSheetName, destSheet);
					// Each new sheet receives exactly one source sheet, so its range is selected
					// right after the append.
					destSheet.Append(sourceSheet, copyRangeOption);
                    destSheet.DestRange.SelectRange();
					e.UpdatePosition();
					if ((e != null) && e.Cancel) break;
				}

				sourceBook.Close(false);
			}

			// The same rule as the per-book mode: the first destination sheet's range is reported,
			// which assumes at least one sheet was copied.
			XL.Range destRangeFirst = destBook.ProcessSheets[0].DestRange.GetRange();
			adxRangeUtils.RangeSelect(destRangeFirst);
            this.ActionResult.DestinationRange = destRangeFirst;
		}

		#endregion Functions & Procedures

		#region Search information

	    /// <summary>
	    /// Set by InterruptSearch and reset by DoStartSearch at the start of each Run.
	    /// </summary>
	    private bool searchStopped;
		internal event Action<ActionProcess> BeforeStart;
		internal event Action<ActionProcess, bool> AfterFinish;
		internal event Action<ActionProcess> ProcessRows;

		/// <summary>
		/// Only sets the flag. The job stops at the next CancelProcessing check in the consolidate
		/// or combine mode.
		/// </summary>
		public void InterruptSearch()
		{
			this.searchStopped = true;
		}
		#endregion

		/// <summary>
		/// Wizard types for the run phase return a localized message with SourceSheetsCount filled
		/// in. The preparation-phase "From" types, and any value not listed, return an empty
		/// string.
		/// </summary>
		public string GetFinalMessage(WizardType wizardType)
		{
			string msgResult = string.Empty;
			switch (wizardType)
			{
                // Фаза выполнения действия
				case WizardType.Combine:
					msgResult = String.Format(Localization.messages.msgFinalResultСombined, this.ActionResult.SourceSheetsCount);
					break;
				case WizardType.Consolidate:
					msgResult = String.Format(Localization.messages.msgFinalResult, this.ActionResult.SourceSheetsCount);
					break;
				case WizardType.CopySeveral:
				case WizardType.Copy1Several:
				case WizardType.Copy2Several:
				case WizardType.Copy3Several:
				case WizardType.Copy4Several:
					msgResult = String.Format(Localization.messages.msgFinalResultСopied, this.ActionResult.SourceSheetsCount);
					break;
                    //Фаза подготовки к выполнению действия
                case WizardType.CombineFrom:
                case WizardType.ConsolidateFrom:
                case WizardType.Copy1From:
                case WizardType.Copy2From:
                case WizardType.Copy3From:
                case WizardType.Copy4From:
                    break;
			}
			return msgResult;
		}
	}
}
