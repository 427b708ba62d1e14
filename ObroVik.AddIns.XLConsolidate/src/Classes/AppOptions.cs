/*
 * Holds the wizard's consolidation settings, starting from the constants in Defaults and then
 * overlaying any values stored under a per-user registry key. Load opens the key read-only and
 * keeps the defaults when the key or a value is missing; Save creates the key if needed and writes
 * each value as a DWORD. DestinationTopLeftCellAddress and the four Ignore and Merge flags are
 * neither loaded nor saved, so every new instance starts them at null or false. Because the
 * constructor calls Load, each new instance picks up the values last saved.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.UX;
using ObroVik.AddIns.XLConsolidate.Actions;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;

namespace ObroVik.AddIns.XLConsolidate.Classes
{
    [ComVisibleAttribute(false)]
  	public class AppOptions
	{
        #region Constants
        /// <summary>
        /// HKEY_CURRENT_USER, so each Windows user has separate settings.
        /// </summary>
        public static readonly RegistryKey RootKey = Registry.CurrentUser;

        /// <summary>
        /// Fallback values, used both by the constructor and as the GetValue defaults in Load.
        /// </summary>
        private static class Defaults
        {
            public const ConsolidationMode DataConsolidationMode = ConsolidationMode.ConsolidateToOneSheet;
            public const CopyPasteMode DataCopyMode = CopyPasteMode.PasteAll;
            public const CopyDestination DestinationPlace = CopyDestination.coNewWorkbook;
            public const bool CopyFormats = true;
            public const bool AddBlankRowBetweenData = false;
            public const ConsolidationFunction.FunctionId ConsolidationFunctionId = ConsolidationFunction.FunctionId.xlSum;
            public const bool ConsolidationLinksToSource = false;
            public const bool ConsolidationUseLeftColumnLabel = false;
            public const bool ConsolidationUseTopRowLabel = false;
        }
        #endregion

        public ConsolidationMode DataConsolidationMode { get; set; }
        public CopyPasteMode DataCopyMode { get; set; }
        public CopyDestination DestinationPlace { get; set; }
        public string DestinationTopLeftCellAddress { get; set; }
        public bool CopyFormats { get; set; }
        public bool AddBlankRowBetweenData { get; set; }

        public ConsolidationFunction.FunctionId ConsolidationFunctionId { get; set; }
        public bool ConsolidationLinksToSource { get; set; }
        public bool ConsolidationUseLeftColumnLabel { get; set; }
        public bool ConsolidationUseTopRowLabel { get; set; }

        public bool IgnoreExtraSpaces { get; set; }
        public bool IgnoreEmptyValues { get; set; }
        public bool MergeUniqueValues { get; set; }
        public bool MergeNonEmptyValues { get; set; }

        /// <summary>
        /// Defaults are assigned first so that any value missing from the registry keeps its
        /// default once Load overwrites the rest. An exception thrown in Load propagates out of the
        /// constructor.
        /// </summary>
        public AppOptions()
        {
            this.DataConsolidationMode = Defaults.DataConsolidationMode;
            this.DataCopyMode = Defaults.DataCopyMode;
            this.DestinationPlace = Defaults.DestinationPlace;
            this.CopyFormats = Defaults.CopyFormats;
            this.AddBlankRowBetweenData = Defaults.AddBlankRowBetweenData;
            this.ConsolidationFunctionId = Defaults.ConsolidationFunctionId;
            this.ConsolidationLinksToSource = Defaults.ConsolidationLinksToSource;
            this.ConsolidationUseLeftColumnLabel = Defaults.ConsolidationUseLeftColumnLabel;
            this.ConsolidationUseTopRowLabel = Defaults.ConsolidationUseTopRowLabel;
            this.Load();
        }

        public void Load()
        {
            RegistryKey settings = null;
            try
            {
                // Opened read-only; OpenSubKey returns null when the key does not exist, and then
                // every property keeps its default.
                settings = RootKey.OpenSubKey(@"Software\Add-in Express\Consolidate Worksheets Wizard for Excel\Options", false);
                if (settings != null)
                {
                    // Enum values come back from a DWORD as boxed ints, which this cast unboxes,
                    // so the stored value must be a DWORD. The default is passed as an int so the
                    // same cast works when the value is absent.
                    this.DataConsolidationMode = (ConsolidationMode)settings.GetValue("DataConsolidationMode", (int)Defaults.DataConsolidationMode);
                    this.DataCopyMode = (CopyPasteMode)settings.GetValue("DataCopyMode", (int)Defaults.DataCopyMode);
                    this.DestinationPlace = (CopyDestination)settings.GetValue("DestinationPlace", (int)Defaults.DestinationPlace);
                    // Booleans are stored as DWORD 0 or 1; Convert.ToBoolean maps any nonzero int
                    // to true, and the bool default passes through unchanged.
                    this.CopyFormats = Convert.ToBoolean(settings.GetValue("CopyFormats", Defaults.CopyFormats));
                    this.AddBlankRowBetweenData = Convert.ToBoolean(settings.GetValue("AddBlankRowBetweenData", Defaults.AddBlankRowBetweenData));
                    this.ConsolidationFunctionId = (ConsolidationFunction.FunctionId)settings.GetValue("ConsolidationFunctionId", (int)Defaults.ConsolidationFunctionId);
                    this.ConsolidationLinksToSource = Convert.ToBoolean(settings.GetValue("ConsolidationLinksToSource", Defaults.ConsolidationLinksToSource));
                    this.ConsolidationUseLeftColumnLabel = Convert.ToBoolean(settings.GetValue("ConsolidationUseLeftColumnLabel", Defaults.ConsolidationUseLeftColumnLabel));
                    this.ConsolidationUseTopRowLabel = Convert.ToBoolean(settings.GetValue("ConsolidationUseTopRowLabel", Defaults.ConsolidationUseTopRowLabel));
                }
            }
            finally
            {
                // Runs even when a cast above throws, so the key handle is always closed.
                if (settings != null) settings.Close();
            }
        }
        public void Save()
        {
            RegistryKey settings = null;
            try
            {
                // CreateSubKey opens the key if it exists, or creates it and any missing parent
                // keys, with write access.
                settings = RootKey.CreateSubKey(@"Software\Add-in Express\Consolidate Worksheets Wizard for Excel\Options", RegistryKeyPermissionCheck.ReadWriteSubTree);
                if (settings != null)
                {
                    // With RegistryValueKind.DWord each enum is written as its integer value and
                    // each bool as 1 or 0, the form Load reads back.
                    settings.SetValue("DataConsolidationMode", this.DataConsolidationMode, RegistryValueKind.DWord);
                    settings.SetValue("DataCopyMode", this.DataCopyMode, RegistryValueKind.DWord);
                    settings.SetValue("DestinationPlace", this.DestinationPlace, RegistryValueKind.DWord);
                    settings.SetValue("CopyFormats", this.CopyFormats, RegistryValueKind.DWord);
                    settings.SetValue("AddBlankRowBetweenData", this.AddBlankRowBetweenData, RegistryValueKind.DWord);
                    settings.SetValue("ConsolidationFunctionId", this.ConsolidationFunctionId, RegistryValueKind.DWord);
                    settings.SetValue("ConsolidationLinksToSource", this.ConsolidationLinksToSource, RegistryValueKind.DWord);
                    settings.SetValue("ConsolidationUseLeftColumnLabel", this.ConsolidationUseLeftColumnLabel, RegistryValueKind.DWord);
                    settings.SetValue("ConsolidationUseTopRowLabel", this.ConsolidationUseTopRowLabel, RegistryValueKind.DWord);
                }
            }
            finally
            {
                if (settings != null) settings.Close();
            }
        }
    }
}
