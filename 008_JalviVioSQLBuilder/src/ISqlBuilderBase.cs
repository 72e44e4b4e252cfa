/*
 * Contract that every builder returned by SqlBuilderFactory meets: a row limit and output switches
 * as properties, plus methods that turn a report dataset and data source into a full statement, or
 * into just its FROM or WHERE clause.
 */
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.ReportEngine;

namespace JalviVio.SQLBuilder
{
	#region interface ISqlBuilderBase

	public interface ISqlBuilderBase
	{
		int MaxRows
		{
			get;
			set;
		}

		SqlParts SqlParts 
		{
			get;
		}

		bool DisplayErrors
		{
			get;
			set;
		}

		bool EmbedParameterValues
		{
			get;
			set;
		}

		bool AddNewLineAfterCriteria
		{
			get;
			set;
		}

		bool UseANSI89
		{
			get;
			set;
		}

		string GetBetweenCriteriaString(FieldInfo criteriaField, object valueObject);

		string BuildSQL(ReportDataSet reportDataSet, DataSourceInfo dataSourceInfo); 
		string BuildSQLFromClause(ReportDataSet reportDataSet, DataSourceInfo dataSourceInfo);
		string BuildSQLWhereClause(ReportDataSet reportDataSet);
	}

	#endregion
}
