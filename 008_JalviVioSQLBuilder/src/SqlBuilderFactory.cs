/*
 * Maps a data source's provider to the builder for its SQL dialect and returns it as
 * ISqlBuilderBase, passing the source's delimiters to every constructor.
 */
using JalviVio.BEL;

namespace JalviVio.SQLBuilder
{
	public sealed class SqlBuilderFactory
	{
		/// <summary>
		/// Private, so the class is used only through its static method.
		/// </summary>
		private SqlBuilderFactory()
		{
		}

		/// <summary>
		/// Picks the dialect builder for the provider; a provider with no dialect of its own gets
		/// plain ANSI-92 SQL.
		/// </summary>
		public static ISqlBuilderBase GetSqlBuilder(DataSourceInfo dataSourceInfo)
		{
			ISqlBuilderBase sqlBuilder = null;

			switch (dataSourceInfo.Provider)
			{
				case DataSourceProvider.Access :
					sqlBuilder = new AccessSqlBuilder (dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.SQLServer:
					sqlBuilder = new SqlServerSqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.DB2:
				// AS400 sources share the DB2 builder and so get FETCH FIRST row limits.
				case DataSourceProvider.AS400:
					sqlBuilder = new DB2SqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				case DataSourceProvider.Oracle:
					sqlBuilder = new OracleSqlBuilder(dataSourceInfo.SqlDelimiters);
					break;

				// Generic gets the same builder as the default case.
				case DataSourceProvider.Generic :
					sqlBuilder = new Ansi92SqlBuilder (dataSourceInfo.SqlDelimiters);
					break;

				default:
					sqlBuilder = new Ansi92SqlBuilder(dataSourceInfo.SqlDelimiters);
					break;
			}

			return sqlBuilder;
		}
	}
}
