// Stand-in: part of the replacement, on ClosedXML, for the spreadsheet library that src/ is
// written against. This file: styles, and which of their attributes a range takes.
using System.Drawing;
using ClosedXML.Excel;

namespace Aspose.Cells
{
	/// <summary>
	/// The library also has underline kinds such as Double, which this stub lacks.
	/// </summary>
	public enum FontUnderlineType { None, Single }

	/// <summary>
	/// The library has many fill patterns; ApplyTo here fills only with Solid and clears the fill
	/// for any other value.
	/// </summary>
	public enum BackgroundType { None, Solid }

	/// <summary>
	/// The library also has alignments such as Justify and Distributed; ApplyTo here turns Top or
	/// Bottom given as horizontal into General, and any vertical value but Top or Center into
	/// Bottom.
	/// </summary>
	public enum TextAlignmentType { General, Left, Center, Right, Top, Bottom }

	/// <summary>
	/// The library has further dashed line styles; ApplyTo parses each name here as an
	/// XLBorderStyleValues member, so a new one must share its name.
	/// </summary>
	public enum CellBorderType { None, Thin, Medium, Thick, Dashed, Dotted, Double, Hair }

	public enum BorderType { TopBorder, BottomBorder, LeftBorder, RightBorder }

	public class Font
	{
		public bool IsBold { get; set; }

		public bool IsItalic { get; set; }

		public FontUnderlineType Underline { get; set; }

		public int Size { get; set; } = 11;

		public string Name { get; set; } = "Calibri";

		public Color Color { get; set; } = Color.Black;
	}

	/// <summary>
	/// Which attributes of a style a range takes; All takes every one.
	/// </summary>
	public class StyleFlag
	{
		public bool All { get; set; }
		public bool FontBold { get; set; }
		public bool FontItalic { get; set; }
		public bool FontUnderline { get; set; }
		public bool FontSize { get; set; }
		public bool FontName { get; set; }
		public bool FontColor { get; set; }
		public bool CellShading { get; set; }
		public bool NumberFormat { get; set; }
		public bool HorizontalAlignment { get; set; }
		public bool VerticalAlignment { get; set; }
		public bool WrapText { get; set; }
		public bool Indent { get; set; }
		public bool Rotation { get; set; }
		public bool Borders { get; set; }
	}

	/// <summary>
	/// A new style holds the workbook's defaults.
	/// </summary>
	public class Style
	{
		private Dictionary<BorderType, (CellBorderType Line, Color Color)> borders = new();

		public Font Font { get; private set; } = new Font();

		public Color ForegroundColor { get; set; }

		public BackgroundType Pattern { get; set; }

		/// <summary>
		/// A custom number format; null is General.
		/// </summary>
		public string Custom { get; set; }

		public TextAlignmentType HorizontalAlignment { get; set; } = TextAlignmentType.General;

		public TextAlignmentType VerticalAlignment { get; set; } = TextAlignmentType.Bottom;

		public bool IsTextWrapped { get; set; }

		public int IndentLevel { get; set; }

		/// <summary>
		/// From -90 to 90 degrees.
		/// </summary>
		public int RotationAngle { get; set; }

		public void SetBorder(BorderType borderEdge, CellBorderType lineStyle, Color color)
		{
			borders[borderEdge] = (lineStyle, color);
		}

		public void Copy(Style style)
		{
			var font = style.Font;
			Font = new Font { IsBold = font.IsBold, IsItalic = font.IsItalic, Underline = font.Underline, Size = font.Size, Name = font.Name, Color = font.Color };
			(ForegroundColor, Pattern, Custom) = (style.ForegroundColor, style.Pattern, style.Custom);
			(HorizontalAlignment, VerticalAlignment) = (style.HorizontalAlignment, style.VerticalAlignment);
			(IsTextWrapped, IndentLevel, RotationAngle) = (style.IsTextWrapped, style.IndentLevel, style.RotationAngle);
			borders = new(style.borders);
		}

		internal void ApplyTo(IXLStyle target, StyleFlag flag)
		{
			var all = flag.All;
			if (all || flag.FontBold)
				target.Font.Bold = Font.IsBold;
			if (all || flag.FontItalic)
				target.Font.Italic = Font.IsItalic;
			if (all || flag.FontUnderline)
				target.Font.Underline = Font.Underline == FontUnderlineType.Single ? XLFontUnderlineValues.Single : XLFontUnderlineValues.None;
			if (all || flag.FontSize)
				target.Font.FontSize = Font.Size;
			if (all || flag.FontName)
				target.Font.FontName = Font.Name;
			if (all || flag.FontColor)
				target.Font.FontColor = XLColor.FromColor(Font.Color);
			if ((all || flag.CellShading) && Pattern == BackgroundType.Solid)
				target.Fill.SetBackgroundColor(XLColor.FromColor(ForegroundColor)).Fill.SetPatternType(XLFillPatternValues.Solid);
			else if (all || flag.CellShading)
				target.Fill.PatternType = XLFillPatternValues.None;
			if ((all || flag.NumberFormat) && Custom != null)
				target.NumberFormat.Format = Custom;
			else if (all || flag.NumberFormat)
				target.NumberFormat.NumberFormatId = 0;
			if (all || flag.HorizontalAlignment)
				target.Alignment.Horizontal = HorizontalAlignment switch
				{
					TextAlignmentType.Left => XLAlignmentHorizontalValues.Left,
					TextAlignmentType.Center => XLAlignmentHorizontalValues.Center,
					TextAlignmentType.Right => XLAlignmentHorizontalValues.Right,
					_ => XLAlignmentHorizontalValues.General
				};
			if (all || flag.VerticalAlignment)
				target.Alignment.Vertical = VerticalAlignment switch
				{
					TextAlignmentType.Top => XLAlignmentVerticalValues.Top,
					TextAlignmentType.Center => XLAlignmentVerticalValues.Center,
					_ => XLAlignmentVerticalValues.Bottom
				};
			if (all || flag.WrapText)
				target.Alignment.WrapText = IsTextWrapped;
			// An indent takes a left or right alignment, as in Excel; a left one where there is neither.
			if ((all || flag.Indent) && IndentLevel > 0 && target.Alignment.Horizontal != XLAlignmentHorizontalValues.Right)
				target.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
			if (all || flag.Indent)
				target.Alignment.Indent = IndentLevel;
			if (all || flag.Rotation)
				target.Alignment.TextRotation = RotationAngle;
			foreach (var edge in Enum.GetValues<BorderType>())
			{
				if (!(all || flag.Borders) || !(borders.TryGetValue(edge, out var border) || all))
					continue;
				var line = Enum.Parse<XLBorderStyleValues>(border.Line.ToString());
				var colour = XLColor.FromColor(border.Line == CellBorderType.None ? Color.Black : border.Color);
				_ = edge switch
				{
					BorderType.TopBorder => target.Border.SetTopBorder(line).Border.SetTopBorderColor(colour),
					BorderType.BottomBorder => target.Border.SetBottomBorder(line).Border.SetBottomBorderColor(colour),
					BorderType.LeftBorder => target.Border.SetLeftBorder(line).Border.SetLeftBorderColor(colour),
					_ => target.Border.SetRightBorder(line).Border.SetRightBorderColor(colour)
				};
			}
		}
	}
}
