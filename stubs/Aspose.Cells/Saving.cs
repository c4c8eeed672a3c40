// Stand-in: part of the replacement for the spreadsheet library that src/ is written against.
// This file: the save formats and their options. Workbook.Save writes xlsx, xlsm, CSV,
// tab-delimited text, Markdown and PDF, and refuses every other format.
namespace Aspose.Cells
{
	public enum SaveFormat
	{
		Auto, CSV, Csv = CSV, Dif, Docx, Excel97To2003, Fods, Html, Markdown, MHtml, Numbers, Ods, Pdf,
		Pptx, Xml, SpreadsheetML, Svg, Sxc, TabDelimited, Tiff, Xlam, Xlsb, Xlsm, Xlsx, Xltm, Xltx, Xps,
		Bmp, Emf, Gif, Jpg, Png, Json, SqlScript, Unknown
	}

	/// <summary>
	/// Each option class here holds only its format, which is all Workbook.Save reads; the
	/// library's classes carry settings of their own, such as the separator of TxtSaveOptions.
	/// </summary>
	public abstract class SaveOptions
	{
		protected SaveOptions(SaveFormat saveFormat) { SaveFormat = saveFormat; }

		public SaveFormat SaveFormat { get; }
	}

	public class TxtSaveOptions : SaveOptions
	{
		public TxtSaveOptions(SaveFormat saveFormat) : base(saveFormat) { }
	}
}

namespace Aspose.Cells.Saving
{
	public class DifSaveOptions : SaveOptions { public DifSaveOptions() : base(SaveFormat.Dif) { } }

	public class DocxSaveOptions : SaveOptions { public DocxSaveOptions() : base(SaveFormat.Docx) { } }

	public class XlsSaveOptions : SaveOptions { public XlsSaveOptions() : base(SaveFormat.Excel97To2003) { } }

	public class OdsSaveOptions : SaveOptions { public OdsSaveOptions(SaveFormat saveFormat) : base(saveFormat) { } }

	public class HtmlSaveOptions : SaveOptions { public HtmlSaveOptions(SaveFormat saveFormat) : base(saveFormat) { } }

	public class MarkdownSaveOptions : SaveOptions { public MarkdownSaveOptions() : base(SaveFormat.Markdown) { } }

	public class PdfSaveOptions : SaveOptions { public PdfSaveOptions() : base(SaveFormat.Pdf) { } }

	public class PptxSaveOptions : SaveOptions { public PptxSaveOptions() : base(SaveFormat.Pptx) { } }

	public class ImageSaveOptions : SaveOptions { public ImageSaveOptions(SaveFormat saveFormat) : base(saveFormat) { } }

	public class SpreadsheetML2003SaveOptions : SaveOptions { public SpreadsheetML2003SaveOptions() : base(SaveFormat.SpreadsheetML) { } }

	public class OoxmlSaveOptions : SaveOptions { public OoxmlSaveOptions(SaveFormat saveFormat) : base(saveFormat) { } }

	public class XlsbSaveOptions : SaveOptions { public XlsbSaveOptions() : base(SaveFormat.Xlsb) { } }

	public class XpsSaveOptions : SaveOptions { public XpsSaveOptions() : base(SaveFormat.Xps) { } }

	public class JsonSaveOptions : SaveOptions { public JsonSaveOptions() : base(SaveFormat.Json) { } }

	public class SqlScriptSaveOptions : SaveOptions { public SqlScriptSaveOptions() : base(SaveFormat.SqlScript) { } }
}
