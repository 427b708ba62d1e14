using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Used to store options which must be the same when selecting more than one ranges
    /// </summary>
	[ComVisible(false)]
    class LocalOptions
	{
        public Range savedSelectedRange { get; set; }

        /// <summary>
        /// Releases the held COM range and clears it, so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if ( savedSelectedRange != null ) ObroVik.AddIns.Common.adxUtils.ReleaseComObject(savedSelectedRange);
            savedSelectedRange = null;
        }
    }
}
