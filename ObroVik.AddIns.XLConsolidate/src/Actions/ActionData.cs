/*
 * Holds the source and destination workbooks for one run and groups the source columns by header
 * name. PrepareColumnsAndMarkNotValidSheet walks each sheet's RangeColumns and merges same-named
 * columns from all sheets into CombineWizardColumns. Any sheet with an unnamed column is flagged
 * invalid. PrepareColumnsFromHeaderData builds a separate name count from HeaderData and leaves
 * CombineWizardColumns untouched.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XLConsolidate.Actions
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class ActionData
    {
        public readonly List<SourceBook> SourceBooks;
        public readonly List<DestBook> DestBooks;
        /// <summary>
        /// Keyed by the exact column name with the default comparer, so names that differ only in
        /// case become separate entries. It is replaced with a new dictionary on each
        /// PrepareColumnsAndMarkNotValidSheet call.
        /// </summary>
        public Dictionary<string, ColumnsInfo> CombineWizardColumns = new Dictionary<string, ColumnsInfo>();

        public ActionData()
        {
            SourceBooks = new List<SourceBook>();
            DestBooks = new List<DestBook>();
        }

        /// <summary>
        /// Empties both book lists but leaves CombineWizardColumns as it was.
        /// </summary>
        public void Clear()
        {
            SourceBooks.Clear();
            DestBooks.Clear();
        }

        /// <summary>
        /// countEmptyColumnNames is reset to 0 and then counts every unnamed column across all
        /// sheets, so a sheet with three unnamed columns adds 3.
        /// </summary>
        public void PrepareColumnsAndMarkNotValidSheet(ref int countEmptyColumnNames)
        {
            countEmptyColumnNames = 0;
            CombineWizardColumns = new Dictionary<string, ColumnsInfo>();
            foreach (var sourceBook in SourceBooks)
            {
                foreach (var sheetInfo in sourceBook.Sheets)
                {
                    for (int col = 0; col < sheetInfo.RangeColumns.Count; col++)
                    {
                        if (sheetInfo.RangeColumns[col].HaveColumnName)
                        {
                            string columnName = sheetInfo.RangeColumns[col].ColumnName;
                            ColumnsInfo columnInfo;
                            if (CombineWizardColumns.TryGetValue(columnName, out columnInfo))
                            {
                                columnInfo.Columns.Add(sheetInfo.RangeColumns[col]);
                                columnInfo.CountOccurences++;
                            }
                            else
                            {
                                // The first sheet with a given name supplies FirstRowValue, read
                                // from FirstValueData at the same column index. Later sheets only
                                // add their column and raise the count. Example: 'Price' found in
                                // two sheets gives CountOccurences 2 and two entries in Columns.
                                columnInfo = new ColumnsInfo
                                {
                                    ColumnName = columnName,
                                    FirstRowValue = Convert.ToString(sheetInfo.FirstValueData[col]),
                                    CountOccurences = 1
                                };
                                columnInfo.Columns.Add(sheetInfo.RangeColumns[col]);
                                CombineWizardColumns.Add(columnName, columnInfo);
                            }
                        }
                        else
                        {
                            // The sheet stays in SourceBooks and the loop keeps collecting its
                            // named columns; only its RangeIsValid flag changes.
                            sheetInfo.RangeIsValid = false;
                            countEmptyColumnNames++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new dictionary whose entries carry only FirstRowValue and a count, with
        /// Columns left empty and ColumnName unset. A null header cell becomes the empty-string key
        /// through Convert.ToString.
        /// </summary>
        public Dictionary<string, ColumnsInfo> PrepareColumnsFromHeaderData()
        {
            var result = new Dictionary<string, ColumnsInfo>();
            foreach (var sourceBook in SourceBooks)
            {
                foreach (var sheetInfo in sourceBook.Sheets)
                {
                    // FirstValueData is indexed with the same col, so it must be at least as long
                    // as HeaderData.
                    for (int col = 0; col < sheetInfo.HeaderData.Count; col++)
                    {
                        string columnName = Convert.ToString(sheetInfo.HeaderData[col]);
                        ColumnsInfo columnInfo;
                        if (result.TryGetValue(columnName, out columnInfo))
                        {
                            columnInfo.CountOccurences++;
                        }
                        else
                        {
                            result.Add(columnName, new ColumnsInfo
                                {
                                    FirstRowValue = Convert.ToString(sheetInfo.FirstValueData[col]),
                                    CountOccurences = 1
                                });
                        }
                    }
                }
            }
            return result;
        }
    }
}
