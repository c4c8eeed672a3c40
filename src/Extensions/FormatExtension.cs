/*
 * Turns format names into load and save formats, option objects and image types using the tables
 * of this class, and tells whether a save format is rendered as an image. Option objects are
 * filled from string dictionaries by SetProperties.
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

		internal static Aspose.Cells.Drawing.ImageType ToImageType(this SaveFormat saveFormat)
		{
			if(_DictImageFormats.ContainsKey(saveFormat))
				return _DictImageFormats[saveFormat];
			return ImageType.Unknown;
		}

		internal static LoadFormat ToLoadFormat(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return LoadFormat.Auto;

			var temp = value.Trim();
			// For example " .XLSX " becomes "xlsx"; a lone "." becomes empty and so maps to
			// Unknown.
			temp = temp.StartsWith(".") ? temp.Substring(1).ToLower() : temp?.ToLower();
			if (_DictLoadFormats.ContainsKey(temp))
				return _DictLoadFormats[temp];
			return LoadFormat.Unknown;
		}

		internal static LoadOptions ToLoadOptions(this string value, IDictionary<string, string> loadOptionsProperties)
		{
			// An unknown name gives LoadFormat.Unknown, and a null or empty one Auto, before any
			// properties are applied.
			var options = new LoadOptions(value.ToLoadFormat());
			options.SetProperties(loadOptionsProperties);
			return options;
		}



		internal static SaveFormat ToSaveFormat(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return SaveFormat.Auto;

			var temp = value.Trim();
			temp = temp.StartsWith(".") ? temp.Substring(1).ToLower() : temp?.ToLower();
			if (_DictSaveFormats.ContainsKey(temp))
				return _DictSaveFormats[temp];
			return SaveFormat.Unknown;
		}

		internal static SaveOptions ToSaveOption(this SaveFormat saveFormat, IDictionary<string, string> saveOptionsProperties)
		{
			// Throws KeyNotFoundException for formats with no options factory, such as Png; the
			// string overload below returns null instead.
			var options = _DictSaveOptions[saveFormat]();
			options.SetProperties(saveOptionsProperties);
			return options;
		}

		internal static Boolean TryToSaveOption(this string value)
		{
			if (string.IsNullOrEmpty(value))
				return false;

			// The name is used as given, without trimming, lowercasing or dot removal, so "XLSX"
			// or ".xlsx" yields false, "tif" yields true and "png" false.
			if (_DictSaveFormats.ContainsKey(value))
			{
				var saveFormat = _DictSaveFormats[value];
				if (_DictSaveOptions.ContainsKey(saveFormat))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// These six formats are exactly the keys of the image table, so ToImageType never returns
		/// Unknown for a format accepted here.
		/// </summary>
		internal static bool IsImageFormat(this SaveFormat saveFormat)
		{
			switch(saveFormat)
			{
				case SaveFormat.Emf:
				case SaveFormat.Bmp:
				case SaveFormat.Gif:
				case SaveFormat.Jpg:
				case SaveFormat.Png:
				case SaveFormat.Tiff:
					return true;
			}
			return false;
		}
		internal static SaveOptions ToSaveOption(this string value, IDictionary<string, string> saveOptionsProperties)
		{
			var saveFormat = value.ToSaveFormat();
			if (_DictSaveOptions.ContainsKey(saveFormat))
			{
				var options = _DictSaveOptions[saveFormat]();
				options.SetProperties(saveOptionsProperties);
				return options;
			}
			return null;
		}

	}
}
