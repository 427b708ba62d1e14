/*
 * Holds a value and a fallback. A null value, or one whose ToString gives an empty string, counts
 * as empty. ToString then returns the fallback's text, or an empty string when the fallback is
 * null.
 */
using System.Runtime.InteropServices;

namespace ObroVik.AddIns.XLConsolidate
{
    [ComVisible(false)]
    class NodeValueWrapper
    {
        private object value;
        private object defValue;

        internal bool IsEmpty { get; private set; }

        internal NodeValueWrapper(object value, object defValue)
        {
            this.value = value;
            this.defValue = defValue;
            this.IsEmpty = value == null;

            if (!this.IsEmpty)
            {
                // A non-null value such as an empty string still counts as empty.
                this.IsEmpty = value.ToString() == string.Empty;
            }
        }

        public override string ToString()
        {
            if (!this.IsEmpty)
            {
                return value.ToString();
            }
            if (this.defValue != null)
            {
                return this.defValue.ToString();
            }
            return string.Empty;
        }
    }
}
