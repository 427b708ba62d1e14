#region Using directives


#endregion

namespace ObroVik.AddIns.XLConsolidate.UI
{
    [System.Runtime.InteropServices.ComVisible(false)]
    interface ICustomTab
    {
        /// <summary>
        /// Each page reports a WizardTabId, and the remaining members give its caption and which
        /// buttons and bar it shows.
        /// </summary>
        WizardTabId Id { get; }
        bool SelectionManagerEnabled { get; }
        string CaptionWizard { get; }
        string CaptionBackButton { get; }
        string CaptionNextButton { get; }
        string CaptionCancelButton { get; }
        bool BackButtonVisible { get; }
        bool NextButtonVisible { get; }
        bool CancelButtonVisible { get; }
        bool BarVisible { get; }
    }

    /// <summary>
    /// Identifies a wizard page.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum WizardTabId
    {
        /// <summary>
        /// All predefined tabs have each unique id assigned.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Identifies SelectSheetsTab page.
        /// </summary>
        SelectSheetsTab = 1,
        /// <summary>
        /// Identifies SelectColumnsTab page.
        /// </summary>
        SelectColumnsTab = 12,
        /// <summary>
        /// Identifies FinishTab page.
        /// </summary>
        FinishTab = 5,
        /// <summary>
        /// Identifies DestinationTab page.
        /// </summary>
        DestinationTab = 4,
        /// <summary>
        /// Identifies ConsolidateTypeTab page.
        /// </summary>
        ConsolidateTypeTab = 2,
        /// <summary>
        /// Identifies CopySeveralTypeTab page.
        /// </summary>
        CopySeveralTypeTab = 21,
        /// <summary>
        /// Identifies CopyOptionsTab page.
        /// </summary>
        CopyOptionsTab = 31,
        /// <summary>
        /// Identifies ConsolidateOptionsTab page.
        /// </summary>
        ConsolidateOptionsTab = 32,
        /// <summary>
        /// Identifies AdvCopyOptionsTab page.
        /// </summary>
        AdvCopyOptionsTab = 33
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public enum WizardType { Consolidate, Combine, CopySeveral, Copy1Several, Copy2Several, Copy3Several, Copy4Several, ConsolidateFrom, CombineFrom, Copy1From, Copy2From, Copy3From, Copy4From };    
}
