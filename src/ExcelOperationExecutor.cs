#nullable enable

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using Aspose.Cells;

namespace Pritanex.AI;

/// <summary>
/// Executes Excel operations on an Aspose.Cells Workbook
/// </summary>
public class ExcelOperationExecutor
{
	/// <summary>
	/// Applies all operations in the batch to the given workbook
	/// </summary>
	public ExcelOperationResult ApplyOperations(Workbook workbook, ExcelBatchOperations batchOps, int? sheetIndex = null)
	{
		// Only failures that happen before the loop, such as resolving the sheet, reach the outer
		// catch; each operation has its own try block.
		try
		{
			var worksheet = ResolveWorksheet(workbook, sheetIndex);
			var completedOps = 0;
			var errors = new List<string>();

			// Operations run in list order on one sheet, so an insert or delete moves the cells
			// that later ranges refer to.
			foreach (var operation in batchOps.Operations)
			{
				try
				{
					ApplySingleOperation(worksheet, operation);
					completedOps++;
				}
				catch (Exception ex)
				{
					// A failed operation is logged and the batch continues; edits already made to
					// the workbook stay in place.
					errors.Add($"{operation.Type}: {ex.Message}");
				}
			}

			// One success is enough for Success = true, with any failures kept in Errors. Only
			// when every operation fails, or the list is empty, is Fail returned.
			return completedOps > 0 
				? new ExcelOperationResult { Success = true, Message = $"Successfully applied {completedOps} of {batchOps.Operations.Count} operations", OperationsCompleted = completedOps, Errors = errors }
				: ExcelOperationResult.Fail("All operations failed: " + string.Join(", ", errors));
		}
		catch (Exception ex)
		{
			return ExcelOperationResult.Fail(ex.Message);
		}
	}

	/// <summary>
	/// Resolves the target worksheet based on sheetIndex
	/// </summary>
	private Worksheet ResolveWorksheet(Workbook workbook, int? sheetIndex)
	{
		// A missing or out-of-range index falls back to the active sheet rather than throwing.
		if (sheetIndex.HasValue && sheetIndex.Value >= 0 && sheetIndex.Value < workbook.Worksheets.Count)
		{
			return workbook.Worksheets[sheetIndex.Value];
		}

		// Default to the active sheet
		return workbook.Worksheets[workbook.Worksheets.ActiveSheetIndex];
	}

	/// <summary>
	/// Applies a single operation to the worksheet
	/// </summary>
	private void ApplySingleOperation(Worksheet worksheet, ExcelOperation operation)
	{
		// The null-forgiving operators only silence the compiler; a missing Range or options
		// object fails or is skipped inside each handler, and ends up in the batch error list.
		switch (operation.Type)
		{
			case ExcelOperationType.SetCellValue:
				SetCellValue(worksheet, operation.Range!, operation.Value);
				break;

			case ExcelOperationType.SetCellStyle:
				SetCellStyle(worksheet, operation.Range!, operation.Style!);
				break;

			case ExcelOperationType.SetColumnWidth:
				SetColumnWidth(worksheet, operation.Range!, operation.Dimension!);
				break;

			case ExcelOperationType.SetRowHeight:
				SetRowHeight(worksheet, operation.Range!, operation.Dimension!);
				break;

			case ExcelOperationType.SetFormula:
				SetFormula(worksheet, operation.Range!, operation.Formula!);
				break;

			case ExcelOperationType.MergeCells:
				MergeCells(worksheet, operation.Range!);
				break;

			case ExcelOperationType.UnmergeCells:
				UnmergeCells(worksheet, operation.Range!);
				break;

			case ExcelOperationType.InsertRows:
				// A missing StartIndex becomes 0. For rows this is then reduced by one to -1,
				// while for columns 0 means column A.
				InsertRows(worksheet, operation.StartIndex ?? 0, operation.Count ?? 1);
				break;

			case ExcelOperationType.InsertColumns:
				InsertColumns(worksheet, operation.StartIndex ?? 0, operation.Count ?? 1);
				break;

			case ExcelOperationType.DeleteRows:
				DeleteRows(worksheet, operation.StartIndex ?? 0, operation.Count ?? 1);
				break;

			case ExcelOperationType.DeleteColumns:
				DeleteColumns(worksheet, operation.StartIndex ?? 0, operation.Count ?? 1);
				break;

			case ExcelOperationType.SetBorder:
				SetBorder(worksheet, operation.Range!, operation.Border!);
				break;

			case ExcelOperationType.AutoFitColumns:
				AutoFitColumns(worksheet, operation.Range);
				break;

			case ExcelOperationType.AutoFitRows:
				AutoFitRows(worksheet, operation.Range);
				break;

			case ExcelOperationType.ClearContent:
				ClearContent(worksheet, operation.Range!);
				break;

			case ExcelOperationType.ClearFormatting:
				ClearFormatting(worksheet, operation.Range!);
				break;

			case ExcelOperationType.CopyRange:
				CopyRange(worksheet, operation.SourceRange!, operation.TargetRange!);
				break;

			default:
				throw new NotSupportedException($"Operation type {operation.Type} not implemented");
		}
	}

