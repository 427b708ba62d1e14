/*
 * Adds a reflection helper that reads a property from any object by its name.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ObroVik.AddIns.XLConsolidate
{
    [System.Runtime.InteropServices.ComVisible(false)]
    static class Extensions
    {
        public static object GetPropertyA(this object obj, string name, BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty)
        {
            object propertyValue = null;

            // Any exception, including a null obj or an unknown name, yields null, so a null
            // result cannot tell a failure from a property whose value is null.
            try { propertyValue = obj.GetType().InvokeMember(name, flags, null, obj, null); }
            catch (Exception) { }

            return propertyValue;
        }
    }
}
