/*
 * Keeps a set of command bar and ribbon controls enabled only while the active Excel window shows
 * a worksheet and is not minimized. The constructor subscribes to sheet and window events of the
 * host event source. Each handler works out a flag and passes it to EnableButtons. EnableButtons
 * sets Enabled on every non-null control in both collections and then raises EnabledChanged, so
 * listeners can track the same state. COM objects fetched from Excel inside the handlers are
 * released in finally blocks. Because the event source holds delegates to this instance, the
 * instance stays reachable as long as that source does.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

using ObroVik.MSO;
using ObroVik.AddIns.XL;

namespace ObroVik.AddIns.Common
{
    [ComVisible(false)]
    public sealed class ExcelButtonEnabledStateHandler
    {
        /// <summary>
        /// May be null, as the shorter constructor passes null; the enable loops skip a null
        /// collection and null items.
        /// </summary>
        private IEnumerable<ObroVik.MSO.ADXCommandBarControl> commandbarControls;
        private IEnumerable<ObroVik.MSO.IADXRibbonComponent> ribbonControls;

        [ComVisible(false)]
        public delegate void EnabledChangedEventHandler(object sender, bool enabled);
        public event EnabledChangedEventHandler EnabledChanged;

        public ExcelButtonEnabledStateHandler(ObroVik.MSO.ADXExcelAppEvents excelAppEvents, IEnumerable<ObroVik.MSO.ADXCommandBarControl> commandbarControls, IEnumerable<ObroVik.MSO.IADXRibbonComponent> ribbonControls)
        {
            this.commandbarControls = commandbarControls;
            this.ribbonControls = ribbonControls;

            ConnectEvents(excelAppEvents);
        }

        /// <summary>
        /// With no controls, a state change only raises EnabledChanged.
        /// </summary>
        public ExcelButtonEnabledStateHandler(ObroVik.MSO.ADXExcelAppEvents excelAppEvents) : this(excelAppEvents, null, null)
        {
        }

        private void ConnectEvents(ObroVik.MSO.ADXExcelAppEvents excelAppEvents)
        {
            excelAppEvents.SheetActivate += new ADXHostActiveObject_EventHandler(adxExcelEvents_SheetActivate);
            excelAppEvents.SheetDeactivate += new ADXHostActiveObject_EventHandler(adxExcelEvents_SheetDeactivate);
            excelAppEvents.WindowActivate += new ADXHostWindow_EventHandler(adxExcelEvents_WindowActivate);
            excelAppEvents.WindowDeactivate += new ADXHostWindow_EventHandler(adxExcelEvents_WindowDeactivate);
            excelAppEvents.WindowResize += new ADXHostWindow_EventHandler(adxExcelEvents_WindowResize);
        }

        /// <summary>
        /// Controls are updated before the event is raised, so listeners see them already in the
        /// new state.
        /// </summary>
        public void EnableButtons(bool enabled)
        {
            EnableCommandbarControls(enabled);
            EnableRibbonControls(enabled);

            if(EnabledChanged != null)
            {
                EnabledChanged(this, enabled);
            }
        }

        private void EnableRibbonControls(bool enabled)
        {
            if (ribbonControls != null)
            {
                foreach (IADXRibbonComponent c in ribbonControls)
                {
                    if (c != null)
                    {
                        c.Enabled = enabled;
                    }
                }
            }
        }
        
        private void EnableCommandbarControls(bool enabled)
        {
            if (commandbarControls != null)
            {
                foreach (ADXCommandBarControl c in commandbarControls)
                {
                    if (c != null)
                    {
                        c.Enabled = enabled;
                    }
                }
            }
        }

        //Excel specific
        private void adxExcelEvents_SheetActivate(object sender, object hostObj)
        {
            // Enabled only when IsWorksheet accepts the activated object.
            EnableButtons(adxWorksheetUtils.IsWorksheet(hostObj));
        }

        //Excel specific
        private void adxExcelEvents_SheetDeactivate(object sender, object hostObj)
        {
            // hostObj is ignored; the state follows Application.ActiveSheet, and if no sheet is
            // active the current state is kept.
            Object worksheet = null;

            try
            {
                worksheet = adxExcelUtils.Application.ActiveSheet;

                if (worksheet != null)
                {
                    EnableButtons(adxWorksheetUtils.IsWorksheet(worksheet));
                }
            }
            finally
            {
                // Runs even when IsWorksheet throws, so the ActiveSheet reference is not left
                // held.
                adxUtils.ReleaseComObject(worksheet);
            }
        }

        //Excel specific
        private void adxExcelEvents_WindowActivate(object sender, object hostObj, object window)
        {
            Object sheet = null;

            try
            {
                // window.WindowState is Excel specific and window is Excel Window
                int windowState = (int)window.GetType().InvokeMember("WindowState", BindingFlags.GetProperty, null, window, null, adxExcelUtils.Application.excelCulture);
                sheet = (window as Microsoft.Office.Interop.Excel.Window).ActiveSheet;

                // The window must be non-minimized and showing a worksheet: a maximized window on
                // a worksheet gives true, and the same window minimized gives false.
                EnableButtons(windowState != (int)XlWindowState.xlMinimized && adxWorksheetUtils.IsWorksheet(sheet));
            }
            finally
            {
                adxUtils.ReleaseComObject(sheet);
            }
        }

        //Excel specific
        private void adxExcelEvents_WindowDeactivate(object sender, object hostObj, object window)
        {
            Microsoft.Office.Interop.Excel.Workbooks workbooks = null;
            Microsoft.Office.Interop.Excel.Workbook workbook = null;

            try
            {
                workbook = adxExcelUtils.Application.ActiveWorkbook;
                workbooks = adxExcelUtils.Application.Workbooks;

                // This handler can only disable the controls. With no active workbook, or at most
                // one workbook open, they are disabled; otherwise the state is left for the next
                // activate event to set.
                if (workbook == null || workbooks.Count <= 1)
                {
                    EnableButtons(false);
                }
            }
            finally
            {
                adxUtils.ReleaseComObject(workbook);
                adxUtils.ReleaseComObject(workbooks);
            }
        }

        //Excel specific
        private void adxExcelEvents_WindowResize(object sender, object hostObj, object window)
        {
            Object sheet = null;

            try
            {
                // window.WindowState is Excel specific and window is Excel Window
                int windowState = (int)window.GetType().InvokeMember("WindowState", BindingFlags.GetProperty, null, window, null, adxExcelUtils.Application.excelCulture);
                sheet = (window as Microsoft.Office.Interop.Excel.Window).ActiveSheet;

                // Same rule as WindowActivate, so minimizing the window disables the controls and
                // restoring it re-enables them when a worksheet is shown.
                EnableButtons(windowState != (int)XlWindowState.xlMinimized && adxWorksheetUtils.IsWorksheet(sheet));
            }
            finally
            {
                adxUtils.ReleaseComObject(sheet);
            }
        }
    }
}
