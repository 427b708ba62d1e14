/*
 * Holds the add-in's user options in one shared instance that lives as long as the add-in and
 * persists most of them under AddinManager.OptionsKey in the registry. The static field creates
 * the instance the first time the class is used, and its private constructor runs Load. Load first
 * assigns built-in defaults, then replaces each persisted property with a registry read that is
 * handed that default. Callers read and change the properties through Instance. Save writes the
 * persisted ones back, either when it is called or from the finalizer. Load and Save spell each
 * key name separately, so a key renamed in one must be renamed in the other.
 */
using System.Runtime.InteropServices;
using ObroVik.AddIns.Common;
using ObroVik.AddIns.XLConsolidate.Classes;

namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Single instance class to store app options across the add-in lifespan
    /// </summary>
    [ComVisible(false)]
    class AppOptions
    {
        #region static

        /// <summary>
        /// Created by the static field initializer, so Load runs exactly once, before the first
        /// Instance access returns; an exception thrown from Load would surface as a type
        /// initialization error on that access.
        /// </summary>
        private static AppOptions instance = new AppOptions();

        #endregion

        #region prop

        /// <summary>
        /// Plain auto-properties. All but IsFilteredRange, ConsolidationLinksToSource and the two
        /// address strings have a matching registry value in both Load and Save.
        /// </summary>
        internal ConsolidationMode DataConsolidationMode { get; set; }
        internal ConsolidationMode DataCopySeveralMode { get; set; }
        internal CopyPasteMode DataCopyMode { get; set; }
        internal CopyDestination DestinationPlace { get; set; }
        /// <summary>
        /// Neither address string is assigned in Load or written in Save, so both start each
        /// session as null until other code sets them.
        /// </summary>
        internal string DestinationTopLeftCellShortAddress { get; set; }
        internal string CustomDestinationTopLeftCellFullAddress { get; set; }
        internal bool CopyFormats { get; set; }
        internal bool AddBlankRowBetweenData { get; set; }
        internal bool CopyTablesWithHeaders { get; set; }
        internal bool CopyOnlyMatchingColumns { get; set; }
        internal ConsolidationFunction.FunctionId ConsolidationFunctionId { get; set; }
        /// <summary>
        /// Reset to false by Load but never read from or written to the registry, so a change lasts
        /// only for the session.
        /// </summary>
        internal bool ConsolidationLinksToSource { get; set; }
        internal bool ConsolidationByCategory { get; set; }
        internal bool ConsolidationUseLeftColumnLabel { get; set; }
        internal bool ConsolidationUseTopRowLabel { get; set; }
        /// <summary>
        /// Like ConsolidationLinksToSource, this is reset to false on every Load and has no
        /// registry key.
        /// </summary>
        internal bool IsFilteredRange { get; set; }
        internal bool CheckForUpdatesAtStartup { get; set; }
        internal bool UpdateWhenOkClicked { get; set; }
        internal bool CheckOnlyRelease { get; set; }
        internal bool EnableSelectColumns { get; set; }
        internal bool SideBySideCopy { get; set; }
        #endregion
        #region constructor

        /// <summary>
        /// Private, so the static field holds the only instance; calling Load here gives every
        /// property its stored or default value before anyone can read it.
        /// </summary>
        private AppOptions()
        {
            Load();
        }
        #endregion
        #region destructor

        /// <summary>
        /// Runs on the finalizer thread when the garbage collector finalizes the instance; because
        /// the static field keeps it reachable, that cannot happen before the app domain unloads.
        /// </summary>
        ~AppOptions()
        {
            Save();
        }
        #endregion

        /// <summary>
        /// Single static instance of the AppOptions class
        /// </summary>
        internal static AppOptions Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Load options from the registry
        /// </summary>
        public void Load()
        {
            // The defaults must come first: each registry read below gets the property's current
            // value as its last argument, so these assignments decide what every read is handed.
            DataConsolidationMode = ConsolidationMode.CopyToOneSheetPerBook;
            DataCopySeveralMode = ConsolidationMode.CopyToOneSheetPerBook;
            IsFilteredRange = false;
            DataCopyMode = CopyPasteMode.PasteAll;
            DestinationPlace = CopyDestination.coNewWorkbook;
            CopyFormats = true;
            AddBlankRowBetweenData = false;
            CopyTablesWithHeaders = false;
            CopyOnlyMatchingColumns = false;
            ConsolidationFunctionId = ConsolidationFunction.FunctionId.xlSum;
            ConsolidationLinksToSource = false;
            ConsolidationByCategory = true;
            ConsolidationUseLeftColumnLabel = true;
            ConsolidationUseTopRowLabel = true;
            CheckForUpdatesAtStartup = true;
            UpdateWhenOkClicked = false;
            CheckOnlyRelease = true;
            EnableSelectColumns = true;
            SideBySideCopy = false;

            // Enum options are stored as integers and cast back; the cast accepts any integer,
            // including one that no enum member names.
            DataConsolidationMode =
                (ConsolidationMode)
                    adxRegSettings.RegGetIntValue(
                        AddinManager.OptionsKey, "DataConsolidationMode", (int)DataConsolidationMode);
            DataCopySeveralMode =
                (ConsolidationMode)
                    adxRegSettings.RegGetIntValue(
                        AddinManager.OptionsKey, "DataCopySeveralMode", (int)DataCopySeveralMode);
            DataCopyMode =
                (CopyPasteMode)
                    adxRegSettings.RegGetIntValue(
                        AddinManager.OptionsKey, "DataCopyMode", (int)DataCopyMode);
            DestinationPlace =
                (CopyDestination)
                    adxRegSettings.RegGetIntValue(
                        AddinManager.OptionsKey, "DestinationPlace", (int)DestinationPlace);
            // ConsolidationLinksToSource has no read among these, so it keeps the false assigned
            // above.
            CopyFormats =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "CopyFormats", CopyFormats);
            AddBlankRowBetweenData =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "AddBlankRowBetweenData", AddBlankRowBetweenData);
            CopyTablesWithHeaders =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "CopyTablesWithHeaders", CopyTablesWithHeaders);
            CopyOnlyMatchingColumns =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "CopyOnlyMatchingColumns", CopyOnlyMatchingColumns);
            ConsolidationFunctionId =
                (ConsolidationFunction.FunctionId)
                    adxRegSettings.RegGetIntValue(
                        AddinManager.OptionsKey, "ConsolidationFunctionId", (int)ConsolidationFunctionId);
            ConsolidationUseLeftColumnLabel =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "ConsolidationUseLeftColumnLabel", ConsolidationUseLeftColumnLabel);
            ConsolidationUseTopRowLabel =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "ConsolidationUseTopRowLabel", ConsolidationUseTopRowLabel);
            ConsolidationByCategory =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "ConsolidationByCategory", ConsolidationByCategory);
            CheckForUpdatesAtStartup =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "CheckForUpdatesAtStartup", CheckForUpdatesAtStartup);
            UpdateWhenOkClicked =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "UpdateWhenOkClicked", UpdateWhenOkClicked);
            CheckOnlyRelease =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "CheckOnlyRelease", CheckOnlyRelease);
            EnableSelectColumns =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "EnableSelectColumns", EnableSelectColumns);
            SideBySideCopy =
                adxRegSettings.RegGetBoolValue(
                    AddinManager.OptionsKey, "SideBySideCopy", SideBySideCopy);
        }

        /// <summary>
        /// Save options to the registry
        /// </summary>
        public void Save()
        {
            // Writes the same key names Load reads, in the same order, as integers for enums and
            // booleans for flags; IsFilteredRange, ConsolidationLinksToSource and the address
            // strings are not written.
            adxRegSettings.RegSetIntValue(
                AddinManager.OptionsKey, "DataConsolidationMode", (int)DataConsolidationMode);
            adxRegSettings.RegSetIntValue(
                AddinManager.OptionsKey, "DataCopySeveralMode", (int)DataCopySeveralMode);
            adxRegSettings.RegSetIntValue(
                AddinManager.OptionsKey, "DataCopyMode", (int)DataCopyMode);
            adxRegSettings.RegSetIntValue(
                AddinManager.OptionsKey, "DestinationPlace", (int)DestinationPlace);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "CopyFormats", CopyFormats);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "AddBlankRowBetweenData", AddBlankRowBetweenData);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "CopyTablesWithHeaders", CopyTablesWithHeaders);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "CopyOnlyMatchingColumns", CopyOnlyMatchingColumns);
            adxRegSettings.RegSetIntValue(
                AddinManager.OptionsKey, "ConsolidationFunctionId", (int)ConsolidationFunctionId);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "ConsolidationUseLeftColumnLabel", ConsolidationUseLeftColumnLabel);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "ConsolidationUseTopRowLabel", ConsolidationUseTopRowLabel);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "ConsolidationByCategory", ConsolidationByCategory);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "CheckForUpdatesAtStartup", CheckForUpdatesAtStartup);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "UpdateWhenOkClicked", UpdateWhenOkClicked);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "CheckOnlyRelease", CheckOnlyRelease);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "EnableSelectColumns", EnableSelectColumns);
            adxRegSettings.RegSetBoolValue(
                AddinManager.OptionsKey, "SideBySideCopy", SideBySideCopy);
        }
    }
}
