/*
 * Opens, caches and releases ADO COM connections, and opens forward-only read recordsets. It also
 * pulls the server, catalog and credential fields out of OLE DB or ODBC connection strings.
 * OpenConnection strips an "OLEDB;" or "ODBC;" prefix and hands the rest to
 * ConnectionStringParser. When preservation is on, it returns a connection cached under data
 * source, catalog, user and mode, and only builds a new one on a miss. While preservation is on,
 * CloseConnection leaves connections open, and cached ones are closed only by
 * ClosePreservedConnections. ConnectionStringParser keeps its KeyValueParser as the single copy of
 * the string, so the UserName and Password setters rewrite it in place.
 */
using System;

namespace JalviVio.BEL
{
	public sealed class AdoUtility
	{
		private AdoUtility()
		{}
		/// <summary>
		/// Cache of open connections keyed by "server;catalog;user;mode", used only while preservation
		/// is on.
		/// </summary>
		static System.Collections.Hashtable _preservedConnections = new System.Collections.Hashtable();
		/// <summary>
		/// Starts from the user preference and can be changed at run time through
		/// PreserveConnection; changing it does not touch connections already in the cache.
		/// </summary>
		static bool _preserveConnection = UserPreferences.DefaultHoldConnectionStringsOpen;
		/// <summary>
		/// -1 means no timeout was given, and OpenConnection then leaves the ADO connection's own
		/// ConnectionTimeout unchanged.
		/// </summary>
		public const int DefaultTimeout = -1;

		public static ADODB.Connection OpenConnection(string connectionString)
		{
			return OpenConnection(connectionString, ADODB.ConnectModeEnum.adModeRead, DefaultTimeout);
		}
		public static ADODB.Connection OpenConnection(string connectionString,ADODB.ConnectModeEnum mode)
		{
			return OpenConnection(connectionString,mode,DefaultTimeout);
		}
		public static ADODB.Connection OpenConnection(string connectionString,
			ADODB.ConnectModeEnum mode,
			int connectionTimeout)
		{
			ADODB.Connection connection = new ADODB.ConnectionClass();
			string preservationKey = string.Empty;

			// Example: "ODBC;Driver=x;Server=s" becomes "Driver=x;Server=s" before parsing.
			// Strings without either exact prefix are parsed as they are.
			if (connectionString.StartsWith("OLEDB;"))
				connectionString = connectionString.Remove(0,6);
			else if (connectionString.StartsWith("ODBC;"))
				connectionString = connectionString.Remove(0,5);

			ConnectionStringParser connectionStringParser = new ConnectionStringParser(connectionString);

			if (_preserveConnection)
			{
				// Key ignores the password and timeout, so a later call with the same server,
				// catalog, user and mode gets the cached connection even if it asked for another
				// timeout.
				preservationKey = String.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"{0};{1};{2};{3}",
					connectionStringParser.DataSource,
					connectionStringParser.InitialCatalog,
					connectionStringParser.UserName,
					Convert.ToInt32(mode));

				// A cache hit returns before Mode, timeout or prompt settings are applied, so the
				// caller gets the connection exactly as it was first opened.
				if (_preservedConnections.Contains(preservationKey))
					return (ADODB.Connection)_preservedConnections[preservationKey];
			}

			connection.Mode =  mode;
			if (connectionTimeout != DefaultTimeout)
				connection.ConnectionTimeout = connectionTimeout;
			// For an OLE DB or ODBC string with no user id, the setter writes the key with an
			// empty value and Persist Security Info is forced to true. The password check below
			// does the same. For an Unknown type, only Persist Security Info is added.
			if (connectionStringParser.UserName.Length == 0)
			{
				connectionStringParser.UserName = string.Empty;
				connectionStringParser.KeyValueParser.SetKeyValue("Persist Security Info","true");
			}
			if (connectionStringParser.Password.Length == 0)
			{
				connectionStringParser.Password = string.Empty;
				connectionStringParser.KeyValueParser.SetKeyValue("Persist Security Info","true");
			}
			connection.ConnectionString = connectionStringParser.ConnectionString;
			// adPromptComplete lets the provider prompt only for values the connection string
			// leaves out.
			connection.Properties["Prompt"].Value = ADODB.ConnectPromptEnum.adPromptComplete;
			try
			{
				// Empty arguments leave all details to the ConnectionString set above. A COM
				// failure is rethrown as AdoUtilityException carrying only its message.
				connection.Open(string.Empty,string.Empty,string.Empty,Convert.ToInt32(ADODB.ConnectOptionEnum.adConnectUnspecified));
			}
			catch (System.Runtime.InteropServices.COMException comException)
			{
				throw new AdoUtilityException(comException.Message);
			}

