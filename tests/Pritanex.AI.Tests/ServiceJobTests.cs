/*
 * Runs the summary, question and formula jobs against the loopback chat service. The service
 * computes its answer from the CSV it receives, so exact texts and formulas can be checked.
 * Further tests cover the retry after a length cutoff, password-protected input, and the model
 * name the request sends.
 */
using System.Net;
using System.Text.Json;

namespace Pritanex.AI.Tests;

[Collection("service")]
public class ServiceJobTests(ServiceFixture service)
{
	/// <summary>
	/// Sales totals: Qty 3 + 5 + 2 = 10, average 3.33. Price 1.5 + 12 + 30 = 43.5, average 14.5.
	/// </summary>
	private static readonly string Sales = ServiceFixture.Write("sales.csv", new[] { "Item,Qty,Price", "Pen,3,1.5", "Book,5,12", "Lamp,2,30" });
	private static readonly string Long = ServiceFixture.Write("long.csv", new[] { "Name,Value,Note" }.Concat(Enumerable.Range(1, 300).Select(row => $"Row {row},{row},some text")));

	[Fact]
	public async Task SpreadsheetSummary_ThroughTheKeyAndUrlConstructor_WritesTheAnswer()
	{
		var writer = new StringWriter();

		await new PritanexAI("key", service.Url).SpreadsheetSummary(Sales, writer);

		Assert.Equal("3 rows, 3 columns: Item, Qty, Price\nQty: sum 10, average 3.33\nPrice: sum 43.5, average 14.5", writer.ToString());
	}

	[Fact]
	public async Task SpreadsheetQuestion_AnswersOnTheColumnItNames()
	{
		// The question names "Price", so the service reports only that column.
		var answer = await new PritanexAI("key", true, service.Url).SpreadsheetQuestion(Sales, "What is the total Price?");

		Assert.Equal("3 rows, 3 columns: Item, Qty, Price\nPrice: sum 43.5, average 14.5", answer);
	}

	[Fact]
	public async Task GetExcelFormula_WritesAFormula()
	{
		var writer = new StringWriter();

		// "average" gives AVERAGE. Qty is the second column (B), and its three data rows are 2 to
		// 4.
		await new PritanexAI("key", true, service.Url).GetExcelFormula(Sales, "What is the average Qty?", writer);

		Assert.Equal("=AVERAGE(B2:B4)", writer.ToString());
	}

	[Fact]
	public async Task AnAnswerCutOffByLength_IsAskedAgainWithTheSheetCutTo10By10()
	{
		var answer = await new PritanexAI("key", service.Url).SpreadsheetSummary(Long);

		// After the cut to 10 by 10 there are 9 data rows, Value 1 to 9: sum 45, average 5. Note
		// holds text, so it gets no line.
		Assert.Equal("9 rows, 3 columns: Name, Value, Note\nValue: sum 45, average 5", answer);
	}

	[Fact]
	public async Task AFormulaCutOffByLength_IsAskedForAgainAsAFormula()
	{
		var writer = new StringWriter();

		await new PritanexAI("key", service.Url).GetExcelFormula(Long, "max of Value", writer);

		Assert.Equal("=MAX(B2:B10)", writer.ToString());
	}

	[Fact]
	public async Task AProtectedFile_IsReadWithItsPasswordAndGivesNullWithAWrongOne()
	{
		var ai = new PritanexAI("key", service.Url);

		// A wrong password gives null and no exception. "Total?" names no function word and no
		// column, so the service falls back to SUM over the first numeric column.
		Assert.Null(await ai.SpreadsheetQuestion(ServiceFixture.Data("protected.xlsx"), "Total?", "wrong"));
		Assert.Equal("=SUM(B2:B4)", await ai.GetExcelFormula(ServiceFixture.Data("protected.xlsx"), "Total?", "secret"));
	}

	[Fact]
	public async Task EachRequest_NamesTheConfiguredModel()
	{
		var url = $"http://127.0.0.1:{ServiceFixture.FreePort()}/";
		using var listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();

		// The call is started first and awaited only after the listener has captured the request
		// and answered with a minimal body.
		var summary = new PritanexAI("key", url).SpreadsheetSummary(Sales);
		var context = await listener.GetContextAsync().WaitAsync(TimeSpan.FromSeconds(10));
		using var request = await JsonDocument.ParseAsync(context.Request.InputStream);
		context.Response.OutputStream.Write("""{"choices":[{"message":{"content":"ok"},"finish_reason":"stop"}]}"""u8);
		context.Response.Close();

		Assert.Equal("ok", await summary);
		// This constructor sends the model name "recommended".
		Assert.Equal("recommended", request.RootElement.GetProperty("model").GetString());
	}
}
