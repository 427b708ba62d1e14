// Stand-in for Excel's Range.Consolidate (Microsoft.Office.Interop.Excel): sources combined by position or by
// top-row / left-column labels with one of Excel's consolidation functions, as values or, with links, as an
// outline of hidden link rows under summary formulas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
	internal static class Consolidation
	{
		internal class Function
		{
			internal int Id;
			internal string Name;
			internal Func<List<double>, int, object> Calc;

			/// <summary>Numbers (dates as their serial numbers) only, except COUNTA which counts every value; an error among them is the result. None gives null, or in a formula what Excel's function gives.</summary>
			internal object Apply(List<object> values, bool formula = true)
			{
				object err = values.FirstOrDefault(v => v is int);
				if (err != null) return err;
				List<double> nums = values.Select(v => v is DateTime ? ((DateTime)v).ToOADate() : v).OfType<double>().ToList();
				int all = values.Count(v => v != null && !(v is string && (string)v == ""));
				if ((Name == "COUNTA" ? all : nums.Count) == 0 && !formula) return null;
				return Calc(nums, all);
			}
		}

		static double Mean(List<double> v) { return v.Average(); }
		static double Dev2(List<double> v) { double m = Mean(v); return v.Sum(x => (x - m) * (x - m)); }

		internal static readonly List<Function> Functions = new List<Function>
		{
			new Function { Id = (int)XlConsolidationFunction.xlSum, Name = "SUM", Calc = (v, n) => v.Sum() },
			new Function { Id = (int)XlConsolidationFunction.xlCount, Name = "COUNTA", Calc = (v, n) => (double)n },
			new Function { Id = (int)XlConsolidationFunction.xlCountNums, Name = "COUNT", Calc = (v, n) => (double)v.Count },
			new Function { Id = (int)XlConsolidationFunction.xlAverage, Name = "AVERAGE", Calc = (v, n) => v.Count == 0 ? (object)Ref.ErrDiv0 : Mean(v) },
			new Function { Id = (int)XlConsolidationFunction.xlMax, Name = "MAX", Calc = (v, n) => v.Count == 0 ? 0.0 : v.Max() },
			new Function { Id = (int)XlConsolidationFunction.xlMin, Name = "MIN", Calc = (v, n) => v.Count == 0 ? 0.0 : v.Min() },
			new Function { Id = (int)XlConsolidationFunction.xlProduct, Name = "PRODUCT", Calc = (v, n) => v.Count == 0 ? 0.0 : v.Aggregate(1.0, (a, b) => a * b) },
			new Function { Id = (int)XlConsolidationFunction.xlStDev, Name = "STDEV", Calc = (v, n) => v.Count < 2 ? (object)Ref.ErrDiv0 : Math.Sqrt(Dev2(v) / (v.Count - 1)) },
			new Function { Id = (int)XlConsolidationFunction.xlStDevP, Name = "STDEVP", Calc = (v, n) => v.Count == 0 ? (object)Ref.ErrDiv0 : Math.Sqrt(Dev2(v) / v.Count) },
			new Function { Id = (int)XlConsolidationFunction.xlVar, Name = "VAR", Calc = (v, n) => v.Count < 2 ? (object)Ref.ErrDiv0 : Dev2(v) / (v.Count - 1) },
			new Function { Id = (int)XlConsolidationFunction.xlVarP, Name = "VARP", Calc = (v, n) => v.Count == 0 ? (object)Ref.ErrDiv0 : Dev2(v) / v.Count },
		};

		internal static Function ByName(string name) { return Functions.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }

		/// <summary>One source block: where it is and, for each result row and column, which of its rows and columns feed it (a label repeated in a source feeds the same result row or column).</summary>
		class Source
		{
			internal Worksheet Sheet;
			internal Rect Area;
			internal Dictionary<int, List<int>> RowOf = new Dictionary<int, List<int>>(), ColOf = new Dictionary<int, List<int>>();
			internal static void Feed(Dictionary<int, List<int>> of, int result, int at) { if (!of.ContainsKey(result)) of[result] = new List<int>(); of[result].Add(at); }
		}

		/// <summary>Result categories: by label text (case-insensitive, in order of first appearance) or by position.</summary>
		class Axis
		{
			internal List<string> Keys = new List<string>();
			internal List<object> Labels = new List<object>();
			internal int Count;
			internal int Index(string key, object label)
			{
				int i = Keys.FindIndex(k => string.Equals(k, key, StringComparison.OrdinalIgnoreCase));
				if (i >= 0) return i;
				Keys.Add(key);
				Labels.Add(label);
				return Count++;
			}
		}

		internal static void Run(XlRange dest, object sourceRange, int function, bool topRow, bool leftColumn, bool links)
		{
			Function fn = Functions.FirstOrDefault(f => f.Id == function) ?? throw Ref.Fail("Consolidate method of Range class failed");
			IEnumerable refs = sourceRange as IEnumerable;
			if (sourceRange is string || refs == null) refs = new[] { sourceRange };
			List<Source> sources = new List<Source>();
			Axis rows = new Axis(), cols = new Axis();
			foreach (object o in refs)
			{
				XlRange r = o as XlRange ?? Ref.Parse(dest.sheet.book.app, dest.sheet, Convert.ToString(o), XlReferenceStyle.xlR1C1);
				if (links && r.sheet == dest.sheet) throw Ref.Fail("Cannot make links to the destination sheet.");
				Source s = new Source { Sheet = r.sheet, Area = r.areas[0] };
				Rect a = s.Area;
				if ((long)a.Rows * a.Cols > 4000000) a = a.Intersect(r.sheet.UsedRect()) ?? new Rect(a.R1, a.C1, a.R1, a.C1);
				s.Area = a;
				int r0 = a.R1 + (topRow ? 1 : 0), c0 = a.C1 + (leftColumn ? 1 : 0);
				for (int i = r0; i <= a.R2; i++) Source.Feed(s.RowOf, leftColumn ? rows.Index(Ref.TextAt(s.Sheet, i, a.C1), Ref.ValueAt(s.Sheet, i, a.C1)) : i - r0, i);
				for (int j = c0; j <= a.C2; j++) Source.Feed(s.ColOf, topRow ? cols.Index(Ref.TextAt(s.Sheet, a.R1, j), Ref.ValueAt(s.Sheet, a.R1, j)) : j - c0, j);
				if (!leftColumn) rows.Count = Math.Max(rows.Count, a.R2 - r0 + 1);
				if (!topRow) cols.Count = Math.Max(cols.Count, a.C2 - c0 + 1);
				sources.Add(s);
			}
			Worksheet ws = dest.sheet;
			int R0 = dest.Row, C0 = dest.Column;
			int labelCols = leftColumn ? 1 : 0, dataC0 = C0 + labelCols + (links ? 1 : 0);
			if (R0 + (topRow ? 1 : 0) + rows.Count * (links ? sources.Count + 1 : 1) - 1 > Rect.MaxRow || dataC0 + cols.Count - 1 > Rect.MaxCol)
				throw Ref.Fail("Consolidate method of Range class failed");
			if (topRow)
				for (int j = 0; j < cols.Count; j++) Ref.SetValue(ws, R0, dataC0 + j, cols.Labels[j]);
			int cur = R0 + (topRow ? 1 : 0);
			for (int i = 0; i < rows.Count; i++)
			{
				if (links)
				{
					int details = 0;
					foreach (Source s in sources.Where(x => x.RowOf.ContainsKey(i)))
					foreach (int r in s.RowOf[i])
					{
						Ref.SetValue(ws, cur, C0 + labelCols, System.IO.Path.GetFileNameWithoutExtension(s.Sheet.book.Name));
						for (int j = 0; j < cols.Count; j++)
						{
							List<int> cs;
							if (!s.ColOf.TryGetValue(j, out cs)) continue;
							Rect cell = new Rect(r, cs[0], r, cs[0]);
							Ref.SetInput(ws, cur, dataC0 + j, "=" + Ref.PrefixFrom(ws, s.Sheet) + Ref.Format(cell, true, true, XlReferenceStyle.xlR1C1, cur, dataC0 + j), true);
						}
						// Detail rows are only hidden here; Excel also groups them into an outline
						// under their summary row, so they can be shown with the outline buttons.
						ws.hiddenRows.Add(cur);
						cur++;
						details++;
					}
					for (int j = 0; j < cols.Count; j++)
						Ref.SetInput(ws, cur, dataC0 + j, "=" + fn.Name + "(R[-" + details + "]C:R[-1]C)", true);
				}
				else
					for (int j = 0; j < cols.Count; j++)
					{
						List<object> values = new List<object>();
						foreach (Source s in sources)
						{
							List<int> rs, cs;
							if (s.RowOf.TryGetValue(i, out rs) && s.ColOf.TryGetValue(j, out cs))
								values.AddRange(from r in rs from c in cs select Ref.ValueAt(s.Sheet, r, c));
						}
						Ref.SetValue(ws, cur, dataC0 + j, fn.Apply(values, false));
					}
				if (leftColumn) Ref.SetValue(ws, cur, C0, rows.Labels[i]);
				cur++;
			}
		}
	}
}
