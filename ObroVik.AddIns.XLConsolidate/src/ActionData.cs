using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Class describes consolidate data
    /// </summary>
    [ComVisible(false)]
    internal class ActionData
    {
        /// <summary>
        /// It contains information about source books and sheets
        /// </summary>
        public List<WorkbookInfo> SourceBooks;
        /// <summary>
        /// It contains information about destination books and sheets where source data will be consolidated
        /// </summary>
        public List<WorkbookInfo> DestBooks;
        /// <summary>
        /// Information about columns for consolidating to combining columns
        /// </summary>
        public Dictionary<string, ColumnInfo> CombineColumns = new Dictionary<string, ColumnInfo>();

        #region Constructors
        /// <summary>
        /// Initialize an instance of ActionData clas
        /// </summary>
        public ActionData()
        {
            SourceBooks = new List<WorkbookInfo>();
            DestBooks = new List<WorkbookInfo>();
        } 
        #endregion

        #region Methods
        public void Clear()
        {
            if (SourceBooks != null)
                SourceBooks.Clear();
            if (DestBooks != null)
                DestBooks.Clear();
        }

        /// <summary>
        /// Prepares information about columns for combining
        /// </summary>
        /// <param name="countEmptyColumnNames">Reference to count of empty column names after operation of combining</param>
        public void PrepareColumns(ref int countEmptyColumnNames)
        {
            countEmptyColumnNames = 0;
            // A new dictionary replaces the old one, so counts from an earlier call do not carry
            // over.
            CombineColumns = new Dictionary<string, ColumnInfo>();
            foreach (WorkbookInfo book in SourceBooks)
            {
                foreach (SheetInfo sheet in book.ProcessSheets)
                {
                    for (int j = 0; j < sheet.RangeColumns.Count; j++)
                    {
                        ColumnInfo col = sheet.RangeColumns[j];
                        if (col != null)
                        {
                            ColumnInfo colTemp = null;
                            string name = col.ToString();
                            // Names are matched exactly, with case, so "Total" and "total" stay
                            // separate entries. FirstRowValue is taken from the first occurrence
                            // only.
                            if (CombineColumns.TryGetValue(name, out colTemp))
                                colTemp.CountOccurences++;
                            else
                            {
                                colTemp = new ColumnInfo(name);
                                colTemp.CountOccurences = 1;
                                colTemp.FirstRowValue = col.FirstRowValue;
                                CombineColumns.Add(name, colTemp);
                            }
                            // This counts every unnamed column occurrence, including repeats of
                            // the same address.
                            if (!col.HaveColumnName)
                                countEmptyColumnNames++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reset information about columns for combining
        /// </summary>
        public void ResetColumns()
        {
            CombineColumns.Clear();
        } 
        #endregion
    }
}
