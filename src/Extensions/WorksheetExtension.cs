using Aspose.Cells;
using Aspose.Cells.Rendering;
using Pritanex.AI.Extensions;
using System;
using System.Collections.Generic;
using System.IO;

namespace Pritanex.AI.Extensions
{
    /// <summary>
    /// worksheet extensions
    /// </summary>
    internal static class WorksheetExtension
    {
        /// <summary>
        /// get range: Empty returns all cells.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="range">Range, such as: A1:D4, A1, $A$1:$D$4</param>
        /// <returns>Range</returns>
        internal static Range GetRange(this Worksheet worksheet, string range)
        {
            // An empty range covers the used area from A1. For example, MaxDataRow 9 and
            // MaxDataColumn 3 give 10 rows by 4 columns, which is A1:D10.
            if (string.IsNullOrEmpty(range))
                return worksheet.Cells.CreateRange(0, 0, worksheet.Cells.MaxDataRow + 1, worksheet.Cells.MaxDataColumn + 1);

            return worksheet.Cells.CreateRange(range);
        }

        /// <summary>
        /// export worksheet with format.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="exportFormat">export format</param>
        /// <param name="exportOptions">export options. Note: Image formats other than Tiff output only one page</param>
        /// <returns>format file stream</returns>
        internal static Stream Export(this Worksheet worksheet, string exportFormat, IDictionary<string, string> exportOptions)
        {
            // The format name decides the path: image formats are rendered through SheetRender,
            // and all others are saved from a one-sheet workbook copy.
            var saveFormat = FormatExtension.ToSaveFormat(exportFormat);
            // The caller owns the returned stream and must dispose of it.
            Stream stream = new MemoryStream();
            if (FormatExtension.IsImageFormat(saveFormat))
            {
                ImageOrPrintOptions options = new ImageOrPrintOptions();
                // The image type follows the format.
                options.ImageType = FormatExtension.ToImageType(saveFormat);
                BaseOperate.SetProperties(options, exportOptions);

                // can only output one page
                // Tiff is rendered as one multi-page image. Other image types write only page 0,
                // which holds the whole sheet. Each renderer is built once its options are set.
                if (saveFormat == SaveFormat.Tiff)
                {
                    options.ImageType = Aspose.Cells.Drawing.ImageType.Tiff;
                    new SheetRender(worksheet, options).ToTiff(stream);
                }
                else
                {
                    options.OnePagePerSheet = true;
                    new SheetRender(worksheet, options).ToImage(0, stream);
                }
            }
            else
            {
                var saveOptions = saveFormat.ToSaveOption(exportOptions);
                Workbook workbook = new Workbook();
                // The theme and default style are copied before the sheet, so copied cells keep
                // the source workbook's colours and base formatting.
                workbook.CopyTheme(worksheet.Workbook);
                workbook.DefaultStyle.Copy(worksheet.Workbook.DefaultStyle);
                // The source is copied into the new workbook's first sheet, so the output holds
                // only this worksheet.
                workbook.Worksheets[0].Copy(worksheet);
                // When no save options are built from the export options, the format's default
                // options are used.
                if (saveOptions == null)
                    workbook.Save(stream, saveFormat);
                else
                    workbook.Save(stream, saveOptions);
            }

            return stream;
        }

        /// <summary>
        /// export worksheet with format.
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="cellArea">Cell area, such as：A1:D4, A1, B3, $A$1:$D$4</param>
        /// <param name="exportFormat">export format</param>
        /// <param name="exportOptions">export options. Note: Image formats other than Tiff output only one page</param>
        /// <returns>format file stream</returns>
        internal static Stream ExportRange(this Worksheet worksheet, string cellArea, string exportFormat, IDictionary<string, string> exportOptions)
        {
            var saveFormat = FormatExtension.ToSaveFormat(exportFormat);
            Stream stream = new MemoryStream();
            if (FormatExtension.IsImageFormat(saveFormat))
            {
                ImageOrPrintOptions options = new ImageOrPrintOptions();
                // The image type follows the format.
                options.ImageType = FormatExtension.ToImageType(saveFormat);
                BaseOperate.SetProperties(options, exportOptions);

                // These page setup changes are made on the caller's worksheet and stay there after
                // the export returns.
                worksheet.PageSetup.PrintHeadings = true;
                // Only the cells in the given area are rendered, with row and column headings.
                worksheet.PageSetup.PrintArea = cellArea;
                // just for cell area
                // The renderer is built after the print area is set, so that it paginates the area.
                SheetRender sr = new SheetRender(worksheet, options);

                // can only output one page
                if (saveFormat == SaveFormat.Tiff)
                {
                    options.ImageType = Aspose.Cells.Drawing.ImageType.Tiff;
                    sr.ToTiff(stream);
                }
                else
                    sr.ToImage(0, stream);
            }
            else
            {
                var saveOptions = saveFormat.ToSaveOption(exportOptions);
                Workbook workbook = new Workbook();
                workbook.CopyTheme(worksheet.Workbook);
                workbook.DefaultStyle.Copy(worksheet.Workbook.DefaultStyle);

                // just for cell area
                Worksheet sheet = workbook.Worksheets[0];
                // The same address is used on both sides, so cells keep their positions. For
                // example, B3:D4 still starts at B3 in the output.
                sheet.Cells.CreateRange(cellArea).Copy(worksheet.Cells.CreateRange(cellArea));

                if (saveOptions == null)
                    workbook.Save(stream, saveFormat);
                else
                    workbook.Save(stream, saveOptions);
            }

            return stream;
        }

        /// <summary>
        /// Export the region by page
        /// </summary>
        /// <param name="worksheet">Worksheet</param>
        /// <param name="pageIndex">Page index, start with 0</param>
        /// <param name="exportFormat">Export format</param>
        /// <param name="exportOptions">Export options</param>
        /// <returns>Stream of the exported file</returns>
        internal static Stream ExportPage(this Worksheet worksheet, int pageIndex, string exportFormat, IDictionary<string, string> exportOptions)
        {
            var range = string.Empty;
            // Page breaks are computed with default rendering options, not with the caller's
            // export options.
            var pageBreaks = worksheet.GetPrintingPageBreaks(new ImageOrPrintOptions());
            // When pageIndex is past the last page, range stays empty and is passed on as the cell
            // area.
            if (pageBreaks.Length > pageIndex)
                range = pageBreaks[pageIndex].ToRange();

            return worksheet.ExportRange(range, exportFormat, exportOptions);
        }
    }
}
