// Stands in for the ADO (ActiveX Data Objects) COM library: the Connection object and its
// Properties. There is no Jet engine here, so an Access (Microsoft.Jet.OLEDB.4.0) data source
// file is opened as an SQLite database through Mono.Data.Sqlite. Failures are COMExceptions,
// as ADO raises them.
using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace ADODB
{
	public class Connection
	{
		internal const string JetProvider = "Microsoft.Jet.OLEDB.4.0";
		private string _connectionString = string.Empty;
		private SqliteConnection _database;
		private readonly Properties _properties = new Properties();

		public Connection()
		{
			Mode = ConnectModeEnum.adModeUnknown;
			ConnectionTimeout = 15;
			// This stub fills only this entry; in ADO the Properties collection holds the
			// provider's many dynamic properties.
			_properties.Add("Prompt", ConnectPromptEnum.adPromptNever);
		}

		public string ConnectionString
		{
			get { return _connectionString; }
			set
			{
				if (State != (int)ObjectStateEnum.adStateClosed)
					throw Errors.ObjectOpen();
				_connectionString = value ?? string.Empty;
			}
		}

		/// <summary>
		/// This stub does not guard Mode; ADO lets it be set only while the connection is closed.
		/// </summary>
		public ConnectModeEnum Mode { get; set; }
		public int ConnectionTimeout { get; set; }
		public Properties Properties { get { return _properties; } }
		/// <summary>
		/// This is a fixed value in the stub; ADO reports the version of the installed library.
		/// </summary>
		public string Version { get { return "2.8"; } }

		public int State
		{
			get { return _database == null ? (int)ObjectStateEnum.adStateClosed : (int)ObjectStateEnum.adStateOpen; }
		}

		internal SqliteConnection Database
		{
			get
			{
				if (_database == null)
					throw Errors.ObjectClosed();
				return _database;
			}
		}

		/// <summary>
		/// This stub ignores UserID, Password and Options. ADO passes the user and password to the
		/// provider, and with adAsyncConnect it opens the connection asynchronously.
		/// </summary>
		public void Open(string ConnectionString, string UserID, string Password, int Options)
		{
			if (State != (int)ObjectStateEnum.adStateClosed)
				throw Errors.ObjectOpen();
			if (!string.IsNullOrEmpty(ConnectionString))
				_connectionString = ConnectionString;

			DbConnectionStringBuilder keys = new DbConnectionStringBuilder();
			try
			{
				keys.ConnectionString = _connectionString;
			}
			catch (ArgumentException)
			{
				throw new COMException("Format of the initialization string does not conform to the OLE DB specification.", unchecked((int)0x80040E73));
			}
			object provider;
			// Without a Provider key ADO uses the ODBC provider, which is not available here.
			if (!keys.TryGetValue("Provider", out provider) || !string.Equals(Convert.ToString(provider).Trim(), JetProvider, StringComparison.OrdinalIgnoreCase))
				throw new COMException("Provider cannot be found. It may not be properly installed.", unchecked((int)0x800A0E7A));

			object dataSource;
			string file = keys.TryGetValue("Data Source", out dataSource) ? Convert.ToString(dataSource).Trim() : string.Empty;
			if (Path.DirectorySeparatorChar == '/')
				file = file.Replace('\\', '/');
			if (file.Length == 0 || !File.Exists(file))
				throw new COMException(string.Format("Could not find file '{0}'.", file), unchecked((int)0x80004005));

			DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
			sqlite["Data Source"] = file;
			sqlite["Version"] = 3;
			if (Mode == ConnectModeEnum.adModeRead)
				sqlite["Read Only"] = true;
			SqliteConnection database = new SqliteConnection(sqlite.ConnectionString);
			try
			{
				database.Open();
				// A file that is not a database fails only when it is first read.
				using (SqliteCommand check = database.CreateCommand())
				{
					check.CommandText = "SELECT count(*) FROM sqlite_master";
					check.ExecuteScalar();
				}
			}
			catch (Exception e)
			{
				database.Dispose();
				if (e is COMException)
					throw;
				throw new COMException(string.Format("Unrecognized database format '{0}'. ({1})", file, e.Message), unchecked((int)0x80004005));
			}
			_database = database;
		}

		public void Close()
		{
			if (_database == null)
				throw Errors.ObjectClosed();
			_database.Dispose();
			_database = null;
		}

		/// <summary>
		/// Answers with the OLE DB schema rowset computed from the SQLite catalogue. Restrictions
		/// is an object[] in OLE DB restriction order (null entries restrict nothing) or null.
		/// </summary>
		public Recordset OpenSchema(SchemaEnum Schema, object Restrictions)
		{
			return SchemaRowsets.Open(this, Schema, Restrictions as object[]);
		}
	}

	public class ConnectionClass : Connection
	{
	}

	public class Properties : IEnumerable
	{
		private readonly ArrayList _items = new ArrayList();

		internal void Add(string name, object value)
		{
			_items.Add(new Property(name, value));
		}

		public int Count { get { return _items.Count; } }

		public Property this[object Index]
		{
			get
			{
				if (Index is string)
				{
					foreach (Property property in _items)
						if (string.Equals(property.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
							return property;
				}
				else
				{
					int i = Convert.ToInt32(Index);
					if (i >= 0 && i < _items.Count)
						return (Property)_items[i];
				}
				throw Errors.ItemNotFound();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	public class Property
	{
		internal Property(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public object Value { get; set; }
	}

	internal static class Errors
	{
		internal static COMException ObjectOpen()
		{
			return new COMException("Operation is not allowed when the object is open.", unchecked((int)0x800A0E79));
		}

		internal static COMException ObjectClosed()
		{
			return new COMException("Operation is not allowed when the object is closed.", unchecked((int)0x800A0E78));
		}

		internal static COMException NoCurrentRecord()
		{
			return new COMException("Either BOF or EOF is True, or the current record has been deleted. Requested operation requires a current record.", unchecked((int)0x800A0BCD));
		}

		internal static COMException ItemNotFound()
		{
			return new COMException("Item cannot be found in the collection corresponding to the requested name or ordinal.", unchecked((int)0x800A0CC1));
		}

		internal static COMException NotCapable()
		{
			return new COMException("Object or provider is not capable of performing requested operation.", unchecked((int)0x800A0CB3));
		}

		internal static COMException Provider(Exception e)
		{
			return new COMException(e.Message, unchecked((int)0x80004005));
		}
	}
}
