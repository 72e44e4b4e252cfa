#region Using directives

using System;
using System.Globalization;

#endregion

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// Extended Properties are not universally supported across drivers, some drivers like Oracle
	/// allow only the data source to be changed programmaticly, so we can use a table name built
	/// the table name delimeter ";;" to embed extended properties in the Name property of PivotCaches.
	/// This class is used by the TableNameParameterValueHandler, setting the Database parameter into the
	/// table name, and by the ExcelRequestTemplate and SysReportBook to set extended properties embedded
	/// in built names.
	/// ";;" was chosen as a simple delimeter because it is not allowed anywhere on a URL.
	/// </summary>
	public sealed class TableNameBuilder
	{
		/// <summary>
		/// Hide default constructor.
		/// </summary>
		private TableNameBuilder () {}

		/// <summary>
		/// Recieves a built table name and returns the table name.
		/// </summary>
		/// <param name="builtTableName"></param>
		/// <returns></returns>
		public static string GetTableName(string builtTableName)
		{
			// A null builtTableName throws on IndexOf.
			string retVal = string.Empty;
			// The first delimiter ends the table name, so "Orders;;a.xls" gives "Orders".
			int delimeterIndex = builtTableName.IndexOf(TableNameBuilder.DELIMETER);
			if (delimeterIndex != -1)
			{
				// Extract table name
				retVal = builtTableName.Substring(0, delimeterIndex);
			}
			else 
			{
				// The table name was not built with extended properties
				retVal = builtTableName;
			}
			return retVal;
		}

		/// <summary>
		/// Recieves a built table name and returns the data source (FileName value).
		/// </summary>
		/// <param name="builtTableName"></param>
		/// <returns></returns>
		public static string GetFileName(string builtTableName)
		{
			string retVal = string.Empty;
			// The last delimiter starts the file name, so for "T;;x;;y.xls" the file name is
			// "y.xls" while GetTableName gives "T".
			int delimeterIndex = builtTableName.LastIndexOf(TableNameBuilder.DELIMETER);
			if (delimeterIndex != -1)
			{
				// Strip off table name
				int dataSourceIndex = delimeterIndex + TableNameBuilder.DELIMETER.Length;
				retVal = builtTableName.Substring(dataSourceIndex, (builtTableName.Length - dataSourceIndex));
			}
			else 
			{
				// The table name was not built with extended properties
				retVal = builtTableName;
			}
			// With no delimiter the whole input comes back as the file name, the same value
			// GetTableName returns.
			return retVal;
		}

		/// <summary>
		/// Receives a fileName and a table name current built and either builds a new table name, or rebuilds the current name, adding the fileName.
		/// </summary>
		/// <param name="currentName"></param>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static string BuildTableName(string currentName, string fileName)
		{
			int delimeterIndex;
			string tableName = string.Empty;

			// Get the table name portion of the current name
			string currentTableName = string.Empty;
			// Only the part before the first delimiter is kept, so rebuilding replaces any earlier
			// file name instead of appending to it.
			delimeterIndex = currentName.IndexOf(TableNameBuilder.DELIMETER);
			if (delimeterIndex != -1)
			{
				// Extract current table name
				currentTableName = currentName.Substring(0, delimeterIndex);
			}
			else 
			{
				// The table name was not built with extended properties
				currentTableName = currentName;
			}

			// An empty fileName strips any embedded file name, for example "T;;old.xls" becomes
			// "T"; a null fileName throws.
			if (fileName.Length != 0) 
			{
				// Add source name from supplied connection
				tableName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", currentTableName, TableNameBuilder.DELIMETER, fileName);
			}
			else
			{
				// Use current table name
				tableName = currentTableName;
			}

			return tableName;
		}

		/// <summary>
		/// Class constants.
		/// </summary>
		public static string DELIMETER = ";;";
	}
}
