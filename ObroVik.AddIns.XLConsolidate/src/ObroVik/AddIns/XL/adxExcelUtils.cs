using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.AddIns.XL
{
    /// <summary>
    /// Excel's major version numbers; any later version counts as the newest one known.
    /// </summary>
    public enum ExcelVersion
    {
        exclUnknown = 0,
        excl2000 = 9,
        exclXP = 10,
        excl2003 = 11,
        excl2007 = 12,
        excl2010 = 14,
        excl2013 = 15,
        excl2016 = 16
    }

    [ComVisible(false)]
    public static class adxExcelUtils
    {
        /// <summary>
        /// The host application, set by Initialize when the add-in starts.
        /// </summary>
        public static Application2 Application { get; private set; }

        public static void Initialize(_Application app, object module)
        {
            Application = new Application2(app);
        }

        public static IntPtr GetActiveWindowHandle(_Application app)
        {
            Window window = app != null ? app.ActiveWindow : null;
            return window != null ? new IntPtr(window.Hwnd) : IntPtr.Zero;
        }

        /// <summary>
        /// Collects twice around the finalizers, so the runtime wrappers of released Excel objects go.
        /// </summary>
        public static void ReleaseMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Late-bound call; trailing optional parameters of the method may be left out.
        /// </summary>
        public static object InvokeMethod(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod | BindingFlags.OptionalParamBinding, null, target, args);
        }

        internal static object GetProperty(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, args);
        }
    }

    /// <summary>
    /// The host application with the settings the add-in reads and changes during a job.
    /// </summary>
    [ComVisible(false)]
    public class Application2
    {
        public readonly _Application excelApp;

        internal Application2(_Application app)
        {
            this.excelApp = app;
        }

        public ExcelVersion appVersion
        {
            get
            {
                int major;
                if (!int.TryParse(this.ProductVersion.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major))
                    return ExcelVersion.exclUnknown;
                if (major >= (int)ExcelVersion.excl2016)
                    return ExcelVersion.excl2016;
                return Enum.IsDefined(typeof(ExcelVersion), major) ? (ExcelVersion)major : ExcelVersion.exclUnknown;
            }
        }

        public CultureInfo excelCulture => new CultureInfo(this.excelApp.LanguageSettings.get_LanguageID(MsoAppLanguageID.msoLanguageIDUI));

        public string ProductVersion => this.excelApp.Version;
        public string ProductName => "Microsoft Excel " + this.HelpUrlOfficeVersion;
        // Excel's object model tells no service pack.
        public string ProductServicePack => string.Empty;
        public bool Is64bit => Environment.Is64BitProcess;

        /// <summary>
        /// The release year that names the version in help addresses, e.g. "2016".
        /// </summary>
        public string HelpUrlOfficeVersion
        {
            get
            {
                switch (this.appVersion)
                {
                    case ExcelVersion.excl2000: return "2000";
                    case ExcelVersion.exclXP: return "2002";
                    case ExcelVersion.excl2003: return "2003";
                    case ExcelVersion.excl2007: return "2007";
                    case ExcelVersion.excl2010: return "2010";
                    case ExcelVersion.excl2013: return "2013";
                    case ExcelVersion.excl2016: return "2016";
                    default: return string.Empty;
                }
            }
        }

        /// <summary>
        /// Shows or hides the Office clipboard pane; a host without that command bar is left as it is.
        /// </summary>
        public bool ClipboardWindowVisible
        {
            set
            {
                try
                {
                    object bar = adxExcelUtils.GetProperty(adxExcelUtils.GetProperty(this.excelApp, "CommandBars"), "Item", "Clipboard");
                    bar.GetType().InvokeMember("Visible", BindingFlags.SetProperty, null, bar, new object[] { value });
                }
                catch (Exception)
                {
                }
            }
        }

        public bool EnableEvents { get => this.excelApp.EnableEvents; set => this.excelApp.EnableEvents = value; }
        public bool ScreenUpdating { get => this.excelApp.ScreenUpdating; set => this.excelApp.ScreenUpdating = value; }
        public bool DisplayAlerts { get => this.excelApp.DisplayAlerts; set => this.excelApp.DisplayAlerts = value; }
        public XlCalculation Calculation { get => this.excelApp.Calculation; set => this.excelApp.Calculation = value; }
        public object StatusBar { get => this.excelApp.StatusBar; set => this.excelApp.StatusBar = value; }
        public XlReferenceStyle ReferenceStyle => this.excelApp.ReferenceStyle;
        public Workbooks Workbooks => this.excelApp.Workbooks;
        public Workbook ActiveWorkbook => this.excelApp.ActiveWorkbook;
        public object ActiveSheet => this.excelApp.ActiveSheet;
        /// <summary>
        /// The selection when it is a range of cells, else null.
        /// </summary>
        public Range Selection => this.excelApp.Selection as Range;
        public Range Intersect(Range range1, Range range2) => this.excelApp.Intersect(range1, range2);

        /// <summary>
        /// Converts an address (or formula) from one reference style to the other.
        /// </summary>
        public string ConvertFormulaLocal(string formula, XlReferenceStyle fromStyle, XlReferenceStyle toStyle)
        {
            return fromStyle == toStyle ? formula : (string)this.excelApp.ConvertFormula(formula, fromStyle, toStyle);
        }
    }
}
