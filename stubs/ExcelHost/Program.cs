// Stands in for Excel as the add-in's host, and does what Excel does for the add-in, no more:
// creates the Excel stand-in, connects the add-in module, opens the workbook files named on the
// command line (else one new workbook), completes the startup, shows one window with the open
// workbooks' sheets and the add-in's ribbon buttons as the add-in sets them, passes a button's
// click to the add-in, and finalizes the add-in on close.
using System;
using System.Windows.Forms;
using ObroVik.AddIns.XLConsolidate;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Excel.Application excel = new Excel.Application();
            // As in Excel, the add-in is connected before the command line's files are opened, so it
            // sees their activation events; its startup completes once the window is up.
            AddinModule module = new AddinModule(excel);
            module.RaiseAddinInitialize();
            foreach (string file in args) excel.Workbooks.Open(file);
            if (excel.Workbooks.Count == 0) excel.Workbooks.Add();
            Application.Run(new HostForm(excel, module));
        }
    }
}
