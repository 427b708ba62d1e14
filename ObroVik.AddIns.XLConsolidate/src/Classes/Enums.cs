/*
 * Declares three enumerations whose members all have explicit values starting at 1, so none has a
 * zero member and default(T) matches no named value.
 */
namespace ObroVik.AddIns.XLConsolidate.Classes
{
    public enum ConsolidationMode
    {
        ConsolidateToOneSheet = 1,
        CopyToOneSheet = 2,
        CopyToOneSheetPerBook = 3,
        CopyAndGroupSameNameSheet = 4,
        CopySheetsToOneBook = 5,
        CombineToOneSheet = 6
    }
    public enum CopyDestination
    {
        coNewWorksheet = 1,
        coNewWorkbook = 2,
        coExistingWorksheet = 3
    }
    public enum CopyPasteMode
    {
        PasteAll = 1,
        PasteValues = 2,
        PasteLinks = 3
    }
}
