/*
 * Round-trips saved report definitions against a private temp copy of the sample Access database.
 * SampleSource copies the database, reads its tables and views into Info.Database, and then lets
 * tests add selection and criteria rows to a ReportDataSet, build SQL and write the report as XML.
 * Load writes the configured source as the only entry of a DatasourcesInfo.xml in the temp folder,
 * then reads the report back through QueryFileReportDataLoadHelper. Each test wraps SampleSource
 * in using so Dispose removes the folder and the database copy.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.BIExcelTools;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.DataExporter;
using JalviVio.ReportEngine.LegacyReportReader;
using JalviVio.SchemaBuilder;
using JalviVio.SQLBuilder;
using Xunit;

namespace JalviVio.Tests
{
	/// <summary>
	/// A temp copy of the sample database, configured and read the way the program does it.
	/// </summary>
	internal sealed class SampleSource : IDisposable
	{
		/// <summary>
		/// The GUID in "N" format gives each instance its own folder name; the folder is only
		/// created in the constructor.
		/// </summary>
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "jv-" + Guid.NewGuid().ToString("N"));
		public readonly UserPreferences Preferences = new UserPreferences();
		public readonly DataSourceInfo Info;
		public readonly Schema Schema;

		public SampleSource()
		{
			Directory.CreateDirectory(Folder);
			// _file must be set before NewInfo, which builds its connection string from it.
			_file = SampleDatabase.CopyToTemp();
			Info = NewInfo("Sample");
			Schema = new Schema(Info, null, Preferences);
			// Field walks Info.Database, so this must run before any Select or Criterion call.
			Info.Database = Schema.GetTablesAndViews();
		}

		readonly string _file;

		public DataSourceInfo NewInfo(string name)
		{
			return new DataSourceInfo(name, DataSourceProvider.Access, SampleDatabase.ConnectionString(_file), ConfigurationType.String, false);
		}

		public string In(string name) { return Path.Combine(Folder, name); }

		/// <summary>
		/// The first table whose name matches exactly wins; its fields are loaded through
		/// GetTableInfo before the lookup, and an unknown table throws ArgumentException carrying
		/// the table name.
		/// </summary>
		public FieldInfo Field(string table, string field)
		{
			foreach (SchemaInfo schemaInfo in Info.Database.Schemas)
				foreach (TableInfo tableInfo in schemaInfo.Tables)
					if (tableInfo.TableName.Name == table)
					{
						Schema.GetTableInfo(tableInfo);
						return tableInfo.Fields.Find(field);
					}
			throw new ArgumentException(table);
		}

		/// <summary>Adds a field as SelectionUltraGrid.AddField does: row, then relationships.</summary>
		public DataRow Select(ReportDataSet report, string table, string field)
		{
			report.SelectionDataTable.AddRow(Field(table, field));
			// Relationships are recomputed from the whole selection after every added field; in
			// SampleReport, Customers.CompanyName plus Orders.Freight yields one relationship.
			report.RelationshipDataTable.Update(report.SelectionDataTable, Info.DeclarativeRelations);
			// Returns the last row, which relies on AddRow appending at the end.
			return report.SelectionDataTable.Rows[report.SelectionDataTable.Rows.Count - 1];
		}

		public DataRow Criterion(ReportDataSet report, string table, string field, string criteria, string value, string andOr)
		{
			report.CriteriaDataTable.AddRow(Field(table, field));
			// As in Select, the new criterion is taken as the last row.
			DataRow row = report.CriteriaDataTable.Rows[report.CriteriaDataTable.Rows.Count - 1];
			row[(int)CriteriaDataTableColumns.Criteria] = criteria;
			row[(int)CriteriaDataTableColumns.Value] = value;
			row[(int)CriteriaDataTableColumns.AndOr] = andOr;
			return row;
		}

		/// <summary>Builds the statement as DataNavigatorUserInterface.BuildSqlStatement does.</summary>
		public string Sql(ReportDataSet report, bool ansi89, int maxRows)
		{
			ISqlBuilderBase builder = SqlBuilderFactory.GetSqlBuilder(Info);
			builder.DisplayErrors = false;
			builder.EmbedParameterValues = true;
			builder.MaxRows = maxRows;
			builder.UseANSI89 = ansi89;
			return builder.BuildSQL(report, Info);
		}

		/// <summary>Writes the report as SaveReportCommand does.</summary>
		public static string SaveReport(ReportDataSet report, DataSourceInfo info, string file)
		{
			XmlDocument doc = new XmlDocument();
			report.SaveToXml(doc, info);
			XmlTextWriter writer = new XmlTextWriter(file, null);
			writer.Formatting = Formatting.Indented;
			doc.Save(writer);
			writer.Close();
			return file;
		}

		public void Dispose()
		{
			// Deletes the folder recursively, including report.dsf and DatasourcesInfo.xml; the
			// database copy sits beside the folder in the temp path, so it is deleted separately.
			Directory.Delete(Folder, true);
			File.Delete(_file);
		}
	}

	public class ReportEngineTests
	{
		/// <summary>
		/// Builds two selections and two criteria that group as ( City = Innsbruck AND Freight &gt;
		/// MinFreight ), with MinFreight defaulting to "10".
		/// </summary>
		static ReportDataSet SampleReport(SampleSource source)
		{
			ReportDataSet report = new ReportDataSet(source.Preferences);
			DataRow company = source.Select(report, "Customers", "CompanyName");
			company[(int)SelectionDataTableColumns.Alias] = "Company";
			company[(int)SelectionDataTableColumns.SortType] = "ASC";
			source.Select(report, "Orders", "Freight");
			DataRow city = source.Criterion(report, "Customers", "City", "=", "Innsbruck", "AND");
			city[(int)CriteriaDataTableColumns.LeftParenthesis] = "(";
			// The value is left empty because it comes from the parameter; AndOr is empty because
			// this is the last criterion, and an empty AndOr blocks any further row.
			DataRow amount = source.Criterion(report, "Orders", "Freight", ">", "", "");
			amount[(int)CriteriaDataTableColumns.RightParenthesis] = ")";
			// AddRow returns the parameter's id; the round-trip test expects it to be 1.
			amount[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("MinFreight", "10");
			return report;
		}

		static string SaveDsf(SampleSource source, ReportDataSet report)
		{
			return SampleSource.SaveReport(report, source.Info, source.In("report.dsf"));
		}

		/// <summary>Loads the file as the add-in does, with the one configured source.</summary>
		static ReportDataSet Load(SampleSource source, string file, DataSourceInfo configured, QueryFileReportDataLoadHelper helper = null)
		{
			XmlDocument sources = new XmlDocument();
			// Overwrites DatasourcesInfo.xml on each call, so the helper only ever sees the one
			// configured source.
			new DataSourceInfoXml().SaveDataSourceInfoToXml(sources, configured);
			sources.Save(source.In("DatasourcesInfo.xml"));
			ReportDataSet loaded = new ReportDataSet(source.Preferences);
			// Callers may pass their own helper to inspect which source it resolved afterwards.
			loaded.LoadFromXml(file, helper ?? new QueryFileReportDataLoadHelper(source.In("DatasourcesInfo.xml"), source.Preferences));
			return loaded;
		}

		static void EditDsf(string file, Action<XmlElement> edit)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			edit(doc.DocumentElement);
			// Writes the edited XML back over the same file.
			doc.Save(file);
		}

		[Fact]
		public void DsfSaveAndLoadKeepsTheReport()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet saved = SampleReport(source);
				Assert.Equal(1, saved.RelationshipDataTable.Rows.Count);
				ReportDataSet loaded = Load(source, SaveDsf(source, saved), source.Info);

				Assert.False(loaded.Dirty);
				Assert.Equal(2, loaded.SelectionDataTable.Rows.Count);
				DataRow company = loaded.SelectionDataTable.Rows[0];
				Assert.Equal("Company", company[(int)SelectionDataTableColumns.Alias]);
				Assert.Equal("ASC", company[(int)SelectionDataTableColumns.SortType]);
				Assert.Equal("Orders.Freight", loaded.SelectionDataTable.GetFieldInfoAt(1).FullName);
				Assert.Equal(2, loaded.CriteriaDataTable.Rows.Count);
				Assert.Equal("(", loaded.CriteriaDataTable.Rows[0][(int)CriteriaDataTableColumns.LeftParenthesis]);
				Assert.Equal("Innsbruck", loaded.CriteriaDataTable.Rows[0][(int)CriteriaDataTableColumns.Value]);
				Assert.Equal(1, loaded.CriteriaDataTable.Rows[1][(int)CriteriaDataTableColumns.ParameterId]);
				Assert.Equal(saved.RelationshipDataTable.Relations[0], loaded.RelationshipDataTable.Relations[0]);
				Assert.Equal("MinFreight", loaded.ParameterDataTable.Rows[0][(int)ParameterDataTableColumns.ParameterName]);
				// Equal SQL from the saved and the loaded report, built with ANSI89 off and
				// maxRows 0, shows the load rebuilt everything the statement depends on.
				Assert.Equal(source.Sql(saved, false, 0), source.Sql(loaded, false, 0));
			}
		}

		[Fact]
		public void UnknownDataSourceNameFallsBackToTheSameDatabase()
		{
			using (SampleSource source = new SampleSource())
			{
				string file = SaveDsf(source, SampleReport(source));
				QueryFileReportDataLoadHelper helper = new QueryFileReportDataLoadHelper(source.In("DatasourcesInfo.xml"), source.Preferences);

				// The file names the source "Sample", but only "Renamed" is configured, and both
				// point to the same database file.
				ReportDataSet loaded = Load(source, file, source.NewInfo("Renamed"), helper);

				Assert.Equal("Renamed", helper.DataSourceInfo.Name);
				Assert.Equal(2, loaded.SelectionDataTable.Rows.Count);
			}
		}

		[Fact]
		public void Version1FileWithoutParametersLoads()
		{
			using (SampleSource source = new SampleSource())
			{
				string file = SaveDsf(source, SampleReport(source));
				EditDsf(file, root =>
				{
					// Marks the file as an older version and drops its ParameterData element; the
					// criteria should still load, with no parameters.
					root["GeneralData"]["Version"].InnerText = "Version_1";
					root.RemoveChild(root["ParameterData"]);
				});

				ReportDataSet loaded = Load(source, file, source.Info);

				Assert.Equal(0, loaded.ParameterDataTable.Rows.Count);
				Assert.Equal(2, loaded.CriteriaDataTable.Rows.Count);
			}
		}

		[Fact]
		public void CriteriaRowNeedsAndOrBeforeTheNext()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Criterion(report, "Customers", "City", "=", "Innsbruck", "");

				// The previous row has an empty AndOr, so AddRow throws a ReportDataException
				// whose message mentions AND/OR and leaves the table at one row.
				ReportDataException error = Assert.Throws<ReportDataException>(() => report.CriteriaDataTable.AddRow(source.Field("Orders", "Freight")));
				Assert.Contains("AND/OR", error.Message);
				Assert.Equal(1, report.CriteriaDataTable.Rows.Count);
			}
		}

	}
}
