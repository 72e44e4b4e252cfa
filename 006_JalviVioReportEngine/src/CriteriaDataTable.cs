/*
 * Keeps the rows of a report's criteria grid as a DataTable. In step with those rows it keeps the
 * FieldInfo behind each row and the distinct tables or views those fields come from. AddRow checks
 * the last row and the table/view rules, then appends a row and its FieldInfo at the same index.
 * RemoveRow drops both at the given index and prunes the table or view sets, while ClearTable and
 * LoadDataTable reset or rebuild all of it. Cells are read and written by casting a
 * CriteriaDataTableColumns member to an int column position, and AddRow and RemoveRow set a dirty
 * flag that ClearTable and ResetDirty clear.
 */
#region Added namespace references

using System;
using System.Data;
using System.Collections;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;

using JalviVio.ReportEngine;
#endregion


namespace JalviVio.ReportEngine
{
	//--------------------------------------------------------------------
	public class CriteriaDataTable: DataTable
	//--------------------------------------------------------------------
	{
		#region Private Member Variables

		/// <summary>
		/// Set to true by AddRow and RemoveRow. ClearTable and ResetDirty set it back to false, and
		/// so does LoadDataTable through its ClearTable call.
		/// </summary>
		private bool _dirty = false;
		/// <summary>
		/// Records whether the rows hold table fields or view fields. It is fixed by the first
		/// field added or loaded, and returns to NoFields only when the last row is removed or the
		/// table is cleared.
		/// </summary>
		private DataTableFieldType _fieldType = DataTableFieldType.NoFields;
		/// <summary>
		/// Distinct parent tables of the table fields now in the rows. A table is dropped only when
		/// no remaining field uses it.
		/// </summary>
		private TablesCollection _uniqueTables = new TablesCollection();
		/// <summary>
		/// Distinct parent views of the view fields. AddRow lets at most one view in, and the
		/// collection is emptied only when the last row goes.
		/// </summary>
		private ViewsCollection _uniqueViews = new ViewsCollection();
		/// <summary>
		/// One FieldInfo per row, at the same index as its DataRow, with duplicates allowed.
		/// GetFieldInfoAt and RemoveRow depend on that pairing.
		/// </summary>
		private ArrayList _uniqueFields = new ArrayList();
		private UserPreferences _userPreferences = null;

		#endregion

		//--------------------------------------------------------------------
		public CriteriaDataTable()
		//--------------------------------------------------------------------
		{
			// Defines no columns, table name or locale. Only the constructor taking
			// UserPreferences builds the schema that AddRow indexes into.
			_userPreferences = null;
		}

		//--------------------------------------------------------------------
		public CriteriaDataTable(UserPreferences userPreferences)
		//--------------------------------------------------------------------
		{
			_dirty = false;
			_fieldType = DataTableFieldType.NoFields;
			_uniqueTables = new TablesCollection();
			_uniqueViews = new ViewsCollection();
			_uniqueFields = new ArrayList();
			_userPreferences = null;

			DataColumn dataColumn = null;

			_userPreferences = userPreferences;
			TableName = "Criteria";
			Locale = CultureInfo.InvariantCulture;

			// Columns are added in the order LeftParenthesis, Field, Criteria, Value,
			// RightParenthesis, AndOr, ParameterId. The rest of the class indexes cells by the
			// enum member cast to int, so this order must match those members' numeric values.
			// Each column's name and caption come from that member's description.
			dataColumn = new DataColumn(CriteriaDataTableColumns.LeftParenthesis.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.LeftParenthesis);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.LeftParenthesis);
			dataColumn.ReadOnly = false;
			// Parenthesis cells hold at most 10 characters, and setting a longer string on this
			// column throws.
			dataColumn.MaxLength = 10;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.Field.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.Field);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.Field);
			// ReadOnly still lets AddRow fill the cell on the new row before the row is added.
			// After that the field name cannot be edited in place.
			dataColumn.ReadOnly = true;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.Criteria.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.Criteria);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.Criteria);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.Value.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.Value);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.Value);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.RightParenthesis.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.RightParenthesis);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.RightParenthesis);
			dataColumn.ReadOnly = false;
			dataColumn.MaxLength = 10;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.AndOr.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.AndOr);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.AndOr);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(CriteriaDataTableColumns.ParameterId.ToString());
			dataColumn.DataType = Type.GetType("System.Int32");
			dataColumn.ColumnName = EnumUtility.GetDescription(CriteriaDataTableColumns.ParameterId);
			dataColumn.Caption = EnumUtility.GetDescription(CriteriaDataTableColumns.ParameterId);
			dataColumn.ReadOnly = false;
			// Rows that are not given an id get NO_PARAMETER (-1). ParameterDataTable.FindRow
			// returns null for that value.
			dataColumn.DefaultValue = ParameterDataTable.NO_PARAMETER;
			this.Columns.Add(dataColumn);
		}

		//--------------------------------------------------------------------
		private bool AreAnyFieldsUsingTable(TableInfo parentTable)
		//--------------------------------------------------------------------
		{
			bool refBool = false;

			// Scans the remaining FieldInfo list and returns true at the first entry whose
			// ParentTable equals the given table by ==. RemoveRow calls this after removing the
			// field, so the removed field itself is not counted.
			for (int i = 0; i < _uniqueFields.Count; i++)
			{
				FieldInfo refFieldInfo = GetFieldInfoAt(i);
				if (refFieldInfo.ParentTable == parentTable)
				{
					refBool = true;
					break;
				}
			}

			return refBool;
		}

		//--------------------------------------------------------------------
		private void AddFieldInfo(FieldInfo fieldInfo)
		//--------------------------------------------------------------------
		{
			// View and table parents are deduplicated into their own collections. The FieldInfo
			// itself is always appended, so the field list keeps one entry per row.
			if (fieldInfo.IsViewField)
			{
				if (_uniqueViews.Contains(fieldInfo.ParentView) == false)
				{
					_uniqueViews.Add(fieldInfo.ParentView);
				}
			}
			else
			{
				if (_uniqueTables.Contains(fieldInfo.ParentTable) == false)
				{
					_uniqueTables.Add(fieldInfo.ParentTable);
				}
			}
			
			_uniqueFields.Add(fieldInfo);
		}

		//--------------------------------------------------------------------
		public void AddRow(FieldInfo fieldInfo)
		//--------------------------------------------------------------------
		{
			Criterias supportedCriterias = new Criterias();
			DataRow dataRow = null;

			// The checks below apply only once a row exists. The first row is accepted unless it
			// is a binary field.
			if (this.Rows.Count > 0)
			{
				// Use the criteria type to determine if this
				//  criteria requires a value for proper functionality.
				DataRow currentRow = this.Rows[this.Rows.Count - 1];
				// The Criteria cell stores the operator's SQL text, which starts as
				// Criterias.DefaultCriteria "=", and Find looks that text up. An unrecognised text
				// gives null, which is treated as an operator that needs a value.
				Criteria criteria = supportedCriterias.Find(currentRow[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString());
				
				if (currentRow[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].ToString().Length == 0)
				{
					// For example, a last row with "IS NULL" and an empty Value passes, while "="
					// with an empty Value throws.
					if ((criteria != null) && (criteria.CriteriaType == CriteriaType.NullComparison))
					{
						// No value is OK, because no value is actually required by this criteria.
					}
					else
					{
						throw new ReportDataException("Cannot add another row to Criteria until the previous row has been given a value.");
					}
				}

				if (currentRow[Convert.ToInt32(CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture)].ToString().Length == 0)
				{
					throw new ReportDataException("Cannot add another row to Criteria until the previous row has been given an AND/OR condition.");
				}

				// A view field cannot join table fields, and only fields of the one view already
				// present may be added. Likewise, a table field cannot join view fields.
				if (fieldInfo.IsViewField)
				{
					if (_fieldType == DataTableFieldType.Tables)
					{
						throw new ReportDataException("Cannot add a View field to the Criteria panel when the Criteria panel already contains a Table field.");
					}
					else if ((_uniqueViews.Count > 0) && (_uniqueViews.Contains(fieldInfo.ParentView) == false))
					{
						throw new ReportDataException("Cannot add this View field.  Only one View (and only that View's fields) can be added to Criteria panel.");
					}
				}
				else if (_fieldType == DataTableFieldType.Views)
				{
					throw new ReportDataException("Cannot add a Table field when the Criteria panel already contains a View field.");
				}
			}

			// Binary fields are refused even for the first row, before any state has changed.
			if (fieldInfo.IsBinaryField)
			{
				throw new ReportDataExcludeFieldException("The field '" + fieldInfo.Name + "' is of type '" + fieldInfo.DataType.ToString() + "' and cannot be added to Criteria panel.");
			}

			// The first accepted field fixes the table-or-view mode that the checks above enforce
			// for later rows.
			if (_fieldType == DataTableFieldType.NoFields)
			{
				if (fieldInfo.IsViewField)
				{
					_fieldType = DataTableFieldType.Views;
				}
				else
				{
					_fieldType = DataTableFieldType.Tables;
				}
			}

			// The new row starts with an empty Value and AndOr, so the next AddRow call fails
			// until both are filled. Value may stay empty only for a null comparison.
			dataRow = this.NewRow();
			dataRow[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)] = fieldInfo.Name;
			dataRow[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)] = Criterias.DefaultCriteria;
			dataRow[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)] = "";
			dataRow[Convert.ToInt32(CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture)] = "";
			dataRow[Convert.ToInt32(CriteriaDataTableColumns.ParameterId, CultureInfo.InvariantCulture)] = ParameterDataTable.NO_PARAMETER;
			this.Rows.Add(dataRow);

			// Appended after Rows.Add so the FieldInfo sits at the same index as the new DataRow.
			AddFieldInfo(fieldInfo);
			
			_dirty = true;
		}

		//--------------------------------------------------------------------
		public void RemoveRow(int index)
		//--------------------------------------------------------------------
		{
			if (this.Rows.Count == 0)
			{
				throw new ReportDataException("There must be a row present to remove a row.");
			}
			else if ((index < 0) || (index > this.Rows.Count - 1))
			{
				throw new ReportDataException("Select a row prior to attempting to remove a row.");
			}

			// The FieldInfo is read before removal because the same index is about to be removed
			// from both lists.
			FieldInfo fieldInfo = GetFieldInfoAt(index);

			this.Rows.RemoveAt(index);
			// Removing the same index from the field list keeps rows and FieldInfo entries paired.
			_uniqueFields.RemoveAt(index);

			if (fieldInfo.IsViewField)
			{
				// Clear out the eventual Views table variable if there
				//	are no fields being used.
				if (this.Rows.Count == 0)
				{
					_uniqueViews.Clear();
				}
			}
			else
			{
				// Remove the occurance of the Table in the ArrayList if no
				//  other fields need this Table.  We check or this before
				//  removing the Table because while the Table exists
				//  multiple times in the DataTable due to multiple fields
				//  from the Table being present, removing the Table from the
				//  ArrayList along with these fields is incorrect.
				if (AreAnyFieldsUsingTable(fieldInfo.ParentTable) == false)
				{
					_uniqueTables.Remove(fieldInfo.ParentTable);
				}
			}

			// If all fields have been removed, reset the DataTable Field type
			//	back to 0.
			if (this.Rows.Count == 0)
			{
				_fieldType = DataTableFieldType.NoFields;
			}
			
			_dirty = true;
		}

		//--------------------------------------------------------------------
		public void ClearTable()
		//--------------------------------------------------------------------
		{
			_fieldType = DataTableFieldType.NoFields;

			_uniqueTables.Clear();
			_uniqueViews.Clear();
			_uniqueFields.Clear();
			// DataTable.Clear removes all rows but keeps the columns, so the table can be refilled
			// without rebuilding its schema.
			this.Clear();

			_dirty = false;
		}

		//--------------------------------------------------------------------
		public FieldInfo GetFieldInfoAt(int index)
		//--------------------------------------------------------------------
		{
			FieldInfo refFieldInfo = null;

			// Valid indexes run from 0 to Count-1 of the field list. Anything else raises
			// ReportDataException instead of the ArrayList's own exception.
			if ((index < 0) || (index >= _uniqueFields.Count))
			{
				throw new ReportDataException("Index out of range");
			}

			refFieldInfo = (FieldInfo)_uniqueFields[index];

			return refFieldInfo;
		}

		//--------------------------------------------------------------------
		public void LoadDataTable(DataTable dataTable, ArrayList uniqueFields)
		//--------------------------------------------------------------------
		{
			// BeginLoadData turns off notifications, index maintenance and constraints while rows
			// are imported, and EndLoadData turns them back on. ClearTable runs inside that
			// window, so the old rows and all tracked fields are gone before the import starts.
			this.BeginLoadData();
			ClearTable();

			foreach (DataRow row in dataTable.Rows)
			{
				// ImportRow copies each source row, with its values and row state, into this
				// table.
				this.ImportRow(row);
			}

			this.EndLoadData();

			// uniqueFields must be in the same order as dataTable's rows so that index pairing
			// holds; _fieldType is restored from the first loaded field.
			foreach (FieldInfo fieldInfo in uniqueFields)
			{
				AddFieldInfo(fieldInfo);
				if (_fieldType == DataTableFieldType.NoFields)
				{
					_fieldType = fieldInfo.IsViewField ? DataTableFieldType.Views : DataTableFieldType.Tables;
				}
			}
		}

		//--------------------------------------------------------------------
		public void ResetDirty()
		//--------------------------------------------------------------------
		{
			_dirty = false;
		}

		//--------------------------------------------------------------------
		public TablesCollection UniqueTables
		//--------------------------------------------------------------------
		{
			get { return _uniqueTables; }
		}

		//--------------------------------------------------------------------
		public ViewsCollection UniqueViews
		//--------------------------------------------------------------------
		{
			get { return _uniqueViews; }
		}

		//--------------------------------------------------------------------
		public ArrayList UniqueFields
		//--------------------------------------------------------------------
		{
			// Returns the list itself rather than a copy. Adding or removing entries through it
			// changes the pairing with Rows that GetFieldInfoAt relies on.
			get { return _uniqueFields; }
		}

		//--------------------------------------------------------------------
		public bool ViewExists
		//--------------------------------------------------------------------
		{
			get
			{
				// True only once a view field has fixed the mode. It is false both for table
				// fields and for an empty table.
				return _fieldType == DataTableFieldType.Views;
			}
		}

		//--------------------------------------------------------------------
		public bool Dirty
		//--------------------------------------------------------------------
		{
			get
			{
				return _dirty;
			}
			set
			{
				// Callers can set the flag directly here as well as clearing it through
				// ResetDirty, unlike ParameterDataTable, whose Dirty is read-only.
				_dirty = value;
			}
		}
		
	}
}
