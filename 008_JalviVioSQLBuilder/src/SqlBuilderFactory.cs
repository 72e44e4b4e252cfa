using JalviVio.BEL;

namespace JalviVio.SQLBuilder
{
	/// <summary>
	/// Static-only factory; the private constructor stops instances.
	/// </summary>
	public sealed class SqlBuilderFactory
	{
		private SqlBuilderFactory()
		{
		}

		/// <summary>
		/// Picks the dialect builder for the provider. A provider with no case here yields null, so
		/// callers must check before use.
		/// </summary>
		public static ISqlBuilderBase GetSqlBuilder(DataSourceInfo dataSourceInfo)
		{
			ISqlBuilderBase sqlBuilder = null;

			switch (dataSourceInfo.Provider)
			{
				case DataSourceProvider.MicrosoftAccess :
					sqlBuilder = new AccessSqlBuilder (dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.MicrosoftSQLServer:
                // SQL Server Compact and SQL Anywhere share the SQL Server dialect, including the
                // TOP row limit.
                case DataSourceProvider.MicrosoftSQLServerCompact:
                case DataSourceProvider.SQLAnyWhere9:
					sqlBuilder = new SqlServerSqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.IBMDB2UsingOLEDBDriver:
				case DataSourceProvider.IBMDB2UsingODBCDriver:
					sqlBuilder = new DB2SqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.MicrosoftOracleUsingOLEDBDriver:
					sqlBuilder = new OracleSqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.Odbc :
					// Generic ODBC sources get plain ANSI-92 SQL, since their dialect is not
					// known.
					sqlBuilder = new Ansi92SqlBuilder (dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.Default:
					sqlBuilder = new Ansi92SqlBuilder(dataSourceInfo.SqlDelimiters);
					break;
			}

			return sqlBuilder;
		}
	}
}
