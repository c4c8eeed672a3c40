#nullable enable

using System;
using System.Drawing;
using Aspose.Cells;

namespace Pritanex.AI;

/// <summary>
/// Represents a single Excel operation to be executed
/// </summary>
public class ExcelOperation
{
	/// <summary>
	/// The type of operation to perform
	/// </summary>
	public ExcelOperationType Type { get; set; }

	/// <summary>
	/// Target range in A1 notation (e.g., "A1", "B2:D5", "C:C" for entire column)
	/// </summary>
	public string? Range { get; set; }

	/// <summary>
	/// Value to set in the cell(s)
	/// </summary>
	public object? Value { get; set; }

	/// <summary>
	/// Style options to apply
	/// </summary>
	public CellStyleOptions? Style { get; set; }

	/// <summary>
	/// Dimension options (width/height)
	/// </summary>
	public DimensionOptions? Dimension { get; set; }

	/// <summary>
	/// Formula to set
	/// </summary>
	public FormulaOptions? Formula { get; set; }

	/// <summary>
	/// Border options
	/// </summary>
	public BorderOptions? Border { get; set; }

	/// <summary>
	/// For row/column operations: starting index (1-based for rows, 0-based for columns)
	/// </summary>
	public int? StartIndex { get; set; }

	/// <summary>
	/// For row/column operations: count
	/// </summary>
	public int? Count { get; set; }

	/// <summary>
	/// Source range for copy operations
	/// </summary>
	public string? SourceRange { get; set; }

	/// <summary>
	/// Target range for copy operations
	/// </summary>
	public string? TargetRange { get; set; }
}

/// <summary>
/// Cell styling options
/// </summary>
public class CellStyleOptions
{
	/// <summary>
	/// Every style option is nullable; null means leave that attribute unchanged, because only set
	/// options raise their StyleFlag bit.
	/// </summary>
	public bool? Bold { get; set; }
	public bool? Italic { get; set; }
	public bool? Underline { get; set; }
	public int? FontSize { get; set; }
	public string? FontName { get; set; }
	/// <summary>
	/// Set as a System.Drawing color, not a string, so any name or hex text from a tool call must
	/// be converted before it reaches here.
	/// </summary>
	public Color? FontColor { get; set; }
	public Color? FillColor { get; set; }
	/// <summary>
	/// Used only when FillColor is set; when it is null a solid fill is applied.
	/// </summary>
	public BackgroundType? Pattern { get; set; }
	/// <summary>
	/// Null, empty or whitespace leaves the number format unchanged; otherwise the text becomes the
	/// custom format.
	/// </summary>
	public string? NumberFormat { get; set; }
	public TextAlignmentType? HorizontalAlignment { get; set; }
	public TextAlignmentType? VerticalAlignment { get; set; }
	public bool? WrapText { get; set; }
	public int? Indent { get; set; }
	public int? RotationAngle { get; set; }
}

/// <summary>
/// Dimension options for rows and columns
/// </summary>
public class DimensionOptions
{
	/// <summary>
	/// Cast to int before use, so fractional pixels are dropped, for example 80.9 becomes 80.
	/// AutoFit takes precedence when both are given.
	/// </summary>
	public double? Width { get; set; }     // in pixels
	public double? Height { get; set; }    // in pixels
	public bool? AutoFit { get; set; }
}

/// <summary>
/// Formula options
/// </summary>
public class FormulaOptions
{
	/// <summary>
	/// Null or empty makes the operation do nothing.
	/// </summary>
	public string? Expression { get; set; }
	/// <summary>
	/// The executor assigns Expression to the cell as it is and never reads this flag.
	/// </summary>
	public bool? IsR1C1 { get; set; }  // R1C1 notation vs A1 notation
}

/// <summary>
/// Border options
/// </summary>
public class BorderOptions
{
	/// <summary>
	/// Null maps to a thin line.
	/// </summary>
	public BorderType? LineStyle { get; set; }
	public Color? Color { get; set; }
	/// <summary>
	/// When null, all four edges are drawn whatever Top, Bottom, Left and Right say; when set, only
	/// edges flagged true are drawn.
	/// </summary>
	public CellBorderType? BorderType { get; set; }
	public bool? Top { get; set; }
	public bool? Bottom { get; set; }
	public bool? Left { get; set; }
	public bool? Right { get; set; }
	/// <summary>
	/// The executor never reads the diagonal flags.
	/// </summary>
	public bool? DiagonalDown { get; set; }
	public bool? DiagonalUp { get; set; }
}
