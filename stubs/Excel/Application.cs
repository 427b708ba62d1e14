// Stand-in for Excel's application object and its collections (Microsoft.Office.Interop.Excel:
// _Application, Application, Workbooks, Windows, Window, AutoCorrect): an in-memory
// spreadsheet host with its own clipboard, activation events and the range input box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
	public abstract class _Application
	{
		internal readonly List<Workbook> books = new List<Workbook>();
		internal Workbook active;
		internal int bookCounter;
		internal ClipData clip;
		private readonly Workbooks workbooks;

		public _Application()
		{
			workbooks = new Workbooks(this);
			AutoCorrect = new AutoCorrect();
			LanguageSettings = new Microsoft.Office.Core.LanguageSettings();
			ReferenceStyle = XlReferenceStyle.xlA1;
			DisplayAlerts = ScreenUpdating = EnableEvents = Interactive = UserControl = true;
			Calculation = XlCalculation.xlCalculationAutomatic;
			StatusBar = false;
		}

		public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
		public event AppEvents_SheetActivateEventHandler SheetActivate;
		public event AppEvents_SheetDeactivateEventHandler SheetDeactivate;
		public event AppEvents_WindowActivateEventHandler WindowActivate;
		public event AppEvents_WindowDeactivateEventHandler WindowDeactivate;

		public Application Application { get { return (Application)this; } }
		public string Name { get { return "Microsoft Excel"; } }
		/// <summary>
		/// Fixed at 16.0 in this stub, whereas Excel reports the version that is running.
		/// </summary>
		public string Version { get { return "16.0"; } }
		public Workbooks Workbooks { get { return workbooks; } }
		public Workbook ActiveWorkbook { get { return active; } }
		public object ActiveSheet { get { return active == null ? null : active.ActiveSheet; } }
		public Window ActiveWindow { get { return active == null ? null : active.window; } }
		public object Selection { get { Worksheet s = ActiveSheet as Worksheet; return s == null ? null : s.selection; } }
		public XlReferenceStyle ReferenceStyle { get; set; }
		public bool DisplayAlerts { get; set; }
		public bool ScreenUpdating { get; set; }
		public bool EnableEvents { get; set; }
		public XlCalculation Calculation { get; set; }
		public object StatusBar { get; set; }
		public bool Interactive { get; set; }
		public bool UserControl { get; set; }
		public AutoCorrect AutoCorrect { get; private set; }
		public Microsoft.Office.Core.LanguageSettings LanguageSettings { get; private set; }

		public XlCutCopyMode CutCopyMode
		{
			get { return clip == null ? 0 : XlCutCopyMode.xlCopy; }
			set { if (value == 0) clip = null; }
		}

		/// <summary>Range[Cell1, Cell2]: addresses resolve against the active sheet unless they name a sheet or book.</summary>
		public RangeIndexer Range { get { return new RangeIndexer((a, b) => Ref.RangeOf(this, ActiveSheet as Worksheet, a, b)); } }

		public Range Intersect(Range Arg1, Range Arg2) { return Ref.Intersect(Arg1, Arg2); }

		public object ConvertFormula(object Formula, XlReferenceStyle FromReferenceStyle, object ToReferenceStyle = null)
		{
			return Ref.ConvertFormula((string)Formula, FromReferenceStyle, ToReferenceStyle);
		}

		/// <summary>Asks for a value in a small modal dialog. Type 8 asks for a range: the Range is returned, or false on Cancel.</summary>
		public object InputBox(string Prompt, object Title = null, object Default = null, object Left = null, object Top = null, object HelpFile = null, object HelpContextID = null, object Type = null)
		{
			// Only type 8 is treated apart here: every other type returns the typed text as a
			// string, whereas Excel converts and checks formulas, numbers and logical values for
			// types 0, 1 and 4.
			int type = (Type == null || Type is System.Reflection.Missing) ? 2 : Convert.ToInt32(Type);
			Range sel = Selection as Range;
			string text = Default is string ? (string)Default : (type == 8 && sel != null ? sel.get_Address(true, true, ReferenceStyle, false) : "");
			while (true)
			{
				using (Form f = new Form())
				{
					f.Text = Title is string ? (string)Title : "Input";
					f.FormBorderStyle = FormBorderStyle.FixedDialog;
					f.StartPosition = FormStartPosition.CenterScreen;
					f.MinimizeBox = f.MaximizeBox = f.ShowInTaskbar = false;
					f.ClientSize = new System.Drawing.Size(320, 110);
					Label l = new Label { Text = Prompt, Left = 10, Top = 10, Width = 300, Height = 30 };
					TextBox t = new TextBox { Text = text, Left = 10, Top = 44, Width = 300 };
					Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 154, Top = 76, Width = 75 };
					Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 235, Top = 76, Width = 75 };
					f.Controls.AddRange(new System.Windows.Forms.Control[] { l, t, ok, cancel });
					f.AcceptButton = ok;
					f.CancelButton = cancel;
					if (f.ShowDialog() != DialogResult.OK) return false;
					text = t.Text;
				}
				if (type != 8) return text;
				try { return Range[text.TrimStart('=')]; }
				catch (Exception) { if (DisplayAlerts) MessageBox.Show("The reference that you typed is not valid.", Name); }
			}
		}

		internal void Raise(Action a) { if (EnableEvents) a(); }
		internal void OnSheetActivate(object sh) { Raise(() => { if (SheetActivate != null) SheetActivate(sh); }); }
		internal void OnSheetDeactivate(object sh) { Raise(() => { if (SheetDeactivate != null) SheetDeactivate(sh); }); }

		/// <summary>Makes the book the active one, raising Excel's deactivate and activate events in Excel's order.</summary>
		internal void SetActive(Workbook b)
		{
			if (active == b) return;
			Workbook old = active;
			active = b;
			if (old != null)
				Raise(() =>
				{
					if (WindowDeactivate != null) WindowDeactivate(old, old.window);
					if (WorkbookDeactivate != null) WorkbookDeactivate(old);
				});
			if (b != null)
				Raise(() => { if (WindowActivate != null) WindowActivate(b, b.window); });
		}

		internal Workbook AddBook(Workbook b)
		{
			books.Add(b);
			SetActive(b);
			return b;
		}

		internal void RemoveBook(Workbook b)
		{
			int i = books.IndexOf(b);
			books.Remove(b);
			b.closed = true;
			if (clip != null && clip.Sheet.book == b) clip = null;
			if (active == b) SetActive(books.Count == 0 ? null : books[Math.Max(0, i - 1)]);
		}

		internal Workbook FindBook(string name)
		{
			Func<string, string, bool> eq = (x, y) => string.Equals(x, y, StringComparison.OrdinalIgnoreCase);
			return books.FirstOrDefault(b => eq(b.FullName, name)) ?? books.FirstOrDefault(b => eq(b.Name, name))
				?? books.FirstOrDefault(b => eq(System.IO.Path.GetFileNameWithoutExtension(b.Name), name));
		}
	}

	public class Application : _Application { }

	/// <summary>What Copy put on the application's clipboard: the source cells, read when pasted.</summary>
	internal class ClipData
	{
		internal Worksheet Sheet;
		internal int[] Rows;
		internal int[] Cols;
	}

	public class AutoCorrect
	{
		public bool AutoExpandListRange { get; set; }
		public AutoCorrect() { AutoExpandListRange = true; }
	}

	public class Workbooks : IEnumerable
	{
		private readonly _Application app;
		internal Workbooks(_Application app) { this.app = app; }
		public int Count { get { return app.books.Count; } }

		public Workbook this[object Index]
		{
			get
			{
				if (Index is string) return app.FindBook((string)Index) ?? throw Ref.Fail();
				int i = Convert.ToInt32(Index);
				if (i < 1 || i > app.books.Count) throw Ref.Fail();
				return app.books[i - 1];
			}
		}

		/// <summary>A new book named BookN with one sheet, made active.</summary>
		public Workbook Add()
		{
			Workbook b = new Workbook(app, "Book" + (++app.bookCounter), null);
			b.AddSheet(null);
			b.Saved = true;
			return app.AddBook(b);
		}

		/// <summary>Reads an .xlsx, .xls or .csv file into a new workbook; a book already open under the same name is returned as it is.</summary>
		public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
			object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
			object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null)
		{
			// Only Filename is used; ReadOnly, Password, Delimiter and the other arguments are
			// ignored in this stub, whereas Excel applies them.
			string full = System.IO.Path.GetFullPath(Filename);
			Workbook open = app.books.FirstOrDefault(x => string.Equals(x.Name, System.IO.Path.GetFileName(full), StringComparison.OrdinalIgnoreCase));
			if (open != null)
			{
				if (!string.Equals(open.FullName, full, StringComparison.OrdinalIgnoreCase))
					throw Ref.Fail("A document with the name '" + open.Name + "' is already open.");
				open.Activate();
				return open;
			}
			if (!File.Exists(full)) throw Ref.Fail("'" + Filename + "' could not be found.");
			Workbook b = new Workbook(app, System.IO.Path.GetFileName(full), full);
			FileReader.Load(b, full);
			b.Saved = true;
			return app.AddBook(b);
		}

		public IEnumerator GetEnumerator() { return app.books.ToList().GetEnumerator(); }
	}

	public class Windows : IEnumerable
	{
		private readonly List<Window> items;
		internal Windows(IEnumerable<Window> items) { this.items = items.ToList(); }
		public int Count { get { return items.Count; } }
		/// <summary>
		/// Takes only a numeric index here, so a window caption throws, whereas Excel's Windows
		/// also accepts the window's name.
		/// </summary>
		public Window this[object Index] { get { return items[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}

	/// <summary>The one window of a workbook.</summary>
	public class Window
	{
		private readonly Workbook book;
		internal Window(Workbook book) { this.book = book; Visible = true; }
		public bool Visible { get; set; }
		/// <summary>0: the stand-in has no window of its own, so callers fall back to the active window.</summary>
		public int Hwnd { get { return 0; } }
		public object ActiveSheet { get { return book.ActiveSheet; } }
		/// <summary>
		/// Always maximized and read-only in this stub, whereas Excel reports the window's actual
		/// state and lets it be set.
		/// </summary>
		public XlWindowState WindowState { get { return XlWindowState.xlMaximized; } }
	}
}
