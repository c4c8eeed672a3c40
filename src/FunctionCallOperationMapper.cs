/*
 * Turns the tool calls in a chat-completion style JSON response into ExcelOperation records that
 * describe spreadsheet edits. PlanOperationsAsync wraps MapResultToOperations, which walks
 * choices[0].message.tool_calls and hands each function object to ConvertFunctionCallToOperation.
 * That method parses the function's arguments text as a second JSON document and picks an
 * operation type by function name. The Get helpers read optional typed properties as nullable
 * values, and the Parse helpers map color, alignment and line-style text onto System.Drawing and
 * Aspose.Cells values. Failures are logged to the console and end as dropped operations, not as
 * exceptions for the caller.
 */
#nullable disable

using System.Drawing;
using System.Text.Json;

using Aspose.Cells;


namespace Pritanex.AI;

/// <summary>
/// Holds no fields, so one instance can map any number of responses.
/// </summary>
public class FunctionCallOperationMapper
{
    /// <summary>
    /// Converts a JSON function call to an ExcelOperation
    /// </summary>
    private ExcelOperation? ConvertFunctionCallToOperation(JsonElement function)
    {
        try
        {
            // The arguments must be a JSON string that holds encoded JSON, such as
            // "{\"range\":\"A1\"}". An object in that place makes GetString throw, and the catch
            // below returns null.
            var functionName = GetJsonString(function, "name");
            var argumentsJson = GetJsonString(function, "arguments");
            
            if (string.IsNullOrWhiteSpace(functionName) || string.IsNullOrWhiteSpace(argumentsJson))
            {
                return null;
            }

            // The document is parsed separately because the arguments arrive as text. Disposing it
            // at the end of the method is fine, because every value read from it becomes a string,
            // number or bool before the operation is returned.
            using var document = JsonDocument.Parse(argumentsJson);
            var parameters = document.RootElement;

            // An unknown function name yields null, so MapResultToOperations leaves that call out.
            // A property of the wrong JSON kind, such as "range": 5, throws inside a Get helper
            // and drops the whole operation through the catch.
            return functionName switch
            {
                "set_cell_value" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetCellValue,
                    Range = GetJsonString(parameters, "range"),
                    // A number or boolean, though the schema asks for a string, is kept as its text.
                    Value = parameters.TryGetProperty("value", out var value) && value.ValueKind is JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False
                        ? value.GetRawText() : GetJsonString(parameters, "value")
                },
                "set_cell_style" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetCellStyle,
                    Range = GetJsonString(parameters, "range"),
                    Style = ParseStyleOptions(parameters)
                },
                "set_column_width" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetColumnWidth,
                    Range = GetJsonString(parameters, "columns"),
                    Dimension = new DimensionOptions
                    {
                        Width = GetJsonDouble(parameters, "width"),
                        AutoFit = GetJsonBool(parameters, "auto_fit")
                    }
                },
                "set_row_height" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetRowHeight,
                    Range = GetJsonString(parameters, "rows"),
                    Dimension = new DimensionOptions
                    {
                        Height = GetJsonDouble(parameters, "height"),
                        AutoFit = GetJsonBool(parameters, "auto_fit")
                    }
                },
                "set_formula" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetFormula,
                    Range = GetJsonString(parameters, "range"),
                    Formula = new FormulaOptions
                    {
                        Expression = GetJsonString(parameters, "formula")
                    }
                },
                "merge_cells" => new ExcelOperation
                {
                    Type = ExcelOperationType.MergeCells,
                    Range = GetJsonString(parameters, "range")
                },
                "insert_rows" => new ExcelOperation
                {
                    Type = ExcelOperationType.InsertRows,
                    StartIndex = GetJsonInt(parameters, "start_row"),
                    Count = GetJsonInt(parameters, "count")
                },
                "insert_columns" => new ExcelOperation
                {
                    Type = ExcelOperationType.InsertColumns,
                    StartIndex = GetJsonInt(parameters, "start_column"),
                    Count = GetJsonInt(parameters, "count")
                },
                "set_border" => new ExcelOperation
                {
                    Type = ExcelOperationType.SetBorder,
                    Range = GetJsonString(parameters, "range"),
                    Border = ParseBorderOptions(parameters)
                },
                _ => null
            };
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex + "Error converting JSON function call to operation");
            return null;
        }
    }

    /// <summary>
    /// Plans Excel operations from the tool calls in an LLM response
    /// </summary>
    public async Task<ExcelBatchOperations> PlanOperationsAsync(string responseString)
    {
        var operations = MapResultToOperations(responseString).ToList();
        Console.WriteLine("Parsed {0} operations from tool calls", operations.Count);             
        
        // Description embeds the entire raw response text, so its length grows with the response.
        return new ExcelBatchOperations
        {
            Operations = operations,
            Description = $"Planned {operations.Count} operation(s) based on: {responseString}"
        };
    }

    /// <summary>
    /// Maps the tool calls of an LLM response to Excel operations
    /// </summary>
    public IReadOnlyList<ExcelOperation> MapResultToOperations(string responseString)
    {
        var operations = new List<ExcelOperation>();
        
        try
        {
            using var document = JsonDocument.Parse(responseString);
            var root = document.RootElement;

            // GetArrayLength throws if choices is not an array, and the outer catch then returns
            // the empty list.
            if (!root.TryGetProperty("choices", out var choices) || 
                choices.GetArrayLength() == 0)
            {
                Console.WriteLine("LLM result has no choices");
                return operations;
            }

            // Only the first choice is read. GetProperty throws when message is missing, which
            // also ends in the catch with no operations.
            var firstChoice = choices[0];
            var message = firstChoice.GetProperty("message");
            
            if (!message.TryGetProperty("tool_calls", out var toolCalls) || 
                toolCalls.GetArrayLength() == 0)
            {
                Console.WriteLine("LLM response has no tool calls");
                return operations;
            }

            Console.WriteLine("Processing {0} tool calls", toolCalls.GetArrayLength());

            // A type that is not a JSON string makes GetString throw. The outer catch then returns
            // only the operations collected so far, and earlier calls are kept.
            foreach (var toolCall in toolCalls.EnumerateArray())
            {
                // Check if this is a function call
                if (!toolCall.TryGetProperty("type", out var type) || 
                    type.GetString() != "function")
                {
                    Console.WriteLine("Skipping non-function tool call");
                    continue;
                }

                if (!toolCall.TryGetProperty("function", out var function))
                {
                    Console.WriteLine("Missing function object");
                    continue;
                }

                // Null results, from an unknown name or bad arguments, are skipped, so the list
                // can hold fewer operations than there were tool calls.
                var mapped = ConvertFunctionCallToOperation(function);
                if (mapped != null)
                {
                    operations.Add(mapped);
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"{ex} Error parsing tool calls to operations");
        }

        return operations;
    }




    /// <summary>
    /// Every property is optional and becomes null when absent. font_size must be a whole JSON
    /// number: 11.5 gives null, while the string "11" throws and drops the operation.
    /// </summary>
    private CellStyleOptions ParseStyleOptions(JsonElement parameters)
    {
        return new CellStyleOptions
        {
            FontName = GetJsonString(parameters, "font_name"),
            Bold = GetJsonBool(parameters, "bold"),
            Italic = GetJsonBool(parameters, "italic"),
            Underline = GetJsonBool(parameters, "underline"),
            FontSize = GetJsonInt(parameters, "font_size"),
            FontColor = ParseColor(GetJsonString(parameters, "font_color")),
            FillColor = ParseColor(GetJsonString(parameters, "fill_color")),
            NumberFormat = GetJsonString(parameters, "number_format"),
            HorizontalAlignment = ParseAlignment(GetJsonString(parameters, "horizontal_align")),
            VerticalAlignment = ParseAlignment(GetJsonString(parameters, "vertical_align")),
            WrapText = GetJsonBool(parameters, "wrap_text")
        };
    }

    private BorderOptions ParseBorderOptions(JsonElement parameters)
    {
        // border_type is matched case-sensitively. "all" sets all four sides and "top" sets only
        // Top, while a missing value or another value such as "All" leaves every side false.
        var borderType = GetJsonString(parameters, "border_type");
        return new BorderOptions
        {
            Color = ParseColor(GetJsonString(parameters, "color")),
            LineStyle = ParseLineStyle(GetJsonString(parameters, "line_style")),
            Top = borderType == "all" || borderType == "top",
            Bottom = borderType == "all" || borderType == "bottom",
            Left = borderType == "all" || borderType == "left",
            Right = borderType == "all" || borderType == "right"
        };
    }

    /// <summary>
    /// Returns null when the property is missing or is JSON null. Any other non-string kind throws,
    /// and ConvertFunctionCallToOperation catches it.
    /// </summary>
    private string? GetJsonString(JsonElement element, string propertyName)
    {
        return element.TryGetProperty(propertyName, out var prop) ? prop.GetString() : null;
    }

    private int? GetJsonInt(JsonElement element, string propertyName)
    {
        // Gives null for values like 2.5 or 3000000000. A property that is not a JSON number, such
        // as "3", throws instead.
        return element.TryGetProperty(propertyName, out var prop) && prop.TryGetInt32(out var val) ? val : null;
    }

    private double? GetJsonDouble(JsonElement element, string propertyName)
    {
        // Null when absent. A string such as "20" throws rather than being converted.
        return element.TryGetProperty(propertyName, out var prop) && prop.TryGetDouble(out var val) ? val : null;
    }

    private bool? GetJsonBool(JsonElement element, string propertyName)
    {
        if (!element.TryGetProperty(propertyName, out var prop))
            return null;
        
        // Accepts JSON true or false, or a string that bool.TryParse understands, such as "True"
        // or " false ". Values like "yes", 1 or null give null.
        return prop.ValueKind switch
        {
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.String when bool.TryParse(prop.GetString(), out var val) => val,
            _ => null
        };
    }

    private Color? ParseColor(string? color)
    {
        // Text starting with # goes to ColorTranslator.FromHtml, where malformed hex throws and
        // drops the operation in ConvertFunctionCallToOperation. Names are matched
        // case-insensitively against a fixed list, and any other name gives null.
        if (string.IsNullOrEmpty(color)) return null;
        
        // Handle hex colors
        if (color.StartsWith("#"))
            return ColorTranslator.FromHtml(color);
        
        // Handle named colors
        return color.ToLowerInvariant() switch
        {
            "red" => Color.Red,
            "green" => Color.Green,
            "blue" => Color.Blue,
            "yellow" => Color.Yellow,
            "orange" => Color.Orange,
            "purple" => Color.Purple,
            "pink" => Color.Pink,
            "gray" or "grey" => Color.Gray,
            "black" => Color.Black,
            "white" => Color.White,
            _ => null
        };
    }
    private TextAlignmentType? ParseAlignment(string? alignment)
    {
        // One map serves both horizontal_align and vertical_align, so it accepts the words for
        // both directions. Unknown words give null.
        if (string.IsNullOrEmpty(alignment)) return null;
        
        return alignment.ToLowerInvariant() switch
        {
            "left" => TextAlignmentType.Left,
            "center" or "centre" => TextAlignmentType.Center,
            "right" => TextAlignmentType.Right,
            "top" => TextAlignmentType.Top,
            "bottom" => TextAlignmentType.Bottom,
            _ => null
        };
    }

    private BorderType? ParseLineStyle(string? style)
    {
        // Unlike the other parsers, this one falls back to Thin for missing or unknown styles, so
        // a border always gets a line style. For example, "Dashed" maps to Dashed and "wavy" maps
        // to Thin.
        if (string.IsNullOrEmpty(style)) return BorderType.Thin;
        
        return style.ToLowerInvariant() switch
        {
            "thin" => BorderType.Thin,
            "medium" => BorderType.Medium,
            "thick" => BorderType.Thick,
            "dashed" => BorderType.Dashed,
            "dotted" => BorderType.Dotted,
            "double" => BorderType.Double,
            "hair" => BorderType.Hair,
            _ => BorderType.Thin
        };
    }
}
