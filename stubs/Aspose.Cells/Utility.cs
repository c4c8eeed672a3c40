// Stand-in: part of the replacement for the spreadsheet library that src/ is written against.
// This file: importing JSON into cells.
using System.Text.Json;

namespace Aspose.Cells.Utility
{
	public class JsonLayoutOptions
	{
		/// <summary>
		/// An array of objects is laid out as a table: a header row of the property names, in the
		/// order first seen, and a row an object.
		/// </summary>
		public bool ArrayAsTable { get; set; }

		/// <summary>
		/// Leaves out the title row that names what an object's property holds.
		/// </summary>
		public bool IgnoreTitle { get; set; }
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Imports json from the cell at row and column; numbers stay numbers, true and false
		/// booleans, and null an empty cell.
		/// </summary>
		public static void ImportData(string json, Cells cells, int row, int column, JsonLayoutOptions option)
		{
			if (!option.ArrayAsTable)
				throw new NotSupportedException("Only ArrayAsTable is supported.");
			using var document = JsonDocument.Parse(json);
			Import(document.RootElement, cells, row, column, option);
		}

		/// <summary>
		/// Returns the row below what was written.
		/// </summary>
		private static int Import(JsonElement element, Cells cells, int row, int column, JsonLayoutOptions option)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					foreach (var property in element.EnumerateObject())
					{
						if (!option.IgnoreTitle)
							cells[row++, column].PutValue(property.Name);
						row = Import(property.Value, cells, row, column, option);
					}
					return row;
				case JsonValueKind.Array when element.EnumerateArray().Any(item => item.ValueKind == JsonValueKind.Object):
					var headers = element.EnumerateArray().Where(item => item.ValueKind == JsonValueKind.Object)
						.SelectMany(item => item.EnumerateObject().Select(property => property.Name)).Distinct().ToList();
					for (var i = 0; i < headers.Count; i++)
						cells[row, column + i].PutValue(headers[i]);
					foreach (var item in element.EnumerateArray())
					{
						row++;
						for (var i = 0; i < headers.Count; i++)
							if (item.ValueKind == JsonValueKind.Object && item.TryGetProperty(headers[i], out var value))
								Put(cells[row, column + i], value);
					}
					return row + 1;
				case JsonValueKind.Array:
					foreach (var item in element.EnumerateArray())
						Put(cells[row++, column], item);
					return row;
				default:
					Put(cells[row, column], element);
					return row + 1;
			}
		}

		private static void Put(Cell cell, JsonElement value)
		{
			cell.PutValue(value.ValueKind switch
			{
				JsonValueKind.Number => value.GetDouble(),
				JsonValueKind.True => true,
				JsonValueKind.False => false,
				JsonValueKind.String => value.GetString(),
				JsonValueKind.Null => null,
				_ => value.GetRawText()
			});
		}
	}
}
