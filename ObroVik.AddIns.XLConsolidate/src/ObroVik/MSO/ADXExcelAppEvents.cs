/*
 * Relays the Excel host's sheet and window activation events to this component's subscribers, with
 * the component as sender and Excel's sheet, workbook and window objects passed on unchanged. The
 * subscriptions are made once, in the constructor, from the module's host application.
 */
using System.ComponentModel;
using Microsoft.Office.Interop.Excel;

namespace ObroVik.MSO
{
    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);

    public delegate void ADXHostWindow_EventHandler(object sender, object hostObj, object window);

    /// <summary>
    /// Passes the Excel application's sheet and window events of the module's host on, with this
    /// component as the sender.
    /// </summary>
    public class ADXExcelAppEvents : Component
    {
        public event ADXHostActiveObject_EventHandler SheetActivate;
        public event ADXHostActiveObject_EventHandler SheetDeactivate;
        public event ADXHostWindow_EventHandler WindowActivate;
        public event ADXHostWindow_EventHandler WindowDeactivate;
        public event ADXHostWindow_EventHandler WindowResize;

        public ADXExcelAppEvents(ADXAddinModule module)
        {
            _Application app = module.HostApplication as _Application;
            // A host that is not an Excel application gets no subscriptions, so none of these
            // events is ever raised.
            if (app == null) return;
            app.SheetActivate += sh => { if (SheetActivate != null) SheetActivate(this, sh); };
            app.SheetDeactivate += sh => { if (SheetDeactivate != null) SheetDeactivate(this, sh); };
            app.WindowActivate += (wb, wn) => { if (WindowActivate != null) WindowActivate(this, wb, wn); };
            app.WindowDeactivate += (wb, wn) => { if (WindowDeactivate != null) WindowDeactivate(this, wb, wn); };
        }
    }
}
