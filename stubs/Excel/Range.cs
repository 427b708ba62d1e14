// Stand-in for Excel's Range and Areas (Microsoft.Office.Interop.Excel): a set of rectangles on one
// sheet, reading and writing cells, addresses, copy and paste through the application's clipboard,
// special cells, current region and consolidation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>The indexed properties of the interop (Range[a, b], Resize[r, c], Offset[r, c]).</summary>
	public class RangeIndexer
	{
		private readonly Func<object, object, Range> get;
		internal RangeIndexer(Func<object, object, Range> get) { this.get = get; }
		public Range this[object a] { get { return get(a, Type.Missing); } }
		public Range this[object a, object b] { get { return get(a, b); } }
	}

	public interface Range : IEnumerable
	{
		Worksheet Worksheet { get; }
		Areas Areas { get; }
		Range Cells { get; }
		Range Rows { get; }
		Range Columns { get; }
		int Count { get; }
		int Row { get; }
		int Column { get; }
		object this[object RowIndex] { get; }
		object this[object RowIndex, object ColumnIndex] { get; }
		RangeIndexer Resize { get; }
		RangeIndexer Offset { get; }
		RangeIndexer Range { get; }
		Range get_Resize(object RowSize = null, object ColumnSize = null);
		Range get_Offset(object RowOffset = null, object ColumnOffset = null);
		object Value { get; set; }
		object get_Value(object RangeValueDataType = null);
		void set_Value(object RangeValueDataType, object value);
		/// <summary>
		/// Formula can only be read in this stub, unlike Excel, where it can also be set; formulas
		/// are written here through FormulaR1C1 or Value.
		/// </summary>
		object Formula { get; }
		object FormulaR1C1 { get; set; }
		object Text { get; }
		object NumberFormat { get; set; }
		object ColumnWidth { get; set; }
		object Hidden { get; set; }
		object MergeCells { get; }
		ListObject ListObject { get; }
		int ListHeaderRows { get; }
		Range CurrentRegion { get; }
		string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null);
		string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null);
		Range SpecialCells(XlCellType Type, object Value = null);
		object Select();
		object Copy(object Destination = null);
		object PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null);
		object Consolidate(object SourceRange = null, object Function = null, object TopRow = null, object LeftColumn = null, object CreateLinks = null);
	}

	public class Areas : IEnumerable
	{
		private readonly XlRange range;
		internal Areas(XlRange range) { this.range = range; }
		public int Count { get { return range.areas.Count; } }
		public Range this[int Index] { get { return new XlRange(range.sheet, range.areas[Index - 1]); } }
		public IEnumerator GetEnumerator() { return range.areas.Select(a => (Range)new XlRange(range.sheet, a)).GetEnumerator(); }
	}

	internal partial class XlRange : Range
	{
		internal enum Mode { Cells, Rows, Columns }
		internal readonly Worksheet sheet;
		internal readonly List<Rect> areas;
		internal readonly Mode mode;

		internal XlRange(Worksheet sheet, Rect r) : this(sheet, new List<Rect> { r }) { }
		internal XlRange(Worksheet sheet, List<Rect> areas, Mode mode = Mode.Cells)
		{
			if (areas.Count == 0 || areas.Any(a => !a.Valid)) throw Ref.Fail();
			this.sheet = sheet;
			this.areas = areas;
			this.mode = mode;
		}

		private Rect A { get { return areas[0]; } }
		private _Application App { get { return sheet.book.app; } }
		private static bool Missing(object o) { return o == null || o is System.Reflection.Missing; }

		public Worksheet Worksheet { get { return _Workbook.Alive(sheet) ? sheet : throw Ref.Fail("The object invoked has disconnected from its clients."); } }
		public Areas Areas { get { return new Areas(this); } }
		public Range Cells { get { return new XlRange(sheet, areas, Mode.Cells); } }
		public Range Rows { get { return new XlRange(sheet, areas, Mode.Rows); } }
		public Range Columns { get { return new XlRange(sheet, areas, Mode.Columns); } }
		public int Row { get { return A.R1; } }
		public int Column { get { return A.C1; } }

		/// <summary>Rows for a Rows range, columns for a Columns range, else cells (as Excel counts).</summary>
		public int Count
		{
			get
			{
				if (mode == Mode.Rows) return areas.Sum(a => a.Rows);
				if (mode == Mode.Columns) return areas.Sum(a => a.Cols);
				// Cell counts past int.MaxValue are capped at int.MaxValue here, whereas Excel
				// fails with an overflow when Count of a cell range exceeds it, as for a whole
				// sheet.
				return CellCount;
			}
		}

		internal int CellCount { get { return (int)Math.Min(int.MaxValue, areas.Sum(a => (long)a.Rows * a.Cols)); } }

		/// <summary>One index: the n-th row, column or cell (row by row); two: the cell at that row and column counted from the range's top-left, which may lie outside it.</summary>
		public object this[object RowIndex] { get { return this[RowIndex, Type.Missing]; } }
		public object this[object RowIndex, object ColumnIndex]
		{
			get
			{
				int i = Convert.ToInt32(RowIndex);
				if (!Missing(ColumnIndex))
					return new XlRange(sheet, new List<Rect> { Cell(A.R1 + i - 1, A.C1 + Convert.ToInt32(ColumnIndex) - 1) }, mode);
				if (mode == Mode.Rows) return new XlRange(sheet, new List<Rect> { new Rect(A.R1 + i - 1, A.C1, A.R1 + i - 1, A.C2) }, mode);
				if (mode == Mode.Columns) return new XlRange(sheet, new List<Rect> { new Rect(A.R1, A.C1 + i - 1, A.R2, A.C1 + i - 1) }, mode);
				return new XlRange(sheet, Cell(A.R1 + (i - 1) / A.Cols, A.C1 + (i - 1) % A.Cols));
			}
		}

		private static Rect Cell(int r, int c) { return new Rect(r, c, r, c); }

		public RangeIndexer Resize { get { return new RangeIndexer(get_Resize); } }
		public RangeIndexer Offset { get { return new RangeIndexer(get_Offset); } }
		RangeIndexer Range.Range { get { return new RangeIndexer(get_Range); } }

		public Range get_Resize(object RowSize = null, object ColumnSize = null)
		{
			int rows = Missing(RowSize) ? A.Rows : Convert.ToInt32(RowSize), cols = Missing(ColumnSize) ? A.Cols : Convert.ToInt32(ColumnSize);
			if (rows < 1 || cols < 1) throw Ref.Fail();
			return new XlRange(sheet, new Rect(A.R1, A.C1, A.R1 + rows - 1, A.C1 + cols - 1));
		}

		public Range get_Offset(object RowOffset = null, object ColumnOffset = null)
		{
			int dr = Missing(RowOffset) ? 0 : Convert.ToInt32(RowOffset), dc = Missing(ColumnOffset) ? 0 : Convert.ToInt32(ColumnOffset);
			return new XlRange(sheet, areas.Select(a => new Rect(a.R1 + dr, a.C1 + dc, a.R2 + dr, a.C2 + dc)).ToList());
		}

		/// <summary>Addresses are read relative to this range's top-left cell; two ranges give the rectangle spanning both.</summary>
		public Range get_Range(object Cell1, object Cell2 = null)
		{
			Func<object, XlRange> one = o => o is XlRange ? (XlRange)o : (XlRange)Ref.RangeOf(App, sheet, o, null).get_Offset(A.R1 - 1, A.C1 - 1);
			XlRange a = one(Cell1);
			if (Missing(Cell2)) return a;
			XlRange b = one(Cell2);
			return new XlRange(sheet, new Rect(Math.Min(a.A.R1, b.A.R1), Math.Min(a.A.C1, b.A.C1), Math.Max(a.A.R2, b.A.R2), Math.Max(a.A.C2, b.A.C2)));
		}

		internal IEnumerable<KeyValuePair<int, int>> CellsOf(Rect a)
		{
			for (int r = a.R1; r <= a.R2; r++)
				for (int c = a.C1; c <= a.C2; c++)
					yield return new KeyValuePair<int, int>(r, c);
		}

		/// <summary>The cells that hold something, within the rectangle, without walking a whole sheet.</summary>
		internal IEnumerable<KeyValuePair<int, int>> UsedCellsOf(Rect a)
		{
			Rect? u = a.Intersect(sheet.UsedRect());
			return u == null || sheet.cells.Count == 0 ? Enumerable.Empty<KeyValuePair<int, int>>() : CellsOf(u.Value).Where(p => sheet.Get(p.Key, p.Value) != null);
		}

		/// <summary>One cell's value, or a 1-based array of the first area's (empty cells get 'empty').</summary>
		private object Grid(Func<int, int, object> f, object empty = null)
		{
			if (A.Rows == 1 && A.Cols == 1) return f(A.R1, A.C1);
			Rect a = A;
			if ((long)a.Rows * a.Cols > 20000000) a = a.Intersect(sheet.UsedRect()) ?? new Rect(a.R1, a.C1, a.R1, a.C1);
			object[,] v = (object[,])Array.CreateInstance(typeof(object), new[] { A.Rows, A.Cols }, new[] { 1, 1 });
			if (empty != null) for (int i = 1; i <= A.Rows; i++) for (int j = 1; j <= A.Cols; j++) v[i, j] = empty;
			foreach (var p in UsedCellsOf(a)) v[p.Key - A.R1 + 1, p.Value - A.C1 + 1] = f(p.Key, p.Value);
			return v;
		}

		/// <summary>A scalar goes to every cell; a 2-D array fills the cells from the top-left.</summary>
		private void Fill(object value, Action<int, int, object> put)
		{
			Array arr = value as Array;
			if (arr != null && arr.Rank == 2)
			{
				int lr = arr.GetLowerBound(0), lc = arr.GetLowerBound(1);
				foreach (var p in CellsOf(A))
				{
					int i = p.Key - A.R1 + lr, j = p.Value - A.C1 + lc;
					if (i <= arr.GetUpperBound(0) && j <= arr.GetUpperBound(1)) put(p.Key, p.Value, arr.GetValue(i, j));
				}
			}
			else if (arr != null && arr.Rank == 1)
			{
				for (int j = 0; j < arr.Length && j < A.Cols; j++)
					for (int r = A.R1; r <= A.R2; r++) put(r, A.C1 + j, arr.GetValue(arr.GetLowerBound(0) + j));
			}
			else
				foreach (Rect a in areas)
					foreach (var p in value == null ? UsedCellsOf(a) : CellsOf(a)) put(p.Key, p.Value, value);
		}

		public object Value { get { return get_Value(); } set { set_Value(null, value); } }
		/// <summary>
		/// The RangeValueDataType argument is ignored, and a stored number comes back as a double
		/// even under a date format, where Excel's Value gives a DateTime.
		/// </summary>
		public object get_Value(object RangeValueDataType = null) { return Grid((r, c) => Ref.ValueAt(sheet, r, c)); }
		/// <summary>
		/// The RangeValueDataType argument is ignored here, so every value is taken as typed input,
		/// while Excel reads other kinds of data, such as an XML spreadsheet, through it.
		/// </summary>
		public void set_Value(object RangeValueDataType, object value) { Fill(value, (r, c, v) => Ref.SetInput(sheet, r, c, v, false)); }

		public object Formula { get { return Grid((r, c) => Ref.FormulaAt(sheet, r, c, XlReferenceStyle.xlA1), ""); } }

		public object FormulaR1C1
		{
			get { return Grid((r, c) => Ref.FormulaAt(sheet, r, c, XlReferenceStyle.xlR1C1), ""); }
			set { Fill(value, (r, c, v) => Ref.SetInput(sheet, r, c, v, true)); }
		}

		/// <summary>The shown text of the cells, or null when they differ.</summary>
		public object Text { get { return Common(A, (r, c) => Ref.TextAt(sheet, r, c)); } }

		public object NumberFormat
		{
			get { return Common(A, (r, c) => { Cell x = sheet.Get(r, c); return x == null ? "General" : x.NumberFormat; }); }
			set { foreach (Rect a in areas) foreach (var p in CellsOf(a)) { Cell x = sheet.GetOrAdd(p.Key, p.Value); x.NumberFormat = Convert.ToString(value); sheet.Put(p.Key, p.Value, x); } }
		}

		private object Common(Rect a, Func<int, int, object> f)
		{
			object first = f(a.R1, a.C1);
			if ((long)a.Rows * a.Cols > 1000000) return first;
			foreach (var p in CellsOf(a)) if (!Equals(f(p.Key, p.Value), first)) return null;
			return first;
		}

		public object ColumnWidth
		{
			get
			{
				double w = sheet.Width(A.C1);
				for (int c = A.C1; c <= A.C2; c++) if (sheet.Width(c) != w) return null;
				return w;
			}
			set { if (value != null) for (int c = A.C1; c <= A.C2; c++) sheet.widths[c] = Convert.ToDouble(value); }
		}

		/// <summary>True when every cell is in a hidden row or column, false when none is, else null. Set on whole rows or columns.</summary>
		public object Hidden
		{
			get
			{
				bool any = false, all = true;
				foreach (Rect a in areas)
				{
					bool cols = Enumerable.Range(a.C1, a.Cols).All(sheet.ColHidden), rows = Enumerable.Range(a.R1, a.Rows).All(sheet.RowHidden);
					bool anyCol = sheet.hiddenCols.Any(c => c >= a.C1 && c <= a.C2), anyRow = sheet.hiddenRows.Any(r => r >= a.R1 && r <= a.R2);
					all &= cols || rows;
					any |= anyCol || anyRow;
				}
				return all ? true : any ? (object)null : false;
			}
			set
			{
				bool h = Convert.ToBoolean(value);
				foreach (Rect a in areas)
				{
					bool wholeRows = a.C1 == 1 && a.C2 == Rect.MaxCol, wholeCols = a.R1 == 1 && a.R2 == Rect.MaxRow;
					if (!wholeRows && !wholeCols) throw Ref.Fail("Unable to set the Hidden property of the Range class");
					for (int i = wholeRows ? a.R1 : a.C1; i <= (wholeRows ? a.R2 : a.C2); i++)
					{
						HashSet<int> set = wholeRows ? sheet.hiddenRows : sheet.hiddenCols;
						if (h) set.Add(i); else set.Remove(i);
					}
				}
			}
		}

		/// <summary>True when the range lies within merged areas only, false when it touches none, else null. </summary>
		public object MergeCells
		{
			get
			{
				bool any = false, all = true;
				foreach (Rect a in areas)
				{
					List<Rect> hit = sheet.merged.Where(m => m.Intersect(a) != null).ToList();
					any |= hit.Count > 0;
					all &= CellsOf(a).All(p => hit.Any(m => m.Contains(p.Key, p.Value)));
				}
				return all && any ? true : any ? (object)null : false;
			}
		}

		public ListObject ListObject { get { return sheet.tables.FirstOrDefault(t => t.rect.Contains(A.R1, A.C1)); } }

		/// <summary>The header rows Excel finds at the top of the range: a table's header row, or a first row of text over rows that hold numbers.</summary>
		public int ListHeaderRows
		{
			get
			{
				ListObject t = ListObject;
				if (t != null) return t.ShowHeaders && t.rect.R1 == A.R1 ? 1 : 0;
				Rect a = A.Intersect(sheet.UsedRect()) ?? A;
				if (a.Rows < 2) return 0;
				List<object> head = Enumerable.Range(a.C1, a.Cols).Select(c => Ref.ValueAt(sheet, a.R1, c)).ToList();
				if (!head.Any(v => v != null) || head.Any(v => v != null && !(v is string))) return 0;
				for (int c = a.C1; c <= a.C2; c++)
					for (int r = a.R1 + 1; r <= a.R2; r++)
					{
						object v = Ref.ValueAt(sheet, r, c);
						if (v != null && !(v is string)) return 1;
					}
				return 0;
			}
		}

		/// <summary>The block around the range bounded by empty rows and columns.</summary>
		public Range CurrentRegion
		{
			get
			{
				Rect a = A;
				Func<int, int, bool> filled = (r, c) => r >= 1 && c >= 1 && r <= Rect.MaxRow && c <= Rect.MaxCol && sheet.Get(r, c) != null && (sheet.Get(r, c).Value != null || sheet.Get(r, c).Formula != null);
				bool grown = true;
				while (grown)
				{
					grown = false;
					int r1 = a.R1 - 1, r2 = a.R2 + 1, c1 = a.C1 - 1, c2 = a.C2 + 1;
					if (Enumerable.Range(c1, c2 - c1 + 1).Any(c => filled(r1, c))) { a.R1--; grown = true; }
					if (Enumerable.Range(c1, c2 - c1 + 1).Any(c => filled(r2, c))) { a.R2++; grown = true; }
					if (Enumerable.Range(r1, r2 - r1 + 1).Any(r => filled(r, c1))) { a.C1--; grown = true; }
					if (Enumerable.Range(r1, r2 - r1 + 1).Any(r => filled(r, c2))) { a.C2++; grown = true; }
				}
				return new XlRange(sheet, a);
			}
		}

		public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
		{
			bool ra = Missing(RowAbsolute) || Convert.ToBoolean(RowAbsolute), ca = Missing(ColumnAbsolute) || Convert.ToBoolean(ColumnAbsolute);
			bool ext = !Missing(External) && Convert.ToBoolean(External);
			XlRange rel = RelativeTo as XlRange;
			string prefix = ext ? Ref.ExternalPrefix(sheet) : "";
			return string.Join(",", areas.Select(a => prefix + Ref.Format(a, ra, ca, ReferenceStyle, rel == null ? 1 : rel.A.R1, rel == null ? 1 : rel.A.C1)));
		}

		/// <summary>
		/// Gives the same text as get_Address here, while Excel's AddressLocal writes R1C1
		/// addresses with the row and column letters of the user's language.
		/// </summary>
		public string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, XlReferenceStyle ReferenceStyle = XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
		{
			return get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);
		}

		/// <summary>
		/// Only records the range as the sheet's selection: the sheet is neither activated nor
		/// checked, whereas Excel fails to select cells on a sheet that is not active.
		/// </summary>
		public object Select() { sheet.selection = this; return true; }

		public IEnumerator GetEnumerator()
		{
			int n = Count;
			for (int i = 1; i <= n && areas.Count == 1; i++) yield return this[i];
			if (areas.Count > 1) foreach (Rect a in areas) foreach (object o in new XlRange(sheet, new List<Rect> { a }, mode)) yield return o;
		}
	}
}
