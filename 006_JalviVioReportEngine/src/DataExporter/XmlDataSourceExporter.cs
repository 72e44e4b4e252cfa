/*
 * Runs the stored SQL and saves the result as an XML file with its schema written inline.
 * OleDbDataAdapter.Fill copies the ADODB recordset into the data set's single table, and the root
 * element takes the DATA_SET_NAME value. Unlike the CSV exporter, this one uses the path exactly
 * as given. Connection and query failures alike are rethrown as DataExporterException, and the
 * recordset is closed before disconnecting.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

using ADODB;

using JalviVio.BEL;
using JalviVio.SchemaBuilder;

namespace JalviVio.ReportEngine.DataExporter
{
	public class XmlDataSourceExporter : IDataExporter
	{
		public const string DATA_SET_NAME = "Xml";

		private DataSourceInfo _dataSourceInfo = null;
		private string _sql = null;

		public XmlDataSourceExporter(DataSourceInfo dataSourceInfo, string sql)
		{
			_dataSourceInfo = dataSourceInfo;
			_sql = sql;
		}

		#region IDataExporter Members

		public void SaveToFile(string filePathAndName)
		{
			Server server = new Server(_dataSourceInfo);
			OleDbDataAdapter adapter = new OleDbDataAdapter();
			DataSet dataSet = new DataSet(DATA_SET_NAME);

			dataSet.Locale = CultureInfo.InvariantCulture;
			// This one unnamed table is the target that Fill loads, read back below as Tables[0].
			dataSet.Tables.Add();

			Recordset recset = null;

			try
			{
				server.Connect();
				recset = server.OpenRecordSet(_sql);
				adapter.Fill(dataSet.Tables[0], recset);
				dataSet.WriteXml(filePathAndName, XmlWriteMode.WriteSchema);
			}
			catch(ServerException ex)
			{
				throw new DataExporterException("Error executing SQL statement. Error details:" + 
				                                Environment.NewLine + ex.Message);
			}
			catch(Exception ex)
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
				
				if (server != null)
				{
					server.Disconnect();
				}

				adapter = null;
			}
		}

		#endregion
	}
}
