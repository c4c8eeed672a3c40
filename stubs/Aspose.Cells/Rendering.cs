// Stand-in: part of the replacement for the spreadsheet library that src/ is written against.
// This file: rendering a sheet to an image. That is a renderer's work, which this replacement
// does not do: the options are kept and every rendering call is refused.
namespace Aspose.Cells.Drawing
{
	public enum ImageType
	{
		Unknown, Bmp, Emf, Wmf, Gif, Jpeg, Png, Tiff, Pict, Svg, Svm, Gltf, OfficeCompatibleEMF, Webp
	}
}

namespace Aspose.Cells.Rendering
{
	public class ImageOrPrintOptions
	{
		public Drawing.ImageType ImageType { get; set; }

		public bool OnePagePerSheet { get; set; }
	}

	public class SheetRender
	{
		public SheetRender(Worksheet worksheet, ImageOrPrintOptions options) { }

		public void ToImage(int pageIndex, Stream stream) => throw new NotSupportedException("Rendering a sheet as an image is not supported.");

		public void ToTiff(Stream stream) => throw new NotSupportedException("Rendering a sheet as an image is not supported.");
	}
}
