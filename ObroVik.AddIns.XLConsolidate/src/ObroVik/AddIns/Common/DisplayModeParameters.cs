using System;
using Microsoft.Win32;

namespace ObroVik.AddIns.Common
{
    /// <summary>
    /// How often the licence warnings are shown: at most once a day, the day kept under the
    /// add-in's options key. It only quiets the warnings; the licence check does not read it.
    /// </summary>
    public class DisplayModeParameters
    {
        public static DisplayModeParameters Instance { get; set; }

        private readonly string registryKey;

        public DisplayModeParameters(string registryKey)
        {
            this.registryKey = registryKey;
        }

        /// <summary>True when no licence warning was shown today, and notes today as shown.</summary>
        internal bool TakeWarningTurn()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKey))
            {
                if (today == key.GetValue("LicenceWarningShown") as string) return false;
                key.SetValue("LicenceWarningShown", today);
                return true;
            }
        }
    }
}
