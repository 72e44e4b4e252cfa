/*
 * Keeps report parameters as DataTable rows of id, name and value. AddRow hands out the ids, and
 * UpdateRow, RemoveRow and FindRow use them to locate rows. NO_PARAMETER (-1) stands for no id,
 * and CriteriaDataTable uses it as the default for its ParameterId column. AddRow, UpdateRow and
 * RemoveRow mark the table dirty, while ClearTable and ResetDirty clear the flag.
 */
#region Added namespace references

using System;
using System.Data;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
#endregion


namespace JalviVio.ReportEngine
{
	//--------------------------------------------------------------------
	public class ParameterDataTable: DataTable
	//--------------------------------------------------------------------
	{
		#region Constant Member Variables

		/// <summary>
		/// AddRow never issues this value, because its ids start at 1. FindRow returns null for it
		/// and RemoveRow throws.
		/// </summary>
		public const int NO_PARAMETER = -1;

		#endregion

		#region Private Member Variables

		/// <summary>
		/// Readable only through the Dirty property. It is set by AddRow, UpdateRow and RemoveRow
		/// and cleared by ClearTable and ResetDirty.
		/// </summary>
		private bool _dirty;
		
		#endregion

		#region Constructor
			
		//--------------------------------------------------------------------
		public ParameterDataTable()
		//--------------------------------------------------------------------
		{
			_dirty = false;

			DataColumn dataColumn = null;

			TableName = "Parameters";
			Locale = CultureInfo.InvariantCulture;

			// Columns are added in the order ParameterId, ParameterName, ParameterValue, and cells
			// are read by casting the enum member to int. This order must therefore match those
			// members' numeric values.
			dataColumn = new DataColumn(ParameterDataTableColumns.ParameterId.ToString());
			dataColumn.DataType = Type.GetType("System.Int32");
			dataColumn.ColumnName = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterId);
			dataColumn.Caption = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterId);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(ParameterDataTableColumns.ParameterName.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterName);
			dataColumn.Caption = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterName);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);

			dataColumn = new DataColumn(ParameterDataTableColumns.ParameterValue.ToString());
			dataColumn.DataType = Type.GetType("System.String");
			dataColumn.ColumnName = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterValue);
			dataColumn.Caption = EnumUtility.GetDescription(ParameterDataTableColumns.ParameterValue);
			dataColumn.ReadOnly = false;
			this.Columns.Add(dataColumn);
		}

		#endregion


		#region Public Methods

		//--------------------------------------------------------------------
		public int AddRow(string parameterName, string parameterValue)
		//--------------------------------------------------------------------
		{
			DataRow dataRow = null;
			int parameterId = ParameterDataTable.NO_PARAMETER;

			if (this.Rows.Count == 0)
			{
				// An empty table, including one just cleared, starts numbering at 1.
				parameterId = 1;
			}
			else
			{
				// The new id is one more than the id in the last row, not the largest id. With
				// rows 1, 2 and 5 the next id is 6; with rows 1, 2 and 3, after removing 3 the
				// next id is 3 again.
				parameterId = Convert.ToInt32(this.Rows[this.Rows.Count - 1][Convert.ToInt32(ParameterDataTableColumns.ParameterId, CultureInfo.InvariantCulture)], CultureInfo.InvariantCulture);
				parameterId++;
			}

			dataRow = this.NewRow();
			dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterId, CultureInfo.InvariantCulture)] = parameterId;
			dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterName, CultureInfo.InvariantCulture)] = parameterName;
			dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterValue, CultureInfo.InvariantCulture)] = parameterValue;
			this.Rows.Add(dataRow);

			_dirty = true;

			// The caller keeps this id to update, find or remove the row later.
			return parameterId;
		}

		//--------------------------------------------------------------------
		public void UpdateRow(int parameterId, string parameterName, string parameterValue)
		//--------------------------------------------------------------------
		{
			// Lookup goes through FindRow, so both NO_PARAMETER and an unknown id give null and
			// lead to the exception below.
			DataRow dataRow = FindRow(parameterId);
			
			if (dataRow == null)
			{
				throw new ReportDataException("Could not find Parameter Id [" + parameterId + "] in Parameter Table.");
			}

			dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterName, CultureInfo.InvariantCulture)] = parameterName;
			dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterValue, CultureInfo.InvariantCulture)] = parameterValue;

			_dirty = true;
		}
		
		//--------------------------------------------------------------------
		public void RemoveRow(int parameterId)
		//--------------------------------------------------------------------
		{
			// NO_PARAMETER doubles as the not-found row index here, since a real index is never
			// negative.
			int rowsIndex = ParameterDataTable.NO_PARAMETER;

			if (parameterId != ParameterDataTable.NO_PARAMETER)
			{
				for (int i = 0; i < this.Rows.Count; i++)
				{
					DataRow row = this.Rows[i];

					int currentParameterId = Convert.ToInt32(row[Convert.ToInt32(ParameterDataTableColumns.ParameterId, CultureInfo.InvariantCulture)], CultureInfo.InvariantCulture);
					if (currentParameterId == parameterId)
					{
						rowsIndex = i;
						break;
					}
				}
			}
			
			// An id of NO_PARAMETER is reported as invalid before the not-found case, because the
			// search above was skipped for it.
			if (parameterId == ParameterDataTable.NO_PARAMETER)
			{
				throw new ReportDataException("Invalid Parameter Id passed to RemoveRow.");
			}
			else if (rowsIndex == ParameterDataTable.NO_PARAMETER)
			{
				throw new ReportDataException("Could not find Parameter Id [" + parameterId + "] in Parameter Table.");
			}
			
			this.Rows.RemoveAt(rowsIndex);
			
			_dirty = true;
		}

		//--------------------------------------------------------------------
		public DataRow FindRow(int parameterId)
		//--------------------------------------------------------------------
		{
			DataRow refDataRow = null;

			if (parameterId != ParameterDataTable.NO_PARAMETER)
			{
				// Scans the rows in order and returns the first one whose id matches, or null when
				// none does.
				for (int i = 0; i < this.Rows.Count; i++)
				{
					DataRow row = this.Rows[i];

					int currentParameterId = Convert.ToInt32(row[Convert.ToInt32(ParameterDataTableColumns.ParameterId, CultureInfo.InvariantCulture)], CultureInfo.InvariantCulture);
					if (currentParameterId == parameterId)
					{
						refDataRow = row;
						break;
					}
				}
			}

			return refDataRow;
		}

		//--------------------------------------------------------------------
		public void ClearTable()
		//--------------------------------------------------------------------
		{
			// Rows are removed but the columns stay, so AddRow numbering restarts at 1.
			this.Clear();
			_dirty = false;
		}

		//--------------------------------------------------------------------
		public void ResetDirty()
		//--------------------------------------------------------------------
		{
			_dirty = false;
		}

		#endregion

		#region Public Properties

		//--------------------------------------------------------------------
		public bool Dirty
		//--------------------------------------------------------------------
		{
			get { return _dirty; }
		}

		#endregion
	}
}
