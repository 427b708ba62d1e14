/*
 * Reads and writes integer and boolean options under a per-user registry path that
 * GetOptionsRegistryKey builds. Booleans go through the integer methods as DWORD 1 or 0, so both
 * kinds share one stored format and one fallback rule.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// Values under the add-in's options key in HKEY_CURRENT_USER.
    /// </summary>
    [ComVisible(false)]
    public static class adxRegSettings
    {
        public static string GetOptionsRegistryKey(string productName, string subKey)
        {
            // Example: product "P" with sub key "S" gives Software\P\S, and a null or empty sub
            // key gives Software\P.
            string key = @"Software\" + productName;
            return string.IsNullOrEmpty(subKey) ? key : key + @"\" + subKey;
        }

        public static int RegGetIntValue(string key, string name, int defaultValue)
        {
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key))
            {
                object value = regKey != null ? regKey.GetValue(name) : null;
                // A missing key, a missing value or a value of another registry type (such as a
                // string) all give the default.
                return value is int ? (int)value : defaultValue;
            }
        }

        public static void RegSetIntValue(string key, string name, int value)
        {
            // CreateSubKey opens the key, or creates it along with any missing parent keys.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(key))
                regKey.SetValue(name, value, RegistryValueKind.DWord);
        }

        public static bool RegGetBoolValue(string key, string name, bool defaultValue)
        {
            // Any non-zero stored value reads as true.
            return RegGetIntValue(key, name, defaultValue ? 1 : 0) != 0;
        }

        public static void RegSetBoolValue(string key, string name, bool value)
        {
            RegSetIntValue(key, name, value ? 1 : 0);
        }
    }
}
