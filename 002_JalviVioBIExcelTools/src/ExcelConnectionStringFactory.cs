using System;
using System.Data.OleDb;

using JalviVio.BEL;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// This class initializes a connection string to the Excel data source
	/// </summary>
	public sealed class ExcelConnectionStringFactory
	{
		/// <summary>
		/// Constructor is private to prevent contruction of static classes
		/// </summary>
		private ExcelConnectionStringFactory()
		{}

		/// <summary>
		/// Sets the text of the connection string
		/// </summary>
		/// <param name="provider">The QDS Data Source Provider used with the connection string</param>
		/// <param name="connectionString">The conneciton string to initialize</param>
		/// <returns>The new connection string</returns>
		public static string GetConnectionString(DataSourceProvider provider, string connectionString) 
		{
			ConnectionStringParser connectionStringParser = new ConnectionStringParser(connectionString);		
			string excelConnectionString = "";
			string DBAlias = "";

			// Excel needs the connection string to start with an OLEDB; or ODBC; prefix;
			// unrecognised types fall back to ODBC.
			switch(connectionStringParser.ConnectionStringType)
			{
				case ConnectionStringType.OleDb:
					switch (provider)
					{
						case DataSourceProvider.DB2:
							string[] substring;

							// Example: "Provider=IBMDADB2;Database=SALES" gives
							// "OLEDB;DBALIAS=SALES;Provider=IBMDADB2;Database=SALES". A token with
							// no '=' makes substring[1] throw when its key matches.
							foreach(string token in connectionString.Split(';'))
							{
								substring = token.Split('=');
							
								// Key matching ignores case; the last Database token wins and the
								// full original string is still appended.
								switch(substring[0].ToLower(System.Globalization.CultureInfo.InvariantCulture))
								{
									case "provider":
										// read the provider part, it is not used in the result
										string assign_provider = substring[1];
										break;
									case "database":
										// assign database name
										DBAlias = substring[1];
										break;
									default:
										break;
								}
							}
							excelConnectionString = string.Format(System.Globalization.CultureInfo.InvariantCulture
								, "OLEDB;DBALIAS={0};{1}", DBAlias.Trim(), connectionString);

							break;
						default:
							excelConnectionString = string.Format(System.Globalization.CultureInfo.InvariantCulture
								, "OLEDB;{0}", connectionString);
							break;
					}
					break;
				case ConnectionStringType.Odbc:
				default:
					excelConnectionString = string.Format(System.Globalization.CultureInfo.InvariantCulture
						, "ODBC;{0}", connectionString);
					break;
			}

			return excelConnectionString;
		}
	}
}
