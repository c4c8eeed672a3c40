// Stand-in for the chat-completions service that Pritanex.AI posts to, which can't be had here:
// a small program for loopback that computes every answer from its request. It reads the CSV
// that a request carries and answers with its size, its headers and the sum and average of each
// numeric column; a formula request gets one formula over a column; a request that offers tools
// and holds instructions of the form "<tool> key=value ..." gets those tool calls.
// Start: dotnet run --project stubs/ChatService -- --urls http://127.0.0.1:5111 [--max-chars 8000]
using System.Globalization;
using System.Text;
using System.Text.Json;
using Microsoft.VisualBasic.FileIO;

var app = WebApplication.Create(args);
var maxChars = app.Configuration.GetValue("max-chars", 8000);
var replies = 0;

app.MapPost("/v1/chat/completions", async (HttpContext context) =>
{
	var authorization = context.Request.Headers.Authorization.ToString();
	if (!authorization.StartsWith("Bearer ") || authorization.Length == "Bearer ".Length)
		return Results.Json(new { error = new { message = "A key is needed: Authorization: Bearer <key>." } }, statusCode: 401);

	using var body = await JsonDocument.ParseAsync(context.Request.Body);
	var request = body.RootElement;
	var messages = request.GetProperty("messages").EnumerateArray().ToList();
	var user = messages.LastOrDefault(message => message.GetProperty("role").GetString() == "user");
	var prompt = user.ValueKind == JsonValueKind.Object ? user.GetProperty("content").GetString() ?? "" : "";
	var length = messages.Sum(message => message.GetProperty("content").GetString()?.Length ?? 0);
	var toolCalls = length <= maxChars && request.TryGetProperty("tools", out var tools) ? ToolCalls(tools, prompt) : null;
	var answer = toolCalls == null ? Answer(prompt) : null;
	var finishReason = toolCalls != null ? "tool_calls" : length > maxChars ? "length" : "stop";
	if (finishReason == "length")
		answer = answer![..Math.Min(answer!.Length, 20)];
	var message = new Dictionary<string, object?> { ["role"] = "assistant", ["content"] = answer };
	if (toolCalls != null)
		message["tool_calls"] = toolCalls;

	return Results.Json(new
	{
		id = $"chatcmpl-{Interlocked.Increment(ref replies)}",
		@object = "chat.completion",
		model = request.TryGetProperty("model", out var model) ? model.GetString() : null,
		choices = new[]
		{
			new
			{
				index = 0,
				message,
				finish_reason = finishReason
			}
		}
	});
});

app.Run();

// Answers a summary, a question or a formula request from the CSV in the prompt.
static string Answer(string prompt)
{
	const string formulaRequest = "Get Excel formula for this question: ", csvMarker = ". The CSV content is: ";
	var csvAt = prompt.IndexOf(csvMarker, StringComparison.Ordinal);
	var csv = csvAt >= 0 ? prompt[(csvAt + csvMarker.Length)..]
		: prompt.Contains("plain text") ? prompt[(prompt.IndexOf("plain text", StringComparison.Ordinal) + "plain text".Length)..] : null;
	if (csv == null)
		return "The request holds no CSV content.";
	var question = csvAt >= 0 ? prompt[..csvAt] : "";
	question = question.Contains(": ") ? question[(question.IndexOf(": ", StringComparison.Ordinal) + 2)..] : question;

	var rows = ReadCsv(csv);
	var headers = rows.Count > 0 ? rows[0] : new List<string>();
	var data = rows.Skip(1).ToList();
	var numeric = Enumerable.Range(0, headers.Count).Where(column =>
		data.Any(row => column < row.Count && row[column] != "") &&
		data.All(row => column >= row.Count || row[column] == "" || double.TryParse(row[column], NumberStyles.Float, CultureInfo.InvariantCulture, out _))).ToList();
	var named = numeric.Where(column => headers[column] != "" && question.Contains(headers[column], StringComparison.OrdinalIgnoreCase)).ToList();

	if (prompt.StartsWith(formulaRequest))
	{
		var column = named.Count > 0 ? named[0] : numeric.Count > 0 ? numeric[0] : 0;
		var words = question.ToLowerInvariant();
		var function = words.Contains("average") || words.Contains("mean") ? "AVERAGE"
			: words.Contains("max") || words.Contains("highest") ? "MAX"
			: words.Contains("min") || words.Contains("lowest") ? "MIN"
			: words.Contains("count") || words.Contains("how many") ? "COUNT" : "SUM";
		var letter = ColumnLetter(column);
		return $"={function}({letter}2:{letter}{data.Count + 1})";
	}

	var answer = new StringBuilder($"{data.Count} rows, {headers.Count} columns: {string.Join(", ", headers)}");
	foreach (var column in named.Count > 0 ? named : numeric)
	{
		var values = data.Where(row => column < row.Count && row[column] != "")
			.Select(row => double.Parse(row[column], CultureInfo.InvariantCulture)).ToList();
		answer.Append(CultureInfo.InvariantCulture, $"\n{headers[column]}: sum {values.Sum()}, average {Math.Round(values.Average(), 2)}");
	}
	return answer.ToString();
}

