/*
 * Tests ExcelOperationExecutor directly on Aspose.Cells workbooks loaded from CSV text, with no
 * chat service involved. The large test applies one ordered batch, saves it and reads the xlsx
 * back with ClosedXML to check each operation. The other tests cover the index base of inserts and
 * deletes, the range forms ParseRange accepts, how failures are collected, and which sheet is
 * chosen.
 */
using System.Drawing;
using System.Text;
using Aspose.Cells;
using ClosedXML.Excel;

namespace Pritanex.AI.Tests;

public class ExecutorTests
{
	private readonly ExcelOperationExecutor executor = new();

	/// <summary>
	/// The CSV text is loaded from a UTF-8 stream, and its first line becomes row index 0 in Cells.
	/// </summary>
	private static Workbook Load(string csv) => new(new MemoryStream(Encoding.UTF8.GetBytes(csv)));

	private static ExcelBatchOperations Batch(params ExcelOperation[] operations) => new() { Operations = operations.ToList() };

	private static ExcelOperation Op(ExcelOperationType type, string? range = null, object? value = null) => new() { Type = type, Range = range, Value = value };

	[Fact]
	public void ApplyOperations_AppliesABatchThatReadsBackFromTheSavedFile()
	{
		var workbook = Load("Item,Qty,Price\nPen,3,1.5\nBook,5,12\n");
		var style = new CellStyleOptions
		{
			Bold = true, Italic = true, Underline = true, FontSize = 14, FontName = "Arial", FontColor = Color.Red,
			FillColor = Color.Yellow, NumberFormat = "0.00", HorizontalAlignment = TextAlignmentType.Right,
			VerticalAlignment = TextAlignmentType.Top, WrapText = true, Indent = 1, RotationAngle = -45
		};
		// The order inside this batch matters. H5 gets a value and bold, then ClearContent, so the
		// value goes but bold stays. A3 gets bold, then ClearFormatting, so "Book" stays but bold
		// goes. A7 is merged and then unmerged, and E2 gets long text before AutoFitColumns widens
		// E.
		var batch = Batch(
			Op(ExcelOperationType.SetCellValue, "D1", "Total"),
			new ExcelOperation { Type = ExcelOperationType.SetFormula, Range = "D2", Formula = new FormulaOptions { Expression = "=B2*C2" } },
			new ExcelOperation { Type = ExcelOperationType.SetCellStyle, Range = "A1:D1", Style = style },
			new ExcelOperation { Type = ExcelOperationType.SetColumnWidth, Range = "A", Dimension = new DimensionOptions { Width = 124 } },
			new ExcelOperation { Type = ExcelOperationType.SetRowHeight, Range = "2", Dimension = new DimensionOptions { Height = 40 } },
			Op(ExcelOperationType.SetCellValue, "E2", "A much longer piece of text"),
			Op(ExcelOperationType.AutoFitColumns, "E"),
			Op(ExcelOperationType.MergeCells, "A5:B5"),
			Op(ExcelOperationType.MergeCells, "A7:B7"),
			Op(ExcelOperationType.UnmergeCells, "A7:B7"),
			new ExcelOperation { Type = ExcelOperationType.SetBorder, Range = "A2:B3", Border = new BorderOptions { LineStyle = BorderType.Medium, Color = Color.Red } },
			new ExcelOperation { Type = ExcelOperationType.CopyRange, SourceRange = "A1:B2", TargetRange = "G1" },
			Op(ExcelOperationType.SetCellValue, "H5", "gone"),
			new ExcelOperation { Type = ExcelOperationType.SetCellStyle, Range = "H5", Style = new CellStyleOptions { Bold = true } },
			Op(ExcelOperationType.ClearContent, "H5"),
			Op(ExcelOperationType.SetCellValue, "F3", "42"),
			new ExcelOperation { Type = ExcelOperationType.SetCellStyle, Range = "A3", Style = new CellStyleOptions { Bold = true } },
			Op(ExcelOperationType.ClearFormatting, "A3"));

		var result = executor.ApplyOperations(workbook, batch);
		// CalculateFormula fills in the value of D2, and Cells[1, 3] then reads 3 * 1.5 = 4.5.
		workbook.CalculateFormula();
		var path = Path.Combine(ServiceFixture.Folder, "batch.xlsx");
		workbook.Save(path);

		Assert.True(result.Success, string.Join("; ", result.Errors));
		Assert.Empty(result.Errors);
		// All 18 operations of the batch count as completed.
		Assert.Equal(batch.Operations.Count, result.OperationsCompleted);
		Assert.Equal(4.5, workbook.Worksheets[0].Cells[1, 3].Value);
		using var saved = new XLWorkbook(path);
		var sheet = saved.Worksheet(1);
		Assert.Equal("Total", sheet.Cell("D1").GetText());
		// ClosedXML gives FormulaA1 without the leading '='.
		Assert.Equal("B2*C2", sheet.Cell("D2").FormulaA1);
		var font = sheet.Cell("D1").Style.Font;
		Assert.True(font.Bold && font.Italic && font.Underline == XLFontUnderlineValues.Single);
		Assert.Equal((14.0, "Arial", Color.Red.ToArgb()), (font.FontSize, font.FontName, font.FontColor.Color.ToArgb()));
		var header = sheet.Cell("A1").Style;
		Assert.Equal((XLFillPatternValues.Solid, Color.Yellow.ToArgb()), (header.Fill.PatternType, header.Fill.BackgroundColor.Color.ToArgb()));
		Assert.Equal("0.00", header.NumberFormat.Format);
		Assert.Equal((XLAlignmentHorizontalValues.Right, XLAlignmentVerticalValues.Top), (header.Alignment.Horizontal, header.Alignment.Vertical));
		Assert.Equal((true, 1, -45), (header.Alignment.WrapText, header.Alignment.Indent, header.Alignment.TextRotation));
		// B2 lies outside A1:D1, so the style did not spread past its range.
		Assert.False(sheet.Cell("B2").Style.Font.Bold);
		Assert.Equal(17, sheet.Column("A").Width, 1);
		// The row height of 40 reads back as 30, so it too is converted before it is stored.
		Assert.Equal(30, sheet.Row(2).Height, 1);
		Assert.True(sheet.Column("E").Width > 20);
		Assert.True(sheet.Cell("A5").IsMerged());
		Assert.Equal("A5:B5", sheet.Cell("A5").MergedRange().RangeAddress.ToString());
		Assert.False(sheet.Cell("A7").IsMerged());
		var border = sheet.Cell("B3").Style.Border;
		// B3 is the bottom-right cell of A2:B3. It has a medium top edge, so inner lines get the
		// border too. C3, just outside the range, gets no left edge.
		Assert.Equal((XLBorderStyleValues.Medium, XLBorderStyleValues.Medium), (border.TopBorder, border.RightBorder));
		Assert.Equal(Color.Red.ToArgb(), border.BottomBorderColor.Color.ToArgb());
		Assert.Equal(XLBorderStyleValues.None, sheet.Cell("C3").Style.Border.LeftBorder);
		// Copying A1:B2 to G1 fills G1:H2 with values and style, so G1 is bold like A1 after the
		// header style.
		Assert.Equal(("Item", "Pen", 3.0), (sheet.Cell("G1").GetText(), sheet.Cell("G2").GetText(), sheet.Cell("H2").GetDouble()));
		Assert.True(sheet.Cell("G1").Style.Font.Bold);
		Assert.True(sheet.Cell("H5").IsEmpty() && sheet.Cell("H5").Style.Font.Bold);
		// The string "42" is stored as the number 42.
		Assert.Equal(42, sheet.Cell("F3").Value.GetNumber());
		Assert.Equal("Book", sheet.Cell("A3").GetText());
		Assert.False(sheet.Cell("A3").Style.Font.Bold);
	}

