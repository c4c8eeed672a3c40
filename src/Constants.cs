/*
 * Holds fixed lookup data as static read-only fields. The extension lists are lowercase and have
 * no dot, and they are split by loading versus saving and by spreadsheet versus other formats.
 * Three app-name lists overlap but differ: Repair appears only in SupportMultiLanguageApps and
 * Mortgage-Calculator only in Apps, so each list must be checked on its own. ExcelTools holds
 * function-calling tool definitions for worksheet edits. Each list is wrapped with AsReadOnly and
 * each field is readonly, so callers can neither reassign a list nor add to it.
 */
#nullable enable

using System;
using System.Collections.Generic;


namespace Pritanex.AI;

/// <summary>
/// The class is not static, yet every member shown is static, so all data is reached through the
/// type name, as in Constants.Apps. The static readonly fields are set once, before the type is
/// first used, and are shared by every caller.
/// </summary>
public class Constants
{
    /// <summary>
    /// The empty public constructor only allows new Constants(). It sets no state, because the
    /// class has no instance fields.
    /// </summary>
    public Constants() { }

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Candidate File Format Extension for Saving
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> saveAsImageExtensions = new List<string>
	{
		"jpeg", "jpg", "png", "bmp", "gif"
	}.AsReadOnly();

	/// <summary>
	/// These entries overlap other lists. json is also a spreadsheet save format, and htm, html,
	/// mht and mhtml are also the non-spreadsheet load formats, so a format check has to say which
	/// list it means. Default string comparison is case-sensitive, so an input such as ".PDF" must
	/// lose its dot and be lowered before it will match "pdf".
	/// </summary>
	public static readonly IReadOnlyList<string> saveAsNonSpreadsheetExtensions = new List<string>
	{
		"zip", "txt", "htm", "html", "mht", "mhtml", "json", "pdf", "xps", "md", "docx", "pptx", "sql", "xml"
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Candidate File Format Extension for Loading
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> inputNonSpreadsheetExtensions = new List<string> 
	{ 
		"htm", "html", "mht", "mhtml" 
	}.AsReadOnly();

	/// <summary>
	/// inputSpreadsheetsExtensions and saveAsSpreadsheetsExtensions hold the same 18 entries in the
	/// same order, but they are separate list instances. Adding a format to one leaves the other
	/// unchanged. The trailing comma after "ots" is legal in a collection initializer and adds no
	/// entry.
	/// </summary>
	public static readonly IReadOnlyList<string> inputSpreadsheetsExtensions = new List<string>
	{
		"et", "xls", "xlsx", "xlsb", "xlsm", "xlt", "xltx", "xltm",
		"xlam", "csv", "tsv", "ods", "spreadsheetml", "numbers",
		"json", "sxc", "fods", "ots",
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Candidate File Format Extension for Saving
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> saveAsSpreadsheetsExtensions = new List<string>
	{
		"et", "xls", "xlsx", "xlsb", "xlsm", "xlt", "xltx", "xltm",
		"xlam", "csv", "tsv", "ods", "spreadsheetml", "numbers",
		"json", "sxc", "fods", "ots"
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Pritanex.AI.Constants.Apps
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> Apps = new List<string>
	{
		"Editor", "Viewer", "Conversion", "Merger", "Unlock", "Protect", 
		"Splitter", "Comparison", "Annotation", "Parser", "Metadata", 
		"Watermark", "Search", "Replace", "Rotate", "Reverse", "Chart",
		"Mortgage-Calculator", "Assembly", "Translation", "Compress", 
		"Clear", "BMI", "WebConverter"
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Pritanex.AI.Constants.SupportMultiLanguageApps
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> SupportMultiLanguageApps = new List<string>
	{
		"Editor", "Viewer", "Conversion", "Merger", "Unlock", "Protect", 
		"Splitter", "Comparison", "Annotation", "Parser", "Metadata", 
		"Watermark", "Search", "Replace", "Rotate", "Reverse", "Repair", "Chart",
		"Assembly", "Translation", "Compress", "Clear", "BMI", "WebConverter",
		"Base64Converter", "Form", "CodeConverter"
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
		                                                                                              
	Pritanex.AI.Constants.StatisticsApps
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly IReadOnlyList<string> StatisticsApps = new List<string>
	{
		"Editor", "Viewer", "Conversion", "Merger", "Unlock", "Protect", 
		"Splitter", "Comparison", "Annotation", "Parser", "Metadata", 
		"Watermark", "Search", "Replace", "Rotate", "Reverse", "Chart",
		"Assembly", "Translation", "Compress", "Clear"
	}.AsReadOnly();

	/* ██████████████████████████████████████████████████████████████████████████████
	                                                                                    
	Pritanex.AI.Constants.ExcelTools
	██████████████████████████████████████████████████████████████████████████████ */
	public static readonly object[] ExcelTools = new object[]
	{
		new
		{
			// Each tool is an anonymous object with type "function" and a function holding a name,
			// a description and a JSON Schema parameters object. Its required array lists the keys
			// a call must supply; every other key is optional, so set_cell_style needs only range.
			// Index bases differ. ExcelOperationExecutor's InsertRows subtracts one from its start
			// index, while InsertColumns uses it unchanged. Thus start_row 3 targets row 3 and
			// start_column 2 targets column C. Widths and heights are pixels that the executor
			// truncates to int, so 80.7 becomes 80.
			type = "function",
			function = new
			{
				name = "set_cell_value",
				description = "Set the value of one or more cells in Excel",
				parameters = new
				{
					type = "object",
					properties = new
					{
						range = new { type = "string", description = "Cell range in A1 notation (e.g., 'A1', 'B2:D5', 'C:C' for entire column)" },
						value = new { type = "string", description = "The value to set in the cell(s)" }
					},
					required = new[] { "range", "value" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "set_cell_style",
				description = "Apply comprehensive styling to cells including font, colors, background, alignment, and number formatting",
				parameters = new
				{
					type = "object",
					properties = new
					{
						range = new { type = "string", description = "Cell range in A1 notation (e.g., 'A1', 'B2:D10')" },
						font_name = new { type = "string", description = "Font family name (e.g., Calibri, Arial, Times New Roman)" },
						bold = new { type = "boolean", description = "Make text bold" },
						italic = new { type = "boolean", description = "Make text italic" },
						underline = new { type = "boolean", description = "Underline text" },
						font_size = new { type = "integer", description = "Font size in points" },
						font_color = new { type = "string", description = "Font/text color" },
						fill_color = new { type = "string", description = "Background/fill color" },
						number_format = new { type = "string", description = "Number/date format string" },
						horizontal_align = new { type = "string", description = "Horizontal alignment: left, center, right" },
						vertical_align = new { type = "string", description = "Vertical alignment: top, center, bottom" },
						wrap_text = new { type = "boolean", description = "Enable text wrapping" }
					},
					required = new[] { "range" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "set_column_width",
				description = "Set the width of one or more columns",
				parameters = new
				{
					type = "object",
					properties = new
					{
						columns = new { type = "string", description = "Column(s) to adjust (e.g., A, B:D, A,C,E)" },
						width = new { type = "number", description = "Width in pixels" },
						auto_fit = new { type = "boolean", description = "Auto-fit width to content" }
					},
					required = new[] { "columns" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "set_row_height",
				description = "Set the height of one or more rows",
				parameters = new
				{
					type = "object",
					properties = new
					{
						rows = new { type = "string", description = "Row number(s) (e.g., '1', '2:5', '1,3,5')" },
						height = new { type = "number", description = "Height in pixels" },
						auto_fit = new { type = "boolean", description = "Auto-fit height to content" }
					},
					required = new[] { "rows" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "set_formula",
				description = "Set a formula in a cell or range",
				parameters = new
				{
					type = "object",
					properties = new
					{
						range = new { type = "string", description = "Cell range in A1 notation" },
						formula = new { type = "string", description = "Excel formula (e.g., '=SUM(A1:A10)', '=IF(B2>100,\"High\",\"Low\")')" }
					},
					required = new[] { "range", "formula" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "merge_cells",
				description = "Merge a range of cells into one",
				parameters = new
				{
					type = "object",
					properties = new
					{
						range = new { type = "string", description = "Cell range to merge (e.g., 'A1:C1')" }
					},
					required = new[] { "range" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "insert_rows",
				description = "Insert new rows at a specific position",
				parameters = new
				{
					type = "object",
					properties = new
					{
						start_row = new { type = "integer", description = "Starting row number (1-based)" },
						count = new { type = "integer", description = "Number of rows to insert" }
					},
					required = new[] { "start_row", "count" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "insert_columns",
				description = "Insert new columns at a specific position",
				parameters = new
				{
					type = "object",
					properties = new
					{
						start_column = new { type = "integer", description = "Starting column number (0-based)" },
						count = new { type = "integer", description = "Number of columns to insert" }
					},
					required = new[] { "start_column", "count" }
				}
			}
		},
		new
		{
			type = "function",
			function = new
			{
				name = "set_border",
				description = "Add borders to cells",
				parameters = new
				{
					type = "object",
					properties = new
					{
						range = new { type = "string", description = "Cell range in A1 notation" },
						border_type = new { type = "string", description = "Border type: all, outline, top, bottom, left, right" },
						line_style = new { type = "string", description = "Line style: thin, medium, thick, dashed, dotted" },
						color = new { type = "string", description = "Border color (hex code or name)" }
					},
					required = new[] { "range" }
				}
			}
		}
	};
}
