using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObroVik.AddIns.Templates;
using ObroVik.AddIns.XLConsolidate;
using ObroVik.AddIns.XLConsolidate.UI;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One Excel stand-in with the add-in loaded into it, as the host loads it; each test starts
    /// from no open workbook.
    /// </summary>
    static class Harness
    {
        static Excel.Application excel;
        internal static AddinModule Module;

        internal static Excel.Application Excel
        {
            get
            {
                if (excel == null)
                {
                    excel = new Excel.Application();
                    Module = new AddinModule(excel);
                    Module.RaiseAddinInitialize();
                    // The licence nag a shown wizard posts comes once a day; today's turn is taken
                    // here, so it can't block a test. The licence check itself still refuses.
                    ObroVik.AddIns.Common.DisplayModeParameters.Instance.TakeWarningTurn();
                }
                while (excel.Workbooks.Count > 0) excel.Workbooks[1].Close(false);
                return excel;
            }
        }

        /// <summary>A new workbook whose sheets hold the given rows, sheet by sheet.</summary>
        internal static Excel.Workbook Book(params object[][][] sheets)
        {
            Excel.Workbook book = (Excel.Workbook)excel.Workbooks.Add();
            while (book.Sheets.Count < sheets.Length) book.Sheets.Add(After: book.Sheets[book.Sheets.Count]);
            for (int s = 0; s < sheets.Length; s++)
                Fill((Excel.Worksheet)book.Sheets[s + 1], sheets[s]);
            return book;
        }

        internal static void Fill(Excel.Worksheet sheet, object[][] rows)
        {
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    ((Excel.Range)sheet.Cells[r + 1, c + 1]).Value = rows[r][c];
        }

        internal static object[][] Rows(params object[][] rows) { return rows; }

        /// <summary>The wizard as AddinManager.runWizard creates it, behind its licence check.</summary>
        internal static CwwWizard Wizard(WizardType type)
        {
            AddinManager.CurrentWizardType = type;
            AddinManager manager = AddinManager.GetInstance();
            switch (type)
            {
                case WizardType.Consolidate: return new ConsolidateWizard(manager, type);
                case WizardType.Combine: return new CombineWizard(manager, type);
                default: return new CopySeveralWizard(manager, type);
            }
        }

        /// <summary>Lets the tabs' posted work run, as the message loop runs it before the user's next step.</summary>
        internal static void Settle()
        {
            for (int i = 0; i < 10; i++) { System.Threading.Thread.Sleep(30); Application.DoEvents(); }
        }

        /// <summary>A private control of a form or tab, as the user reaches it.</summary>
        internal static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// What CwwWizard.processData and Execute do once the licence check has passed: save the
        /// options, run the job behind the progress dialog, and give the final message.
        /// </summary>
        internal static string Run(CwwWizard wizard)
        {
            wizard.Options.Save();
            var error = new Wrapper<Exception>();
            DialogResult result = ProgressForm.DialogExecuteThread(ActionProcess.Instance.Run, true, error, AddinManager.CurrentMessageCaption);
            if (error.Value != null) throw error.Value;
            Assert.Equal(DialogResult.OK, result);
            return ActionProcess.Instance.GetFinalMessage(wizard.WizardType);
        }

        /// <summary>
        /// Runs the action while answering every window it opens (a message or an input box):
        /// answer gets the window and may fill it; the window is then closed. Returns the texts
        /// the windows showed.
        /// </summary>
        internal static List<string> Dialogs(Action action, Action<Form> answer = null)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (known.Contains(form) || !form.Visible || !form.Modal) continue;
                    known.Add(form);
                    // Mono's message box draws its text itself, from this field.
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    texts.Add(message != null ? (string)message.GetValue(form) : string.Join(" ", All(form).Select(c => c.Text)));
                    if (answer != null) answer(form);
                    if (form.Visible) form.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control c in All(child)) yield return c;
            }
        }

        /// <summary>The used range's values as rows of text, for compact assertions.</summary>
        internal static string Text(Excel.Worksheet sheet)
        {
            object[,] values = sheet.UsedRange.get_Value(Type.Missing) as object[,];
            var lines = new System.Collections.Generic.List<string>();
            for (int r = values.GetLowerBound(0); r <= values.GetUpperBound(0); r++)
            {
                var cells = new System.Collections.Generic.List<string>();
                for (int c = values.GetLowerBound(1); c <= values.GetUpperBound(1); c++)
                    cells.Add(Convert.ToString(values[r, c], System.Globalization.CultureInfo.InvariantCulture));
                lines.Add(string.Join(",", cells));
            }
            return string.Join("|", lines);
        }
    }
}
