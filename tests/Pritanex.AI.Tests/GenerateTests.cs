using Aspose.Cells;
using Aspose.Cells.Utility;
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
	public void ImportData_LaysArraysOutAsTablesWithOrWithoutTheirTitle()
	{
		const string json = """{"Orders":[{"Id":1,"Paid":true,"Note":null},{"Id":2.5,"Extra":"x","Paid":false}]}""";
		var titled = new Workbook().Worksheets[0].Cells;
		var untitled = new Workbook().Worksheets[0].Cells;

		JsonUtility.ImportData(json, titled, 0, 0, new JsonLayoutOptions { ArrayAsTable = true });
		JsonUtility.ImportData(json, untitled, 1, 1, new JsonLayoutOptions { ArrayAsTable = true, IgnoreTitle = true });

		Assert.Equal("Orders", titled[0, 0].Value);
		Assert.Equal(("Id", "Paid", "Note", "Extra"), (titled[1, 0].Value, titled[1, 1].Value, titled[1, 2].Value, titled[1, 3].Value));
		Assert.Equal((1.0, true, null, null), (titled[2, 0].Value, titled[2, 1].Value, titled[2, 2].Value, titled[2, 3].Value));
		Assert.Equal((2.5, false, null, "x"), (titled[3, 0].Value, titled[3, 1].Value, titled[3, 2].Value, titled[3, 3].Value));
		Assert.Equal(("Id", 2.5, "x"), (untitled[1, 1].Value, untitled[3, 1].Value, untitled[3, 4].Value));
		Assert.Null(untitled[4, 1].Value);
	}
}
