/*
 * Checks the edit path of BuildSpreadsheet and the mapper behind it. The first two tests send
 * "<tool> key=value" instructions, which the loopback chat service returns as tool calls, then
 * reopen the saved file with ClosedXML to check the edits. The last test passes hand-written
 * response JSON straight to FunctionCallOperationMapper.
 */
using System.Drawing;
using ClosedXML.Excel;

namespace Pritanex.AI.Tests;

[Collection("service")]
public class EditTests(ServiceFixture service)
{
	[Fact]
	public async Task BuildSpreadsheet_AppliesTheToolCallsOfTheServiceAndSavesTheFile()
	{
		var input = Path.Combine(ServiceFixture.Folder, "edit-in.xlsx");
		using (var book = new XLWorkbook())
		{
			var sheet = book.AddWorksheet("Sales");
			// InsertData fills the sheet from A1 down, one row per array: the header goes in row
			// 1, Pen in row 2 and Book in row 3. So D2 = B2*C2 = 3 * 1.5 = 4.5.
			sheet.Cell("A1").InsertData(new[] { new object[] { "Item", "Qty", "Price" }, new object[] { "Pen", 3, 1.5 }, new object[] { "Book", 5, 12 } });
			book.SaveAs(input);
		}
		var output = Path.Combine(ServiceFixture.Folder, "edit-out.xlsx");

		// The service splits this text at ';' and at spaces outside single quotes, then drops the
		// quotes, so '=B2*C2' and '#0000FF' each stay one value. The trailing ';' leaves an empty
		// part, which is skipped. A single tool name that isn't offered would make the service
		// return no tool calls at all.
		await new PritanexAI("key", service.Url).BuildSpreadsheet(input, output,
			"set_cell_style range=A1:C1 bold=true fill_color=yellow font_size=13; set_formula range=D2 formula='=B2*C2';" +
			" set_column_width columns=A width=124; set_border range=A1:C3 line_style=thick color='#0000FF'", null);

		using var saved = new XLWorkbook(output);
		var cells = saved.Worksheet(1);
		Assert.True(cells.Cell("B1").Style.Font.Bold);
		Assert.Equal(13, cells.Cell("B1").Style.Font.FontSize);
		Assert.Equal(Color.Yellow.ToArgb(), cells.Cell("C1").Style.Fill.BackgroundColor.Color.ToArgb());
		Assert.Equal(4.5, cells.Cell("D2").Value.GetNumber());
		// The width of 124 reads back as about 17 (compared to one decimal place), so it is not
		// stored as given.
		Assert.Equal(17, cells.Column("A").Width, 1);
		Assert.Equal(XLBorderStyleValues.Thick, cells.Cell("C3").Style.Border.BottomBorder);
		Assert.Equal(Color.Blue.ToArgb(), cells.Cell("C3").Style.Border.BottomBorderColor.Color.ToArgb());
	}

	[Fact]
	public async Task AnEditCutOffByLength_IsAskedForOnTheSheetCutTo10By10_AndAppliedToTheWholeSheet()
	{
		// A header plus 300 rows runs past the 2000-character limit of the fixture. The first
		// answer therefore ends with finish_reason "length".
		var rows = new[] { "Name,Value" }.Concat(Enumerable.Range(1, 300).Select(row => $"Row {row},{row}"));
		var output = Path.Combine(ServiceFixture.Folder, "edit-long.xlsx");

		await new PritanexAI("key", service.Url).BuildSpreadsheet(ServiceFixture.Write("edit-long.csv", rows), output, "set_cell_value range=C1 value=Done", null);

		using var saved = new XLWorkbook(output);
		Assert.Equal("Done", saved.Worksheet(1).Cell("C1").GetText());
		// Row 301 still being in use shows that the edit was applied to the whole sheet, not to
		// the cut copy.
		Assert.Equal(301, saved.Worksheet(1).LastRowUsed()!.RowNumber());
	}

	private static string Response(params string[] toolCalls) =>
		$$"""{"choices":[{"message":{"role":"assistant","content":null,"tool_calls":[{{string.Join(",", toolCalls)}}]},"finish_reason":"tool_calls"}]}""";

	/// <summary>
	/// Arguments go out as a JSON-encoded string. The last two braces are added outside the raw
	/// literal, because braces right after an interpolation would be read as part of it.
	/// </summary>
	private static string Call(string name, string arguments, string type = "function") =>
		$$"""{"id":"c","type":"{{type}}","function":{"name":"{{name}}","arguments":{{System.Text.Json.JsonSerializer.Serialize(arguments)}}""" + "}}";

	[Fact]
	public void MapResultToOperations_SkipsWhatItCannotMapAndKeepsTheRest()
	{
		var mapper = new FunctionCallOperationMapper();

		// Only the last two calls map. The first has type "retrieval", the second names a tool
		// that isn't known, and the third gives a width that isn't a number.
		var operations = mapper.MapResultToOperations(Response(
			Call("set_cell_value", """{"range":"A1","value":"x"}""", "retrieval"),
			Call("delete_everything", """{"range":"A1"}"""),
			Call("set_column_width", """{"columns":"A","width":"wide"}"""),
			Call("set_cell_style", """{"range":"A1","font_color":"red","fill_color":"#00FF00","horizontal_align":"center"}"""),
			Call("set_border", """{"range":"A1:B2","border_type":"top","line_style":"dashed","color":"blue"}""")));

		Assert.Equal(new[] { ExcelOperationType.SetCellStyle, ExcelOperationType.SetBorder }, operations.Select(operation => operation.Type));
		var style = operations[0].Style!;
		Assert.Equal((Color.Red, Color.FromArgb(0, 255, 0).ToArgb()), (style.FontColor, style.FillColor!.Value.ToArgb()));
		Assert.Equal(Aspose.Cells.TextAlignmentType.Center, style.HorizontalAlignment);
		var border = operations[1].Border!;
		Assert.Equal((BorderType.Dashed, Color.Blue, true, false), (border.LineStyle, border.Color, border.Top, border.Bottom));
		// A response with no choices, or with a message that has no tool_calls, gives an empty
		// list and no exception.
		Assert.Empty(mapper.MapResultToOperations("""{"choices":[]}"""));
		Assert.Empty(mapper.MapResultToOperations("""{"choices":[{"message":{"role":"assistant","content":"No edits"}}]}"""));
	}
}
