/*
 * Holds one entry of the column map built by ActionData. It stores a column name, a sample value
 * from the first sheet that had the name, how many columns share the name, and the list of those
 * columns.
 */
using System;
using System.Windows.Forms;
using ObroVik.AddIns.XLConsolidate.UI;
using Microsoft.Office.Interop.Excel;
using _Excel = Microsoft.Office.Interop.Excel;
using Utils = ObroVik.AddIns.Common.adxUtils;
using ExcelUtils = ObroVik.AddIns.Common.XL.adxExcelUtils;
using RangeUtils = ObroVik.AddIns.Common.XL.adxRangeUtils;
using WorkbookUtils = ObroVik.AddIns.Common.XL.adxWorkbookUtils;
using WorksheetUtils = ObroVik.AddIns.Common.XL.adxWorksheetUtils;
using ApplicationUtils = ObroVik.AddIns.Common.XL.adxApplicationUtils;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.Templates;

namespace ObroVik.AddIns.XLConsolidate.Actions
{
    #region class ColumnsInfo
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class ColumnsInfo
    {
        public String ColumnName;
        public String FirstRowValue;
        public int CountOccurences;
        public xlColumnList Columns = new xlColumnList();
        /// <summary>
        /// Starts false; ActionData never sets it.
        /// </summary>
        public bool Checked;
    }
    #endregion
}
