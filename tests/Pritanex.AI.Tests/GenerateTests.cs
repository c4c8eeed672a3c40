/*
 * Tests BuildSpreadsheet when it builds a new sheet from JSON with no input file. The prompt
 * "generate_json value='...'" comes back from the service as a tool call that carries the JSON.
 * All single quotes are dropped from it, so the JSON must hold none.
 */
using ClosedXML.Excel;

namespace Pritanex.AI.Tests;

[Collection("service")]
public class GenerateTests(ServiceFixture service)
{
	[Fact]
	public async Task BuildSpreadsheet_GeneratesASheetFromTheJsonOfTheService()
	{
		var output = Path.Combine(ServiceFixture.Folder, "generated.xlsx");

		await new PritanexAI("key", service.Url).BuildSpreadsheet(output, """generate_json value='[{"Item":"Pen","Qty":3},{"Item":"Book","Qty":5}]'""");

		using var saved = new XLWorkbook(output);
		var sheet = saved.Worksheet(1);
		Assert.Equal(("Item", "Qty"), (sheet.Cell("A1").GetText(), sheet.Cell("B1").GetText()));
		Assert.Equal(("Pen", 3.0), (sheet.Cell("A2").GetText(), sheet.Cell("B2").GetDouble()));
		Assert.Equal(("Book", 5.0), (sheet.Cell("A3").GetText(), sheet.Cell("B3").GetDouble()));
	}

	[Fact]
	public async Task BuildSpreadsheet_SaysWhatTheServiceAnsweredWhenItGivesNoJson()
	{
		var output = Path.Combine(ServiceFixture.Folder, "not-generated.xlsx");

		// "a" is not an offered tool, so the service returns no tool call. The prompt holds no
		// CSV, so it answers with its "no CSV content" text. That text ends up in the exception,
		// and no file is written.
		var error = await Assert.ThrowsAsync<InvalidOperationException>(() => new PritanexAI("key", service.Url).BuildSpreadsheet(output, "a table of fruit"));

		Assert.Contains("The request holds no CSV content.", error.Message);
		Assert.False(File.Exists(output));
	}

	[Fact]
	public async Task BuildSpreadsheet_LaysTheArrayOfAnObjectOutAsATableWithoutItsTitle()
	{
		var output = Path.Combine(ServiceFixture.Folder, "generated-orders.xlsx");
		// Only the array under "Orders" becomes the table. Headers are the keys in the order they
		// are first seen: Id, Paid, Note, then Extra from the second object. A null value or a
		// missing key gives a blank cell.
		const string json = """{"Orders":[{"Id":1,"Paid":true,"Note":null},{"Id":2.5,"Extra":"x","Paid":false}]}""";

		await new PritanexAI("key", service.Url).BuildSpreadsheet(output, $"generate_json value='{json}'");

		using var saved = new XLWorkbook(output);
		var rows = saved.Worksheet(1).RangeUsed()!.Rows().Select(row => row.Cells(1, 4).Select(cell => cell.Value.ToString()));
		// Blank cells print as empty strings, which is why the row texts end in spaces.
		Assert.Equal(new[] { "Id Paid Note Extra", "1 TRUE  ", "2.5 FALSE  x" }, rows.Select(row => string.Join(" ", row)));
		Assert.Equal((XLDataType.Number, XLDataType.Boolean, XLDataType.Blank), (saved.Worksheet(1).Cell("A2").DataType, saved.Worksheet(1).Cell("B2").DataType, saved.Worksheet(1).Cell("C2").DataType));
	}
}
