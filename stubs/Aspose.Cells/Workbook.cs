// Stand-in: a small replacement, on ClosedXML and NPOI, for the spreadsheet library that src/ is
// written against, which no registry here serves. It holds only the types and members that src/
// calls. This file: the workbook, its sheets, loading, saving and the licence check.
using System.Globalization;
using System.Text;
using ClosedXML.Excel;
using NPOI.POIFS.Crypt;
using NPOI.POIFS.FileSystem;

namespace Aspose.Cells
{
	public enum LoadFormat
	{
		Auto, Csv, Tsv, Xlsx, Excel97To2003, Html, MHtml, Ods, SpreadsheetML, Xlsb, Ots, Xml, Epub,
		Azw3, Numbers, Fods, Sxc, Image, Json, Unknown
	}

	public class LoadOptions
	{
		public LoadOptions() : this(LoadFormat.Auto) { }

		public LoadOptions(LoadFormat loadFormat) { LoadFormat = loadFormat; }

		/// <summary>
		/// Auto reads the data to choose: a zip is .xlsx, an OLE container an encrypted .xlsx, and
		/// anything else text.
		/// </summary>
		public LoadFormat LoadFormat { get; }

		/// <summary>
		/// The password of an encrypted .xlsx.
		/// </summary>
		public string Password { get; set; }
	}

	/// <summary>
	/// No licence is issued for this replacement: every licence is refused.
	/// </summary>
	public class License
	{
		public void SetLicense(string licenseName)
		{
			throw new InvalidOperationException($"The licence '{licenseName}' is refused.");
		}
	}

	public class Workbook : IDisposable
	{
		public Workbook()
		{
			Book = new XLWorkbook();
			Book.AddWorksheet("Sheet1");
			Worksheets = new WorksheetCollection(this);
		}

		public Workbook(Stream stream) : this(stream, new LoadOptions()) { }

		public Workbook(Stream stream, LoadOptions options)
		{
			var data = new MemoryStream();
			stream.CopyTo(data);
			Book = Load(data.ToArray(), options);
			Worksheets = new WorksheetCollection(this);
		}

		internal XLWorkbook Book { get; }

		public void Dispose() => Book.Dispose();

		public WorksheetCollection Worksheets { get; }

		public Style DefaultStyle { get; } = new Style();

		public Style CreateStyle() => new Style();

		public void CalculateFormula() => Book.RecalculateAllFormulas();

		/// <summary>
		/// Replaces every sheet of this workbook with a copy of the sheets of source; the same sheet
		/// is active.
		/// </summary>
		public void Copy(Workbook source)
		{
			Book.Worksheets.ToList().ForEach(sheet => sheet.Delete());
			foreach (var sheet in source.Book.Worksheets)
				sheet.CopyTo(Book, sheet.Name).SetTabActive(sheet.TabActive);
		}

		public void CopyTheme(Workbook source)
		{
			foreach (var colour in typeof(IXLTheme).GetProperties())
				colour.SetValue(Book.Theme, colour.GetValue(source.Book.Theme));
		}

		/// <summary>
		/// The format follows the extension: .xlsx, .xlsm, .csv, .txt or .tsv, .md and .pdf.
		/// </summary>
		public void Save(string fileName)
		{
			var format = Path.GetExtension(fileName).ToLowerInvariant() switch
			{
				".xlsx" => SaveFormat.Xlsx,
				".xlsm" => SaveFormat.Xlsm,
				".csv" => SaveFormat.CSV,
				".txt" or ".tsv" => SaveFormat.TabDelimited,
				".md" => SaveFormat.Markdown,
				".pdf" => SaveFormat.Pdf,
				var other => throw new NotSupportedException($"Saving as '{other}' is not supported.")
			};
			var data = new MemoryStream();
			Save(data, format);
			File.WriteAllBytes(fileName, data.ToArray());
		}

		public Task SaveAsync(string fileName) => Task.Run(() => Save(fileName));

		public void Save(Stream stream, SaveOptions options) => Save(stream, options.SaveFormat);