	/// <summary>
	/// Sets cell value
	/// </summary>
	private void SetCellValue(Worksheet worksheet, string range, object? value)
	{
		var ranges = SplitRangeByComma(range);
		
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			
			if (value != null)
			{
				// Only the top-left cell of each range gets the value. Its text is converted, so
				// "42" or 42 is stored as a number and "true" as a boolean. A null value writes
				// nothing.
				targetRange[0, 0].PutValue(value.ToString(), true);
			}
		}
	}

	/// <summary>
	/// Sets cell style
	/// </summary>
	private void SetCellStyle(Worksheet worksheet, string range, CellStyleOptions styleOptions)
	{
		if (styleOptions is null)
			return;

		// Creates a new style instead of reading each cell's own, so only attributes with a raised
		// flag overwrite the existing formatting.
		var style = worksheet.Workbook.CreateStyle();
		var styleFlag = new StyleFlag();

		// Apply font styles
		if (styleOptions.Bold.HasValue)
		{
			style.Font.IsBold = styleOptions.Bold.Value;
			styleFlag.FontBold = true;
		}

		if (styleOptions.Italic.HasValue)
		{
			style.Font.IsItalic = styleOptions.Italic.Value;
			styleFlag.FontItalic = true;
		}

		if (styleOptions.Underline.HasValue)
		{
			style.Font.Underline = styleOptions.Underline.Value ? FontUnderlineType.Single : FontUnderlineType.None;
			styleFlag.FontUnderline = true;
		}

		if (styleOptions.FontSize.HasValue)
		{
			style.Font.Size = styleOptions.FontSize.Value;
			styleFlag.FontSize = true;
		}

		if (!string.IsNullOrEmpty(styleOptions.FontName))
		{
			style.Font.Name = styleOptions.FontName;
			styleFlag.FontName = true;
		}

		if (styleOptions.FontColor.HasValue)
		{
			style.Font.Color = styleOptions.FontColor.Value;
			styleFlag.FontColor = true;
		}

		// Apply background color
		if (styleOptions.FillColor.HasValue)
		{
			style.ForegroundColor = styleOptions.FillColor.Value;
			// A fill needs a pattern to be visible; when none is given, Solid makes
			// ForegroundColor appear as the background.
			style.Pattern = styleOptions.Pattern ?? BackgroundType.Solid;
			styleFlag.CellShading = true;
		}

		// Apply number format
		if (!string.IsNullOrWhiteSpace(styleOptions.NumberFormat))
		{
			style.Custom = styleOptions.NumberFormat;
			styleFlag.NumberFormat = true;
		}

		// Apply alignment
		if (styleOptions.HorizontalAlignment.HasValue)
		{
			style.HorizontalAlignment = styleOptions.HorizontalAlignment.Value;
			styleFlag.HorizontalAlignment = true;
		}

		if (styleOptions.VerticalAlignment.HasValue)
		{
			style.VerticalAlignment = styleOptions.VerticalAlignment.Value;
			styleFlag.VerticalAlignment = true;
		}

		if (styleOptions.WrapText.HasValue)
		{
			style.IsTextWrapped = styleOptions.WrapText.Value;
			styleFlag.WrapText = true;
		}

		// Apply indentation
		if (styleOptions.Indent.HasValue)
		{
			style.IndentLevel = styleOptions.Indent.Value;
			styleFlag.Indent = true;
		}

		// Apply rotation
		if (styleOptions.RotationAngle.HasValue)
		{
			style.RotationAngle = styleOptions.RotationAngle.Value;
			styleFlag.Rotation = true;
		}

		// Apply to ranges
		var ranges = SplitRangeByComma(range);
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			targetRange.ApplyStyle(style, styleFlag);
		}
	}

	/// <summary>
	/// Sets column width
	/// </summary>
	private void SetColumnWidth(Worksheet worksheet, string columns, DimensionOptions dimension)
	{
		if (dimension is null)
			return;

		// Column letters only. A range such as "B2:D5" is not handled here.
		var columnIndices = ParseColumnIndexes(columns);
		
		foreach (var colIndex in columnIndices)
		{
			// AutoFit wins over Width; with neither given, the column is left unchanged.
			if (dimension.AutoFit == true)
			{
				worksheet.AutoFitColumn(colIndex);
			}
			else if (dimension.Width.HasValue)
			{
				worksheet.Cells.SetColumnWidthPixel(colIndex, (int)dimension.Width.Value);
			}
		}
	}

	/// <summary>
	/// Sets row height
	/// </summary>
	private void SetRowHeight(Worksheet worksheet, string rows, DimensionOptions dimension)
	{
		if (dimension is null)
			return;

		var rowIndices = ParseRowIndexes(rows);
		
		foreach (var rowIndex in rowIndices)
		{
			if (dimension.AutoFit == true)
			{
				worksheet.AutoFitRow(rowIndex);
			}
			else if (dimension.Height.HasValue)
			{
				worksheet.Cells.SetRowHeightPixel(rowIndex, (int)dimension.Height.Value);
			}
		}
	}

	/// <summary>
	/// Sets formula
	/// </summary>
	private void SetFormula(Worksheet worksheet, string range, FormulaOptions formula)
	{
		if (formula is null || string.IsNullOrEmpty(formula.Expression))
			return;

		var ranges = SplitRangeByComma(range);
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			// As with values, only the top-left cell of each range receives the formula; it is not
			// filled across the range.
			targetRange[0, 0].Formula = formula.Expression;
		}
	}

	/// <summary>
	/// Merges cells
	/// </summary>
	private void MergeCells(Worksheet worksheet, string range)
	{
		var targetRange = ParseRange(worksheet, range);
		// Merges the whole rectangle into its top-left cell.
		worksheet.Cells.Merge(targetRange.FirstRow, targetRange.FirstColumn, targetRange.RowCount, targetRange.ColumnCount);
	}

	/// <summary>
	/// Unmerges cells
	/// </summary>
	private void UnmergeCells(Worksheet worksheet, string range)
	{
		var targetRange = ParseRange(worksheet, range);
		worksheet.Cells.UnMerge(targetRange.FirstRow, targetRange.FirstColumn, targetRange.RowCount, targetRange.ColumnCount);
	}

	/// <summary>
	/// Inserts rows
	/// </summary>
	private void InsertRows(Worksheet worksheet, int startRow, int count)
	{
		// Aspose.Cells uses 0-based indexing, but Excel uses 1-based for rows
		worksheet.Cells.InsertRows(startRow - 1, count);
	}

	/// <summary>
	/// Inserts columns
	/// </summary>
	private void InsertColumns(Worksheet worksheet, int startColumn, int count)
	{
		// Aspose.Cells uses 0-based indexing (0 = Column A)
		worksheet.Cells.InsertColumns(startColumn, count);
	}

	/// <summary>
	/// Deletes rows
	/// </summary>
	private void DeleteRows(Worksheet worksheet, int startRow, int count)
	{
		// Convert from 1-based Excel row to 0-based Aspose.Cells row
		worksheet.Cells.DeleteRows(startRow - 1, count);
	}

	/// <summary>
	/// Deletes columns
	/// </summary>
	private void DeleteColumns(Worksheet worksheet, int startColumn, int count)
	{
		// Aspose.Cells uses 0-based indexing (0 = Column A)
		worksheet.Cells.DeleteColumns(startColumn, count, true);
	}

	/// <summary>
	/// Sets border for cells
	/// </summary>
	private void SetBorder(Worksheet worksheet, string range, BorderOptions border)
	{
		if (border is null)
			return;

		var style = worksheet.Workbook.CreateStyle();
		var borderColor = border.Color ?? Color.Black;

		// Set borders based on specified directions
		if ((border.Top ?? false) || border.BorderType == null)
		{
			// When BorderType is null every edge is drawn, so a request with no direction still
			// outlines each cell on all sides.
			style.SetBorder(Aspose.Cells.BorderType.TopBorder, ConvertBorderLineStyle(border.LineStyle), borderColor);
		}

		if ((border.Bottom ?? false) || border.BorderType == null)
		{
			style.SetBorder(Aspose.Cells.BorderType.BottomBorder, ConvertBorderLineStyle(border.LineStyle), borderColor);
		}

		if ((border.Left ?? false) || border.BorderType == null)
		{
			style.SetBorder(Aspose.Cells.BorderType.LeftBorder, ConvertBorderLineStyle(border.LineStyle), borderColor);
		}

		if ((border.Right ?? false) || border.BorderType == null)
		{
			style.SetBorder(Aspose.Cells.BorderType.RightBorder, ConvertBorderLineStyle(border.LineStyle), borderColor);
		}

		// Only border attributes are applied, so fonts, fills and formats already on the cells
		// stay as they are.
		var flag = new StyleFlag { Borders = true };

		// Apply to range(s)
		var ranges = SplitRangeByComma(range);
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			targetRange.ApplyStyle(style, flag);
		}
	}

	/// <summary>
	/// Auto-fits columns
	/// </summary>
	private void AutoFitColumns(Worksheet worksheet, string? range)
	{
		// Null or empty means the whole sheet.
		if (string.IsNullOrEmpty(range))
		{
			// Auto-fit all columns
			worksheet.AutoFitColumns();
		}
		else
		{
			// Auto-fit specific columns
			var columnIndices = ParseColumnIndexes(range);
			foreach (var colIndex in columnIndices)
			{
				worksheet.AutoFitColumn(colIndex);
			}
		}
	}

	/// <summary>
	/// Auto-fits rows
	/// </summary>
	private void AutoFitRows(Worksheet worksheet, string? range)
	{
		if (string.IsNullOrEmpty(range))
		{
			// Auto-fit all rows
			worksheet.AutoFitRows();
		}
		else
		{
			// Auto-fit specific rows
			var rowIndices = ParseRowIndexes(range);
			foreach (var rowIndex in rowIndices)
			{
				worksheet.AutoFitRow(rowIndex);
			}
		}
	}

	/// <summary>
	/// Clears cell content
	/// </summary>
	private void ClearContent(Worksheet worksheet, string range)
	{
		var ranges = SplitRangeByComma(range);
		
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			// Only values and formulas are removed; the cells keep their formatting.
			targetRange.ClearContents();
		}
	}

	/// <summary>
	/// Clears cell formatting (but not content)
	/// </summary>
	private void ClearFormatting(Worksheet worksheet, string range)
	{
		var style = worksheet.Workbook.CreateStyle();
		// Applying a new style with All raised resets every attribute to the workbook default,
		// while leaving values and formulas in place.
		var flag = new StyleFlag { All = true };

		var ranges = SplitRangeByComma(range);
		foreach (var rangeStr in ranges)
		{
			var targetRange = ParseRange(worksheet, rangeStr);
			targetRange.ApplyStyle(style, flag);
		}
	}

	/// <summary>
	/// Copies cells with their formats
	/// </summary>
	private void CopyRange(Worksheet worksheet, string sourceRange, string targetRange)
	{
		// The source keeps its size; the copy starts at the top-left cell of the target.
		ParseRange(worksheet, targetRange).Copy(ParseRange(worksheet, sourceRange));
	}

	/// <summary>
	/// Splits a range by comma for multiple ranges
	/// </summary>
	private IEnumerable<string> SplitRangeByComma(string range)
	{
		// Returns the null or empty input as one item, which ParseRange then turns into A1.
		if (string.IsNullOrEmpty(range))
		{
			yield return range;
			yield break;
		}

		if (range.Contains(","))
		{
			// Parts are trimmed, but empty parts such as the one left by a trailing comma are
			// still yielded and map to A1.
			var parts = range.Split(',');
			foreach (var part in parts)
			{
				yield return part.Trim();
			}
		}
		else
		{
			yield return range;
		}
	}

	/// <summary>
	/// Parses an Excel A1 notation range and returns an Aspose.Cells Range object
	/// </summary>
	private Aspose.Cells.Range ParseRange(Worksheet worksheet, string? a1Notation)
	{
		// A missing range falls back to A1 instead of failing.
		if (string.IsNullOrEmpty(a1Notation))
			return worksheet.Cells.CreateRange("A1");

		// Handle entire column notation like "C:C"
		if (Regex.IsMatch(a1Notation, @"^[A-Z]+:[A-Z]+$", RegexOptions.IgnoreCase))
		{
			var parts = a1Notation.Split(':');
			var startCol = ColumnLetterToIndex(parts[0]);
			var endCol = ColumnLetterToIndex(parts[1]);
			// The range covers rows 0 through MaxDataRow. A sheet with no data gives MaxDataRow
			// -1, so the row count is 0. Letters match in either case.
			return worksheet.Cells.CreateRange(0, startCol, worksheet.Cells.MaxDataRow + 1, endCol - startCol + 1);
		}

		// Handle entire row notation like "1:1"
		if (Regex.IsMatch(a1Notation, @"^\d+:\d+$"))
		{
			var parts = a1Notation.Split(':');
			var startRow = int.Parse(parts[0]) - 1; // Convert to 0-based
			var endRow = int.Parse(parts[1]) - 1; // Convert to 0-based
			// Width follows MaxDataColumn the same way. "2:4" gives rows 1 to 3, a count of 3.
			return worksheet.Cells.CreateRange(startRow, 0, endRow - startRow + 1, worksheet.Cells.MaxDataColumn + 1);
		}

		// Handle range like "A1:D5"
		if (a1Notation.Contains(":"))
		{
			var parts = a1Notation.Split(':');
			var (startRow, startCol) = CellReferenceToIndex(parts[0]);
			var (endRow, endCol) = CellReferenceToIndex(parts[1]);
			
			// Min and Abs accept the corners in either order: "D5:A1" gives the same range as
			// "A1:D5", row 0, column 0, 5 by 4.
			return worksheet.Cells.CreateRange(
				Math.Min(startRow, endRow),
				Math.Min(startCol, endCol),
				Math.Abs(endRow - startRow) + 1,
				Math.Abs(endCol - startCol) + 1);
		}

		// Handle single cell
		var (row, col) = CellReferenceToIndex(a1Notation);
		return worksheet.Cells.CreateRange(row, col, 1, 1);
	}

	/// <summary>
	/// Converts A1 notation to row/column indices (0-based)
	/// </summary>
	private (int row, int col) CellReferenceToIndex(string a1Reference)
	{
		// A reference that does not match returns (0, 0), so malformed text quietly targets A1.
		var match = Regex.Match(a1Reference.Trim(), @"^([A-Za-z]+)(\d+)$");
		if (!match.Success)
			return (0, 0);

		var colStr = match.Groups[1].Value.ToUpperInvariant();
		var rowNum = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture) - 1; // Convert to 0-based

		var colIndex = ColumnLetterToIndex(colStr);
		return (rowNum, colIndex);
	}

	/// <summary>
	/// Converts Excel column letters to 0-based column index
	/// </summary>
	private int ColumnLetterToIndex(string letters)
	{
		letters = letters.ToUpperInvariant();
		var result = 0;
		foreach (var c in letters)
		{
			// Base 26 with no zero digit. "AB" gives 1*26 + 2 = 28, and subtracting one gives
			// index 27.
			result = result * 26 + (c - 'A' + 1);
		}
		return result - 1;
	}

	/// <summary>
	/// Parses column indexes from string (e.g., "A", "B:D", "A,C,E")
	/// </summary>
	private List<int> ParseColumnIndexes(string columns)
	{
		var result = new List<int>();

		// Commas are checked before colons, so "A:B,D" treats "A:B" as a single name, not as a
		// range.
		if (columns.Contains(","))
		{
			// Multiple columns like "A,C,E"
			var parts = columns.Split(',');
			foreach (var part in parts)
			{
				result.Add(ColumnLetterToIndex(part.Trim()));
			}
		}
		else if (columns.Contains(":"))
		{
			// Range like "B:D"
			var parts = columns.Split(':');
			var start = ColumnLetterToIndex(parts[0].Trim());
			var end = ColumnLetterToIndex(parts[1].Trim());
			
			// If start is greater than end, for example "D:B", no columns are added.
			for (int i = start; i <= end; i++)
			{
				result.Add(i);
			}
		}
		else
		{
			// Single column
			result.Add(ColumnLetterToIndex(columns.Trim()));
		}

		return result;
	}

	/// <summary>
	/// Parses row indexes from string (e.g., "1", "2:5", "1,3,5")
	/// </summary>
	private List<int> ParseRowIndexes(string rows)
	{
		var result = new List<int>();

		if (rows.Contains(","))
		{
			// Multiple rows like "1,3,5"
			var parts = rows.Split(',');
			foreach (var part in parts)
			{
				// Text that is not a number throws FormatException, which the batch reports as
				// that operation's error.
				result.Add(int.Parse(part.Trim()) - 1); // Convert to 0-based
			}
		}
		else if (rows.Contains(":"))
		{
			// Range like "2:5"
			var parts = rows.Split(':');
			var start = int.Parse(parts[0].Trim()) - 1; // Convert to 0-based
			var end = int.Parse(parts[1].Trim()) - 1;   // Convert to 0-based
			
			for (int i = start; i <= end; i++)
			{
				result.Add(i);
			}
		}
		else
		{
			// Single row
			result.Add(int.Parse(rows.Trim()) - 1); // Convert to 0-based
		}

		return result;
	}

	/// <summary>
	/// Converts from our BorderType enum to Aspose's CellBorderType
	/// </summary>
	private CellBorderType ConvertBorderLineStyle(BorderType? borderLineStyle)
	{
		if (borderLineStyle is null)
			return CellBorderType.Thin;

		// Values not listed here fall back to a thin line.
		return borderLineStyle.Value switch
		{
			BorderType.Thin => CellBorderType.Thin,
			BorderType.Medium => CellBorderType.Medium,
			BorderType.Thick => CellBorderType.Thick,
			BorderType.Dashed => CellBorderType.Dashed,
			BorderType.Dotted => CellBorderType.Dotted,
			BorderType.Double => CellBorderType.Double,
			BorderType.Hair => CellBorderType.Hair,
			_ => CellBorderType.Thin
		};
	}
}