// One tool call an instruction "<tool> key=value ..." in the user's request, when every
// instruction names an offered tool; each value takes the JSON type that the tool gives its key.
static List<object>? ToolCalls(JsonElement tools, string prompt)
{
	string? requested = null;
	if (prompt.Contains("User request: "))
	{
		requested = prompt[(prompt.IndexOf("User request: ", StringComparison.Ordinal) + "User request: ".Length)..];
		var end = requested.IndexOf(". The CSV content is: ", StringComparison.Ordinal);
		requested = end >= 0 ? requested[..end] : requested;
	}
	else if (prompt.Contains("with the requirement: "))
		requested = prompt[(prompt.IndexOf("with the requirement: ", StringComparison.Ordinal) + "with the requirement: ".Length)..];
	if (requested == null)
		return null;

	var offered = tools.EnumerateArray().Select(tool => tool.GetProperty("function"))
		.ToDictionary(function => function.GetProperty("name").GetString()!);
	var calls = new List<object>();
	foreach (var instruction in Split(requested, ';').Where(part => part.Trim() != ""))
	{
		var words = Split(instruction, ' ').Where(word => word != "").ToList();
		if (!offered.TryGetValue(Unquote(words[0]), out var function))
			return null;
		var parameters = function.GetProperty("parameters").GetProperty("properties");
		var arguments = new Dictionary<string, object>();
		foreach (var word in words.Skip(1).Where(word => word.Contains('=')))
		{
			var key = word[..word.IndexOf('=')];
			var value = Unquote(word[(key.Length + 1)..]);
			if (!parameters.TryGetProperty(key, out var parameter))
				continue;
			arguments[key] = parameter.GetProperty("type").GetString() switch
			{
				"boolean" when bool.TryParse(value, out var flag) => flag,
				"integer" when long.TryParse(value, CultureInfo.InvariantCulture, out var whole) => whole,
				"number" when double.TryParse(value, CultureInfo.InvariantCulture, out var number) => number,
				_ => value
			};
		}
		calls.Add(new
		{
			id = $"call_{calls.Count + 1}",
			type = "function",
			function = new { name = Unquote(words[0]), arguments = JsonSerializer.Serialize(arguments) }
		});
	}
	return calls.Count > 0 ? calls : null;
}

// Splits at separator outside '...' quotes; the quotes stay.
static List<string> Split(string text, char separator)
{
	var parts = new List<string> { "" };
	var quoted = false;
	foreach (var c in text)
	{
		quoted ^= c == '\'';
		if (c == separator && !quoted)
			parts.Add("");
		else
			parts[^1] += c;
	}
	return parts;
}

static string Unquote(string text) => text.Replace("'", "");

static string ColumnLetter(int column) => column < 26 ? ((char)('A' + column)).ToString() : ColumnLetter(column / 26 - 1) + (char)('A' + column % 26);

static List<List<string>> ReadCsv(string csv)
{
	// TextFieldParser skips blank lines; a row of empty fields is skipped here.
	using var parser = new TextFieldParser(new StringReader(csv)) { TrimWhiteSpace = false };
	parser.SetDelimiters(",");
	var rows = new List<List<string>>();
	while (!parser.EndOfData)
	{
		var row = parser.ReadFields()!;
		if (row.Any(value => value != ""))
			rows.Add(row.ToList());
	}
	return rows;
}
