using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.XL
{
    /// <summary>
    /// Checks that Excel's state and a range allow a job to start. A failed check shows its
    /// message, unless MessageType.None is asked for.
    /// </summary>
    [ComVisible(false)]
    public static class LaunchConditions
    {
        public enum lcKind
        {
            lcExcelMinimum,
            lcExcel2003AndNewerSupported,
            lcColumnCountIs256NecessaryToImportWorkbook,
            lcExcelCellMaxCountLimitXLS,
            lcExcelWorkbookSheetCount,
            NoActiveWorkbook,
            ProtectedBook,
            ProtectedSheet,
            MultipleDataRangesSelected,
            ContainRows,
            ContainCols,
            ContainDatasheet
        }

        public enum CheckResult
        {
            Ok,
            Failed,
            ciFailed = Failed
        }

        public enum MessageType
        {
            None,
            Warning
        }

        /// <summary>
        /// Excel takes no command while the user edits a cell or while it is not interactive.
        /// </summary>
        public static bool CheckBeforeStartAnyAddin(Icon icon, string caption)
        {
            if (adxExcelUtils.Application != null && adxExcelUtils.Application.excelApp.Interactive)
                return true;
            Messages.ShowWarning(icon, "Excel is busy. Please finish editing and try again.", caption);
            return false;
        }

        public static CheckResult Check(Icon icon, string caption, params lcKind[] kinds)
        {
            return Check(icon, caption, kinds, null);
        }

        /// <summary>
        /// Runs the checks in order and stops at the first that fails. The range checks take the
        /// given range, or the selection when there is none.
        /// </summary>
        public static CheckResult Check(Icon icon, string caption, lcKind[] kinds, Range range, MessageType messageType = MessageType.Warning)
        {
            foreach (lcKind kind in kinds)
            {
                string message = GetFailure(kind, range ?? adxExcelUtils.Application.Selection);
                if (message != null)
                {
                    if (messageType != MessageType.None)
                        Messages.ShowWarning(icon, message, caption);
                    return CheckResult.Failed;
                }
            }
            return CheckResult.Ok;
        }

        /// <summary>
        /// The message of a failed check, or null when it passes.
        /// </summary>
        private static string GetFailure(lcKind kind, Range range)
        {
            Application2 app = adxExcelUtils.Application;
            Workbook book = app.ActiveWorkbook;
            Worksheet sheet = app.ActiveSheet as Worksheet;
            switch (kind)
            {
                case lcKind.lcExcelMinimum:
                    return app.appVersion == ExcelVersion.exclUnknown ? "This version of Excel is not supported." : null;
                case lcKind.lcExcel2003AndNewerSupported:
                    return app.appVersion < ExcelVersion.excl2003 ? "Excel 2003 or later is needed." : null;
                case lcKind.lcColumnCountIs256NecessaryToImportWorkbook:
                    return sheet != null && sheet.Columns.Count < 256 ? "The active sheet has fewer than 256 columns: no workbook can be imported into it." : null;
                case lcKind.lcExcelCellMaxCountLimitXLS:
                    // An .xls workbook holds 65536 rows and 256 columns.
                    return book != null && book.FullName.ToLowerInvariant().EndsWith(".xls") && range != null
                        && (range.Row + range.Rows.Count - 1 > 65536 || range.Column + range.Columns.Count - 1 > 256)
                        ? "The range is larger than an .xls worksheet." : null;
                case lcKind.lcExcelWorkbookSheetCount:
                    return book != null && book.Worksheets.Count == 0 ? "The active workbook has no worksheet." : null;
                case lcKind.NoActiveWorkbook:
                    return book == null ? "There is no active workbook." : null;
                case lcKind.ProtectedBook:
                    return book != null && book.ProtectStructure ? "The workbook is protected: no sheet can be added to it." : null;
            }

            if (range == null)
                return "Please select a range of cells.";
            switch (kind)
            {
                case lcKind.ProtectedSheet:
                    return range.Worksheet.ProtectContents ? Templates.Localization.messages.ProtectedSheet : null;
                case lcKind.MultipleDataRangesSelected:
                    return range.Areas.Count > 1 ? "Several ranges are selected. Please select one range." : null;
                case lcKind.ContainRows:
                    return adxRangeUtils.IsEmptyValuesRange(range) ? "The range has no rows with data." : null;
                case lcKind.ContainCols:
                    return adxRangeUtils.IsEmptyValuesRange(range) ? "The range has no columns with data." : null;
                case lcKind.ContainDatasheet:
                    // A header row and at least one row of data under it.
                    Range data = adxRangeUtils.DataBounds(range.Areas[1]);
                    return data == null || data.Rows.Count < 2 ? "The range has no data under its header row." : null;
            }
            return null;
        }
    }
}
