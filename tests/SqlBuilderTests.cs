using System;
using System.Collections.Generic;
using System.Data;
using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.SchemaBuilder;
using JalviVio.SQLBuilder;
using ADODB;
using Xunit;

namespace JalviVio.Tests
{
	public class SqlBuilderTests
	{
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
				source.Select(report, "Orders", "Amount")[(int)SelectionDataTableColumns.SortType] = "ASC";
				source.Select(report, "Customers", "City")[(int)SelectionDataTableColumns.Visible] = false;
				source.Criterion(report, "Customers", "City", "=", "Berlin", "OR")[(int)CriteriaDataTableColumns.LeftParenthesis] = "(";
				DataRow amount = source.Criterion(report, "Orders", "Amount", ">", "1", "AND");
				amount[(int)CriteriaDataTableColumns.RightParenthesis] = ")";
				amount[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("Min", "50");
				source.Criterion(report, "Orders", "Amount", "<", "1000", "");

				string sql = source.Sql(report, ansi89, 3);

				Assert.StartsWith("SELECT Top 3 [Customers].[CompanyName] AS [Company], [Orders].[Amount]" + Environment.NewLine + "FROM ", sql);
				Assert.Contains("( [Customers].[City] = 'Berlin' OR [Orders].[Amount] > 50 ) AND [Orders].[Amount] < 1000", sql);
				Assert.EndsWith("ORDER BY [Customers].[CompanyName] DESC, [Orders].[Amount] ASC", sql);
				Assert.Equal(!ansi89, sql.Contains("INNER JOIN"));
				Assert.Equal(new[] { "Gamma|5", "Beta, Ltd|75", "Alpha|20" }, Run(source, sql));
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
				string inList = builder.GetBetweenCriteriaString(source.Field("Customers", "City"), "Paris") + "," + builder.GetBetweenCriteriaString(source.Field("Customers", "City"), "Rome");
				source.Criterion(report, "Customers", "CompanyName", "LIKE '{0}%'", "A", "OR");
				source.Criterion(report, "Customers", "City", "IN ({0})", inList, "OR");
				source.Criterion(report, "Customers", "CustomerID", "BETWEEN {0}", "3 AND 9", "AND");
				source.Criterion(report, "Customers", "City", "IS NOT NULL", "", "");

				string where = builder.BuildSQLWhereClause(report);

				Assert.Equal("[Customers].[CompanyName] LIKE 'A%' OR [Customers].[City] IN ('Paris','Rome') OR [Customers].[CustomerID] BETWEEN 3 AND 9 AND [Customers].[City] IS NOT NULL", where);
				Assert.Equal(new[] { "Alpha", "Beta, Ltd", "Gamma" }, Run(source, source.Sql(report, false, 0)));
			}
		}

		[Fact]
		public void DistinctValuesOfAField()
		{
			using (SampleSource source = new SampleSource())
			{
				// As CriteriaValueDialog lists the values of one field.
				ReportDataSet report = new ReportDataSet(source.Preferences);
				report.SelectionDataTable.AddRow(source.Field("Customers", "City"));
				ISqlBuilderBase builder = SqlBuilderFactory.GetSqlBuilder(source.Info);
				builder.DisplayErrors = false;
				builder.EmbedParameterValues = false;

				string sql = builder.BuildSQL(report, source.Info).Insert(6, " DISTINCT");

				Assert.Equal(new[] { "Berlin", "Paris" }, Run(source, sql + " ORDER BY 1"));
			}
		}

		[Fact]
		public void EveryProviderGetsABuilder()
		{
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