		/// <summary>
		/// Text formats, Markdown and PDF hold the active sheet, with formulas as their values.
		/// </summary>
		public void Save(Stream stream, SaveFormat format)
		{
			switch (format)
			{
				case SaveFormat.Xlsx:
				case SaveFormat.Xlsm:
					Book.SaveAs(stream);
					break;
				case SaveFormat.CSV:
				case SaveFormat.TabDelimited:
					var separator = format == SaveFormat.CSV ? "," : "\t";
					var csv = ActiveRows().Select(row => string.Join(separator, row.Select(text => Quote(text, separator))));
					WriteText(stream, string.Concat(csv.Select(line => line + "\r\n")));
					break;
				case SaveFormat.Markdown:
					var table = ActiveRows().ToList();
					var rows = table.Select(row => "| " + string.Join(" | ", row.Select(text => text.Replace("|", "\\|"))) + " |").ToList();
					if (rows.Count > 0)
						rows.Insert(1, "|" + string.Concat(Enumerable.Repeat(" --- |", table[0].Length)));
					WriteText(stream, string.Concat(rows.Select(line => line + "\n")));
					break;
				case SaveFormat.Pdf:
					WritePdf(stream, ActiveRows().Select(row => string.Join("    ", row)));
					break;
				default:
					throw new NotSupportedException($"Saving as {format} is not supported.");
			}
		}

		private IEnumerable<string[]> ActiveRows()
		{
			var cells = Worksheets[Worksheets.ActiveSheetIndex].Cells;
			for (var row = 0; row <= cells.MaxDataRow; row++)
				yield return Enumerable.Range(0, cells.MaxDataColumn + 1).Select(column => Text(cells[row, column].Value)).ToArray();
		}

		private static string Text(object value) => value switch
		{
			null => "",
			bool flag => flag ? "TRUE" : "FALSE",
			IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
			_ => value.ToString()
		};

		private static string Quote(string text, string separator)
		{
			if (!text.Contains(separator) && !text.Contains('"') && !text.Contains('\n') && !text.Contains('\r'))
				return text;
			return "\"" + text.Replace("\"", "\"\"") + "\"";
		}

