/*
 * Runs the stored SQL against the data source and writes the result as comma-separated text: a
 * header of trimmed column names, then one line per record. The constructor only stores its
 * arguments. SaveToFile connects, writes, and in its finally block closes the recordset, then the
 * writer, then the connection. Failures are rethrown as DataExporterException carrying the
 * original message.
 */
using System;
using System.IO;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.SchemaBuilder;

using ADODB;

namespace JalviVio.ReportEngine.DataExporter
{
	public class CsvDataExporter : IDataExporter
	{
		private const string CSV_EXTENSION = ".csv";

		private DataSourceInfo _dataSourceInfo = null;
		private string _sql  = null;

		public CsvDataExporter(DataSourceInfo dataSourceInfo, string sql)
		{
			_dataSourceInfo = dataSourceInfo;
			_sql = sql;
		}

		#region IDataExporter Members

		public void SaveToFile(string filePathAndName)
		{
			Server server = new Server(_dataSourceInfo);

			try
			{
				server.Connect();
			}
			catch (ServerException ex)
			{
				// A failed connect is rethrown here, before the try/finally below, so no
				// disconnect runs on this path.
				throw new DataExporterException("Connection could not be opened." + Environment.NewLine + ex.Message);
			}

			TextWriter writer = null;
			Recordset recset = null;

			try
			{
				// Appends .csv only when ".csv" occurs nowhere in the lowercased path: "out"
				// becomes "out.csv", while "Data.CSV" and "a.csv.txt" are kept as given.
				if (filePathAndName.ToLower(CultureInfo.InvariantCulture).LastIndexOf(CSV_EXTENSION) == -1)
				{
					filePathAndName += CSV_EXTENSION;
				}

				// The file is created before the query runs, so a query that returns no records
				// still leaves an empty file.
				writer = new StreamWriter(filePathAndName);
				recset = server.OpenRecordSet(_sql);

				if (!recset.EOF)
				{
					for (int i = 0; i < recset.Fields.Count; i++)
					{
						writer.Write(recset.Fields[i].Name.Trim());
						if (i < recset.Fields.Count - 1)
						{
							writer.Write(",");
						}
					}
					writer.WriteLine();

					recset.MoveFirst();

					while (!recset.EOF)
					{
						for (int i = 0; i < recset.Fields.Count; i++)
						{
							string fieldValue = recset.Fields[i].Value.ToString().Trim();
							// Values containing a comma, quote or line break are quoted, with
							// embedded quotes doubled.
							if (fieldValue.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) != -1)
							{
								writer.Write("\"{0}\"", fieldValue.Replace("\"", "\"\""));
							}
							else
							{
								writer.Write(fieldValue);
							}

							if (i < recset.Fields.Count - 1)
							{
								writer.Write(",");
							}
						}
						writer.WriteLine();
						recset.MoveNext();
					}
				}
			}
			catch (Exception ex)
			{
				throw new DataExporterException("Error executing SQL statement. Error details:" + 
				                                Environment.NewLine + ex.Message);
			}
			finally
			{
				if (recset != null)
				{
					recset.Close();
				}
				if (writer != null)
				{
					writer.Close();
				}
				server.Disconnect();
			}
		}

		#endregion
	}
}
