using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Class contained information about single column
    /// </summary>
    [ComVisible(false)]
    public class ColumnInfo
    {
        #region Properties
        /// <summary>
        /// Gets or sets the parameter of column name
        /// </summary>
        public string ColumnName { get; set; }
        
        /// <summary>
        /// Gets or sets the parameter of first row value
        /// </summary>
        public string FirstRowValue { get; set; }
        
        /// <summary>
        /// Gets or sets the parameter of count of iterations
        /// </summary>
        public int CountOccurences { get; set; }

        /// <summary>
        /// Gets or sets the parameter of column check box status
        /// </summary>
        public bool Checked { get; set; }

        /// <summary>
        /// Gets or sets the parameter that indicate about availibility of  column name at source sheet
        /// </summary>
        public bool HaveColumnName { get; set; }

        /// <summary>
        /// Address is the fallback name shown when the column has no header text.
        /// </summary>
        public string Address { get; set; }

        #endregion

        #region Constructors
        /// <summary>
        /// Initializes an instance of ColumnInfo class
        /// </summary>
        public ColumnInfo()
        { 
            Checked = false;
        } 
        
        /// <summary>
        /// Initializes an instance of ColumnInfo class with column name
        /// </summary>
        public ColumnInfo(string name) : this()
        {
            ColumnName = name;
        } 
        #endregion

        #region Overrides
        /// <summary>
        /// Prints the object information
        /// </summary>
        /// <returns>Column information</returns>
        public override string ToString()
        {
            // This text is also the key used when columns are combined, so two unnamed columns
            // merge only when their addresses match.
            if (!string.IsNullOrEmpty(ColumnName))
                return ColumnName;
            else
                return Address;
        }
        #endregion

    }
}
