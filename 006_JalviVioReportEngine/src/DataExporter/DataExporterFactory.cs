/*
 * Maps a DataExportType to the exporter that handles it and passes the data source and SQL through
 * unchanged. CsvFile and XmlFile are supported, and any other value throws DataExporterException.
 * The private constructor leaves only the static method usable.
 */
using JalviVio.BEL;

namespace JalviVio.ReportEngine.DataExporter
{
	/// <summary>
	/// DataExporter Factory
	/// </summary>
	public sealed class DataExporterFactory
	{
		private DataExporterFactory()
		{
		}

		public static IDataExporter GetDataExporter(DataSourceInfo dataSourceInfo, string sql, DataExportType dataExportType)
		{
			IDataExporter exporter = null;

			switch(dataExportType)
			{
				case DataExportType.CsvFile:
					exporter = new CsvDataExporter(dataSourceInfo, sql);
					break;
				case DataExportType.XmlFile:
					exporter = new XmlDataSourceExporter(dataSourceInfo, sql);
					break;
				default:
					throw new DataExporterException("DataExportType not supported");
			}

			return exporter;
		}
	}
}
