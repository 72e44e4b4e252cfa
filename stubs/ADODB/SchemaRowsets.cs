// Stands in for the ADO (ActiveX Data Objects) COM library: the OLE DB schema rowsets that
// Connection.OpenSchema answers (column names and restriction order as OLE DB defines them),
// computed from the SQLite catalogue: sqlite_master and the table_info, foreign_key_list,
// index_list and index_info pragmas. Catalog and schema are null, as for an Access file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Mono.Data.Sqlite;

namespace ADODB
{
	internal static class SchemaRowsets
	{
		private const string PrimaryKeyName = "PrimaryKey";

		/// <summary>A schema rowset under construction: columns, rows and the restricted columns.</summary>
		private sealed class Rowset
		{
			private readonly string[] _names;
			private readonly DataTypeEnum[] _types;
			private readonly int[] _restricted;
			internal readonly List<object[]> Rows = new List<object[]>();

			internal Rowset(string columns, params int[] restricted)
			{
				_names = columns.Split(' ');
				_types = new DataTypeEnum[_names.Length];
				for (int i = 0; i < _names.Length; i++)
				{
					string[] part = _names[i].Split(':');
					_names[i] = part[0];
					// Every integer column here is adInteger and every text column is adWChar. OLE
					// DB declares several of them unsigned, for example DATA_TYPE as a two-byte
					// unsigned integer.
					_types[i] = part.Length == 1 ? DataTypeEnum.adWChar : part[1] == "b" ? DataTypeEnum.adBoolean : DataTypeEnum.adInteger;
				}
				_restricted = restricted;
			}

			internal void Add(params object[] values)
			{
				for (int i = 0; i < values.Length; i++)
					if (values[i] == null)
						values[i] = DBNull.Value;
				Rows.Add(values);
			}

