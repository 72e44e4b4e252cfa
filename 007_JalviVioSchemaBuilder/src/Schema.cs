/*
 * Loads database structure through ADODB OpenSchema queries and turns the returned rows into the
 * JalviVio model: schemas, tables and views, their fields, indexes, primary keys, foreign keys,
 * related tables and check constraints, plus declarative relationships stored on the data source.
 * Each public load method opens the shared Server connection, runs its queries and walks the
 * recordsets row by row. In a finally block it then closes the recordsets, disconnects, hides the
 * progress bar and restores the saved status text. A failed query for columns, tables or views is
 * logged as an error and rethrown, most other failed queries are only logged as warnings, and a
 * failed schemata query falls back to one placeholder schema. The Provider value chooses between
 * per-table foreign-key queries for SQLServer and one unrestricted query searched by table name
 * for the other providers.
 */
using System ;
using System.Collections ;
using tk = System.Windows.Forms ;
using ADODB ;
using System.Data ;
using System.Data.OleDb ;
using System.IO ;
using System.Windows.Forms ;
using System.Globalization ;
using Infragistics.Shared ;
using Infragistics.Win.UltraWinTree ;
using Infragistics.Win.UltraWinStatusBar ;


using JalviVio.BEL.DataBaseModel ;
using JalviVio.BEL ;

namespace JalviVio.SchemaBuilder
{
	/// <summary>
	/// Holds one data source's settings, an optional status bar, optional preferences and a lazily
	/// created Server that every public load method reuses, together with a progress counter that
	/// the status-bar helpers share.
	/// </summary>
	public class Schema
	{
		#region Data Members

		/// <summary>
		/// Supplies the provider, the name and the Database model, and also receives output:
		/// CreateRelationship adds each new declarative relationship to its DeclarativeRelations
		/// list.
		/// </summary>
		private DataSourceInfo _dataSourceInfo ; 
		/// <summary>
		/// May be null, in which case LogSchemaError never shows a message box; GetTableInfo reads
		/// ImportRelatedTables from it directly.
		/// </summary>
		private UserPreferences _userPreferences = null ;
		/// <summary>
		/// When null, every status and progress method returns without doing anything, so loads can
		/// run without a status bar; the panels are looked up by the keys "Status" and "Progress".
		/// </summary>
		private UltraStatusBar _ultraStatusBar = null;
		/// <summary>
		/// Created on the first OpenServerConnection and reused for every later load;
		/// CloseServerConnection only disconnects it and never discards it.
		/// </summary>
		private Server _server = null ;
		/// <summary>
		/// Counts IncrementProgress calls since the last ResetProgress and picks the step size,
		/// which is large for early calls and small for later ones.
		/// </summary>
		private int _timesCalled = 0 ;
		#region Constructors and Destructors

		/// <summary>
		/// Only stores the references; no connection opens until a public load method runs.
		/// </summary>
		public Schema ( DataSourceInfo DataSource , UltraStatusBar ultraStatusBar , UserPreferences userPreferences )
		{
			_dataSourceInfo = DataSource ; 
			_ultraStatusBar = ultraStatusBar ; 
			_userPreferences = userPreferences ; 
		}

		#endregion Constructors and Destructors
		#endregion Data Members
		
		#region Methods

		#region Helper Methods

		/// <summary>
		/// Creates <see cref="RelatedTableInfo"/>s for each table on the other end of each relation.
		/// a relation between two tables is defined as from and to. This routine gets the 
		/// other end of the relation. 
		/// </summary>
		/// <param name="tableInfo"></param>
		/// <param name="schema"></param>
		/// <param name="name"></param>
		private void CreateRelatedTable ( TableInfo tableInfo , string catalog , string schema , string name )
		{
			// The candidate is dropped when it compares equal to the table's own name, so a
			// self-reference is not listed, and also when RelatedTables.Find already holds it, so
			// a table reached through several keys or rows is listed once.
			TableName tableName = new TableName ( catalog , schema , name ) ;
			if ( tableName != tableInfo.TableName )
			{
				if ( ( tableInfo.RelatedTables.Find ( tableName ) == null ) )
				{
					RelatedTableInfo relatedTable = new RelatedTableInfo ( catalog , schema , name ) ; 
					tableInfo.RelatedTables.Add ( relatedTable ) ; 
				}
			}
		}

		private void CreateRelationship ( ADODB.Fields fields )
		{
			// One RelationshipInfo is created per foreign-key row, which means per column pair,
			// always typed Declarative with an inner join and an equals operator. The Contains
			// check keeps a row met again from being added twice, as far as RelationshipInfo
			// equality treats the two as equal.
			RelationshipInfo relationship = new RelationshipInfo (
				fields [ "FK_NAME" ].Value.ToString ( ) ,
				fields [ "PK_TABLE_CATALOG" ].Value.ToString ( ) ,
				fields [ "PK_TABLE_SCHEMA" ].Value.ToString ( ) ,
				fields [ "PK_TABLE_NAME" ].Value.ToString ( ) , 
				fields [ "PK_COLUMN_NAME" ].Value.ToString ( ) , 
				fields [ "FK_TABLE_CATALOG" ].Value.ToString ( ) ,
				fields [ "FK_TABLE_SCHEMA" ].Value.ToString ( ) , 
				fields [ "FK_TABLE_NAME" ].Value.ToString ( ) ,
				fields [ "FK_COLUMN_NAME" ].Value.ToString ( ) , 
				RelationshipType.Declarative , 
				JoinType.InnerJoin , 
				OperatorType.Equals
				) ;
			if ( !_dataSourceInfo.DeclarativeRelations.Contains ( relationship ) ) 
			{
				_dataSourceInfo.DeclarativeRelations.Add ( relationship );
			}
		}

		/// <summary>
		/// Creates <see cref="SchemaInfo"/> 
		/// from information from a <see cref="Recordset"/>
		/// </summary>
		/// <param name="fields"></param>
		/// <returns></returns>
		private SchemaInfo CreateSchemaInfo ( ADODB.Fields fields )
		{
			// Columns follow the OLE DB SCHEMATA rowset; a DBNull value becomes an empty string
			// through ToString.
			SchemaInfo schemaInfo = new SchemaInfo ( fields [ "CATALOG_NAME" ].Value.ToString ( ) ,
				fields [ "SCHEMA_NAME" ].Value.ToString ( ) , 
				fields [ "SCHEMA_OWNER" ].Value.ToString () ) ;
			return schemaInfo ; 
		}

		/// <summary>
		/// Creates <see cref="ViewInfo"/> 
		/// from information from a <see cref="Recordset"/>
		/// </summary>
		/// <param name="fields"></param>
		/// <returns></returns>
		private ViewInfo CreateViewInfo ( ADODB.Fields fields )
		{
			// Views come from the TABLES rowset under a view type restriction, so they use the
			// same three name columns as tables.
			ViewInfo viewInfo = new ViewInfo ( fields [ "TABLE_CATALOG" ].Value.ToString ( ) ,
				fields [ "TABLE_SCHEMA" ].Value.ToString ( ) ,
				fields [ "TABLE_NAME" ].Value.ToString () ) ;
			return viewInfo ; 
		}

		/// <summary>
		/// Creates <see cref="TableInfo"/> 
		/// from information from a <see cref="Recordset"/>
		/// </summary>
		/// <param name="fields"></param>
		/// <returns></returns>
		private TableInfo CreateTableInfo ( ADODB.Fields fields )
		{
			// A DBNull catalog or schema becomes an empty string here, which the load methods
			// later turn into a null restriction.
			TableInfo tableInfo = new TableInfo ( fields [ "TABLE_CATALOG" ].Value.ToString ( ) ,
				fields [ "TABLE_SCHEMA" ].Value.ToString ( ) ,
				fields [ "TABLE_NAME" ].Value.ToString () ) ;
			return tableInfo ; 
		}

