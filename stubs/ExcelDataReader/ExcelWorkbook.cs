// Stand-in for the workbook-file reader the sheet list uses for closed files (ExcelDataReader.ExcelWorkbook,
// IWorkbook, IWorkSheets, IWorkSheet, ExcelDataReader.Core.SheetVisibility), written over the ExcelDataReader
// package: it reads the names and visibility of a file's sheets without Excel.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader.Core;

namespace ExcelDataReader.Core
{
	public enum SheetVisibility { VISIBLE, HIDDEN, VERYHIDDEN }
}

namespace ExcelDataReader
{
	public interface IWorkSheet
	{
		string Name { get; }
		SheetVisibility VisibleState { get; }
	}

	public interface IWorkSheets : IEnumerable<IWorkSheet> { }

	public interface IWorkbook : IDisposable
	{
		IWorkSheets Sheets { get; }
	}

	public class ExcelWorkbook : IWorkbook
	{
		private class Sheet : IWorkSheet
		{
			public string Name { get; set; }
			public SheetVisibility VisibleState { get; set; }
		}

		private class SheetList : List<IWorkSheet>, IWorkSheets { }

		private readonly SheetList sheets = new SheetList();

		public IWorkSheets Sheets { get { return sheets; } }

		/// <summary>Reads the sheet list of an .xlsx, .xlsb, .xls or .csv file; throws when the file can't be read.</summary>
		public static IWorkbook Open(string fileName)
		{
			ExcelWorkbook book = new ExcelWorkbook();
			bool csv = string.Equals(Path.GetExtension(fileName), ".csv", StringComparison.OrdinalIgnoreCase);
			using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (IExcelDataReader reader = csv ? ExcelReaderFactory.CreateCsvReader(stream) : ExcelReaderFactory.CreateReader(stream))
			{
				do
				{
					string state = reader.VisibleState;
					book.sheets.Add(new Sheet
					{
						Name = csv ? Path.GetFileNameWithoutExtension(fileName) : reader.Name,
						VisibleState = state == "hidden" ? SheetVisibility.HIDDEN : state == "veryhidden" ? SheetVisibility.VERYHIDDEN : SheetVisibility.VISIBLE
					});
				} while (reader.NextResult());
			}
			return book;
		}

		public void Dispose() { }
	}
}
