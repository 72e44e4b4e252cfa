/*
 * Tests the SQL builder against a sample database. Each test fills a ReportDataSet through
 * SampleSource helpers with selections, criteria, parameters or relationships. It then checks the
 * text of the generated SQL or WHERE clause and runs the query through Run to compare the rows
 * that come back. The last test checks the builder factory for each DataSourceProvider value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.ReportEngine;
using JalviVio.SchemaBuilder;
using JalviVio.SQLBuilder;
using ADODB;
using Xunit;

namespace JalviVio.Tests
{
	public class SqlBuilderTests
	{
		/// <summary>
		/// Opens a fresh connection on each call and flattens every record into one string, with
		/// the fields joined by "|". The invariant culture keeps decimals such as 31.1 written with
		/// a dot on any machine. A null or DBNull field becomes an empty string, which is why a row
		/// can end in a bare "|".
		/// </summary>
		static List<string> Run(SampleSource source, string sql)
		{
			List<string> rows = new List<string>();
			Server server = new Server(source.Info);
			server.Connect();
			try
			{
				Recordset recordset = server.OpenRecordSet(sql);
				while (!recordset.EOF)
				{
					string row = "";
					for (int i = 0; i < recordset.Fields.Count; i++)
						row += (i > 0 ? "|" : "") + Convert.ToString(recordset.Fields[i].Value, System.Globalization.CultureInfo.InvariantCulture);
					rows.Add(row);
					recordset.MoveNext();
				}
				recordset.Close();
			}
			finally
			{
				// Runs in the finally block so the connection is released even when opening or
				// reading the recordset throws; Close above is skipped in that case.
				server.Disconnect();
			}
			return rows;
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void ReportSqlRunsOnTheSampleInBothJoinStyles(bool ansi89)
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet report = new ReportDataSet(source.Preferences);
				DataRow company = source.Select(report, "Customers", "CompanyName");
				company[(int)SelectionDataTableColumns.Alias] = "Company";
				company[(int)SelectionDataTableColumns.SortType] = "DESC";
				source.Select(report, "Orders", "Freight")[(int)SelectionDataTableColumns.SortType] = "ASC";
				// City is selected but hidden, and the StartsWith assertion confirms that it is
				// left out of the SELECT list.
				source.Select(report, "Customers", "City")[(int)SelectionDataTableColumns.Visible] = false;
				// The last argument joins this criterion to the next one. The final criterion
				// passes an empty connector. The parentheses here and on the Freight row group the
				// first two criteria.
				source.Criterion(report, "Customers", "Country", "=", "Austria", "OR")[(int)CriteriaDataTableColumns.LeftParenthesis] = "(";
				DataRow freight = source.Criterion(report, "Orders", "Freight", ">", "1", "AND");
				freight[(int)CriteriaDataTableColumns.RightParenthesis] = ")";
				// The parameter value 30 replaces the literal "1", as the expected "> 30" in the
				// WHERE text shows.
				freight[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("Min", "30");
				source.Criterion(report, "Orders", "Freight", "<", "40", "");

				string sql = source.Sql(report, ansi89, 2);

				Assert.StartsWith("SELECT Top 2 [Customers].[CompanyName] AS [Company], [Orders].[Freight]" + Environment.NewLine + "FROM ", sql);
				Assert.Contains("( [Customers].[Country] = 'Austria' OR [Orders].[Freight] > 30 ) AND [Orders].[Freight] < 40", sql);
				Assert.EndsWith("ORDER BY [Customers].[CompanyName] DESC, [Orders].[Freight] ASC", sql);
				// With ansi89 set, no INNER JOIN keyword may appear; without it, the join must be
				// written in that syntax.
				Assert.Equal(!ansi89, sql.Contains("INNER JOIN"));
				Assert.Equal(new[] { "Prairie Grocers|31.1", "Alpine Outfitters|6.75" }, Run(source, sql));
			}
		}

		/// <summary>
		/// Builds a user-defined equality relationship named by joining the two table names, for
		/// example "CustomersOrders". It links the same-named column in both tables and takes
		/// catalog and schema from each field's parent table.
		/// </summary>
		static RelationshipInfo Join(SampleSource source, string primary, string foreign, string column, JoinType joinType)
		{
			TableName primaryTable = source.Field(primary, column).ParentTable.TableName, foreignTable = source.Field(foreign, column).ParentTable.TableName;
			return new RelationshipInfo(primary + foreign, primaryTable.Catalog, primaryTable.Schema, primary, column,
				foreignTable.Catalog, foreignTable.Schema, foreign, column, RelationshipType.UserDefined, joinType, OperatorType.Equals);
		}

		[Fact]
		public void OuterJoinBetweenTwoJoinedGroupsKeepsThePrimarySide()
		{
			using (SampleSource source = new SampleSource())
			{
				// Order 99 has no OrderDetails rows, so only the left outer join from Orders can
				// keep it in the result.
				SampleDatabase.Execute(new ConnectionStringParser(source.Info.ConnectionString).DataSource,
					"INSERT INTO Orders (OrderID, CustomerID, OrderDate) VALUES (@p0, @p1, @p2)", 99, 1, "2026-01-01");
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Select(report, "Orders", "OrderID");
				source.Select(report, "Products", "ProductName");
				report.RelationshipDataTable.AddRow(Join(source, "Customers", "Orders", "CustomerID", JoinType.InnerJoin));
				report.RelationshipDataTable.AddRow(Join(source, "Products", "OrderDetails", "ProductID", JoinType.InnerJoin));
				report.RelationshipDataTable.AddRow(Join(source, "Orders", "OrderDetails", "OrderID", JoinType.LeftOuterJoin));
				source.Criterion(report, "Orders", "OrderID", "=", "99", "");

				// "99|" means the row survived with an empty ProductName, because the outer join
				// kept the Orders side while the Products–OrderDetails group matched nothing.
				Assert.Equal(new[] { "99|" }, Run(source, source.Sql(report, false, 0)));
			}
		}

		[Fact]
		public void CriteriaTypesBecomeTheirTemplates()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Select(report, "Customers", "CompanyName")[(int)SelectionDataTableColumns.SortType] = "ASC";
				ISqlBuilderBase builder = SqlBuilderFactory.GetSqlBuilder(source.Info);
				// The builder quotes each text value, producing 'Cork','Lyon' for the IN list.
				string inList = builder.GetBetweenCriteriaString(source.Field("Customers", "City"), "Cork") + "," + builder.GetBetweenCriteriaString(source.Field("Customers", "City"), "Lyon");
				// The operator acts as a template whose {0} receives the value; "IS NOT NULL" has
				// no placeholder, so its value is empty.
				source.Criterion(report, "Customers", "CompanyName", "LIKE '{0}%'", "A", "OR");
				source.Criterion(report, "Customers", "City", "IN ({0})", inList, "OR");
				source.Criterion(report, "Customers", "CustomerID", "BETWEEN {0}", "5 AND 6", "AND");
				source.Criterion(report, "Customers", "ContactName", "IS NOT NULL", "", "");

				string where = builder.BuildSQLWhereClause(report);

				Assert.Equal("[Customers].[CompanyName] LIKE 'A%' OR [Customers].[City] IN ('Cork','Lyon') OR [Customers].[CustomerID] BETWEEN 5 AND 6 AND [Customers].[ContactName] IS NOT NULL", where);
				Assert.Equal(new[] { "Alpine Outfitters", "Bistro Lumiere", "Harbour Foods", "Lotus Trading", "Prairie Grocers" }, Run(source, source.Sql(report, false, 0)));
			}
		}

		[Fact]
		public void LikeAndInParameterValuesWithAQuoteFindTheirRows()
		{
			using (SampleSource source = new SampleSource())
			{
				// Puts an apostrophe into a stored name so that the quote handling of LIKE and IN
				// parameter values can be checked.
				SampleDatabase.Execute(new ConnectionStringParser(source.Info.ConnectionString).DataSource,
					"UPDATE Customers SET CompanyName = @p0 WHERE CustomerID = @p1", "O'Hara Foods", 2);
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Select(report, "Customers", "CompanyName");
				// The literal "x" is never used, because the attached parameter value takes its
				// place.
				source.Criterion(report, "Customers", "CompanyName", "LIKE '{0}%'", "x", "AND")[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("Start", "O'H");
				source.Criterion(report, "Customers", "CompanyName", "IN ({0})", "x", "")[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("Name", "O'Hara Foods");

				Assert.Equal(new[] { "O'Hara Foods" }, Run(source, source.Sql(report, false, 0)));
			}
		}

		[Fact]
		public void EveryProviderGetsABuilder()
		{
			// Every enum value must yield some builder; the two asserts after the loop pin the
			// exact type for Access and for AS400.
			foreach (DataSourceProvider provider in Enum.GetValues(typeof(DataSourceProvider)))
			{
				DataSourceInfo info = new DataSourceInfo("x", provider, "", ConfigurationType.String, false);
				Assert.NotNull(SqlBuilderFactory.GetSqlBuilder(info));
			}
			Assert.IsType<AccessSqlBuilder>(SqlBuilderFactory.GetSqlBuilder(new DataSourceInfo("x", DataSourceProvider.Access, "", ConfigurationType.String, false)));
			Assert.IsType<DB2SqlBuilder>(SqlBuilderFactory.GetSqlBuilder(new DataSourceInfo("x", DataSourceProvider.AS400, "", ConfigurationType.String, false)));
		}
	}
}