		private static void WriteText(Stream stream, string text)
		{
			var bytes = new UTF8Encoding(false).GetBytes(text);
			stream.Write(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// One A4 page of Helvetica text, a line a row: a plain stand-in for a renderer.
		/// </summary>
		private static void WritePdf(Stream stream, IEnumerable<string> lines)
		{
			var text = new StringBuilder("BT /F1 10 Tf 40 800 Td 12 TL\n");
			foreach (var line in lines)
				text.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
			text.Append("ET");
			var objects = new[]
			{
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
				$"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream"
			};
			var pdf = new StringBuilder("%PDF-1.4\n");
			var offsets = new List<int>();
			for (var i = 0; i < objects.Length; i++)
			{
				offsets.Add(pdf.Length);
				pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
			}
			var xref = pdf.Length;
			pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
			offsets.ForEach(offset => pdf.Append($"{offset:D10} 00000 n \n"));
			pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
			var bytes = Encoding.Latin1.GetBytes(pdf.ToString());
			stream.Write(bytes, 0, bytes.Length);
		}

		private static XLWorkbook Load(byte[] data, LoadOptions options)
		{
			var isZip = data.Length > 3 && data[0] == 'P' && data[1] == 'K';
			var isOle = data.Length > 7 && BitConverter.ToUInt64(data, 0) == 0xE11AB1A1E011CFD0;
			var format = options.LoadFormat;
			if (format == LoadFormat.Auto)
			{
				var firstLine = Encoding.UTF8.GetString(data).Split('\n')[0];
				format = isZip || isOle ? LoadFormat.Xlsx
					: firstLine.Contains('\t') && !firstLine.Contains(',') ? LoadFormat.Tsv : LoadFormat.Csv;
			}
			switch (format)
			{
				case LoadFormat.Xlsx:
					return new XLWorkbook(new MemoryStream(isOle ? Decrypt(data, options.Password) : data));
				case LoadFormat.Csv:
					return ReadText(data, ',');
				case LoadFormat.Tsv:
					return ReadText(data, '\t');
				default:
					throw new NotSupportedException($"Loading {format} is not supported.");
			}
		}

		private static byte[] Decrypt(byte[] data, string password)
		{
			// NPOI finds the decryptor of an .xlsx by its name in NPOI.OOXML, so that is loaded first.
			_ = typeof(NPOI.POIFS.Crypt.Agile.AgileDecryptor).Assembly;
			var container = new POIFSFileSystem(new MemoryStream(data));
			var decryptor = Decryptor.GetInstance(new EncryptionInfo(container));
			if (password == null || !decryptor.VerifyPassword(password))
				throw new InvalidDataException("The password is wrong or missing.");
			var plain = new MemoryStream();
			decryptor.GetDataStream(container).CopyTo(plain);
			return plain.ToArray();
		}

		/// <summary>
		/// Reads CSV or tab-separated text into one sheet; a field that reads as a number is a number.
		/// </summary>
		private static XLWorkbook ReadText(byte[] data, char separator)
		{
			var book = new XLWorkbook();
			var sheet = book.AddWorksheet("Sheet1");
			var text = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
			var field = new StringBuilder();
			int row = 1, column = 1;
			var quoted = false;
			for (var i = 0; i <= text.Length; i++)
			{
				var c = i < text.Length ? text[i] : '\n';
				if (quoted && c == '"' && i + 1 < text.Length && text[i + 1] == '"')
					field.Append(text[++i]);
				else if (c == '"')
					quoted = !quoted;
				else if (quoted || (c != separator && c != '\n' && c != '\r'))
					field.Append(c);
				else if (c != '\r')
				{
					var value = field.ToString();
					if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
						sheet.Cell(row, column).Value = number;
					else if (value.Length > 0)
						sheet.Cell(row, column).Value = value;
					field.Clear();
					(row, column) = c == '\n' ? (row + 1, 1) : (row, column + 1);
				}
			}
			return book;
		}
	}

	public class WorksheetCollection : IEnumerable<Worksheet>
	{
		private readonly Workbook workbook;

		internal WorksheetCollection(Workbook workbook) { this.workbook = workbook; }

		public Worksheet this[int index] => new Worksheet(workbook, workbook.Book.Worksheet(index + 1));

		public int Count => workbook.Book.Worksheets.Count;

		public int ActiveSheetIndex => (workbook.Book.Worksheets.FirstOrDefault(sheet => sheet.TabActive)?.Position ?? 1) - 1;

		public IEnumerator<Worksheet> GetEnumerator()
		{
			for (var i = 0; i < Count; i++)
				yield return this[i];
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class Worksheet
	{
		internal Worksheet(Workbook workbook, IXLWorksheet sheet)
		{
			Workbook = workbook;
			Sheet = sheet;
		}

		internal IXLWorksheet Sheet { get; }

		public Workbook Workbook { get; }

		public string Name => Sheet.Name;

		public Cells Cells => new Cells(this);

		public PageSetup PageSetup => new PageSetup(Sheet);

		public void AutoFitColumn(int columnIndex) => Sheet.Column(columnIndex + 1).AdjustToContents();

		public void AutoFitColumns() => Sheet.ColumnsUsed().AdjustToContents();

		public void AutoFitRow(int rowIndex) => Sheet.Row(rowIndex + 1).AdjustToContents();

		public void AutoFitRows() => Sheet.RowsUsed().AdjustToContents();

		/// <summary>
		/// Replaces the cells of this sheet with those of source, at the same addresses.
		/// </summary>
		public void Copy(Worksheet source)
		{
			Sheet.Clear();
			var used = source.Sheet.RangeUsed();
			used?.CopyTo(Sheet.Cell(used.RangeAddress.FirstAddress.RowNumber, used.RangeAddress.FirstAddress.ColumnNumber));
		}

		/// <summary>
		/// Pagination belongs to a renderer, which this replacement is not: the used area is one page.
		/// </summary>
		public CellArea[] GetPrintingPageBreaks(Rendering.ImageOrPrintOptions options)
		{
			return new[] { new CellArea { EndRow = Math.Max(Cells.MaxDataRow, 0), EndColumn = Math.Max(Cells.MaxDataColumn, 0) } };
		}
	}

	public class PageSetup
	{
		private readonly IXLWorksheet sheet;

		internal PageSetup(IXLWorksheet sheet) { this.sheet = sheet; }

		public bool PrintHeadings
		{
			set => sheet.PageSetup.ShowRowAndColumnHeadings = value;
		}

		public string PrintArea
		{
			set
			{
				sheet.PageSetup.PrintAreas.Clear();
				sheet.PageSetup.PrintAreas.Add(value);
			}
		}
	}
}
