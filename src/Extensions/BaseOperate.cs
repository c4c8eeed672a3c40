/*
 * Loads a workbook from a stream using load options built from a format name and a string
 * dictionary, then runs a caller's action on it. It then either converts the workbook to a new
 * output stream or returns the action's result. Option objects are filled by reflection: each
 * dictionary entry sets the property whose name matches the key, ignoring case.
 */
using Aspose.Cells;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pritanex.AI.Extensions
{
    internal static partial class BaseOperate
	{
		internal static Stream ExecuteWorkbookAction(this Stream stream,
			Action<Workbook> action,
			string loadFormat, IDictionary<string, string> loadOptions,
			string saveFormat, IDictionary<string, string> saveOptions)
		{

			// The workbook is disposed on leaving the method; Convert writes into a fresh stream,
			// so the returned stream outlives it.
			using var oWorkbook = new Workbook(stream, loadFormat.ToLoadOptions(loadOptions));
			action(oWorkbook);

			return oWorkbook.Convert(saveFormat, saveOptions);
			
		}
		internal static T ExecuteWorkbookAction<T>(this Stream stream, Func<Workbook, T> action,
			string loadFormat, IDictionary<string, string> loadOptions)
		{
			using var oWorkbook = new Workbook(stream, loadFormat.ToLoadOptions(loadOptions));
			return action(oWorkbook);

		}

		internal static void CellOperateInRange(this Worksheet worksheet,
			string range, Action<Cell> action)
		{
			foreach (Cell cell in worksheet.GetRange(range))
			{
				action(cell);
			}
		}


		internal static void SetProperty(this object obj,string name,string value)
		{
			if(obj==null)
				 return;	 

			var properties=obj.GetType().GetProperties();
			foreach (var property in properties)
			{
				// Keys with no matching property are skipped without error, while a value that
				// Convert.ChangeType cannot turn into the property type, such as "yes" for a bool,
				// throws.
				if(string.Compare(property.Name,name,true)==0)
				{
					property.SetValue(obj, Convert.ChangeType(value, property.PropertyType),null);
				}
			}
			
		} 

		internal static object SetProperties(this object obj, IDictionary<string,string> properties)
		{
			if(properties != null && properties.Count>0)
			{
				foreach (var item in properties)
				{
					SetProperty(obj,item.Key,item.Value);
				}
			}
			return obj;
		}


	} 
}
