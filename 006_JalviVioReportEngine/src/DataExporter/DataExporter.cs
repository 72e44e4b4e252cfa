/*
 * Contract for exporters that save to a file, plus the supported export formats.
 */
namespace JalviVio.ReportEngine.DataExporter
{
	public interface IDataExporter
	{
		void SaveToFile(string filePathAndName);
	}

	public enum DataExportType
	{
		CsvFile,
		XmlFile
	}
}
