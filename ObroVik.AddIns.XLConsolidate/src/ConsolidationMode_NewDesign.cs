namespace ObroVik.AddIns.XLConsolidate
{
    /// <summary>
    /// Determines where the consolidated data will be placed.
    /// </summary>
    public enum ConsolidationMode_NewDesign
    {
        /// <summary>
        /// Copies data to one spreadsheet.
        /// </summary>
        CopyToOneSheet = 2,
        /// <summary>
        /// Copies data from each spreadsheet into an individual new workbook.
        /// </summary>
        CopyToOneSheetPerBook = 3,
        /// <summary>
        /// Copies data from sheets with the same name into dedicated spreadsheet.
        /// </summary>
        CopyAndGroupSameNameSheet = 4,
        /// <summary>
        /// Copies sheets to a single new workbook.
        /// </summary>
        CopySheetsToOneBook = 5
    }
}