			// Hashtable.Add throws on a duplicate key, so the key is checked first. The condition
			// short-circuits when preservation is off, so the empty key is never stored.
			if (_preserveConnection && !_preservedConnections.Contains(preservationKey))
				_preservedConnections.Add(preservationKey,connection);

			return connection;
		}

		/// <summary>
		/// A no-op while preservation is on, so cached connections stay open for reuse. Otherwise
		/// it closes the connection if open and releases the COM object. Assigning null at the end
		/// changes only this parameter, not the caller's variable.
		/// </summary>
		public static void CloseConnection(ADODB.Connection connection)
		{
			if ( _preserveConnection == false && connection != null)
			{
				if (connection.State == Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen))
					connection.Close();

				if (System.Runtime.InteropServices.Marshal.IsComObject(connection))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(connection);

				connection = null;
			}
		}
		/// <summary>
		/// Closes and releases each cached connection, then empties the table. It does nothing at
		/// all while preservation is off, so entries cached earlier stay in the table.
		/// </summary>
		public static void ClosePreservedConnections()
		{
			if (_preserveConnection)
			{
				System.Collections.IDictionaryEnumerator it = _preservedConnections.GetEnumerator();

				while (it.MoveNext())
				{
					ADODB.Connection connection = (ADODB.Connection)it.Value;

					if (connection != null)
					{
						if (connection.State == Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen))
							connection.Close();

						if (System.Runtime.InteropServices.Marshal.IsComObject(connection))
							System.Runtime.InteropServices.Marshal.ReleaseComObject(connection);

						connection = null;
					}
				}

				_preservedConnections.Clear();
			}
		}

		/// <summary>
		/// Uses a forward-only, read-only cursor over plain SQL text. Pair it with CloseRecordSet
		/// to close the recordset and release its COM object.
		/// </summary>
		public static ADODB.Recordset OpenRecordSet(ADODB.Connection connection, string sql)
		{
			ADODB.Recordset recordSet = new ADODB.RecordsetClass();
			recordSet.Open(sql,connection,ADODB.CursorTypeEnum.adOpenForwardOnly,
				ADODB.LockTypeEnum.adLockReadOnly,
				Convert.ToInt32(ADODB.CommandTypeEnum.adCmdText));

			return recordSet;
		}

		public static void CloseRecordSet(ADODB.Recordset recordSet)
		{
			if (recordSet != null)
			{
				if (recordSet.State == Convert.ToInt32(ADODB.ObjectStateEnum.adStateOpen))
					recordSet.Close();

				if (System.Runtime.InteropServices.Marshal.IsComObject(recordSet))
					System.Runtime.InteropServices.Marshal.ReleaseComObject(recordSet);

				recordSet = null;
			}
		}

		public static bool PreserveConnection
		{
			get
			{
				return _preserveConnection;
			}
			set
			{
				_preserveConnection = value;
			}
		}
	}

	// ConnectionStringParser
	public class ConnectionStringParser
	{
		private string _userName = string.Empty;
		private string _password = string.Empty;
		private string _dataSource = string.Empty;
		private string _intialCatalog = string.Empty;
		private string _provider = string.Empty;
		private ConnectionStringType _connectionStringType = ConnectionStringType.Unknown;
		/// <summary>
		/// Holds the whole connection string. The parsed fields are copies taken at construction,
		/// while ConnectionString reads back from here, so the setters and direct KeyValueParser
		/// edits both show up in it.
		/// </summary>
		KeyValueParser _keyValueParser = null;
		public ConnectionStringParser(string connectionString)
		{
			_keyValueParser = new KeyValueParser();
			ParseConnectionString(connectionString);
		}
		/// <summary>
		/// The type is chosen by which key is non-empty: "provider" means OLE DB, otherwise
		/// "driver" means ODBC, otherwise Unknown. For Unknown, no fields are filled and all stay
		/// empty strings.
		/// </summary>
		private void ParseConnectionString(string connectionString)
		{
			_keyValueParser.String = connectionString;
			if (_keyValueParser.GetKeyValue("provider").Length != 0)
				_connectionStringType = ConnectionStringType.OleDb;
			else if (_keyValueParser.GetKeyValue("driver").Length != 0)
				_connectionStringType = ConnectionStringType.Odbc;
			else
				_connectionStringType = ConnectionStringType.Unknown;

			if (_connectionStringType == ConnectionStringType.OleDb)
			{
				string provider = _keyValueParser.GetKeyValue("Provider");
				if (provider.Length != 0)
					provider = provider.ToLower(System.Globalization.CultureInfo.InvariantCulture);

				// For a provider containing "ibmdadb2", "data source" holds the catalog and
				// "location" the server, the reverse of other providers. Example:
				// "Provider=IBMDADB2;Data Source=SAMPLE;Location=host" gives InitialCatalog
				// "SAMPLE" and DataSource "host".
				if (provider.IndexOf("ibmdadb2") != -1)//dealing whith db2 provider?
				{
					_intialCatalog = _keyValueParser.GetKeyValue("data source");
					_dataSource = _keyValueParser.GetKeyValue("location");
					_userName = _keyValueParser.GetKeyValue("user id");
					_password = _keyValueParser.GetKeyValue("password");
				}
				else
				{
					_intialCatalog = _keyValueParser.GetKeyValue("initial catalog");
					_dataSource = _keyValueParser.GetKeyValue("data source");
					_userName = _keyValueParser.GetKeyValue("user id");
					_password = _keyValueParser.GetKeyValue("password");
				}
			}
			else if (_connectionStringType == ConnectionStringType.Odbc)
			{
				// ODBC key mapping: database→InitialCatalog, server→DataSource, uid and
				// pwd→credentials.
				_intialCatalog = _keyValueParser.GetKeyValue("database");
				_dataSource = _keyValueParser.GetKeyValue("server");
				_userName = _keyValueParser.GetKeyValue("uid");
				_password = _keyValueParser.GetKeyValue("pwd");
			}
		}

		public string InitialCatalog
		{
			get
			{
				return _intialCatalog;
			}
		}
		public string DataSource
		{
			get
			{
				return _dataSource;
			}
		}
		public string UserName
		{
			get
			{
				return _userName;
			}
			set
			{
				_userName = value;
				// Keeps the field and the string in step by writing the key that matches the type.
				// For an Unknown type, only the field changes.
				if (ConnectionStringType == ConnectionStringType.OleDb)
					_keyValueParser.SetKeyValue("user id",_userName);
				else if (ConnectionStringType == ConnectionStringType.Odbc)
					_keyValueParser.SetKeyValue("uid",_userName);

			}
		}
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password = value;
				if (ConnectionStringType == ConnectionStringType.OleDb)
					_keyValueParser.SetKeyValue("password",_password);
				else if (ConnectionStringType == ConnectionStringType.Odbc)
					_keyValueParser.SetKeyValue("pwd",_password);
			}
		}
		public string Provider
		{
			get
			{
				return _provider;
			}
		}
		public ConnectionStringType ConnectionStringType
		{
			get
			{
				return _connectionStringType;
			}
		}
		public string ConnectionString
		{
			get
			{
				return _keyValueParser.String;
			}
		}
		public KeyValueParser KeyValueParser
		{
			get
			{
				return _keyValueParser;
			}
		}
	}
}
