/*
 * Keeps a DataTable of relationship rows, shown as strings, in step with a RelationshipsCollection
 * of the RelationshipInfo objects, so that row i and collection item i describe the same
 * relationship. AddRow, EditRow and RemoveRow check their input, change both stores at the same
 * index and set the dirty flag. Update adds relationships from a collection whose two tables both
 * appear in a SelectionDataTable. LoadDataTable replaces the rows by import and appends the given
 * relationships. Callers clear Dirty with ResetDirty after saving.
 */
using System;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;

using System.Data;
using System.Collections;

namespace JalviVio.ReportEngine
{
    /// <summary>
    /// Represents a series of relationships which may be added, edited or removed from the data table. 
    /// </summary>
    public class RelationshipDataTable : DataTable
    {
        /// <summary>
        /// Set by AddRow, EditRow, RemoveRow and Update; cleared by ClearTable and ResetDirty, so a
        /// LoadDataTable call leaves it false.
        /// </summary>
        private bool _dirty = false;
        /// <summary>
        /// Parallel to Rows: item i holds the RelationshipInfo behind row i, and the index-based
        /// edit and remove depend on that alignment.
        /// </summary>
        private RelationshipsCollection _relationships = new RelationshipsCollection();
        private UserPreferences _userPreferences = null;

        /// <summary>
        /// Only used for serialisation, doesn't initializes the data table.
        /// </summary>
        public RelationshipDataTable(){_userPreferences = null;}

        /// <summary>
        /// Initializes the Data Table Representation.
        /// </summary>
        /// <param name="userPreferences"></param>
        public RelationshipDataTable(UserPreferences userPreferences)
        {
            _dirty = false;
            _relationships = new RelationshipsCollection();
            _userPreferences = null;

            _userPreferences = userPreferences;
            TableName = "Relationships";
            // Invariant culture keeps string comparison and sorting in this table from depending
            // on the machine's culture.
            Locale = CultureInfo.InvariantCulture;

            //primaryColumn
            DataColumn primaryColumn = new DataColumn(RelationshipDataTableColumns.PrimaryColumn.ToString());
            // Every column is a string, so rows hold display text only; the objects themselves
            // live in _relationships.
            primaryColumn.DataType = Type.GetType("System.String");
            // The column is created under the enum name and then renamed to its description, so
            // lookups by name must use the description.
            primaryColumn.ColumnName = EnumUtility.GetDescription(RelationshipDataTableColumns.PrimaryColumn);
            primaryColumn.Caption = EnumUtility.GetDescription(RelationshipDataTableColumns.PrimaryColumn);

            this.Columns.Add(primaryColumn);

            //operator
            DataColumn operatorColumn = new DataColumn(RelationshipDataTableColumns.Operator.ToString());
            operatorColumn.DataType = Type.GetType("System.String");
            operatorColumn.ColumnName = EnumUtility.GetDescription(RelationshipDataTableColumns.Operator);
            operatorColumn.Caption = EnumUtility.GetDescription(RelationshipDataTableColumns.Operator);

            this.Columns.Add(operatorColumn);

            //foreign column
            DataColumn foreignColumn = new DataColumn(RelationshipDataTableColumns.ForeignColumn.ToString());
            foreignColumn.DataType = Type.GetType("System.String");
            foreignColumn.ColumnName = EnumUtility.GetDescription(RelationshipDataTableColumns.ForeignColumn);
            foreignColumn.Caption = EnumUtility.GetDescription(RelationshipDataTableColumns.ForeignColumn);

            this.Columns.Add(foreignColumn);

            //join Type
            DataColumn joinTypeColumn = new DataColumn(RelationshipDataTableColumns.JoinType.ToString());
            joinTypeColumn.DataType = Type.GetType("System.String");
            joinTypeColumn.ColumnName = EnumUtility.GetDescription(RelationshipDataTableColumns.JoinType);
            joinTypeColumn.Caption = EnumUtility.GetDescription(RelationshipDataTableColumns.JoinType);

            this.Columns.Add(joinTypeColumn);
        }

        /// <summary>
        /// Overwrites the cells of an existing row in place and swaps the stored object at the same
        /// index; EditRow checks the index first.
        /// </summary>
        private void EditRelationship(int index, RelationshipInfo relation)
        {
            DataRow addRow = this.Rows[index];

            // The enum is turned into its integer value to index cells by position, which works
            // only while the constructor adds the columns in the same order as the enum values.
            addRow[Convert.ToInt32(RelationshipDataTableColumns.PrimaryColumn, CultureInfo.InvariantCulture)] = relation.PrimaryColumn.ShortName;
            addRow[Convert.ToInt32(RelationshipDataTableColumns.Operator, CultureInfo.InvariantCulture)] = EnumUtility.GetDescription(relation.OperatorType);
            addRow[Convert.ToInt32(RelationshipDataTableColumns.ForeignColumn, CultureInfo.InvariantCulture)] = relation.ForeignColumn.ShortName;
            addRow[Convert.ToInt32(RelationshipDataTableColumns.JoinType, CultureInfo.InvariantCulture)] = EnumUtility.GetDescription(relation.JoinType);

            // Replacing at the same index keeps the collection aligned with the edited row.
            _relationships.ReplaceAt(index, relation);
        }

