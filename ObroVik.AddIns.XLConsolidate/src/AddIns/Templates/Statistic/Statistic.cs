using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace AddIns.Templates.Statistic
{
    /// <summary>The add-in parts whose use is counted.</summary>
    public enum Addin { ConsolidateWizard, CombineWizard, CopyWizard }

    /// <summary>How often a part was started and how often it was finished.</summary>
    public class Counter
    {
        public int Start { get; set; }
        public int Finish { get; set; }
    }

    /// <summary>
    /// The usage counters of the add-in, kept in the user's registry under the add-in's name.
    /// </summary>
    public class Statistic
    {
        private static Statistic instance;
        private readonly string keyPath = @"Software\ObroVik\" + Assembly.GetExecutingAssembly().GetName().Name + @"\Statistic";
        private readonly Dictionary<Addin, Counter> counters = new Dictionary<Addin, Counter>();

        /// <summary>The counters, read from the registry on first use.</summary>
        public static Statistic GetInstance()
        {
            if (instance == null) instance = new Statistic();
            return instance;
        }

        private Statistic()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                foreach (Addin addin in Enum.GetValues(typeof(Addin)))
                    counters[addin] = new Counter
                    {
                        Start = key == null ? 0 : Convert.ToInt32(key.GetValue(addin + ".Start", 0)),
                        Finish = key == null ? 0 : Convert.ToInt32(key.GetValue(addin + ".Finish", 0)),
                    };
        }

        public Counter this[Addin addin] { get { return counters[addin]; } }

        public void Save()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
                foreach (KeyValuePair<Addin, Counter> c in counters)
                {
                    key.SetValue(c.Key + ".Start", c.Value.Start);
                    key.SetValue(c.Key + ".Finish", c.Value.Finish);
                }
        }
    }
}
