/*
 * Holds the part of a saved report that XmlSerializer writes and reads: selection and criteria
 * fields, the data source name and provider, and a format version.
 * SetReportFieldsInfoFromReportFields captures a ReportDataSet into two ReportFieldsInfo entries.
 * GetReportFieldsFromReportFieldsInfo later rebuilds that data set's selection and criteria tables
 * from them against a live data source and schema, then restores sort settings. Reading needs the
 * DataSetIndexes positions to match the order in which the entries were added.
 */
using System;
using System.Data;
using System.Globalization;
using System.Collections;

using System.Xml.Serialization;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.SchemaBuilder;

namespace JalviVio.ReportEngine.LegacyReportReader
{
	[XmlRootAttribute("ReportData")]
	public class ReportData
	{
		
		/// <summary>
		/// Holds the selection entry first and the criteria entry second, as added by
		/// SetReportFieldsInfoFromReportFields.
		/// </summary>
		private ArrayList _reportFields;
		
		private string _datasourceName;
		private DataSourceProvider _provider;  
		/// <summary>
		/// Stays Version1 when the serialized XML has no ReportDataVersionNumber element.
		/// </summary>
		private ReportDataVersionNumbers _version = ReportDataVersionNumbers.Version1;

		
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor to create instances when
		/// reading.
		/// </summary>
		public ReportData()
		{
		}

		#region Helper Methods

		public void SetReportFieldsInfoFromReportFields(ReportDataSet reportDataSet, DataSourceProvider provider, string datasourceName)
		{
			ReportFieldsInfo reportFieldsInfoSelection = new ReportFieldsInfo();
			ReportFieldsInfo reportFieldsInfoCriteria = new ReportFieldsInfo();
			
			_reportFields = new ArrayList();
			
			reportFieldsInfoSelection.SetReportFieldsInfoFromReportFields(reportDataSet.SelectionDataTable);
			_reportFields.Add(reportFieldsInfoSelection);
			
			reportFieldsInfoCriteria.SetReportFieldsInfoFromReportFields(reportDataSet.CriteriaDataTable);
			_reportFields.Add(reportFieldsInfoCriteria);
			
			_datasourceName = datasourceName;
			_provider = provider;
		}

		public void GetReportFieldsFromReportFieldsInfo(ReportDataSet reportDataSet, 
		                                                DataSourceInfo datasourceInfo, 			
		                                                Schema schema)
		{
			ReportFieldsInfo selectionFieldsInfo = (ReportFieldsInfo)_reportFields[Convert.ToInt32(DataSetIndexes.Selection, CultureInfo.InvariantCulture)];
			ReportFieldsInfo criteriaFieldsInfo = (ReportFieldsInfo)_reportFields[Convert.ToInt32(DataSetIndexes.Criteria, CultureInfo.InvariantCulture)];
			
			// One list is reused for both tables: each lookup call clears it first, so after the
			// criteria call it holds only the criteria fields used by the loop below.
			ArrayList fields = new ArrayList();
			selectionFieldsInfo.GetReportFieldsFromReportFieldsInfo(fields, datasourceInfo, schema, _version);
			reportDataSet.SelectionDataTable.LoadDataTable(selectionFieldsInfo.ReportDataSet.Tables[0], fields);

			// Every loaded selection row starts at the default sort; only criteria entries further
			// down can override it.
			foreach(DataRow dr in reportDataSet.SelectionDataTable.Rows)
			{
				dr[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)] = Sorts.DefaultSort;
			}
			
			criteriaFieldsInfo.GetReportFieldsFromReportFieldsInfo(fields, datasourceInfo, schema, _version);
			reportDataSet.CriteriaDataTable.LoadDataTable(criteriaFieldsInfo.ReportDataSet.Tables[0], fields);
			
			for(int i = 0; i < fields.Count; i++)
			{
				FieldInfo fieldInfo = (FieldInfo)fields[i];
				int index = reportDataSet.SelectionDataTable.FindFieldInfoIndex(fieldInfo);

				// Row i of the stored criteria table pairs with fields[i], since both follow the
				// stored field order; column 3 of that row is read as the sort type.
				string sortType = criteriaFieldsInfo.ReportDataSet.Tables[0].Rows[i][3].ToString();

				// Example: if the criteria field sits at selection index 2 and its stored value is
				// not "None", selection row 2 takes that value; a field absent from the selection
				// changes nothing.
				if (index != -1)
				{
					if (sortType != "None")
					{
						reportDataSet.SelectionDataTable.Rows[index][Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)] = sortType;
					}
				}
				
			}
		}

		#endregion //Helper Methods

		#region XmlElements

		[XmlArrayAttribute(ElementName = "ReportData")]
		[XmlArrayItemAttribute(ElementName="ReportFieldsInfo", Type=typeof(ReportFieldsInfo))] 
		public System.Collections.ArrayList Fields
		{
			get{ return _reportFields; }
			set{ _reportFields = value; }
		}

		[XmlElement("DatasourceName", typeof(string))]
		public string DatasourceName
		{
			get {return _datasourceName;}
			set {_datasourceName = value;}
		}

		[XmlElement("DataSourceProvider", typeof(JalviVio.BEL.DataSourceProvider))]
		public DataSourceProvider Provider
		{
			get {return _provider;}
			set {_provider = value;}
		}

		[XmlElement("ReportDataVersionNumber", typeof(ReportDataVersionNumbers))]
		public ReportDataVersionNumbers ReportDataVersionNumber
		{
			get {return _version;}
			set {_version = value;}
		}

		#endregion //XmlElements
	}
}
