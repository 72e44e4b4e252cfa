/*
 * Stores one list of report fields so it can be saved as XML and resolved again later.
 * SetReportFieldsInfoFromReportFields copies a selection, criteria or relationship table into
 * ReportDataSet. For each row, it records the field name and the name parts of its parent table or
 * view. GetReportFieldsFromReportFieldsInfo looks each stored field up again in a DataSourceInfo
 * by parent name, loads table or view details through Schema, and throws when a field cannot be
 * found. The private helpers dispatch on the runtime type of the table passed in as object.
 */
using System;
using System.Data;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using System.Xml.Serialization;
using System.Collections;

using JalviVio.SchemaBuilder;

namespace JalviVio.ReportEngine.LegacyReportReader
{
	public class ReportFieldsInfo
	{
		private System.Collections.ArrayList _fields;
		private DataSet _dataSet;
		private bool _viewExists = false; //Default is false 

		public ReportFieldsInfo()
		{
			_dataSet = null;
		}

		/// <summary>
		/// Returns the first field whose name matches exactly, compared case-sensitively, or null
		/// when none does.
		/// </summary>
		FieldInfo FindField(string fieldName, FieldsCollection fields)
		{
			FieldInfo fieldInfo = null;
			foreach (FieldInfo fi in fields)
			{
				if (fi.Name == fieldName)
				{
					fieldInfo = fi;
					break;
				}
			}

			return fieldInfo;
		}

		/// <summary>
		/// Wraps a copy of the table in a new DataSet named after the table's ToString, leaving the
		/// source table where it is; any other type gives null.
		/// </summary>
		DataSet CreateDataSet(object dataTable)
		{
			DataSet dataSet = null;
			
			if (dataTable is SelectionDataTable)
			{
				SelectionDataTable selectionDataTable = (SelectionDataTable)dataTable;
				dataSet = new DataSet(selectionDataTable.ToString());
				dataSet.Tables.Add(selectionDataTable.Copy());
			}
			else if(dataTable is CriteriaDataTable)
			{
				CriteriaDataTable criteriaDataTable = (CriteriaDataTable)dataTable;
				dataSet = new DataSet(criteriaDataTable.ToString());
				dataSet.Tables.Add(criteriaDataTable.Copy());
			}
			else if(dataTable is RelationshipDataTable)
			{
				RelationshipDataTable relationshipDataTable = (RelationshipDataTable)dataTable;
				dataSet = new DataSet(relationshipDataTable.ToString());
				dataSet.Tables.Add(relationshipDataTable.Copy());
			}

			return dataSet;
		}

		/// <summary>
		/// Gives 0 for any type other than the three handled.
		/// </summary>
		int GetRowCount(object dataTable)
		{
			int rowCount = 0;
			
			if (dataTable is SelectionDataTable)
			{
				SelectionDataTable selectionDataTable = (SelectionDataTable)dataTable;
				rowCount = selectionDataTable.Rows.Count;
			}
			else if(dataTable is CriteriaDataTable)
			{
				CriteriaDataTable criteriaDataTable = (CriteriaDataTable)dataTable;
				rowCount = criteriaDataTable.Rows.Count;
			}
			else if(dataTable is RelationshipDataTable)
			{
				RelationshipDataTable relationshipDataTable = (RelationshipDataTable)dataTable;
				rowCount = relationshipDataTable.Rows.Count;
			}

			return rowCount;
		}

		/// <summary>
		/// The relationship branch is empty, so a RelationshipDataTable, like any unhandled type,
		/// gives null here.
		/// </summary>
		FieldInfo GetFieldInfo(object dataTable, int index)
		{
			FieldInfo fieldInfo = null;
			
			if (dataTable is SelectionDataTable)
			{
				SelectionDataTable selectionDataTable = (SelectionDataTable)dataTable;
				fieldInfo = selectionDataTable.GetFieldInfoAt(index);
			}
			else if(dataTable is CriteriaDataTable)
			{
				CriteriaDataTable criteriaDataTable = (CriteriaDataTable)dataTable;
				fieldInfo = criteriaDataTable.GetFieldInfoAt(index);
			}
			else if(dataTable is RelationshipDataTable)
			{
			}

			return fieldInfo;
		}