		/// <summary>
		/// Converts the CHAR strings in MS-SQL to Booleans
		/// </summary>
		/// <param name="fieldValue"></param>
		/// <returns></returns>
		private System.Boolean ConvertToBoolean ( System.String fieldValue ) 
		{
			// Worked cases: "YES" or "yes" gives true and "No" gives false. "True" or "false" go
			// through Convert.ToBoolean, while text such as "1" or "maybe" raises a
			// FormatException that is swallowed, leaving false. A null string also ends as false,
			// because it matches neither word and Convert.ToBoolean returns false for null.
			System.Boolean isTrue = false ; 

			if ( string.Compare ( fieldValue , "yes" , true , CultureInfo.InvariantCulture ) == 0 ) 
			{
				isTrue = true ; 
			}
			else if ( string.Compare ( fieldValue , "no" , true , CultureInfo.InvariantCulture ) == 0 ) 
			{
				isTrue = false ; 
			}
			else
			{
				try		
				{
					isTrue = Convert.ToBoolean ( fieldValue , CultureInfo.InvariantCulture ) ;
				}
				catch ( FormatException )
				{
					// Just use the default value which is false
				}
			}
			return isTrue ; 
		}

		/// <summary>
		/// Gets the information on a <see cref="FieldInfo"/>
		/// from a <see cref="ADODB.Recordset"/> Cursor
		/// </summary>
		/// <param name="info">THe Owner of the ViewInfo</param>
		/// <param name="fields">The <see cref="ADODB.Recordset"/>s Field Collection</param>
		/// <param name="schemaPrimaryKeys"><see cref="ADODB.Recordset"/> with all Primary Keys</param>
		/// <returns></returns>
		private FieldInfo BuildFieldInfo ( System.Object info , 
			ADODB.Fields fields , 
			ADODB.Recordset schemaPrimaryKeys )
		{
			// A TableInfo owner is treated as a table; any other object is cast to ViewInfo, so an
			// owner that is neither throws InvalidCastException here.
			TableInfo tableInfo = info as TableInfo ; 
			bool isView = ( tableInfo == null ) ; 
			string fieldName = fields [ "COLUMN_NAME" ].Value.ToString ( ) ; 
			FieldInfo fieldInfo;
			if ( isView )
			{
				fieldInfo = new FieldInfo ( fieldName , ( ( ViewInfo ) info ) ) ; 
				string ownerTableName = ( ( ViewInfo ) info ).ViewName.Name ; 
			}
			else
			{
				fieldInfo = new FieldInfo ( fieldName , ( ( TableInfo ) info ) ) ; 
				string ownerTableName = ( ( TableInfo ) info ).TableName.Name ; 
			}
			
			fieldInfo.IsViewField = isView ;

            // Make sure that the recordset of primary keys is not empty
            if (!( adodbUtils.RecordSetEmpty ( schemaPrimaryKeys ) ) )
			{
				// The primary-key recordset was opened for this one table or view, so matching on
				// COLUMN_NAME alone is enough to mark the field as a key column.
				fieldInfo.IsInPrimaryKey = adodbUtils.SearchRecordSet ( true , schemaPrimaryKeys , "COLUMN_NAME" , fieldName ) ; 
			}
			// Each attribute is read in its own try with a bare catch, so a missing column or a
			// value that fails to convert leaves only that property at its default while the rest
			// still load; DBNull values are skipped the same way.
			try
			{
				if ( fields [ "DATA_TYPE" ].Value != DBNull.Value )
				{
					// DATA_TYPE is converted to int first, so any boxed integer type is accepted.
					fieldInfo.DataType = ( DataTypeEnum ) Convert.ToInt32 ( fields [ "DATA_TYPE" ].Value , CultureInfo.InvariantCulture ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "IS_COMPUTED" ].Value != DBNull.Value )
				{
					// A boolean value from the provider becomes "True" or "False" through
					// ToString, and "YES"/"NO" text is also accepted, because both go through
					// ConvertToBoolean.
					fieldInfo.IsComputed = ConvertToBoolean ( fields [ "IS_COMPUTED" ].Value.ToString ( ) ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "IS_NULLABLE" ].Value != DBNull.Value )
				{
					fieldInfo.IsNullAllowed = ConvertToBoolean ( fields [ "IS_NULLABLE" ].Value.ToString ( ) ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "CHARACTER_MAXIMUM_LENGTH" ].Value != DBNull.Value )
				{
					// The value is turned into text and then parsed, so a numeric 50 becomes "50"
					// and then 50; text that is not an integer is dropped by the catch.
					fieldInfo.Length = Convert.ToInt32 ( fields [ "CHARACTER_MAXIMUM_LENGTH" ].Value.ToString ( ) , CultureInfo.InvariantCulture ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "NUMERIC_PRECISION" ].Value != DBNull.Value )
				{
					fieldInfo.NumericPrecision = Convert.ToInt32 ( fields [ "NUMERIC_PRECISION" ].Value.ToString ( ) , CultureInfo.InvariantCulture ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "NUMERIC_SCALE" ].Value != DBNull.Value )
				{
					fieldInfo.NumericScale = Convert.ToInt32 ( fields [ "NUMERIC_SCALE" ].Value.ToString ( ) , CultureInfo.InvariantCulture ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			try
			{
				if ( fields [ "DESCRIPTION" ].Value != DBNull.Value )
				{
					fieldInfo.Description = Convert.ToString ( fields [ "DESCRIPTION" ].Value.ToString ( ) , CultureInfo.InvariantCulture ) ; 
				}
			}
			catch
			{
				// Ignore this value 
			}
			return fieldInfo ; 
		}



		/// <summary>
		/// Gets the Constraints on a <see cref="Table"/>
		/// from a <see cref="ADODB.Recordset"/> Cursor
		/// </summary>
		/// <param name="tableInfo">THe Owner of the Constraint</param>
		/// <param name="server">The <see cref="Server"/> Connection to Read from</param>
		private void BuildSQLServerConstraintInfo ( TableInfo tableInfo , Server server )
		{
			// Two recordsets are read: every check constraint in the source, without restriction,
			// and this table's rows from the table-constraints rowset. Check constraints carry no
			// table column, so the link to the table comes from matching constraint names between
			// the two.
			Recordset schemaCheckConstraints = null ; 
			Recordset schemaConstraints = null ; 
			string tableCatalog = null ; 
			string tableSchema = null ; 
			string tableName = tableInfo.TableName.Name;

			// Empty name parts become null so that they leave that restriction open instead of
			// matching only an empty catalog or schema.
			if ( tableInfo.TableName.Catalog.Length != 0 )
			{
				tableCatalog = tableInfo.TableName.Catalog ;
			}
			if ( tableInfo.TableName.Schema.Length != 0 )
			{
				tableSchema = tableInfo.TableName.Schema ;
			}

			try
			{
				try
				{
					// A failure on either query is logged as a warning and not rethrown, and the
					// method goes on to the emptiness check below.
					schemaCheckConstraints = server.OpenSchema ( SchemaEnum.adSchemaCheckConstraints , null , null , null ) ; 
				}
				catch ( ServerException serverException )
				{
					SchemaWarningException warningException ; 
					warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaPrimaryKeys , serverException ) ; 
					LogSchemaError ( warningException ) ; 
				}

				try
				{
					schemaConstraints = server.OpenSchema ( SchemaEnum.adSchemaTableConstraints , null , null , null , tableCatalog, tableSchema , tableName , null ) ; 
				}
				catch ( ServerException serverException )
				{
					SchemaWarningException warningException ;
					warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaPrimaryKeys , serverException ) ; 
					LogSchemaError ( warningException ) ; 
				}
				// Both recordsets must hold rows. For each table constraint, SearchRecordSet looks
				// for a check constraint with the same name, and on a hit the values are read from
				// the check-constraint recordset's current row. Primary-key, foreign-key and other
				// non-check constraints find no match and are passed over.
				if ( ! ( adodbUtils.RecordSetEmpty ( schemaCheckConstraints ) ) &&
					! ( adodbUtils.RecordSetEmpty ( schemaConstraints ) ) )
				{
					while ( ! ( ( schemaConstraints as _Recordset ).EOF ) )
					{
						bool foundCheckConstraint = adodbUtils.SearchRecordSet ( true , schemaCheckConstraints , "CONSTRAINT_NAME" , ( schemaConstraints as _Recordset).Fields[ "CONSTRAINT_NAME" ].Value.ToString ( ) ) ; 
						if ( foundCheckConstraint )
						{
							ConstraintInfo constraintInfo = new ConstraintInfo 
								( 
								( schemaCheckConstraints as _Recordset).Fields [ "CONSTRAINT_NAME" ].Value.ToString ( ) , 
								( schemaCheckConstraints as _Recordset).Fields [ "CHECK_CLAUSE" ].Value.ToString ( ) , 
								( schemaCheckConstraints as _Recordset).Fields [ "DESCRIPTION" ].Value.ToString ( )  
								) ;
							// The constraint keeps a back reference to its table and is also added
							// to the table's own list.
							constraintInfo.Table = tableInfo ; 
							tableInfo.Constraints.Add ( constraintInfo ) ; 
						}
						( schemaConstraints as _Recordset ).MoveNext( ) ; 
					}	
				}
			}
			finally
			{
				// A query that threw leaves its variable null, hence the checks before closing.
				if ( schemaCheckConstraints != null )
				{
					( schemaCheckConstraints as _Recordset).Close ( ) ; 
				}
				if ( schemaConstraints != null )
				{
					( schemaConstraints as _Recordset ).Close ( ) ; 
				}
			}
		}

		/// <summary>
		/// This gets the constraint information from Access, which does not
		/// expose the schema.Constraints but does expose check constraints.
		/// </summary>
		/// <param name="tableInfo"></param>
		/// <param name="server"></param>
		private void BuildAccessConstraintInfo ( TableInfo tableInfo , Server server )
		{
			// Only the unrestricted check-constraints rowset is read, and each row is kept or
			// dropped according to the table name parsed out of its constraint name.
			Recordset schemaCheckConstraints = null ; 
			string tableCatalog = null ; 
			string tableSchema = null ; 
			string tableName = tableInfo.TableName.Name;

			if ( tableInfo.TableName.Catalog.Length != 0 )
			{
				tableCatalog = tableInfo.TableName.Catalog ;
			}
			if ( tableInfo.TableName.Schema.Length != 0 )
			{
				tableSchema = tableInfo.TableName.Schema ;
			}

			try
			{
				try
				{
					schemaCheckConstraints = server.OpenSchema ( SchemaEnum.adSchemaCheckConstraints , null , null , null ) ; 
				}
				catch ( ServerException serverException )
				{
					SchemaWarningException warningException ; 
					warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaPrimaryKeys , serverException ) ; 
					LogSchemaError ( warningException ) ; 
				}

				if ( ! ( adodbUtils.RecordSetEmpty ( schemaCheckConstraints ) ) )
				{
					while ( ! ( ( schemaCheckConstraints as _Recordset ).EOF ) )
					{
						string constraintName = ( schemaCheckConstraints as _Recordset).Fields[ "CONSTRAINT_NAME" ].Value.ToString ( ) ;
						// The part before the first '.' is taken as the table name, with brackets
						// and spaces removed; "Orders.Qty" gives "Orders" and is kept for a table
						// named Orders, and a name without '.' is compared whole. The comparison
						// is ordinal and case-sensitive and checks the name only, not the catalog
						// or schema.
						if ( GetTableNameFromConstraintColumn ( constraintName ) == tableInfo.TableName.Name )
						{
							ConstraintInfo constraintInfo = new ConstraintInfo 
								( 
								( schemaCheckConstraints as _Recordset).Fields [ "CONSTRAINT_NAME" ].Value.ToString ( ) , 
								( schemaCheckConstraints as _Recordset).Fields [ "CHECK_CLAUSE" ].Value.ToString ( ) , 
								( schemaCheckConstraints as _Recordset).Fields [ "DESCRIPTION" ].Value.ToString ( )  
								) ;
							constraintInfo.Table = tableInfo ; 
							tableInfo.Constraints.Add ( constraintInfo ) ; 
						}
						( schemaCheckConstraints as _Recordset ).MoveNext( ) ; 
					}	
				}
			}
			finally
			{
				if ( schemaCheckConstraints != null )
				{
					( schemaCheckConstraints as _Recordset).Close ( ) ; 
				}
			}
		}

