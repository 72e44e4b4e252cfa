/*
 * Immutable bundle of the already formatted SELECT list, FROM, WHERE, ORDER BY and row-limit
 * texts, read by the builders' AssembleSQL.
 */
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.ReportEngine;

namespace JalviVio.SQLBuilder
{
	// Represents a collection of sql parts, used by the sqlbuilder
	// in the AssembleSql method
	public class SqlParts
	{
		private string _select = "";
		private string _where = "";
		private string _from = "";
		private string _orderBy = "";
		private string _maxRows = "";

		/// <summary>
		/// The parameter order puts where before from. AssembleSQL reads each part's Length, so
		/// callers pass empty strings rather than null for absent clauses.
		/// </summary>
		public SqlParts(string select, string where, string from, string orderBy, string maxRows)
		{
			_select = select;
			_where = where;
			_from = from;
			_orderBy = orderBy;
			_maxRows = maxRows;
		}

		public string Select
		{
			get { return _select; }
		}

		public string Where
		{
			get { return _where; }
		}

		public string From
		{
			get { return _from; }
		}

		public string OrderBy
		{
			get	{ return _orderBy;}			
		}

		public string MaxRows
		{
			get { return _maxRows; }
		}}}
