using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Contains result of Consolidate function
    /// </summary>
    [ComVisible(false)]
    internal sealed class ActionResult
    {
        /// <summary>
        /// Destination range of consolidate function
        /// </summary>
        private Range destinationRange;

        #region Properties
        /// <summary>
        /// Destination range of consolidate function
        /// </summary>
        public Range DestinationRange 
        { 
            get
            {
                return destinationRange;
            }
            set
            {
                // The setter releases the previous COM range whenever a new value, including null,
                // is assigned.
                if (destinationRange != null)
                    ObroVik.AddIns.Common.adxUtils.ReleaseComObject(destinationRange);
                destinationRange = value;
            }
        } 
        /// <summary>
        /// Count of sheets with unique name(especialy for summarize by selected column option)
        /// </summary>
        public int SourceSheetsCount { get; set; }
        #endregion Properties

        #region Methods
        public void Clear()
        {
            DestinationRange = null;
            SourceSheetsCount = 0;
        } 
        #endregion Methods

    }
}
