using System;
using System.IO;
using JalviVio.BEL;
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

		public static DataSourceInfo Source()
		{
			return new DataSourceInfo("Sample", DataSourceProvider.Access, ConnectionString(CopyToTemp()), ConfigurationType.String, false);
		}
	}
}