	[Fact]
	public void InsertAndDelete_CountRowsFromOneAndColumnsFromZero()
	{
		var workbook = Load("a,b,c\n1,2,3\n4,5,6\n");
		var cells = workbook.Worksheets[0].Cells;

		// Rows count from one and columns from zero. StartIndex 2 inserts two blank rows at
		// indexes 1 and 2, which pushes "1,2,3" down to index 3. StartIndex 1 inserts a blank
		// column B, which moves "b" to index 2.
		executor.ApplyOperations(workbook, Batch(
			new ExcelOperation { Type = ExcelOperationType.InsertRows, StartIndex = 2, Count = 2 },
			new ExcelOperation { Type = ExcelOperationType.InsertColumns, StartIndex = 1, Count = 1 }));
		Assert.Equal(("a", null, "b", 1.0), (cells[0, 0].Value, cells[0, 1].Value, cells[0, 2].Value, cells[3, 0].Value));

		// The same indexes delete what was just inserted, so the grid returns to its first layout:
		// 1 at [1,0] and 6 at [2,2].
		executor.ApplyOperations(workbook, Batch(
			new ExcelOperation { Type = ExcelOperationType.DeleteRows, StartIndex = 2, Count = 2 },
			new ExcelOperation { Type = ExcelOperationType.DeleteColumns, StartIndex = 1, Count = 1 }));
		Assert.Equal(("a", "b", 1.0, 6.0), (cells[0, 0].Value, cells[0, 1].Value, cells[1, 0].Value, cells[2, 2].Value));
	}

