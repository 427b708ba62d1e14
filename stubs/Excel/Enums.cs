// Stand-in for the enumerations and event delegates of Excel's interop assembly
// (Microsoft.Office.Interop.Excel) and the few Office (Microsoft.Office.Core) members the add-in names.
// Values are Excel's own, so saved options and casts keep their meaning.
namespace Microsoft.Office.Interop.Excel
{
	public enum XlReferenceStyle { xlA1 = 1, xlR1C1 = -4150 }
	public enum XlCellType { xlCellTypeConstants = 2, xlCellTypeFormulas = -4123, xlCellTypeLastCell = 11, xlCellTypeVisible = 12 }
	public enum XlPasteType
	{
		xlPasteAll = -4104, xlPasteAllExceptBorders = 7, xlPasteFormats = -4122, xlPasteFormulas = -4123, xlPasteValues = -4163,
		xlPasteFormulasAndNumberFormats = 11, xlPasteValuesAndNumberFormats = 12
	}
	public enum XlPasteSpecialOperation { xlPasteSpecialOperationNone = -4142 }
	public enum XlSheetType { xlWorksheet = -4167 }
	public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
	public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135 }
	public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140 }
	public enum XlCutCopyMode { xlCopy = 1 }
	public enum XlConsolidationFunction
	{
		xlAverage = -4106, xlCount = -4112, xlCountNums = -4113, xlMax = -4136, xlMin = -4139, xlProduct = -4149,
		xlStDev = -4155, xlStDevP = -4156, xlSum = -4157, xlVar = -4164, xlVarP = -4165
	}

	public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
	public delegate void AppEvents_SheetActivateEventHandler(object Sh);
	public delegate void AppEvents_SheetDeactivateEventHandler(object Sh);
	public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
	public delegate void AppEvents_WindowDeactivateEventHandler(Workbook Wb, Window Wn);
}

namespace Microsoft.Office.Core
{
	public enum MsoAppLanguageID { msoLanguageIDUI = 2, msoLanguageIDHelp = 3 }

	/// <summary>The language settings of the host: every kind answers the culture the process runs in.</summary>
	public class LanguageSettings
	{
		public int get_LanguageID(MsoAppLanguageID Id) { return System.Globalization.CultureInfo.CurrentUICulture.LCID; }
	}
}
