using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.Templates;

namespace ObroVik.AddIns.XL
{
    /// <summary>
    /// Keeps a range as its full address ('[book]sheet'!address), so it outlives the Excel objects
    /// and can be found again while the book is open.
    /// </summary>
    [ComVisible(false)]
    public class RangeWrapper
    {
        public string FullAddress { get; private set; }

        /// <summary>
        /// The address part without book and sheet, e.g. "$A$1:$C$9".
        /// </summary>
        public string LocalAddressAbsolute
        {
            get { return this.FullAddress == null ? null : this.FullAddress.Substring(this.FullAddress.LastIndexOf('!') + 1); }
        }

        public static string GetRangeAddress(Range range)
        {
            Worksheet sheet = range.Worksheet;
            return string.Format("'[{0}]{1}'!{2}", ((Workbook)sheet.Parent).FullName, sheet.Name.Replace("'", "''"),
                range.get_AddressLocal(true, true, adxExcelUtils.Application.ReferenceStyle, false));
        }

        public void Set(string fullAddress, bool select)
        {
            this.FullAddress = fullAddress;
        }

        public Range GetRange()
        {
            return string.IsNullOrEmpty(this.FullAddress) ? null : adxRangeUtils.RangeByAddressLocal(this.FullAddress);
        }

        public void Select(bool activateWorkbook)
        {
            Range range = this.GetRange();
            if (range == null)
                return;
            ((_Worksheet)range.Worksheet).Activate();
            range.Select();
        }

        /// <summary>
        /// Replaces the range with the table around its first cell: always when forced, else only
        /// for a single cell when the options expand automatically.
        /// </summary>
        public void Expand(SelectRangeOptions options, bool force)
        {
            Range range = this.GetRange();
            if (range == null || !(force || (options.AutoExpand && range.IsSingleCellRange())))
                return;
            this.Set(GetRangeAddress(ExcelAutoSelect.GetTableRange(range.Cells[1, 1] as Range)), false);
        }

        /// <summary>
        /// Takes a new address as the options allow: its first area only unless several are allowed,
        /// expanded from a single cell when they expand automatically.
        /// </summary>
        public void Reset(SelectRangeOptions options, string fullAddress)
        {
            this.Set(fullAddress, false);
            if (!options.AllowMultiareas)
                this.Set(GetRangeAddress(this.GetRange().Areas[1]), false);
            this.Expand(options, false);
        }

        /// <summary>
        /// Lets the user pick the range, starting from the current one. False when cancelled.
        /// </summary>
        public bool ShowSelectRangeDialog(SelectRangeOptions options)
        {
            SelectRangeDialog dialog = new SelectRangeDialog();
            dialog.Title = options.RangeDialogTitle;
            dialog.Prompt = options.RangeDialogText;
            dialog.AutoExpandRange = options.AutoExpand;
            if (dialog.ShowDialog(this.GetRange()) != DialogResult.OK)
                return false;
            Range range = dialog.GetSelectedRange();
            if (range == null)
                return false;
            this.Reset(options, GetRangeAddress(range));
            return true;
        }
    }
}