		/// <summary>
		/// Takes part 0 of a '.' split, so "[Orders].[Qty]" gives "Orders".
		/// </summary>
		private string GetTableNameFromConstraintColumn ( string ColumnValue )
		{
			return SplitString ( ColumnValue , "." , 0 ) ; 
		}

		/// <summary>
		/// Takes part 1 of a '.' split, so "Orders.[Qty]" gives "Qty"; a value with no '.' has no
		/// part 1 and throws IndexOutOfRangeException.
		/// </summary>
		private string GetColumnNameFromConstraintColumn ( string ColumnValue )
		{
			return SplitString ( ColumnValue , "." , 1 ) ; 
		}

		/// <summary>
		/// Takes part 1 of a '_' split, so "CK_Qty" gives "Qty" and "CK_Order_Qty" gives "Order",
		/// because "Qty" becomes part 2.
		/// </summary>
		private string GetColumnNameFromConstraintName ( string ColumnValue )
		{
			return SplitString ( ColumnValue , "_" , 1 ) ; 
		}

		/// <summary>
		/// StringToSplitOn must be exactly one character, or char.Parse throws. The split stops at
		/// three parts, so "a.b.c.d" gives "a", "b" and "c.d", and asking for a position past the
		/// last part throws. Every leading '[' and trailing ']' is removed before the outer spaces
		/// are trimmed, so " [x]" loses only its closing bracket and returns "[x".
		/// </summary>
		private string SplitString ( string Value , string StringToSplitOn , int PositionNeeded )
		{
			string[] sp = Value.Split ( new char[] { char.Parse ( StringToSplitOn ) } , 3 ) ; 
			string returnValue = sp [ PositionNeeded ] ; 
			if ( returnValue.StartsWith ( "[" ) )
			{
				returnValue = returnValue.TrimStart ( char.Parse ( "[" ) ) ; 
			}
			if ( returnValue.EndsWith ( "]" ) )
			{
				returnValue = returnValue.TrimEnd ( char.Parse ( "]" ) ) ; 
			}
			return returnValue.Trim() ; 
		}


		/// <summary>
		/// Returns the text before the first '.', so "8.00.2039" gives "8"; a string with no '.'
		/// comes back whole.
		/// </summary>
		private string GetMajorVersion ( string fullVersion )
		{
			string[] sp = fullVersion.Split ( '.' ) ;
			string returnValue = "unknown" ;
			if ( sp.Length > 0 ) returnValue = sp [ 0 ] ;
			return returnValue ; 
		}

		/// <summary>
		/// Every error and warning is appended to schemaerror.log in the application's startup
		/// folder with a local timestamp in invariant format, and the file is created if needed.
		/// WriteLine after a message that already ends in NewLine leaves a blank line between
		/// entries. Only SchemaErrorException, the kind the load methods rethrow, also shows a
		/// message box, and only when preferences exist and ShowSchemaErrors is set.
		/// </summary>
		void LogSchemaError ( System.ApplicationException applicationException )
		{
			string applicationDir = Application.StartupPath ; 
			string errorFileName = applicationDir + @"\" + @"schemaerror.log" ; 

			TextWriter output = new StreamWriter ( errorFileName , true ) ; 
			
			string errorString = DateTime.Now.ToString ( CultureInfo.InvariantCulture ) + ": " +
				applicationException.Message + Environment.NewLine; 

			output.WriteLine ( errorString ) ; 
			output.Close ( ) ; 

			if ( applicationException is SchemaErrorException )
			{
				if ( ( _userPreferences != null ) &&
					_userPreferences.ShowSchemaErrors )
				{
					string MessageBoxText = applicationException.Message + Environment.NewLine + "(Note: To turn off these error messages, uncheck the Display Schema Load Errors checkbox in options.)" ; 
					MessageBox.Show ( MessageBoxText , "Schema Load Error" , MessageBoxButtons.OK , MessageBoxIcon.Error ) ; 
				}
			}
		}
		#endregion Helper Methods

		#region Status bar methods 
		/// <summary>
		/// Saves the current status bar string.
		/// </summary>
		/// <returns></returns>
		private string GetStatus ( )
		{
			// Returns an empty string when there is no status bar; the load methods restore the
			// saved text only when it is not empty.
			string currentStatus = string.Empty; 

			if (_ultraStatusBar != null)
			{
				currentStatus = _ultraStatusBar.Panels[ "Status" ].Text ; 
			}

			return currentStatus ; 			
		}