        /// <summary>
        /// Writes the same four cell values as EditRelationship, but on a new row appended at the
        /// end.
        /// </summary>
        private void AddRelationship(RelationshipInfo relation)
        {
            DataRow addRow = this.NewRow();

            addRow[Convert.ToInt32(RelationshipDataTableColumns.PrimaryColumn, CultureInfo.InvariantCulture)] = relation.PrimaryColumn.ShortName;
            addRow[Convert.ToInt32(RelationshipDataTableColumns.Operator, CultureInfo.InvariantCulture)] = EnumUtility.GetDescription(relation.OperatorType);
            addRow[Convert.ToInt32(RelationshipDataTableColumns.ForeignColumn, CultureInfo.InvariantCulture)] = relation.ForeignColumn.ShortName;
            addRow[Convert.ToInt32(RelationshipDataTableColumns.JoinType, CultureInfo.InvariantCulture)] = EnumUtility.GetDescription(relation.JoinType);

            this.Rows.Add(addRow);
            // Appended after the row, so both end up at the same last index.
            _relationships.Add(relation);
        }

        /// <summary>
        /// Linear scan over the stored objects using ==, so the equality that RelationshipInfo's ==
        /// gives decides what counts as a duplicate.
        /// </summary>
        private bool Contains(RelationshipInfo relationToFind)
        {
            bool found = false;

            foreach (RelationshipInfo r in _relationships)
            {
                if (r == relationToFind)
                {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Adds a row to the table.
        /// </summary>
        /// <param name="relation"></param>
        public void AddRow(RelationshipInfo relation)
        {
            // A duplicate throws and leaves both the rows and the dirty flag unchanged.
            if (Contains(relation))
            {
                throw new ReportDataRelationshipAlreadyPresentException("Relationship already exists.");
            }

            AddRelationship(relation);
            _dirty = true;
        }
            
        /// <summary>
        /// Edits a row in the table.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="relation"></param>
		public void EditRow(int index, RelationshipInfo relation)
		{
			// The valid range is 0 to Rows.Count - 1; on an empty table the upper bound is -1, so
			// every index throws.
			if (index < 0 || index > Rows.Count - 1)
			{
				throw new ReportDataException("Invalid index, no relationship exists at that index.");
			}

			EditRelationship(index, relation);
			_dirty = true;
		}

		/// <summary>
		/// Removes a row from the table
		/// </summary>
		/// <param name="index"></param>
		public void RemoveRow(int index)
		{
			if (index < 0 || index > Rows.Count - 1)
			{
				throw new ReportDataException("Invalid index, no relationship exists at that index.");
			}

			// Removing from both stores at the same index keeps later rows and objects aligned,
			// since both shift down by one.
			Rows.RemoveAt(index);
			_relationships.RemoveAt(index);
			_dirty = true;
		}

        /// <summary>
        /// Updates relationships between selections.
        /// </summary>
        /// <param name="selectionDataTable"></param>
        /// <param name="relationships"></param>
        public void Update(SelectionDataTable selectionDataTable, RelationshipsCollection relationships)
        {
            // Update only adds and never removes relationships whose tables have left the
            // selection.
            foreach (RelationshipInfo rel in relationships)
            {
                if (!Contains(rel))
                {
                    // A relationship is added only when both of its tables are among the
                    // selection's unique tables and they are different tables; for example, a join
                    // from a table to itself is skipped even when that table is selected.
                    if (selectionDataTable.UniqueTables.Find(rel.PrimaryColumn.TableName) != null)
                    {
                        if (selectionDataTable.UniqueTables.Find(rel.ForeignColumn.TableName) != null)
                        {
                            if (rel.PrimaryColumn.TableName != rel.ForeignColumn.TableName)
                            {
                                try
                                {
                                    // AddRow already sets the dirty flag when it succeeds.
                                    AddRow(rel);
                                    _dirty = true;
                                }
                                catch (ReportDataRelationshipAlreadyPresentException)
                                {
                                    // its ok, just means it's already in the table
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Clears all rows from the table.
        /// </summary>
        public void ClearTable()
        {
            // Clears both stores together; DataTable.Clear removes the rows but keeps the columns.
            _relationships.Clear();
            Clear();
            _dirty = false;
        }

        /// <summary>
        /// Loads the relationships from another table into the table collection.
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="uniqueRelationships"></param>
        public void LoadDataTable(DataTable dataTable, ArrayList uniqueRelationships)
        {
            // BeginLoadData suspends notifications, index maintenance and constraints while rows
            // are imported, until EndLoadData is called.
            BeginLoadData();
            // Runs inside the load, so old rows and objects are discarded and the dirty flag is
            // reset before the import.
            ClearTable();

            foreach (DataRow row in dataTable.Rows)
            {
                // ImportRow copies each row's values and state, matching columns by name, so the
                // source table needs the same description-based column names.
                ImportRow(row);
            }

            EndLoadData();

            // Appended without a duplicate check or any matching against the imported rows; the
            // caller must pass them in row order for EditRow and RemoveRow to stay aligned.
            foreach (RelationshipInfo rel in uniqueRelationships)
            {
                _relationships.Add(rel);
            }
        }

        /// <summary>
        /// Resets the dirty flag, it is reset when the table is saved.
        /// </summary>
        public void ResetDirty()
        {
            _dirty = false;
        }

        /// <summary>
        /// Gets the unique relationships in the data table
        /// </summary>
        public RelationshipsCollection Relations
        {
            // Returns the live collection, so changes made through it bypass the rows and the
            // dirty flag.
            get { return _relationships; }
        }
        
        /// <summary>
        /// Gets a value indicating if the selectionDataTable has been changed but not saved to a report
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
        }
    }
}
