// Stand-in for Excel's copy, paste, special cells, filter and consolidation on a Range
// (Microsoft.Office.Interop.Excel.Range: Copy, PasteSpecial, Worksheet.Paste, SpecialCells, Consolidate).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
	internal partial class XlRange
	{
		/// <summary>Puts the range on the application's clipboard (rows and columns of all areas, as Excel copies a filtered block), or pastes it all at Destination.</summary>
		public object Copy(object Destination = null)
		{
			App.clip = new ClipData
			{
				Sheet = sheet,
				Rows = areas.SelectMany(a => Enumerable.Range(a.R1, a.Rows)).Distinct().OrderBy(x => x).ToArray(),
				Cols = areas.SelectMany(a => Enumerable.Range(a.C1, a.Cols)).Distinct().OrderBy(x => x).ToArray()
			};
			if (Missing(Destination)) return true;
			((XlRange)Destination).PasteSpecial(XlPasteType.xlPasteAll);
			App.clip = null;
			return true;
		}

		private ClipData Clip { get { return App.clip ?? throw Ref.Fail("PasteSpecial method of Range class failed"); } }

		/// <summary>Pastes the clipboard at this range's top-left cell: everything, formulas, values, number formats or formats, optionally skipping blanks or transposed.</summary>
		public object PasteSpecial(XlPasteType Paste = XlPasteType.xlPasteAll, XlPasteSpecialOperation Operation = XlPasteSpecialOperation.xlPasteSpecialOperationNone, object SkipBlanks = null, object Transpose = null)
		{
			ClipData clip = Clip;
			bool skip = !Missing(SkipBlanks) && Convert.ToBoolean(SkipBlanks), tr = !Missing(Transpose) && Convert.ToBoolean(Transpose);
			int rows = tr ? clip.Cols.Length : clip.Rows.Length, cols = tr ? clip.Rows.Length : clip.Cols.Length;
			Rect dest = new Rect(A.R1, A.C1, A.R1 + rows - 1, A.C1 + cols - 1);
			if (!dest.Valid) throw Ref.Fail();
			// The source is read whole before writing, as the two may overlap; only cells that exist are
			// visited, and a destination cell with no source cell is blanked unless blanks are skipped.
			var src = new Dictionary<long, Tuple<Cell, object>>();
			foreach (long k in clip.Sheet.cells.Keys.ToList())
			{
				int i = Array.BinarySearch(clip.Rows, (int)(k >> 15)), j = Array.BinarySearch(clip.Cols, (int)(k & 0x7fff));
				if (i < 0 || j < 0) continue;
				Cell x = clip.Sheet.cells[k];
				src[_Worksheet.Key(A.R1 + (tr ? j : i), A.C1 + (tr ? i : j))] = Tuple.Create(x.Clone(), Ref.ValueAt(clip.Sheet, clip.Rows[i], clip.Cols[j]));
			}
			if (!skip)
				foreach (long k in sheet.cells.Keys.Where(k => dest.Contains((int)(k >> 15), (int)(k & 0x7fff)) && !src.ContainsKey(k)).ToList())
					src[k] = Tuple.Create((Cell)null, (object)null);
			bool formulas = Paste == XlPasteType.xlPasteAll || Paste == XlPasteType.xlPasteAllExceptBorders || Paste == XlPasteType.xlPasteFormulas || Paste == XlPasteType.xlPasteFormulasAndNumberFormats;
			bool values = Paste == XlPasteType.xlPasteValues || Paste == XlPasteType.xlPasteValuesAndNumberFormats;
			bool formats = Paste != XlPasteType.xlPasteFormulas && Paste != XlPasteType.xlPasteValues;
			foreach (var s in src)
			{
				int r = (int)(s.Key >> 15), c = (int)(s.Key & 0x7fff);
				Cell from = s.Value.Item1;
				if (skip && from.Value == null && from.Formula == null && !formats) continue;
				Cell x = sheet.Get(r, c) ?? new Cell();
				if (formulas || values)
				{
					x.Formula = formulas && from != null ? from.Formula : null;
					x.Value = formulas ? (from == null ? null : from.Value) : s.Value.Item2;
				}
				if (formats) x.NumberFormat = from == null ? "General" : from.NumberFormat;
				sheet.Put(r, c, x);
				if (x.Formula != null) x.Value = Ref.Eval(sheet, r, c, x);
			}
			new XlRange(sheet, dest).Select();
			return true;
		}

		/// <summary>Worksheet.Paste with Link: each pasted cell refers to its source cell (absolute for one cell, relative for a block).</summary>
		internal void PasteLinks()
		{
			ClipData clip = Clip;
			bool one = clip.Rows.Length == 1 && clip.Cols.Length == 1;
			string prefix = Ref.PrefixFrom(sheet, clip.Sheet);
			for (int i = 0; i < clip.Rows.Length; i++)
				for (int j = 0; j < clip.Cols.Length; j++)
				{
					int r = A.R1 + i, c = A.C1 + j;
					Rect s = new Rect(clip.Rows[i], clip.Cols[j], clip.Rows[i], clip.Cols[j]);
					Ref.SetInput(sheet, r, c, "=" + prefix + Ref.Format(s, one, one, XlReferenceStyle.xlR1C1, r, c), true);
				}
			new XlRange(sheet, new Rect(A.R1, A.C1, A.R1 + clip.Rows.Length - 1, A.C1 + clip.Cols.Length - 1)).Select();
		}

		/// <summary>
		/// Visible cells, constants or formulas (Value: xlNumbers 1, xlTextValues 2, xlLogical 4, xlErrors 16, added), or the
		/// sheet's last used cell. A single cell stands for the used range, as in Excel; no cell found fails, as in Excel.
		/// </summary>
		public Range SpecialCells(XlCellType Type, object Value = null)
		{
			if (Type == XlCellType.xlCellTypeLastCell)
			{
				Rect u = sheet.UsedRect();
				return new XlRange(sheet, new Rect(u.R2, u.C2, u.R2, u.C2));
			}
			List<Rect> within = CellCount == 1 ? new List<Rect> { sheet.UsedRect() } : areas;
			List<Rect> found = new List<Rect>();
			if (Type == XlCellType.xlCellTypeVisible)
			{
				foreach (Rect a in within)
				{
					var rowRuns = Runs(Enumerable.Range(a.R1, a.Rows).Where(r => !sheet.RowHidden(r)));
					var colRuns = Runs(Enumerable.Range(a.C1, a.Cols).Where(c => !sheet.ColHidden(c)));
					foreach (var rr in rowRuns) foreach (var cc in colRuns) found.Add(new Rect(rr.Item1, cc.Item1, rr.Item2, cc.Item2));
				}
			}
			else
			{
				int kinds = Missing(Value) ? 23 : Convert.ToInt32(Value);
				Func<int, int, bool> take = (r, c) =>
				{
					Cell x = sheet.Get(r, c);
					if (x == null || (x.Formula != null) != (Type == XlCellType.xlCellTypeFormulas)) return false;
					object v = Ref.ValueAt(sheet, r, c);
					if (v == null) return false;
					int kind = v is string ? 2 : v is bool ? 4 : v is int ? 16 : 1;
					return (kinds & kind) != 0;
				};
				foreach (Rect a in within)
				{
					foreach (var p in UsedCellsOf(a).Where(p => take(p.Key, p.Value)))
					{
						int last = found.Count - 1;
						if (last >= 0 && found[last].R1 == p.Key && found[last].R2 == p.Key && found[last].C2 == p.Value - 1) found[last] = new Rect(p.Key, found[last].C1, p.Key, p.Value);
						else found.Add(new Rect(p.Key, p.Value, p.Key, p.Value));
					}
				}
			}
			if (found.Count == 0) throw Ref.Fail("No cells were found.");
			return new XlRange(sheet, found);
		}

		private static List<Tuple<int, int>> Runs(IEnumerable<int> items)
		{
			List<Tuple<int, int>> runs = new List<Tuple<int, int>>();
			foreach (int i in items)
			{
				if (runs.Count > 0 && runs[runs.Count - 1].Item2 == i - 1) runs[runs.Count - 1] = Tuple.Create(runs[runs.Count - 1].Item1, i);
				else runs.Add(Tuple.Create(i, i));
			}
			return runs;
		}

		public object Consolidate(object SourceRange = null, object Function = null, object TopRow = null, object LeftColumn = null, object CreateLinks = null)
		{
			Consolidation.Run(this, SourceRange, Missing(Function) ? (int)XlConsolidationFunction.xlSum : Convert.ToInt32(Function),
				!Missing(TopRow) && Convert.ToBoolean(TopRow), !Missing(LeftColumn) && Convert.ToBoolean(LeftColumn), !Missing(CreateLinks) && Convert.ToBoolean(CreateLinks));
			return true;
		}
	}
}
