// Stands in for the Excel object library's external data: query tables (QueryTables.Add with an
// ADO recordset, or an "OLEDB;..." connection string and SQL) and pivot caches and tables. Data
// is read through the ADODB stand-in when a table is refreshed and written into the sheet's cells.
// A pivot table with no fields laid out shows the cache's field names in its one row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using ADODB;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	internal static class ExternalData
	{
		internal static COMException Error(string message)
		{
			return new COMException(message, unchecked((int)0x800A03EC));
		}

		/// <summary>Copies the field names and every row of a recordset, from its first row.</summary>
		internal static void Read(object source, out string[] names, out List<object[]> rows)
		{
			_Recordset recordset = source as _Recordset;
			if (recordset == null)
				throw Error("The Recordset is not an ADO recordset.");
			Fields fields = recordset.Fields;
			names = new string[fields.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = fields[i].Name;
			rows = new List<object[]>();
			if (!(recordset.BOF && recordset.EOF))
				recordset.MoveFirst();
			for (; !recordset.EOF; recordset.MoveNext())
			{
				object[] row = new object[names.Length];
				for (int i = 0; i < row.Length; i++)
					row[i] = fields[i].Value;
				rows.Add(row);
			}
		}

		/// <summary>Runs the SQL on an "OLEDB;..." or "ODBC;..." connection through ADO.</summary>
		internal static void Query(object connection, object sql, out string[] names, out List<object[]> rows)
		{
			string text = Convert.ToString(connection, CultureInfo.InvariantCulture) ?? string.Empty;
			int separator = text.IndexOf(';');
			string kind = separator < 0 ? text : text.Substring(0, separator);
			if (!kind.Equals("OLEDB", StringComparison.OrdinalIgnoreCase) && !kind.Equals("ODBC", StringComparison.OrdinalIgnoreCase))
				throw Error("The connection '" + text + "' is not an OLEDB or ODBC connection.");
			if (sql == null)
				throw Error("There is no SQL to run.");
			Connection database = new ConnectionClass();
			database.Mode = ConnectModeEnum.adModeRead;
			database.Open(text.Substring(separator + 1), string.Empty, string.Empty, -1);
			try
			{
				Recordset recordset = new RecordsetClass();
				recordset.Open(sql, database, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly, (int)CommandTypeEnum.adCmdText);
				Read(recordset, out names, out rows);
				recordset.Close();
			}
			finally
			{
				database.Close();
			}
		}

		internal static bool Named(string name, object index)
		{
			return string.Equals(name, Convert.ToString(index, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>What query and pivot tables share: a name and the cells they start at and span.</summary>
	public abstract class SheetTable
	{
		internal int Top, Left, Columns = 1;
		public string Name { get; set; }
	}

	/// <summary>What query tables and pivot caches share: their source, a connection with SQL or an ADO recordset.</summary>
	public abstract class ExternalSource : SheetTable
	{
		protected object _connection, _commandText, _recordset;

		/// <summary>The connection string; setting it replaces a recordset source.</summary>
		public object Connection
		{
			get { return _connection; }
			set { _connection = value; _recordset = null; }
		}

		/// <summary>The SQL; a source without SQL (one filled from a recordset) fails to give it.</summary>
		public object CommandText
		{
			get
			{
				if (_commandText == null)
					throw ExternalData.Error("Unable to get the CommandText property of the " + GetType().Name + " class");
				return _commandText;
			}
			set { _commandText = value; }
		}

		/// <summary>The ADO recordset source; setting it replaces a connection source.</summary>
		public object Recordset
		{
			get { return _recordset; }
			set { _recordset = value; _connection = null; _commandText = null; }
		}
	}

	/// <summary>A sheet's query tables or pivot tables.</summary>
	public abstract class SheetTables<T> : IEnumerable where T : SheetTable
	{
		internal readonly List<T> Items = new List<T>();

		/// <summary>A table by name or 1-based index.</summary>
		public T Item(object Index)
		{
			T table = Index is int ? ((int)Index >= 1 && (int)Index <= Items.Count ? Items[(int)Index - 1] : null)
				: Items.Find(t => ExternalData.Named(t.Name, Index));
			if (table == null)
				throw Sheets.BadIndex();
			return table;
		}

		/// <summary>Moves the tables below a row that gained or lost rows between two columns.</summary>
		internal void Shift(int at, int count, int left, int right)
		{
			foreach (T table in Items)
				if (table.Top >= at && table.Left >= left && table.Left + table.Columns - 1 <= right)
					table.Top += count;
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class QueryTables : SheetTables<QueryTable>
	{
		private readonly Worksheet _sheet;
		private int _created;

		internal QueryTables(Worksheet sheet) { _sheet = sheet; }

		public int Count { get { return Items.Count; } }

		/// <summary>A query table at Destination, reading an ADO recordset or an OLEDB/ODBC connection with Sql.</summary>
		public QueryTable Add(object Connection, Range Destination, [Optional] object Sql)
		{
			if (Destination == null || Destination.Worksheet != _sheet)
				throw ExternalData.Error("The destination range is not on this worksheet.");
			QueryTable table = new QueryTable(_sheet, "ExternalData_" + ++_created, Destination.Top, Destination.Left);
			if (Connection is _Recordset)
				table.Recordset = Connection;
			else if (Connection is string)
				table.Connection = Connection;
			else
				throw ExternalData.Error("The connection is not a recordset or a connection string.");
			if (!Changes.IsMissing(Sql))
				table.CommandText = Sql;
			Items.Add(table);
			Changes.Touch();
			return table;
		}
	}

	public class QueryTable : ExternalSource
	{
		private readonly Worksheet _sheet;
		private readonly Parameters _parameters = new Parameters();
		internal int Rows = 1;

		internal QueryTable(Worksheet sheet, string name, int top, int left)
		{
			_sheet = sheet;
			Name = name;
			Top = top;
			Left = left;
			CommandType = XlCmdType.xlCmdSql;
			RefreshStyle = XlCellInsertionMode.xlInsertDeleteCells;
			FieldNames = true;
		}

		public XlCmdType CommandType { get; set; }
		public XlCellInsertionMode RefreshStyle { get; set; }
		public bool SavePassword { get; set; }
		public bool FieldNames { get; set; }
		public Parameters Parameters { get { return _parameters; } }
		public Range Destination { get { return new Range(_sheet, Top, Left, Top, Left); } }
		internal bool Contains(int row, int column) { return row >= Top && row < Top + Rows && column >= Left && column < Left + Columns; }

		/// <summary>Reads the data now (never in the background) and writes it at the destination.</summary>
		public bool Refresh([Optional] object BackgroundQuery)
		{
			string[] names;
			List<object[]> rows;
			if (_recordset != null)
				ExternalData.Read(_recordset, out names, out rows);
			else if (_parameters.Count > 0)
				throw ExternalData.Error("Parameter queries run only on ODBC data sources, and none is available in this host.");
			else
				ExternalData.Query(_connection, _commandText, out names, out rows);
			_sheet.CheckEditable();
			Place(names, rows);
			return true;
		}

		/// <summary>
		/// Writes the field names and rows over the previous result. With xlInsertEntireRows
		/// whole rows are inserted for a larger result, with xlInsertDeleteCells cells of the
		/// table's columns are inserted or deleted, with xlOverwriteCells nothing moves. Rows that
		/// do not fit on the sheet are left out.
		/// </summary>
		private void Place(string[] names, List<object[]> rows)
		{
			int header = FieldNames ? 1 : 0;
			int newRows = Math.Max(1, Math.Min(rows.Count + header, Worksheet.MaxRows - Top + 1));
			int newColumns = Math.Max(1, names.Length);
			int width = Math.Max(Columns, newColumns);
			_sheet.ClearArea(Top, Left, Top + Rows - 1, Left + Columns - 1);
			if (newRows > Rows && RefreshStyle == XlCellInsertionMode.xlInsertEntireRows)
				_sheet.ShiftRows(Top + Rows, newRows - Rows, 1, Worksheet.MaxColumns);
			else if (newRows != Rows && RefreshStyle == XlCellInsertionMode.xlInsertDeleteCells)
				_sheet.ShiftRows(Top + Rows, newRows - Rows, Left, Left + width - 1);
			for (int column = 0; column < names.Length && header == 1; column++)
				_sheet.Put(Top, Left + column, names[column]);
			for (int row = 0; row + header < newRows; row++)
				for (int column = 0; column < names.Length; column++)
					_sheet.Put(Top + header + row, Left + column, rows[row][column]);
			Rows = newRows;
			Columns = newColumns;
		}

		public void Delete()
		{
			_sheet.QueryTables.Items.Remove(this);
			Changes.Touch();
		}
	}

	public class Parameters : IEnumerable
	{
		internal readonly List<Parameter> Items = new List<Parameter>();

		public int Count { get { return Items.Count; } }

		public Parameter Add(string Name, [Optional] object iDataType)
		{
			Parameter parameter = new Parameter(Name);
			Items.Add(parameter);
			return parameter;
		}

		/// <summary>Removes every parameter.</summary>
		public void Delete() { Items.Clear(); }

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class Parameter
	{
		internal Parameter(string name) { Name = name; Type = XlParameterType.xlPrompt; }
		public string Name { get; set; }
		public XlParameterType Type { get; private set; }
		public object Value { get; private set; }

		public void SetParam(XlParameterType Type, object Value)
		{
			this.Type = Type;
			this.Value = Value;
		}
	}

	public class PivotCaches : IEnumerable
	{
		internal readonly List<PivotCache> Items = new List<PivotCache>();

		public int Count { get { return Items.Count; } }

		/// <summary>A cache of external data (a recordset, or a connection with SQL).</summary>
		public PivotCache Add(XlPivotTableSourceType SourceType, [Optional] object SourceData)
		{
			if (SourceType != XlPivotTableSourceType.xlExternal)
				throw ExternalData.Error("Only external data sources are supported for pivot caches in this host.");
			PivotCache cache = new PivotCache();
			Items.Add(cache);
			return cache;
		}

		public PivotCache Item(object Index)
		{
			int i = Convert.ToInt32(Index, CultureInfo.InvariantCulture);
			if (i < 1 || i > Items.Count)
				throw Sheets.BadIndex();
			return Items[i - 1];
		}

		public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
	}

	public class PivotCache : ExternalSource
	{
		internal string[] Names;
		internal List<object[]> Rows;
		internal readonly List<PivotTable> Tables = new List<PivotTable>();

		internal PivotCache() { CommandType = XlCmdType.xlCmdSql; }

		public XlPivotTableSourceType SourceType { get { return XlPivotTableSourceType.xlExternal; } }
		public XlCmdType CommandType { get; set; }
		public int RecordCount { get { return Rows == null ? 0 : Rows.Count; } }

		/// <summary>Reads the data again and redraws the pivot tables that use this cache.</summary>
		public void Refresh()
		{
			Load();
			foreach (PivotTable table in Tables)
				table.Draw();
		}

		internal void Load()
		{
			string[] names;
			List<object[]> rows;
			if (_recordset != null)
				ExternalData.Read(_recordset, out names, out rows);
			else if (_connection != null)
				ExternalData.Query(_connection, _commandText, out names, out rows);
			else
				throw ExternalData.Error("The PivotCache has no data source.");
			Names = names;
			Rows = rows;
		}
	}

	public class PivotTables : SheetTables<PivotTable>
	{
		private readonly Worksheet _sheet;
		private int _created;

		internal PivotTables(Worksheet sheet) { _sheet = sheet; }

		public int Count { get { return Items.Count; } }

		/// <summary>A pivot table of the cache at TableDestination (a range or an A1 address); ReadData (default true) reads the cache now.</summary>
		public PivotTable Add(PivotCache PivotCache, object TableDestination, [Optional] object TableName, [Optional] object ReadData, [Optional] object DefaultVersion)
		{
			Range destination = TableDestination as Range ?? _sheet.get_Range(TableDestination, System.Reflection.Missing.Value);
			if (destination.Worksheet != _sheet)
				throw ExternalData.Error("The destination range is not on this worksheet.");
			_sheet.CheckEditable();
			string name = Changes.IsMissing(TableName) ? null : Convert.ToString(TableName, CultureInfo.InvariantCulture);
			if (name == null)
				do
					name = "PivotTable" + ++_created;
				while (Items.Exists(t => ExternalData.Named(t.Name, name)));
			else if (Items.Exists(t => ExternalData.Named(t.Name, name)))
				throw ExternalData.Error("A PivotTable named '" + name + "' already exists.");
			if ((Changes.IsMissing(ReadData) || Convert.ToBoolean(ReadData)) && PivotCache.Rows == null)
				PivotCache.Load();
			PivotTable table = new PivotTable(_sheet, PivotCache, name, destination.Top, destination.Left);
			if (Items.Exists(t => t.Top == table.Top && t.Left < table.Left + table.Columns && table.Left < t.Left + t.Columns))
				throw ExternalData.Error("A PivotTable report cannot overlap another PivotTable report.");
			Items.Add(table);
			PivotCache.Tables.Add(table);
			table.Draw();
			return table;
		}
	}

	public class PivotTable : SheetTable
	{
		private readonly Worksheet _sheet;
		private readonly PivotCache _cache;

		internal PivotTable(Worksheet sheet, PivotCache cache, string name, int top, int left)
		{
			_sheet = sheet;
			_cache = cache;
			Name = name;
			Top = top;
			Left = left;
			Columns = cache.Names == null ? 1 : Math.Max(1, cache.Names.Length);
		}

		public PivotCache PivotCache() { return _cache; }
		public Range TableRange1 { get { return new Range(_sheet, Top, Left, Top, Left + Columns - 1); } }
		internal bool Contains(int row, int column) { return row == Top && column >= Left && column < Left + Columns; }

		public bool RefreshTable()
		{
			_cache.Refresh();
			return true;
		}

		/// <summary>Shows the cache's field names (the field list of a table with no fields laid out).</summary>
		internal void Draw()
		{
			_sheet.CheckEditable();
			_sheet.ClearArea(Top, Left, Top, Left + Columns - 1);
			string[] names = _cache.Names ?? new string[0];
			Columns = Math.Max(1, names.Length);
			for (int i = 0; i < names.Length; i++)
				_sheet.Put(Top, Left + i, names[i]);
		}
	}
}