			/// <summary>Keeps the rows that meet the restrictions; null restricts nothing, "" matches null.</summary>
			internal Recordset ToRecordset(object[] restrictions)
			{
				List<object[]> rows = new List<object[]>();
				foreach (object[] row in Rows)
				{
					bool keep = true;
					for (int i = 0; restrictions != null && i < restrictions.Length && i < _restricted.Length && keep; i++)
					{
						object wanted = restrictions[i];
						if (wanted == null || wanted == DBNull.Value || wanted == Missing.Value)
							continue;
						string actual = Convert.ToString(row[_restricted[i]], CultureInfo.InvariantCulture);
						keep = string.Equals(actual, Convert.ToString(wanted, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
					}
					if (keep)
						rows.Add(row);
				}
				Recordset recordset = new RecordsetClass();
				recordset.Load(_names, _types, rows);
				return recordset;
			}
		}

		internal static Recordset Open(Connection connection, SchemaEnum schema, object[] restrictions)
		{
			SqliteConnection db = connection.Database;
			Rowset rowset;
			try
			{
				switch (schema)
				{
					case SchemaEnum.adSchemaTables: rowset = Tables(db); break;
					case SchemaEnum.adSchemaColumns: rowset = Columns(db); break;
					case SchemaEnum.adSchemaPrimaryKeys: rowset = PrimaryKeys(db); break;
					case SchemaEnum.adSchemaForeignKeys: rowset = ForeignKeys(db); break;
					case SchemaEnum.adSchemaIndexes: rowset = Indexes(db); break;
					case SchemaEnum.adSchemaCheckConstraints: rowset = CheckConstraints(db); break;
					case SchemaEnum.adSchemaTableConstraints: rowset = TableConstraints(db); break;
					// Any other schema throws NotCapable. ADO over the Jet OLE DB provider also
					// answers others, such as adSchemaViews and adSchemaProcedures.
					default: throw Errors.NotCapable();
				}
			}
			catch (SqliteException e)
			{
				throw Errors.Provider(e);
			}
			return rowset.ToRecordset(restrictions);
		}

		private static List<object[]> Query(SqliteConnection db, string sql)
		{
			List<object[]> rows = new List<object[]>();
			using (SqliteCommand command = db.CreateCommand())
			{
				command.CommandText = sql;
				using (SqliteDataReader reader = command.ExecuteReader())
					while (reader.Read())
					{
						object[] row = new object[reader.FieldCount];
						reader.GetValues(row);
						rows.Add(row);
					}
			}
			return rows;
		}

		private static List<object[]> Pragma(SqliteConnection db, string pragma, string name)
		{
			return Query(db, string.Format("PRAGMA {0}(\"{1}\")", pragma, name.Replace("\"", "\"\"")));
		}

		private static int Int(object value)
		{
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		private static string Text(object value)
		{
			return value == DBNull.Value ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Tables (type "table") or views and tables, with their CREATE statements.</summary>
		private static List<object[]> Objects(SqliteConnection db, bool withViews)
		{
			return Query(db, "SELECT name, type, sql FROM sqlite_master WHERE type = 'table'" + (withViews ? " OR type = 'view'" : string.Empty) + " ORDER BY name");
		}

		private static string RealName(SqliteConnection db, string name)
		{
			foreach (object[] table in Objects(db, false))
				if (string.Equals((string)table[0], name, StringComparison.OrdinalIgnoreCase))
					return (string)table[0];
			return name;
		}

		private static Rowset Tables(SqliteConnection db)
		{
			// OLE DB's TABLES rowset also has the columns TABLE_GUID, TABLE_PROPID, DATE_CREATED
			// and DATE_MODIFIED, which this stub leaves out.
			Rowset rowset = new Rowset("TABLE_CATALOG TABLE_SCHEMA TABLE_NAME TABLE_TYPE DESCRIPTION", 0, 1, 2, 3);
			foreach (object[] o in Objects(db, true))
			{
				string name = (string)o[0];
				string type = (string)o[1] == "view" ? "VIEW" : name.StartsWith("sqlite_", StringComparison.OrdinalIgnoreCase) ? "SYSTEM TABLE" : "TABLE";
				rowset.Add(null, null, name, type, null);
			}
			rowset.Rows.Sort((a, b) => string.CompareOrdinal((string)a[3] + "." + a[2], (string)b[3] + "." + b[2]));
			return rowset;
		}

		private static Rowset Columns(SqliteConnection db)
		{
			// This is only part of OLE DB's COLUMNS rowset. COLUMN_FLAGS, COLUMN_GUID,
			// CHARACTER_OCTET_LENGTH, DATETIME_PRECISION and the character-set, collation and
			// domain columns are absent.
			Rowset rowset = new Rowset("TABLE_CATALOG TABLE_SCHEMA TABLE_NAME COLUMN_NAME ORDINAL_POSITION:i COLUMN_HASDEFAULT:b COLUMN_DEFAULT IS_NULLABLE:b DATA_TYPE:i CHARACTER_MAXIMUM_LENGTH:i NUMERIC_PRECISION:i NUMERIC_SCALE:i DESCRIPTION", 0, 1, 2, 3);
			foreach (object[] o in Objects(db, true))
				foreach (object[] c in Pragma(db, "table_info", (string)o[0]))
				{
					// table_info: cid, name, type, notnull, dflt_value, pk
					string declared = Text(c[2]) ?? string.Empty;
					DataTypeEnum type = TypeMap.FromDeclared(declared, true);
					int[] size = Size(declared);
					object length = null, precision = null, scale = null;
					switch (type)
					{
						case DataTypeEnum.adWChar:
						case DataTypeEnum.adVarBinary:
							length = size.Length > 0 ? (object)size[0] : null;
							break;
						case DataTypeEnum.adLongVarWChar:
						case DataTypeEnum.adLongVarBinary:
							length = 536870910;
							break;
						case DataTypeEnum.adUnsignedTinyInt: precision = 3; break;
						case DataTypeEnum.adSmallInt: precision = 5; break;
						case DataTypeEnum.adInteger: precision = 10; break;
						case DataTypeEnum.adBigInt: precision = 19; break;
						case DataTypeEnum.adSingle: precision = 7; break;
						case DataTypeEnum.adDouble: precision = 15; break;
						case DataTypeEnum.adCurrency: precision = 19; scale = 4; break;
						case DataTypeEnum.adNumeric:
							precision = size.Length > 0 ? size[0] : 18;
							scale = size.Length > 1 ? size[1] : 0;
							break;
					}
					bool nullable = Int(c[3]) == 0 && Int(c[5]) == 0;
					rowset.Add(null, null, o[0], c[1], Int(c[0]) + 1, c[4] != DBNull.Value, Text(c[4]), nullable, (int)type, length, precision, scale, null);
				}
			return rowset;
		}

		/// <summary>The numbers in a declared type's parentheses, e.g. 10 and 2 for DECIMAL(10,2).</summary>
		private static int[] Size(string declared)
		{
			int open = declared.IndexOf('('), close = declared.IndexOf(')');
			if (open < 0 || close < open)
				return new int[0];
			List<int> numbers = new List<int>();
			foreach (string part in declared.Substring(open + 1, close - open - 1).Split(','))
			{
				int n;
				if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
					numbers.Add(n);
			}
			return numbers.ToArray();
		}

		/// <summary>The primary key columns of a table in key order.</summary>
		private static List<string> KeyColumns(SqliteConnection db, string table)
		{
			SortedList<int, string> key = new SortedList<int, string>();
			foreach (object[] c in Pragma(db, "table_info", table))
				if (Int(c[5]) > 0)
					key.Add(Int(c[5]), (string)c[1]);
			return new List<string>(key.Values);
		}

		private static Rowset PrimaryKeys(SqliteConnection db)
		{
			Rowset rowset = new Rowset("TABLE_CATALOG TABLE_SCHEMA TABLE_NAME COLUMN_NAME ORDINAL:i PK_NAME", 0, 1, 2);
			foreach (object[] o in Objects(db, false))
			{
				List<string> key = KeyColumns(db, (string)o[0]);
				for (int i = 0; i < key.Count; i++)
					rowset.Add(null, null, o[0], key[i], i + 1, PrimaryKeyName);
			}
			return rowset;
		}

		private static string Rule(object rule)
		{
			string text = (Text(rule) ?? string.Empty).ToUpperInvariant();
			return text == "CASCADE" || text == "SET NULL" || text == "SET DEFAULT" ? text : "NO ACTION";
		}

		private static Rowset ForeignKeys(SqliteConnection db)
		{
			Rowset rowset = new Rowset("PK_TABLE_CATALOG PK_TABLE_SCHEMA PK_TABLE_NAME PK_COLUMN_NAME FK_TABLE_CATALOG FK_TABLE_SCHEMA FK_TABLE_NAME FK_COLUMN_NAME ORDINAL:i UPDATE_RULE DELETE_RULE PK_NAME FK_NAME", 0, 1, 2, 4, 5, 6);
			foreach (ForeignKey fk in ForeignKeyList(db))
				for (int i = 0; i < fk.Columns.Count; i++)
					rowset.Add(null, null, fk.PkTable, fk.PkColumns[i], null, null, fk.FkTable, fk.Columns[i], i + 1, fk.UpdateRule, fk.DeleteRule, PrimaryKeyName, fk.Name);
			return rowset;
		}

		private sealed class ForeignKey
		{
			internal string Name, PkTable, FkTable, UpdateRule, DeleteRule;
			internal List<string> Columns = new List<string>(), PkColumns = new List<string>();
		}

		/// <summary>
		/// Every foreign key of every table. SQLite keeps no names for them, so each is named as a
		/// relationship is in an Access file: the referenced table's name followed by the
		/// referencing table's.
		/// </summary>
		private static List<ForeignKey> ForeignKeyList(SqliteConnection db)
		{
			List<ForeignKey> keys = new List<ForeignKey>();
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (object[] o in Objects(db, false))
			{
				Dictionary<int, ForeignKey> byId = new Dictionary<int, ForeignKey>();
				// foreign_key_list: id, seq, table, from, to, on_update, on_delete, match
				List<object[]> list = Pragma(db, "foreign_key_list", (string)o[0]);
				list.Sort((a, b) => Int(a[0]) != Int(b[0]) ? Int(b[0]) - Int(a[0]) : Int(a[1]) - Int(b[1]));
				foreach (object[] f in list)
				{
					ForeignKey fk;
					if (!byId.TryGetValue(Int(f[0]), out fk))
					{
						fk = new ForeignKey();
						fk.FkTable = (string)o[0];
						fk.PkTable = RealName(db, (string)f[2]);
						fk.UpdateRule = Rule(f[5]);
						fk.DeleteRule = Rule(f[6]);
						string name = fk.PkTable + fk.FkTable;
						for (int n = 1; names.Contains(name); n++)
							name = fk.PkTable + fk.FkTable + n.ToString(CultureInfo.InvariantCulture);
						names.Add(name);
						fk.Name = name;
						byId.Add(Int(f[0]), fk);
						keys.Add(fk);
					}
					fk.Columns.Add((string)f[3]);
					// Without a column list the key references the other table's primary key.
					if (f[4] != DBNull.Value)
						fk.PkColumns.Add((string)f[4]);
					else
					{
						List<string> key = KeyColumns(db, fk.PkTable);
						fk.PkColumns.Add(Int(f[1]) < key.Count ? key[Int(f[1])] : (string)f[3]);
					}
				}
			}
			return keys;
		}

		private static Rowset Indexes(SqliteConnection db)
		{
			// Every index column is reported with TYPE 1 (B-tree) and COLLATION 1 (ascending),
			// because index_info gives no sort direction. OLE DB uses 2 for a descending column.
			// OLE DB's NULLS, CARDINALITY, PAGES and FILTER_CONDITION columns are left out.
			Rowset rowset = new Rowset("TABLE_CATALOG TABLE_SCHEMA TABLE_NAME INDEX_CATALOG INDEX_SCHEMA INDEX_NAME PRIMARY_KEY:b UNIQUE:b CLUSTERED:b TYPE:i ORDINAL_POSITION:i COLUMN_NAME COLLATION:i", 0, 1, 5, 9, 2);
			foreach (object[] o in Objects(db, false))
			{
				string table = (string)o[0];
				List<string> key = KeyColumns(db, table);
				bool keyIndexed = false;
				// index_list: seq, name, unique, origin ("c" created, "u" unique, "pk"), partial
				foreach (object[] index in Pragma(db, "index_list", table))
				{
					bool primary = index.Length > 3 && Text(index[3]) == "pk";
					keyIndexed |= primary;
					string name = IndexName(db, index);
					foreach (object[] c in Pragma(db, "index_info", (string)index[1]))
						rowset.Add(null, null, table, null, null, name, primary, Int(index[2]) != 0, false, 1, Int(c[0]) + 1, c[2], 1);
				}
				// An INTEGER PRIMARY KEY is the rowid itself and has no index of its own.
				if (!keyIndexed)
					for (int i = 0; i < key.Count; i++)
						rowset.Add(null, null, table, null, null, PrimaryKeyName, true, true, false, 1, i + 1, key[i], 1);
			}
			return rowset;
		}

		/// <summary>
		/// An index's name as an Access file would give it: the primary key's is "PrimaryKey", and
		/// one SQLite made for a UNIQUE constraint is named after its columns.
		/// </summary>
		private static string IndexName(SqliteConnection db, object[] index)
		{
			string name = (string)index[1];
			if (index.Length > 3 && Text(index[3]) == "pk")
				return PrimaryKeyName;
			if (!name.StartsWith("sqlite_autoindex_", StringComparison.Ordinal))
				return name;
			List<string> columns = new List<string>();
			foreach (object[] c in Pragma(db, "index_info", name))
				columns.Add((string)c[2]);
			return string.Join("_", columns.ToArray());
		}

		private static Rowset CheckConstraints(SqliteConnection db)
		{
			Rowset rowset = new Rowset("CONSTRAINT_CATALOG CONSTRAINT_SCHEMA CONSTRAINT_NAME CHECK_CLAUSE DESCRIPTION", 0, 1, 2);
			foreach (object[] o in Objects(db, false))
				foreach (KeyValuePair<string, string> check in Checks((string)o[0], Text(o[2])))
					rowset.Add(null, null, check.Key, check.Value, null);
			return rowset;
		}

		private static Rowset TableConstraints(SqliteConnection db)
		{
			Rowset rowset = new Rowset("CONSTRAINT_CATALOG CONSTRAINT_SCHEMA CONSTRAINT_NAME TABLE_CATALOG TABLE_SCHEMA TABLE_NAME CONSTRAINT_TYPE IS_DEFERRABLE:b INITIALLY_DEFERRED:b DESCRIPTION", 0, 1, 2, 3, 4, 5, 6);
			List<ForeignKey> foreignKeys = ForeignKeyList(db);
			foreach (object[] o in Objects(db, false))
			{
				string table = (string)o[0];
				if (KeyColumns(db, table).Count > 0)
					rowset.Add(null, null, PrimaryKeyName, null, null, table, "PRIMARY KEY", false, false, null);
				foreach (object[] index in Pragma(db, "index_list", table))
					if (index.Length > 3 && Text(index[3]) == "u")
						rowset.Add(null, null, IndexName(db, index), null, null, table, "UNIQUE", false, false, null);
				foreach (ForeignKey fk in foreignKeys)
					if (fk.FkTable == table)
						rowset.Add(null, null, fk.Name, null, null, table, "FOREIGN KEY", false, false, null);
				foreach (KeyValuePair<string, string> check in Checks(table, Text(o[2])))
					rowset.Add(null, null, check.Key, null, null, table, "CHECK", false, false, null);
			}
			return rowset;
		}

		/// <summary>
		/// The CHECK clauses in a CREATE TABLE statement, named as an Access file names validation
		/// rules: "[table].[column].ValidationRule" for a column's, "[table].ValidationRule" for the
		/// table's.
		/// </summary>
		private static List<KeyValuePair<string, string>> Checks(string table, string sql)
		{
			List<KeyValuePair<string, string>> checks = new List<KeyValuePair<string, string>>();
			int open = sql == null ? -1 : sql.IndexOf('(');
			if (open < 0)
				return checks;
			foreach (string definition in SplitTopLevel(sql.Substring(open + 1, sql.LastIndexOf(')') - open - 1)))
			{
				string first = FirstWord(definition);
				string upper = first.ToUpperInvariant();
				bool tableLevel = upper == "CONSTRAINT" || upper == "CHECK" || upper == "PRIMARY" || upper == "UNIQUE" || upper == "FOREIGN";
				foreach (string clause in CheckClauses(definition))
				{
					string name = tableLevel ? string.Format("[{0}].ValidationRule", table) : string.Format("[{0}].[{1}].ValidationRule", table, first);
					string unique = name;
					for (int n = 2; checks.Exists(c => c.Key == unique); n++)
						unique = name + n.ToString(CultureInfo.InvariantCulture);
					checks.Add(new KeyValuePair<string, string>(unique, clause));
				}
			}
			return checks;
		}

		/// <summary>The end of a quoted name or string that starts at i, or i when none starts there.</summary>
		private static int SkipQuoted(string text, int i)
		{
			char c = text[i];
			char close = c == '\'' ? '\'' : c == '"' ? '"' : c == '`' ? '`' : c == '[' ? ']' : '\0';
			if (close == '\0')
				return i;
			int end = text.IndexOf(close, i + 1);
			return end < 0 ? text.Length - 1 : end;
		}

		private static List<string> SplitTopLevel(string body)
		{
			List<string> parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < body.Length; i++)
			{
				i = SkipQuoted(body, i);
				if (body[i] == '(') depth++;
				else if (body[i] == ')') depth--;
				else if (body[i] == ',' && depth == 0)
				{
					parts.Add(body.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			parts.Add(body.Substring(start).Trim());
			return parts;
		}

		private static string FirstWord(string definition)
		{
			if (definition.Length == 0)
				return definition;
			int end = SkipQuoted(definition, 0);
			if (end > 0)
				return definition.Substring(1, end - 1);
			int space = 0;
			while (space < definition.Length && !char.IsWhiteSpace(definition[space]) && definition[space] != '(')
				space++;
			return definition.Substring(0, space);
		}

		private static List<string> CheckClauses(string definition)
		{
			List<string> clauses = new List<string>();
			for (int i = 0; i < definition.Length; i++)
			{
				i = SkipQuoted(definition, i);
				bool word = i + 5 <= definition.Length && string.Compare(definition, i, "CHECK", 0, 5, StringComparison.OrdinalIgnoreCase) == 0
					&& (i == 0 || !char.IsLetterOrDigit(definition[i - 1]));
				if (!word)
					continue;
				int open = definition.IndexOf('(', i + 5);
				if (open < 0 || definition.Substring(i + 5, open - i - 5).Trim().Length != 0)
					continue;
				int depth = 0, close = open;
				for (; close < definition.Length; close++)
				{
					close = SkipQuoted(definition, close);
					if (definition[close] == '(') depth++;
					else if (definition[close] == ')' && --depth == 0) break;
				}
				clauses.Add(definition.Substring(open + 1, Math.Min(close, definition.Length) - open - 1).Trim());
				i = close;
			}
			return clauses;
		}
	}
}
