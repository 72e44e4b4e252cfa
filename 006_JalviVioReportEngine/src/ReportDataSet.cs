/*
 * Keeps a report's selection, criteria, relationship and parameter rows in four typed tables
 * inside a DataSet, and writes them to or reads them from a report file. SaveToXml builds a
 * ReportData element with six sections in a fixed order: general data, data source, selection,
 * criteria, relationships, parameters. The loaders find each section by that position, not by
 * name. The public LoadFromXml sends .drf files through a legacy translator and other files
 * through an XML reader, which first restores the data source on the helper and then resolves each
 * saved field against the schema objects it supplies. An XML load, and a save that accepts
 * changes, both end in ResetDirty, so Dirty then tracks only later edits.
 */
namespace JalviVio.ReportEngine
{
    using System;
    using System.Globalization;
    using System.Xml;

    using JalviVio.SchemaBuilder;
    using JalviVio.BEL;
    using JalviVio.BEL.DataBaseModel;
    using JalviVio.ReportEngine.LegacyReportReader;
    using System.Data;
	using Schema = JalviVio.SchemaBuilder.Schema;

    /// <summary>
    /// A DataSet whose Tables collection holds the four report tables added by the constructor, in
    /// a fixed order that the typed accessors below depend on.
    /// </summary>
    public class ReportDataSet : System.Data.DataSet
    {
        /// <summary>
        /// Element names of the report XML. Each one is used both for writing and for matching on
        /// load. Changing a value's text makes files written earlier unreadable for that element,
        /// which the load loops then skip without error.
        /// </summary>
        private const string REPORT_DATA = "ReportData"; 
        private const string ROW_DATA = "RowData";
        private const string IS_VIEW_FIELD = "IsViewField";
        private const string PARENT_CATALOG = "ParentCatalog";
        private const string PARENT_SCHEMA = "ParentSchema";
        private const string PARENT_NAME = "ParentName";
        private const string FIELD_NAME = "FieldName";
        private const string FIELD_DATATYPE = "FieldDataType";
        
        // report data general data
        private const string GENERAL_DATA = "GeneralData";
        private const string VERSION = "Version";

        // report data data source info
        private const string DATASOURCE_DATA = "DataSourceData";
        private const string SERVER_NAME = "ServerName";
        private const string DATABASE_NAME = "DataBaseName";
        private const string PROVIDER_TYPE = "ProviderType";
        private const string DATASOURCE_NAME = "DataSourceName";

        // report data selection data
        private const string SELECTION_DATA = "SelectionData";
        private const string IS_VISIBLE = "IsVisible";
        private const string ALIAS = "Alias";
        private const string SORT_TYPE = "SortType";

        // report data ready reports options
        private const string RR_REPORT_BY = "ReportBy";
        private const string RR_OPTIONS = "RROptions";
        private const string RR_QUICK_SUM = "QuickSum";
        private const string RR_QUICK_FIND = "QuickFind";

        // report data criteria data
        private const string CRITERIA_DATA = "CriteriaData";
        private const string LEFT_PARENTHESIS = "LeftParenthesis";
        private const string CRITERIA = "Criteria";
        private const string VALUE = "Value";
        private const string RIGHT_PARENTHESIS = "RightParenthesis";
        private const string ANDOR = "AndOr";
        /// <summary>
        /// Shares its text with PARAMETER_ID, but the two appear under different parent sections
        /// (criteria rows versus parameter rows), so the names do not collide.
        /// </summary>
        private const string CRITERIA_PARAMETER_ID = "ParamenterId";

        // report data relationship data
        private const string RELATIONSHIP_DATA = "RelationshipData";
        private const string RELATIONSHIP_NAME = "RelationshipName";
        private const string PRIMARY_CATALOG = "PrimaryCatalog";
        private const string PRIMARY_SCHEMA = "PrimarySchema";
        private const string PRIMARY_TABLE = "PrimaryTable";
        private const string PRIMARY_NAME = "PrimaryName";
        private const string FOREIGN_CATALOG = "ForeignCatalog";
        private const string FOREIGN_SCHEMA = "ForeignSchema";
        private const string FOREIGN_TABLE = "ForeignTable";
        private const string FOREIGN_NAME = "ForeignName";
        private const string RELATIONSHIP_TYPE = "RelationshipType";
        private const string OPERATOR_TYPE = "OperatorType";
        private const string JOIN_TYPE = "JoinType";

        // report data parameter data
        private const string PARAMETER_DATA = "ParameterData";
        private const string PARAMETER_ID = "ParamenterId";
        private const string PARAMETER_NAME = "ParameterName";
        private const string PARAMETER_VALUE = "ParameterValue";

        /// <summary>
        /// Format version recorded in GeneralData. Save writes Version_2. On load, a file whose
        /// version is Version_1 skips the ParameterData section, and a file with no Version element
        /// counts as Version_2.
        /// </summary>
        private enum VersionNumbers
        {
            Version_1 = 1,
            Version_2 = 2,
            /// <summary>
            /// CurrentVersion is an alias with the same value 2, so it compares and parses as
            /// Version_2.
            /// </summary>
            CurrentVersion = Version_2
        }
		
        /// <summary>
        /// Positions of the sections under the ReportData element. The loaders index ChildNodes
        /// with these numbers, so they must match the order in which SaveToXml appends sections:
        /// GeneralData 0, DataSourceData 1, SelectionData 2, CriteriaData 3, RelationshipData 4,
        /// ParameterData 5.
        /// </summary>
        private enum ChildNodeIndex
        {
            General = 0,
            DataSourceInfo = 1,
            Selection = 2,
            Criteria = 3,
            Relationship = 4,
            Parameter = 5
        }

        private enum ReportDataIndex
        {
            /// <summary>
            /// Position of the ReportData element among the document's child nodes. Because it is 1
            /// and not 0, the loaders expect one node, such as an XML declaration, to come before
            /// the root element.
            /// </summary>
            ReportData = 1
        }
		

        JalviVio.BEL.UserPreferences _userPreferences = null;
    
        /// <summary>
        /// Creates the four tables and adds them in the order Selection, Criteria, Relationship,
        /// Parameter. The typed accessors cast Tables[n] using DataSetIndexes, so this order and
        /// those index values must agree, or the casts throw InvalidCastException.
        /// </summary>
        public ReportDataSet( UserPreferences userPreferences )
        {
            _userPreferences = userPreferences;
            
            SelectionDataTable selectionDataTable = new SelectionDataTable( userPreferences );
            CriteriaDataTable criteriaDataTable = new CriteriaDataTable( userPreferences );
            RelationshipDataTable relationshipDataTable = new RelationshipDataTable( userPreferences);
            ParameterDataTable parameterDataTable = new ParameterDataTable();
            
            // add the tables to ourselves
            Tables.Add( selectionDataTable );
            Tables.Add( criteriaDataTable );
            Tables.Add( relationshipDataTable );
            Tables.Add( parameterDataTable );
        }
        
