// A short example of Pritanex.AI: the service URL and key, then a command and its arguments.
//   summary <file>                    question <file> <question>     formula <file> <question>
//   edit <file> <output> <request>    generate <output> <request>
//   copy <file> <output>              save <file> <format>
using Pritanex.AI;

if (args.Length < 4)
{
	Console.Error.WriteLine("usage: <url> <key> summary|question|formula|edit|generate|copy|save <arguments>");
	return 1;
}

var ai = new PritanexAI(args[1], args[0]);
var file = args[3];
switch (args[2])
{
	case "summary":
		await ai.SpreadsheetSummary(file, Console.Out);
		break;
	case "question":
		await ai.SpreadsheetQuestion(file, args[4], Console.Out);
		break;
	case "formula":
		await ai.GetExcelFormula(file, args[4], Console.Out);
		break;
	case "edit":
		await ai.BuildSpreadsheet(file, args[4], args[5], null);
		Console.Write($"Saved {args[4]}");
		break;
	case "generate":
		await ai.BuildSpreadsheet(file, args[4]);
		Console.Write($"Saved {file}");
		break;
	case "copy":
		var copy = await ai.CreateAWorkbook(args[4], await ai.CreateAWorkbook(File.OpenRead(file)));
		Console.Write(copy == null ? "Could not copy" : $"Copied to {args[4]}");
		break;
	case "save":
		var name = Path.GetFileNameWithoutExtension(file);
		var saved = Path.Combine(AppContext.BaseDirectory, "Example", "Saved", name + "." + args[4]);
		try
		{
			await ai.SaveWorkBook("Example", "Saved", name, await ai.CreateAWorkbook(File.OpenRead(file)), args[4]);
			Console.Write($"Saved {saved}");
		}
		catch (Exception error)
		{
			Console.Write($"Could not save {saved}: {error.Message}");
		}
		break;
	default:
		Console.Error.WriteLine($"Unknown command {args[2]}");
		return 1;
}
Console.WriteLine();
return 0;