		/// <summary>
		/// Provide a string to show in the status bar
		/// </summary>
		/// <param name="message">The string to show in the status bar</param>
		private void DisplayStatus ( string message )
		{
			// Update repaints the bar at once rather than waiting for the next pass of the message
			// loop, so the text shows while the query runs on the same thread.
			if (_ultraStatusBar != null)
			{
				_ultraStatusBar.Panels[ "Status" ].Text = message ;
				_ultraStatusBar.Update ( ) ; 
			}
		}

		/// <summary>
		/// make the progress bar visible,
		/// and calls the ResetProgress method
		/// </summary>
		private void InitProgressBar ( )
		{
			if (_ultraStatusBar != null)
			{
				_ultraStatusBar.Panels[ "Progress" ].Visible = true ;
				ResetProgress ( ) ; 
			}
		}

		/// <summary>
		/// Updates the progress to 100% and then
		/// hides the progress bar.
		/// </summary>
		private void DeInitProgressBar ( )
		{
			// Fills the bar in tenths so the user sees it finish. With Maximum 100 and Value 37
			// the loop steps to 47, 57 and on to 97, then stops because 107 is not below 100. The
			// bar is then set to 100, hidden and reset to 0 for the next load.
			if (_ultraStatusBar != null)
			{
				int max = _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Maximum ; 
				int incrementBy = max/10 ;  

				// Too slow if you update 10 times per tenth
				
				while ( _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value + incrementBy < max )
				{
					_ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value = _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value + incrementBy ; 
					_ultraStatusBar.Update ( ) ; 
				}

				_ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value = max ;
				_ultraStatusBar.Update ( ) ; 
				_ultraStatusBar.Panels[ "Progress" ].Visible = false ;
				
				ResetProgress ( ) ; 
			}
		}

		/// <summary>
		/// Sets the progress bar back to 0%
		/// </summary>
		private void ResetProgress ( )
		{
			if (_ultraStatusBar != null)
			{
				// Zeroing _timesCalled as well means the steps start large again after every
				// reset.
				_ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value = 0 ;
				_timesCalled = 0 ; 
			}
		}

		/// <summary>
		/// Advances the progress bar to reflect some progress
		/// </summary>
		private void IncrementProgress ( )
		{
			// The step shrinks as calls add up. With Maximum 10000, calls 0–4 add 200 each, calls
			// 5–9 add 133, 10–14 add 100, 15–19 add 50, 20–24 add 40, 25–49 add 20, 50–99 add 10,
			// 100–499 add 5 and later calls add 1. Integer division gives a step of 0 whenever
			// Maximum is below the divisor, and the bar then stops moving.
			if (_ultraStatusBar != null)
			{
				int value ; 
				int max = _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Maximum ; 
				if ( _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value < max )
				{
					if (_timesCalled < 5)
					{
						value = max / 50;
					}
					else if (_timesCalled < 10)
					{
						value = max / 75 ; 
					}
					else if (_timesCalled < 15)
					{
						value = max  / 100 ; 
					}
					else if (_timesCalled < 20)
					{
						value = max / 200 ;
					}
					else if (_timesCalled < 25)
					{
						value = max / 250 ; 
					}
					else if (_timesCalled < 50)
					{
						value = max / 500 ; 
					}
					else if (_timesCalled < 100)
					{
						value = max / 1000 ; 
					}
					else if (_timesCalled < 500)
					{
						value = max / 2000 ; 
					}
					else
					{
						value = max / 10000 ; 
					}
					// Reaching or passing Maximum restarts the bar at 0 instead of capping it, and
					// the reset also zeroes the counter, so the bar cycles during long loads; the
					// increment below then makes the count 1.
					if ( ( _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value + value ) < max )
					{
						_ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value = _ultraStatusBar.Panels[ "Progress" ].ProgressBarInfo.Value + value ;
					}
					else
					{
						ResetProgress ( ) ;
					}
				}
				else
				{
					ResetProgress ( ) ;
				}

				_timesCalled ++ ; 
				_ultraStatusBar.Update ( ) ; 
			}
		}
		#endregion Status bar methods

		
		#region Server Connection Methods

		/// <summary>
		/// Connect is called on every open, even on a reused Server; each load method pairs this
		/// with CloseServerConnection in its finally block.
		/// </summary>
		private Server OpenServerConnection ( )
		{
			if ( _server == null )
			{
				_server = new Server ( _dataSourceInfo ) ; 
			}
			_server.Connect ( ) ; 
			return _server ; 
		}

		private void CloseServerConnection ( )
		{
			// Disconnects only a connected server and keeps the object, so the next
			// OpenServerConnection reconnects the same instance.
			if ( ( _server != null ) && ( _server != null ) )
			{
				if ( _server.IsConnected )
				{
					_server.Disconnect ( ) ;
				}
			}
		}

		#endregion Server Connection Methods
		
