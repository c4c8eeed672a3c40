/*
 * Holds the lookups used when writing a workbook: output names to save formats, save formats to
 * factories for their option objects, and image save formats to rendering image types.
 * FormatExtension methods resolve a name through the first table. They then use the second to
 * build options that SetProperties fills from a string dictionary, or the third when a range is
 * rendered as a picture.
 */
using Aspose.Cells;
using Aspose.Cells.Drawing;
using Aspose.Cells.Rendering;
using Aspose.Cells.Saving;
using System;
using System.Collections.Generic;

namespace Pritanex.AI.Extensions
{
	internal static partial class FormatExtension
	{
		/// <summary>
		/// ToSaveFormat looks names up after trimming, lowercasing and dropping one leading dot,
		/// but TryToSaveOption uses the raw name. Some names are aliases: "txt", "text", "tsv" and
		/// "tabdelimited" all give TabDelimited, and "wmf" gives Emf. Unknown names give
		/// SaveFormat.Unknown.
		/// </summary>
		private static readonly IDictionary<string,SaveFormat> _DictSaveFormats=new Dictionary<string, SaveFormat>()
		{
			{"auto",        SaveFormat.Auto             },
			{"csv",         SaveFormat.CSV              },
			{"dif",         SaveFormat.Dif              },
			{"docx",        SaveFormat.Docx             },
			{"xls",         SaveFormat.Excel97To2003    },
			{"excel97to2003",SaveFormat.Excel97To2003   },
			{"fods",        SaveFormat.Fods             },
			{"htm",         SaveFormat.Html             },
			{"html",        SaveFormat.Html             },
			{"md",          SaveFormat.Markdown         },
			{"markdown",    SaveFormat.Markdown         },
			{"mhtml",       SaveFormat.MHtml            },
			{"numbers",     SaveFormat.Numbers          },
			{"ods",         SaveFormat.Ods              },
			{"pdf",         SaveFormat.Pdf              },
			{"pptx",        SaveFormat.Pptx             },
			{"xml",         SaveFormat.Xml              },
			{"spreadsheetml",SaveFormat.SpreadsheetML   },
			{"svg",         SaveFormat.Svg              },
			{"sxc",         SaveFormat.Sxc              },
			{"txt",         SaveFormat.TabDelimited     },
			{"text",        SaveFormat.TabDelimited     },
			{"tabdelimited",SaveFormat.TabDelimited     },
			{"tif",         SaveFormat.Tiff             },
			{"tiff",        SaveFormat.Tiff             },
			{"tsv",         SaveFormat.TabDelimited		},
			{"xlam",        SaveFormat.Xlam				},
			{"xlsb",        SaveFormat.Xlsb				},
			{"xlsm",        SaveFormat.Xlsm				},
			{"xlsx",        SaveFormat.Xlsx				},
			{"xltm",        SaveFormat.Xltm				},
			{"xltx",        SaveFormat.Xltx				},
			{"xps",         SaveFormat.Xps				},
			{"bmp",         SaveFormat.Bmp              },
			{"emf",         SaveFormat.Emf              },
			{"gif",         SaveFormat.Gif              },
			{"jpg",         SaveFormat.Jpg              },
			{"jpeg",        SaveFormat.Jpg              },
			{"png",         SaveFormat.Png              },
			{"wmf",         SaveFormat.Emf              },
			{"json",        SaveFormat.Json             },
			{"sql",         SaveFormat.SqlScript        },
			{"sqlscript",   SaveFormat.SqlScript        },
			

		}; 
		/// <summary>
		/// Each entry is a factory, so every call gets a fresh options object and properties set
		/// for one export do not carry into the next. Auto, Numbers, Bmp, Emf, Gif, Jpg and Png
		/// have no entry. For those formats the string overload of ToSaveOption returns null and
		/// callers save by format alone, while the SaveFormat overload throws KeyNotFoundException.
		/// </summary>
		private static readonly IDictionary<SaveFormat, Func<SaveOptions>> _DictSaveOptions
			= new Dictionary<SaveFormat, Func<SaveOptions>>()
			{
				{ SaveFormat.CSV,   () => new TxtSaveOptions(SaveFormat.CSV)            },
				{ SaveFormat.Dif,		() => new DifSaveOptions()						},
				{ SaveFormat.Docx,      () => new DocxSaveOptions()						},
				{ SaveFormat.Excel97To2003,() => new XlsSaveOptions()					},
				{ SaveFormat.Fods,		() => new OdsSaveOptions(SaveFormat.Fods)       },
				{ SaveFormat.Html,      () => new HtmlSaveOptions(SaveFormat.Html)		},
				{ SaveFormat.Markdown,  () => new MarkdownSaveOptions()					},
				{ SaveFormat.MHtml,     () => new HtmlSaveOptions(SaveFormat.MHtml)		},
				{ SaveFormat.Ods,       () => new OdsSaveOptions(SaveFormat.Ods)		},
				{ SaveFormat.Pdf,       () => new PdfSaveOptions()						},
				{ SaveFormat.Pptx,      () => new PptxSaveOptions()						},
				{ SaveFormat.Svg,       () => new ImageSaveOptions(SaveFormat.Svg)      },
				{ SaveFormat.SpreadsheetML,() => new SpreadsheetML2003SaveOptions()		},
				{ SaveFormat.Tiff,      () => new ImageSaveOptions(SaveFormat.Tiff)     },
				{ SaveFormat.TabDelimited,() => new TxtSaveOptions(SaveFormat.TabDelimited) },
				{ SaveFormat.Xlam,      () => new OoxmlSaveOptions(SaveFormat.Xlam)     },
				{ SaveFormat.Xlsm,      () => new OoxmlSaveOptions(SaveFormat.Xlsm)     },
				{ SaveFormat.Xlsb,      () => new XlsbSaveOptions()						},
				{ SaveFormat.Xlsx,      () => new OoxmlSaveOptions(SaveFormat.Xlsx)     },
				{ SaveFormat.Xltm,      () => new OoxmlSaveOptions(SaveFormat.Xltm)     },
				{ SaveFormat.Xltx,      () => new OoxmlSaveOptions(SaveFormat.Xltx)     },
				{ SaveFormat.Xps,       () => new XpsSaveOptions()						},
				{ SaveFormat.Json,      () => new JsonSaveOptions()				},
				{ SaveFormat.SqlScript, () => new SqlScriptSaveOptions()				},
			};
		/// <summary>
		/// Used by ToImageType when a range is rendered through SheetRender; formats not listed map
		/// to ImageType.Unknown. In Range.Export, IsImageFormat sends Tiff down the image path, so
		/// its options factory above is not used there.
		/// </summary>
		private static readonly IDictionary<SaveFormat, ImageType> _DictImageFormats
			= new Dictionary<SaveFormat, ImageType>
			{

				{ SaveFormat.Bmp,ImageType.Bmp},
				{ SaveFormat.Emf,ImageType.Emf},
				{ SaveFormat.Gif,ImageType.Gif},
				{ SaveFormat.Jpg,ImageType.Jpeg},
				{ SaveFormat.Png,ImageType.Png},
				{ SaveFormat.Tiff,ImageType.Tiff},
			};
	}
}