		public void SetReportFieldsInfoFromReportFields(object dataTable)
		{
			int rowCount = GetRowCount(dataTable);
			
			// Both the copied table and the field list are replaced on every call.
			_dataSet = CreateDataSet(dataTable);
			_fields = new ArrayList();
			
			for (int i = 0; i < rowCount; i++)
			{
				ReportFieldInfo reportFieldInfo = new ReportFieldInfo();

				FieldInfo fieldInfo = GetFieldInfo(dataTable, i);

				reportFieldInfo.Name = fieldInfo.Name;

				reportFieldInfo.IsView = fieldInfo.IsViewField;

				// View fields take their parent name parts from ParentView, all others from
				// ParentTable.
				if (fieldInfo.IsViewField)
				{
					reportFieldInfo.ParentCatalog = fieldInfo.ParentView.ViewName.Catalog;
					reportFieldInfo.ParentSchema = fieldInfo.ParentView.ViewName.Schema;
					reportFieldInfo.ParentName  = fieldInfo.ParentView.ViewName.Name;
				}
				else
				{
					reportFieldInfo.ParentCatalog = fieldInfo.ParentTable.TableName.Catalog;
					reportFieldInfo.ParentSchema = fieldInfo.ParentTable.TableName.Schema;
					reportFieldInfo.ParentName  = fieldInfo.ParentTable.TableName.Name;
				}

				_fields.Add(reportFieldInfo);

				// Overwritten on each pass, so it holds the last field's kind only; each stored
				// field keeps its own kind in IsView.
				_viewExists = fieldInfo.IsViewField;
			}
		}

		public void GetReportFieldsFromReportFieldsInfo(ArrayList fields, DataSourceInfo datasourceInfo, Schema schema, ReportDataVersionNumbers version)
		{
			// Clears the caller's list first, so results from an earlier call are dropped; results
			// are added in stored order.
			fields.Clear();
			
			foreach (ReportFieldInfo reportFieldInfo in _fields)
			{
				// Set when the field is added; the check after the search throws while it is still
				// false.
				bool found = false; // Marker
				if (!reportFieldInfo.IsView)
				{
					foreach (SchemaInfo schemaInfo in datasourceInfo.Database.Schemas)
					{
						foreach (TableInfo tableInfo in schemaInfo.Tables)
						{
							// Parents are matched by table name only, without comparing the stored
							// catalog and schema. If a matching table lacks the field, the search
							// goes on to later tables of the same name.
							if (reportFieldInfo.ParentName == tableInfo.TableName.Name)
							{
								try
								{
									// Loads the table's details before its fields are searched. A
									// SchemaErrorException is ignored, and the search then uses
									// whatever fields the table already holds.
									schema.GetTableInfo(tableInfo);
								}
								catch (SchemaErrorException)
								{
									
								}
								
								FieldInfo fi = FindField(reportFieldInfo.Name, tableInfo.Fields);
								if (fi != null)
								{
									fields.Add(fi);
									found = true; //used as marker to Throw otherwise
									// Leaves the table loop; the schema loop is then left too,
									// so the field is added only once.
									break;
								}
							}
						}
						if (found)
							break;
					}
				}
				else
				{
					foreach (SchemaInfo schemaInfo in datasourceInfo.Database.Schemas)
					{
						foreach (ViewInfo viewInfo in schemaInfo.Views)
						{
							// Views are matched the same way, by name only.
							if (reportFieldInfo.ParentName == viewInfo.ViewName.Name)
							{
								try
								{
									// Same loading as for tables, with schema errors ignored.
									schema.GetViewInfo(viewInfo);
								}
								catch (SchemaErrorException)
								{
									
								}

								FieldInfo fi = FindField(reportFieldInfo.Name, viewInfo.Fields);
								if (fi != null)
								{
									fields.Add(fi);
									found = true; //used as marker to throw otherwise
									break;
								}
							}
						}
					}
				}

				//if we didn't find the field, then throw..
				if (!found)
				{
					// Example: stored field Total of table Orders, missing from data source Main,
					// gives "Could not find stored field 'Orders.Total' in datasource 'Main'".
					string msg = string.Format(CultureInfo.InvariantCulture, 
					                           "Could not find stored field '{0}.{1}' in datasource '{2}'",
						reportFieldInfo.ParentName, reportFieldInfo.Name, datasourceInfo.Name);
					throw new ApplicationException(msg);
				}
			}
		}

		[XmlArrayItemAttribute(ElementName="ReportFieldInfo", Type=typeof(ReportFieldInfo))]
		[XmlArray(ElementName="ReportFieldsList")] 
		public System.Collections.ArrayList Fields
		{
			get{	return _fields; }
			set{	_fields = value; }
		}

		[XmlElement("DataSet", typeof(DataSet))]
		public DataSet ReportDataSet
		{
			get { return _dataSet; }
			set { _dataSet = value; }
		}

		[XmlElement("ViewExists", typeof(bool))]
		public bool ViewExists
		{
			get { return _viewExists; }
			set { _viewExists = value; }
		}
	}
}