		#region Get Information Methods
		/// <summary>
		/// Retrieves all of the view information for a given view
		/// </summary>
		/// <param name="viewInfo">based on all of the information that the ViewInfo object has</param>
		public void GetViewInfo ( ViewInfo viewInfo )
		{
			// Don't load the view schema If we already have. 
			if ( ! ( viewInfo.SchemaLoaded  ) )
			{
				// SchemaLoaded is set only at the end of the try block, so a load that throws
				// leaves it false and the next call tries again, while a view that is already
				// loaded returns at once without connecting.
				Server server = null ;
				Recordset schemaFields = null ; 
				Recordset schemaPrimaryKeys = null ; 
				// Saved so the finally block can put back the status text that was shown before
				// the connect message.
				string currentStatus = GetStatus ( ) ; 

				try 
				{
					DisplayStatus ( "Connecting to '" + _dataSourceInfo.Name + "'..." ) ;
					server = OpenServerConnection ( ) ; 
					DisplayStatus ( currentStatus ) ; 

					InitProgressBar ( ) ; 

					string viewCatalog = null ;
					string viewSchema = null ; 
					string viewName = viewInfo.ViewName.Name ;

					if ( viewInfo.ViewName.Catalog.Length != 0 )
					{
						viewCatalog = viewInfo.ViewName.Catalog ;
					}
					if ( viewInfo.ViewName.Schema.Length != 0 )
					{
						viewSchema = viewInfo.ViewName.Schema ;
					}
					
					string majorVersion = GetMajorVersion ( server.Version ) ; 
					
					// Try to Open the Columns schema 
					try
					{
						IncrementProgress ( ) ; 
						// The columns rowset is restricted by catalog, schema, table name and
						// column name, and the null column restriction returns every column of the
						// view. This query is required: its failure is logged as an error, which
						// may show a message box, and rethrown, while the finally block still
						// cleans up.
						schemaFields = server.OpenSchema ( SchemaEnum.adSchemaColumns , viewCatalog , viewSchema , viewName , null ) ; 
					}
					catch ( ServerException serverException )
					{
						SchemaErrorException exception ; 
						exception = SchemaErrorException.CreateErrorException ( _dataSourceInfo , SchemaEnum.adSchemaColumns , serverException ) ; 
						LogSchemaError ( exception ) ; 
						throw exception ; 
					}
					
					// Try to Open the Primary Keys columns schema 
					try
					{
						IncrementProgress ( ) ; 
						// Primary keys are optional here; a failure is logged only as a warning
						// and the load goes on.
						schemaPrimaryKeys = server.OpenSchema ( SchemaEnum.adSchemaPrimaryKeys , viewCatalog , viewSchema , viewName) ; 
					}
					catch ( ServerException serverException )
					{
						SchemaWarningException warningException ; 
						warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaPrimaryKeys , serverException ) ; 
						LogSchemaError ( warningException ) ; 
					}

					if ( ! ( adodbUtils.RecordSetEmpty ( schemaFields ) ) )
					{
						// Each column row becomes one FieldInfo in rowset order; MoveNext has to
						// follow every read or the loop never reaches EOF.
						while ( ! ( ( schemaFields as _Recordset ).EOF ) )
						{
							FieldInfo fieldInfo = BuildFieldInfo ( viewInfo , (schemaFields as _Recordset).Fields , schemaPrimaryKeys ) ;
							viewInfo.Fields.Add ( fieldInfo ) ;

							( schemaFields as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}
					viewInfo.SchemaLoaded = true ; 	
				}
				finally
				{
					// The recordsets are closed before the disconnect, and the status text is
					// restored only if one was saved.
					if (schemaFields != null)
						((_Recordset)schemaFields).Close ( ) ; 
					if (schemaPrimaryKeys != null)
						((_Recordset)schemaPrimaryKeys).Close ( ) ; 

					CloseServerConnection ( ) ; 
					DeInitProgressBar ( ) ; 

					if (currentStatus.Length != 0)
						DisplayStatus ( currentStatus ) ; 
				}
			}
		}

		/// <summary>
		/// Retrieves all of the table information for a given table
		/// </summary>
		/// <param name="tableInfo">based on all of the information that the TableInfo object has</param>
		public void GetTableInfo ( TableInfo tableInfo )
		{
			// Don't load the table schema If we already have. 
			if ( ! ( tableInfo.SchemaLoaded  ) )
			{
				// The recordsets are all opened first and read afterwards. Only the columns query
				// is required; the others only log warnings. Depending on the provider, either one
				// or two of the foreign-key recordsets are never opened and stay null.
				Server server = null ;
				Recordset schemaFields = null ; 
				Recordset schemaIndexes = null ; 
				Recordset schemaPrimaryKeys = null ; 
				Recordset schemaReferencingForeignKeys = null ; 
				Recordset schemaForeignKeys = null ; 
				Recordset schemaDeclarativeRelations = null ; 
				string currentStatus = GetStatus ( ) ; 

				try 
				{
					DisplayStatus ( "Connecting to '" + _dataSourceInfo.Name + "'..." ) ;
					server = OpenServerConnection ( ) ; 
					DisplayStatus ( currentStatus ) ; 

					InitProgressBar ( ) ; 

					string tableCatalog = null ;
					string tableSchema = null ; 
					string tableName = tableInfo.TableName.Name ;

					if ( tableInfo.TableName.Catalog.Length != 0 )
					{
						tableCatalog = tableInfo.TableName.Catalog ;
					}
					if ( tableInfo.TableName.Schema.Length != 0 )
					{
						tableSchema = tableInfo.TableName.Schema ;
					}

					string majorVersion = GetMajorVersion ( server.Version ) ; 

					//Opens the Schemas for each table 
					try
					{
						IncrementProgress ( ) ; 
						schemaFields = server.OpenSchema ( SchemaEnum.adSchemaColumns , tableCatalog , tableSchema , tableName , null ) ; 
					}
					catch ( ServerException serverException )
					{
						SchemaErrorException exception ; 
						exception = SchemaErrorException.CreateErrorException ( _dataSourceInfo , SchemaEnum.adSchemaColumns , serverException ) ; 
						LogSchemaError ( exception ) ; 
						throw exception ; 
					}

					// Used for Access and SQL Server
					try
					{
						IncrementProgress ( ) ; 
						// The indexes rowset is restricted by catalog, schema, index name, type
						// and table name, so the table name goes in the fifth place while the
						// index name and type stay open.
						schemaIndexes = server.OpenSchema ( SchemaEnum.adSchemaIndexes , tableCatalog , tableSchema , null , null , tableName ) ; 
					}
					catch ( ServerException serverException )
					{
						SchemaWarningException warningException ; 
						warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaIndexes , serverException ) ; 
						LogSchemaError ( warningException ) ; 
					}

					try
					{
						IncrementProgress ( ) ; 
						schemaPrimaryKeys = server.OpenSchema ( SchemaEnum.adSchemaPrimaryKeys , tableCatalog , tableSchema , tableName) ; 
					}
					catch ( ServerException serverException )
					{
						SchemaWarningException warningException ; 
						warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaPrimaryKeys , serverException ) ; 
						LogSchemaError ( warningException ) ; 
					}

					// Used on SQL Server only now... 
					if ( _dataSourceInfo.Provider == DataSourceProvider.SQLServer )
					{
						try
						{
							IncrementProgress ( ) ; 
							// Foreign-key rowset restrictions name the referenced side's catalog,
							// schema and table first, then the referring side's. This call fixes
							// the referenced side, so its rows are keys in other tables that point
							// at this table.
							schemaReferencingForeignKeys = server.OpenSchema ( SchemaEnum.adSchemaForeignKeys , tableCatalog , tableSchema , tableName , null , null , null ) ; 
						}
						catch ( ServerException serverException )
						{
							SchemaWarningException warningException ; 
							warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaForeignKeys , serverException ) ; 
							LogSchemaError ( warningException ) ; 
						}

						try
						{
							IncrementProgress ( ) ; 
							// This call fixes the referring side, so its rows are this table's own
							// foreign keys together with the tables they point to.
							schemaForeignKeys = server.OpenSchema ( SchemaEnum.adSchemaForeignKeys , null , null , null , tableCatalog , tableSchema , tableName ) ; 
						}
						catch ( ServerException serverException )
						{
							SchemaWarningException warningException ; 
							warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaForeignKeys , serverException ) ; 
							LogSchemaError ( warningException ) ; 
						}
					}
					else // Used for Access and other datasources that don't return Foreign Keys restricted by table
					{
						try
						{
							IncrementProgress ( ) ; 
							// Unrestricted, so every foreign key in the source is read at once;
							// the loops below then pick rows by table name.
							schemaDeclarativeRelations = server.OpenSchema ( SchemaEnum.adSchemaForeignKeys , null , null , null , null , null , null ) ; 
						}
						catch ( ServerException serverException )
						{
							SchemaWarningException warningException ; 
							warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaForeignKeys , serverException ) ; 
							LogSchemaError ( warningException ) ; 
						}
					}


