// Stand-in for Excel's file loading behind Workbooks.Open (Microsoft.Office.Interop.Excel): .xlsx, .xls and .csv
// files are read through the ExcelDataReader package into the book's sheets (values, number formats, hidden and
// merged cells, column widths, sheet visibility).
using System;
using System.IO;
using System.Linq;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
	internal static class FileReader
	{
		internal static IExcelDataReader CreateReader(Stream stream, string fileName)
		{
			return string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase)
				? ExcelReaderFactory.CreateCsvReader(stream) : ExcelReaderFactory.CreateReader(stream);
		}

		internal static void Load(Workbook book, string fileName)
		{
			using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (IExcelDataReader reader = CreateReader(stream, fileName))
			{
				bool csv = string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase);
				do
				{
					Worksheet sheet = book.AddSheet(null);
					sheet.Name = csv ? Path.GetFileNameWithoutExtension(fileName).Substring(0, Math.Min(31, Path.GetFileNameWithoutExtension(fileName).Length)) : reader.Name;
					int r = 0, width = 0;
					while (reader.Read())
					{
						r++;
						if (!csv && reader.RowHeight == 0) sheet.hiddenRows.Add(r);
						width = Math.Max(width, reader.FieldCount);
						for (int c = 0; c < reader.FieldCount; c++)
						{
							// Only the stored value is read, so a formula cell loads as its last
							// result without its formula, unlike Excel, which keeps formulas.
							object v = reader.GetValue(c);
							string nf = csv ? null : reader.GetNumberFormatString(c);
							if (v == null && (nf == null || nf == "General")) continue;
							// A text read from a workbook stays text; a .csv field is taken as if typed.
							if (v is string && !csv) { Cell x = sheet.GetOrAdd(r, c + 1); x.Value = v; sheet.Put(r, c + 1, x); }
							else Ref.SetInput(sheet, r, c + 1, v, false);
							if (nf != null && nf != "General") { Cell x = sheet.GetOrAdd(r, c + 1); x.NumberFormat = nf; sheet.Put(r, c + 1, x); }
						}
					}
					for (int c = 0; c < width && !csv; c++)
					{
						double w;
						try { w = reader.GetColumnWidth(c); } catch (Exception) { continue; }
						if (w == 0) sheet.hiddenCols.Add(c + 1); else sheet.widths[c + 1] = w;
					}
					if (!csv && reader.MergeCells != null)
						foreach (CellRange m in reader.MergeCells) sheet.merged.Add(new Rect(m.FromRow + 1, m.FromColumn + 1, m.ToRow + 1, m.ToColumn + 1));
					if (!csv && reader.VisibleState == "hidden") sheet.visible = XlSheetVisibility.xlSheetHidden;
					else if (!csv && reader.VisibleState == "veryhidden") sheet.visible = XlSheetVisibility.xlSheetVeryHidden;
				} while (reader.NextResult());
				// The first visible sheet becomes active, whereas Excel opens on the sheet that
				// was active when the book was saved.
				book.active = book.sheets.FirstOrDefault(s => s.Visible == XlSheetVisibility.xlSheetVisible) ?? book.sheets[0];
			}
		}
	}
}
