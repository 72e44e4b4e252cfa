// Stands in for the ADO (ActiveX Data Objects) COM library: the Recordset object with its
// Fields. Every recordset holds its rows in memory, so it can always be scrolled back with
// MoveFirst. SQL runs on the connection's SQLite database (Jet's SELECT TOP n and #date#
// literals are rewritten for it); Save/Open with a file use ADO's persisted XML rowset format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;

// The OleDb stand-in (stubs/OleDb), compiled into these assemblies, shares the type map.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("JalviVio.ReportEngine")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("BIExcelTools")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("JalviVio.DataNavigatorInterface")]

namespace ADODB
{
	public interface _Recordset
	{
		Fields Fields { get; }
		bool EOF { get; }
		bool BOF { get; }
		int State { get; }
		int RecordCount { get; }
		void MoveFirst();
		void MoveNext();
		void Close();
		void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options);
		void Save(object Destination, PersistFormatEnum PersistFormat);
	}

	/// <summary>
	/// Unlike ADO's Recordset, this one cannot change data. It has no AddNew, Update or Delete, and
	/// it also lacks Filter, Sort and Find.
	/// </summary>
	public class Recordset : _Recordset
	{
		internal string[] Names;
		internal DataTypeEnum[] Types;
		internal List<object[]> Rows;
		private int _position;
		private bool _forwardOnly;
		private Fields _fields;

		public Fields Fields
		{
			get
			{
				CheckOpen();
				return _fields;
			}
		}

		public bool EOF
		{
			get
			{
				CheckOpen();
				return _position >= Rows.Count;
			}
		}

		public bool BOF
		{
			get
			{
				CheckOpen();
				return _position < 0 || Rows.Count == 0;
			}
		}

		public int State
		{
			get { return Rows == null ? (int)ObjectStateEnum.adStateClosed : (int)ObjectStateEnum.adStateOpen; }
		}

		/// <summary>-1 (unknown) for a forward-only cursor, as ADO reports it.</summary>
		public int RecordCount
		{
			get
			{
				CheckOpen();
				return _forwardOnly ? -1 : Rows.Count;
			}
		}

		public void MoveFirst()
		{
			CheckOpen();
			if (Rows.Count == 0)
				throw Errors.NoCurrentRecord();
			_position = 0;
		}

		public void MoveNext()
		{
			CheckOpen();
			if (_position >= Rows.Count)
				throw Errors.NoCurrentRecord();
			_position++;
		}

		public void Close()
		{
			CheckOpen();
			Rows = null;
			Names = null;
			Types = null;
			_fields = null;
		}

		/// <summary>
		/// This stub accepts only a Connection object as ActiveConnection, while ADO also accepts a
		/// connection string. It ignores LockType and every Options flag except adCmdFile. So a
		/// table name passed with adCmdTable goes to SQLite as the whole command, instead of
		/// selecting all of that table's rows as ADO does.
		/// </summary>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType, LockTypeEnum LockType, int Options)
		{
			if (State != (int)ObjectStateEnum.adStateClosed)
				throw Errors.ObjectOpen();
			string source = Convert.ToString(Source, CultureInfo.InvariantCulture);
			Connection connection = ActiveConnection as Connection;
			if ((Options & (int)CommandTypeEnum.adCmdFile) != 0 || (connection == null && File.Exists(source)))
			{
				LoadXml(source);
				CursorType = CursorTypeEnum.adOpenStatic;
			}
			else if (connection == null)
				throw new COMException("The connection cannot be used to perform this operation. It is either closed or invalid in this context.", unchecked((int)0x800A0E7D));
			else
				Execute(connection.Database, source);
			_forwardOnly = CursorType == CursorTypeEnum.adOpenForwardOnly || CursorType == CursorTypeEnum.adOpenUnspecified;
		}

		/// <summary>
		/// ADO also accepts a Stream as Destination and supports the ADTG format, which is its
		/// default. This stub writes XML only, to a file path, and throws NotCapable for any other
		/// format.
		/// </summary>
		public void Save(object Destination, PersistFormatEnum PersistFormat)
		{
			CheckOpen();
			string file = Convert.ToString(Destination, CultureInfo.InvariantCulture);
			if (PersistFormat != PersistFormatEnum.adPersistXML)
				throw Errors.NotCapable();
			if (File.Exists(file))
				throw new COMException("File already exists.", unchecked((int)0x80030050));
			WriteXml(file);
		}

		internal void Load(string[] names, DataTypeEnum[] types, List<object[]> rows)
		{
			Names = names;
			Types = types;
			Rows = rows;
			_position = 0;
			_fields = new Fields(this);
		}

		internal object Value(int column)
		{
			CheckOpen();
			if (_position < 0 || _position >= Rows.Count)
				throw Errors.NoCurrentRecord();
			return Rows[_position][column];
		}

		private void CheckOpen()
		{
			if (Rows == null)
				throw Errors.ObjectClosed();
		}

		#region SQL
		/// <summary>
		/// Only a TOP n that directly follows the statement's first SELECT (or its DISTINCT or ALL)
		/// becomes LIMIT n. A TOP inside a subquery reaches SQLite as written.
		/// </summary>
		private static readonly Regex TopClause = new Regex(@"^\s*SELECT\s+((?:DISTINCT|ALL)\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);

		/// <summary>Rewrites Jet SQL for SQLite: SELECT TOP n becomes LIMIT n, #date# a quoted date.</summary>
		internal static string TranslateJetSql(string sql)
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				char close = c == '\'' ? '\'' : c == '"' ? '"' : c == '[' ? ']' : c == '#' ? '#' : '\0';
				int end = close == '\0' ? -1 : sql.IndexOf(close, i + 1);
				if (end < 0)
				{
					text.Append(c);
					continue;
				}
				DateTime date;
				string inner = sql.Substring(i + 1, end - i - 1);
				if (c == '#' && (DateTime.TryParse(inner, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || DateTime.TryParse(inner, out date)))
					text.Append("'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'");
				else if (c == '#')
				{
					text.Append(c);
					continue;
				}
				else
					text.Append(sql, i, end - i + 1);
				i = end;
			}
			string result = text.ToString();
			Match top = TopClause.Match(result);
			if (top.Success)
				result = "SELECT " + top.Groups[1].Value + result.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
			return result;
		}

		private void Execute(SqliteConnection database, string sql)
		{
			try
			{
				using (SqliteCommand command = database.CreateCommand())
				{
					command.CommandText = TranslateJetSql(sql);
					using (SqliteDataReader reader = command.ExecuteReader())
					{
						string[] names = new string[reader.FieldCount];
						DataTypeEnum[] types = new DataTypeEnum[reader.FieldCount];
						List<object[]> rows = new List<object[]>();
						for (int i = 0; i < names.Length; i++)
						{
							names[i] = reader.GetName(i);
							types[i] = TypeMap.FromDeclared(reader.GetDataTypeName(i), false);
						}
						while (reader.Read())
						{
							object[] row = new object[names.Length];
							for (int i = 0; i < row.Length; i++)
								row[i] = reader.IsDBNull(i) ? DBNull.Value : TypeMap.Coerce(reader.GetValue(i), types[i]);
							rows.Add(row);
						}
						// Columns without a declared type (expressions) take the type of their values.
						for (int i = 0; i < types.Length; i++)
							if (types[i] == DataTypeEnum.adVariant)
								foreach (object[] row in rows)
									if (row[i] != DBNull.Value)
									{
										types[i] = TypeMap.FromValue(row[i]);
										break;
									}
						Load(names, types, rows);
					}
				}
			}
			catch (SqliteException e)
			{
				throw Errors.Provider(e);
			}
		}
		#endregion

		#region Persisted XML
		private const string SchemaNs = "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882";
		private const string DataTypeNs = "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882";
		private const string RowsetNs = "urn:schemas-microsoft-com:rowset";
		private const string RowNs = "#RowsetSchema";

		private void WriteXml(string file)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter w = XmlWriter.Create(file, settings))
			{
				w.WriteStartElement("xml");
				w.WriteAttributeString("xmlns", "s", null, SchemaNs);
				w.WriteAttributeString("xmlns", "dt", null, DataTypeNs);
				w.WriteAttributeString("xmlns", "rs", null, RowsetNs);
				w.WriteAttributeString("xmlns", "z", null, RowNs);
				w.WriteStartElement("s", "Schema", SchemaNs);
				w.WriteAttributeString("id", "RowsetSchema");
				w.WriteStartElement("s", "ElementType", SchemaNs);
				w.WriteAttributeString("name", "row");
				w.WriteAttributeString("content", "eltOnly");
				for (int i = 0; i < Names.Length; i++)
				{
					string dbtype;
					w.WriteStartElement("s", "AttributeType", SchemaNs);
					w.WriteAttributeString("name", "c" + i.ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("name", RowsetNs, Names[i]);
					w.WriteAttributeString("number", RowsetNs, (i + 1).ToString(CultureInfo.InvariantCulture));
					w.WriteAttributeString("nullable", RowsetNs, "true");
					w.WriteStartElement("s", "datatype", SchemaNs);
					w.WriteAttributeString("type", DataTypeNs, TypeMap.ToXml(Types[i], out dbtype));
					if (dbtype != null)
						w.WriteAttributeString("dbtype", RowsetNs, dbtype);
					if (Types[i] == DataTypeEnum.adLongVarWChar || Types[i] == DataTypeEnum.adLongVarChar || Types[i] == DataTypeEnum.adLongVarBinary)
						w.WriteAttributeString("long", RowsetNs, "true");
					w.WriteEndElement();
					w.WriteEndElement();
				}
				w.WriteStartElement("s", "extends", SchemaNs);
				w.WriteAttributeString("type", "rs:rowbase");
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteEndElement();
				w.WriteStartElement("rs", "data", RowsetNs);
				foreach (object[] row in Rows)
				{
					w.WriteStartElement("z", "row", RowNs);
					for (int i = 0; i < row.Length; i++)
						if (row[i] != DBNull.Value && row[i] != null)
							w.WriteAttributeString("c" + i.ToString(CultureInfo.InvariantCulture), TypeMap.ValueToXml(row[i]));
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
		}

		private void LoadXml(string file)
		{
			XmlDocument document = new XmlDocument();
			try
			{
				document.Load(file);
			}
			catch (Exception e)
			{
				if (e is IOException || e is UnauthorizedAccessException)
					throw new COMException(string.Format("Could not open file '{0}'. {1}", file, e.Message), unchecked((int)0x80030002));
				throw new COMException("Recordset cannot be created. Source XML is incomplete or invalid.", unchecked((int)0x80004005));
			}
			XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
			ns.AddNamespace("s", SchemaNs);
			ns.AddNamespace("dt", DataTypeNs);
			ns.AddNamespace("rs", RowsetNs);
			ns.AddNamespace("z", RowNs);
			XmlNodeList attributes = document.SelectNodes("//s:Schema/s:ElementType/s:AttributeType", ns);
			if (attributes.Count == 0)
				throw new COMException("Recordset cannot be created. Source XML is incomplete or invalid.", unchecked((int)0x80004005));
			string[] names = new string[attributes.Count];
			string[] keys = new string[attributes.Count];
			DataTypeEnum[] types = new DataTypeEnum[attributes.Count];
			for (int i = 0; i < names.Length; i++)
			{
				XmlElement attribute = (XmlElement)attributes[i];
				XmlElement datatype = (XmlElement)attribute.SelectSingleNode("s:datatype", ns);
				keys[i] = attribute.GetAttribute("name");
				names[i] = attribute.HasAttribute("name", RowsetNs) ? attribute.GetAttribute("name", RowsetNs) : keys[i];
				types[i] = datatype == null ? DataTypeEnum.adVarWChar
					: TypeMap.FromXml(datatype.GetAttribute("type", DataTypeNs), datatype.GetAttribute("dbtype", RowsetNs), datatype.GetAttribute("long", RowsetNs));
			}
			List<object[]> rows = new List<object[]>();
			foreach (XmlElement element in document.SelectNodes("//rs:data//z:row", ns))
			{
				object[] row = new object[names.Length];
				for (int i = 0; i < row.Length; i++)
					row[i] = element.HasAttribute(keys[i]) ? TypeMap.ValueFromXml(element.GetAttribute(keys[i]), types[i]) : DBNull.Value;
				rows.Add(row);
			}
			Load(names, types, rows);
		}
		#endregion
	}

	public class RecordsetClass : Recordset
	{
	}

	public class Fields : IEnumerable
	{
		private readonly Recordset _recordset;
		private readonly Field[] _fields;

		internal Fields(Recordset recordset)
		{
			_recordset = recordset;
			_fields = new Field[recordset.Names.Length];
			for (int i = 0; i < _fields.Length; i++)
				_fields[i] = new Field(recordset, i);
		}

		public int Count { get { return _fields.Length; } }

		/// <summary>A field by its ordinal or by its name (case-insensitive).</summary>
		public Field this[object Index]
		{
			get
			{
				if (Index is string)
				{
					foreach (Field field in _fields)
						if (string.Equals(field.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
							return field;
				}
				else if (Index is IConvertible)
				{
					int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
					if (i >= 0 && i < _fields.Length)
						return _fields[i];
				}
				throw Errors.ItemNotFound();
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _fields.GetEnumerator();
		}
	}

	/// <summary>
	/// Unlike ADO's Field, this one is read-only: Value has no setter. Properties such as
	/// DefinedSize, ActualSize, Precision and NumericScale are also absent.
	/// </summary>
	public class Field
	{
		private readonly Recordset _recordset;
		private readonly int _index;

		internal Field(Recordset recordset, int index)
		{
			_recordset = recordset;
			_index = index;
		}

		public string Name { get { return _recordset.Names[_index]; } }
		public DataTypeEnum Type { get { return _recordset.Types[_index]; } }

		/// <summary>The value in the current row; SQL NULL is DBNull.Value.</summary>
		public object Value { get { return _recordset.Value(_index); } }
	}

	/// <summary>Maps SQLite declared types, .NET values and persisted-XML types to ADO types.</summary>
	internal static class TypeMap
	{
		internal static DataTypeEnum FromDeclared(string declared, bool schema)
		{
			string t = (declared ?? string.Empty).ToUpperInvariant();
			int paren = t.IndexOf('(');
			bool sized = paren >= 0;
			if (t.Trim().Length == 0)
				return DataTypeEnum.adVariant;
			if (t.Contains("CHAR") || t.Contains("TEXT") || t.Contains("CLOB") || t.Contains("MEMO") || t.Contains("STRING"))
			{
				if (t.Contains("MEMO") || t.Contains("CLOB") || t.Contains("LONG") || (t.Contains("TEXT") && !sized))
					return DataTypeEnum.adLongVarWChar;
				return schema ? DataTypeEnum.adWChar : DataTypeEnum.adVarWChar;
			}
			if (t.Contains("BIGINT") || t.Contains("INT8"))
				return DataTypeEnum.adBigInt;
			if (t.Contains("SMALLINT") || t.Contains("INT2") || t.Contains("SHORT"))
				return DataTypeEnum.adSmallInt;
			if (t.Contains("TINYINT") || t.Contains("BYTE"))
				return DataTypeEnum.adUnsignedTinyInt;
			if (t.Contains("INT") || t.Contains("LONG") || t.Contains("COUNTER") || t.Contains("AUTOINCREMENT"))
				return DataTypeEnum.adInteger;
			if (t.Contains("BOOL") || t.Contains("BIT") || t.Contains("YESNO") || t.Contains("LOGICAL"))
				return DataTypeEnum.adBoolean;
			if (t.Contains("CURRENCY") || t.Contains("MONEY"))
				return DataTypeEnum.adCurrency;
			if (t.Contains("DEC") || t.Contains("NUMERIC"))
				return DataTypeEnum.adNumeric;
			if (t.Contains("SINGLE"))
				return DataTypeEnum.adSingle;
			if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB"))
				return DataTypeEnum.adDouble;
			if (t.Contains("DATE") || t.Contains("TIME"))
				return DataTypeEnum.adDate;
			if (t.Contains("GUID") || t.Contains("UNIQUEIDENTIFIER"))
				return DataTypeEnum.adGUID;
			if (t.Contains("BLOB") || t.Contains("BINARY") || t.Contains("IMAGE") || t.Contains("OLE"))
				return sized ? DataTypeEnum.adVarBinary : DataTypeEnum.adLongVarBinary;
			// SQLite gives any other declared type numeric affinity.
			return DataTypeEnum.adNumeric;
		}

		internal static DataTypeEnum FromValue(object value)
		{
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Int16: return DataTypeEnum.adSmallInt;
				case TypeCode.Int32: return DataTypeEnum.adInteger;
				case TypeCode.Int64: return DataTypeEnum.adBigInt;
				case TypeCode.Byte: return DataTypeEnum.adUnsignedTinyInt;
				case TypeCode.Single: return DataTypeEnum.adSingle;
				case TypeCode.Double: return DataTypeEnum.adDouble;
				case TypeCode.Decimal: return DataTypeEnum.adNumeric;
				case TypeCode.Boolean: return DataTypeEnum.adBoolean;
				case TypeCode.DateTime: return DataTypeEnum.adDate;
				case TypeCode.String: return DataTypeEnum.adVarWChar;
			}
			if (value is Guid)
				return DataTypeEnum.adGUID;
			return value is byte[] ? DataTypeEnum.adLongVarBinary : DataTypeEnum.adVariant;
		}

		/// <summary>The .NET type ADO hands out for a field of the given type.</summary>
		internal static Type ClrType(DataTypeEnum type)
		{
			switch (type)
			{
				case DataTypeEnum.adSmallInt: return typeof(short);
				case DataTypeEnum.adInteger: return typeof(int);
				case DataTypeEnum.adBigInt: return typeof(long);
				case DataTypeEnum.adTinyInt: return typeof(sbyte);
				case DataTypeEnum.adUnsignedTinyInt: return typeof(byte);
				case DataTypeEnum.adUnsignedSmallInt: return typeof(ushort);
				case DataTypeEnum.adUnsignedInt: return typeof(uint);
				case DataTypeEnum.adUnsignedBigInt: return typeof(ulong);
				case DataTypeEnum.adSingle: return typeof(float);
				case DataTypeEnum.adDouble: return typeof(double);
				case DataTypeEnum.adCurrency:
				case DataTypeEnum.adDecimal:
				case DataTypeEnum.adNumeric:
				case DataTypeEnum.adVarNumeric: return typeof(decimal);
				case DataTypeEnum.adBoolean: return typeof(bool);
				case DataTypeEnum.adDate:
				case DataTypeEnum.adDBDate:
				case DataTypeEnum.adDBTime:
				case DataTypeEnum.adDBTimeStamp: return typeof(DateTime);
				case DataTypeEnum.adGUID: return typeof(Guid);
				case DataTypeEnum.adBinary:
				case DataTypeEnum.adVarBinary:
				case DataTypeEnum.adLongVarBinary: return typeof(byte[]);
				case DataTypeEnum.adVariant: return typeof(object);
			}
			return typeof(string);
		}

		/// <summary>Converts a value read from SQLite to the field's type where that loses nothing.</summary>
		internal static object Coerce(object value, DataTypeEnum type)
		{
			Type clr = ClrType(type);
			if (clr == typeof(object) || clr.IsInstanceOfType(value) || value is byte[])
				return value;
			try
			{
				if (clr == typeof(Guid))
					return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
				object converted = Convert.ChangeType(value, clr, CultureInfo.InvariantCulture);
				if (value is string)
					return clr == typeof(DateTime) || Convert.ToString(converted, CultureInfo.InvariantCulture) == (string)value ? converted : value;
				return value.Equals(Convert.ChangeType(converted, value.GetType(), CultureInfo.InvariantCulture)) ? converted : value;
			}
			catch (Exception e)
			{
				if (e is FormatException || e is InvalidCastException || e is OverflowException)
					return value;
				throw;
			}
		}

		internal static string ToXml(DataTypeEnum type, out string dbtype)
		{
			dbtype = null;
			switch (type)
			{
				case DataTypeEnum.adSmallInt: return "i2";
				case DataTypeEnum.adInteger: return "int";
				case DataTypeEnum.adBigInt: return "i8";
				case DataTypeEnum.adTinyInt: return "i1";
				case DataTypeEnum.adUnsignedTinyInt: return "ui1";
				case DataTypeEnum.adUnsignedSmallInt: return "ui2";
				case DataTypeEnum.adUnsignedInt: return "ui4";
				case DataTypeEnum.adUnsignedBigInt: return "ui8";
				case DataTypeEnum.adSingle: return "r4";
				case DataTypeEnum.adDouble: return "float";
				case DataTypeEnum.adCurrency: dbtype = "currency"; return "number";
				case DataTypeEnum.adDecimal:
				case DataTypeEnum.adNumeric:
				case DataTypeEnum.adVarNumeric: dbtype = "numeric"; return "number";
				case DataTypeEnum.adBoolean: return "boolean";
				case DataTypeEnum.adDate: dbtype = "variantdate"; return "dateTime";
				case DataTypeEnum.adDBTimeStamp: dbtype = "timestamp"; return "dateTime";
				case DataTypeEnum.adDBDate: return "date";
				case DataTypeEnum.adDBTime: return "time";
				case DataTypeEnum.adGUID: return "uuid";
				case DataTypeEnum.adBinary:
				case DataTypeEnum.adVarBinary:
				case DataTypeEnum.adLongVarBinary: return "bin.hex";
				case DataTypeEnum.adChar:
				case DataTypeEnum.adVarChar:
				case DataTypeEnum.adLongVarChar: dbtype = "str"; return "string";
			}
			return "string";
		}

		internal static DataTypeEnum FromXml(string type, string dbtype, string isLong)
		{
			bool longType = isLong == "true";
			switch (type)
			{
				case "i2": return DataTypeEnum.adSmallInt;
				case "int":
				case "i4": return DataTypeEnum.adInteger;
				case "i8": return DataTypeEnum.adBigInt;
				case "i1": return DataTypeEnum.adTinyInt;
				case "ui1": return DataTypeEnum.adUnsignedTinyInt;
				case "ui2": return DataTypeEnum.adUnsignedSmallInt;
				case "ui4": return DataTypeEnum.adUnsignedInt;
				case "ui8": return DataTypeEnum.adUnsignedBigInt;
				case "r4": return DataTypeEnum.adSingle;
				case "float":
				case "r8": return DataTypeEnum.adDouble;
				case "number": return dbtype == "currency" ? DataTypeEnum.adCurrency : dbtype == "decimal" ? DataTypeEnum.adDecimal : DataTypeEnum.adNumeric;
				case "boolean": return DataTypeEnum.adBoolean;
				case "dateTime":
				case "dateTime.tz": return dbtype == "timestamp" ? DataTypeEnum.adDBTimeStamp : DataTypeEnum.adDate;
				case "date": return DataTypeEnum.adDBDate;
				case "time": return DataTypeEnum.adDBTime;
				case "uuid": return DataTypeEnum.adGUID;
				case "bin.hex":
				case "bin.base64": return longType ? DataTypeEnum.adLongVarBinary : DataTypeEnum.adVarBinary;
			}
			if (dbtype == "str")
				return longType ? DataTypeEnum.adLongVarChar : DataTypeEnum.adVarChar;
			return longType ? DataTypeEnum.adLongVarWChar : DataTypeEnum.adVarWChar;
		}

		internal static string ValueToXml(object value)
		{
			if (value is DateTime)
				return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
			if (value is bool)
				return (bool)value ? "True" : "False";
			if (value is byte[])
			{
				StringBuilder hex = new StringBuilder();
				foreach (byte b in (byte[])value)
					hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
				return hex.ToString();
			}
			if (value is Guid)
				return ((Guid)value).ToString("B").ToUpperInvariant();
			if (value is double)
				return ((double)value).ToString("R", CultureInfo.InvariantCulture);
			if (value is float)
				return ((float)value).ToString("R", CultureInfo.InvariantCulture);
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		internal static object ValueFromXml(string text, DataTypeEnum type)
		{
			Type clr = ClrType(type);
			if (clr == typeof(string) || clr == typeof(object))
				return text;
			if (clr == typeof(byte[]))
			{
				byte[] bytes = new byte[text.Length / 2];
				for (int i = 0; i < bytes.Length; i++)
					bytes[i] = byte.Parse(text.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				return bytes;
			}
			if (clr == typeof(Guid))
				return new Guid(text);
			if (clr == typeof(bool))
				return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
			if (clr == typeof(DateTime))
				return DateTime.Parse(text, CultureInfo.InvariantCulture);
			return Convert.ChangeType(text, clr, CultureInfo.InvariantCulture);
		}
	}
}
