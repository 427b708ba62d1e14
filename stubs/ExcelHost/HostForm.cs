// Part of the Excel host stand-in (see Program.cs): its one window.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObroVik.MSO;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    /// <summary>
    /// The open workbooks' sheets (clicking one activates it) beside the add-in's ribbon: each
    /// ribbon control with its caption, shown and enabled as the add-in sets it and as the
    /// controls holding it are.
    /// </summary>
    class HostForm : Form
    {
        private readonly Excel.Application excel;
        private readonly ADXAddinModule module;
        private readonly TreeView sheets = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        private readonly List<KeyValuePair<Control, ADXRibbonComponent[]>> shown = new List<KeyValuePair<Control, ADXRibbonComponent[]>>();
        private bool listing, listPending;

        internal HostForm(Excel.Application excel, ADXAddinModule module)
        {
            this.excel = excel;
            this.module = module;
            Text = "Excel host";
            ClientSize = new Size(760, 480);
            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(sheets);
            split.Panel2.Controls.Add(ribbon);
            Controls.Add(split);
            split.SplitterDistance = 260;
            foreach (ADXRibbonTab tab in module.GetContainer().Components.OfType<ADXRibbonTab>())
                AddRibbonControl(tab, new ADXRibbonComponent[0]);
            ShowRibbonState();
            ListSheets();
            sheets.AfterSelect += (s, e) =>
            {
                if (listing) return;
                if (e.Node.Tag is Excel.Worksheet) ((Excel.Worksheet)e.Node.Tag).Activate();
                else ((Excel.Workbook)e.Node.Tag).Activate();
            };
            excel.SheetActivate += sh => ListSheetsLater();
            excel.WindowActivate += (wb, wn) => ListSheetsLater();
            excel.WorkbookDeactivate += wb => ListSheetsLater();
            HandleCreated += (s, e) => module.NativeWindowHandle = Handle;
            Shown += (s, e) => module.RaiseAddinStartupComplete();
            FormClosed += (s, e) => module.RaiseAddinFinalize();
        }

        private void AddRibbonControl(ADXRibbonComponent component, ADXRibbonComponent[] holders)
        {
            ADXRibbonComponent[] chain = holders.Concat(new[] { component }).ToArray();
            Control control = null;
            ADXRibbonButton button = component as ADXRibbonButton;
            if (button != null)
            {
                control = new Button { AutoSize = true };
                control.Click += (s, e) =>
                {
                    // The control passed here is an empty object, unlike the IRibbonControl that
                    // Office passes with a ribbon action, which carries Id, Context and Tag; a
                    // click handler that reads those members gets nothing from this host.
                    button.RaiseOnClick(new RibbonControl(), false);
                    ListSheets();
                };
            }
            else if (component is ADXRibbonTab || component is ADXRibbonGroup || component is ADXRibbonMenuSeparator)
                control = new Label { AutoSize = true, Font = new Font(Font, component is ADXRibbonTab ? FontStyle.Bold : FontStyle.Regular) };
            if (control != null)
            {
                control.Margin = new Padding(3 + 16 * holders.Count(h => h is ADXRibbonButton || h is ADXRibbonGroup), 3, 3, 3);
                ribbon.Controls.Add(control);
                shown.Add(new KeyValuePair<Control, ADXRibbonComponent[]>(control, chain));
            }
            component.Changed += (s, e) => ShowRibbonState();
            foreach (ADXRibbonComponent child in component.Controls)
                AddRibbonControl(child, chain);
        }

        private void ShowRibbonState()
        {
            foreach (KeyValuePair<Control, ADXRibbonComponent[]> item in shown)
            {
                ADXRibbonComponent component = item.Value[item.Value.Length - 1];
                item.Key.Text = component.Caption;
                item.Key.Visible = item.Value.All(c => c.Visible) && (!(item.Key is Label) || component.Caption.Length > 0);
                item.Key.Enabled = item.Value.All(c => c.Enabled);
            }
        }

        private void ListSheetsLater()
        {
            if (listPending || !IsHandleCreated) return;
            listPending = true;
            BeginInvoke((Action)ListSheets);
        }

        private void ListSheets()
        {
            listPending = false;
            listing = true;
            sheets.BeginUpdate();
            sheets.Nodes.Clear();
            foreach (Excel.Workbook book in excel.Workbooks)
            {
                TreeNode bookNode = sheets.Nodes.Add(book.Name);
                bookNode.Tag = book;
                foreach (Excel.Worksheet sheet in book.Worksheets)
                {
                    TreeNode sheetNode = bookNode.Nodes.Add(sheet.Name);
                    sheetNode.Tag = sheet;
                    if (book == excel.ActiveWorkbook && sheet == book.ActiveSheet) sheets.SelectedNode = sheetNode;
                }
            }
            sheets.ExpandAll();
            sheets.EndUpdate();
            listing = false;
        }

        /// <summary>The control Excel passes with a ribbon action.</summary>
        private class RibbonControl : IRibbonControl { }
    }
}
