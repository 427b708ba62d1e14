/*
 * Keeps a destination block in Excel that grows from an anchor cell as source ranges are copied
 * into it. CopyRows places each source's visible cells either below the rows already filled or to
 * the right of the columns already filled. CopyByColumns matches each visible source column by
 * header name against a checked list, and that list's order fixes the destination column. The
 * shared row and column counts are raised by these copies and by AddEmptyRow and AddEmptyColumn;
 * GetRange and SelectRange resize the anchor by them. Limit checks compare sizes with the
 * version-dependent sheet maximum, and Dispose releases the anchor references.
 */
using System;
using System.Collections.Generic;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.XLConsolidate.Localization;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XLConsolidate.Classes;
using System.Runtime.InteropServices;


namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// This class provides methods to operate with destination range of consolidate task
    /// </summary>
    [ComVisible(false)]
    internal sealed class DestRange
    {
        /// <summary>
        /// Rows filled so far, counted from the anchor; zero until something is copied.
        /// CopyByColumns treats it as a sheet row position instead, so a header row sits at the
        /// anchor row.
        /// </summary>
        private int rangeRowsCount;
        private int rangeColumnsCount;
        /// <summary>
        /// Anchor that GetRange and CopyRows resize from; the constructor sets it to the same Range
        /// as topLeftCell.
        /// </summary>
        private Range baseTopLeftCell;
        /// <summary>
        /// Anchor whose row and column CopyByColumns uses for header placement and for column
        /// offsets.
        /// </summary>
        private Range topLeftCell;

        #region Properties

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes an instance of DestRange class
        /// </summary>
        /// <param name="topLeft">Left top cell of destination range</param>
        internal DestRange(Range topLeft)
        {
            topLeftCell = topLeft;
            baseTopLeftCell = topLeft;
            rangeRowsCount = 0;
            rangeColumnsCount = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases all fields of class
        /// </summary>
        public void Dispose()
        {
            if (topLeftCell != null)
                adxUtils.ReleaseComObject(topLeftCell);
            if (baseTopLeftCell != null)
                adxUtils.ReleaseComObject(baseTopLeftCell);
        }

        /// <summary>
        /// Builds the range resizing the destination range for topleft cell referring this range
        /// </summary>
        /// <returns>Full Consolidate destination range</returns>
        internal Range GetRange()
        {
            // Zero counts are clamped to 1, so an empty destination gives just the anchor cell;
            // counts of 5 rows and 3 columns give a 5x3 block. The caller must release the
            // returned Range.
            return baseTopLeftCell.Resize[rangeRowsCount > 0 ? rangeRowsCount : 1, rangeColumnsCount > 0 ? rangeColumnsCount : 1];
        }

        internal void SelectRange()
        {
            // The range is selected and released at once, so nothing keeps it afterwards.
            Range rng = GetRange();
            if (rng != null)
            {
                ExcelHelper.RangeSelect(rng);
                adxUtils.ReleaseComObject(rng);
                rng = null;
            }
        }

        /// <summary>
        /// Copies data from source range to the destination. The new rows will be inserted in the end of existing range.
        /// </summary>
        /// <param name="sourceRange">Source range for consolidation</param>
        /// <param name="copyOption">Copy settings</param>
        internal void CopyRows(Range sourceRange, CopyRangeOption copyOption)
        {
            // The callback receives the visible part of the source and its size, so hidden rows
            // and columns are not copied.
            ExcelHelper.GetVisibleCells(sourceRange, delegate(Range visibleSourceRange, ExcelHelper.RangeMask mask, int visibleRowsCount, int visibleColumnsCount)
            {
                if (visibleSourceRange != null)
                {
                    bool sideBySideCopy = copyOption.SideBySideCopy;
                    // Stacked mode starts the new block below the rows used so far, and
                    // side-by-side mode to the right of them. For example, after 10 stacked rows
                    // the next block starts at row offset 10.
                    int offsetRows = sideBySideCopy ? 0 : rangeRowsCount;
                    int offsetColumns = sideBySideCopy ? rangeColumnsCount : 0;

                    Range rangeTo = null;
                    try
                    {
                        try
                        {
                            // Any failure while resizing or offsetting the target is logged and
                            // raised as the exceeds-limit exception.
                            Range rsRange = baseTopLeftCell.Resize[visibleRowsCount, visibleColumnsCount];
                            rangeTo = rsRange.RangeOffset(offsetRows, offsetColumns);
                            adxUtils.ReleaseComObject(rsRange);
                        }
                        catch (Exception e)
                        {
                            AddinManager.Logger.AddException("ExcelHelper.GetVisibleCells()", e);
                            throw new EAdxExcelAddinExceedsTheLimitException(messages.msgExceptionExceedsTheLimit);
                        }
                        ExcelHelper.CopyRange(visibleSourceRange, rangeTo, copyOption);
                        bool found = false;
                        // When a last cell is found, the size is taken from its row and column,
                        // counted from the base cell, not from the count added here.
                        ExcelHelper.FindLastCell(rangeTo, delegate(Range lastCell)
                        {
                            found = true;
                            rangeRowsCount = lastCell.Row - baseTopLeftCell.Row + 1;
                            rangeColumnsCount = lastCell.Column - baseTopLeftCell.Column + 1;
                        });
                        // When no last cell is found, the size grows by the copied block along the
                        // copy direction, and across it becomes the largest block seen so far.
                        if (!found)
                        {
                            // Stacked: 10x3 filled plus a 5x4 block gives 15x4. Side by side: 10x3
                            // plus 5x4 gives 10x7.
                            rangeRowsCount = sideBySideCopy ? Math.Max(rangeRowsCount, visibleRowsCount) : rangeRowsCount + visibleRowsCount;
                            rangeColumnsCount = sideBySideCopy ? rangeColumnsCount + visibleColumnsCount : Math.Max(rangeColumnsCount, visibleColumnsCount);
                        }
                    }
                    finally
                    {
                        // Runs even when the copy throws, so the target reference is released on
                        // every path.
                        adxUtils.ReleaseComObject(rangeTo);
                        rangeTo = null;
                    }
                }
            });
         }

        internal void CopyByColumns(Range sourceRange, CopyRangeOption copyOption, List<ColumnInfo> checkedColumns, ProgressValueArgs e)
        {
            // Columns to the left of the anchor count as already used. With the anchor in column C
            // (3) and 5 source columns, the check is 5 + 2 against the maximum.
            if (IsExceedsLimitColumns(sourceRange, topLeftCell.Column - 1))
                throw new EAdxExcelAddinExceedsTheLimitException(messages.msgExceptionExceedsTheLimit);

            // At least one header row is assumed. The header cell is read from the last header
            // row, and the data starts below it.
            int headerRows = sourceRange.ListHeaderRows;
            if (headerRows <= 0)
                headerRows = 1;
            if (rangeRowsCount < 1)
                rangeRowsCount = topLeftCell.Row;
            int updatedRows = 0;
            List<string> usedColumnNames = new List<string>();
            ExcelHelper.EnumColumns(sourceRange, delegate(Range column, int index, ref bool release)
            {
                // Returning true stops the column enumeration on cancel; returning false goes on
                // to the next column.
                if (e.Cancel)
                    return true;

                // A null Hidden value is treated as visible.
                if ((column.Hidden == null ? false : (bool)column.Hidden))
                    return false;

                string colName = ExcelHelper.GetColumnName(column, 1);
                // A column without a header gets a name built from its sheet address, "C" and its
                // column number.
                if (string.IsNullOrEmpty(colName))
                    colName = string.Concat(ExcelHelper.GetSheetAddress(column), "C", column.Column.ToString());

                string origName = colName;
                // A repeated name gets a numbered suffix, so the second "Amount" becomes "Amount
                // (1)" and the third "Amount (2)". The checked list must use the same names to
                // match.
                if (usedColumnNames.Contains(colName))
                {
                    int suffixNumber = 1;
                    while (usedColumnNames.Contains(colName))
                    {
                        colName = string.Format("{0} ({1})", origName, suffixNumber);
                        suffixNumber++;
                    }
                }
                usedColumnNames.Add(colName);

                // The match ignores case, and the match's position in checkedColumns decides the
                // destination column. Index 2 with the anchor in column B (2) writes to column D
                // (4).
                int name_index = checkedColumns.FindIndex(c => string.Compare(c.ColumnName, colName, true) == 0);
                if (name_index >= 0)
                {
                    Worksheet destSheet = topLeftCell.Worksheet;
                    {
                        Range rangeFrom = column.Cells[headerRows, 1] as Range;

                        Range rangeTo = destSheet.Cells[topLeftCell.Row, topLeftCell.Column + name_index] as Range;
                        string oldValue = ExcelHelper.GetCellValue(CellValue.GetValue(rangeTo));
                        // The header is copied unless the target already holds exactly the same
                        // text. This comparison is case-sensitive, unlike the matching above.
                        if ((oldValue ?? String.Empty) == String.Empty || oldValue != colName)
                            ExcelHelper.CopyRange(rangeFrom, rangeTo, copyOption);

                        adxUtils.ReleaseComObject(rangeFrom);
                        adxUtils.ReleaseComObject(rangeTo);

                        Range rngData = ExcelHelper.GetDataRange(column, headerRows);
                        if (rngData != null)
                        {
                            ExcelHelper.GetVisibleCells(rngData, delegate(Range visibleRange, ExcelHelper.RangeMask mask, int visibleRows, int visibleCols)
                            {
                                if (visibleRows > 0)
                                {
                                    int column_name_index = topLeftCell.Column + name_index;
                                    // With the anchor at row 3, one header row and rangeRowsCount
                                    // set to 3, startRow is 3. The data then goes to rows 4
                                    // through 3 + visibleRows.
                                    int startRow = headerRows - 1 + rangeRowsCount;
                                    int endRow = startRow + visibleRows;
                                    if (IsExceedsLimitRows(visibleRange, startRow))
                                        throw new EAdxExcelAddinExceedsTheLimitException(messages.msgExceptionExceedsTheLimit);

                                    rangeTo = ExcelHelper.GetNestedRange(destSheet.Cells, startRow + 1, column_name_index, endRow, column_name_index);
                                    ExcelHelper.CopyRange(visibleRange, rangeTo, copyOption);
                                    rangeTo.ColumnWidth = column.ColumnWidth;
                                    adxUtils.ReleaseComObject(rangeTo);
                                    
                                    // Keeps the tallest visible column from this source, so every
                                    // column of it moves the row count by the same amount at the
                                    // end.
                                    if (updatedRows < visibleRows)
                                        updatedRows = visibleRows;
                                    // Setting CutCopyMode to 0 leaves copy mode after each paste.
                                    adxExcelUtils.Application.excelApp.CutCopyMode = 0;
                                }
                            });
                            adxUtils.ReleaseComObject(rngData);
                        }
                        if (destSheet != null)
                            adxUtils.ReleaseComObject(destSheet);
                        
                        adxExcelUtils.Application.excelApp.CutCopyMode = 0;
                    }
                }
                return false;
            });

            // The row count moves once per source by its tallest column. The column count is never
            // less than the number of checked columns.
            rangeRowsCount += updatedRows;
            if (rangeColumnsCount < checkedColumns.Count)
                rangeColumnsCount = checkedColumns.Count;
        }

        #region Limits
        internal bool IsExceedsLimitRows(Range rng, int countRows)
        {
            bool res = false;
            Range rows = rng.Rows;
            if (rows == null) return res;
            try
            {
                // The row maximum is 1048576 for Excel 2007 and later, and 16384 for older
                // versions. The check fails when the rows already used plus the rows of rng exceed
                // it.
                int maxRowsCount = 1048576;
                int count = rows.Count;
                if (adxExcelUtils.Application.appVersion < ExcelVersion.excl2007)
                    maxRowsCount = 16384;
                if (countRows + count > maxRowsCount)
                    res = true;
            }
            finally
            {
                adxUtils.ReleaseComObject(rows);
            }
            return res;
        }

        internal bool IsExceedsLimitColumns(Range rng, int countColumns)
        {
            bool res = false;
            Range columns = rng.Columns;
            if (columns == null) return res;
            try
            {
                // The column maximum is 16384 for Excel 2007 and later, and 256 for older
                // versions.
                int maxColumnsCount = 16384;
                if (adxExcelUtils.Application.appVersion < ExcelVersion.excl2007)
                    maxColumnsCount = 256;
                if (columns.Count + countColumns > maxColumnsCount)
                    res = true;
            }
            finally
            {
                adxUtils.ReleaseComObject(columns);
            }
            return res;
        }
        /// <summary>
        /// Maps the copy options to a paste type. Only PasteAll depends on CopyFormats: it includes
        /// formats when CopyFormats is set, and only formulas and number formats when it is not.
        /// Links always map to values, and any other mode falls back to xlPasteAll.
        /// </summary>
        internal XlPasteType GetPasteType(CopyRangeOption copyOptions)
        {
            if (copyOptions.CopyFormats)
            {
                switch (copyOptions.DataCopyMode)
                {
                    case CopyPasteMode.PasteAll:
                        return XlPasteType.xlPasteAll;
                    case CopyPasteMode.PasteValues:
                        return XlPasteType.xlPasteValuesAndNumberFormats;
                    case CopyPasteMode.PasteLinks:
                        return XlPasteType.xlPasteValues;
                }
            }
            else
            {
                switch (copyOptions.DataCopyMode)
                {
                    case CopyPasteMode.PasteAll:
                        return XlPasteType.xlPasteFormulasAndNumberFormats;
                    case CopyPasteMode.PasteValues:
                        return XlPasteType.xlPasteValuesAndNumberFormats;
                    case CopyPasteMode.PasteLinks:
                        return XlPasteType.xlPasteValues;
                }
            }
            return XlPasteType.xlPasteAll;
        }
        #endregion Limits
        /// <summary>
        /// Adds an row to destination range
        /// </summary>
        internal void AddEmptyRow()
        {
            // A counted but empty row makes the next stacked copy start one row lower, and
            // GetRange includes that row.
            rangeRowsCount++;
        }

        /// <summary>
        /// Adds an column to destination range
        /// </summary>
        internal void AddEmptyColumn()
        {
            // A counted but empty column makes the next side-by-side copy start one column further
            // right.
            rangeColumnsCount++;
        }

        #endregion
    }
}
