/*
 * Tests the data layer against copies of the sample Access database: schema loading, table
 * details, declarative relationships, row counting, connection failures and the data-source XML
 * round trip. Most tests build a Schema through LoadSchema, which also stores the resulting
 * DatabaseInfo on the source, and then look tables up by name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.SchemaBuilder;
using Xunit;

namespace JalviVio.Tests
{
	public class DataLayerTests
	{
		/// <summary>
		/// Builds a Schema with a null second argument and default preferences, and stores the
		/// tables and views on the source so that later schema calls can see them.
		/// </summary>
		static DatabaseInfo LoadSchema(DataSourceInfo source, out Schema schema)
		{
			schema = new Schema(source, null, new UserPreferences());
			source.Database = schema.GetTablesAndViews();
			return source.Database;
		}

		/// <summary>
		/// Searches every schema of the database and returns the first table whose name matches
		/// exactly, or null if none does.
		/// </summary>
		static TableInfo FindTable(DatabaseInfo database, string name)
		{
			foreach (SchemaInfo schemaInfo in database.Schemas)
				foreach (TableInfo table in schemaInfo.Tables)
					if (table.TableName.Name == name)
						return table;
			return null;
		}

		[Fact]
		public void SchemaListsTablesAndViews()
		{
			Schema schema;
			DatabaseInfo database = LoadSchema(SampleDatabase.Source(), out schema);
			Assert.Equal(4, database.TableCount);
			Assert.Equal(1, database.ViewCount);
			Assert.NotNull(FindTable(database, "OrderDetails"));
		}

		[Fact]
		public void TableInfoHoldsFieldsKeysIndexesAndRelatedTables()
		{
			Schema schema;
			DatabaseInfo database = LoadSchema(SampleDatabase.Source(), out schema);
			TableInfo orders = FindTable(database, "Orders");
			// The table's details are requested explicitly before its fields, keys, indexes and
			// related tables are checked.
			schema.GetTableInfo(orders);
			Assert.Equal(5, orders.Fields.Count);
			Assert.Equal(1, orders.PrimaryKeys.Count);
			Assert.NotNull(orders.Indexes.Find("OrderDate"));
			Assert.NotNull(FindRelated(orders, "Customers"));
			Assert.NotNull(FindRelated(orders, "OrderDetails"));
		}

		/// <summary>
		/// Returns the first related table with the given name, or null if there is none.
		/// </summary>
		static RelatedTableInfo FindRelated(TableInfo table, string name)
		{
			foreach (RelatedTableInfo related in table.RelatedTables)
				if (related.TableName.Name == name)
					return related;
			return null;
		}

		[Fact]
		public void DeclarativeRelationshipsComeFromForeignKeys()
		{
			DataSourceInfo source = SampleDatabase.Source();
			Schema schema;
			LoadSchema(source, out schema);
			// Fills source.DeclarativeRelations from the database's foreign keys. The sample has
			// three of them.
			schema.GetAllDeclarativeRelationships();
			Assert.Equal(3, source.DeclarativeRelations.Count);
		}

		[Fact]
		public void CountRowsCountsASelect()
		{
			string connectionString = SampleDatabase.ConnectionString(SampleDatabase.CopyToTemp());
			Assert.Equal(12, SqlUtility.CountRows(connectionString, "SELECT OrderID, OrderDate FROM Orders ORDER BY OrderDate"));
			// A query against a table that does not exist gives -1 rather than throwing.
			Assert.Equal(-1, SqlUtility.CountRows(connectionString, "SELECT Nothing FROM NoSuchTable"));
			// DISTINCT is counted on the result rows: the 12 orders have 8 different ship cities.
			Assert.Equal(8, SqlUtility.CountRows(connectionString, "SELECT DISTINCT ShipCity FROM Orders"));
			// A trailing key with nothing after its '=' ends the parse.
			Task<int> emptyPassword = Task.Run(() => SqlUtility.CountRows(connectionString + "Password=", "SELECT OrderID FROM Orders"));
			// The ten-second wait makes a parse that never ends fail the test instead of hanging
			// it.
			Assert.True(emptyPassword.Wait(10000));
			Assert.Equal(12, emptyPassword.Result);
		}

		[Fact]
		public void AMissingFileOrUnknownProviderFailsAsTheCodeExpects()
		{
			string missing = SampleDatabase.ConnectionString(Path.Combine(Path.GetTempPath(), "no-such-file.mdb"));
			// A missing file fails in OpenConnection with AdoUtilityException, and in
			// Server.Connect with ServerException.
			Assert.Throws<AdoUtilityException>(() => AdoUtility.OpenConnection(missing));
			Server server = new Server(new DataSourceInfo("Missing", DataSourceProvider.Access, missing, ConfigurationType.String, false));
			Assert.Throws<ServerException>(() => server.Connect());
			Assert.Throws<AdoUtilityException>(() => AdoUtility.OpenConnection("Provider=SQLOLEDB.1;Data Source=somewhere;Initial Catalog=db"));
		}

		[Fact]
		public void DataSourceInfoRoundTripsThroughTheEncryptedXml()
		{
			DataSourceInfo source = new DataSourceInfo("Sales", DataSourceProvider.Access, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=x.mdb;", ConfigurationType.DataLink, true);
			source.SqlDelimiters = new SqlDelimiters("<", ">", "!");
			XmlDocument document = new XmlDocument();
			DataSourceInfoXml xml = new DataSourceInfoXml();
			xml.SaveDataSourceInfoToXml(document, source);
			// The database file name must not appear as plain text in the saved XML.
			Assert.DoesNotContain("x.mdb", document.OuterXml);

			// The timeout is not read from the XML. It is taken from the last argument, which is
			// why 30 comes back.
			DataSourceInfo loaded = xml.ExtractDataSourceInfoFromXml(document, DataSourceProvider.Access, "Sales", 30);
			Assert.Equal(source.StoredConnectionString, loaded.ConnectionString);
			Assert.Equal(ConfigurationType.DataLink, loaded.ConfigType);
			Assert.True(loaded.PureODBC);
			Assert.Equal(30, loaded.TimeOut);
			// Joining the three delimiters checks all of them in one assertion: start "<", end
			// ">", separator "!".
			Assert.Equal("<>!", loaded.SqlDelimiters.StartDelimiter + loaded.SqlDelimiters.EndDelimiter + loaded.SqlDelimiters.FieldSeparator);
		}
	}
}
