// Stand-in for Excel's reference handling (Microsoft.Office.Interop.Excel): A1 and R1C1 addresses with
// sheet and book prefixes, read and written; formulas kept in R1C1 and computed when they are a
// reference or one of the consolidation functions over references; cell values and shown text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
	internal static class Ref
	{
		// Error values as Excel hands them to COM callers.
		internal const int ErrDiv0 = -2146826281, ErrNA = -2146826246, ErrName = -2146826259, ErrRef = -2146826265, ErrValue = -2146826273;

		internal static COMException Fail(string message = "Exception from HRESULT: 0x800A03EC")
		{
			return new COMException(message, unchecked((int)0x800A03EC));
		}

		internal static string ColName(int c)
		{
			string s = "";
			for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s;
			return s;
		}

		internal static int ColNumber(string s)
		{
			int c = 0;
			foreach (char ch in s.ToUpperInvariant()) c = c * 26 + (ch - 'A' + 1);
			return c;
		}

		/// <summary>One end of a reference: row and column (0 when the reference spans whole rows or columns) and whether each is absolute.</summary>
		internal struct Part { internal int R, C; internal bool RA, CA; }

		const string Rx = @"(\[-?\d+\]|\d+)?";
		static readonly Regex A1Cells = new Regex(@"^(\$?)([A-Za-z]{1,3})(\$?)(\d{1,7})(?::(\$?)([A-Za-z]{1,3})(\$?)(\d{1,7}))?$");
		static readonly Regex A1Cols = new Regex(@"^(\$?)([A-Za-z]{1,3}):(\$?)([A-Za-z]{1,3})$");
		static readonly Regex A1Rows = new Regex(@"^(\$?)(\d{1,7}):(\$?)(\d{1,7})$");
		static readonly Regex RCCells = new Regex(@"^[Rr]" + Rx + "[Cc]" + Rx + "(?::[Rr]" + Rx + "[Cc]" + Rx + ")?$");
		static readonly Regex RCRows = new Regex(@"^[Rr]" + Rx + "(?::[Rr]" + Rx + ")?$");
		static readonly Regex RCCols = new Regex(@"^[Cc]" + Rx + "(?::[Cc]" + Rx + ")?$");
		static readonly Regex Prefix = new Regex(@"^(?:'((?:[^']|'')+)'|((?:\[[^\]]+\])?[^!'""(),:;+\-*/^&=<> \[\]]+))!");

		/// <summary>Reads one area (no prefix) in the given style; relative R1C1 parts count from (baseR, baseC).</summary>
		internal static Part[] ParseArea(string s, XlReferenceStyle style, int baseR, int baseC)
		{
			Match m;
			if (style == XlReferenceStyle.xlA1)
			{
				if ((m = A1Cells.Match(s)).Success)
				{
					Part a = new Part { CA = m.Groups[1].Length > 0, C = ColNumber(m.Groups[2].Value), RA = m.Groups[3].Length > 0, R = int.Parse(m.Groups[4].Value) };
					Part b = m.Groups[6].Success ? new Part { CA = m.Groups[5].Length > 0, C = ColNumber(m.Groups[6].Value), RA = m.Groups[7].Length > 0, R = int.Parse(m.Groups[8].Value) } : a;
					return Check(a, b);
				}
				if ((m = A1Cols.Match(s)).Success)
					return Check(new Part { CA = m.Groups[1].Length > 0, C = ColNumber(m.Groups[2].Value) }, new Part { CA = m.Groups[3].Length > 0, C = ColNumber(m.Groups[4].Value) });
				if ((m = A1Rows.Match(s)).Success)
					return Check(new Part { RA = m.Groups[1].Length > 0, R = int.Parse(m.Groups[2].Value) }, new Part { RA = m.Groups[3].Length > 0, R = int.Parse(m.Groups[4].Value) });
				return null;
			}
			Func<Group, int, Part, bool, Part> rc = (g, bas, p, row) =>
			{
				bool abs = g.Success && !g.Value.StartsWith("[");
				int v = !g.Success ? bas : abs ? int.Parse(g.Value) : bas + int.Parse(g.Value.Trim('[', ']'));
				if (row) { p.R = v; p.RA = abs; } else { p.C = v; p.CA = abs; }
				return p;
			};
			if ((m = RCCells.Match(s)).Success)
			{
				Part a = rc(m.Groups[2], baseC, rc(m.Groups[1], baseR, new Part(), true), false);
				Part b = m.Groups[3].Success || m.Groups[4].Success || s.Contains(":") ? rc(m.Groups[4], baseC, rc(m.Groups[3], baseR, new Part(), true), false) : a;
				return Check(a, b);
			}
			if ((m = RCRows.Match(s)).Success)
				return Check(rc(m.Groups[1], baseR, new Part(), true), s.Contains(":") ? rc(m.Groups[2], baseR, new Part(), true) : rc(m.Groups[1], baseR, new Part(), true));
			if ((m = RCCols.Match(s)).Success)
				return Check(rc(m.Groups[1], baseC, new Part(), false), s.Contains(":") ? rc(m.Groups[2], baseC, new Part(), false) : rc(m.Groups[1], baseC, new Part(), false));
			return null;
		}

		static Part[] Check(Part a, Part b)
		{
			Func<Part, bool> ok = p => p.R >= 0 && p.R <= Rect.MaxRow && p.C >= 0 && p.C <= Rect.MaxCol;
			return ok(a) && ok(b) && (a.R == 0) == (b.R == 0) && (a.C == 0) == (b.C == 0) && !(a.R == 0 && a.C == 0) ? new[] { a, b } : null;
		}

		internal static Rect ToRect(Part[] p)
		{
			return p[0].R == 0 ? new Rect(1, p[0].C, Rect.MaxRow, p[1].C) : p[0].C == 0 ? new Rect(p[0].R, 1, p[1].R, Rect.MaxCol) : new Rect(p[0].R, p[0].C, p[1].R, p[1].C);
		}

		/// <summary>Writes one area; whole rows and columns are written as Excel does ($1:$2, $A:$B, R1:R2, C1:C2).</summary>
		internal static string Format(Rect a, bool ra, bool ca, XlReferenceStyle style, int baseR, int baseC)
		{
			Part p = new Part { R = a.R1, C = a.C1, RA = ra, CA = ca }, q = new Part { R = a.R2, C = a.C2, RA = ra, CA = ca };
			if (a.R1 == 1 && a.R2 == Rect.MaxRow && !(a.C1 == 1 && a.C2 == Rect.MaxCol)) { p.R = q.R = 0; }
			else if (a.C1 == 1 && a.C2 == Rect.MaxCol) { p.C = q.C = 0; }
			return Format(new[] { p, q }, style, baseR, baseC);
		}

		internal static string Format(Part[] p, XlReferenceStyle style, int baseR, int baseC)
		{
			Func<Part, string> one;
			if (style == XlReferenceStyle.xlA1)
				one = x => (x.C == 0 ? "" : (x.CA ? "$" : "") + ColName(x.C)) + (x.R == 0 ? "" : (x.RA ? "$" : "") + x.R);
			else
			{
				Func<int, bool, int, string, string> n = (v, abs, bas, l) => abs ? l + v : v == bas ? l : l + "[" + (v - bas) + "]";
				one = x => (x.R == 0 ? "" : n(x.R, x.RA, baseR, "R")) + (x.C == 0 ? "" : n(x.C, x.CA, baseC, "C"));
			}
			string s = one(p[0]), t = one(p[1]);
			bool whole = p[0].R == 0 || p[0].C == 0;
			return s == t && !(whole && style == XlReferenceStyle.xlA1) ? s : s + ":" + t;
		}

		static bool NeedsQuotes(string name)
		{
			return name.Any(ch => !char.IsLetterOrDigit(ch) && ch != '_' && ch != '.' && ch != '[' && ch != ']') || char.IsDigit(name.TrimStart('[')[0])
				|| A1Cells.IsMatch(name) || RCCells.IsMatch(name) || RCRows.IsMatch(name) || RCCols.IsMatch(name);
		}

		static string Quote(string name) { return NeedsQuotes(name) ? "'" + name.Replace("'", "''") + "'" : name; }

		/// <summary>"[Book]Sheet!" as an external address gives it, quoted when the names ask for it.</summary>
		internal static string ExternalPrefix(Worksheet s) { return Quote("[" + s.book.Name + "]" + s.Name) + "!"; }

		/// <summary>The prefix a formula on sheet 'from' needs to refer to sheet s.</summary>
		internal static string PrefixFrom(Worksheet from, Worksheet s)
		{
			return s == from ? "" : from == null || s.book == from.book ? Quote(s.Name) + "!" : ExternalPrefix(s);
		}

		/// <summary>Splits "prefix!rest": the sheet the prefix names (null when it names none), and whether it named one.</summary>
		static string TakePrefix(string s, out string book, out string sheetName)
		{
			book = sheetName = null;
			Match m = Prefix.Match(s);
			if (!m.Success) return s;
			string p = m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value;
			int open = p.IndexOf('['), close = p.IndexOf(']');
			if (open >= 0 && close > open)
			{
				book = p.Substring(0, open) + p.Substring(open + 1, close - open - 1);
				sheetName = p.Substring(close + 1);
			}
			else sheetName = p;
			return s.Substring(m.Length);
		}

		static Worksheet Resolve(_Application app, Worksheet context, string book, string sheetName)
		{
			Workbook b = book == null ? (context == null ? app.active : context.book) : app.FindBook(book) ?? app.FindBook(System.IO.Path.GetFileName(book));
			if (b == null) return null;
			return sheetName == null ? context : b.FindSheet(sheetName);
		}

		/// <summary>Reads an address such as "A1:B2,D4", "Sheet1!$A$1", "'[Book1]Sheet 1'!R1C1:R2C2" (in the style given first, else the other); relative R1C1 counts from A1.</summary>
		internal static XlRange Parse(_Application app, Worksheet context, string text, XlReferenceStyle first = XlReferenceStyle.xlA1)
		{
			Worksheet sheet = null;
			List<Rect> areas = new List<Rect>();
			foreach (string piece in SplitTop(text.Trim().TrimStart('='), ','))
			{
				string book, sheetName;
				string rest = TakePrefix(piece.Trim(), out book, out sheetName);
				Worksheet s = sheetName == null ? (sheet ?? context) : Resolve(app, context, book, sheetName);
				if (s == null || (sheet != null && s != sheet)) throw Fail();
				sheet = s;
				XlReferenceStyle second = first == XlReferenceStyle.xlA1 ? XlReferenceStyle.xlR1C1 : XlReferenceStyle.xlA1;
				Part[] p = ParseArea(rest, first, 1, 1) ?? ParseArea(rest, second, 1, 1);
				if (p == null) throw Fail();
				areas.Add(ToRect(p));
			}
			if (sheet == null || areas.Count == 0) throw Fail();
			return new XlRange(sheet, areas);
		}

		static IEnumerable<string> SplitTop(string s, char sep)
		{
			int depth = 0, start = 0;
			bool q = false, dq = false;
			for (int i = 0; i < s.Length; i++)
			{
				char ch = s[i];
				if (ch == '\'' && !dq) q = !q;
				else if (ch == '"' && !q) dq = !dq;
				else if (!q && !dq && (ch == '(' || ch == '[')) depth++;
				else if (!q && !dq && (ch == ')' || ch == ']')) depth--;
				else if (!q && !dq && depth == 0 && ch == sep) { yield return s.Substring(start, i - start); start = i + 1; }
			}
			yield return s.Substring(start);
		}

		internal static Range RangeOf(_Application app, Worksheet context, object a, object b)
		{
			Func<object, XlRange> one = o => o is XlRange ? (XlRange)o : o is string ? Parse(app, context, (string)o) : throw Fail();
			XlRange x = one(a);
			if (b == null || b is System.Reflection.Missing) return x;
			XlRange y = one(b);
			if (x.sheet != y.sheet) throw Fail();
			Rect p = x.areas[0], q = y.areas[0];
			return new XlRange(x.sheet, new Rect(Math.Min(p.R1, q.R1), Math.Min(p.C1, q.C1), Math.Max(p.R2, q.R2), Math.Max(p.C2, q.C2)));
		}

		internal static Range Intersect(Range a, Range b)
		{
			XlRange x = (XlRange)a, y = (XlRange)b;
			if (x.sheet != y.sheet) throw Fail();
			List<Rect> res = new List<Rect>();
			foreach (Rect p in x.areas) foreach (Rect q in y.areas) { Rect? i = p.Intersect(q); if (i != null) res.Add(i.Value); }
			return res.Count == 0 ? null : new XlRange(x.sheet, res);
		}

		// A reference inside a formula: an optional sheet/book prefix, then an A1 or R1C1 area.
		static readonly Regex Token = new Regex(@"(?<![\w.$\]!'])((?:'(?:[^']|'')+'|(?:\[[^\]]+\])?[A-Za-z_][\w.]*)!)?("
			+ @"\$?[A-Za-z]{1,3}\$?\d{1,7}(?::\$?[A-Za-z]{1,3}\$?\d{1,7})?|\$?[A-Za-z]{1,3}:\$?[A-Za-z]{1,3}|\$?\d{1,7}:\$?\d{1,7}"
			+ @"|R(?:\[-?\d+\]|\d+)?C(?:\[-?\d+\]|\d+)?(?::R(?:\[-?\d+\]|\d+)?C(?:\[-?\d+\]|\d+)?)?|R(?:\[-?\d+\]|\d+)?(?::R(?:\[-?\d+\]|\d+)?)?|C(?:\[-?\d+\]|\d+)?(?::C(?:\[-?\d+\]|\d+)?)?)(?![\w(\[])");

		/// <summary>Rewrites every reference of a formula (string literals left alone) from one style to another, as seen from cell (baseR, baseC).</summary>
		internal static string Convert(string formula, XlReferenceStyle from, XlReferenceStyle to, int baseR, int baseC)
		{
			StringBuilder sb = new StringBuilder();
			string[] parts = formula.Split('"');
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0) sb.Append('"');
				if (i % 2 == 1) { sb.Append(parts[i]); continue; }
				sb.Append(Token.Replace(parts[i], m =>
				{
					Part[] p = ParseArea(m.Groups[2].Value, from, baseR, baseC);
					if (p == null) return m.Value;
					return m.Groups[1].Value + Format(p, to, baseR, baseC);
				}));
			}
			return sb.ToString();
		}

		/// <summary>As Excel shows it, a reference into the formula's own book drops the book: "[Book1]Sheet1!R1C1" becomes "Sheet1!R1C1".</summary>
		static string OwnBook(Worksheet sheet, string formula)
		{
			return Token.Replace(formula, m =>
			{
				string book, sheetName;
				if (m.Groups[1].Length == 0) return m.Value;
				TakePrefix(m.Value, out book, out sheetName);
				Worksheet s = book == null ? null : Resolve(sheet.book.app, sheet, book, sheetName);
				return s != null && s.book == sheet.book ? PrefixFrom(null, s) + m.Groups[2].Value : m.Value;
			});
		}

		internal static object ConvertFormula(string formula, XlReferenceStyle from, object to)
		{
			XlReferenceStyle target = to is XlReferenceStyle ? (XlReferenceStyle)to : to is int ? (XlReferenceStyle)(int)to : from;
			return Convert(formula, from, target, 1, 1);
		}

		/// <summary>What typing gives: "=..." a formula (A1, else R1C1), a number-like text a number, whole numbers as doubles, null clears.</summary>
		internal static void SetInput(Worksheet sheet, int r, int c, object v, bool r1c1)
		{
			Cell x = sheet.Get(r, c) ?? new Cell();
			x.Formula = null;
			string s = v as string;
			double d;
			if (s != null && s.Length > 1 && s[0] == '=')
			{
				x.Formula = OwnBook(sheet, r1c1 ? s : Convert(s, XlReferenceStyle.xlA1, XlReferenceStyle.xlR1C1, r, c));
				sheet.Put(r, c, x);
				x.Value = Eval(sheet, r, c, x);
				return;
			}
			if (s != null && double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out d)) x.Value = d;
			else if (s == "") x.Value = null;
			else if (v is int || v is long || v is short || v is byte || v is float || v is decimal || v is uint || v is ulong) x.Value = System.Convert.ToDouble(v);
			else x.Value = v;
			sheet.Put(r, c, x);
		}

		/// <summary>Stores a computed value as it is (an error stays an error code), or clears the cell's value.</summary>
		internal static void SetValue(Worksheet sheet, int r, int c, object v)
		{
			Cell x = sheet.Get(r, c) ?? new Cell();
			x.Formula = null;
			x.Value = v;
			sheet.Put(r, c, x);
		}

		internal static object ValueAt(Worksheet sheet, int r, int c)
		{
			Cell x = sheet.Get(r, c);
			if (x == null) return null;
			if (x.Formula != null) x.Value = Eval(sheet, r, c, x);
			return x.Value;
		}

		internal static object FormulaAt(Worksheet sheet, int r, int c, XlReferenceStyle style)
		{
			Cell x = sheet.Get(r, c);
			if (x == null) return "";
			if (x.Formula != null) return style == XlReferenceStyle.xlR1C1 ? x.Formula : Convert(x.Formula, XlReferenceStyle.xlR1C1, XlReferenceStyle.xlA1, r, c);
			return x.Value == null ? "" : x.Value is double ? ((double)x.Value).ToString(CultureInfo.InvariantCulture) : x.Value is bool ? ((bool)x.Value ? "TRUE" : "FALSE") : System.Convert.ToString(x.Value);
		}

		internal static string TextAt(Worksheet sheet, int r, int c)
		{
			object v = ValueAt(sheet, r, c);
			Cell x = sheet.Get(r, c);
			return Show(v, x == null ? "General" : x.NumberFormat);
		}

		/// <summary>A value as a cell shows it under its number format.</summary>
		internal static string Show(object v, string format)
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			if (v == null) return "";
			if (v is bool) return (bool)v ? "TRUE" : "FALSE";
			if (v is int) return ErrorText((int)v);
			if (v is string) return (string)v;
			if (format == "@") return System.Convert.ToString(v, ci);
			bool dateFormat = format != "General" && Regex.IsMatch(format.Replace("\"", ""), "[dyhs]|mmm", RegexOptions.IgnoreCase);
			if (v is DateTime || (v is double && dateFormat))
			{
				DateTime dt = v is DateTime ? (DateTime)v : DateTime.FromOADate((double)v);
				if (!dateFormat) return dt.TimeOfDay.Ticks == 0 ? dt.ToString("d", ci) : dt.ToString("g", ci);
				string f = Regex.Replace(format, "m+", m => m.Index > 0 && "hH:".IndexOf(format[m.Index - 1]) >= 0 ? m.Value : m.Value.ToUpperInvariant());
				return dt.ToString(f.Replace("AM/PM", "tt"), ci);
			}
			double d = System.Convert.ToDouble(v, ci);
			if (format == "General") return Math.Abs(d) >= 1e11 ? d.ToString("0.#####E+00", ci) : Math.Round(d, 9).ToString("G11", ci);
			try { return d.ToString(format, ci); } catch (FormatException) { return d.ToString(ci); }
		}

		static string ErrorText(int code)
		{
			switch (code)
			{
				case ErrDiv0: return "#DIV/0!";
				case ErrNA: return "#N/A";
				case ErrName: return "#NAME?";
				case ErrRef: return "#REF!";
				case ErrValue: return "#VALUE!";
				default: return code.ToString(CultureInfo.InvariantCulture);
			}
		}

		[ThreadStatic] static int depth;

		/// <summary>
		/// Computes a formula: a reference to one cell gives that cell's value (0 when empty); FUNC(ref, ...) for the
		/// consolidation functions; a number or a text. A reference to a book that is not open keeps the value last computed.
		/// </summary>
		internal static object Eval(Worksheet sheet, int r, int c, Cell cell)
		{
			if (depth > 64) return cell.Value;
			depth++;
			try
			{
				string f = cell.Formula.Substring(1).Trim();
				double d;
				if (double.TryParse(f, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d;
				if (f.Length > 1 && f[0] == '"' && f[f.Length - 1] == '"') return f.Substring(1, f.Length - 2).Replace("\"\"", "\"");
				Match m = Regex.Match(f, @"^([A-Za-z][A-Za-z.]*)\((.*)\)$");
				if (m.Success)
				{
					Consolidation.Function fn = Consolidation.ByName(m.Groups[1].Value);
					if (fn == null) return ErrName;
					List<object> values = new List<object>();
					foreach (string arg in SplitTop(m.Groups[2].Value, ','))
					{
						XlRange a = Target(sheet, r, c, arg.Trim());
						if (a == null) return cell.Value ?? ErrRef;
						foreach (Rect area in a.areas) foreach (var p in a.UsedCellsOf(area)) values.Add(ValueAt(a.sheet, p.Key, p.Value));
					}
					return fn.Apply(values);
				}
				XlRange t = Target(sheet, r, c, f);
				if (t == null) return cell.Value ?? ErrRef;
				if (t.Count != 1) return ErrValue;
				return ValueAt(t.sheet, t.Row, t.Column) ?? 0.0;
			}
			catch (COMException) { return ErrName; }
			finally { depth--; }
		}

		/// <summary>The range a reference in a formula of cell (r, c) points at, or null when its book or sheet is not open.</summary>
		static XlRange Target(Worksheet sheet, int r, int c, string text)
		{
			string book, sheetName;
			string rest = TakePrefix(text, out book, out sheetName);
			Part[] p = ParseArea(rest, XlReferenceStyle.xlR1C1, r, c);
			if (p == null) throw Fail();
			Worksheet s = sheetName == null ? sheet : Resolve(sheet.book.app, sheet, book, sheetName);
			return s == null ? null : new XlRange(s, ToRect(p));
		}
	}
}
