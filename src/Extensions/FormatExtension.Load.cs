/*
 * Maps lowercase extension names, without a dot, to the load format used when opening a workbook.
 * ToLoadFormat trims, lowercases and strips one leading dot before looking a name up here.
 */
using Aspose.Cells;
using System.Collections.Generic;

namespace Pritanex.AI.Extensions
{
	internal static partial class FormatExtension
	{
		/// <summary>
		/// Several names share a format: the macro and template Open XML types all load as Xlsx,
		/// "txt" loads as Tsv, and every image extension loads as Image. The default comparer is
		/// case-sensitive, so a key added with capitals would never match the lowercased lookup,
		/// and a name not listed yields LoadFormat.Unknown.
		/// </summary>
		private static readonly IDictionary<string, LoadFormat> _DictLoadFormats = new Dictionary<string, LoadFormat>()
		{
			{"auto",        LoadFormat.Auto         },
			{"csv",         LoadFormat.Csv          },
			{"xls",         LoadFormat.Excel97To2003},
			{"xlt",         LoadFormat.Excel97To2003},
			{"xlsm",        LoadFormat.Xlsx         },
			{"xlam",        LoadFormat.Xlsx         },
			{"xltm",        LoadFormat.Xlsx         },
			{"xltx",        LoadFormat.Xlsx         },
			{"xlsx",        LoadFormat.Xlsx         },
			{"tsv",         LoadFormat.Tsv          },
			{"txt",         LoadFormat.Tsv          },
			{"html",        LoadFormat.Html         },
			{"mhtml",       LoadFormat.MHtml        },
			{"ods",         LoadFormat.Ods          },
			{"spreadsheetml",LoadFormat.SpreadsheetML},
			{"xlsb",        LoadFormat.Xlsb         },
			{"ots",         LoadFormat.Ots          },
			{"xml",         LoadFormat.Xml          },
			{"epub",        LoadFormat.Epub         },
			{"azw3",        LoadFormat.Azw3         },
			{"numbers",     LoadFormat.Numbers      },
			{"fods",        LoadFormat.Fods         },
			{"sxc",         LoadFormat.Sxc          },
			{"bmp",         LoadFormat.Image        },
			{"png",         LoadFormat.Image        },
			{"jpg",         LoadFormat.Image        },
			{"jpeg",        LoadFormat.Image        },
			{"tif",         LoadFormat.Image        },
			{"tiff",        LoadFormat.Image        },
			{"emf",         LoadFormat.Image        },
			{"image",       LoadFormat.Image        },
			{"json",        LoadFormat.Json         },

		};
	}
}
