// Stand-in: part of the replacement, on ClosedXML, for the spreadsheet library that src/ is
// written against. This file: cells, ranges and cell addresses. Indexes are 0-based.
using System.Globalization;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Aspose.Cells
{
	public struct CellArea
	{
		public int StartRow;
		public int StartColumn;
		public int EndRow;
		public int EndColumn;
	}

	public static class CellsHelper
	{
		public static string CellIndexToName(int row, int column) => XLHelper.GetColumnLetterFromNumber(column + 1) + (row + 1);

		public static void CellNameToIndex(string cellName, out int row, out int column)
		{
			var match = Regex.Match(cellName.Trim(), @"^\$?([A-Za-z]+)\$?(\d+)$");
			if (!match.Success)
				throw new ArgumentException($"'{cellName}' is not a cell name.");
			row = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) - 1;
			column = XLHelper.GetColumnNumberFromLetter(match.Groups[1].Value) - 1;
		}
	}

	public class Cell
	{
		private readonly IXLCell cell;

		internal Cell(IXLCell cell) { this.cell = cell; }

		/// <summary>
		/// A number is a double, and a formula gives its calculated value.
		/// </summary>
		public object Value
		{
			get
			{
				var value = cell.Value;
				return value.Type switch
				{
					XLDataType.Blank => null,
					XLDataType.Boolean => value.GetBoolean(),
					XLDataType.Number => value.GetNumber(),
					XLDataType.Text => value.GetText(),
					XLDataType.DateTime => value.GetDateTime(),
					XLDataType.TimeSpan => value.GetTimeSpan(),
					_ => value.ToString(CultureInfo.InvariantCulture)
				};
			}
		}

		public string Formula
		{
			set => cell.FormulaA1 = value.StartsWith('=') ? value.Substring(1) : value;
		}

		/// <summary>
		/// A string is kept as text, as it is given.
		/// </summary>
		public void PutValue(object value)
		{
			cell.Value = value switch
			{
				null => Blank.Value,
				string text => text,
				bool flag => flag,
				DateTime date => date,
				_ => Convert.ToDouble(value, CultureInfo.InvariantCulture)
			};
		}

		/// <summary>
		/// With isConverted, text that reads as a number (in the current culture) or a boolean is
		/// stored as one.
		/// </summary>
		public void PutValue(string stringValue, bool isConverted)
		{
			if (isConverted && double.TryParse(stringValue, NumberStyles.Float, CultureInfo.CurrentCulture, out var number))
				PutValue(number);
			else if (isConverted && bool.TryParse(stringValue, out var flag))
				PutValue(flag);
			else
				PutValue(stringValue);
		}
	}

	public class Cells
	{
		private readonly Worksheet worksheet;

		internal Cells(Worksheet worksheet) { this.worksheet = worksheet; }

		private IXLWorksheet Sheet => worksheet.Sheet;

		public Cell this[int row, int column] => new Cell(Sheet.Cell(row + 1, column + 1));

		/// <summary>
		/// The last row that holds a value or formula; -1 on an empty sheet.
		/// </summary>
		public int MaxDataRow => (Sheet.LastRowUsed(XLCellsUsedOptions.Contents)?.RowNumber() ?? 0) - 1;

		public int MaxDataColumn => (Sheet.LastColumnUsed(XLCellsUsedOptions.Contents)?.ColumnNumber() ?? 0) - 1;

		/// <summary>
		/// From A1 to the last row and column that hold data.
		/// </summary>
		public Range MaxDisplayRange => CreateRange(0, 0, MaxDataRow + 1, MaxDataColumn + 1);

		public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
		{
			return new Range(worksheet, firstRow, firstColumn, totalRows, totalColumns);
		}

		public Range CreateRange(string address)
		{
			var area = Sheet.Range(address).RangeAddress;
			return CreateRange(area.FirstAddress.RowNumber - 1, area.FirstAddress.ColumnNumber - 1,
				area.RowSpan, area.ColumnSpan);
		}

		public void SetColumnWidthPixel(int column, int pixels)
		{
			// A Calibri 11 digit is 7 pixels wide, and a column adds 5 pixels of padding.
			Sheet.Column(column + 1).Width = Math.Max(pixels - 5, 0) / 7.0;
		}

		public void SetRowHeightPixel(int row, int pixels) => Sheet.Row(row + 1).Height = pixels * 0.75;

		public void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
		{
			CreateRange(firstRow, firstColumn, totalRows, totalColumns).XL.Merge();
		}

		public void UnMerge(int firstRow, int firstColumn, int totalRows, int totalColumns)
		{
			CreateRange(firstRow, firstColumn, totalRows, totalColumns).XL.Unmerge();
		}

		public void InsertRows(int rowIndex, int totalRows) => Sheet.Row(rowIndex + 1).InsertRowsAbove(totalRows);

		public void InsertColumns(int columnIndex, int totalColumns) => Sheet.Column(columnIndex + 1).InsertColumnsBefore(totalColumns);

		/// <summary>
		/// Formulas that refer to moved cells always follow them.
		/// </summary>
		public void DeleteRows(int rowIndex, int totalRows, bool updateReference = true)
		{
			Sheet.Rows(rowIndex + 1, rowIndex + totalRows).Delete();
		}

		public void DeleteColumns(int columnIndex, int totalColumns, bool updateReference)
		{
			Sheet.Columns(columnIndex + 1, columnIndex + totalColumns).Delete();
		}
	}

	public class Range : IEnumerable<Cell>
	{
		internal Range(Worksheet worksheet, int firstRow, int firstColumn, int rowCount, int columnCount)
		{
			Worksheet = worksheet;
			FirstRow = firstRow;
			FirstColumn = firstColumn;
			RowCount = rowCount;
			ColumnCount = columnCount;
		}

		public Worksheet Worksheet { get; }

		public int FirstRow { get; }

		public int FirstColumn { get; }

		public int RowCount { get; }

		public int ColumnCount { get; }

		/// <summary>
		/// Null when the range holds no cell.
		/// </summary>
		internal IXLRange XL => RowCount > 0 && ColumnCount > 0
			? Worksheet.Sheet.Range(FirstRow + 1, FirstColumn + 1, FirstRow + RowCount, FirstColumn + ColumnCount)
			: null;

		public Cell this[int row, int column] => Worksheet.Cells[FirstRow + row, FirstColumn + column];

		public void ApplyStyle(Style style, StyleFlag flag)
		{
			if (XL != null)
				style.ApplyTo(XL.Style, flag);
		}

		/// <summary>
		/// Clears values and formulas; formats stay.
		/// </summary>
		public void ClearContents() => XL?.Clear(XLClearOptions.Contents);

		/// <summary>
		/// Copies the cells of source, with their formats, to the top-left cell of this range.
		/// </summary>
		public void Copy(Range source)
		{
			source.XL?.CopyTo(Worksheet.Sheet.Cell(FirstRow + 1, FirstColumn + 1));
		}

		public IEnumerator<Cell> GetEnumerator()
		{
			for (var row = 0; row < RowCount; row++)
				for (var column = 0; column < ColumnCount; column++)
					yield return this[row, column];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
