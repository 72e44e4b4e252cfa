using System.Data.SqlClient;
using Schema = JalviVio.SchemaBuilder.Schema;
using JalviVio.BEL;
using JalviVio.SchemaBuilder;
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.ReportEngine
{
	/// <summary>
	/// For setting the datasource information for the designer
	/// and testing dll clients
	/// </summary>
	public interface IReportDataLoadHelper
	{
		/// <summary>
		/// Selects the data source before the Schema and DataSourceInfo properties are read; used
		/// by the designer and by test clients.
		/// </summary>
		void SetDataSourceInfo(DataSourceProvider dataSourceProvider, string dataSourceName, string ServerName, string DatabaseName);
		DataSourceInfo DataSourceInfo { get; }
		Schema Schema { get; }
	}
}
