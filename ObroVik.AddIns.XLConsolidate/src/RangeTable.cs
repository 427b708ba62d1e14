using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;
using ObroVik.AddIns.XL;
using ObroVik.AddIns.Common;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Provides functionality for delimit a table
    /// </summary>
    [ComVisible(false)]
    public class RangeTable
    {
        /// <summary>
        /// A header 
        /// </summary>
        public Range headerRowRange;
        /// <summary>
        /// A data body without header
        /// </summary>
        private Range dataBodyRange;
        /// <summary>
        /// An actual range
        /// </summary>
        private Range actualRange;
        
        /// <summary>
        /// Header row range
        /// </summary>
        public Range HeaderRowRange
        {
            get
            {
                return headerRowRange;
            }
            set
            {
                // The setter owns the COM reference: assigning a new value, or null, releases the
                // previous range.
                if (headerRowRange != null)
                    adxUtils.ReleaseComObject(headerRowRange);
                headerRowRange = value;
            }
        }

        /// <summary>
        /// A data without headers
        /// </summary>
        public Range DataBodyRange
        {
            get
            {
                return dataBodyRange;
            }
            set
            {
                if (dataBodyRange != null)
                    adxUtils.ReleaseComObject(dataBodyRange);
                dataBodyRange = value;
            }
        }

        /// <summary>
        /// An actual range reference
        /// </summary>
        public Range ActualRange
        {
            get
            {
                return actualRange;
            }
            set
            {
                if (actualRange != null)
                    adxUtils.ReleaseComObject(actualRange);
                actualRange = value;
            }
        }

        /// <summary>
        /// Initializes an instance of RangeTable class
        /// </summary>
        /// <param name="range"></param>
        public RangeTable(Range range)
        {
            Worksheet worksheet = range.Worksheet;
            if (worksheet != null)
            {
                Range usedRange = worksheet.UsedRange;
                if (usedRange != null)
                {
                    // Only the part of the given range that lies inside the used range is kept, so
                    // empty margins are not treated as data.
                    ActualRange = adxExcelUtils.Application.Intersect(range, usedRange);
                    adxUtils.ReleaseComObject(usedRange);
                }
                adxUtils.ReleaseComObject(worksheet);
            }
                
            if (ActualRange != null)
            {
               // A single empty cell is left with no header and no body, so both HasHeaderRowRange
               // and HasDataBodyRange are false.
               if (ActualRange.IsSingleCellRange()
                   && !ActualRange.RangeHasData())
                   return;
               
                if (ActualRange.HasListObject())
                {
                    object table = ActualRange.GetListObject();
                    // For a table object, its own header and body are used. The body is set only
                    // when the table has list rows, so an empty table has no body.
                    if (table.HasHeaderRow())
                        HeaderRowRange = table.Get_HeaderRowRange();
                    if (table.GetListRowsCount() > 0)
                        DataBodyRange = table.Get_DataBodyRange();
                    adxUtils.ReleaseComObject(table);
                }
                else 
                {
                    int listHeaderRows = ActualRange.ListHeaderRows;
                    if (listHeaderRows > 0)
                    {
                        // Only the last header row is kept as the header. The body is the rows
                        // after the header rows, or null when there are no rows after them.
                        HeaderRowRange = ActualRange.Rows[listHeaderRows] as Range;
                        if (ActualRange.Rows.Count > listHeaderRows)
                            DataBodyRange = ActualRange.Resize[ActualRange.Rows.Count - listHeaderRows].RangeOffset(listHeaderRows, 0);
                        else
                            DataBodyRange = null;
                    }
                    else
                    {
                        HeaderRowRange = null;
                        // Offset[0, 0] gives a separate range object for the same cells, so
                        // releasing DataBodyRange does not release ActualRange.
                        DataBodyRange = ActualRange.Offset[0, 0];
                    }
                }
            }
        }

        /// <summary>
        /// Ability to free up all the resources
        /// </summary>
        public void Dispose()
        {
            // Assigning null through each setter releases every held COM range.
            HeaderRowRange = null;
            DataBodyRange = null;
            ActualRange = null;
        }

        /// <summary>
        /// Gets a value indicating whether the builder range has a header
        /// </summary>
        public bool HasHeaderRowRange
        {
            get
            {
                return HeaderRowRange != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the builder range has a data body
        /// </summary>
        public bool HasDataBodyRange
        {
            get
            {
                return DataBodyRange != null;
            }
        }
    }
}
