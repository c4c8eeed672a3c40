/*
 * Tests the workbook helpers of PritanexAI: loading from streams (CSV, xlsx and protected xlsx),
 * copying into a new file, saving in several formats into a folder beside the assembly, and
 * cutting a sheet to 10 by 10.
 */
using System.Text;
using Aspose.Cells;
using ClosedXML.Excel;

namespace Pritanex.AI.Tests;

[Collection("service")]
public class WorkbookTests(ServiceFixture service)
{
	private readonly PritanexAI ai = new("key", service.Url);

	[Fact]
	public async Task CreateAWorkbook_LoadsCsvXlsxAndProtectedXlsx_AndGivesNullWhenItCannot()
	{
		// The quoted field keeps its comma in one cell, and "3" is read as the double 3.0.
		var csv = await ai.CreateAWorkbook(new MemoryStream(Encoding.UTF8.GetBytes("Item,Qty\n\"Pen, blue\",3\n")));
		Assert.Equal("Pen, blue", csv!.Worksheets[0].Cells[1, 0].Value);
		Assert.Equal(3.0, csv.Worksheets[0].Cells[1, 1].Value);

		using (var book = new XLWorkbook())
		{
			book.AddWorksheet("Data").Cell("B2").Value = 7;
			book.SaveAs(Path.Combine(ServiceFixture.Folder, "plain.xlsx"));
		}
		var xlsx = await ai.CreateAWorkbook(File.OpenRead(Path.Combine(ServiceFixture.Folder, "plain.xlsx")));
		Assert.Equal(7.0, xlsx!.Worksheets[0].Cells[1, 1].Value);

		var protectedBook = await ai.CreateAWorkbook(File.OpenRead(ServiceFixture.Data("protected.xlsx")), "secret");
		Assert.Equal("Book", protectedBook!.Worksheets[0].Cells[2, 0].Value);
		// Both a wrong password and no password give null, not an exception.
		Assert.Null(await ai.CreateAWorkbook(File.OpenRead(ServiceFixture.Data("protected.xlsx")), "wrong"));
		Assert.Null(await ai.CreateAWorkbook(File.OpenRead(ServiceFixture.Data("protected.xlsx"))));
	}

	[Fact]
	public async Task CreateAWorkbook_CopiesAWorkbookIntoANewFile()
	{
		var source = await ai.CreateAWorkbook(new MemoryStream(Encoding.UTF8.GetBytes("Item,Qty\nPen,3\n")));
		// The formula is set before the copy and comes back in C2 without its '='.
		source!.Worksheets[0].Cells[1, 2].Formula = "=B2*2";
		var path = Path.Combine(ServiceFixture.Folder, "copy.xlsx");

		var copy = await ai.CreateAWorkbook(path, source);

		Assert.NotNull(copy);
		using var saved = new XLWorkbook(path);
		var sheet = Assert.Single(saved.Worksheets);
		Assert.Equal("Pen", sheet.Cell("A2").GetText());
		Assert.Equal(3, sheet.Cell("B2").GetDouble());
		Assert.Equal("B2*2", sheet.Cell("C2").FormulaA1);
	}

	[Fact]
	public async Task SaveWorkBook_WritesEachFormatBesideTheAssembly()
	{
		var workbook = await ai.CreateAWorkbook(new MemoryStream(Encoding.UTF8.GetBytes("Item,Note\nPen,\"a, b\"\n")));
		// SaveWorkBook("Tests", "Saved", "sheet", ...) writes to Tests/Saved/sheet.<format> under
		// the assembly folder.
		var folder = Path.Combine(Path.GetDirectoryName(typeof(PritanexAI).Assembly.Location)!, "Tests", "Saved");

		foreach (var format in new[] { "csv", "md", "pdf", "xlsx" })
			await ai.SaveWorkBook("Tests", "Saved", "sheet", workbook!, format);
		// A format outside csv, md, pdf and xlsx throws NotSupportedException.
		await Assert.ThrowsAsync<NotSupportedException>(() => ai.SaveWorkBook("Tests", "Saved", "sheet", workbook!, "html"));

		// The CSV output uses CRLF line ends and quotes the field that holds a comma. The Markdown
		// output uses LF and a pipe table.
		Assert.Equal("Item,Note\r\nPen,\"a, b\"\r\n", File.ReadAllText(Path.Combine(folder, "sheet.csv")));
		Assert.Equal("| Item | Note |\n| --- | --- |\n| Pen | a, b |\n", File.ReadAllText(Path.Combine(folder, "sheet.md")));
		// Latin1 maps each byte of the PDF to one character, so the text operator can be searched
		// for as a string.
		var pdf = File.ReadAllText(Path.Combine(folder, "sheet.pdf"), Encoding.Latin1);
		Assert.StartsWith("%PDF-", pdf);
		Assert.Contains("(Pen    a, b) Tj", pdf);
		using var xlsx = new XLWorkbook(Path.Combine(folder, "sheet.xlsx"));
		Assert.Equal("a, b", xlsx.Worksheet(1).Cell("B2").GetText());
	}

	[Fact]
	public async Task TruncateWorkbook_CutsTo10By10AndRecalculates()
	{
		// 25 rows by 14 columns, where each cell holds its row number.
		var lines = Enumerable.Range(1, 25).Select(row => string.Join(",", Enumerable.Range(0, 14).Select(column => row)));
		var workbook = await ai.CreateAWorkbook(File.OpenRead(ServiceFixture.Write("grid.csv", lines)));
		workbook!.Worksheets[0].Cells[0, 1].Formula = "=SUM(A1:A25)";

		PritanexAI.TruncateWorkbook(ref workbook, 10, 10);

		var cells = workbook.Worksheets[0].Cells;
		Assert.Equal(9, cells.MaxDataRow);
		Assert.Equal(9, cells.MaxDataColumn);
		// MaxDataRow and MaxDataColumn count from zero, so 9 means ten rows and ten columns are
		// left. The formula in B1 now gives 1 + 2 + ... + 10 = 55.
		Assert.Equal(55.0, cells[0, 1].Value);
	}
}
