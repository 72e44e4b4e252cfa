/*
 * Maps provider description strings back to DataSourceProvider values and tells which providers
 * are supported; every method is static and the private constructor stops instances.
 */
using System;

namespace JalviVio.BEL
{
	public sealed class DataSourceProviderUtility
	{
		private DataSourceProviderUtility()
		{
		}

		public static DataSourceProvider GetDatabaseProviderType( string description )
		{
			// SQLServer is the fallback when no value's description equals the input, so an
			// unknown or null description yields SQLServer.
			DataSourceProvider dsp = DataSourceProvider.SQLServer;

			foreach ( DataSourceProvider d in Enum.GetValues( typeof( DataSourceProvider ) ) )
			{
				if ( description == EnumUtility.GetDescription( d ) )
				{
					dsp = d;
					break;
				}
			}

			return dsp;
		}

		public static string GetDatabaseProviderTypeName( string description )
		{
			DataSourceProvider dsp = GetDatabaseProviderType( description );
			return dsp.ToString();
		}

		public static bool IsDataSourceSupported ( DataSourceProvider type )
		{
			bool blnSupported = false;

			// Only the eight listed cases set true; any other value falls through and returns
			// false.
			switch ( type )
			{
				case DataSourceProvider.SQLServer:
				case DataSourceProvider.Oracle:
				case DataSourceProvider.Generic:
				case DataSourceProvider.Access:
				case DataSourceProvider.CsvFiles:
				case DataSourceProvider.ExcelWorkbook:
				case DataSourceProvider.DB2:
				case DataSourceProvider.WebTrends:
					blnSupported = true;
					break;
			}

			return blnSupported;
		}
	}
}
