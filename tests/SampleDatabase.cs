using System;
using System.IO;
using JalviVio.BEL;
using Mono.Data.Sqlite;
using Xunit;

// The windows under test share the program folder, the registry and one message loop: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalviVio.Tests
{
	/// <summary>A private copy of the shipped sample database, as the "Sample" Access source.</summary>
	public static class SampleDatabase
	{
		public static string CopyToTemp()
		{
			string copy = Path.Combine(Path.GetTempPath(), "jv-" + Guid.NewGuid().ToString("N") + ".mdb");
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "BIIDataSet.mdb"), copy);
			return copy;
		}

		public static string ConnectionString(string file)
		{
			return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + file + ";Persist Security Info=False;";
		}

		/// <summary>Runs one statement on a copy straight through SQLite; values are bound as @p0, @p1, ...</summary>
		public static void Execute(string file, string sql, params object[] values)
		{
			using (SqliteConnection database = new SqliteConnection("Data Source=" + file))
			{
				database.Open();
				using (SqliteCommand command = new SqliteCommand(sql, database))
				{
					for (int i = 0; i < values.Length; i++)
						command.Parameters.AddWithValue("@p" + i, values[i]);
					command.ExecuteNonQuery();
				}
			}
		}

		public static DataSourceInfo Source()
		{
			return new DataSourceInfo("Sample", DataSourceProvider.Access, ConnectionString(CopyToTemp()), ConfigurationType.String, false);
		}
	}
}