					// This code from read Field Information 
					if ( ! ( adodbUtils.RecordSetEmpty ( schemaFields ) ) )
					{
						// Fields have to be loaded before indexes and primary keys, because both
						// look up their columns with tableInfo.Fields.Find.
						while ( ! ( ( schemaFields as _Recordset ).EOF ) )
						{
							FieldInfo fieldInfo = BuildFieldInfo ( tableInfo , (schemaFields as _Recordset).Fields , schemaPrimaryKeys ) ;
							tableInfo.Fields.Add ( fieldInfo ) ;

							( schemaFields as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}

					// This code reads Indexes 
					if ( ! ( adodbUtils.RecordSetEmpty ( schemaIndexes ) ) )
					{
						while ( ! ( ( schemaIndexes as _Recordset ).EOF ) )
						{
							// Each index row describes one column of one index, so a multi-column
							// index is met once per column, each time as a new IndexInfo holding
							// that single column. The flags keep their defaults where the provider
							// reports DBNull.
							IndexInfo indexInfo = new IndexInfo ( ( schemaIndexes as _Recordset).Fields [ "INDEX_NAME" ].Value.ToString ( ) ) ; 
							if ( (schemaIndexes as _Recordset).Fields [ "PRIMARY_KEY" ].Value != DBNull.Value )
							{
								indexInfo.IsPrimary = ConvertToBoolean ( ( schemaIndexes as _Recordset ).Fields [ "PRIMARY_KEY" ].Value.ToString ( ) ) ; 
							}
							if ( (schemaIndexes as _Recordset).Fields [ "UNIQUE" ].Value != DBNull.Value )
							{
								indexInfo.IsUnique = ConvertToBoolean ( ( schemaIndexes as _Recordset ).Fields [ "UNIQUE" ].Value.ToString ( ) ) ; 
							}
							if ( (schemaIndexes as _Recordset).Fields [ "CLUSTERED" ].Value != DBNull.Value )
							{
								indexInfo.IsClustered = ConvertToBoolean ( ( schemaIndexes as _Recordset ).Fields [ "CLUSTERED" ].Value.ToString ( ) ) ; 
							}
							FieldInfo fieldInfo = tableInfo.Fields.Find ( ( schemaIndexes as _Recordset).Fields [ "COLUMN_NAME" ].Value.ToString ( ) ) ;
							indexInfo.IndexedColumns.Add ( fieldInfo ) ;
							tableInfo.Indexes.Add ( indexInfo ) ; 

							( schemaIndexes as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}

					// This code reads Primary Keys 
					if ( ! ( adodbUtils.RecordSetEmpty ( schemaPrimaryKeys ) ) )
					{
						while ( ! ( ( schemaPrimaryKeys as _Recordset ).EOF ) )
						{
							// The key name is built from the row's table and column, so table
							// Orders and column OrderId give "Orders_OrderId"; one PrimaryKeyInfo
							// is created for each key column.
							PrimaryKeyInfo primaryKeyInfo = new PrimaryKeyInfo ( 
								( schemaPrimaryKeys as _Recordset).Fields [ "TABLE_NAME" ].Value.ToString ( ) + "_" +
								( schemaPrimaryKeys as _Recordset).Fields [ "COLUMN_NAME" ].Value.ToString ( ) , 
								( schemaPrimaryKeys as _Recordset).Fields [ "TABLE_NAME" ].Value.ToString ( ) , 
								( schemaPrimaryKeys as _Recordset).Fields [ "COLUMN_NAME" ].Value.ToString ( ) ) ; 
							FieldInfo fieldInfo = tableInfo.Fields.Find ( ( schemaPrimaryKeys as _Recordset).Fields [ "COLUMN_NAME" ].Value.ToString ( ) ) ;
							primaryKeyInfo.Columns.Add ( fieldInfo ) ;
							tableInfo.PrimaryKeys.Add ( primaryKeyInfo ) ; 

							( schemaPrimaryKeys as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}

					// This code reads Foreign keys for SQL SERVER only now
					if ( _userPreferences.ImportRelatedTables )
					{
						// Each row here is one of the table's own foreign keys. It is stored as a
						// ForeignKeyInfo holding table and column names only, the referenced table
						// is added as related, and a declarative relationship is recorded on the
						// data source.
						if ( _dataSourceInfo.Provider == DataSourceProvider.SQLServer )
						{
							if ( ! ( adodbUtils.RecordSetEmpty ( schemaForeignKeys ) ) )
							{
								while ( ! ( ( schemaForeignKeys as _Recordset ).EOF ) )
								{
									ForeignKeyInfo foreignKeyInfo = new ForeignKeyInfo ( 
										( schemaForeignKeys as _Recordset).Fields [ "FK_NAME" ].Value.ToString ( ) , 
										( schemaForeignKeys as _Recordset).Fields [ "PK_TABLE_NAME" ].Value.ToString ( ) , 
										( schemaForeignKeys as _Recordset).Fields [ "PK_COLUMN_NAME" ].Value.ToString ( ) , 
										( schemaForeignKeys as _Recordset).Fields [ "FK_TABLE_NAME" ].Value.ToString ( ) , 
										( schemaForeignKeys as _Recordset).Fields [ "FK_COLUMN_NAME" ].Value.ToString ( )
										) ;
									tableInfo.ForeignKeys.Add ( foreignKeyInfo ) ; 

									if ( _userPreferences.ImportRelatedTables )
									{
										CreateRelatedTable ( tableInfo , 
											( schemaForeignKeys as _Recordset).Fields [ "PK_TABLE_CATALOG" ].Value.ToString ( ) ,
											( schemaForeignKeys as _Recordset).Fields [ "PK_TABLE_SCHEMA" ].Value.ToString ( ) , 
											( schemaForeignKeys as _Recordset).Fields [ "PK_TABLE_NAME" ].Value.ToString ( )  ) ; 
										CreateRelationship ( (schemaForeignKeys as _Recordset).Fields ) ;
									}

									(schemaForeignKeys as _Recordset).MoveNext ( ) ; 
									IncrementProgress ( ) ;  
								}
							}
						}
						else	// Used for Access and other datasources that don't return Foreign Keys restricted by table
						{
							if ( ! ( adodbUtils.RecordSetEmpty ( schemaDeclarativeRelations ) ) )
							{
								// The first search passes true and the searches after each
								// MoveNext pass false. Rows are chosen by FK_TABLE_NAME against
								// the table's name alone, because no catalog or schema is passed.
								bool foundRelationship = adodbUtils.SearchRecordSet ( true , schemaDeclarativeRelations , "FK_TABLE_NAME" , tableInfo.TableName.Name   ) ;
								while ( foundRelationship )
								{
									ForeignKeyInfo foreignKeyInfo = new ForeignKeyInfo ( 
										( schemaDeclarativeRelations as _Recordset).Fields [ "FK_NAME" ].Value.ToString ( ) , 
										( schemaDeclarativeRelations as _Recordset).Fields [ "PK_TABLE_NAME" ].Value.ToString ( ) , 
										( schemaDeclarativeRelations as _Recordset).Fields [ "PK_COLUMN_NAME" ].Value.ToString ( ) , 
										( schemaDeclarativeRelations as _Recordset).Fields [ "FK_TABLE_NAME" ].Value.ToString ( ) , 
										( schemaDeclarativeRelations as _Recordset).Fields [ "FK_COLUMN_NAME" ].Value.ToString ( )
										) ;
									tableInfo.ForeignKeys.Add ( foreignKeyInfo ) ; 
									( schemaDeclarativeRelations as _Recordset).MoveNext ( ) ; 
									foundRelationship = adodbUtils.SearchRecordSet ( false , schemaDeclarativeRelations , "FK_TABLE_NAME" , tableInfo.TableName.Name ) ;
									IncrementProgress ( ) ;  
								}
							}
						}

						// Add the Related Tables, (MS-SQL only)
						if ( _userPreferences.ImportRelatedTables )
						{
							// Referencing rows name the tables whose keys point at this one, so
							// together with the block above, related tables cover both directions
							// of each relation.
							if ( _dataSourceInfo.Provider == DataSourceProvider.SQLServer )
							{
								if ( ! ( adodbUtils.RecordSetEmpty ( schemaReferencingForeignKeys ) ) )
								{
									while ( ! ( ( schemaReferencingForeignKeys as _Recordset ).EOF ) )
									{
										CreateRelatedTable ( tableInfo , 
											( schemaReferencingForeignKeys as _Recordset).Fields [ "FK_TABLE_CATALOG" ].Value.ToString ( ) , 
											( schemaReferencingForeignKeys as _Recordset).Fields [ "FK_TABLE_SCHEMA" ].Value.ToString ( ) ,
											( schemaReferencingForeignKeys as _Recordset).Fields [ "FK_TABLE_NAME" ].Value.ToString ( )  ) ; 
										
										(schemaReferencingForeignKeys as _Recordset).MoveNext ( ) ; 
										IncrementProgress ( ) ;  
									}
								}
							}
							else	// Used for Access and other datasources that don't return Foreign Keys restricted by table
							{
								if ( ! ( adodbUtils.RecordSetEmpty ( schemaDeclarativeRelations ) ) )
								{
									// Search the Primary Key Fields first 
									bool foundRelationship = adodbUtils.SearchRecordSet ( true , schemaDeclarativeRelations , "PK_TABLE_NAME" , tableInfo.TableName.Name ) ;
									while ( foundRelationship )
									{
										CreateRelatedTable ( tableInfo , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "FK_TABLE_CATALOG" ].Value.ToString ( ) , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "FK_TABLE_SCHEMA" ].Value.ToString ( ) , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "FK_TABLE_NAME" ].Value.ToString ( )  ) ; 
										 
										( schemaDeclarativeRelations as _Recordset).MoveNext ( ) ; 
										foundRelationship = adodbUtils.SearchRecordSet ( false , schemaDeclarativeRelations , "PK_TABLE_NAME" , tableInfo.TableName.Name ) ;
										IncrementProgress ( ) ;  
									}

									// Search the Foreign Key Fields next 
									foundRelationship = adodbUtils.SearchRecordSet ( true , schemaDeclarativeRelations , "FK_TABLE_NAME" , tableInfo.TableName.Name   ) ;
									while ( foundRelationship )
									{
										CreateRelationship ( (schemaDeclarativeRelations as _Recordset).Fields ) ;

										CreateRelatedTable ( tableInfo , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "PK_TABLE_CATALOG" ].Value.ToString ( ) , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "PK_TABLE_SCHEMA" ].Value.ToString ( ) , 
											( schemaDeclarativeRelations as _Recordset).Fields [ "PK_TABLE_NAME" ].Value.ToString ( )  ) ; 

										( schemaDeclarativeRelations as _Recordset).MoveNext ( ) ; 
										foundRelationship = adodbUtils.SearchRecordSet ( false , schemaDeclarativeRelations , "FK_TABLE_NAME" , tableInfo.TableName.Name ) ;
										IncrementProgress ( ) ;  
									}
								}
							}
						}
					}

					// Get the Constraints 
					try
					{
						// Constraints are read only for the Access and SQLServer providers; the
						// tables of other providers get none. An OleDbException is passed on,
						// while any other failure is written to the console and skipped.
						switch ( _dataSourceInfo.Provider )
						{
							case DataSourceProvider.Access :
								BuildAccessConstraintInfo ( tableInfo , server );
								break ; 
							case DataSourceProvider.SQLServer :
								BuildSQLServerConstraintInfo ( tableInfo , server ) ; 
								break ; 
						}
					}
					catch ( OleDbException ole )
					{
						throw ole ; 
					}
					catch ( System.Exception exe )
					{
						Console.WriteLine ( exe.Message ); 
					}
					tableInfo.SchemaLoaded = true ; 
					


				}

