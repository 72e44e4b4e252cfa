using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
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
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "jv-" + Guid.NewGuid().ToString("N"));
		public readonly UserPreferences Preferences = new UserPreferences();
		public readonly DataSourceInfo Info;
		public readonly Schema Schema;

		public SampleSource()
		{
			Directory.CreateDirectory(Folder);
			_file = SampleDatabase.CopyToTemp();
			Info = NewInfo("Sample");
			Schema = new Schema(Info, null, Preferences);
			Info.Database = Schema.GetTablesAndViews();
		}

		readonly string _file;

		public DataSourceInfo NewInfo(string name)
		{
			return new DataSourceInfo(name, DataSourceProvider.Access, SampleDatabase.ConnectionString(_file), ConfigurationType.String, false);
		}

		public string In(string name) { return Path.Combine(Folder, name); }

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
			report.RelationshipDataTable.Update(report.SelectionDataTable, Info.DeclarativeRelations);
			return report.SelectionDataTable.Rows[report.SelectionDataTable.Rows.Count - 1];
		}

		public DataRow Criterion(ReportDataSet report, string table, string field, string criteria, string value, string andOr)
		{
			report.CriteriaDataTable.AddRow(Field(table, field));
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

		public void Dispose()
		{
			Directory.Delete(Folder, true);
			File.Delete(_file);
		}
	}

	/// <summary>The program's load helper minus its tree: the configured sources and the open schema.</summary>
	internal sealed class SampleLoadHelper : GenericReportDataLoadHelper
	{
		public SampleLoadHelper(SampleSource source, DataSourceInfo configured)
		{
			_dataSources = new DataSourcesCollection(source.In("DatasourcesInfo.xml"));
			_dataSources.Add(configured);
			_schema = source.Schema;
		}
	}

	public class ReportEngineTests
	{
		static ReportDataSet SampleReport(SampleSource source)
		{
			ReportDataSet report = new ReportDataSet(source.Preferences);
			DataRow company = source.Select(report, "Customers", "CompanyName");
			company[(int)SelectionDataTableColumns.Alias] = "Company";
			company[(int)SelectionDataTableColumns.SortType] = "ASC";
			source.Select(report, "Orders", "Freight");
			DataRow city = source.Criterion(report, "Customers", "City", "=", "Innsbruck", "AND");
			city[(int)CriteriaDataTableColumns.LeftParenthesis] = "(";
			DataRow amount = source.Criterion(report, "Orders", "Freight", ">", "", "");
			amount[(int)CriteriaDataTableColumns.RightParenthesis] = ")";
			amount[(int)CriteriaDataTableColumns.ParameterId] = report.ParameterDataTable.AddRow("MinFreight", "10");
			return report;
		}

		/// <summary>Writes the report as SaveReportCommand does.</summary>
		static string SaveDsf(SampleSource source, ReportDataSet report)
		{
			XmlDocument doc = new XmlDocument();
			report.SaveToXml(doc, source.Info);
			string file = source.In("report.dsf");
			XmlTextWriter writer = new XmlTextWriter(file, null);
			writer.Formatting = Formatting.Indented;
			doc.Save(writer);
			writer.Close();
			return file;
		}

		static ReportDataSet Load(SampleSource source, string file, DataSourceInfo configured)
		{
			ReportDataSet loaded = new ReportDataSet(source.Preferences);
			loaded.LoadFromXml(file, new SampleLoadHelper(source, configured));
			return loaded;
		}

		static void EditDsf(string file, Action<XmlElement> edit)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			edit(doc.DocumentElement);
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
				Assert.Same(source.Field("Orders", "Freight"), loaded.SelectionDataTable.GetFieldInfoAt(1));
				Assert.Equal(2, loaded.CriteriaDataTable.Rows.Count);
				Assert.Equal("(", loaded.CriteriaDataTable.Rows[0][(int)CriteriaDataTableColumns.LeftParenthesis]);
				Assert.Equal("Innsbruck", loaded.CriteriaDataTable.Rows[0][(int)CriteriaDataTableColumns.Value]);
				Assert.Equal(1, loaded.CriteriaDataTable.Rows[1][(int)CriteriaDataTableColumns.ParameterId]);
				Assert.Equal(saved.RelationshipDataTable.Relations[0], loaded.RelationshipDataTable.Relations[0]);
				Assert.Equal("MinFreight", loaded.ParameterDataTable.Rows[0][(int)ParameterDataTableColumns.ParameterName]);
				Assert.Equal(source.Sql(saved, false, 0), source.Sql(loaded, false, 0));
			}
		}

		[Fact]
		public void LegacyDrfFileIsRead()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet saved = new ReportDataSet(source.Preferences);
				source.Select(saved, "Customers", "CompanyName");
				source.Select(saved, "Orders", "Freight");
				ReportData legacy = new ReportData();
				legacy.SetReportFieldsInfoFromReportFields(saved, DataSourceProvider.Access, "Sample");
				string file = source.In("old.drf");
				new UiInfoSerializer().Serialize(legacy, file);

				ReportDataSet loaded = Load(source, file, source.Info);

				Assert.Equal(2, loaded.SelectionDataTable.Rows.Count);
				Assert.Equal("CompanyName", loaded.SelectionDataTable.Rows[0][(int)SelectionDataTableColumns.Field]);
				Assert.Same(source.Field("Orders", "Freight"), loaded.SelectionDataTable.GetFieldInfoAt(1));
				Assert.Equal(1, loaded.RelationshipDataTable.Rows.Count);
			}
		}

		[Fact]
		public void UnknownDataSourceNameFallsBackToTheSameDatabase()
		{
			using (SampleSource source = new SampleSource())
			{
				string file = SaveDsf(source, SampleReport(source));
				DataSourceInfo renamed = source.NewInfo("Renamed");
				renamed.Database = source.Info.Database;
				SampleLoadHelper helper = new SampleLoadHelper(source, renamed);
				ReportDataSet loaded = new ReportDataSet(source.Preferences);

				loaded.LoadFromXml(file, helper);

				Assert.Same(renamed, helper.DataSourceInfo);
				Assert.Equal(2, loaded.SelectionDataTable.Rows.Count);
			}
		}

		[Fact]
		public void DuplicatedRelationshipRowIsALoadError()
		{
			using (SampleSource source = new SampleSource())
			{
				string file = SaveDsf(source, SampleReport(source));
				EditDsf(file, root =>
				{
					XmlNode relationships = root.ChildNodes[4];
					relationships.AppendChild(relationships.FirstChild.CloneNode(true));
				});

				Assert.Throws<ReportDataLoadFromXmlErrorException>(() => Load(source, file, source.Info));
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

				ReportDataException error = Assert.Throws<ReportDataException>(() => report.CriteriaDataTable.AddRow(source.Field("Orders", "Freight")));
				Assert.Contains("AND/OR", error.Message);
				Assert.Equal(1, report.CriteriaDataTable.Rows.Count);
			}
		}

		[Fact]
		public void CsvExportWritesHeaderAndRows()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Select(report, "Customers", "CompanyName")[(int)SelectionDataTableColumns.SortType] = "ASC";
				source.Select(report, "Customers", "ContactName");
				string sql = source.Sql(report, false, 0);

				DataExporterFactory.GetDataExporter(source.Info, sql, DataExportType.CsvFile).SaveToFile(source.In("out"));

				string[] lines = File.ReadAllLines(source.In("out.csv"));
				Assert.Equal(new[] { "CompanyName,ContactName", "Alpine Outfitters,Maria Berg", "Bistro Lumiere,Paul Girard" }, lines.Take(3));
				Assert.Contains("Green Valley Co-op,", lines);
				Assert.Equal(CountRows(source, "Customers") + 1, lines.Length);
			}
		}

		[Fact]
		public void XmlExportWritesRowsWithSchema()
		{
			using (SampleSource source = new SampleSource())
			{
				ReportDataSet report = new ReportDataSet(source.Preferences);
				source.Select(report, "Customers", "CompanyName")[(int)SelectionDataTableColumns.Alias] = "Company";
				string sql = source.Sql(report, false, 0);

				DataExporterFactory.GetDataExporter(source.Info, sql, DataExportType.XmlFile).SaveToFile(source.In("out.xml"));

				DataSet read = new DataSet();
				read.ReadXml(source.In("out.xml"));
				Assert.Equal(XmlDataSourceExporter.DATA_SET_NAME, read.DataSetName);
				Assert.Equal(CountRows(source, "Customers"), read.Tables[0].Rows.Count);
				Assert.Contains(read.Tables[0].Rows.Cast<DataRow>(), r => (string)r["Company"] == "Harbour Foods");
			}
		}

		static int CountRows(SampleSource source, string table)
		{
			Server server = new Server(source.Info);
			server.Connect();
			try
			{
				return Convert.ToInt32(server.OpenRecordSet("SELECT COUNT(*) FROM [" + table + "]").Fields[0].Value);
			}
			finally
			{
				server.Disconnect();
			}
		}

		[Fact]
		public void UserPreferencesSaveAndLoad()
		{
			string file = Path.GetTempFileName();
			try
			{
				UserPreferences preferences = new UserPreferences();
				preferences.UseANSI89 = true;
				preferences.MaxNumberOfRows = 250;
				preferences.DisplayInvalidFieldsWarning = false;
				new UiInfoSerializer().Serialize(preferences, file);

				UserPreferences read = new UiInfoSerializer().DeserializeUserPreferences(file);

				Assert.True(read.UseANSI89);
				Assert.Equal(250, read.MaxNumberOfRows);
				Assert.False(read.DisplayInvalidFieldsWarning);
				Assert.Equal(10, read.ConnectionTimeOut);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
