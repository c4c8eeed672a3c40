/*
 * Converts a loaded workbook into an output stream. Names in Constants.saveAsImageExtensions
 * render each worksheet's first page to an image, decode the pictures with System.Drawing and
 * stack them top to bottom into one image. Every other name is saved through the FormatExtension
 * tables with Workbook.Save. Two switches map image names to System.Drawing and Aspose image
 * types, and ConvertToText writes cell values as indented plain text.
 */
using Aspose.Cells;
using Aspose.Cells.Drawing;
using Aspose.Cells.Rendering;
using Aspose.Cells.Saving;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace Pritanex.AI.Extensions
{
	internal static class WorkbookExtension
	{
		public static ImageFormat StringToDrawingImageFormat(String format)
		{
			// Matching ignores case; null, "tif" and any other unlisted name fall back to Png.
			switch(format?.ToLower())
			{
				case "bmp": return ImageFormat.Bmp ;
				case "emf": return ImageFormat.Emf ;
				case "wmf": return ImageFormat.Wmf ;
				case "gif": return ImageFormat.Gif ;
				case "jpg":
				case "jpeg":
					return ImageFormat.Jpeg ;
				case "png": return ImageFormat.Png ;
				case "tiff": return ImageFormat.Tiff ;
				case "icon": return ImageFormat.Icon ;
			}
			return ImageFormat.Png;
		}



		public static ImageType StringToImageType(String format) 
		{
			// Unlike the method above, this match is case-sensitive, and unlisted names, null
			// included, give ImageType.Unknown.
			switch(format) 
			{
			case "emf": 
					return ImageType.Emf;
			case "wmf": 
					return ImageType.Wmf;
			case "pict": 
					return ImageType.Pict;
			case "jpg":
			case "jpeg": 
					return ImageType.Jpeg;
			case "png": 
					return ImageType.Png;
			case "bmp": 
					return ImageType.Bmp;
			case "gif": 
					return ImageType.Gif;
			case "tiff": 
					return ImageType.Tiff;
			case "svg": 
					return ImageType.Svg;
			case "svm": 
					return ImageType.Svm;
			case "gltf": 
					return ImageType.Gltf;
			case "officeemf": 
			case "officecompatibleemf": 
					return ImageType.OfficeCompatibleEMF;
			case "webp": 
					return ImageType.Webp;
			default: 
					return ImageType.Unknown;
			}
		}
		

		internal static Stream ConvertToText(
			this Workbook workbook, 
			String outFormat,
			IDictionary<string, string> outOptions
			)
		{
			var textBuilder = new StringBuilder();

			foreach (Worksheet sheet in workbook.Worksheets)
			{
				textBuilder.AppendLine($"Worksheet: {sheet.Name}");

				var cells = sheet.Cells;
				var maxRow = cells.MaxDataRow;
				var maxColumn = cells.MaxDataColumn;

				for (var row = 0; row <= maxRow; row++)
				{
					for (var column = 0; column <= maxColumn; column++)
					{
						var cell = cells[row, column];
						if (cell != null && cell.Value != null)
						{
							// Each cell value goes on its own line in row order, indented two
							// spaces per column index, so a value in column C starts after four
							// spaces.
							var indent = new string(' ', column * 2);
							textBuilder.AppendLine($"{indent}{cell.Value}");
						}
					}
				}

				textBuilder.AppendLine();
			}

			return new MemoryStream(Encoding.UTF8.GetBytes(textBuilder.ToString()));
		}

		internal static Stream Convert(this Workbook workbook,
			String outFormat,
			IDictionary<string, string> outOptions
			)
		{
			if (Constants.saveAsImageExtensions.Contains(outFormat))
			{
				bool isWindows = OperatingSystem.IsWindows();
				var onePagePerSheet = true;
				// outOptions must not be null here. Only the exact lowercase text "true" keeps one
				// page per sheet, any other value turns it off, and a missing key keeps the
				// default of true.
				if (outOptions.TryGetValue("OnePagePerSheet", out var oVal) && oVal != null)
				{
					onePagePerSheet = oVal == "true";
				}
				var imageOrPrintOptions = new ImageOrPrintOptions
				{
					ImageType = WorkbookExtension.StringToImageType(outFormat),
					OnePagePerSheet = onePagePerSheet
				};
				var bitmaps = new List<Bitmap>();

				foreach (Worksheet sheet in workbook.Worksheets)
				{
					var sr = new SheetRender(sheet, imageOrPrintOptions);
					using (MemoryStream m = new MemoryStream())
					{
						// Only page 0 of each sheet is rendered, so with OnePagePerSheet off the
						// rest of a sheet is left out.
						sr.ToImage(0, m);
						m.Position = 0;
						// Bitmaps are decoded only on Windows, because System.Drawing image
						// support is Windows-only. Elsewhere the list stays empty and Max throws.
						// A bitmap read from a stream needs it open while it is drawn, so a copy is
						// kept, and this stream is disposed at the end of the block.
						if (isWindows)
						{
							using Bitmap img = new Bitmap(m);
							bitmaps.Add(new Bitmap(img));
						}
					}
				}
				// 计算总高度和最大宽度
				int totalHeight = bitmaps.Sum(img => img.Height);
				// Example: sheets 300 and 200 pixels high and 800 and 600 wide give an 800 by 500
				// canvas. The second sheet is drawn at y 300, and the strip to its right stays
				// white.
				var maxWidth = bitmaps.Max(img => img.Width);

				// 创建拼接后的图像
				using var combinedImage = new Bitmap(maxWidth, totalHeight);
				using (Graphics g = Graphics.FromImage(combinedImage))
				{
					g.Clear(Color.White); // 设置背景为白色
					int yOffset = 0;
					foreach (Bitmap bmp in bitmaps)
					{
						g.DrawImage(bmp, 0, yOffset); // 将每张图片拼接到一起
						yOffset += bmp.Height;
					}
				}
				bitmaps.ForEach(bmp => bmp.Dispose());

				// 创建MemoryStream以返回拼接后的图像
				var memoryStream = new MemoryStream();
				if (isWindows)
				{
					combinedImage.Save(memoryStream, StringToDrawingImageFormat(outFormat));
				}
				memoryStream.Position = 0; // 重置流的位置
				return memoryStream; // 返回MemoryStream
			}
			else
			{
				// A format with no options factory, such as Png, gives null here and is saved by
				// its SaveFormat alone.
				var outSaveOptions = outFormat.ToSaveOption(outOptions);
				var outStream = new MemoryStream();
				var outSaveFormat = outFormat.ToSaveFormat();

				if (outSaveOptions==null)
				{
					workbook.Save(outStream, outSaveFormat);
				}
				else
					workbook.Save(outStream,outSaveOptions);
				// Rewound so the caller reads from the start.
				outStream.Position = 0;
				return outStream;
			}
			
			
		}
	}
}