				finally
				{
					// Each recordset that was opened is closed here, whichever provider path was
					// taken.
					if (schemaFields != null)
						((_Recordset)schemaFields).Close ( ) ; 
					if (schemaIndexes != null)
						((_Recordset)schemaIndexes).Close ( ) ; 
					if (schemaPrimaryKeys != null)
						((_Recordset)schemaPrimaryKeys).Close ( ) ; 
					if (schemaReferencingForeignKeys != null)
						((_Recordset)schemaReferencingForeignKeys).Close ( ) ; 
					if (schemaForeignKeys != null)
						((_Recordset)schemaForeignKeys).Close ( ) ; 
					if (schemaDeclarativeRelations != null)
						((_Recordset)schemaDeclarativeRelations).Close ( ) ; 

					CloseServerConnection ( ) ; 
					DeInitProgressBar ( ) ; 

					if (currentStatus.Length != 0)
						DisplayStatus ( currentStatus ) ; 
				}
			}
		}

		

		public DatabaseInfo GetTablesAndViews ( )
		{
			Server server = null ;
			DatabaseInfo databaseInfo = null ; 
			Recordset schemaTables = null ; 
			Recordset schemaViews = null;
			Recordset schemaSchemata = null ; 
			// A string representing the current status in the main application status bar. 
			string currentStatus = GetStatus ( ) ; 
			// Puts a the owner of every TableInfo and ViewInfo object in the database where necessary. 
			bool setOwner = true; // We never would want to see bloated tables names in the ui
			// Keyed by each table's or view's own schema name, so rows that share a schema name
			// under different catalogs fall into one entry. For SQLServer this map replaces
			// databaseInfo.Schemas at the end of the method.
			Hashtable schemaHash = new Hashtable() ; // Keep track of all the unique tables and stuff. 



			try 
			{
				DisplayStatus ( "Connecting to '" + _dataSourceInfo.Name + "'..." ) ;
				server = OpenServerConnection ( ) ; 
				DisplayStatus ( currentStatus ) ; 

				
				InitProgressBar ( ) ; 

				// A new DatabaseInfo is built on every call and handed back to the caller; it is
				// not stored on the data source here.
				databaseInfo = new DatabaseInfo ( _dataSourceInfo.Name) ;

				string majorVersion = GetMajorVersion ( server.Version ) ; 

				SchemaDiagnostics.PerformDiagnostics ( server , _dataSourceInfo ) ; 
				
				DisplayStatus ( "Retrieving '" + _dataSourceInfo.Name + "' Schemas..." ) ;

				// Used for SQL Server and Access
				try
				{
					IncrementProgress ( ) ; 
					// The schemata rowset is read without restrictions, and a schema reported more
					// than once is added once, as far as SchemaInfo equality treats the two as
					// equal.
					schemaSchemata = server.OpenSchema ( SchemaEnum.adSchemaSchemata , null , null , null ) ; 
					if ( ! ( adodbUtils.RecordSetEmpty ( schemaSchemata ) ) )
					{
						while ( ! ( ( schemaSchemata as _Recordset ).EOF ) )
						{
							SchemaInfo schemaInfo = CreateSchemaInfo ( ( ( _Recordset ) schemaSchemata ).Fields ) ; 
							if ( ! ( databaseInfo.Schemas.Contains ( schemaInfo ) ) )
							{
								databaseInfo.Schemas.Add ( schemaInfo) ;
							}
							
							((_Recordset)schemaSchemata).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}

				}
				catch ( ServerException )
				{
					// A provider whose schemata query throws gets one placeholder schema, and
					// setOwner false makes the loops below query with no schema restriction, so
					// every table and view lands in that placeholder. If the query succeeds but
					// returns no rows, the schema list stays empty and no tables or views are
					// read.
					SchemaInfo schemaInfo = new SchemaInfo ( string.Empty , "Default Schema" , string.Empty ) ; 
					databaseInfo.Schemas.Add ( schemaInfo ) ; 
					setOwner = false ; 
				}

				foreach  ( SchemaInfo schemaInfo in databaseInfo.Schemas  )
				{
					// The schema restriction is the schema's name when schemata were read, and
					// null otherwise.
					object schemaName = null ; 
					if ( setOwner )
					{
						schemaName = schemaInfo.Name ; 
						DisplayStatus ( "Retrieving '" + schemaInfo.Name + "' Tables..." ) ;
					}
					else
					{
						DisplayStatus ( "Retrieving '" + databaseInfo.Name + "' Tables...") ; 
					}

                    
					try
					{
						// The fourth restriction of the tables rowset is the type. The AS400
						// provider is asked for "PHYSICAL FILE" here and "LOGICAL FILE" for views,
						// while the other providers use "TABLE" and "VIEW".
						if ( _dataSourceInfo.Provider == DataSourceProvider.AS400 )
						{
							IncrementProgress ( ) ; 
							schemaTables = server.OpenSchema ( SchemaEnum.adSchemaTables , null , schemaName , null , "PHYSICAL FILE" ) ;
						}
						else
						{
							IncrementProgress ( ) ; 
							schemaTables = server.OpenSchema ( SchemaEnum.adSchemaTables , null , schemaName , null , "TABLE" ) ;
						}
							
						

					}
					catch ( ServerException serverException )
					{
						// A failed table query stops the whole load: it is logged as an error and
						// rethrown, and no DatabaseInfo is returned.
						SchemaErrorException exception ; 
						exception = SchemaErrorException.CreateErrorException( _dataSourceInfo , SchemaEnum.adSchemaTables , serverException ) ; 
						LogSchemaError ( exception ) ; 
						throw exception ; 
					}

					if ( ! ( adodbUtils.RecordSetEmpty ( schemaTables ) ) )
					{
						while ( ! ( ( schemaTables as _Recordset ).EOF ) )
						{
							TableInfo tableInfo = CreateTableInfo ( ( schemaTables as _Recordset).Fields ) ; 
							schemaInfo.Tables.Add ( tableInfo ) ; 

							// Each table goes into the SchemaInfo it was queried under and also
							// into schemaHash under its own schema name; the hash entry is created
							// on first use with an empty catalog and owner.
							string schemaKey = tableInfo.TableName.Schema ; 

							if ( schemaHash [ schemaKey ] == null )
							{
								schemaHash [ schemaKey ] = new SchemaInfo ( string.Empty , schemaKey , string.Empty ) ; 
							}
							( schemaHash [ schemaKey ] as SchemaInfo ).Tables.Add ( tableInfo ) ; 

							( schemaTables as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}
						
				}

				// Views are read in a second pass over the same schema list, after all tables have
				// been read.
				foreach  ( SchemaInfo schemaInfo in databaseInfo.Schemas  )
				{
					object schemaName = null ; 
					if ( setOwner )
					{
						schemaName = schemaInfo.Name ; 
						DisplayStatus ( "Retrieving '" + schemaInfo.Name + "' Views..." ) ;
					}
					else
					{
						DisplayStatus ( "Retrieving '" + databaseInfo.Name + "' Views..." ) ;
					}

					if ( _dataSourceInfo.Provider == DataSourceProvider.AS400 )
					{
						try
						{
							IncrementProgress ( ) ; 
							schemaViews = server.OpenSchema ( SchemaEnum.adSchemaTables , null , schemaName , null , "LOGICAL FILE" ) ;
						}
						catch ( ServerException serverException )
						{
							SchemaErrorException exception ; 
							exception = SchemaErrorException.CreateErrorException( _dataSourceInfo , SchemaEnum.adSchemaTables , serverException ) ; 
							LogSchemaError ( exception ) ; 
							throw exception ; 
						}
					}
					else
					{
						try
						{
							IncrementProgress ( ) ; 
							schemaViews = server.OpenSchema ( SchemaEnum.adSchemaTables , null , schemaName , null , "VIEW" ) ;
						}
						catch ( ServerException serverException )
						{
							SchemaErrorException exception ; 
							exception = SchemaErrorException.CreateErrorException ( _dataSourceInfo , SchemaEnum.adSchemaTables , serverException ) ; 
							LogSchemaError ( exception ) ; 
							throw exception ; 
						}
					}

					// Views are filed the same way as tables, both in their queried schema and in
					// schemaHash.
					if ( ! ( adodbUtils.RecordSetEmpty ( schemaViews ) ) )
					{
						while ( ! ( ( schemaViews as _Recordset ).EOF ) )
						{
							ViewInfo viewInfo = CreateViewInfo( ( schemaViews as _Recordset).Fields ) ; 
							schemaInfo.Views.Add ( viewInfo ) ; 

							string schemaKey = viewInfo.ViewName.Schema ; 

							if ( schemaHash [ schemaKey ] == null )
							{
								schemaHash [ schemaKey ] = new SchemaInfo ( string.Empty , schemaKey , string.Empty ) ; 
							}
							( schemaHash [ schemaKey ] as SchemaInfo ).Views.Add ( viewInfo ) ; 

							( schemaViews as _Recordset ).MoveNext ( ) ; 
							IncrementProgress ( ) ; 
						}
					}
				}

				// Just a reinsertion of the schemas,( doesn't sync up tables by Catalog ), but sync up by Schema alone. 
				if  ( _dataSourceInfo.Provider == DataSourceProvider.SQLServer )
				{
					// Only SQLServer regroups the results by schema name alone. The order then
					// follows Hashtable enumeration, not the order the schemata query returned.
					databaseInfo.Schemas.Clear () ; 
					// Each rebuilt SchemaInfo has an empty catalog and owner, so for SQLServer the
					// returned schemas do not carry those values from the schemata query.
					IDictionaryEnumerator listEn = schemaHash.GetEnumerator();

					while ( listEn.MoveNext() )
					{
						SchemaInfo schemaInfo = ( SchemaInfo ) listEn.Value ; 
						databaseInfo.Schemas.Add ( schemaInfo ) ; 
					}
				}
			}
			finally
			{
				if (schemaTables != null)
				{
					((_Recordset)schemaTables).Close ( ) ; 
				}
				if (schemaViews != null)
				{
					((_Recordset)schemaViews).Close ( ) ; 
				}

				CloseServerConnection ( ) ; 
				DeInitProgressBar ( ) ; 

				if ( currentStatus.Length != 0 )
				{
					DisplayStatus ( currentStatus ) ; 
				}
			}
			// This line is reached only after databaseInfo was created, so callers get either a
			// non-null result or an exception.
			return databaseInfo ; 
		}

		/// <summary>
		/// This method is used for MS-SQL/MS-ACCESS - It is used to load all the pertinent 
		/// relationships. The other one fills in all the gaps at the Table Level 
		/// </summary>
		public void GetAllDeclarativeRelationships ( )
		{
			// Relationships go only into _dataSourceInfo.DeclarativeRelations through
			// CreateRelationship; nothing is returned.
			Server server = null ;
			Recordset schemaDeclarativeRelations = null ; 
			string currentStatus = GetStatus ( ) ; 

			try 
			{
				DisplayStatus ( "Connecting to '" + _dataSourceInfo.Name + "'..." ) ;
				server = OpenServerConnection ( ) ; 
				DisplayStatus ( currentStatus ) ; 

				InitProgressBar ( ) ; 

				DisplayStatus ( "Retrieving '" + _dataSourceInfo.Name + "' Relationships..." ) ;

				// Load Foreign Keys for SQL SERVER only now
				if ( _dataSourceInfo.Provider == DataSourceProvider.SQLServer )
				{
					try
					{
						// Walks the tables already present in _dataSourceInfo.Database, so it
						// finds nothing until that model is filled. Each table gets its own
						// foreign-key query restricted on the referenced side, which returns the
						// keys in other tables that point at it.
						foreach  ( SchemaInfo schemaInfo in _dataSourceInfo.Database.Schemas )
						{
							foreach  ( TableInfo tableInfo in schemaInfo.Tables )
							{
								string tableCatalog = null ;
								string tableSchema = null ; 
								string tableName = tableInfo.TableName.Name ;

								if ( tableInfo.TableName.Catalog.Length != 0 )
								{
									tableCatalog = tableInfo.TableName.Catalog ;
								}
								if ( tableInfo.TableName.Schema.Length != 0 )
								{
									tableSchema = tableInfo.TableName.Schema ;
								}

								IncrementProgress ( ) ; 
								schemaDeclarativeRelations = server.OpenSchema ( SchemaEnum.adSchemaForeignKeys , tableCatalog , tableSchema , tableName , null , null , null ) ; 

								if ( ! ( adodbUtils.RecordSetEmpty ( schemaDeclarativeRelations ) ) )
								{
									while ( ! ( ( schemaDeclarativeRelations as _Recordset ).EOF ) )
									{
										CreateRelationship ( (schemaDeclarativeRelations as _Recordset).Fields ) ;
										(schemaDeclarativeRelations as _Recordset).MoveNext ( ) ; 
										IncrementProgress ( ) ;  
									}
								}
							}
						}
					}
					catch ( ServerException serverException )
					{
						// One try block wraps the whole loop, so the first failed query stops the
						// remaining tables; the failure is logged as a warning and the method
						// still returns normally.
						SchemaWarningException warningException ; 
						warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaForeignKeys , serverException ) ; 
						LogSchemaError ( warningException ) ; 
					}

				}
				else // Used for Access and other datasources that don't return Foreign Keys restricted by table
				{
					try
					{
						IncrementProgress ( ) ; 
						// The other providers read every foreign key in one unrestricted query,
						// and CreateRelationship's Contains check keeps repeated rows out.
						schemaDeclarativeRelations = server.OpenSchema ( SchemaEnum.adSchemaForeignKeys , null , null , null , null , null , null ) ; 
						if ( ! ( adodbUtils.RecordSetEmpty ( schemaDeclarativeRelations ) ) )
						{
							while ( ! ( ( schemaDeclarativeRelations as _Recordset ).EOF ) )
							{
								CreateRelationship ( (schemaDeclarativeRelations as _Recordset).Fields ) ;
								(schemaDeclarativeRelations as _Recordset).MoveNext ( ) ; 
								IncrementProgress ( ) ;  
							}
						}
					}
					catch ( ServerException serverException )
					{
						SchemaWarningException warningException ; 
						warningException = SchemaWarningException.CreateWarningException ( _dataSourceInfo , SchemaEnum.adSchemaForeignKeys , serverException ) ; 
						LogSchemaError ( warningException ) ; 
					}
				}
			}

			finally
			{
				if (schemaDeclarativeRelations != null)
					((_Recordset)schemaDeclarativeRelations).Close ( ) ; 

				CloseServerConnection ( ) ; 
				DeInitProgressBar ( ) ; 

				if (currentStatus.Length != 0)
					DisplayStatus ( currentStatus ) ; 
			}
		}


		
		#endregion Get Information Methods
		#endregion Methods
	}
}