        /// <summary>
        /// True when any table reports its own dirty flag, or when the DataSet holds row changes
        /// not yet accepted. ResetDirty deals with both kinds.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return SelectionDataTable.Dirty || CriteriaDataTable.Dirty || RelationshipDataTable.Dirty || ParameterDataTable.Dirty || HasChanges();
            }
        }
        
        public SelectionDataTable SelectionDataTable
        { 
            get
            {
                // Tables is indexed by position here. DataSetIndexes.Selection is converted to an
                // int with the invariant culture, and the result is cast to the typed table.
                return (SelectionDataTable) Tables[Convert.ToInt32( DataSetIndexes.Selection, CultureInfo.InvariantCulture)];
            }
        }
 
        public CriteriaDataTable CriteriaDataTable
        { 
            get
            {
                // Same positional lookup as SelectionDataTable, using the Criteria index.
                return (CriteriaDataTable) Tables[Convert.ToInt32( DataSetIndexes.Criteria, CultureInfo.InvariantCulture)];
            }
        }
        
        public RelationshipDataTable RelationshipDataTable
        { 
            get
            {
                // Same positional lookup, using the Relationship index.
                return (RelationshipDataTable) Tables[Convert.ToInt32( DataSetIndexes.Relationship, CultureInfo.InvariantCulture)];
            }
        }

        public ParameterDataTable ParameterDataTable
        {
            get
            {
                // Same positional lookup, using the Parameter index, the fourth table added by the
                // constructor.
                return (ParameterDataTable) Tables[Convert.ToInt32( DataSetIndexes.Parameter, CultureInfo.InvariantCulture )];
            }
        }
        
        /// <summary>
        /// Clears each table's own dirty flag, then accepts all pending row changes. It runs after
        /// an XML load, and after a save when acceptChanges is true.
        /// </summary>
        private void ResetDirty()
        {
            SelectionDataTable.ResetDirty();
            CriteriaDataTable.ResetDirty();
            RelationshipDataTable.ResetDirty();
            ParameterDataTable.ResetDirty();

            // AcceptChanges commits pending row additions, edits and deletions in every table, so
            // the HasChanges call in Dirty no longer sees the rows just saved or loaded.
            AcceptChanges();
        }
        
        /// <summary>
        /// Writes the elements that identify one field, so that LoadFieldInfoData can find it
        /// again: IsViewField, then ParentCatalog, ParentSchema and ParentName from the owning view
        /// or table, then FieldName and FieldDataType. They are appended to the row element the
        /// caller passes in, so they sit alongside that row's own values.
        /// </summary>
        private void SaveFieldInfo( XmlDocument document, XmlElement fieldInfoRootElement, FieldInfo fieldInfo )
        {
            XmlElement tempElement = null;

            // save view field?
            tempElement = document.CreateElement( IS_VIEW_FIELD );
            // bool.ToString gives "True" or "False", which Convert.ToBoolean accepts on load.
            tempElement.InnerText = fieldInfo.IsViewField.ToString();
            fieldInfoRootElement.AppendChild( tempElement );

            // save parent catalog, schema, & name first
            if( fieldInfo.IsViewField == true )
            {
                // A view field reaches its parent through ParentView and a table field through
                // ParentTable. Both branches use the same three element names, and IsViewField
                // tells the loader whether to search views or tables.
                tempElement = document.CreateElement( PARENT_CATALOG );
                tempElement.InnerText = fieldInfo.ParentView.ViewName.Catalog;
                fieldInfoRootElement.AppendChild( tempElement );
                
                tempElement = document.CreateElement( PARENT_SCHEMA );
                tempElement.InnerText = fieldInfo.ParentView.ViewName.Schema;
                fieldInfoRootElement.AppendChild( tempElement );

                tempElement = document.CreateElement( PARENT_NAME );
                tempElement.InnerText = fieldInfo.ParentView.ViewName.Name;
                fieldInfoRootElement.AppendChild( tempElement );
            }
            else
            {
                tempElement = document.CreateElement( PARENT_CATALOG );
                tempElement.InnerText = fieldInfo.ParentTable.TableName.Catalog;
                fieldInfoRootElement.AppendChild( tempElement );
                
                tempElement = document.CreateElement( PARENT_SCHEMA );
                tempElement.InnerText = fieldInfo.ParentTable.TableName.Schema;
                fieldInfoRootElement.AppendChild( tempElement );

                tempElement = document.CreateElement( PARENT_NAME );
                tempElement.InnerText = fieldInfo.ParentTable.TableName.Name;
                fieldInfoRootElement.AppendChild( tempElement );
            }

            // field name
            tempElement = document.CreateElement( FIELD_NAME );
            // The column name is stored on its own. LoadFieldInfoData matches this text against
            // the parent's Fields list.
            tempElement.InnerText = fieldInfo.Name;
            fieldInfoRootElement.AppendChild( tempElement );
    
            // save metadata stuff
            tempElement = document.CreateElement( FIELD_DATATYPE );
 
            // FieldDataType is written but never read back, since LoadFieldInfoData has no case
            // for it. The checks run numeric, then text, then date, so a field reporting more than
            // one kind gets the first match. A field reporting none gets an empty element.
            string resultValue = string.Empty;

            if( fieldInfo.IsNumericField == true )
            {
                resultValue = "Numeric";
            }
            else if( fieldInfo.IsStringField == true )
            {
                resultValue = "Text";
            }
            else if( fieldInfo.IsDateField == true )
            {
                resultValue = "Date";
            }

            tempElement.InnerText = resultValue;       
            fieldInfoRootElement.AppendChild( tempElement );
        }

        /// <summary>
        /// Writes one relationship as flat elements: its name, the catalog, schema, table and
        /// column of the primary side, the same four for the foreign side, then the three enum
        /// settings. LoadRelationshipInfoData reads them back by name, so the order here does not
        /// matter for loading.
        /// </summary>
        private void SaveRelationshipInfo( XmlDocument document, XmlElement fieldInfoRootElement, RelationshipInfo relationshipInfo )
        {
            XmlElement tempElement = null;

            // relationship name
            tempElement = document.CreateElement( RELATIONSHIP_NAME );
            tempElement.InnerText = relationshipInfo.Name;
            fieldInfoRootElement.AppendChild( tempElement );

            // primary
            tempElement = document.CreateElement( PRIMARY_CATALOG );
            tempElement.InnerText = relationshipInfo.PrimaryColumn.TableName.Catalog;
            fieldInfoRootElement.AppendChild( tempElement );             
            
            tempElement = document.CreateElement( PRIMARY_SCHEMA );
            tempElement.InnerText = relationshipInfo.PrimaryColumn.TableName.Schema;
            fieldInfoRootElement.AppendChild( tempElement );    
            
            tempElement = document.CreateElement( PRIMARY_TABLE );
            tempElement.InnerText = relationshipInfo.PrimaryColumn.TableName.Name;
            fieldInfoRootElement.AppendChild( tempElement );    
            
            tempElement = document.CreateElement( PRIMARY_NAME );
            tempElement.InnerText = relationshipInfo.PrimaryColumn.Name;
            fieldInfoRootElement.AppendChild( tempElement );    
            
            // foreign
            tempElement = document.CreateElement( FOREIGN_CATALOG );
            tempElement.InnerText = relationshipInfo.ForeignColumn.TableName.Catalog;
            fieldInfoRootElement.AppendChild( tempElement );             
            
            tempElement = document.CreateElement( FOREIGN_SCHEMA );
            tempElement.InnerText = relationshipInfo.ForeignColumn.TableName.Schema;
            fieldInfoRootElement.AppendChild( tempElement );   
            
            tempElement = document.CreateElement( FOREIGN_TABLE );
            tempElement.InnerText = relationshipInfo.ForeignColumn.TableName.Name;
            fieldInfoRootElement.AppendChild( tempElement );   
 
            tempElement = document.CreateElement( FOREIGN_NAME );
            tempElement.InnerText = relationshipInfo.ForeignColumn.Name;
            fieldInfoRootElement.AppendChild( tempElement );       
            
            // relationship type
            tempElement = document.CreateElement( RELATIONSHIP_TYPE );
            // Enums are stored as member names via ToString. The loader parses them without regard
            // to case, so renaming an enum member makes older files fail to parse with
            // ArgumentException.
            tempElement.InnerText = relationshipInfo.RelationshipType.ToString();
            fieldInfoRootElement.AppendChild( tempElement );   

            // operator
            tempElement = document.CreateElement( OPERATOR_TYPE );
            tempElement.InnerText = relationshipInfo.OperatorType.ToString();
            fieldInfoRootElement.AppendChild( tempElement );   
            
            // join
            tempElement = document.CreateElement( JOIN_TYPE );
            tempElement.InnerText = relationshipInfo.JoinType.ToString();
            fieldInfoRootElement.AppendChild( tempElement );   
        }

        /// <summary>
        /// Writes the GeneralData section, which must be the first child of ReportData
        /// (ChildNodeIndex.General). Version is the only element stored in it.
        /// </summary>
        private void SaveGeneralData(XmlDocument document, XmlElement reportDataRootElement)
        {
            XmlElement tempElement = null;
            XmlElement generalDataElement = null;

             generalDataElement = document.CreateElement(GENERAL_DATA);
            tempElement = document.CreateElement(VERSION);
            // Records Version_2, the format that includes ParameterData. LoadGeneralData parses
            // this member name back with Enum.Parse.
            tempElement.InnerText = VersionNumbers.Version_2.ToString();
            generalDataElement.AppendChild(tempElement);
            
            reportDataRootElement.AppendChild( generalDataElement );
        }

        /// <summary>
        /// Writes one RowData element per selected field under SelectionData. Each row holds the
        /// field identity from SaveFieldInfo, followed by Alias, IsVisible, SortType, ReportBy,
        /// RROptions, QuickSum and QuickFind copied from the matching DataRow.
        /// </summary>
        private void SaveSelectionData( XmlDocument document, XmlElement reportDataRootElement )
        {
            XmlElement selectionDataElement = null, rowDataElement = null;
            
            // create selection data element
            selectionDataElement = document.CreateElement( SELECTION_DATA );
            
            // save row datas
            for( int i = 0; i < SelectionDataTable.UniqueFields.Count; i++ )
            {
                // Pairs the i-th entry of UniqueFields with the i-th DataRow, so both collections
                // must be in the same order. If the table has fewer rows than UniqueFields has
                // entries, Rows[i] throws IndexOutOfRangeException.
                FieldInfo fieldInfo = (FieldInfo) SelectionDataTable.UniqueFields[i];
                DataRow row = SelectionDataTable.Rows[i];

                XmlElement tempElement = null;

                // create row data
                rowDataElement = document.CreateElement( ROW_DATA );
                
                // save field info
                SaveFieldInfo( document, rowDataElement, fieldInfo );

                // save alias
                tempElement = document.CreateElement( ALIAS );
                // Cell values are written with ToString, so a DBNull cell becomes an empty element
                // and a boolean becomes "True" or "False".
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture )].ToString();
                rowDataElement.AppendChild( tempElement );                
                
                // save visible
                tempElement = document.CreateElement( IS_VISIBLE );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture )].ToString();
                rowDataElement.AppendChild( tempElement );                

                // save sort type
                tempElement = document.CreateElement( SORT_TYPE );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture )].ToString();
                rowDataElement.AppendChild( tempElement );                
                    
                // save report by
                tempElement = document.CreateElement( RR_REPORT_BY );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save options
                tempElement = document.CreateElement( RR_OPTIONS );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save quick sum
                tempElement = document.CreateElement( RR_QUICK_SUM );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save quick find
                tempElement = document.CreateElement( RR_QUICK_FIND );
                tempElement.InnerText = row[Convert.ToInt32( SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement ); 
            
                selectionDataElement.AppendChild( rowDataElement );
            }

            // save selection data element to data element
            reportDataRootElement.AppendChild( selectionDataElement );
        }

        /// <summary>
        /// Writes criteria rows with the same layout as SaveSelectionData: field identity first,
        /// then LeftParenthesis, Criteria, Value, RightParenthesis, AndOr and the parameter id. It
        /// also pairs UniqueFields[i] with Rows[i].
        /// </summary>
        private void SaveCriteriaData( XmlDocument document, XmlElement reportDataRootElement )
        {
            XmlElement criteriaDataElement = null, rowDataElement = null;
            
            // create criteria data element
            criteriaDataElement = document.CreateElement( CRITERIA_DATA );
            
            // save row datas
            for( int i = 0; i < CriteriaDataTable.UniqueFields.Count; i++ )
            {
                FieldInfo fieldInfo = (FieldInfo) CriteriaDataTable.UniqueFields[i];
                DataRow row = CriteriaDataTable.Rows[i];

                XmlElement tempElement = null;

                // create row data
                rowDataElement = document.CreateElement( ROW_DATA );
                
                // save field info
                SaveFieldInfo( document, rowDataElement, fieldInfo );

                // save left parenthesis
                tempElement = document.CreateElement( LEFT_PARENTHESIS );
                tempElement.InnerText = row[Convert.ToInt32( CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture)].ToString();;
                rowDataElement.AppendChild( tempElement );  

                // save criteria
                tempElement = document.CreateElement( CRITERIA );
                tempElement.InnerText = row[Convert.ToInt32( CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save value
                tempElement = document.CreateElement( VALUE );
                tempElement.InnerText = row[Convert.ToInt32( CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save right parenthesis
                tempElement = document.CreateElement( RIGHT_PARENTHESIS );
                tempElement.InnerText = row[Convert.ToInt32( CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );        
    
                // save and/or
                tempElement = document.CreateElement( ANDOR );
                tempElement.InnerText = row[ Convert.ToInt32 (CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture) ].ToString();
                rowDataElement.AppendChild( tempElement );
                
                // save the parameter Id
                tempElement = document.CreateElement(CRITERIA_PARAMETER_ID);
                // A DBNull parameter id is written as an empty element, which LoadCriteriaData
                // turns back into -1.
                tempElement.InnerText = row[Convert.ToInt32(CriteriaDataTableColumns.ParameterId, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild(tempElement);

                criteriaDataElement.AppendChild( rowDataElement );
            }

            // save criteria data element to data element
            reportDataRootElement.AppendChild( criteriaDataElement );
        }

        /// <summary>
        /// Writes one RowData element per entry of RelationshipDataTable.Relations, filled by
        /// SaveRelationshipInfo from the RelationshipInfo object.
        /// </summary>
        private void SaveRelationshipData( XmlDocument document, XmlElement reportDataRootElement )
        {
            XmlElement relationshipDataElement = null, rowDataElement = null;
            
            // create relationship data element
            relationshipDataElement = document.CreateElement( RELATIONSHIP_DATA );
            
            // save row datas
            for( int i = 0; i < RelationshipDataTable.Relations.Count; i++ )
            {
                // Each entry of Relations is cast to RelationshipInfo, so the collection must hold
                // only that type.
                RelationshipInfo relationship = (RelationshipInfo) RelationshipDataTable.Relations[i];
                DataRow row = RelationshipDataTable.Rows[i];

                // create row data
                rowDataElement = document.CreateElement( ROW_DATA );
                
                // save relationship info
                SaveRelationshipInfo( document, rowDataElement, relationship );

                relationshipDataElement.AppendChild( rowDataElement );
            }

            // save data element to relationship data element
            reportDataRootElement.AppendChild( relationshipDataElement );            
        }
		
        /// <summary>
        /// Writes every row of ParameterDataTable as ParamenterId, ParameterName and ParameterValue
        /// elements. This section is appended last, matching ChildNodeIndex.Parameter, and is read
        /// back only when the file's version is above Version_1.
        /// </summary>
        private void SaveParameterData( XmlDocument document, XmlElement reportDataRootElement )
        {
            XmlElement parameterDataElement = null, rowDataElement = null;

            // create parameter data element
            parameterDataElement = document.CreateElement( PARAMETER_DATA );

            // save the row data
            for( int i = 0; i < ParameterDataTable.Rows.Count; i++ )
            {
                // Rows are written in table order. Unlike the selection and criteria sections,
                // this loop does not depend on UniqueFields.
                DataRow row = ParameterDataTable.Rows[i];

                XmlElement tempElement = null;

                // create the row data element
                rowDataElement = document.CreateElement( ROW_DATA );

                // save parameter id
                tempElement = document.CreateElement(PARAMETER_ID );
                tempElement.InnerText = row[Convert.ToInt32( ParameterDataTableColumns.ParameterId, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save parameter name
                tempElement = document.CreateElement(PARAMETER_NAME );
                tempElement.InnerText = row[Convert.ToInt32( ParameterDataTableColumns.ParameterName, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                // save parameter value
                tempElement = document.CreateElement(PARAMETER_VALUE );
                tempElement.InnerText = row[Convert.ToInt32( ParameterDataTableColumns.ParameterValue, CultureInfo.InvariantCulture)].ToString();
                rowDataElement.AppendChild( tempElement );

                parameterDataElement.AppendChild( rowDataElement );
            }

            // save parameter data to report data element
            reportDataRootElement.AppendChild( parameterDataElement );
        }

        /// <summary>
        /// Turns a saved field identity back into the FieldInfo held by the current database
        /// schema. It collects the identity elements in any order and ignores the row's other
        /// elements. It then builds a TableName from catalog, schema and name, looks up the parent
        /// among views or tables as IsViewField says, has schema fill in that object's details, and
        /// finds the column by name. Every lookup failure is raised as
        /// ReportDataLoadFromXmlErrorException.
        /// </summary>
        private FieldInfo LoadFieldInfoData( XmlNode fieldInfoRootElement, DataSourceInfo dataSourceInfo, Schema schema )
        {
            // load column name, is view field, view tbl name
            bool isViewField = false;
            string parentCatalog = "";
            string parentSchema = "";
            string parentName = "";
            string fieldName = "";

            // Missing elements keep their defaults. A row without IsViewField is searched for
            // among tables, and missing name parts go into the lookup as empty strings.
            foreach( XmlNode element in fieldInfoRootElement.ChildNodes )
            {
                switch( element.Name )
                {
                    case IS_VIEW_FIELD:
                        // Convert.ToBoolean accepts "True" or "False" in any case. Any other text
                        // throws FormatException, which is not wrapped here.
                        isViewField = Convert.ToBoolean( element.InnerText, CultureInfo.InvariantCulture );
                        break;
                   case PARENT_CATALOG:
                        parentCatalog = element.InnerText;
                        break;
                    case PARENT_SCHEMA:
                        parentSchema = element.InnerText;
                        break;
                    case PARENT_NAME:
                        parentName = element.InnerText;
                        break;                    
                    case FIELD_NAME:
                        fieldName = element.InnerText;
                        break;
                        
                }
            }

            // find the view/table in the data store
            TableName parentTableName = new TableName( parentCatalog, parentSchema, parentName );
            // Starts null and is assigned only by Fields.Find.
            FieldInfo fieldInfo = null;

            // find the view in the data store
            if( isViewField == true )
            {
                ViewInfo viewInfo = null;
                // A null from FindView means the saved view is not among the database's views.
                // That stops the whole load rather than dropping the row.
                viewInfo = dataSourceInfo.Database.FindView( parentTableName ); 
                
                // make sure we found it
                if( viewInfo == null )
                {
                    // The message names only the view, without its catalog or schema.
                    throw new ReportDataLoadFromXmlErrorException( "Unable to find view " + parentTableName.Name + " in database schema.");
                }
                else
                {
                     // do some extra work to get the view info
                    try
                    {
                        // A SchemaErrorException raised while reading view details is rethrown as
                        // ReportDataLoadFromXmlErrorException with the same message, so callers
                        // see one exception type for load failures.
                        schema.GetViewInfo( viewInfo );
                    }
                    catch( SchemaErrorException e )
                    {
                        throw new ReportDataLoadFromXmlErrorException( e.Message );
                    }

                    // got the view, now get the field
                    fieldInfo = viewInfo.Fields.Find( fieldName );
                    // A null from Fields.Find means the view has no column of that name, and like
                    // a missing view this aborts the load.
                    if( fieldInfo == null )
                    {
                        throw new ReportDataLoadFromXmlErrorException( "Unable to find column " + fieldName + " associated with view " + parentTableName.Name + "in database schema.");
                    }               
                }
            }
            // find the table in the data store
            else
            {
                TableInfo tableInfo = null;
                // The table branch mirrors the view branch: FindTable, then GetTableInfo, then
                // Fields.Find, with each failure becoming ReportDataLoadFromXmlErrorException.
                tableInfo = dataSourceInfo.Database.FindTable( parentTableName ); 

                // make sure we found it
                if( tableInfo == null )
                {
                    throw new ReportDataLoadFromXmlErrorException( "Unable to find table " + parentTableName.Name + " in database schema.");
                }
                else
                {
                    // do some extra work to get the table info
                    try
                    {
                        // Schema errors while reading table details are rethrown as the load error
                        // type, keeping the original message.
                        schema.GetTableInfo( tableInfo );
                    }
                    catch( SchemaErrorException e )
                    {
                        throw new ReportDataLoadFromXmlErrorException( e.Message );
                    }

                    // got the table, now get the field
                    fieldInfo = tableInfo.Fields.Find( fieldName );
                    if( fieldInfo == null )
                    {
                        throw new ReportDataLoadFromXmlErrorException( "Unable to find column " + fieldName + " associated with table " + parentTableName.Name + "in database schema.");
                    }

                }
            }

            // Never null at this point, because every path that would leave fieldInfo null throws
            // first.
            return fieldInfo;
        }

        /// <summary>
        /// Rebuilds a RelationshipInfo from its saved elements. Unlike fields, relationships are
        /// not looked up in the schema; the constructor receives the names as plain text.
        /// </summary>
        private RelationshipInfo LoadRelationshipInfoData( XmlNode fieldInfoRootElement, DataSourceInfo dataSourceInfo )
        {
            string primaryFieldCatalog = "";
            string primaryFieldSchema = "";
            string primaryFieldTable = "";
            string primaryFieldName = "";
            string foreignFieldCatalog = "";
            string foreignFieldSchema = "";
            string foreignFieldTable = "";
            string foreignFieldName = "";
            string relationshipName = "";
            // Defaults used when an element is absent: a user-defined relationship, an inner join
            // and an equals operator. Enum text in the file is parsed without regard to case.
            // Unknown text throws ArgumentException from Enum.Parse, which leaves this method
            // unwrapped.
            RelationshipType relationshipType = RelationshipType.UserDefined;
            JoinType joinType = JoinType.InnerJoin;
            OperatorType operatorType = OperatorType.Equals;
       
            // get the data
            foreach( XmlNode element in fieldInfoRootElement.ChildNodes )
            {
                switch( element.Name)
                {
                    case RELATIONSHIP_NAME:
                        relationshipName = element.InnerText;
                        break;                    
                    case PRIMARY_CATALOG:
						primaryFieldCatalog = element.InnerText;
                        break;                    
                    case PRIMARY_SCHEMA:
						primaryFieldSchema = element.InnerText;
						    break;                    
                    case PRIMARY_TABLE:
                        primaryFieldTable = element.InnerText;
                        break;                    
                    case PRIMARY_NAME:
                        primaryFieldName = element.InnerText;
                        break;                    
                    case FOREIGN_CATALOG:
						foreignFieldCatalog = element.InnerText;
                        break;                    
                    case FOREIGN_SCHEMA:
						foreignFieldSchema = element.InnerText;
						    break;                    
                    case FOREIGN_TABLE:
                        foreignFieldTable = element.InnerText;
                        break;                    
                    case FOREIGN_NAME:
                        foreignFieldName = element.InnerText;
                        break;                    
                    case RELATIONSHIP_TYPE:
                        relationshipType = (RelationshipType) Enum.Parse( typeof( RelationshipType ), element.InnerText, true );
                        break;                    
                    case OPERATOR_TYPE:
                        operatorType = (OperatorType) Enum.Parse( typeof( OperatorType ), element.InnerText, true );
                        break;           
                    case JOIN_TYPE:
                        joinType = (JoinType) Enum.Parse( typeof( JoinType), element.InnerText, true );
                        break;     
                }
            }

            // create the relationship object
            RelationshipInfo relationshipInfo = new RelationshipInfo(relationshipName, primaryFieldCatalog, primaryFieldSchema, primaryFieldTable, primaryFieldName, foreignFieldCatalog, 
                                                                     foreignFieldSchema, foreignFieldTable, foreignFieldName, relationshipType, joinType, operatorType );

            // if declarative relation, add it to the datasource info if it's not already there
            if( relationshipInfo.RelationshipType == RelationshipType.Declarative )
            {
                // Declarative relationships are also recorded in the data source's
                // DeclarativeRelations list. The Contains check skips the add when the list
                // already reports a match, so loading the same report twice does not add a second
                // entry.
                if( dataSourceInfo.DeclarativeRelations.Contains(relationshipInfo) == false )
                {
                    dataSourceInfo.DeclarativeRelations.Add( relationshipInfo );
                }
            }

            return relationshipInfo;
        }

        /// <summary>
        /// Reads the Version element from the GeneralData section into version. Because version is
        /// passed by ref, a file without the element keeps the caller's starting value, which both
        /// callers set to Version_2.
        /// </summary>
        private void LoadGeneralData(XmlNode reportDataRootElement, ref VersionNumbers version)
        {
            XmlNode generalDataElement = null;

            generalDataElement = reportDataRootElement.ChildNodes[Convert.ToInt32(ChildNodeIndex.General, CultureInfo.InvariantCulture)];

            foreach (XmlNode element in generalDataElement.ChildNodes)
            {
                switch (element.Name)
                {
                    case VERSION:
                        // Enum.Parse accepts a member name in any case or a numeric string, so
                        // "Version_1" and "1" both give Version_1. Text matching neither throws
                        // ArgumentException.
                        version = (VersionNumbers) Enum.Parse(typeof(VersionNumbers), element.InnerText, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the selection table from the SelectionData section. For each RowData element it
        /// resolves the field, lets SelectionDataTable.AddRow create the row, and then overwrites
        /// that row's cells with the saved values.
        /// </summary>
        private void LoadSelectionData( XmlNode reportDataRootElement, DataSourceInfo dataSourceInfo, Schema schema )
        {
            XmlNode selectionDataElement = null;

            selectionDataElement = reportDataRootElement.ChildNodes[Convert.ToInt32( ChildNodeIndex.Selection, CultureInfo.InvariantCulture)];
            
            // Each field is resolved outside the try block. A field that cannot be found in the
            // schema therefore aborts the whole load instead of being skipped like a duplicate.
            foreach( XmlNode rowDataElement in selectionDataElement.ChildNodes )
            {   
                FieldInfo fieldInfo = null;
                DataRow newRow = null;

                // load field info                    
                fieldInfo = LoadFieldInfoData( rowDataElement, dataSourceInfo, schema );
                  
                // push into the data table
                try
                {
                    // The new row is taken as the last one in Rows, so AddRow is expected to
                    // append at the end. If AddRow rejects the field as already present or
                    // excluded, the catch handlers below skip this RowData and loading continues
                    // with the next one.
                    SelectionDataTable.AddRow( fieldInfo );

                    
                    // get the new row
                    newRow = SelectionDataTable.Rows[SelectionDataTable.Rows.Count - 1];
    
                    // load all the other crap that we need
                    foreach( XmlNode element in rowDataElement.ChildNodes )
                    {
                        // The loop visits every child element, including the identity elements
                        // written by SaveFieldInfo; those and FieldDataType fall through to the
                        // default case. Cells with no saved element keep whatever AddRow put
                        // there.
                        switch( element.Name )
                        {
                            case IS_VISIBLE:
                                // Boolean cells go through Convert.ToBoolean. A malformed value
                                // throws FormatException, which none of the catch handlers below
                                // take, so it leaves this method unwrapped.
                                newRow[Convert.ToInt32( SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture )] = Convert.ToBoolean( element.InnerText, CultureInfo.InvariantCulture );
                                break;
                            case ALIAS:
                                // The saved alias is applied only when
                                // ConfigurationManager.Instance.Ltd is false. Otherwise the alias
                                // cell keeps the value AddRow gave it.
                                if( ConfigurationManager.Instance.Ltd == false )
                                {
                                    newRow[Convert.ToInt32( SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture )] = element.InnerText;
                                }
                                break;
                            case SORT_TYPE:
                                newRow[Convert.ToInt32( SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case RR_REPORT_BY:
                                newRow[Convert.ToInt32( SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture )] = Convert.ToBoolean( element.InnerText, CultureInfo.InvariantCulture );
                                break;
                            case RR_OPTIONS:
                                newRow[Convert.ToInt32( SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case RR_QUICK_SUM:
                                newRow[Convert.ToInt32( SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture )] = Convert.ToBoolean( element.InnerText, CultureInfo.InvariantCulture );
                                break;
                            case RR_QUICK_FIND:
                                newRow[Convert.ToInt32( SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture )] = Convert.ToBoolean( element.InnerText, CultureInfo.InvariantCulture );
                                break;
                            default:
                                break;
                        }
                    }
                }
                // this is ok
                catch( ReportDataFieldAlreadyPresentException )
                {
                    // don't do anything. just means our template was hozy
                }
                catch( ReportDataExcludeFieldException )
                {
                    // don't do anything. just means our template was hozy
                }
                // null value in the table!?
                catch( ReportDataException e )
                {
                    // Any other ReportDataException raised in the try block is rethrown as
                    // ReportDataLoadFromXmlErrorException with the same message, which ends the
                    // load.
                    throw new ReportDataLoadFromXmlErrorException( e.Message );
                }
            }
        }

        /// <summary>
        /// Follows the same steps as LoadSelectionData for the CriteriaData section: resolve the
        /// field, call AddRow, take the last row, then copy the saved values into its cells.
        /// Duplicate and excluded fields are skipped, and any other ReportDataException becomes a
        /// load error.
        /// </summary>
        private void LoadCriteriaData( XmlNode reportDataRootElement, DataSourceInfo dataSourceInfo, JalviVio.SchemaBuilder.Schema schema )
        {
            XmlNode criteriaDataElement = null;

            criteriaDataElement = reportDataRootElement.ChildNodes[Convert.ToInt32( ChildNodeIndex.Criteria, CultureInfo.InvariantCulture)];

            foreach( XmlNode rowDataElement in criteriaDataElement.ChildNodes )
            {

                FieldInfo fieldInfo = null;
                DataRow newRow = null;
                
                // load column name, is view field, view tbl name        
                fieldInfo = LoadFieldInfoData( rowDataElement, dataSourceInfo, schema );
                  
                // push into the data table
                try
                {
                    CriteriaDataTable.AddRow( fieldInfo );
                    
                    // get the new row
                    newRow = CriteriaDataTable.Rows[CriteriaDataTable.Rows.Count - 1];
    
                    // load all the other crap that we need
                    foreach( XmlNode element in rowDataElement.ChildNodes )
                    {
                        switch( element.Name )
                        {
                            case LEFT_PARENTHESIS:
                                newRow[Convert.ToInt32( CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case CRITERIA:
                                newRow[Convert.ToInt32( CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case VALUE:
                                newRow[Convert.ToInt32( CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case ANDOR:
                                newRow[Convert.ToInt32( CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case RIGHT_PARENTHESIS:
                                newRow[Convert.ToInt32( CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            case CRITERIA_PARAMETER_ID:
                                // An empty ParamenterId element, as written from a DBNull cell, is
                                // stored as -1. Any other text, for example "3", is assigned as
                                // is, and the column's type decides how it is converted.
                                if( element.InnerText.Length == 0)
                                    newRow[Convert.ToInt32( CriteriaDataTableColumns.ParameterId, CultureInfo.InvariantCulture )] = -1;
                                else
                                    newRow[Convert.ToInt32( CriteriaDataTableColumns.ParameterId, CultureInfo.InvariantCulture )] = element.InnerText;
                                break;
                            default:
                                break;
                        }
                    }
                }
                // this is ok
                catch( ReportDataFieldAlreadyPresentException )
                {
                    // don't do anything. just means our template was hozy
                }
                catch( ReportDataExcludeFieldException )
                {
                    // don't do anything. just means our template was hozy
                }
                // null value in the table!?
                catch( ReportDataException e )
                {
                    throw new ReportDataLoadFromXmlErrorException( e.Message );
                }
            }
        }

        /// <summary>
        /// Adds each saved relationship to RelationshipDataTable. LoadRelationshipInfoData runs
        /// outside the try block, so its parse errors pass through unchanged. Only AddRow's
        /// exceptions are filtered, and duplicate or excluded relationships are skipped.
        /// </summary>
        private void LoadRelationshipData( XmlNode reportDataRootElement, DataSourceInfo dataSourceInfo )
        {
            XmlNode relationshipDataElement = null;
            
            relationshipDataElement = reportDataRootElement.ChildNodes[Convert.ToInt32( ChildNodeIndex.Relationship, CultureInfo.InvariantCulture)];

            foreach( XmlNode rowDataElement in relationshipDataElement.ChildNodes )
            {
                RelationshipInfo relationshipInfo = null;

                // load data    
                relationshipInfo = LoadRelationshipInfoData( rowDataElement, dataSourceInfo );
                
                // push into the data table
                try
                {
                    // A relationship row has no extra cells to copy, so it is complete once AddRow
                    // succeeds.
                    RelationshipDataTable.AddRow( relationshipInfo );
                }
                // this is ok
                catch( ReportDataFieldAlreadyPresentException )
                {
                    // don't do anything. just means our template was hozy
                }
                catch( ReportDataExcludeFieldException )
                {
                    // don't do anything. just means our template was hozy
                }
                // null value in the table!?
                catch( ReportDataException e )
                {
                    throw new ReportDataLoadFromXmlErrorException( e.Message );
                }
            }
        }
                
        /// <summary>
        /// Rebuilds ParameterDataTable from the ParameterData section. Each RowData element becomes
        /// one AddRow call with the saved name and value, and any missing element is passed as an
        /// empty string.
        /// </summary>
        private void LoadParameterData( XmlNode reportDataRootElement, DataSourceInfo dataSourceInfo)
        {
            XmlNode parameterDataElement = null;
			
            parameterDataElement = reportDataRootElement.ChildNodes[Convert.ToInt32(ChildNodeIndex.Parameter, CultureInfo.InvariantCulture)];
            foreach( XmlNode rowDataElement in parameterDataElement.ChildNodes )
            {
				string parameterId = string.Empty;
				string parameterName = string.Empty;
				string parameterValue = string.Empty;
                
                // load data    
                foreach( XmlNode element in rowDataElement.ChildNodes )
                {
                    switch( element.Name )
                    {
                        // This literal must equal the text of PARAMETER_ID, which
                        // SaveParameterData writes.
                        case "ParamenterId":
                            parameterId = element.InnerText;
                            break;
                        case PARAMETER_NAME:
                            parameterName = element.InnerText;
                            break;
                        case PARAMETER_VALUE:
                            parameterValue = element.InnerText;
                            break;
                    }
                }
                
                // push into the data table
                try
                {
                    // A ReportDataException from AddRow stops the load and is rethrown as
                    // ReportDataLoadFromXmlErrorException with the same message.
                    ParameterDataTable.AddRow(parameterName, parameterValue);
                }
                // null value in the table!?
                catch( ReportDataException e )
                {
                    throw new ReportDataLoadFromXmlErrorException( e.Message );
                }
            }
        }

        /// <summary>
        /// Reads only the general and data source sections of a parsed report, so the data source
        /// can be set up before any field is resolved. The returned object carries the provider,
        /// name, server and database as read from DataSourceData.
        /// </summary>
        private ReportDataDataSourceInfo LoadDataSourceInfoFromXml( XmlDocument document )
        {
            XmlNode reportDataRootElement = null;
            VersionNumbers version = VersionNumbers.Version_2;
            ReportDataDataSourceInfo reportDataDataSourceInfo = new ReportDataDataSourceInfo();
            
            // Takes the root by its position, ReportDataIndex.ReportData, not by its name.
            reportDataRootElement = document.ChildNodes[Convert.ToInt32( ReportDataIndex.ReportData, CultureInfo.InvariantCulture)];

            LoadGeneralData(reportDataRootElement, ref version);
            // The nested helper reads the DataSourceData section, at
            // ChildNodeIndex.DataSourceInfo, from the same root element.
            reportDataDataSourceInfo.LoadFromXml( reportDataRootElement );
            
            return( reportDataDataSourceInfo );
        }

        /// <summary>
        /// Loads all report sections of a parsed file into this DataSet against the given data
        /// source and schema. The tables are cleared first because the section loaders only append
        /// rows; without the clear, rows from a previously loaded report would stay alongside the
        /// new ones.
        /// </summary>
        private void LoadFromXml( XmlDocument document, DataSourceInfo dataSourceInfo, JalviVio.SchemaBuilder.Schema schema )
        {
            XmlNode reportDataRootElement = null;
            VersionNumbers version = VersionNumbers.Version_2;
            
            // clear the tables
            SelectionDataTable.Clear();
            CriteriaDataTable.Clear();
            RelationshipDataTable.Clear();
            ParameterDataTable.Clear();

            reportDataRootElement = document.ChildNodes[Convert.ToInt32( ReportDataIndex.ReportData, CultureInfo.InvariantCulture)];

            // GeneralData is read first because the version decides below whether a ParameterData
            // section exists. The DataSourceData section at position 1 is not read here;
            // LoadDataSourceInfoFromXml handles it.
            LoadGeneralData(reportDataRootElement, ref version);
            LoadSelectionData( reportDataRootElement, dataSourceInfo, schema );
            LoadCriteriaData( reportDataRootElement, dataSourceInfo, schema );
            LoadRelationshipData( reportDataRootElement, dataSourceInfo );
            // Worked case: a file whose Version reads Version_1 (value 1) skips this call, leaving
            // ParameterDataTable empty after the clear above. Version_2 (value 2) is greater, so
            // its parameters are loaded.
            if (version > VersionNumbers.Version_1)
            {
                LoadParameterData(reportDataRootElement, dataSourceInfo);
            }
            
            // force this guy to stay clean, because we know we just read it in from an xml file
            ResetDirty();
        }

	   /// <summary>
	   /// Loads a legacy .drf report. The file is deserialized into a ReportData object, and the
	   /// data source is set from its provider and name. That object then copies its fields into
	   /// this DataSet. Relationships are derived from the selected fields and the data source's
	   /// declarative relations, not read from the file.
	   /// </summary>
	   private void LoadFromXml_Version1( string reportToLoad, IReportDataLoadHelper reportDataLoadHelper )
	   {
		      ReportData reportData = new ReportData();
		      UiInfoSerializer reportLoader = new UiInfoSerializer();
		      reportData = reportLoader.Deserialize(reportToLoad);
			
		      // The legacy data supplies no server or database name, so both are passed as empty
		      // strings.
		      reportDataLoadHelper.SetDataSourceInfo( reportData.Provider, reportData.DatasourceName, String.Empty, String.Empty );
			
		      // translate legacy report into new world report
		      try
		      {
			      // An ApplicationException thrown during translation or the relationship update
			      // is rethrown as ReportDataLoadFromXmlErrorException with its message.
			      // Exceptions from the deserialize and SetDataSourceInfo calls above are outside
			      // this try block and pass through unchanged.
			      reportData.GetReportFieldsFromReportFieldsInfo( this, reportDataLoadHelper.DataSourceInfo, reportDataLoadHelper.Schema );
                  // add any relationships based on what's in the selection data table
                  RelationshipDataTable.Update( SelectionDataTable, reportDataLoadHelper.DataSourceInfo.DeclarativeRelations );
		      }
		      catch ( System.ApplicationException e)
		      {
                  throw new ReportDataLoadFromXmlErrorException( e.Message );
		      }
			
		      // release this expensive guy
		      reportData = null;
		      reportLoader = null;
	   }
		
    	/// <summary>
    	/// Loads an XML report in two passes over the same parsed document. The first pass reads
    	/// the data source section so the helper can be configured with SetDataSourceInfo. The
    	/// second pass runs LoadFromXml, which reads the helper's DataSourceInfo and Schema, so
    	/// SetDataSourceInfo has to come first.
    	/// </summary>
    	private void LoadFromXml_Version2(string reportToLoad, IReportDataLoadHelper reportDataLoadHelper)
		{
            XmlDocument report = new XmlDocument();
            // With XmlResolver set to null, Load does not resolve external resources such as DTDs
            // that the file references.
            report.XmlResolver = null;
            // Parses the file at the given path. Malformed XML throws XmlException, which is not
            // wrapped.
            report.Load( reportToLoad );

            // load data source from xml
            ReportDataDataSourceInfo fromXml = LoadDataSourceInfoFromXml( report );

            // make the data source info from xml
            reportDataLoadHelper.SetDataSourceInfo( fromXml.Provider, fromXml.Name, fromXml.ServerName, fromXml.DataBaseName );
    
            // load
            LoadFromXml( report, reportDataLoadHelper.DataSourceInfo, reportDataLoadHelper.Schema );

            // and done :)
        }

    	/// <summary>
    	/// Saves and then accepts changes, exactly like calling the three-argument overload with
    	/// acceptChanges set to true.
    	/// </summary>
    	public void SaveToXml( XmlDocument document, DataSourceInfo dataSourceInfo )
		{
			// just call other overload, explicitly specify to accept changes
			SaveToXml( document, dataSourceInfo, true );
		}

        /// <summary>
        /// Writes the whole report under a new ReportData element appended to document. Sections
        /// are added in the fixed order ChildNodeIndex expects on load, so reordering these calls
        /// would make the loaders read the wrong section. The document must not already have a root
        /// element, since XmlDocument allows only one and AppendChild throws
        /// InvalidOperationException for a second.
        /// </summary>
        public void SaveToXml( XmlDocument document, DataSourceInfo dataSourceInfo, bool acceptChanges )
        {
            ReportDataDataSourceInfo reportDataDataSourceInfo = new ReportDataDataSourceInfo();

            // root report data element
            XmlElement reportDataRootElement = document.CreateElement( REPORT_DATA );
            // The loaders look for this root at child position 1 of the document. For the file to
            // load back, the caller's document therefore needs one node, such as an XML
            // declaration, already in place before it.
            document.AppendChild( reportDataRootElement );
            
            // GeneralData is written first and the data source section second, filling positions 0
            // and 1.
            SaveGeneralData(document, reportDataRootElement);
            
            // datasource
            reportDataDataSourceInfo.SaveToXml( document, reportDataRootElement, dataSourceInfo );
            
            // save selection data
            SaveSelectionData( document, reportDataRootElement );
            
            // save criteria data
            SaveCriteriaData( document, reportDataRootElement );
            
            // save relationship data            
            SaveRelationshipData( document, reportDataRootElement );
			
            // save parameter data
            SaveParameterData(document, reportDataRootElement);

            // reset dirty flags if told to do so
	        if ( acceptChanges )
	        {
				// When acceptChanges is false, the dirty flags and pending row changes survive, so
				// Dirty still reports the edits made before this save.
				ResetDirty();
	        }
        }

        /// <summary>
        /// Chooses the reader by file extension. A path ending in ".drf" takes the legacy route,
        /// and anything else is parsed as XML. EndsWith is case-sensitive here, so "a.drf" goes to
        /// LoadFromXml_Version1 while "a.DRF" and "a.xml" go to LoadFromXml_Version2. A null path
        /// throws NullReferenceException.
        /// </summary>
        public void LoadFromXml(string reportToLoad, IReportDataLoadHelper reportDataLoadHelper)
        {
            // old-style report file
            if( reportToLoad.EndsWith( ".drf" ) )
            {
                // Returns right after the legacy load, so the XML reader is not also run on the
                // same file.
                LoadFromXml_Version1( reportToLoad, reportDataLoadHelper );
                return;
            }

            LoadFromXml_Version2(reportToLoad, reportDataLoadHelper);
        }

    #region Private Static Classes

        /// <summary>
        /// Holds the data source part of a report file: provider, server, database and data source
        /// name. Because it is nested, it can use the outer class's private element names and
        /// ChildNodeIndex.
        /// </summary>
        class ReportDataDataSourceInfo
        {
            /// <summary>
            /// Keeps the enum's default value if the file has no ProviderType element. The string
            /// fields start empty.
            /// </summary>
            private DataSourceProvider _provider;
            private string _serverName = string.Empty;
            private string _dataBaseName = string.Empty;
            private string _name = string.Empty;
            
        /// <summary>
        /// Writes the DataSourceData section. Server and database come from parsing
        /// dataSourceInfo.ConnectionString, while provider and name come from dataSourceInfo
        /// itself. On load, these four values are what LoadFromXml_Version2 passes to
        /// SetDataSourceInfo.
        /// </summary>
        public void SaveToXml( XmlDocument document, XmlElement reportDataRootElement, DataSourceInfo dataSourceInfo )
        {
            JalviVio.BEL.ConnectionStringParser connectionStringParser = new JalviVio.BEL.ConnectionStringParser( dataSourceInfo.ConnectionString );
            XmlElement dataSourceDataElement = document.CreateElement( DATASOURCE_DATA );

            // save data source stuff
            XmlElement tempElement = document.CreateElement( SERVER_NAME );
            // The DataSource and InitialCatalog parts of the connection string are stored as
            // ServerName and DataBaseName.
            tempElement.InnerText = connectionStringParser.DataSource;
            dataSourceDataElement.AppendChild( tempElement );

            tempElement = document.CreateElement( DATABASE_NAME );
            tempElement.InnerText = connectionStringParser.InitialCatalog;
            dataSourceDataElement.AppendChild( tempElement );
            
            tempElement = document.CreateElement( PROVIDER_TYPE );
            tempElement.InnerText = dataSourceInfo.Provider.ToString();
            dataSourceDataElement.AppendChild( tempElement );
                            
            tempElement = document.CreateElement( DATASOURCE_NAME );
            tempElement.InnerText = dataSourceInfo.Name;
            dataSourceDataElement.AppendChild( tempElement );
            
            reportDataRootElement.AppendChild( dataSourceDataElement );
        }
        
        /// <summary>
        /// Reads the section by element name into the fields. Any element that is missing leaves
        /// its field at the previous value.
        /// </summary>
        public void LoadFromXml( XmlNode reportDataRootElement )
        {
            XmlNode dataSourceInfoElement = null;

            // Taken from position 1 under the root, the slot SaveToXml fills right after
            // GeneralData.
            dataSourceInfoElement = reportDataRootElement.ChildNodes[Convert.ToInt32( ChildNodeIndex.DataSourceInfo, CultureInfo.InvariantCulture)];

            foreach( XmlNode dataSourceElement in dataSourceInfoElement.ChildNodes )
            {
                switch( dataSourceElement.Name )
                {
                    case SERVER_NAME:
                        _serverName = dataSourceElement.InnerText;
                        break;
                    case DATABASE_NAME:
                        _dataBaseName = dataSourceElement.InnerText;
                        break;
                    case PROVIDER_TYPE:
                        // Provider is parsed, ignoring case, from the enum member name written by
                        // SaveToXml. Unknown text throws ArgumentException.
                        _provider = (DataSourceProvider) Enum.Parse( typeof( DataSourceProvider), dataSourceElement.InnerText, true );
                        break;
                    case DATASOURCE_NAME:
                        _name = dataSourceElement.InnerText;
                        break;                        
                }
            }
        }

            /// <summary>
            /// Plain accessors over the fields that LoadFromXml fills. SaveToXml writes from its
            /// arguments and does not use them.
            /// </summary>
            public string ServerName
            {
                get
                {
                    return _serverName;
                }
                set
                {
                    _serverName = value;
                }
            }
            
            public string DataBaseName
            {
                get
                {
                    return _dataBaseName;
                }
                set
                {
                    _dataBaseName = value;
                }
            }
            
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                }
            }
            
            public DataSourceProvider Provider
            {
                get
                {
                    return _provider;
                }
                set
                {
                    _provider = value;
                }
            }
        };

        #endregion
    }
}
