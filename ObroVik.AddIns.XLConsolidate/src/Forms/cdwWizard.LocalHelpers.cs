/*
 * Holds the wizard's per-form state and local Excel helpers. LocalOptions remembers the last range
 * address text and a saved range. localHelper formats a range's local address in Excel's current
 * reference style. It also marks a single open, pathless, saved workbook as unsaved. A static
 * field holds the active cdwWizard instance.
 */
using System;

namespace ObroVik.AddIns.XLConsolidate.Forms
{
    public partial class cdwWizard : DevExpress.XtraEditors.XtraForm
    {
        [System.Runtime.InteropServices.ComVisible(false)]
        internal class LocalOptions
        {
            private string lastRangeAddressLocal;
            public string LastRangeAddressLocal
            {
                get
                {
                    return this.lastRangeAddressLocal;
                }
                set
                {
                    // Null, empty or case-insensitively equal values are ignored, so the stored
                    // address can only be cleared through ResetLastRangeAddressLocal.
                    if (string.IsNullOrEmpty(value) || string.Equals(value, this.lastRangeAddressLocal, StringComparison.InvariantCultureIgnoreCase))
                        return;

                    this.lastRangeAddressLocal = value;
                }
            }
            public void ResetLastRangeAddressLocal()
            {
                // Resets to empty rather than null, so the getter returns an empty string after a
                // reset.
                lastRangeAddressLocal = string.Empty;
            }

            public Excel.Range savedSelectedRange { get; set; }
        }

        private static cdwWizard activeForm = null;
        private static readonly DevExpress.XtraEditors.Repository.RepositoryItem EmptyRepositoryEditor = new DevExpress.XtraEditors.Repository.RepositoryItem();

        private static class localHelper
        {
            public static string GetLocalAddress(Excel.Range range)
            {
                return GetLocalAddress(range, false);
            }
            public static string GetLocalAddress(Excel.Range range, bool external)
            {
                string res = null;

                // Both boolean flags passed to AddressLocal are false in A1 style and true in any
                // other style, and the current style is forwarded.
                if (ObroVik.AddIns.Common.XL.adxExcelUtils.Application.ReferenceStyle == Excel.XlReferenceStyle.xlA1)
                {
                    res = ObroVik.AddIns.Common.XL.adxRangeUtils.AddressLocal(range, false, false, ObroVik.AddIns.Common.XL.adxExcelUtils.Application.ReferenceStyle, external);
                }
                else
                {
                    res = ObroVik.AddIns.Common.XL.adxRangeUtils.AddressLocal(range, true, true, ObroVik.AddIns.Common.XL.adxExcelUtils.Application.ReferenceStyle, external);
                }

                return res;
            }
            public static void FixGhostWorkbookIssue()
            {
                Excel.Workbooks wbs = null;
                Excel.Workbook wb = null;
                try
                {
                    wbs = ObroVik.AddIns.Common.XL.adxExcelUtils.Application.Workbooks;
                    // Acts only when exactly one workbook is open; the Workbooks collection is
                    // 1-based, so index 1 is that workbook.
                    if (wbs.Count == 1)
                    {
                        wb = wbs[1];

                        // A workbook flagged as saved but with no path has never been written to
                        // disk; clearing Saved makes Excel treat it as having unsaved changes.
                        bool isGhostWorkbook = wb.Saved && string.IsNullOrEmpty(wb.Path);
                        if (isGhostWorkbook)
                        {
                            wb.Saved = false;
                        }
                    }

                }
                finally
                {
                    // Releasing in finally frees the COM references even if a call throws; the
                    // workbook is released before the collection it came from.
                    Common.adxUtils.ReleaseComObject(wb);
                    wb = null;
                    Common.adxUtils.ReleaseComObject(wbs);
                    wbs = null;
                }
            }

        }
    }
}
