namespace JalviVio.BEL {
	using System;
	using JalviVio.BEL.DataBaseModel;

	#region SqlDelimiters
	/// <summary>
	/// The quote characters put around a name and the separator between a table and its field.
	/// </summary>
	public class SqlDelimiters {
		public SqlDelimiters(string startDelimiter, string endDelimiter, string fieldSeparator) {
			_startDelimiter = startDelimiter;
			_endDelimiter = endDelimiter;
			_fieldSeparator = fieldSeparator;
		}

		public string StartDelimiter { get { return _startDelimiter; } set { _startDelimiter = value; } }
		public string EndDelimiter { get { return _endDelimiter; } set { _endDelimiter = value; } }
		public string FieldSeparator { get { return _fieldSeparator; } set { _fieldSeparator = value; } }

		private string _startDelimiter;
		private string _endDelimiter;
		private string _fieldSeparator;
	}
	#endregion

	#region DataSourceInfo
	/// <summary>
	/// A configured data source: its name, provider and connection string, and the schema read from it.
	/// </summary>
	public class DataSourceInfo {
		public DataSourceInfo(string name, DataSourceProvider provider, string connectionString, ConfigurationType configType, bool pureODBC) {
			_name = name;
			_provider = provider;
			_storedConnectionString = connectionString;
			_connectionString = connectionString;
			_configType = configType;
			_pureODBC = pureODBC;
			_sqlDelimiters = GetDefaultSqlDelimiters(provider);
		}

		public string Name { get { return _name; } }
		public DataSourceProvider Provider { get { return _provider; } }
		/// <summary>The string in use; the connection may expand it when it opens.</summary>
		public string ConnectionString { get { return _connectionString; } set { _connectionString = value; } }
		/// <summary>The string as it was configured, which is what gets saved.</summary>
		public string StoredConnectionString { get { return _storedConnectionString; } }
		public ConfigurationType ConfigType { get { return _configType; } }
		public bool PureODBC { get { return _pureODBC; } }
		public SqlDelimiters SqlDelimiters { get { return _sqlDelimiters; } set { _sqlDelimiters = value; } }
		/// <summary>Null until the schema has been loaded.</summary>
		public DatabaseInfo Database { get { return _database; } set { _database = value; } }
		public RelationshipsCollection DeclarativeRelations { get { return _declarativeRelations; } }
		/// <summary>Connection time-out in seconds; -1 keeps the provider's default.</summary>
		public int TimeOut { get { return _timeOut; } set { _timeOut = value; } }

		public static SqlDelimiters GetDefaultSqlDelimiters(DataSourceProvider provider) {
			switch (provider) {
				case DataSourceProvider.SQLServer:
				case DataSourceProvider.Access:
				case DataSourceProvider.CsvFiles:
				case DataSourceProvider.ExcelWorkbook:
					return new SqlDelimiters("[", "]", ".");
				case DataSourceProvider.MySQL:
					return new SqlDelimiters("`", "`", ".");
				default:
					return new SqlDelimiters("\"", "\"", ".");
			}
		}

		/// <summary>
		/// The provider part of a connection string that the Data Link dialog starts from.
		/// </summary>
		public static string GetPreferredProvider(DataSourceProvider provider) {
			switch (provider) {
				case DataSourceProvider.SQLServer:
					return "Provider=SQLOLEDB.1;";
				case DataSourceProvider.Access:
					return "Provider=Microsoft.Jet.OLEDB.4.0;";
				case DataSourceProvider.Oracle:
					return "Provider=MSDAORA.1;";
				case DataSourceProvider.AS400:
					return "Provider=IBMDA400.1;";
				case DataSourceProvider.DB2:
					return "Provider=IBMDADB2.1;";
				case DataSourceProvider.ExcelWorkbook:
					return "Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=Excel 8.0;";
				default:
					return "Provider=MSDASQL.1;";
			}
		}

		private string _name;
		private DataSourceProvider _provider;
		private string _connectionString;
		private string _storedConnectionString;
		private ConfigurationType _configType;
		private bool _pureODBC;
		private SqlDelimiters _sqlDelimiters;
		private DatabaseInfo _database;
		private RelationshipsCollection _declarativeRelations = new RelationshipsCollection();
		private int _timeOut = -1;
	}
	#endregion
}
