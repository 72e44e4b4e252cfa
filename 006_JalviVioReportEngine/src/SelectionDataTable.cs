/*
 * Backs the data-selection grid with a DataTable whose rows are the chosen fields, kept in step
 * with a parallel list of FieldInfo objects so that row i and list entry i describe the same
 * field. The public methods AddRow, RemoveRow, MoveRowUp, MoveRowDown, ClearTable and
 * LoadDataTable change the rows and that list together. They also keep the distinct parent tables
 * or views and a flag saying whether the selection holds view fields or table fields. A selection
 * may hold table fields from many tables or the fields of one view, but AddRow rejects any mix of
 * the two. Sorts lists the sort choices and maps their SQL keywords back to entries.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using SchemaTableName = JalviVio.BEL.DataBaseModel.TableName;

namespace JalviVio.ReportEngine
{
	/// <summary>
	/// The constructor adds columns in this same order, and AddRow writes cells by converting these
	/// values to column indexes, so reordering members here without reordering the constructor puts
	/// values in the wrong columns.
	/// </summary>
	public enum SelectionDataTableColumns
	{
		[Description("Field")] Field,
		[Description("Alias")] Alias,
		[Description("Table")] Table,
		[Description("Sort Type")] SortType,
		[Description("Visible")] Visible,
		[Description("Distinct Value")] Distinct,
		[Description("Report\nBy")] ReportBy,
		[Description("RR\nOptions")] ReadyReportsOptions,
		[Description("Quick\nSum")] QuickSum,
		[Description("Quick\nFind")] QuickFind
	}

	/// <summary>
	/// Which kind of field the selection holds: NoFields while it is empty, then fixed by the first
	/// field added until the table is emptied again.
	/// </summary>
	public enum DataTableFieldType
	{
		[Description("No Fields")] NoFields,
		[Description("Views")] Views,
		[Description("Tables")] Tables
	}

	/// <summary>
	/// Passed to MoveRow to choose the neighbour row, one index above or one below.
	/// </summary>
	public enum RowMove
	{
		MoveUp,
		MoveDown
	}

	/// <summary>
	/// Lists the supported sort choices, each pairing a display description with the SQL keyword it
	/// stands for.
	/// </summary>
	public class Sorts
	{
		public const string Ascending = "Ascending";
		public const string Descending = "Descending";
		public const string NoSort = "None";

		/// <summary>
		/// Written into the sort column of every row AddRow creates; it is a mutable static, so
		/// changing it affects rows added afterwards in all instances.
		/// </summary>
		public static string DefaultSort = NoSort;
		private ArrayList _sorts;

		public Sorts()
		{
			_sorts = new ArrayList();
			// NoSort uses the same text for its description and its SQL, so the default value
			// AddRow writes can also be found by Find.
			AddSort(NoSort, NoSort);
			AddSort(Ascending, "ASC");
			AddSort(Descending, "DESC");
		}

		public ArrayList SupportedSorts
		{
			get { return _sorts; }
		}

		/// <summary>
		/// Matches on the SQL keyword only, not the description, and returns null when nothing
		/// matches: Find("DESC") gives the Descending entry, while Find("Descending") gives null.
		/// </summary>
		public Sort Find(string sql)
		{
			Sort retVal = null;
			foreach (Sort sort in _sorts)
			{
				if (sort.Sql == sql)
				{
					retVal = sort;
					break;
				}
			}
			return retVal;
		}

		private void
			AddSort(string description, string sql)
		{
			var sort = new Sort(description, sql);
			_sorts.Add(sort);
		}
	}

	/// <summary>
	/// Immutable pair of a sort's display text and its SQL keyword.
	/// </summary>
	public class Sort
	{
		private string _description;
		private string _sql;

		public Sort(string description, string sql)
		{
			_description = description;
			_sql = sql;
		}

		public string Description
		{
			get { return _description; }
		}

		public string Sql
		{
			get { return _sql; }
		}
	}

	///<summary>
	///Defines a datatable for the 'Data Selection' tab.
	///</summary>
	public class SelectionDataTable : DataTable
	{
		private const int _maxAliasLength = 30;

		/// <summary>
		/// Set by AddRow, RemoveRow and the move methods, and cleared only by ClearTable and
		/// ResetDirty; edits made directly to cells do not touch it.
		/// </summary>
		private bool _dirty;
		private DataTableFieldType _fieldType = DataTableFieldType.NoFields;
		/// <summary>
		/// Distinct parent tables of the selected table fields; a table stays here while at least
		/// one selected field still uses it.
		/// </summary>
		private TablesCollection _uniqueTables = new TablesCollection();
		/// <summary>
		/// Parent view of the selected view fields; it holds at most one view because AddRow
		/// rejects fields of a second view.
		/// </summary>
		private ViewsCollection _uniqueViews = new ViewsCollection();
		/// <summary>
		/// FieldInfo for each row, in row order; every index lookup in this class relies on entry i
		/// matching row i.
		/// </summary>
		private ArrayList _uniqueFields = new ArrayList();
		private UserPreferences _userPreferences = null;

		/// <summary>
		/// Defines no columns and keeps the field type NoFields; only the other constructor builds
		/// the column layout.
		/// </summary>
		public SelectionDataTable()
		{
			_userPreferences = null;
		}

		///<summary>
		///Defines a datatable for the 'Data Selection' tab.
		///</summary>
		public SelectionDataTable(UserPreferences userPreferences)
		{
			_dirty = false;
			_fieldType = DataTableFieldType.NoFields;
			_uniqueTables = new TablesCollection();
			_uniqueViews = new ViewsCollection();
			_uniqueFields = new ArrayList();
			_userPreferences = null;
			DataColumn column = null;

			_userPreferences = userPreferences;

			TableName = "Selection";
			// Invariant culture keeps string comparison and sorting inside the table independent
			// of the user's regional settings.
			Locale = CultureInfo.InvariantCulture;

			// 1 - Define selection column
			column = new DataColumn(SelectionDataTableColumns.Field.ToString());
			column.DataType = Type.GetType("System.String");
			column.ColumnName = SelectionDataTableColumns.Field.GetDescription();
			column.Caption = SelectionDataTableColumns.Field.GetDescription();
			// Read-only so the field name cannot drift away from the FieldInfo stored for this
			// row; MoveRow lifts this flag only while it swaps rows.
			column.ReadOnly = true;
			Columns.Add(column);

			// 2 - Define alias column
			column = new DataColumn(SelectionDataTableColumns.Alias.ToString());
			column.DataType = Type.GetType("System.String");
			column.ColumnName = SelectionDataTableColumns.Alias.GetDescription();
			column.Caption = SelectionDataTableColumns.Alias.GetDescription();
			column.MaxLength = 128;

			// In the limited configuration the alias cannot be edited either.
			if (ConfigurationManager.Instance.Ltd)
				column.ReadOnly = true;

			Columns.Add(column);

			// 3 - Define table column
			column = new DataColumn(SelectionDataTableColumns.Table.ToString());
			column.DataType = Type.GetType("System.String");
			column.ColumnName = SelectionDataTableColumns.Table.GetDescription();
			column.Caption = SelectionDataTableColumns.Table.GetDescription();
			column.ReadOnly = true;
			Columns.Add(column);

			// 4 - Define sort column
			column = new DataColumn(SelectionDataTableColumns.SortType.ToString());
			column.DataType = Type.GetType("System.String");
			column.ColumnName = SelectionDataTableColumns.SortType.GetDescription();
			column.Caption = SelectionDataTableColumns.SortType.GetDescription();
			column.ReadOnly = false;
			Columns.Add(column);

			// 5 - Define visible column
			column = new DataColumn(SelectionDataTableColumns.Visible.ToString());
			column.DataType = typeof (bool);
			column.ColumnName = SelectionDataTableColumns.Visible.GetDescription();
			column.Caption = SelectionDataTableColumns.Visible.GetDescription();
			// Visible and Distinct default to true, while Report By, Quick Sum and Quick Find
			// default to false; AddRow leaves these cells unset, so new rows take these defaults.
			column.DefaultValue = true;
			Columns.Add(column);

			// 6 - Define distinct column
			column = new DataColumn(SelectionDataTableColumns.Distinct.ToString());
			column.DataType = typeof (bool);
			column.ColumnName = SelectionDataTableColumns.Distinct.GetDescription();
			column.Caption = SelectionDataTableColumns.Distinct.GetDescription();
			column.DefaultValue = true;
			Columns.Add(column);

			// 7 - Define report by column
			column = new DataColumn(SelectionDataTableColumns.ReportBy.ToString());
			column.DataType = typeof (bool);
			column.ColumnName = SelectionDataTableColumns.ReportBy.GetDescription();
			column.Caption = SelectionDataTableColumns.ReportBy.GetDescription();
			column.DefaultValue = false;
			Columns.Add(column);

			// 8 - Define Ready Reports options column
			column = new DataColumn(SelectionDataTableColumns.ReadyReportsOptions.ToString());
			column.DataType = Type.GetType("System.String");
			column.ColumnName = SelectionDataTableColumns.ReadyReportsOptions.GetDescription();
			column.Caption = SelectionDataTableColumns.ReadyReportsOptions.GetDescription();
			column.ReadOnly = false;
			Columns.Add(column);

			// 9 - Define quick sum column
			column = new DataColumn(SelectionDataTableColumns.QuickSum.ToString());
			column.DataType = typeof (bool);
			column.ColumnName = SelectionDataTableColumns.QuickSum.GetDescription();
			column.Caption = SelectionDataTableColumns.QuickSum.GetDescription();
			column.DefaultValue = false;
			Columns.Add(column);

			// 10 - Define quick find column
			column = new DataColumn(SelectionDataTableColumns.QuickFind.ToString());
			column.DataType = typeof (bool);
			column.ColumnName = SelectionDataTableColumns.QuickFind.GetDescription();
			column.Caption = SelectionDataTableColumns.QuickFind.GetDescription();
			column.DefaultValue = false;
			Columns.Add(column);
		}

		/// <summary>
		/// Linear search over the field list using the == operator; AddRow uses it to reject
		/// duplicates.
		/// </summary>
		private bool Contains(FieldInfo fieldInfo)
		{
			var contains = false;

			for (var index = 0; index < _uniqueFields.Count; ++index)
			{
				var fi = GetFieldInfoAt(index);
				if (fieldInfo == fi)
				{
					contains = true;
					break;
				}
			}

			return contains;
		}

		/// <summary>
		/// True when another entry shares this field's parent table. The fieldInfo != fi test
		/// matters because RemoveRow calls this after removing the row but before removing the
		/// field from the list, so the field itself is still present and would otherwise always
		/// count as a user.
		/// </summary>
		private bool AreAnyFieldsUsingTable(FieldInfo fieldInfo)
		{
			var usingTable = false;

			for (var index = 0; index < _uniqueFields.Count; ++index)
			{
				var fi = GetFieldInfoAt(index);
				if (fi.ParentTable == fieldInfo.ParentTable && fieldInfo != fi)
				{
					usingTable = true;
					break;
				}
			}

			return usingTable;
		}

		/// <summary>
		/// Records each column's ReadOnly flag, in column order, into columnStates and makes every
		/// column writable, so that assigning ItemArray can change values in read-only columns.
		/// ReadOnly belongs to columns, not rows.
		/// </summary>
		private void
			SetColumnsToReadWrite(int rowIndex, ref ArrayList columnStates)
		{
			columnStates.Clear();
			foreach (DataColumn column in Columns)
			{
				if (column.ReadOnly)
				{
					columnStates.Add(true);
					column.ReadOnly = false;
				}
				else
					columnStates.Add(false);
			}
		}

		/// <summary>
		/// Reapplies flags recorded by SetColumnsToReadWrite; the list must come from the same
		/// columns in the same order.
		/// </summary>
		private void SetColumnsToOriginalState(int rowIndex, ArrayList columnStates)
		{
			var columnIndex = 0;
			foreach (DataColumn column in Columns)
			{
				column.ReadOnly = (bool) columnStates[columnIndex];
				++columnIndex;
			}
		}

		/// <summary>
		/// Swaps the selected row with its neighbour, both the cell values and the matching
		/// _uniqueFields entries, so the parallel order is kept. Callers check bounds first; for
		/// example, MoveRowUp(2) swaps rows 2 and 1.
		/// </summary>
		private bool
			MoveRow(int selectedRowIndex, RowMove eDirection)
		{
			var currentItems = new object[1];
			var adjacentItems = new object[1];
			currentItems = Rows[selectedRowIndex].ItemArray;

			var adjacentIndex = (eDirection == RowMove.MoveUp)
			                    	? selectedRowIndex - 1
			                    	: selectedRowIndex + 1;
			adjacentItems = Rows[adjacentIndex].ItemArray;

			var rowOneColumnStates = new ArrayList();
			var rowTwoColumnStates = new ArrayList();

			// The first call records the true flags into rowTwoColumnStates; the second runs when
			// every column is already writable, so rowOneColumnStates holds all false.
			SetColumnsToReadWrite(selectedRowIndex, ref rowTwoColumnStates);
			SetColumnsToReadWrite(adjacentIndex, ref rowOneColumnStates);

			BeginInit();
			// Both item arrays were copied above, so the second assignment still receives the
			// selected row's original values.
			Rows[selectedRowIndex].ItemArray = adjacentItems;
			Rows[adjacentIndex].ItemArray = currentItems;
			EndInit();

			var current = GetFieldInfoAt(selectedRowIndex);
			var adjacent = GetFieldInfoAt(adjacentIndex);
			// The FieldInfo entries are swapped too; otherwise GetFieldInfoAt would return the
			// neighbour row's field.
			_uniqueFields[adjacentIndex] = current;
			_uniqueFields[selectedRowIndex] = adjacent;

			// Restore our original "ReadOnly" states
			SetColumnsToOriginalState(selectedRowIndex, rowOneColumnStates);
			SetColumnsToOriginalState(adjacentIndex, rowTwoColumnStates);

			rowOneColumnStates = null;
			rowTwoColumnStates = null;

			return true;
		}

		/// <summary>
		/// Appends the field and registers its parent view or table once. It applies none of
		/// AddRow's rules, so LoadDataTable can restore saved fields through it.
		/// </summary>
		private void
			AddFieldInfo(FieldInfo fieldInfo)
		{
			if (fieldInfo.IsViewField)
			{
				if (!_uniqueViews.Contains(fieldInfo.ParentView))
					_uniqueViews.Add(fieldInfo.ParentView);
			}
			else
			{
				if (!_uniqueTables.Contains(fieldInfo.ParentTable))
					_uniqueTables.Add(fieldInfo.ParentTable);
			}

			_uniqueFields.Add(fieldInfo);
		}

		///<summary>
		///Add the selected Field to the Selection datatable.
		///</summary>
		public void AddRow(FieldInfo fieldInfo)
		{
			// Ensures that no view field is added while table fields exist in selection panel.
			// Ensures that no table field is added while view fields exist in selection panel.
			if (fieldInfo.IsViewField)
			{
				// All checks run before any state changes, so a rejected field leaves the rows,
				// lists and flags as they were.
				if (_fieldType == DataTableFieldType.Tables)
					throw new ReportDataException("Cannot add a View field to the Selection panel when the Selection panel already contains a Table field.");

				// Another field of the registered view passes; a field of a different view fails
				// once any view is registered.
				if (_uniqueViews.Count > 0 && !_uniqueViews.Contains(fieldInfo.ParentView))
					throw new ReportDataException("Cannot add this View field.  Only one View (and only that View's fields) can be added to Selection panel.");
			}
				// adding a table field
			else
			{
				if (_fieldType == DataTableFieldType.Views)
					throw new ReportDataException("Cannot add a Table field when the Selection panel already contains a View field.");
			}

			var isBinaryField = fieldInfo.IsBinaryField;

			// A duplicate raises its own exception type, so callers can tell a repeated field
			// apart from a broken mixing rule.
			if (Contains(fieldInfo))
				throw new ReportDataFieldAlreadyPresentException("The field '" + fieldInfo.Name + "' has already been added to Selection panel and will not be added a second time.");

			// The first field fixes the kind for the whole selection until the selection is
			// emptied.
			if (_fieldType == DataTableFieldType.NoFields)
			{
				if (fieldInfo.IsViewField)
					_fieldType = DataTableFieldType.Views;
				else
					_fieldType = DataTableFieldType.Tables;
			}

			var newRow = NewRow();
			// Cells are addressed by enum value converted to an index, which relies on the
			// constructor's column order: Field is 0, Alias 1, Table 2 and SortType 3.
			newRow[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)] = fieldInfo.Name;
			newRow[Convert.ToInt32(SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture)] = "";
			// The Table column shows the parent view name for view fields and the parent table
			// name otherwise.
			if (fieldInfo.IsViewField)
				newRow[Convert.ToInt32(SelectionDataTableColumns.Table, CultureInfo.InvariantCulture)] = fieldInfo.ParentView.ViewName.Name;
			else
				newRow[Convert.ToInt32(SelectionDataTableColumns.Table, CultureInfo.InvariantCulture)] = fieldInfo.ParentTable.TableName.Name;
			newRow[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)] = Sorts.DefaultSort;
			// The row is added before AddFieldInfo appends the field, so the new row and its
			// FieldInfo share the same last index.
			Rows.Add(newRow);

			AddFieldInfo(fieldInfo);

			_dirty = true;
		}

		///<summary>
		///Remove the selected row in the Selection datatable.
		///</summary>
		public void RemoveRow(int index)
		{
			// An empty table is reported with its own message before the range check runs.
			if (Rows.Count == 0)
				throw new ReportDataException("There must be a row present to remove a row.");

			if (index < 0 || index > Rows.Count - 1)
				throw new ReportDataException("Select a row prior to attempting to remove a row.");

			var selectionRow = Rows[index];
			var fieldInfo = GetFieldInfoAt(index);
			Rows.RemoveAt(index);

			// All view fields belong to one view, so the view is dropped only when the last row
			// goes; a table is dropped as soon as no remaining field uses it.
			if (fieldInfo.IsViewField)
			{
				if (Rows.Count == 0)
					_uniqueViews.Clear();
			}
			else if (!AreAnyFieldsUsingTable(fieldInfo))
				_uniqueTables.Remove(fieldInfo.ParentTable);

			// Removing the same index as the row keeps the list parallel to Rows.
			_uniqueFields.RemoveAt(index);

			// Resetting to NoFields lets the next AddRow start a selection of either kind.
			if (Rows.Count == 0)
				_fieldType = DataTableFieldType.NoFields;

			_dirty = true;
		}

		///<summary>
		///Moves the selected row in the Selection datatable up.
		///</summary>
		public void MoveRowUp(int index)
		{
			// The first-row check runs before the range check; once both pass, index - 1 is a
			// valid neighbour for MoveRow.
			if (index == 0)
				throw new ReportDataException("Row is already first row and cannot be moved up.");

			if (index < 0 || index > Rows.Count - 1)
				throw new ReportDataException("Select a row prior to attempting to move row.");

			MoveRow(index, RowMove.MoveUp);
			_dirty = true;
		}

		///<summary>
		///Moves the selected row in the Selection datatable down.
		///</summary>
		public void MoveRowDown(int index)
		{
			// Once this check and the range check pass, index + 1 exists for MoveRow.
			if (index == Rows.Count - 1)
				throw new ReportDataException("Row is already last row and cannot be moved down.");

			if (index < 0 || index > Rows.Count - 1)
				throw new ReportDataException("Select a row prior to attempting to move row.");

			MoveRow(index, RowMove.MoveDown);
			_dirty = true;
		}

		///<summary>
		///Removes all rows from the Selection datatable.
		///</summary>
		public void ClearTable()
		{
			// Unlike the other changes, clearing leaves the table marked clean.
			_fieldType = DataTableFieldType.NoFields;
			_uniqueTables.Clear();
			_uniqueViews.Clear();
			_uniqueFields.Clear();
			Clear();
			_dirty = false;
		}

		///<summary>
		///Returns the FieldInfo object associated with the selected row in the Selection datatable.
		///</summary>
		public FieldInfo GetFieldInfoAt(int index)
		{
			FieldInfo fieldInfo = null;

			// Bounds come from the field list, not from Rows; an index out of range throws
			// ReportDataException.
			if (index < 0 || index >= _uniqueFields.Count)
				throw new ReportDataException("Index out of range");

			fieldInfo = (FieldInfo) _uniqueFields[index];

			return fieldInfo;
		}

		///<summary>
		///Returns the index associated with the FieldInfo object passed as an argument.
		///</summary>
		public int FindFieldInfoIndex(FieldInfo fieldInfo)
		{
			// Returns -1 when the field is not found; because the list parallels the rows, a found
			// index is also the row index.
			var index = -1;

			// Search all field infos for right index
			for (var i = 0; i < _uniqueFields.Count; ++i)
			{
				var fi = GetFieldInfoAt(i);
				if (fieldInfo == fi)
				{
					index = i;
					break;
				}
			}

			return index;
		}

		/// <summary>
		/// Replaces the contents with rows copied from dataTable, then rebuilds the unique lists
		/// from uniqueFields in the given order, which must match the row order for index lookups
		/// to be right. The field kind ends as that of the last field, or NoFields for an empty
		/// list, and the dirty flag stays false.
		/// </summary>
		public void
			LoadDataTable(DataTable dataTable, ArrayList uniqueFields)
		{
			// Turning off notifications while the rows are loaded.
			BeginLoadData();
			// ClearTable also empties the unique lists and field type, and _fieldType is set
			// again from the loaded fields.
			ClearTable();
			foreach (DataRow dr in dataTable.Rows)
				ImportRow(dr);
			EndLoadData();

			// We cannot know what the order of these columns will
			// be when we are loaded, so go back and update stuff
			foreach (FieldInfo fi in uniqueFields)
			{
				AddFieldInfo(fi);
				_fieldType = fi.IsViewField ? DataTableFieldType.Views : DataTableFieldType.Tables;
			}
		}

		public void
			ResetDirty()
		{
			_dirty = false;
		}

		/// <summary>
		/// The live collection is returned, not a copy, so changing it from outside breaks the link
		/// between rows and fields.
		/// </summary>
		public TablesCollection UniqueTables
		{
			get { return _uniqueTables; }
		}

		public ViewsCollection UniqueViews
		{
			get { return _uniqueViews; }
		}

		public ArrayList UniqueFields
		{
			get { return _uniqueFields; }
		}

		/// <summary>
		/// True only after a view field has been added or loaded, and until the selection is
		/// emptied.
		/// </summary>
		public bool ViewExists
		{
			get { return _fieldType == DataTableFieldType.Views; }
		}

		public bool Dirty
		{
			get { return _dirty; }
		}
	}
}
