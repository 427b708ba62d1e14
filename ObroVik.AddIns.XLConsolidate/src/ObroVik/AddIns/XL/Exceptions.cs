using System;
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XL
{
    /// <summary>
    /// Base of the add-in's own exceptions; the wizards catch it and tell the kinds apart.
    /// </summary>
    [ComVisible(false)]
    public class EAdxExcelAddinException : Exception
    {
        public EAdxExcelAddinException(string message) : base(message) { }
    }

    /// <summary>
    /// The user stopped the job: nothing is shown.
    /// </summary>
    [ComVisible(false)]
    public class EAdxExcelAddinAbortException : EAdxExcelAddinException
    {
        public EAdxExcelAddinAbortException() : base("Aborted") { }
    }

    /// <summary>
    /// A message for the user, shown as a warning.
    /// </summary>
    [ComVisible(false)]
    public class EAdxExcelAddinWarning : EAdxExcelAddinException
    {
        public EAdxExcelAddinWarning(string message) : base(message) { }
    }

    /// <summary>
    /// The result would pass the sheet's row or column limit.
    /// </summary>
    [ComVisible(false)]
    public class EAdxExcelAddinExceedsTheLimitException : EAdxExcelAddinException
    {
        public EAdxExcelAddinExceedsTheLimitException(string message) : base(message) { }
    }

    /// <summary>
    /// A failure of the Excel utilities; ErrorCode InvalidRangeAddress (3) means an address that
    /// names no range.
    /// </summary>
    [ComVisible(false)]
    public class EAdxExcelUtilsException : EAdxExcelAddinException
    {
        public const int InvalidRangeAddress = 3;
        public int ErrorCode { get; private set; }

        public EAdxExcelUtilsException(int errorCode, string message) : base(message)
        {
            this.ErrorCode = errorCode;
        }
    }
}
