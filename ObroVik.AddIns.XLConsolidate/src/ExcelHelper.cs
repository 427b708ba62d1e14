/*
 * Wraps the Excel interop calls the consolidation add-in relies on: resolving addresses to ranges,
 * reading values and displayed text, enumerating workbooks, worksheets, windows and columns,
 * building header, data and resized sub-ranges, and copying ranges in three paste modes. Most
 * helpers get an intermediate COM object, use it inline or hand it to a caller-supplied callback,
 * then release it through adxUtils.ReleaseComObject. Objects passed to a callback should therefore
 * not be kept after it returns, except where the callback signature lets it clear a release flag.
 * GetVisibleCells sizes row and column byte masks through GetMetric, marks visible rows and
 * columns from the visible-cell areas, and passes them wrapped in RangeMask to its action. Several
 * helpers catch exceptions and return null or an empty string instead of throwing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XLConsolidate.Classes;

namespace ObroVik.AddIns.XLConsolidate {

  /// <summary>
  /// Stateless static helpers; the nested RangeMask is the only type here that holds data, and the
  /// attribute keeps the class out of COM type exposure.
  /// </summary>
  [ComVisibleAttribute(false)]
  internal class ExcelHelper {

    /// <summary>
    /// Returns null instead of throwing when Excel cannot resolve the address, and passes the
    /// exception message to errorHandler if one is given. In A1 mode the address goes straight to
    /// the sheet's Range indexer, so it must already be in A1 form, such as "B2:D10".
    /// </summary>
    internal static Range GetRangeByAddress(_Application xlApp, _Worksheet sheet, string address, Action<string> errorHandler) {
      Range range = null;
      try {
        if (xlApp.ReferenceStyle == XlReferenceStyle.xlA1) {
          range = sheet.Range[address];
        } else {
          // In R1C1 mode the address is converted to A1 first, then resolved on the given sheet.
          range = sheet.Range[adxExcelUtils.Application.ConvertFormulaLocal(address, XlReferenceStyle.xlR1C1, XlReferenceStyle.xlA1)];
        }
      }
      catch (Exception ex) {
        range = null;
        if (errorHandler != null) {
          errorHandler(ex.Message);
        }
      }
      return range;
    }

    /// <summary>
    /// Normalizes a range's value to a 2-D object array so callers can index both cases from [1,1].
    /// A multi-cell range already yields an array, while a single cell's scalar is wrapped in a 1x1
    /// array. A null range gives null.
    /// </summary>
    internal static object[,] GetValues(Range range) {
      object[,] values = null;
      if (range != null) {
        object value = CellValue.GetValue(range);
        if (value is Array) {
          values = value as object[,];
        } else {
          // Array.CreateInstance is used because a C# array created the usual way is zero-based,
          // while Excel value arrays start at 1.
          values = Array.CreateInstance(typeof(object), new int[2] { 1, 1 }, new int[2] { 1, 1 }) as object[,];
          values[1, 1] = value;
        }
      }
      return values;
    }

    /// <summary>
    /// Reads the displayed text (Text, not Value) of the cell at the 1-based row and column
    /// relative to the range, so a formatted number comes back as shown, for example "12.5%". Any
    /// COM error gives an empty string.
    /// </summary>
    internal static string GetCellText(Range range, int row, int column) {
      string result = string.Empty;
      try {
        Range item = range.Cells[row, column] as Range;
        if (item != null) {
          object value = item.Text;
          if (value != null) {
            result = value.ToString();
          }
          adxUtils.ReleaseComObject(item);
        }
      }
      catch (Exception) {
      }
      return result;
    }

    /// <summary>
    /// Callback for EnumColumns: it receives the column range and its 1-based index, returns true
    /// to stop the enumeration, and may set release to false to keep the column object past the
    /// call.
    /// </summary>
    internal delegate bool GetColumnAction(Range column, int index, ref bool release);
    /// <summary>
    /// Callback shape that receives a COM object together with a release flag it can clear to take
    /// ownership of the object.
    /// </summary>
    internal delegate void GetComObjectAction<T>(T obj, ref bool release);

    /// <summary>
    /// Collapses a 2-D array into one row. For each column it keeps the first non-null value,
    /// scanning rows from the top, that satisfies the predicate, or null if none does. Example: a
    /// column holding {null, "", "Qty"} with a predicate that rejects empty strings yields "Qty". A
    /// null input gives null.
    /// </summary>
    internal static object[,] GroupRows(object[,] values, Func<object, bool> predicate) {
      object[,] columns = null;
      if (values != null) {
        int lowerBound0 = values.GetLowerBound(0);
        int lowerBound1 = values.GetLowerBound(1);
        int length0 = values.GetLength(0);
        int length1 = values.GetLength(1);
        // The result keeps the source's lower bounds but has one row, and the loops write row
        // index 1, which matches the 1-based arrays GetValues returns.
        columns = Array.CreateInstance(typeof(object), new int[2] { 1, length1 }, new int[2] { lowerBound0, lowerBound1 }) as object[,];
        object value;
        for (int c = lowerBound1; c < (lowerBound1 + length1); c++) {
          columns[1, c] = null;
          for (int r = lowerBound0; r < (lowerBound0 + length0); r++) {
            value = values[r, c];
            if ((value != null) && predicate(value)) {
              columns[1, c] = value;
              break;
            }
          }
        }
      }
      return columns;
    }

    /// <summary>
    /// SpecialCells throws when no cells match, so that case and any other failure give null.
    /// Constants are filtered by a fixed value-type argument; other cell types are passed without
    /// one.
    /// </summary>
    internal static Range GetSpecialCells(Range range, XlCellType cellType) {
      Range result = null;
      try {
        if (cellType == XlCellType.xlCellTypeConstants) {
          result = range.SpecialCells(cellType, 7);
        }
        else {
          result = range.SpecialCells(cellType);
        }
      }
      catch (Exception) {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Adds one worksheet. With both Before and After missing and a count of 1, Excel places it
    /// before the active sheet. Returns null when the workbook or its Sheets collection is null;
    /// the new sheet is returned unreleased for the caller to own.
    /// </summary>
    internal static Worksheet AddSheet(_Workbook wb) {
      Worksheet result = null;
      if (wb != null) {
        Sheets sheets = wb.Sheets;
        if (sheets != null) {
          result = (Worksheet)sheets.Add(Type.Missing, Type.Missing, 1, XlSheetType.xlWorksheet);
          adxUtils.ReleaseComObject(sheets);
        }
      }
      return result;
    }

    /// <summary>
    /// Deletes the sheet with DisplayAlerts turned off so Excel's delete confirmation does not
    /// block. The previous setting is restored in finally, and a failed delete is ignored.
    /// </summary>
    internal static void RemoveSheet(Worksheet sheet) {
      Application xlApp = sheet.Application;
      if (xlApp != null) {
        bool displayAlerts = xlApp.DisplayAlerts;
        xlApp.DisplayAlerts = false;
        try {
          sheet.Delete();
        }
        catch (Exception) {
        }
        finally {
          xlApp.DisplayAlerts = displayAlerts;
        }
      }
    }

    /// <summary>
    /// Calls callback with each open workbook in 1-based order. The workbook objects handed to the
    /// callback are not released here.
    /// </summary>
    internal static void EnumWorkbooks(_Application xlApp, Action<_Workbook> callback) {
      Workbooks workbooks = xlApp.Workbooks;
      if (workbooks != null) {
        if (workbooks.Count > 0) {
          for (int i = 1; i <= workbooks.Count; i++) {
            if (callback != null) {
              callback(workbooks[i] as _Workbook);
            }
          }
        }
        adxUtils.ReleaseComObject(workbooks);
      }
    }

    /// <summary>
    /// Visits each worksheet of wb. The callback's return value decides ownership: true releases
    /// the sheet object afterwards, while false leaves it alive for the callback to keep. Items
    /// that are not _Worksheet are released without a callback.
    /// </summary>
    internal static void EnumWorksheets(_Workbook wb, Func<_Worksheet, bool> callback) {
      Sheets sheets = wb.Worksheets;
      if (sheets != null) {
        if (sheets.Count > 0) {
          for (int i = 1; i <= sheets.Count; i++) {
            if (callback != null) {
              object item = sheets[i];
              if (item != null) {
                bool freeItem = true;
                _Worksheet sheet = item as _Worksheet;
                if (sheet != null) {
                  freeItem = callback(sheet);
                }
                if (freeItem) {
                  adxUtils.ReleaseComObject(item);
                }
              }
            }
          }
        }
        adxUtils.ReleaseComObject(sheets);
      }
    }

    /// <summary>
    /// Lends the application's Workbooks collection to getWorkbooks and releases it once the
    /// callback returns, so the callback must not store it.
    /// </summary>
    internal static void GetWorkbooks(_Application xlApp, Action<Workbooks> getWorkbooks) {
      Workbooks wbooks = xlApp.Workbooks;
      if (wbooks != null) {
        if (getWorkbooks != null) {
          getWorkbooks(wbooks);
        }
        adxUtils.ReleaseComObject(wbooks);
      }
    }

    /// <summary>
    /// Opens the file read-only, without updating links, ignoring the read-only recommendation and
    /// without adding it to the recent-files list, then passes each sheet to callback and releases
    /// the sheet afterwards. The workbook reference is released after enumeration, but the workbook
    /// is not closed here.
    /// </summary>
    internal static void EnumWorksheets(Workbooks books, string bookFileName, Action<_Worksheet> callback) {
      _Workbook wb = books.Open(bookFileName, false, true, Type.Missing, Type.Missing, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false, true);
      if (wb != null) {
        EnumWorksheets(wb, (_Worksheet sheet) => {
          callback(sheet);
          return true;
        });
        adxUtils.ReleaseComObject(wb);
      }
    }

    /// <summary>
    /// Collects sheet names in workbook order. With visibleOnly, hidden and very-hidden sheets are
    /// left out because only xlSheetVisible passes the test.
    /// </summary>
    internal static List<string> GetWorksheetNames(_Workbook wb, bool visibleOnly) {
      List<string> result = new List<string>();
      EnumWorksheets(wb, (_Worksheet sheet) => {
        if (!visibleOnly || (visibleOnly && (sheet.Visible == XlSheetVisibility.xlSheetVisible))) {
          result.Add(sheet.Name);
        }
        return true;
      });
      return result;
    }

    /// <summary>
    /// A workbook counts as visible when at least one of its windows is visible. No windows, or a
    /// null Windows collection, gives false. Each Window is released before the loop stops at the
    /// first visible one.
    /// </summary>
    internal static bool IsWorkbookVisible(_Workbook wb) {
      bool result = false;
      Windows windows = wb.Windows;
      if (windows != null) {
        if (windows.Count == 0) {
          adxUtils.ReleaseComObject(windows);
          return false;
        }
        for (int i = 1; i <= windows.Count; i++) {
          Window wnd = windows[i] as Window;
          if (wnd != null) {
            if (wnd.Visible) {
              result = true;
            }
            adxUtils.ReleaseComObject(wnd);
            if (result) {
              break;
            }
          }
        }
        adxUtils.ReleaseComObject(windows);
      }
      return result;
    }

    /// <summary>
    /// Deletes every worksheet except the first, since a workbook must keep at least one sheet. It
    /// always deletes index 2 because each deletion shifts later sheets down; with 4 sheets it
    /// deletes three times, each time removing the current second sheet. Alerts are suppressed and
    /// then restored in finally.
    /// </summary>
    internal static void DeleteAllWorkSheet(_Application xlApp, _Workbook wb) {
      bool displayAlerts = xlApp.DisplayAlerts;
      xlApp.DisplayAlerts = false;
      try {
        Sheets sheets = wb.Worksheets;
        if (sheets != null) {
          while (sheets.Count > 1) {
            Worksheet sheet = sheets[2] as Worksheet;
            if (sheet != null) {
              sheet.Delete();
              adxUtils.ReleaseComObject(sheet);
            }
          }
          adxUtils.ReleaseComObject(sheets);
        }
      }
      finally {
        xlApp.DisplayAlerts = displayAlerts;
      }
    }

    /// <summary>
    /// Drops top rows and left columns from the range by shrinking it and shifting it by the same
    /// amounts. Example: a 10x5 range with top=1 and left=1 becomes 9x4, offset by one row and one
    /// column. If an amount is at least the row or column count, the size falls back to count-1. An
    /// amount of 0 leaves that dimension's size and offset as they are.
    /// </summary>
    internal static Range GetResizeRange(Range range, int left, int top) {
      int dy = 0;
      int dx = 0;
      Range resizeRange = null;
      if (top != 0) {
        Range rangeRows = range.Rows;
        if (rangeRows != null) {
          dy = rangeRows.Count - top;
          if (rangeRows.Count <= top) {
            dy = rangeRows.Count - 1;
          }
          adxUtils.ReleaseComObject(rangeRows);
        }
      }
      if (left != 0) {
        Range rangeCols = range.Columns;
        if (rangeCols != null) {
          dx = rangeCols.Count - left;
          if (rangeCols.Count <= left) {
            dx = rangeCols.Count - 1;
          }
          adxUtils.ReleaseComObject(rangeCols);
        }
      }
      // Type.Missing keeps the current size in that dimension, so a computed 0 is never passed to
      // Resize.
      Range resRange = range.Resize[dy != 0 ? (object)dy : Type.Missing, dx != 0 ? (object)dx : Type.Missing];
      if (resRange != null) {
        resizeRange = resRange.Offset[top != 0 ? (object)top : Type.Missing, left != 0 ? (object)left : Type.Missing];
        adxUtils.ReleaseComObject(resRange);
      }
      return resizeRange;
    }

    /// <summary>
    /// Passes the range's workbook and worksheet to the callback and releases both afterwards.
    /// Nothing is called if either lookup yields null.
    /// </summary>
    internal static void GetWorkbook(Range range, Action<_Workbook, _Worksheet> callback) {
      if (range != null) {
        Worksheet wSheet = range.Worksheet;
        if (wSheet != null) {
          _Workbook workbook = wSheet.Parent as _Workbook;
          if (workbook != null) {
            if (callback != null) {
              callback(workbook, wSheet);
            }
            adxUtils.ReleaseComObject(workbook);
          }
          adxUtils.ReleaseComObject(wSheet);
        }
      }
    }

    /// <summary>
    /// Creates a new default workbook and returns it unreleased for the caller to own; returns null
    /// if the Workbooks collection is null.
    /// </summary>
    internal static _Workbook GetNewWorkbook(_Application xlApp) {
      _Workbook result = null;
      Workbooks workbooks = xlApp.Workbooks;
      if (workbooks != null) {
        result = workbooks.Add();
        adxUtils.ReleaseComObject(workbooks);
      }
      return result;
    }

    /// <summary>
    /// Reports the range's first row, first column, row count and column count in sheet
    /// coordinates. Example: for B3:E7 the callback receives (3, 2, 5, 4).
    /// </summary>
    internal static void GetMetric(Range range, Action<int, int, int, int> callback) {
      if (range != null) {
        Range cols = range.Columns;
        Range rows = range.Rows;
        callback(range.Row, range.Column, rows.Count, cols.Count);
        adxUtils.ReleaseComObject(rows);
        adxUtils.ReleaseComObject(cols);
      }
    }

    /// <summary>
    /// Holds per-row and per-column byte masks indexed by sheet row and column number. An entry
    /// equal to 127 marks that row or column as visible; any other value marks it hidden.
    /// </summary>
    public class RangeMask {
      /// <summary>
      /// Sized rowsCount x 1 with lower bounds (first sheet row, 1), so v_rows[r, 1] is the flag
      /// for sheet row r.
      /// </summary>
      private byte[,] v_rows;
      /// <summary>
      /// Sized 1 x colsCount with lower bounds (1, first sheet column), so v_columns[1, c] is the
      /// flag for sheet column c.
      /// </summary>
      private byte[,] v_columns;
      /// <summary>
      /// Lower bound of the row mask, which is the sheet row of the range's first row.
      /// </summary>
      public int StartRow {
        get { return v_rows.GetLowerBound(0); }
      }
      /// <summary>
      /// Lower bound of the column mask, which is the sheet column of the range's first column.
      /// </summary>
      public int StartColumn {
        get { return v_columns.GetLowerBound(1); }
      }
      /// <summary>
      /// Must equal the flag GetVisibleCells writes into the masks; both use 127.
      /// </summary>
      private byte flag = 127;
      internal RangeMask(byte[,] rows, byte[,] columns) {
        v_rows = rows;
        v_columns = columns;
      }
      /// <summary>
      /// Returns the sheet row number of the first visible row after skipping skipRows rows from
      /// the start of the mask, or 0 when none is found. Example: a mask starting at row 5, with
      /// rows 5 and 6 hidden and row 7 visible, and skipRows 1 starts at row 6 and returns 7.
      /// </summary>
      public int GetFirstVisibleRow(int skipRows) {
        int firstRow = 0;
        if (v_rows != null) {
          int lb = v_rows.GetLowerBound(0);
          int ub = lb + v_rows.GetLength(0);
          for (int row = lb + skipRows; row < ub; row++) {
            if (v_rows[row, 1] == flag) {
              firstRow = row;
              break;
            }
          }
        }
        return firstRow;
      }
      /// <summary>
      /// col is a sheet column number, not an index within the range. Without a column mask, every
      /// column counts as visible.
      /// </summary>
      public bool IsColumnVisible(int col) {
        if (v_columns == null) {
          return true;
        }
        return v_columns[1, col] == flag;
      }
    }

    /// <summary>
    /// Finds which rows and columns of the range are visible and calls action with the range to
    /// read, a RangeMask, and the visible row and column counts. On a protected sheet it skips the
    /// visible-cells lookup and marks every row and column visible. A single cell is taken as
    /// visible; otherwise the areas of the visible cells are merged into the masks.
    /// </summary>
    internal static void GetVisibleCells(Range range, Action<Range, RangeMask, int, int> action) {
      byte[,] v_rows = null;
      byte[,] v_columns = null;
      bool isProtected = IsProtectedSheet(range);
      byte flag = 127;

      // GetMetric allocates both masks with lower bounds at the range's first row and column, so
      // they can be indexed directly by sheet coordinates.
      GetMetric(range, (row, col, rowsCount, colsCount) => {
        v_rows = Array.CreateInstance(typeof(byte), new int[2] { rowsCount, 1 }, new int[2] { row, 1 }) as byte[,];
        v_columns = Array.CreateInstance(typeof(byte), new int[2] { 1, colsCount }, new int[2] { 1, col }) as byte[,];
        if (isProtected) {
          for (int r = row; r < (row + rowsCount); r++) {
            v_rows[r, 1] = flag;
          }
          for (int c = col; c < (col + colsCount); c++) {
            v_columns[1, c] = flag;
          }
        }
      });

      if (isProtected) {
        if (action != null) {
          // On this path the counts are the full range dimensions.
          action(range, new RangeMask(v_rows, v_columns), v_rows.GetLength(0), v_columns.GetLength(1));
        }
      }
      else if (IsSingleCell(range)) {
        // For a single cell only the first entry of each mask is set, and the counts passed are 1
        // and 1.
        v_rows[v_rows.GetLowerBound(0), 1] = flag;
        v_columns[1, v_columns.GetLowerBound(1)] = flag;
        if (action != null) {
          action(range, new RangeMask(v_rows, v_columns), 1, 1);
        }
      }
      else {
        // On the filtered path the action receives the visible-cells range, not the original
        // range. If the sheet lookup fails, visibleCells is null and the action is never called.
        Range visibleCells = ExcelHelper.GetSpecialCells(range, XlCellType.xlCellTypeVisible);
        if (visibleCells != null) {
          int columnsCount = 0;
          int rowsCount = 0;
          Areas areas = visibleCells.Areas;
          if (areas != null) {
            for (int i = 1; i <= areas.Count; i++) {
              Range area = areas[i];
              if (area != null) {
                // Areas can share rows or columns, so a row or column is counted only the first
                // time it is flagged. Example: areas A2:B4 and D2:E4 give rowsCount 3 (rows 2 to 4
                // once) and columnsCount 4 (A, B, D, E).
                GetMetric(area, (row, col, rc, cc) => {
                  for (int r = row; r < (row + rc); r++) {
                    if (v_rows[r, 1] != flag) {
                      rowsCount++;
                    }
                    v_rows[r, 1] = flag;
                  }
                  for (int c = col; c < (col + cc); c++) {
                    if (v_columns[1, c] != flag) {
                      columnsCount++;
                    }
                    v_columns[1, c] = flag;
                  }
                });
                adxUtils.ReleaseComObject(area);
              }
            }
            adxUtils.ReleaseComObject(areas);
          }
          if (action != null) {
            // visibleCells is released once the action returns, so the action must not keep it.
            action(visibleCells, new RangeMask(v_rows, v_columns), rowsCount, columnsCount);
          }
          adxUtils.ReleaseComObject(visibleCells);
        }
      }
    }

    /// <summary>
    /// True for a range of at most one cell; false for a null range.
    /// </summary>
    internal static bool IsSingleCell(Range range) {
      bool result = false;
      if (range != null) {
        Range cells = range.Cells;
        if (cells != null) {
          result = (cells.Count <= 1);
          adxUtils.ReleaseComObject(cells);
        }
      }
      return result;
    }

    /// <summary>
    /// Reads ProtectContents, so a sheet protected only for objects or scenarios reads as
    /// unprotected.
    /// </summary>
    internal static bool IsProtectedSheet(Range range) {
      bool result = false;
      if (range != null) {
        Worksheet sheet = range.Worksheet;
        if (sheet != null) {
          result = sheet.ProtectContents;
          adxUtils.ReleaseComObject(sheet);
        }
      }
      return result;
    }

    /// <summary>
    /// headerRows receives the range's ListHeaderRows, raised to 1 when Excel reports none. The
    /// returned range is that many rows tall at the top of range, with the same width, so a range
    /// without a detected header still yields a one-row header.
    /// </summary>
    internal static Range GetHeaderRange(Range range, ref int headerRows) {
      headerRows = range.ListHeaderRows;
      if (headerRows <= 0) {
        headerRows = 1;
      }
      return range.Resize[headerRows, Type.Missing];
    }

    /// <summary>
    /// Returns the single row directly below the header rows. It is null when headerRows is not
    /// positive or the range has no rows beyond the header. Example: a 10-row range with 2 header
    /// rows gives its third row.
    /// </summary>
    internal static Range GetFirstDataRow(Range range, int headerRows) {
      Range rangeFirst = null;
      if (headerRows > 0) {
        Range rangeTmp = range.Rows;
        if (rangeTmp != null) {
          if (rangeTmp.Count > headerRows) {
            Range resRange = range.Resize[1, Type.Missing];
            if (resRange != null) {
              rangeFirst = resRange.Offset[headerRows, Type.Missing];
              adxUtils.ReleaseComObject(resRange);
            }
          }
          adxUtils.ReleaseComObject(rangeTmp);
        }
      }
      return rangeFirst;
    }

    /// <summary>
    /// Returns everything below the header rows at full width: with 10 rows and 2 header rows it is
    /// the 8-row block starting at the third row. It is null in the same cases as GetFirstDataRow.
    /// </summary>
    internal static Range GetDataRange(Range range, int headerRows) {
      Range dataRange = null;
      if (headerRows > 0) {
        Range rangeTmp = range.Rows;
        if (rangeTmp != null) {
          if (rangeTmp.Count > headerRows) {
            Range resRange = range.Resize[rangeTmp.Count - headerRows, Type.Missing];
            if (resRange != null) {
              dataRange = resRange.Offset[headerRows, Type.Missing];
              adxUtils.ReleaseComObject(resRange);
            }
          }
          adxUtils.ReleaseComObject(rangeTmp);
        }
      }
      return dataRange;
    }

    /// <summary>
    /// row is 1-based within the range; values outside 1 through the row count give null.
    /// </summary>
    internal static Range GetRow(Range range, int row) {
      Range rangeRow = null;
      if ((range != null) && (row > 0)) {
        Range rangeRows = range.Rows;
        if (rangeRows != null) {
          if (row <= rangeRows.Count) {
            rangeRow = range.Rows[row, Type.Missing] as Range;
          }
          adxUtils.ReleaseComObject(rangeRows);
        }
      }
      return rangeRow;
    }

    /// <summary>
    /// Builds the rectangle between two cells given by 1-based positions relative to range.
    /// Example: (2, 1, 5, 3) on a range starting at B2 gives B3:D6.
    /// </summary>
    internal static Range GetNestedRange(Range range, int row1, int col1, int row2, int col2) {
      Range newRange = null;
      Range rangeFirst = range.Cells[row1, col1] as Range;
      Range rangeLast = range.Cells[row2, col2] as Range;
      if ((rangeFirst != null) && (rangeLast != null)) {
        newRange = range.Range[rangeFirst, rangeLast];
      }
      if (rangeFirst != null) {
        adxUtils.ReleaseComObject(rangeFirst);
      }
      if (rangeLast != null) {
        adxUtils.ReleaseComObject(rangeLast);
      }
      return newRange;
    }

    /// <summary>
    /// The sheet is released in finally even if the callback throws. When the active sheet is a
    /// chart sheet it is not a _Worksheet, so the callback is skipped.
    /// </summary>
    internal static void GetActiveSheet(_Workbook wb, Action<_Worksheet> callback) {
      if (wb != null) {
        _Worksheet wSheet = wb.ActiveSheet as _Worksheet;
        if (wSheet != null) {
          try {
            if (callback != null) {
              callback(wSheet);
            }
          }
          finally {
            adxUtils.ReleaseComObject(wSheet);
          }
        }
      }
    }

    /// <summary>
    /// Same as the workbook overload, but reads the application's active sheet.
    /// </summary>
    internal static void GetActiveSheet(_Application xlApp, Action<_Worksheet> callback) {
      if (xlApp != null) {
        _Worksheet wSheet = xlApp.ActiveSheet as _Worksheet;
        if (wSheet != null) {
          try {
            if (callback != null) {
              callback(wSheet);
            }
          }
          finally {
            adxUtils.ReleaseComObject(wSheet);
          }
        }
      }
    }

    /// <summary>
    /// The callback is not called when no workbook is active; the workbook is released after it
    /// returns.
    /// </summary>
    internal static void GetActiveWorkbook(_Application xlApp, Action<_Workbook> callBack) {
      if (xlApp != null) {
        _Workbook wBook = xlApp.ActiveWorkbook;
        if (wBook != null) {
          if (callBack != null) {
            callBack(wBook);
          }
          adxUtils.ReleaseComObject(wBook);
        }
      }
    }

    /// <summary>
    /// Visits the columns of range from left to right with 1-based indices. The release check runs
    /// before the cancel check, so the column that stops the loop is still released unless the
    /// action cleared release.
    /// </summary>
    internal static void EnumColumns(Range range, GetColumnAction action) {
      if (range == null) {
        return;
      }
      Range columns = range.Columns;
      if (columns != null) {
        for (int i = 1; i <= columns.Count; i++) {
          Range column = columns[i, Type.Missing] as Range;
          if (column != null) {
            bool release = true;
            bool cancel = action(column, i, ref release);
            if (release) {
              adxUtils.ReleaseComObject(column);
            }
            if (cancel) {
              break;
            }
          }
        }
        adxUtils.ReleaseComObject(columns);
      }
    }

    /// <summary>
    /// Uses the cell at row, which defaults to 1, of a single-column range as the column's name and
    /// passes its value through GetCellValue.
    /// </summary>
    internal static string GetColumnName(Range column, int row = 1) {
      string columnName = string.Empty;
      Range cell = column.Cells[row, 1] as Range;
      if (cell != null) {
        columnName = GetCellValue(CellValue.GetValue(cell));
        adxUtils.ReleaseComObject(cell);
      }
      return columnName;
    }

    /// <summary>
    /// Turns a cell value into a one-line string: line feeds become spaces and the ends are
    /// trimmed, so "Unit\nPrice " gives "Unit Price". Null gives an empty string.
    /// </summary>
    internal static string GetCellValue(object value) {
      if (value != null) {
        return value.ToString().Replace("\n", " ").Trim();
      }
      return string.Empty;
    }

    /// <summary>
    /// Activates the range's workbook and sheet, then selects either the range itself or, when
    /// useHeader or useLeftColumn is set, what remains after GetResizeRange drops the first row,
    /// the first column or both.
    /// </summary>
    internal static void ActivateRange(Range selection, bool useHeader, bool useLeftColumn) {
      if (selection != null) {
        GetWorkbook(selection, delegate(_Workbook book, _Worksheet sheet) {
          book.Activate();
          sheet.Activate();
        });
        if (useHeader | useLeftColumn) {
          int dx = useLeftColumn ? 1 : 0;
          int dy = useHeader ? 1 : 0;
          Range rangeEx = GetResizeRange(selection, dx, dy);
          if (rangeEx != null) {
            adxRangeUtils.RangeSelect(rangeEx);
            adxUtils.ReleaseComObject(rangeEx);
          }
          return;
        }
        adxRangeUtils.RangeSelect(selection);
      }
    }

    /// <summary>
    /// Returns an already open workbook whose FullName matches fileName, ignoring case. Otherwise
    /// it opens the file with the same read-only options as the Workbooks overload of
    /// EnumWorksheets. Errors from the lookup or the open go to getError and produce null.
    /// </summary>
    internal static _Workbook OpenWorkbook(_Application xlApp, string fileName, Action<string> getError = null) {
      _Workbook wb = null;
      Workbooks workbooks = xlApp.Workbooks;
      if (workbooks != null) {
        try {
          for (int i = 1; i <= workbooks.Count; i++) {
            Workbook book = null;
            bool freeComObject = true;
            try {
              book = workbooks[i];
              if (book == null) {
                continue;
              }
              if (book.FullName.ToLower() == fileName.ToLower()) {
                // The matching workbook is returned to the caller, so the finally block must skip
                // releasing it. Workbooks is released here because returning bypasses the release
                // after the catch.
                freeComObject = false;
                adxUtils.ReleaseComObject(workbooks);
                return book;
              }
            }
            finally {
              if ((book != null) && freeComObject) {
                adxUtils.ReleaseComObject(book);
                book = null;
              }
            }
          }
          wb = workbooks.Open(fileName, false, true, Type.Missing, Type.Missing, Type.Missing, true, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, false, true);
        } catch(Exception ex) {
          if (getError != null) {
            getError(ex.Message);
          }
        }
        adxUtils.ReleaseComObject(workbooks);
      }
      return wb;
    }

    /// <summary>
    /// Returns the range's absolute local-language address in the application's current reference
    /// style. Unless full is set, the workbook and sheet prefix up to the last '!' is removed, so
    /// "[Book1]Sheet1!$A$1:$C$4" becomes "$A$1:$C$4". A null range gives an empty string.
    /// </summary>
    internal static string GetAddressLocal(
      _Application xlApp,
      Range range,
      bool full = false) {

      if (range == null) {
        return string.Empty;
      }

      string address = range.get_AddressLocal(true, true, xlApp.ReferenceStyle, true);
      if (!full) {
        int start = address.LastIndexOf('!');
        if (start > 0) {
          address = address.Remove(0, start + 1);
        }
      }

      return address;
    }

    /// <summary>
    /// Reports whether a filter is currently applied. The table's AutoFilter is checked when the
    /// range lies in a table; otherwise the sheet's AutoFilter is checked. FilterMode is read
    /// through GetPropertyA, and a result that is not a bool counts as false. With checkIntersect,
    /// the result is also false when range does not overlap the filter's range.
    /// </summary>
    internal static bool CheckActiveFilter(_Application xlApp, Range range, bool checkIntersect) {
      bool result = false;
      ListObject table = range.ListObject;
      if (table != null) {
        AutoFilter filter = table.GetPropertyA("AutoFilter", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty) as AutoFilter;
        if (filter != null) {
          bool? f = filter.GetPropertyA("FilterMode", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty) as bool?;
          result = f != null ? f.Value : false;
          if (result && checkIntersect) {
            Range r = xlApp.Intersect(range, filter.Range);
            if (r != null) {
              adxUtils.ReleaseComObject(r);
            } else {
              result = false;
            }
          }
          adxUtils.ReleaseComObject(filter);
        }
        adxUtils.ReleaseComObject(table);
      } else {
        Worksheet sheet = range.Worksheet;
        if (sheet != null) {
          AutoFilter filter = sheet.AutoFilter;
          if (filter != null) {
            bool? f = filter.GetPropertyA("FilterMode", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty) as bool?;
            result = f != null ? f.Value : false;
            if (result && checkIntersect) {
              Range r = xlApp.Intersect(range, filter.Range);
              if (r != null) {
                adxUtils.ReleaseComObject(r);
              } else {
                result = false;
              }
            }
            adxUtils.ReleaseComObject(filter);
          }
          adxUtils.ReleaseComObject(sheet);
        }
      }
      return result;
    }

    /// <summary>
    /// Copies srcRange to dstRange according to copyOption.DataCopyMode. PasteAll pastes
    /// everything, or only formulas and number formats when formats are not wanted. PasteValues
    /// pastes values with number formats, then formats if requested. PasteLinks either pastes links
    /// for a filtered range or writes one link formula into the whole destination.
    /// </summary>
    internal static void CopyRange(Range srcRange, Range dstRange, CopyRangeOption copyOption) {
      switch (copyOption.DataCopyMode) {
        case CopyPasteMode.PasteAll:
          XlPasteType pt = XlPasteType.xlPasteAll;
          if (!copyOption.CopyFormats) {
            pt = XlPasteType.xlPasteFormulasAndNumberFormats;
          }
          srcRange.Copy();
          dstRange.PasteSpecial(pt, XlPasteSpecialOperation.xlPasteSpecialOperationNone,
            Missing.Value, Missing.Value);

          break;
        case CopyPasteMode.PasteValues:
          srcRange.Copy();
          dstRange.PasteSpecial(XlPasteType.xlPasteValuesAndNumberFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone,
            false, false);
          if (copyOption.CopyFormats) {
            dstRange.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone,
              false, false);
          }
          break;
        case CopyPasteMode.PasteLinks:
          // Worksheet.Paste with Link true pastes into the current selection, which is why
          // dstRange is selected first.
          if (copyOption.IsFilteredRange) {
            srcRange.Copy();
            Worksheet wsDst = dstRange.Worksheet as Worksheet;
            adxRangeUtils.RangeSelect(dstRange);
            wsDst.Paste(Type.Missing, true);
            adxUtils.ReleaseComObject(wsDst);
          }  else {
            // One relative R1C1 formula written to the whole destination makes each cell link to
            // the source cell at the same offset, so a 3x2 destination links to the matching 3x2
            // source block. With absoluteLink, every destination cell points at the source's
            // top-left cell.
            string formula = GetRelativeLinkFormulaR1C1(srcRange, dstRange, copyOption.AbsoluteLink);
            adxRangeUtils.set_FormulaR1C1(dstRange, formula);
          }
          if (copyOption.CopyFormats) {
            srcRange.Copy();
            dstRange.PasteSpecial(XlPasteType.xlPasteFormats, XlPasteSpecialOperation.xlPasteSpecialOperationNone,
              false, false);
          }
          break;
      }
    }

    /// <summary>
    /// Only the top-left cells of both ranges are used to build the "=" link formula. Both
    /// temporary cell objects are released in finally even if building the address throws.
    /// </summary>
    internal static string GetRelativeLinkFormulaR1C1(Range srcRange, Range destRange, bool absoluteLink = false) {
      Range dest11 = null;
      Range src11 = null;
      try {
        dest11 = destRange.Cells[1, 1] as Range;
        src11 = srcRange.Cells[1, 1] as Range;
        return string.Format("={0}",
          adxRangeUtils.AddressR1C1(src11, absoluteLink, absoluteLink, true, dest11));
      }
      finally {
        adxUtils.ReleaseComObject(src11); src11 = null;
        adxUtils.ReleaseComObject(dest11); dest11 = null;
      }
    }

    /// <summary>
    /// Returns the external address up to and including '!', such as "[Book1]Sheet1!", or an empty
    /// string when no '!' appears after the first character.
    /// </summary>
    internal static string GetSheetAddress(Range range) {
      string address = range.get_Address(Type.Missing, Type.Missing, XlReferenceStyle.xlR1C1, true);
      int pos = address.IndexOf('!');
      if (pos <= 0)
        return string.Empty;
      return address.Substring(0, pos + 1);
    }

    /// <summary>
    /// Passes the sheet's last cell as found by xlCellTypeLastCell to getLastCell, then releases
    /// it. Unlike GetSpecialCells, this method does not catch exceptions.
    /// </summary>
    internal static void FindLastCell(Range range, Action<Range> getLastCell) {
      Range endCell = range.SpecialCells(XlCellType.xlCellTypeLastCell);
      if (endCell != null) {
        if (getLastCell != null) {
          getLastCell(endCell);
        }
        adxUtils.ReleaseComObject(endCell);
      }
    }

    /// <summary>
    /// Selects the range without activating its workbook.
    /// </summary>
    internal static void RangeSelect(Range range) {
      RangeSelect(range, false);
    }

    /// <summary>
    /// Activates the range's sheet, optionally after activating its workbook, before calling
    /// Select, because Excel selects only on the active sheet. Both helper objects are released in
    /// finally.
    /// </summary>
    internal static void RangeSelect(Range range, bool workbookActivate) {
      _Worksheet shWorksheet = null;
      _Workbook wkbWorkbook = null;
      try {
        shWorksheet = range.Worksheet as _Worksheet;
        if (workbookActivate) {
          wkbWorkbook = shWorksheet.Parent as _Workbook;
          if (wkbWorkbook != null) { 
            wkbWorkbook.Activate();
          }  
        }
        shWorksheet.Activate();
        range.Select();
      }
      finally {
        if (shWorksheet != null) {
          adxUtils.ReleaseComObject(shWorksheet);
        }
        if (wkbWorkbook != null) {
          adxUtils.ReleaseComObject(wkbWorkbook);
        }
      }
    }
  }

}