	[Theory]
	[InlineData("C:C", "C1 C2 C3 C4 C5")]
	[InlineData("2:4", "A2 B2 C2 D2 A3 B3 C3 D3 A4 B4 C4 D4")]
	[InlineData("D5:C4", "C4 D4 C5 D5")]
	[InlineData("A1, C3", "A1 C3")]
	public void ParseRange_TakesColumnsRowsReversedCornersAndLists(string range, string cleared)
	{
		// Each case clears one range on a 5-by-4 grid that is full of numbers. The expected text
		// lists, row by row, the cells that are empty afterwards.
		var workbook = Load(string.Concat(Enumerable.Repeat("1,2,3,4\n", 5)));

		executor.ApplyOperations(workbook, Batch(Op(ExcelOperationType.ClearContent, range)));

		var cells = workbook.Worksheets[0].Cells;
		var empty = from row in Enumerable.Range(0, 5) from column in Enumerable.Range(0, 4)
					where cells[row, column].Value == null select CellsHelper.CellIndexToName(row, column);
		Assert.Equal(cleared, string.Join(" ", empty));
	}

	[Fact]
	public void AFailingOperation_IsKeptInErrorsWhileTheOthersApply_AndAllFailingIsAFailure()
	{
		var workbook = Load("a\n");
		// The range "x" is not a row number, so this operation throws. Its error text starts with
		// the operation type.
		var badRows = new ExcelOperation { Type = ExcelOperationType.SetRowHeight, Range = "x", Dimension = new DimensionOptions { Height = 10 } };

		var some = executor.ApplyOperations(workbook, Batch(badRows, Op(ExcelOperationType.SetCellValue, "B1", "ok")));
		var none = executor.ApplyOperations(workbook, Batch(badRows));

		// If one operation still succeeds, the batch counts as a success and the error is kept in
		// Errors. If every operation fails, Success is false and Message starts with "All
		// operations failed: ".
		Assert.True(some.Success);
		Assert.Equal(1, some.OperationsCompleted);
		Assert.StartsWith("SetRowHeight: ", Assert.Single(some.Errors));
		Assert.Equal("ok", workbook.Worksheets[0].Cells[0, 1].Value);
		Assert.False(none.Success);
		Assert.StartsWith("All operations failed: SetRowHeight: ", none.Message);
	}

	[Fact]
	public void ASheetIndexOutOfRange_FallsBackToTheActiveSheet()
	{
		var path = Path.Combine(ServiceFixture.Folder, "two-sheets.xlsx");
		using (var book = new XLWorkbook())
		{
			book.AddWorksheet("First");
			// Making the second sheet active keeps the fallback apart from index 0.
			book.AddWorksheet("Second").SetTabActive();
			book.SaveAs(path);
		}
		var workbook = new Workbook(File.OpenRead(path));

		executor.ApplyOperations(workbook, Batch(Op(ExcelOperationType.SetCellValue, "A1", "chosen")), 0);
		// Index 5 is past the two sheets, so the value goes to the active sheet, "Second".
		executor.ApplyOperations(workbook, Batch(Op(ExcelOperationType.SetCellValue, "A2", "active")), 5);

		Assert.Equal(("chosen", null), (workbook.Worksheets[0].Cells[0, 0].Value, workbook.Worksheets[0].Cells[1, 0].Value));
		Assert.Equal("active", workbook.Worksheets[1].Cells[1, 0].Value);
	}
}
