/*
 * Exports a cell range to a stream and converts between A1-style range text and numeric cell
 * areas. Export renders image formats with SheetRender over the range set as print area. It copies
 * other formats into a new workbook, saved with options built from the format tables.
 */
using Aspose.Cells;
using Aspose.Cells.Rendering;
using System;
using System.Collections.Generic;
using System.IO;

namespace Pritanex.AI.Extensions
{
	internal static class RangeExtension
	{
		internal static Stream Export(this Range range, string exportFormat, 
			IDictionary<string, string> exportOptions)
		{
			// Despite its name, this overload returns text such as "B2:D5", which PrintArea takes.
			var cellArea = range.ToCellArea();
			var saveFormat = exportFormat.ToSaveFormat();

			Stream stream = new MemoryStream();
			if (saveFormat.IsImageFormat())
			{
				var imgOptions = new ImageOrPrintOptions();
				// The image type follows the format.
				imgOptions.ImageType = saveFormat.ToImageType();
				imgOptions.SetProperties(exportOptions);
				// Headings and print area are set before the renderer is built, so that it
				// paginates the range alone.
				// This changes the caller's worksheet page setup, and it stays changed after the
				// export.
				range.Worksheet.PageSetup.PrintHeadings=true;
				range.Worksheet.PageSetup.PrintArea = cellArea;
				var imgRender = new SheetRender(range.Worksheet,imgOptions);
				// ToTiff writes every page into one multi-page file, while the other image types
				// write page 0 alone.
				if (saveFormat== SaveFormat.Tiff)
				{
					imgOptions.ImageType= Aspose.Cells.Drawing.ImageType.Tiff;
					imgRender.ToTiff(stream);
				}
				else
				{
					imgRender.ToImage(0,stream);
				}
			}
			else
			{
				var saveExportOption = saveFormat.ToSaveOption(exportOptions);
				var wb = new Workbook();
				wb.CopyTheme(range.Worksheet.Workbook);
				wb.DefaultStyle.Copy(range.Worksheet.Workbook.DefaultStyle);
				
				// The copy lands at the same address in the new first sheet, so cells keep their
				// positions; theme and default style were copied from the source workbook
				// beforehand.
				wb.Worksheets[0].Cells.CreateRange(cellArea).Copy(range);
				if (saveExportOption==null)
				{
					wb.Save(stream, saveFormat);
				}
				else
					wb.Save(stream,saveExportOption);
			}
			// The stream is returned positioned after the written data, not rewound.
			return stream;
		}

		internal static string ToRange(this CellArea area)

		{
			// For example, rows 1 to 4 and columns 1 to 3 give "B2:D4"; a one-cell area gives just
			// "B2".
			var startName = CellsHelper.CellIndexToName(area.StartRow, area.StartColumn);

			if (area.StartRow==area.EndRow && area.StartColumn == area.EndColumn)
			{
				return startName;
			}

			return startName + ":" + CellsHelper.CellIndexToName(area.EndRow, area.EndColumn);
		}


		internal static CellArea ToCellArea(this string range)
		{
			CellArea cellArea=new CellArea();
			// At least five characters are needed, so "A1:B2" is the shortest accepted text and a
			// single cell such as "A1" throws; both ends must begin with a letter.
			if (range == null || range.Length < 5)
				throw new Exception("Cell area exception!");

			var len = range.Length;
			var first = range[0];

			if (char.IsDigit(first))
				throw new Exception("Cell area exception!");

			var index = range.IndexOf(':');

			// This rejects a trailing colon, and the check below a leading or missing one.
			if (len == index + 1)
				throw new Exception("Cell area exception!");

			if(index <= 0)
				throw new Exception("Cell area exception!");
			var start = range[index + 1];
			if(char.IsDigit(start))
				throw new Exception("Cell area exception!");

			// Example: "B2:D5" gives StartRow 1, StartColumn 1, EndRow 4, EndColumn 3, all
			// zero-based.
			CellsHelper.CellNameToIndex(range.Substring(0, index),out cellArea.StartRow,out cellArea.StartColumn );
			CellsHelper.CellNameToIndex(range.Substring(index+1), out cellArea.EndRow, out cellArea.EndColumn);
			
			return cellArea;
		}

		internal static string ToCellArea(this Range range)
		{
			var startName = CellsHelper.CellIndexToName(range.FirstRow, range.FirstColumn);
			if (range.RowCount==1 && range.ColumnCount==1)
			{
				return startName;
			}
			// Example: FirstRow 1, FirstColumn 1, 3 rows and 2 columns give "B2:C4", each last
			// index being first plus count minus one.
			return startName + ":" + CellsHelper.CellIndexToName(range.FirstRow + range.RowCount-1, range.FirstColumn + range.ColumnCount-1);
		}

		internal static bool Contains(this Range range, Range item)
		{
			if(range.FirstColumn>item.FirstColumn)
				return false;
			if (range.FirstRow> item.FirstRow) 
				return false;
			// Both sides compare first plus count, one past the last index, so an inner range
			// sharing the outer edge still counts as contained.
			if (range.FirstColumn + range.ColumnCount < item.FirstColumn+item.ColumnCount)
				return false;
			if (range.FirstRow + range.RowCount < item.FirstRow+item.RowCount)
				return false;
			return true;
		}

		internal static bool Contains(this CellArea cellArea, CellArea item)
		{
			if(cellArea.StartRow > item.StartRow)
				return false;
			if (cellArea.StartColumn > item.StartColumn)	
				return false;
			// End indexes here are inclusive, and equal edges count as contained.
			if (cellArea.EndColumn < item.EndColumn)
				return false;
			if (cellArea.EndRow < item.EndRow)
				return false;
			return true;
		}
	}
}
