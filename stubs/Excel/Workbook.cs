// Stand-in for Excel's workbooks and worksheets (Microsoft.Office.Interop.Excel: _Workbook, Workbook,
// Sheets, _Worksheet, Worksheet, ListObject, ListRows, AutoFilter): books hold sheets, a
// sheet holds its cells (value or formula, number format), hidden rows and columns, column widths,
// merged areas, tables and its filter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
	public class _Workbook
	{
		internal readonly _Application app;
		internal readonly List<Worksheet> sheets = new List<Worksheet>();
		internal Worksheet active;
		internal int sheetCounter;
		internal bool closed;
		internal readonly Window window;
		private readonly string fullName;

		internal _Workbook(_Application app, string name, string fullName)
		{
			this.app = app;
			Name = name;
			this.fullName = fullName;
			window = new Window((Workbook)this);
		}

		public Application Application { get { return app.Application; } }
		public string Name { get; private set; }
		/// <summary>The file's full path; a book never saved answers its name, as in Excel.</summary>
		public string FullName { get { return fullName ?? Name; } }
		public string Path { get { return fullName == null ? "" : System.IO.Path.GetDirectoryName(fullName); } }
		public bool Saved { get; set; }
		public bool ProtectStructure { get; private set; }
		public void Protect(object Structure = null) { ProtectStructure = Structure == null || Structure is System.Reflection.Missing || Convert.ToBoolean(Structure); }
		public Sheets Sheets { get { return new Sheets((Workbook)this, sheets); } }
		public Sheets Worksheets { get { return Sheets; } }
		public Windows Windows { get { return new Windows(new[] { window }); } }
		public object ActiveSheet { get { return active; } }

		public void Activate() { app.SetActive((Workbook)this); }

		/// <summary>Closes the book (changes are not written back to its file).</summary>
		public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
		{
			app.RemoveBook((Workbook)this);
		}

		internal Worksheet AddSheet(Worksheet before)
		{
			Worksheet s = new Worksheet((Workbook)this, NextSheetName());
			sheets.Insert(before == null ? sheets.Count : sheets.IndexOf(before), s);
			if (active == null) active = s;
			Saved = false;
			return s;
		}

		internal string NextSheetName()
		{
			string n;
			do n = "Sheet" + (++sheetCounter); while (sheets.Any(x => string.Equals(x.Name, n, StringComparison.OrdinalIgnoreCase)));
			return n;
		}

		/// <summary>Whether the sheet is still in an open book; objects of a closed book or deleted sheet fail as Excel's do.</summary>
		internal static bool Alive(Worksheet s) { return !s.book.closed && s.book.sheets.Contains(s); }

		internal Worksheet FindSheet(string name)
		{
			return sheets.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	public class Workbook : _Workbook
	{
		internal Workbook(_Application app, string name, string fullName) : base(app, name, fullName) { }
	}

	public class Sheets : IEnumerable
	{
		private readonly Workbook book;
		private readonly List<Worksheet> items;
		internal Sheets(Workbook book, List<Worksheet> items) { this.book = book; this.items = items; }
		public int Count { get { return items.Count; } }

		public object this[object Index]
		{
			get
			{
				if (Index is string) return items.FirstOrDefault(s => string.Equals(s.Name, (string)Index, StringComparison.OrdinalIgnoreCase)) ?? throw Ref.Fail();
				int i = Convert.ToInt32(Index);
				if (i < 1 || i > items.Count) throw Ref.Fail();
				return items[i - 1];
			}
		}

		/// <summary>Adds Count new sheets before Before, after After, or else before the active sheet; the last one added is made active and returned.</summary>
		public object Add(object Before = null, object After = null, object Count = null, object Type = null)
		{
			if (book.ProtectStructure || Type != null && !(Type is System.Reflection.Missing) && Convert.ToInt32(Type) != (int)XlSheetType.xlWorksheet) throw Ref.Fail();
			int n = (Count == null || Count is System.Reflection.Missing) ? 1 : Convert.ToInt32(Count);
			Worksheet before = Before as Worksheet, after = After as Worksheet, s = null;
			for (int i = 0; i < n; i++)
			{
				Worksheet at = before;
				if (at == null && after != null)
				{
					int k = book.sheets.IndexOf(after) + 1;
					at = k < book.sheets.Count ? book.sheets[k] : null;
				}
				else if (at == null && Before == null || at == null && Before is System.Reflection.Missing)
					at = book.active;
				s = book.AddSheet(at);
				if (after != null) after = s;
			}
			s.Activate();
			return s;
		}

		public IEnumerator GetEnumerator() { return items.ToList().GetEnumerator(); }
	}

	public class _Worksheet
	{
		internal readonly Workbook book;
		internal readonly Dictionary<long, Cell> cells = new Dictionary<long, Cell>();
		internal readonly HashSet<int> hiddenRows = new HashSet<int>();
		internal readonly HashSet<int> hiddenCols = new HashSet<int>();
		internal readonly Dictionary<int, double> widths = new Dictionary<int, double>();
		internal readonly List<Rect> merged = new List<Rect>();
		internal readonly List<ListObject> tables = new List<ListObject>();
		internal Range selection;
		private string name;
		internal XlSheetVisibility visible = XlSheetVisibility.xlSheetVisible;

		internal _Worksheet(Workbook book, string name)
		{
			this.book = book;
			this.name = name;
			selection = new XlRange((Worksheet)this, new Rect(1, 1, 1, 1));
		}

		public Application Application { get { return book.Application; } }
		public object Parent { get { return book; } }
		public bool ProtectContents { get; private set; }
		public AutoFilter AutoFilter { get; }

		public string Name
		{
			get { return name; }
			set
			{
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(@"[]:*?/\".ToCharArray()) >= 0 || value.StartsWith("'") || value.EndsWith("'")
					|| book.sheets.Any(s => s != this && string.Equals(s.Name, value, StringComparison.OrdinalIgnoreCase)))
					throw Ref.Fail("That sheet name is not valid or is already taken.");
				name = value;
			}
		}

		public XlSheetVisibility Visible { get { return visible; } }

		public Range Cells { get { return new XlRange((Worksheet)this, Rect.All); } }
		public Range Rows { get { return new XlRange((Worksheet)this, new List<Rect> { Rect.All }, XlRange.Mode.Rows); } }
		public Range Columns { get { return new XlRange((Worksheet)this, new List<Rect> { Rect.All }, XlRange.Mode.Columns); } }
		public RangeIndexer Range { get { return new RangeIndexer((a, b) => Ref.RangeOf(book.app, (Worksheet)this, a, b)); } }
		public Range get_Range(object Cell1, object Cell2 = null) { return Range[Cell1, Cell2 ?? Type.Missing]; }

		/// <summary>From the first to the last row and column that hold a value, a formula or a number format; A1 on an empty sheet.</summary>
		public Range UsedRange { get { return new XlRange((Worksheet)this, UsedRect()); } }

		private Rect? used;

		internal Rect UsedRect()
		{
			if (used != null) return used.Value;
			if (cells.Count == 0) return new Rect(1, 1, 1, 1);
			int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 0, c2 = 0;
			foreach (long k in cells.Keys)
			{
				int r = (int)(k >> 15), c = (int)(k & 0x7fff);
				r1 = Math.Min(r1, r); r2 = Math.Max(r2, r); c1 = Math.Min(c1, c); c2 = Math.Max(c2, c);
			}
			return (used = new Rect(r1, c1, r2, c2)).Value;
		}

		public void Activate()
		{
			Workbook b = book;
			if (b.app.active != b) b.Activate();
			if (b.active == this) return;
			Worksheet old = b.active;
			b.active = (Worksheet)this;
			if (old != null) b.app.OnSheetDeactivate(old);
			b.app.OnSheetActivate(this);
		}

		/// <summary>Deletes the sheet; the sheet after it (else before it) becomes active. The last visible sheet can't be deleted.</summary>
		public void Delete()
		{
			if (book.ProtectStructure || book.sheets.Count(s => s.visible == XlSheetVisibility.xlSheetVisible && s != this) == 0) throw Ref.Fail("A workbook must contain at least one visible worksheet.");
			int i = book.sheets.IndexOf((Worksheet)this);
			book.sheets.Remove((Worksheet)this);
			if (book.app.clip != null && book.app.clip.Sheet == this) book.app.clip = null;
			if (book.active == this)
			{
				Worksheet next = book.sheets[Math.Min(i, book.sheets.Count - 1)];
				book.active = book.app.active == book ? null : next;
				if (book.active == null) next.Activate();
			}
		}

		public void Protect() { ProtectContents = true; }

		/// <summary>Pastes the clipboard at Destination, or at the selection; with Link, each cell gets a formula referring to its source.</summary>
		public void Paste(object Destination = null, object Link = null)
		{
			XlRange dest = (Destination as XlRange) ?? (XlRange)selection;
			if (Link is bool && (bool)Link) dest.PasteLinks();
			else dest.PasteSpecial(XlPasteType.xlPasteAll);
		}

		internal static long Key(int r, int c) { return ((long)r << 15) | (long)c; }

		internal Cell Get(int r, int c) { Cell x; cells.TryGetValue(Key(r, c), out x); return x; }

		internal Cell GetOrAdd(int r, int c)
		{
			Cell x;
			if (!cells.TryGetValue(Key(r, c), out x)) { cells[Key(r, c)] = x = new Cell(); used = null; }
			return x;
		}

		internal void Put(int r, int c, Cell x)
		{
			if (x == null || x.IsEmpty) cells.Remove(Key(r, c)); else cells[Key(r, c)] = x;
			used = null;
			book.Saved = false;
		}

		internal bool RowHidden(int r) { return hiddenRows.Contains(r); }
		internal bool ColHidden(int c) { return hiddenCols.Contains(c); }
		internal double Width(int c) { double w; return widths.TryGetValue(c, out w) ? w : 8.43; }
	}

	public class Worksheet : _Worksheet
	{
		internal Worksheet(Workbook book, string name) : base(book, name) { }
	}

	/// <summary>One cell: a constant value or a formula (kept in R1C1 with its last computed value) and a number format.</summary>
	internal class Cell
	{
		internal object Value;
		internal string Formula;
		internal string NumberFormat = "General";
		internal bool IsEmpty { get { return Value == null && Formula == null && NumberFormat == "General"; } }
		internal Cell Clone() { return (Cell)MemberwiseClone(); }
	}

	/// <summary>A rectangle of cells, 1-based and inclusive.</summary>
	internal struct Rect
	{
		internal const int MaxRow = 1048576, MaxCol = 16384;
		internal static readonly Rect All = new Rect(1, 1, MaxRow, MaxCol);
		internal int R1, C1, R2, C2;
		internal Rect(int r1, int c1, int r2, int c2) { R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2); }
		internal int Rows { get { return R2 - R1 + 1; } }
		internal int Cols { get { return C2 - C1 + 1; } }
		internal bool Contains(int r, int c) { return r >= R1 && r <= R2 && c >= C1 && c <= C2; }
		internal bool Valid { get { return R1 >= 1 && C1 >= 1 && R2 <= MaxRow && C2 <= MaxCol; } }
		internal Rect? Intersect(Rect o)
		{
			Rect x = new Rect { R1 = Math.Max(R1, o.R1), C1 = Math.Max(C1, o.C1), R2 = Math.Min(R2, o.R2), C2 = Math.Min(C2, o.C2) };
			return x.R1 <= x.R2 && x.C1 <= x.C2 ? x : (Rect?)null;
		}
	}

	/// <summary>A table on a sheet: its range, whether its first row is the header, and its filter.</summary>
	public class ListObject
	{
		private readonly Worksheet sheet;
		internal Rect rect;
		internal ListObject(Worksheet sheet, Rect rect, bool headers)
		{
			this.sheet = sheet;
			this.rect = rect;
			ShowHeaders = headers;
			AutoFilter = new AutoFilter(sheet, rect);
		}
		public bool ShowHeaders { get; set; }
		public AutoFilter AutoFilter { get; private set; }
		public Range HeaderRowRange { get { return ShowHeaders ? new XlRange(sheet, new Rect(rect.R1, rect.C1, rect.R1, rect.C2)) : null; } }
		public Range DataBodyRange { get { int r1 = rect.R1 + (ShowHeaders ? 1 : 0); return r1 > rect.R2 ? null : new XlRange(sheet, new Rect(r1, rect.C1, rect.R2, rect.C2)); } }
		public ListRows ListRows { get { return new ListRows(rect.Rows - (ShowHeaders ? 1 : 0)); } }
	}

	public class ListRows
	{
		internal ListRows(int count) { Count = count; }
		public int Count { get; private set; }
	}

	/// <summary>A filter over a range: FilterMode tells whether a criterion hides rows.</summary>
	public class AutoFilter
	{
		private readonly Worksheet sheet;
		internal Rect rect;
		internal AutoFilter(Worksheet sheet, Rect rect) { this.sheet = sheet; this.rect = rect; }
		public bool FilterMode { get; }
		public Range Range { get { return new XlRange(sheet, rect); } }
	}
}
