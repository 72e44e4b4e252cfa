// Stands in for the Excel object library's worksheets, ranges and fonts: a sheet keeps its cells
// in memory (65536 rows by 256 columns, as the code expects); a range is a rectangle of them.
// Numbers are kept as doubles and dates as dates, as the spreadsheet does; Value2 gives dates as
// serial numbers. A protected sheet refuses changes to its cells.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Keeps each sheet's cells in a lock-guarded dictionary keyed by row and column, adding a cell
	/// the first time it is written. Ranges read and write through the sheet's Get and Put, and Put
	/// turns numbers into doubles. Font writes on a bounded range create the cells they touch.
	/// Query tables use ClearArea and ShiftRows to move and clear cells.
	/// </summary>
	internal class Cell
	{
		internal object Value;
		internal object Bold = false, Italic = false, Size = 10.0;
	}

	public class Worksheet
	{
		internal const int MaxRows = 65536, MaxColumns = 256;
		private readonly Workbook _workbook;
		private readonly QueryTables _queryTables;
		private readonly PivotTables _pivotTables;
		private readonly PageSetup _pageSetup = new PageSetup();
		private string _name, _password;
		internal readonly Dictionary<long, Cell> Data = new Dictionary<long, Cell>();
		internal readonly Dictionary<int, int> ColumnWidths = new Dictionary<int, int>();
		internal Range ActiveCell;
		internal bool DisplayGridlines = true;

		internal Worksheet(Workbook workbook, string name)
		{
			_workbook = workbook;
			Name = name;
			_queryTables = new QueryTables(this);
			_pivotTables = new PivotTables(this);
			ActiveCell = new Range(this, 1, 1, 1, 1);
		}

		public Application Application { get { return _workbook.Application; } }
		public Workbook Parent { get { return _workbook; } }
		public int Index { get { return _workbook.Worksheets.Items.IndexOf(this) + 1; } }
		public Range Cells { get { return new Range(this, 1, 1, MaxRows, MaxColumns); } }
		public Range Columns { get { return Cells; } }
		public PageSetup PageSetup { get { return _pageSetup; } }
		public QueryTables QueryTables { get { return _queryTables; } }
		public bool ProtectContents { get; internal set; }

		/// <summary>At most 31 characters, none of : \ / ? * [ ], and unique in the workbook.</summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(new[] { ':', '\\', '/', '?', '*', '[', ']' }) >= 0)
					throw new COMException("The sheet name '" + value + "' is not valid.", unchecked((int)0x800A03EC));
				Worksheet other = _workbook.Worksheets.Find(value);
				if (other != null && other != this)
					throw new COMException("Cannot rename a sheet to the same name as another sheet.", unchecked((int)0x800A03EC));
				_name = value;
				Changes.Touch();
			}
		}

		/// <summary>The collection, or one pivot table by name or 1-based index.</summary>
		public object PivotTables([Optional] object Index)
		{
			return Changes.IsMissing(Index) ? (object)_pivotTables : _pivotTables.Item(Index);
		}

		internal PivotTables PivotTableList { get { return _pivotTables; } }

		/// <summary>A range from an A1-style address ("B2", "A1:C3") or between two cells or ranges.</summary>
		public Range get_Range(object Cell1, [Optional] object Cell2)
		{
			Range first = Cell1 as Range ?? Range.Parse(this, Convert.ToString(Cell1, CultureInfo.InvariantCulture));
			if (Changes.IsMissing(Cell2))
				return first;
			Range second = Cell2 as Range ?? Range.Parse(this, Convert.ToString(Cell2, CultureInfo.InvariantCulture));
			return new Range(this, Math.Min(first.Top, second.Top), Math.Min(first.Left, second.Left), Math.Max(first.Bottom, second.Bottom), Math.Max(first.Right, second.Right));
		}

		/// <summary>Makes this the active sheet of its workbook and that the active workbook.</summary>
		public void Activate()
		{
			_workbook.ActiveWorksheet = this;
			_workbook.Activate();
		}

		public void Protect([Optional] object Password, [Optional] object DrawingObjects, [Optional] object Contents, [Optional] object Scenarios,
			[Optional] object UserInterfaceOnly, [Optional] object AllowFormattingCells, [Optional] object AllowFormattingColumns,
			[Optional] object AllowFormattingRows, [Optional] object AllowInsertingColumns, [Optional] object AllowInsertingRows,
			[Optional] object AllowInsertingHyperlinks, [Optional] object AllowDeletingColumns, [Optional] object AllowDeletingRows,
			[Optional] object AllowSorting, [Optional] object AllowFiltering, [Optional] object AllowUsingPivotTables)
		{
			_password = Changes.IsMissing(Password) ? null : Convert.ToString(Password, CultureInfo.InvariantCulture);
			ProtectContents = Changes.IsMissing(Contents) || Convert.ToBoolean(Contents);
		}

		public void Unprotect([Optional] object Password)
		{
			string given = Changes.IsMissing(Password) ? null : Convert.ToString(Password, CultureInfo.InvariantCulture);
			if (ProtectContents && !string.IsNullOrEmpty(_password) && given != _password)
				throw new COMException("The password you supplied is not correct.", unchecked((int)0x800A03EC));
			ProtectContents = false;
			_password = null;
		}

		internal void CheckEditable()
		{
			if (ProtectContents)
				throw new COMException("The cell or chart you are trying to change is protected and therefore read-only.", unchecked((int)0x800A03EC));
		}

		internal List<KeyValuePair<long, Cell>> Snapshot()
		{
			lock (Data)
				return new List<KeyValuePair<long, Cell>>(Data);
		}

		internal static long Key(int row, int column) { return (long)row * 1024 + column; }

		internal Cell Get(int row, int column)
		{
			Cell cell;
			lock (Data)
				Data.TryGetValue(Key(row, column), out cell);
			return cell;
		}

		internal Cell Put(int row, int column, object value)
		{
			Cell cell;
			lock (Data)
				if (!Data.TryGetValue(Key(row, column), out cell))
					Data[Key(row, column)] = cell = new Cell();
			cell.Value = Range.Normalize(value);
			Changes.Touch();
			return cell;
		}

		/// <summary>Removes the cells of the rectangle (values and formats).</summary>
		internal void ClearArea(int top, int left, int bottom, int right)
		{
			lock (Data)
				foreach (long key in new List<long>(Data.Keys))
				{
					int row = (int)(key / 1024), column = (int)(key % 1024);
					if (row >= top && row <= bottom && column >= left && column <= right)
						Data.Remove(key);
				}
			Changes.Touch();
		}

		/// <summary>
		/// Moves the cells (and tables) of the given columns from row "at" down by count rows
		/// (up when count is negative, the rows above "at" being removed); cells are never pushed
		/// off the sheet.
		/// </summary>
		internal void ShiftRows(int at, int count, int left, int right)
		{
			lock (Data)
				ShiftCells(at, count, left, right);
			_queryTables.Shift(at, count, left, right);
			_pivotTables.Shift(at, count, left, right);
			Changes.Touch();
		}

		private void ShiftCells(int at, int count, int left, int right)
		{
			List<KeyValuePair<long, Cell>> moved = new List<KeyValuePair<long, Cell>>();
			foreach (KeyValuePair<long, Cell> entry in Data)
			{
				int row = (int)(entry.Key / 1024), column = (int)(entry.Key % 1024);
				if (column < left || column > right || row < at + Math.Min(count, 0))
					continue;
				if (count > 0 && row + count > MaxRows && entry.Value.Value != null)
					throw new COMException("To prevent possible loss of data, cells cannot be shifted off the worksheet.", unchecked((int)0x800A03EC));
				moved.Add(entry);
			}
			foreach (KeyValuePair<long, Cell> entry in moved)
				Data.Remove(entry.Key);
			foreach (KeyValuePair<long, Cell> entry in moved)
			{
				int row = (int)(entry.Key / 1024), column = (int)(entry.Key % 1024);
				if (row >= at)
					Data[Key(row + count, column)] = entry.Value;
			}
		}
	}

	public class Range
	{
		private readonly Worksheet _sheet;
		internal readonly int Top, Left, Bottom, Right;

		internal Range(Worksheet sheet, int top, int left, int bottom, int right)
		{
			if (top < 1 || left < 1 || bottom > Worksheet.MaxRows || right > Worksheet.MaxColumns || bottom < top || right < left)
				throw new COMException("The range lies outside the worksheet.", unchecked((int)0x800A03EC));
			_sheet = sheet;
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}

		public Application Application { get { return _sheet.Application; } }
		public Worksheet Worksheet { get { return _sheet; } }
		public int Row { get { return Top; } }
		public int Column { get { return Left; } }
		public Font Font { get { return new Font(this); } }
		internal bool Contains(int row, int column) { return row >= Top && row <= Bottom && column >= Left && column <= Right; }
		internal bool Bounded { get { return (long)(Bottom - Top + 1) * (Right - Left + 1) <= 65536; } }

		/// <summary>The cell at a 1-based row and column inside this range.</summary>
		public object this[object RowIndex, object ColumnIndex]
		{
			get
			{
				int row = Top + System.Convert.ToInt32(RowIndex, CultureInfo.InvariantCulture) - 1;
				int column = Left + System.Convert.ToInt32(ColumnIndex, CultureInfo.InvariantCulture) - 1;
				return new Range(_sheet, row, column, row, column);
			}
		}

		/// <summary>One cell's value, or a 1-based two-dimensional array of the range's values.</summary>
		public object Value
		{
			get { return Read(false); }
			set { Write(value); }
		}

		/// <summary>As Value, with dates as serial numbers.</summary>
		public object Value2
		{
			get { return Read(true); }
			set { Write(value); }
		}

		private object Read(bool serialDates)
		{
			if (Top == Bottom && Left == Right)
				return Output(_sheet.Get(Top, Left), serialDates);
			// Reading more than 65536 cells at once fails in this stub. Excel returns the array
			// for larger ranges, such as two full columns.
			if (!Bounded)
				throw new COMException("The range is too large to read at once.", unchecked((int)0x8007000E));
			object[,] values = (object[,])Array.CreateInstance(typeof(object), new[] { Bottom - Top + 1, Right - Left + 1 }, new[] { 1, 1 });
			for (int row = Top; row <= Bottom; row++)
				for (int column = Left; column <= Right; column++)
					values[row - Top + 1, column - Left + 1] = Output(_sheet.Get(row, column), serialDates);
			return values;
		}

		private static object Output(Cell cell, bool serialDates)
		{
			object value = cell == null ? null : cell.Value;
			return serialDates && value is DateTime ? ((DateTime)value).ToOADate() : value;
		}

		private void Write(object value)
		{
			_sheet.CheckEditable();
			Array values = value as Array;
			if (values != null && values.Rank == 2)
			{
				// Cells of the range beyond the array keep their old values here, where Excel
				// fills them with #N/A. Array items beyond the range are dropped, as in Excel.
				for (int row = 0; row < values.GetLength(0) && Top + row <= Bottom; row++)
					for (int column = 0; column < values.GetLength(1) && Left + column <= Right; column++)
						_sheet.Put(Top + row, Left + column, values.GetValue(values.GetLowerBound(0) + row, values.GetLowerBound(1) + column));
				return;
			}
			// A one-dimensional array other than bytes reaches here and is written as one text
			// into every cell. Excel spreads its items across the row instead.
			if (!Bounded)
				throw new COMException("The range is too large to fill at once.", unchecked((int)0x8007000E));
			for (int row = Top; row <= Bottom; row++)
				for (int column = Left; column <= Right; column++)
					_sheet.Put(row, column, value);
		}

		/// <summary>Cells keep numbers as doubles; an empty database value is an empty cell.</summary>
		internal static object Normalize(object value)
		{
			if (value == null || value is DBNull || value is System.Reflection.Missing)
				return null;
			if (value is string || value is bool || value is DateTime || value is double)
				return value;
			if (value is IConvertible && !(value is char))
			{
				TypeCode code = ((IConvertible)value).GetTypeCode();
				if (code >= TypeCode.SByte && code <= TypeCode.Decimal)
					return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
			}
			if (value is byte[])
				return BitConverter.ToString((byte[])value);
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Makes this the selection of its sheet, which must be the active sheet; its first cell becomes the active cell.</summary>
		public object Select()
		{
			Workbook workbook = _sheet.Parent;
			if (workbook.Application.ActiveWorkbook != workbook || workbook.ActiveWorksheet != _sheet)
				throw new COMException("Select method of Range class failed", unchecked((int)0x800A03EC));
			_sheet.ActiveCell = new Range(_sheet, Top, Left, Top, Left);
			Changes.Touch();
			return true;
		}

		/// <summary>Removes values and formats; query and pivot tables lying inside go with them.</summary>
		public object Clear()
		{
			_sheet.CheckEditable();
			_sheet.ClearArea(Top, Left, Bottom, Right);
			_sheet.QueryTables.Items.RemoveAll(t => Top <= t.Top && Left <= t.Left && Bottom >= t.Top + t.Rows - 1 && Right >= t.Left + t.Columns - 1);
			_sheet.PivotTableList.Items.RemoveAll(t => Top <= t.Top && Left <= t.Left && Bottom >= t.Top && Right >= t.Left + t.Columns - 1);
			return true;
		}

		/// <summary>Widens each column of the range to its longest text.</summary>
		public object AutoFit()
		{
			Dictionary<int, int> widths = new Dictionary<int, int>();
			foreach (KeyValuePair<long, Cell> entry in _sheet.Snapshot())
			{
				int row = (int)(entry.Key / 1024), column = (int)(entry.Key % 1024);
				if (!Contains(row, column) || entry.Value.Value == null)
					continue;
				// Width here is the length of the value's text in the current culture, not the
				// width Excel measures from the font. A column of the range with no value loses
				// its set width.
				int width = System.Convert.ToString(entry.Value.Value, CultureInfo.CurrentCulture).Length;
				int known;
				if (!widths.TryGetValue(column, out known) || known < width)
					widths[column] = width;
			}
			for (int column = Left; column <= Right; column++)
				if (widths.ContainsKey(column))
					_sheet.ColumnWidths[column] = widths[column];
				else
					_sheet.ColumnWidths.Remove(column);
			Changes.Touch();
			return true;
		}

		/// <summary>The query table the first cell belongs to.</summary>
		public QueryTable QueryTable
		{
			get
			{
				QueryTable table = _sheet.QueryTables.Items.Find(t => t.Contains(Top, Left));
				if (table == null)
					throw new COMException("Unable to get the QueryTable property of the Range class", unchecked((int)0x800A03EC));
				return table;
			}
		}

		/// <summary>The pivot table the first cell belongs to.</summary>
		public PivotTable PivotTable
		{
			get
			{
				PivotTable table = _sheet.PivotTableList.Items.Find(t => t.Contains(Top, Left));
				if (table == null)
					throw new COMException("Unable to get the PivotTable property of the Range class", unchecked((int)0x800A03EC));
				return table;
			}
		}

		internal IEnumerable<Cell> FormatCells()
		{
			if (!Bounded)
			{
				foreach (KeyValuePair<long, Cell> entry in _sheet.Snapshot())
					if (Contains((int)(entry.Key / 1024), (int)(entry.Key % 1024)))
						yield return entry.Value;
				yield break;
			}
			for (int row = Top; row <= Bottom; row++)
				for (int column = Left; column <= Right; column++)
				{
					Cell cell = _sheet.Get(row, column);
					yield return cell ?? _sheet.Put(row, column, null);
				}
		}

		private static readonly Regex A1 = new Regex(@"^\$?([A-Za-z]{1,3})\$?(\d+)$");

		internal static void ParseCell(string reference, out int row, out int column)
		{
			Match match = A1.Match(reference.Trim());
			if (!match.Success)
				throw new COMException("'" + reference + "' is not a valid cell reference.", unchecked((int)0x800A03EC));
			column = 0;
			foreach (char letter in match.Groups[1].Value.ToUpperInvariant())
				column = column * 26 + letter - 'A' + 1;
			row = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Only one cell, or two cells joined by a colon, can be read. Whole columns such as "A:A",
		/// whole rows, names and comma-separated unions fail here, though Excel accepts them.
		/// </summary>
		internal static Range Parse(Worksheet sheet, string address)
		{
			string[] parts = address.Split(':');
			int top, left, bottom, right;
			ParseCell(parts[0], out top, out left);
			if (parts.Length == 1)
				return new Range(sheet, top, left, top, left);
			ParseCell(parts[1], out bottom, out right);
			return new Range(sheet, Math.Min(top, bottom), Math.Min(left, right), Math.Max(top, bottom), Math.Max(left, right));
		}

		internal static string ColumnName(int column)
		{
			string name = string.Empty;
			for (; column > 0; column = (column - 1) / 26)
				name = (char)('A' + (column - 1) % 26) + name;
			return name;
		}
	}

	/// <summary>The font of a range: reads give its first cell's, writes set every cell's.</summary>
	public class Font
	{
		private readonly Range _range;
		internal Font(Range range) { _range = range; }

		private Cell First { get { return _range.Worksheet.Get(_range.Top, _range.Left); } }

		private void Set(Action<Cell> set)
		{
			_range.Worksheet.CheckEditable();
			foreach (Cell cell in _range.FormatCells())
				set(cell);
			Changes.Touch();
		}

		/// <summary>
		/// A range whose cells differ reports its first cell's setting here. Excel reports no
		/// single value (a null variant) for mixed Bold, Italic or Size.
		/// </summary>
		public object Bold { get { return First == null ? false : First.Bold; } set { Set(c => c.Bold = value); } }
		public object Italic { get { return First == null ? false : First.Italic; } set { Set(c => c.Italic = value); } }
		public object Size { get { return First == null ? 10.0 : First.Size; } set { Set(c => c.Size = value); } }
	}
}
