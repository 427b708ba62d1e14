/*
 * Provides NoneColumnValue, which displays a localized UI string, and Wrapper<T>, which holds one
 * internally settable value.
 */
namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class NoneColumnValue
    {
        public override string ToString()
        {
            return Localization.ui.NoneColumnValue;
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    class Wrapper<T>
    {
        internal T Value { get; set; }
    }
}
