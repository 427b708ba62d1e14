/*
 * Accumulates ColumnInfo objects in a list, adding one only when no stored item has the same
 * column name, compared without regard to case. Both Add overloads apply that test to each column.
 * With onlyExists set to true, nothing is ever added and the list stays unchanged. Items exposes
 * the list, and subclasses can reach it through the protected field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Collects columns, skipping names that are already in the list
    /// </summary>
    [ComVisible(false)]
    class ColumnSorter
    {
        #region props

        internal List<ColumnInfo> Items
        {
            get { return items; }
        }
        #endregion
        protected List<ColumnInfo> items = new List<ColumnInfo>();
        #region constructor

        public ColumnSorter()
        {
        }
        #endregion

        #region methods

        internal virtual void Add(List<ColumnInfo> cols, bool onlyExists)
        {
            if ( cols == null ) return;
            if ( cols.Count > 0 )
            {
                // Items grows during the loop, so a second column with the same name within one
                // cols list is skipped as well.
                foreach ( ColumnInfo c in cols )
                {
                    if ( c != null )
                    {
                        string name = c.ColumnName;
                        if ( name == null ) name = string.Empty;
                        // Only the incoming name is trimmed, so an incoming " Total" matches a
                        // stored "Total", but an incoming "Total" does not match a stored "
                        // Total"; a null incoming name is compared as empty.
                        ColumnInfo existing = items.FirstOrDefault(item => string.Compare(item.ColumnName, name.Trim(), true) == 0);

                        if ( existing == null && !onlyExists )
                        {
                            items.Add(c);
                        }
                    }
                }
            }
        }
        internal virtual void Add(ColumnInfo col, bool onlyExists)
        {
            if ( col != null )
            {
                string name = col.ColumnName;
                if ( name == null ) name = string.Empty;
                ColumnInfo existing = items.FirstOrDefault(item => string.Compare(item.ColumnName, name.Trim(), true) == 0);
                if ( existing == null && !onlyExists ) items.Add(col);
            }
        }
        #endregion
    }
}
