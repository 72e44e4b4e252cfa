/*
 * Turns a report definition (selected fields, criteria rows, relationships and parameter values)
 * into one SELECT statement with quoted, optionally catalog- and schema-qualified identifiers.
 * BuildSQL first checks that tables or views exist. BuildSQLParts then settles which name prefixes
 * are needed and builds the select list, WHERE text, FROM clause, row limit and ORDER BY in turn,
 * storing them in _sqlParts for AssembleSQL to join. The ANSI standard setting chooses how joins
 * are written: Ansi89 lists tables comma-separated and puts join conditions in WHERE, while Ansi92
 * builds JOIN syntax from the relationships. The Ansi92 FROM builders record whether some table
 * stays unjoined, and BuildSQL can then ask the user before returning the statement.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Data;
using System.Globalization;
using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.SQLBuilder
{
	/// <summary>
	/// Each build step is virtual, so a derived class can replace one clause while BuildSQL keeps
	/// the order of the steps. The instance keeps state between calls: SetPrefixesNeeded only ever
	/// turns the prefix flags on, so they carry into later builds.
	/// </summary>
	public class Ansi92SqlBuilder : ISqlBuilderBase
	{
		#region Variables

		// Quoting characters based on engine
		protected string _beginQuoteCharacter = null;
		/// <summary>
		/// This and _beginQuoteCharacter wrap every catalog, schema, table, column and alias name;
		/// with the defaults a column Name becomes "Name".
		/// </summary>
		protected string _endQuoteCharacter = null;
		/// <summary>
		/// Goes between qualifier parts and between a table name and its column, giving
		/// "Orders"."Id" with the defaults.
		/// </summary>
		protected string _fieldDelimiter = ".";
		/// <summary>
		/// Zero means no row limit; any other value makes BuildMaxRows emit a ROWNUM condition.
		/// </summary>
		protected int _maxRows = 0;
		
		/// <summary>
		/// Turned on by SetPrefixesNeeded when selected tables come from different catalogs; once
		/// on, MakeFullTableName puts the catalog in front of every table name.
		/// </summary>
		protected bool _useCatalogPrefix = false;
		/// <summary>
		/// Turned on when selected tables differ in schema or catalog; a name whose schema is empty
		/// still gets no schema part.
		/// </summary>
		protected bool _useSchemaPrefix = false;
		/// <summary>
		/// Cleared and set by the Ansi92 FROM builders when some table is joined by no
		/// relationship; BuildSQL reads it to decide whether to warn.
		/// </summary>
		protected bool _cartesianQuery = false;
		/// <summary>
		/// When true, BuildSQL shows a Yes/No dialog for a query with unrelated tables; when false
		/// it returns the SQL without asking.
		/// </summary>
		protected bool _displayErrors = true;
		/// <summary>
		/// Backing value of UseANSI89; setting that property also sets _ansiStandard.
		/// </summary>
		protected bool _useANSI89 = false;
		/// <summary>
		/// When true, criteria tied to a parameter get the parameter's stored value written into
		/// the SQL; when false they get a ? placeholder.
		/// </summary>
		protected bool _embedParameterValues = true;
		/// <summary>
		/// Chooses the separator after each criteria and relation condition: a newline when true, a
		/// single space otherwise.
		/// </summary>
		protected bool _addNewLineAfterCriteria = false;
		/// <summary>
		/// Holds the clauses from the last BuildSQLParts call and is null until then; AssembleSQL
		/// reads it.
		/// </summary>
		protected SqlParts _sqlParts = null;
		/// <summary>
		/// Decides how BuildWhere and BuildTableFrom express joins; the UseANSI89 and AnsiStandard
		/// setters change it.
		/// </summary>
		protected AnsiStandard _ansiStandard = AnsiStandard.Ansi89;

		#endregion
		#region Constructors

		/// <summary>
		/// Uses the double quote for identifiers and a dot between name parts.
		/// </summary>
		public Ansi92SqlBuilder()
		{
			_beginQuoteCharacter = "\"";
			_endQuoteCharacter = "\"";
			_fieldDelimiter = ".";
		}
		/// <summary>
		/// Takes the quote pair and separator from the delimiters, so engines with other identifier
		/// quoting share the same build code.
		/// </summary>
		public Ansi92SqlBuilder(SqlDelimiters sqlDelimiters)
		{
			_beginQuoteCharacter = sqlDelimiters.StartDelimiter;
			_endQuoteCharacter = sqlDelimiters.EndDelimiter;
			_fieldDelimiter = sqlDelimiters.FieldSeparator;
		}
		#endregion
		#region Methods

		#region Helper Methods

		/// <summary>
		/// Strings and dates are wrapped in single quotes with inner quotes doubled, so O'Brien
		/// becomes 'O''Brien'. A numeric field's value must parse as an invariant-culture double or
		/// an exception stops the build: 12.5 passes, abc does not. Any other value is written as
		/// its ToString text.
		/// </summary>
		protected virtual string GetValueString(FieldInfo criteriaField, object objectValue)
		{
			if(criteriaField.IsStringField || criteriaField.IsDateField)
				return string.Format(CultureInfo.InvariantCulture, "'{0}'", Convert.ToString(objectValue, CultureInfo.InvariantCulture).Replace("'", "''"));
			else
			{
				double number;
				if(criteriaField.IsNumericField && !double.TryParse(Convert.ToString(objectValue, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				{
					throw new ApplicationException("Value [" + objectValue + "] is not a valid number for field.");
				}
				return objectValue.ToString();
			}
		}

		#endregion

		#region SQL Build Methods

		/// <summary>
		/// With _maxRows at 25 this gives "ROWNUM &lt;= 25 " with a trailing space; at zero it
		/// gives an empty string, which AssembleSQL treats as no limit.
		/// </summary>
		protected virtual string BuildMaxRows()
		{
			StringBuilder maxRows = new StringBuilder();

			if(_maxRows != 0)
			{
				maxRows.AppendFormat("ROWNUM <= {0} ",_maxRows);
			}

			return maxRows.ToString();
		}

		/// <summary>
		/// Build The Select Items to be appended to the Select Clause
		/// </summary>
		protected virtual string BuildSelect(SelectionDataTable selectionDataTable)
		{
			// Only rows whose Visible column is true enter the list. Each is written as the
			// qualified table name, the delimiter and the quoted field, plus a quoted AS alias
			// when the Alias column is non-empty; for a view field the view name qualifies the
			// column.
			StringBuilder selectitems = new StringBuilder();

			for(int i = 0; i < selectionDataTable.Rows.Count; i++)
			{
				DataRow row = selectionDataTable.Rows[i];

				FieldInfo fieldInfo = selectionDataTable.GetFieldInfoAt(i);
				bool isSelected = (bool)row[Convert.ToInt32(SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture)];

				if(isSelected)
				{
					
					string fullTableName = string.Empty;
					if(fieldInfo.IsViewField)
					{
						fullTableName = MakeFullTableName(fieldInfo.ParentView.ViewName);
					}
					else
					{
						fullTableName = MakeFullTableName(fieldInfo.ParentTable.TableName);
					}
							
					selectitems.AppendFormat("{0}{1}{2}",
						fullTableName,
						FieldDelimiter,
						EncloseInQuotedCharacters(row[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString()));

					if(row[Convert.ToInt32(SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture)].ToString().Length != 0)
					{
						selectitems.AppendFormat(" AS {0}",
							EncloseInQuotedCharacters(row[Convert.ToInt32(SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture)].ToString()));
					}

					selectitems.Append(", ");
				}
			}
				
			// At least one visible row is required here, since the removal takes the two
			// characters of the trailing ", " after the last item.
			selectitems.Remove(selectitems.Length - 2, 2);
			return selectitems.ToString();
		}

		/// <summary>
		/// Writes each relationship whose primary and foreign tables are both selected as a
		/// condition such as "A"."Id" = "B"."AId", joined by AND. BuildWhere uses the result only
		/// in Ansi89 mode.
		/// </summary>
		protected virtual string BuildWhereRelations(SelectionDataTable selectionDataTable, RelationshipDataTable relationshipDataTable)
		{
			StringBuilder where = new StringBuilder();
			string separator = " ";

			if (this._addNewLineAfterCriteria)
				separator = Environment.NewLine;

			foreach(RelationshipInfo relation in relationshipDataTable.Relations)
			{
				
				if(	selectionDataTable.UniqueTables.Find(relation.PrimaryColumn.TableName) != null &&
					selectionDataTable.UniqueTables.Find(relation.ForeignColumn.TableName) != null)
				{
					// AND goes before every condition but the first; each condition already ends
					// with the separator, so with spaces two conditions read "x = y  AND z = w ".
					if(where.Length > 0)
					{
						where.AppendFormat(CultureInfo.InvariantCulture, " AND{0}", separator);
					}

					where.AppendFormat(CultureInfo.InvariantCulture, "{0}{1}{2} {3} {4}{5}{6}{7}",
						MakeFullTableName(relation.PrimaryColumn.TableName),
						FieldDelimiter,
						EncloseInQuotedCharacters(relation.PrimaryColumn.Name),
						EnumUtility.GetDescription(relation.OperatorType),
						MakeFullTableName(relation.ForeignColumn.TableName),
						FieldDelimiter,
						EncloseInQuotedCharacters(relation.ForeignColumn.Name),
						separator);
				}
			}
			
			return where.ToString();
		}

		/// <summary>
		/// Works through the criteria rows in table order. Each row writes an optional left
		/// parenthesis, the qualified quoted field, the operator text and value, and an optional
		/// right parenthesis, then its AndOr word when another row follows, so the last row's AndOr
		/// is never written.
		/// </summary>
		protected virtual string BuildWhere(SelectionDataTable selectionDataTable, CriteriaDataTable criteriaDataTable, RelationshipDataTable relationshipDataTable, ParameterDataTable parameterDataTable)
		{
			StringBuilder where = new StringBuilder();
			Criterias criterias = new Criterias();
			Criteria criteria;
			string seperator = " ";

			if (this._addNewLineAfterCriteria)
				seperator = Environment.NewLine;

			if(criteriaDataTable.Rows.Count > 0)
			{
				for(int i = 0; i < criteriaDataTable.Rows.Count; i++)
				{
					DataRow row = criteriaDataTable.Rows[i];

					FieldInfo fieldInfo = criteriaDataTable.GetFieldInfoAt(i);

					string fullTableName;
					if(fieldInfo.IsViewField)
					{
						fullTableName = MakeFullTableName(fieldInfo.ParentView.ViewName);
					}
					else
					{
						fullTableName = MakeFullTableName(fieldInfo.ParentTable.TableName);
					}

					string fieldName = row[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString();
					if(row[Convert.ToInt32(CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture)].ToString().Length != 0)
					{
						where.Append(row[Convert.ToInt32(CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture)].ToString() + " ");
					}

					where.Append(fullTableName + FieldDelimiter + EncloseInQuotedCharacters(fieldName) + " ");

					// The Criteria column holds the operator text; for Between, Like and In it is
					// a format template with a {0} slot. Criterias.Find maps that text to its
					// CriteriaType.
					string criteriaItem = row[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString();
					string objectItem = row[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].ToString();

					//Begin parameter replace 
					criteria = criterias.Find(criteriaItem);
					// A ParameterId of -1 marks a fixed value; any other id replaces the Value
					// column with either the parameter's stored value or a ? placeholder.
					int parameterId = Convert.ToInt32(row[Convert.ToInt32(CriteriaDataTableColumns.ParameterId, CultureInfo.InvariantCulture)], CultureInfo.InvariantCulture);
					if(parameterId != -1)
					{
						if(EmbedParameterValues)
						{
							DataRow dataRow = parameterDataTable.FindRow(parameterId);
							if(dataRow == null)
							{
								// A parameter id missing from the parameter table stops the build
								// instead of producing SQL with no value.
								throw new ApplicationException("Could not find Parameter Id ["+parameterId+"] in Parameter Table.");
							}
							objectItem = dataRow[Convert.ToInt32(ParameterDataTableColumns.ParameterValue, CultureInfo.InvariantCulture)].ToString();
						}
						else
						{
							objectItem = "?";
						}
					}


					// Example: a Comparison row with operator = on a string field with value Smith
					// gives = 'Smith'; the same row bound to a parameter with embedding off gives
					// = ?.
					switch(criteria.CriteriaType)
					{
						// The operator text carries the whole test, so no value is added.
						case CriteriaType.NullComparison:
							where.Append(criteriaItem);
							break;
						// The value goes into the template as it stands, with no quoting from
						// GetValueString.
						case CriteriaType.Between:
							where.AppendFormat(criteriaItem, objectItem);
							break;
						case CriteriaType.Comparison:
							if(parameterId != -1 && EmbedParameterValues == false)
							{
								where.AppendFormat("{0} ?", criteriaItem);
							}
							else
							{
								where.AppendFormat("{0} {1}", criteriaItem, GetValueString(fieldInfo, objectItem));
							}
							break;
						case CriteriaType.Like:
							// The value stands inside the template's quotes, so its own quotes are doubled.
							where.AppendFormat(criteriaItem, objectItem.Replace("'", "''"));
							break;
						case CriteriaType.In:
							// A list from the values dialog comes formatted; an embedded parameter is one raw value.
							where.AppendFormat(criteriaItem, parameterId != -1 && EmbedParameterValues ? GetValueString(fieldInfo, objectItem) : objectItem);
							break;
					}

					if(row[Convert.ToInt32(CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture)].ToString().Length != 0)
					{
						where.Append(" " + row[Convert.ToInt32(CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture)].ToString());
					}

					// Row i's AndOr value joins it to row i+1.
					if(i+1 < criteriaDataTable.Rows.Count)
					{
						where.AppendFormat(" {0}{1}", row[Convert.ToInt32(CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture)], seperator);
					}

				}
			}

			// In Ansi89 mode with tables rather than a view, the joins live in WHERE. The user
			// criteria are wrapped in parentheses and ANDed ahead of the relation conditions, e.g.
			// ("A"."X" = 1) AND "A"."Id" = "B"."AId". With no criteria, the relation conditions
			// stand alone.
			if(_ansiStandard == AnsiStandard.Ansi89 && !selectionDataTable.ViewExists)
			{
				string whereRelations = string.Empty;
				whereRelations = BuildWhereRelations(selectionDataTable, relationshipDataTable);
				if(whereRelations.Length > 0)
				{
					if(where.Length > 0)
					{
						where.Insert(0, "(");
						where.AppendFormat(") AND{0}",seperator);
					}
					where.Append(whereRelations);
				}
			}

			return where.ToString();
		}
		/// <summary>
		/// Each selected row, visible or not, whose SortType is set and not None adds the qualified
		/// field followed by its SortType text. Identical entries are kept once, in row order, and
		/// the result is empty when no row qualifies.
		/// </summary>
		protected virtual string BuildOrderBy(SelectionDataTable selectionDataTable)
		{
			StringBuilder orderBy = new StringBuilder();

			StringCollection orderByItems = new StringCollection();

			for(int i = 0; i < selectionDataTable.Rows.Count; i++)
			{
				DataRow row = selectionDataTable.Rows[i];
				FieldInfo fieldInfo = selectionDataTable.GetFieldInfoAt(i);
				string sort = "";

				string fullTableName;

				if(fieldInfo.IsViewField)
				{
					fullTableName = MakeFullTableName(fieldInfo.ParentView.ViewName);
				}
				else
				{
					fullTableName = MakeFullTableName(fieldInfo.ParentTable.TableName);
				}

				string field = row[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].ToString();

				sort = row[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)].ToString();
				if(sort.Length != 0 && sort != "None")
				{
					string text = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
						fullTableName, FieldDelimiter, EncloseInQuotedCharacters(field));
					string orderByItem = string.Format(CultureInfo.InvariantCulture, "{0} {1}", text, sort);
					if(!orderByItems.Contains(orderByItem))
					{
						orderByItems.Add(orderByItem);
					}
				}
			}

			if(orderByItems.Count > 0)
			{
				orderBy.Append("ORDER BY ");
				for(int i = 0; i < orderByItems.Count; i++)
				{
					if(i != orderByItems.Count-1)
					{
						orderBy.AppendFormat("{0}, ", orderByItems[i]);
					}
					else
					{
						orderBy.AppendFormat("{0}", orderByItems[i]);
					}
				}
			}
				
			return orderBy.ToString();
		}

		/// <summary>
		/// Only the first view in UniqueViews is used. The removal takes just the comma at
		/// Length-2, so the result is FROM "V" with a trailing space.
		/// </summary>
		protected virtual string BuildViewFrom(SelectionDataTable selectionDataTable)
		{
			StringBuilder From = new StringBuilder("FROM ");
			
			foreach(ViewInfo view in selectionDataTable.UniqueViews)
			{
				From.AppendFormat("{0}, ", MakeFullTableName(view.ViewName));				
				break;
			}

			From.Remove(From.Length - 2, 1);

			return From.ToString();
		}

		/// <summary>
		/// Builds groups of joined tables. It picks an unadded table with the most related tables
		/// and joins it to another table through the first relation that touches it. For each
		/// relation linking an added table and an unadded one, it then wraps the group as New JOIN
		/// (group) ON conditions. A group closes, marked cartesian, when a pass adds nothing or the
		/// picked table has no relation. Groups repeat until all tables are added and are
		/// comma-separated after FROM.
		/// </summary>
		protected virtual string BuildTableFromMultipleTables(SelectionDataTable selectionDataTable, RelationshipDataTable relationshipDataTable, TablesCollection uniqueTables)
		{
			StringBuilder between = new StringBuilder();
			StringCollection tableNames = new StringCollection();
			ArrayList tablesAdded = new ArrayList();

			string leftTable = "";
			string leftColumn = "";
			string rightTable = "";
			string rightColumn = "";

			TableInfo tableInfo = null;

			bool tryAgain = true;
			_cartesianQuery = false;
			while(tryAgain == true)
			{
				//find an unused table with the maximum number of links
				bool foundTable = false;
				tableInfo = null;

				foreach(TableInfo tInfo in uniqueTables)
				{
					// Added names are stored fully qualified, so lookups must qualify too.
					if(!tablesAdded.Contains(MakeFullTableName( tInfo.TableName)))
					{
						if(tableInfo == null)
						{
							tableInfo = tInfo;
						}
						else
						{
							if(tableInfo.RelatedTables.Count < tInfo.RelatedTables.Count)
							{
								tableInfo = tInfo;
							}
						}
					}
				}

				foreach(RelationshipInfo relation in relationshipDataTable.Relations)
				{
					bool isValidRelation = false;
					if(relation.PrimaryColumn.TableName == tableInfo.TableName)
					{
						isValidRelation = true;
					}
					else if(relation.ForeignColumn.TableName == tableInfo.TableName)
					{
						isValidRelation = true;
					}

					// A relationship from a table to itself would join the table with itself, so
					// it is skipped.
					if(isValidRelation && relation.PrimaryColumn.TableName == relation.ForeignColumn.TableName)
						isValidRelation = false;

					if(isValidRelation)
					{
						string joinConditions = BuildJoinConditions(relationshipDataTable, tableInfo, relation);
					
						GetNames(tableInfo,relation,ref leftTable,ref leftColumn,ref rightTable,ref rightColumn);

						between.AppendFormat(
							"{0} {1} {2} ON {3}",
							leftTable,
							EnumUtility.GetDescription(relation.JoinType),
							rightTable,
							joinConditions);

						// Add tables to arraylist
						tablesAdded.Add(leftTable);
						tablesAdded.Add(rightTable);
						foundTable = true;
						break;
					}

				}

				if(foundTable)
				{
					while(tablesAdded.Count != uniqueTables.Count) 
					{

						int previousCount = tablesAdded.Count;

						//Add other tables now and update joiner
						foreach(RelationshipInfo relation in relationshipDataTable.Relations)
						{
							tableInfo = null;
							if(relation.PrimaryColumn.TableName != relation.ForeignColumn.TableName)
							{
								if(tablesAdded.Contains(MakeFullTableName(relation.PrimaryColumn.TableName))
									&& !tablesAdded.Contains(MakeFullTableName(relation.ForeignColumn.TableName)))
								{
									tableInfo = uniqueTables.Find(relation.ForeignColumn.TableName);
								}

								if(tableInfo == null && tablesAdded.Contains(MakeFullTableName(relation.ForeignColumn.TableName))
									&& !tablesAdded.Contains(MakeFullTableName(relation.PrimaryColumn.TableName)))
								{
									tableInfo = uniqueTables.Find(relation.PrimaryColumn.TableName);
								}
							}

							if(tableInfo != null)
							{
								StringBuilder joinBuilder = new StringBuilder();
								StringBuilder joinSuffix = new StringBuilder();
								string joinConditions = BuildJoinConditions(relationshipDataTable, tableInfo, relation);

								GetNames(tableInfo,relation,ref leftTable,ref leftColumn,ref rightTable,ref rightColumn);

								if(!tablesAdded.Contains(leftTable))
								{
									tablesAdded.Add(leftTable);
								}

								if(!tablesAdded.Contains(rightTable))
								{
									tablesAdded.Add(rightTable);
								}

								joinBuilder.AppendFormat("{0} {1} (", 
									leftTable, EnumUtility.GetDescription(relation.JoinType));

								joinSuffix.AppendFormat(") ON {0}", joinConditions);
		

								between.Insert(0, joinBuilder);
								between.Append(joinSuffix);
							}
						}
						// No relation linked an added table to a missing one in this pass, so the
						// remaining tables cannot join this group.
						if(previousCount == tablesAdded.Count)
						{
							// Cartesian product
							// Or table on relations does not have left side or right side set to it.
							_cartesianQuery = true;
							break;
						}
					}
				}
				else
				{
					// cartesian product
					string nameCurrentTable = MakeFullTableName(tableInfo.TableName);
					// With no usable relation, the table becomes its own FROM entry.
					between.Append(nameCurrentTable);
					tablesAdded.Add(nameCurrentTable);
					_cartesianQuery = true;
				}

				tableNames.Add(between.ToString());
				between.Remove(0, between.Length);

				// Repeat while any table is still unplaced; each pass adds the picked table, so
				// the count grows every time.
				tryAgain = tablesAdded.Count < uniqueTables.Count;
			}

			between.Append("FROM ");

			foreach(string name in tableNames)
			{
				if(name != tableNames[0])
				{
					between.Append(", ");
				}
				between.Append(name);
			}
			return between.ToString();
		}

		/// <summary>
		/// Keeps relationships whose two tables are both selected and different. For each
		/// relationship not yet used, it gathers the unused ones sharing either of its tables.
		/// Whichever endpoint is shared by more of them becomes the left table, and each gathered
		/// relationship appends its join type, the other table and an ON condition. Groups are
		/// separated by commas, and selected tables touched by no relationship are appended alone
		/// and mark the query cartesian.
		/// </summary>
		protected virtual string BuildTableFromMultipleTables2(SelectionDataTable selectionDataTable, RelationshipDataTable relationshipDataTable)
		{
			StringBuilder between = new StringBuilder();
			ArrayList relationsToUse = new ArrayList();
			_cartesianQuery = false;
			SetPrefixesNeeded(selectionDataTable);

			foreach(RelationshipInfo relation in relationshipDataTable.Relations)
			{
				// look for connecting relations
				if(	selectionDataTable.UniqueTables.Find(relation.PrimaryColumn.TableName) != null &&
					selectionDataTable.UniqueTables.Find(relation.ForeignColumn.TableName) != null)
				{
					bool isValidRelation = true;
					if(relation.PrimaryColumn.TableName == relation.ForeignColumn.TableName)
						isValidRelation = false;

					if(isValidRelation)
					relationsToUse.Add(relation);
				}
			}

			ArrayList usedRelationships = new ArrayList();
			ArrayList tablesAdded = new ArrayList();
			between.Append("FROM ");

			foreach(RelationshipInfo relation in relationsToUse)
			{
				if(!usedRelationships.Contains(relation))
				{
					ArrayList similarRelations = new ArrayList();
					TableInfo primaryTable = selectionDataTable.UniqueTables.Find(relation.PrimaryColumn.TableName);
					TableInfo foreignTable = selectionDataTable.UniqueTables.Find(relation.ForeignColumn.TableName);

					int numberOfPrimaryMatches = 1;
					int numberOfForeignMatches = 1;

					similarRelations.Add(relation);

					foreach(RelationshipInfo checkRelation in relationsToUse)
					{
						if(relation != checkRelation && !usedRelationships.Contains(checkRelation))
						{
							TableInfo tmpPrimaryTable = selectionDataTable.UniqueTables.Find(checkRelation.PrimaryColumn.TableName);
							TableInfo tmpForeignTable = selectionDataTable.UniqueTables.Find(checkRelation.ForeignColumn.TableName);

							if(tmpPrimaryTable == primaryTable || tmpForeignTable == primaryTable)
							{
								numberOfPrimaryMatches++;
								if(!similarRelations.Contains(checkRelation))
								{
									similarRelations.Add(checkRelation);
								}
							}

							if(tmpPrimaryTable == foreignTable || tmpForeignTable == foreignTable)
							{
								numberOfForeignMatches++;
								if(!similarRelations.Contains(checkRelation))
								{
									similarRelations.Add(checkRelation);
								}
							}
						}
					}

					TableInfo leftSideTable = null;

					// Both counts start at 1 for the relationship itself. If the primary table
					// appears in 3 gathered relationships and the foreign table in 2, the primary
					// table leads; at 2 and 2 the primary table still leads.
					if(numberOfPrimaryMatches >= numberOfForeignMatches)
					{
						leftSideTable = primaryTable;
					}
					else
					{
						leftSideTable = foreignTable;
					}

					string fullLeftSideTableName = MakeFullTableName(leftSideTable.TableName);
					between.Append(fullLeftSideTableName);

					foreach(RelationshipInfo nextRelation in similarRelations)
					{
						string tempTableName;
						string tempColumnName;
						string tempJoinColumnName;

						// When the left table is not the primary side, the primary table is the
						// one joined, and the left-side column comes from the foreign column name.
						if(nextRelation.PrimaryColumn.TableName == leftSideTable.TableName)
						{
							tempTableName = MakeFullTableName(nextRelation.ForeignColumn.TableName);
							
							tempJoinColumnName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
								tempTableName,
								FieldDelimiter,
								EncloseInQuotedCharacters(nextRelation.ForeignColumn.Name));

							tempColumnName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
								fullLeftSideTableName,
								FieldDelimiter,
								EncloseInQuotedCharacters(nextRelation.PrimaryColumn.Name));
						}
						else
						{
							tempTableName = MakeFullTableName(nextRelation.PrimaryColumn.TableName);
							
							tempJoinColumnName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
								tempTableName,
								FieldDelimiter,
								EncloseInQuotedCharacters(nextRelation.PrimaryColumn.Name));

							tempColumnName = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
								fullLeftSideTableName,
								FieldDelimiter,
								EncloseInQuotedCharacters(nextRelation.ForeignColumn.Name));
						}

						if(!tablesAdded.Contains(fullLeftSideTableName))
							tablesAdded.Add(fullLeftSideTableName);

						if(!tablesAdded.Contains(tempTableName))
							tablesAdded.Add(tempTableName);

						between.AppendFormat(" {0} ", EnumUtility.GetDescription(nextRelation.JoinType));
						between.Append(tempTableName);
						between.AppendFormat(" ON {0} {1} {2}", 
							tempColumnName, EnumUtility.GetDescription(nextRelation.OperatorType), tempJoinColumnName);

						usedRelationships.Add(nextRelation);
					}
					between.Append(", ");
				}
			}

			foreach(TableInfo table in selectionDataTable.UniqueTables)
			{
				string fullTableName = MakeFullTableName(table.TableName);
				if(!tablesAdded.Contains(fullTableName))
				{
					between.AppendFormat("{0}, ", fullTableName);
					_cartesianQuery = true;
				}
			}

			// Drops the trailing ", " left by the last group or unrelated table.
			if(between[between.Length - 2] == ',')
				between.Remove(between.Length - 2, 2);

			return between.ToString();
		}

		/// <summary>
		/// Uses only the first selected table; BuildTableFrom calls this when one table is
		/// involved.
		/// </summary>
		protected virtual string BuildTableFromSingleTable(SelectionDataTable selectionDataTable)
		{
			StringBuilder from = new StringBuilder();

			from.Append("FROM ");
			from.Append(MakeFullTableName(selectionDataTable.UniqueTables[0].TableName));
			
			return from.ToString();
		}

		/// <summary>
		/// The collection also takes in tables named by relationships that exist in the database
		/// model but were not selected. Ansi89 ignores that wider set and lists only the selected
		/// tables. Ansi92 with more than one table passes the tables and relationships to
		/// SqlBuilder.
		/// </summary>
		protected virtual string BuildTableFrom(SelectionDataTable selectionDataTable, RelationshipDataTable relationshipDataTable, DataSourceInfo dataSourceInfo)
		{

			/* ANSI 89 Style SQL or ANSI 92 Style SQL
			 *
			 * */

			//1. Put the tables in the Selction Criteria into a UniqueTablesCollection
			//2. Loop through the relationships list and put any tables in the relationships list that are not in the selection
			//	 data tables list but connect two tables from the selection datatable unique tables list into the collection
			//3. Now do the building of the FROM clause with the new collection

			TablesCollection tablesInSQL = new TablesCollection();
			string fromClause = string.Empty;

			// 1.
			foreach(JalviVio.BEL.DataBaseModel.TableInfo table in selectionDataTable.UniqueTables)
			{
				tablesInSQL.Add(table);
			}

			//2.
			foreach(RelationshipInfo relation in relationshipDataTable.Relations)
			{
				// A table named in a relationship but absent from the database model is left out.
				if(	tablesInSQL.Find(relation.PrimaryColumn.TableName) == null)
				{
					TableInfo tableInfoToAdd = dataSourceInfo.Database.FindTable(relation.PrimaryColumn.TableName);
					if(tableInfoToAdd != null)
					{
						tablesInSQL.Add(tableInfoToAdd);
					}
				}
				if(	tablesInSQL.Find(relation.ForeignColumn.TableName) == null)
				{
					TableInfo tableInfoToAdd = dataSourceInfo.Database.FindTable(relation.ForeignColumn.TableName);
					if(tableInfoToAdd != null)
					{
						tablesInSQL.Add(tableInfoToAdd);
					}
				}
			}
			
			// 3.
			switch(_ansiStandard)
			{
				case AnsiStandard.Ansi89:
					// Ansi89 Implementation
					StringBuilder from = new StringBuilder("FROM ");
					foreach(TableInfo tb in selectionDataTable.UniqueTables)
					{
						from.AppendFormat("{0}, ", MakeFullTableName(tb.TableName));				
					}

					// Removes only the comma before the trailing space, giving e.g. FROM "A", "B"
					// with a trailing space.
					from.Remove(from.Length - 2, 1);
					fromClause = from.ToString();
					break;
				case AnsiStandard.Ansi92:
					// Ansi92 Implementation
					if(tablesInSQL.Count > 1)
					{
						// Each table gets one MovableItem keyed by its qualified name; the
						// relationships below look items up by the same key.
						Hashtable temptableListHashTable = new Hashtable();
						ArrayList allElements = new ArrayList();
						foreach(TableInfo table in tablesInSQL)
						{
							string tableName = MakeFullTableName(table.TableName);
							MovableItem movableItem = new MovableItem();
							movableItem.tableName = tableName;

							temptableListHashTable.Add(tableName, movableItem);
							allElements.Add(movableItem);
						}

						// Starts as a copy of all tables. Every table touched by a relationship is
						// removed, so whatever remains has no join.
						Hashtable tablesToRemove = new Hashtable(temptableListHashTable);
						ArrayList relationshipsBetweenTables = new ArrayList();

						bool foundRelation = false;
						foreach(RelationshipInfo relation in relationshipDataTable.Relations)
						{
							ConnectingLine connectingLine = new ConnectingLine();
							connectingLine.startItem = (MovableItem)temptableListHashTable[MakeFullTableName(relation.PrimaryColumn.TableName)];
							tablesToRemove.Remove(MakeFullTableName(relation.PrimaryColumn.TableName));
							connectingLine.endItem = (MovableItem)temptableListHashTable[MakeFullTableName(relation.ForeignColumn.TableName)];
							tablesToRemove.Remove(MakeFullTableName(relation.ForeignColumn.TableName));
							connectingLine.setOperation(EnumUtility.GetDescription(relation.OperatorType));
							connectingLine.setJoining(EnumUtility.GetDescription(relation.JoinType));
							connectingLine.setStartField(EncloseInQuotedCharacters(relation.PrimaryColumn.Name));
							connectingLine.setEndField(EncloseInQuotedCharacters(relation.ForeignColumn.Name));
							relationshipsBetweenTables.Add(connectingLine);
							foundRelation = true;
						}

						// getQuery returns the whole FROM clause, and its out flag seeds
						// _cartesianQuery.
						SqlBuilder sqlBuilderInstance = new SqlBuilder(allElements, relationshipsBetweenTables);
						bool cartesianQuery = false;
						fromClause = sqlBuilderInstance.getQuery(out cartesianQuery);
						_cartesianQuery = cartesianQuery;
						// The cartesian flag is also forced when there are no relationships or
						// some table is in none.
						if(foundRelation == false || tablesToRemove.Count > 0)
						{
							_cartesianQuery = true;					
						}
					}
					else
					{
						fromClause = BuildTableFromSingleTable(selectionDataTable);
					}
					break;
			}
			return fromClause;
		}

		/// <summary>
		/// A view selection uses only the view; otherwise the tables and relationships decide the
		/// FROM clause.
		/// </summary>
		protected virtual string BuildFrom(SelectionDataTable selectionDataTable, RelationshipDataTable relationshipDataTable, DataSourceInfo dataSourceInfo)
		{
			
			string from = "";
			
			if(!selectionDataTable.ViewExists)
			{
				from = BuildTableFrom(selectionDataTable, relationshipDataTable, dataSourceInfo);
			}
			else
			{
				from = BuildViewFrom(selectionDataTable);
			}
			
			return from;
		}

		/// <summary>
		/// Prefix flags are settled first so every clause qualifies names the same way. The FROM
		/// step runs after WHERE and, in Ansi92 mode, sets the cartesian flag that BuildSQL reads
		/// next.
		/// </summary>
		protected virtual void BuildSQLParts(ReportDataSet reportDataSet, DataSourceInfo dataSourceInfo)
		{
			string select = "";
			string where = "";
			string from = "";
			string orderBy = "";
			string maxRows = "";


			SetPrefixesNeeded(reportDataSet.SelectionDataTable);

			select = BuildSelect(reportDataSet.SelectionDataTable);
			where = BuildWhere(reportDataSet.SelectionDataTable, reportDataSet.CriteriaDataTable, reportDataSet.RelationshipDataTable, reportDataSet.ParameterDataTable);
			from = BuildFrom(reportDataSet.SelectionDataTable, reportDataSet.RelationshipDataTable, dataSourceInfo);
			maxRows = BuildMaxRows();
			orderBy = BuildOrderBy(reportDataSet.SelectionDataTable);

			_sqlParts = new SqlParts(select, where, from, orderBy, maxRows);
		}

		/// <summary>
		/// With a row limit, the WHERE text is put in parentheses and the limit is ANDed after it
		/// on a new line, e.g. WHERE (x = 1) then AND ROWNUM &lt;= 25. Without criteria the limit
		/// gets its own WHERE. ORDER BY always comes last.
		/// </summary>
		protected virtual string AssembleSQL()
		{
			StringBuilder sql = new StringBuilder("SELECT ");
			sql.Append(_sqlParts.Select);
			sql.Append(Environment.NewLine);
			sql.Append(_sqlParts.From);

			if(_sqlParts.Where.Length != 0)
			{
				sql.Append(Environment.NewLine);
				if(_sqlParts.MaxRows.Length != 0)
					sql.AppendFormat("WHERE ({0})", _sqlParts.Where);
				else
					sql.AppendFormat("WHERE {0}", _sqlParts.Where);
			}

			if(_sqlParts.MaxRows.Length != 0)
			{
				sql.Append(Environment.NewLine);
				if(_sqlParts.Where.Length != 0)
				{
					sql.Append(" AND ");
					sql.Append(_sqlParts.MaxRows);
				}
				else
				{
					sql.Append(" WHERE ");
					sql.Append(_sqlParts.MaxRows);
				}
			}

			if(_sqlParts.OrderBy.Length != 0)
			{
				sql.Append(Environment.NewLine);
				sql.Append(_sqlParts.OrderBy);
			}

			return sql.ToString();
		}

		#endregion

		#region BuildSql Methods

		/// <summary>
		/// Throws when a table selection has no tables or a view selection has no views. If the
		/// FROM step flags unrelated tables and DisplayErrors is on, the user is asked, and
		/// answering No returns an empty string. Either way, _sqlParts holds the built clauses.
		/// </summary>
		public string BuildSQL(ReportDataSet reportDataSet, DataSourceInfo dataSourceInfo)
		{
			string sql = "";
			bool canExecute = true;

			// Make sure at least one table/View was added to the data set
			if( (reportDataSet.SelectionDataTable.ViewExists == false && reportDataSet.SelectionDataTable.UniqueTables.Count == 0) ||
				(reportDataSet.SelectionDataTable.ViewExists == true && reportDataSet.SelectionDataTable.UniqueViews.Count == 0))
			{
				throw new ApplicationException("No tables in the set");
			}

			BuildSQLParts(reportDataSet, dataSourceInfo);

			if(DisplayErrors && _cartesianQuery)
			{
				if(DialogResult.No == 
					MessageBox.Show(" There is no relation between tables, Executing this may cause empty or cartesian results. Do you want to continue?", 
					"Alert",  
					MessageBoxButtons.YesNo))
				{
					canExecute = false;
				}
			}

			if(canExecute)
			{
				sql = AssembleSQL();
			}

			return sql;
		}

		/// <summary>
		/// Formats one value with the same quoting and number check used for Comparison criteria.
		/// </summary>
		public string GetBetweenCriteriaString(FieldInfo criteriaField, object valueObject)
		{
			return GetValueString(criteriaField, valueObject);
		}

		/// <summary>
		/// This method and BuildSQLWhereClause do not call SetPrefixesNeeded, so they qualify names
		/// with whatever prefix flags earlier builds left on this instance.
		/// </summary>
		public string BuildSQLFromClause(ReportDataSet reportDataSet, DataSourceInfo dataSourceInfo)
		{
			return BuildFrom(reportDataSet.SelectionDataTable, reportDataSet.RelationshipDataTable, dataSourceInfo);
		}

		public string BuildSQLWhereClause(ReportDataSet reportDataSet)
		{
			return BuildWhere(reportDataSet.SelectionDataTable, reportDataSet.CriteriaDataTable, reportDataSet.RelationshipDataTable, reportDataSet.ParameterDataTable);
		}
		#endregion

		/// <summary>
		/// leftTable is always the given table, and the right side is the other end of the
		/// relationship. Both columns come back fully qualified, and all four ref outputs are
		/// overwritten on every call.
		/// </summary>
		private void GetNames(TableInfo tableInfo, RelationshipInfo relation, ref string leftTable, ref string leftColumn, ref string rightTable, ref string rightColumn)
		{
			leftTable = MakeFullTableName(tableInfo.TableName);
			if(relation.PrimaryColumn.TableName == tableInfo.TableName)
			{
				rightTable = MakeFullTableName(relation.ForeignColumn.TableName);
				rightColumn = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
					rightTable,
					FieldDelimiter,
					EncloseInQuotedCharacters(relation.ForeignColumn.Name));

				leftColumn = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
					leftTable,
					FieldDelimiter,
					EncloseInQuotedCharacters(relation.PrimaryColumn.Name));
			}
			else
			{
				rightTable = MakeFullTableName(relation.PrimaryColumn.TableName);

				rightColumn = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
					rightTable,
					FieldDelimiter,
					EncloseInQuotedCharacters(relation.PrimaryColumn.Name));

				leftColumn = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
					leftTable,
					FieldDelimiter,
					EncloseInQuotedCharacters(relation.ForeignColumn.Name));
			}
		}

		/// <summary>
		/// Collects every relationship with the same primary and foreign tables as the given one
		/// and ANDs their conditions. The first stands bare; when a second arrives the first is
		/// bracketed, so two give (A.x = B.x) AND (A.y = B.y).
		/// </summary>
		private string BuildJoinConditions(RelationshipDataTable relationshipDataTable, TableInfo tableToJoin, RelationshipInfo relationshipToJoin)
		{
			StringBuilder whereJoins = new StringBuilder();
			string leftTable = "";
			string leftColumn = "";
			string rightTable = "";
			string rightColumn = "";
			int useBracket = 0;

			foreach(RelationshipInfo relation in relationshipDataTable.Relations)
			{
				if(relation.PrimaryColumn.TableName == relationshipToJoin.PrimaryColumn.TableName
					&& relation.ForeignColumn.TableName == relationshipToJoin.ForeignColumn.TableName)
				{
					GetNames(tableToJoin, relation, ref leftTable,ref leftColumn, ref rightTable, ref rightColumn);

					if(useBracket == 0)
					{
						whereJoins.AppendFormat("{0} {1} {2}", 
							leftColumn,
							EnumUtility.GetDescription(relation.OperatorType),
							rightColumn);
					}
					else
					{
						if(useBracket == 1)
						{
							whereJoins.Insert(0, "(");
							whereJoins.Append(")");
						}
						whereJoins.AppendFormat(" AND ({0} {1} {2})", 
							leftColumn,
							EnumUtility.GetDescription(relation.OperatorType),
							rightColumn);
					}
					useBracket++;
				}
			}

			return whereJoins.ToString();
		}
		#region Helpers
		/// <summary>
		/// Wraps a name in the begin and end quote strings and leaves any quote characters inside
		/// it as they are.
		/// </summary>
		private string EncloseInQuotedCharacters(string s)
		{
			return EncloseInQuotedCharacters(s , false);
		}
		/// <summary>
		/// With appendFieldDelimiter, the separator follows the closing quote; MakeFullTableName
		/// uses this for catalog and schema parts, giving "dbo". with the defaults.
		/// </summary>
		private string EncloseInQuotedCharacters(string s, bool appendFieldDelimiter)
		{
			if(appendFieldDelimiter)
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}{3}", 
					BeginQuoteCharacter, s, EndQuoteCharacter, FieldDelimiter);
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", 
					BeginQuoteCharacter, s, EndQuoteCharacter);
			}

		}
		/// <summary>
		/// Example with both prefix flags on and default quoting: catalog Sales, schema dbo and
		/// table Orders give "Sales"."dbo"."Orders". An empty schema is skipped, but the catalog is
		/// added whenever its flag is on.
		/// </summary>
		private string MakeFullTableName(TableName name)
		{
			StringBuilder fullName = new StringBuilder();

			if(_useCatalogPrefix)
			{
				fullName.Append(EncloseInQuotedCharacters(name.Catalog, true));
			}
			if(_useSchemaPrefix && name.Schema != string.Empty)
			{
				fullName.Append(EncloseInQuotedCharacters(name.Schema, true));
			}
			fullName.Append(EncloseInQuotedCharacters(name.Name));
			return fullName.ToString();
		}
		/// <summary>
		/// Compares each selected table with the first. A different catalog turns on both prefixes
		/// and stops the scan; a different schema turns on the schema prefix and keeps looking.
		/// Nothing is checked when both flags are already on.
		/// </summary>
		private void SetPrefixesNeeded(SelectionDataTable selectionDataTable)
		{
			if(!_useCatalogPrefix || !_useSchemaPrefix)
			{
				TableInfo tableSeen = null;
				foreach(TableInfo table in selectionDataTable.UniqueTables)
				{
					if(tableSeen == null)
					{
						tableSeen = table;
					}
					else
					{
						if(tableSeen.TableName.Catalog != table.TableName.Catalog)
						{
							_useCatalogPrefix = true;
							_useSchemaPrefix = true;
							break;
						}
						else if(tableSeen.TableName.Schema != table.TableName.Schema)
						{
							_useSchemaPrefix = true;
						}
					}
				}
			}
		}
		#endregion
		#endregion
		#region Accessors

		public string BeginQuoteCharacter
		{
			get
			{
				return _beginQuoteCharacter;
			}
		}

		public string EndQuoteCharacter
		{
			get
			{
				return _endQuoteCharacter;
			}
		}
		public string FieldDelimiter
		{
			get
			{
				return _fieldDelimiter;
			}
		}
		public bool DisplayErrors
		{
			get
			{
				return _displayErrors;
			}
			set
			{
				_displayErrors = value;
			}
		}
		/// <summary>
		/// Zero disables the row limit.
		/// </summary>
		public int MaxRows
		{
			get
			{
				return _maxRows;
			}
			set
			{
				_maxRows = value;
			}
		}
		/// <summary>
		/// Null until a build has run.
		/// </summary>
		public SqlParts SqlParts
		{
			get
			{
				return _sqlParts;
			}
		}

		/// <summary>
		/// BuildWhere reads this for each criteria row bound to a parameter.
		/// </summary>
		public bool EmbedParameterValues
		{
			get
			{
				return _embedParameterValues;
			}
			set
			{
				_embedParameterValues = value;
			}
		}

		/// <summary>
		/// Setting true selects Ansi89 and false selects Ansi92.
		/// </summary>
		public bool UseANSI89
		{
			get
			{
				return _useANSI89;
			}
			set
			{
				_useANSI89 = value;
				if(_useANSI89)
				{
					_ansiStandard = AnsiStandard.Ansi89;
				}
				else
				{
					_ansiStandard = AnsiStandard.Ansi92;
				}
				
			}
		}

		public bool AddNewLineAfterCriteria
		{
			get
			{
				return _addNewLineAfterCriteria;
			}
			set
			{
				_addNewLineAfterCriteria = value;
			}
		}

		/// <summary>
		/// Setting the standard here leaves UseANSI89 unchanged.
		/// </summary>
		public AnsiStandard AnsiStandard
		{
			get
			{
				return _ansiStandard;
			}
			set
			{
				_ansiStandard = value;
			}
		}
		#endregion
	}
}
