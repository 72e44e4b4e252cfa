/*
 * Holds a data source's info together with its schema; the constructor sets only the info, so
 * NodeSchema stays null until a caller assigns it, and both stay replaceable.
 */
using JalviVio.BEL;
using JalviVio.SchemaBuilder;

namespace JalviVio.DataNavigatorInterface.Controls
{
	public class DataSourceNode
	{
		private JalviVio.BEL.DataSourceInfo _dataSourceInfo = null;
		private JalviVio.SchemaBuilder.Schema _schema = null;

		public DataSourceNode ( DataSourceInfo dataSourceInfo )
		{
			_dataSourceInfo = dataSourceInfo;
		}

		public JalviVio.BEL.DataSourceInfo NodeDataSourceInfo
		{
			get { return _dataSourceInfo; }
			set { _dataSourceInfo = value; }
		}

		public JalviVio.SchemaBuilder.Schema NodeSchema
		{
			get { return _schema; }
			set { _schema = value; }
		}
	}
}
