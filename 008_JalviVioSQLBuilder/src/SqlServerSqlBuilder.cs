/*
 * SQL Server dialect of Ansi92SqlBuilder that writes the row limit as "Top n" right after SELECT.
 * AccessSqlBuilder derives from it, keeping that assembly but writing string and date literals its
 * own way. Each class loads keywords once into its own static list; Access reads the same SQL
 * Server keywords file.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using System.Globalization;
using System.Data.SqlTypes;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.ReportEngine;

namespace JalviVio.SQLBuilder
{
	#region SqlServerSqlBuilder

	public class SqlServerSqlBuilder : Ansi92SqlBuilder
	{
        /// <summary>
        /// Private to this class, so AccessSqlBuilder keeps a separate list even though both are
        /// loaded from the same file.
        /// </summary>
        private static StringCollection _keywords = null;

		#region constructors

		/// <summary>
		/// Unlike the parameterless constructor, this one also turns on the schema prefix.
		/// </summary>
		public SqlServerSqlBuilder(SqlDelimiters sqlDelimiters) : base()
		{	
			_beginQuoteCharacter = sqlDelimiters.StartDelimiter;
			_endQuoteCharacter = sqlDelimiters.EndDelimiter;
			_fieldDelimiter = sqlDelimiters.FieldSeparator;

            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.SQLServerKeywords;

                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.SQLServerKeywords);
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        _keywords.Add(line);
                    }

                    sr.Close();
                }
            }

			_useSchemaPrefix = true;
		}

		/// <summary>
		/// Leaves the base quoting in place and does not turn on the schema prefix.
		/// AccessSqlBuilder chains to this constructor, so creating an Access builder also fills
		/// this class's keyword list.
		/// </summary>
		public SqlServerSqlBuilder() : base()
		{		
            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.SQLServerKeywords;

                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(fileName);
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        _keywords.Add(line);
                    }

                    sr.Close();
                }
            }
		}

		#endregion
	
		#region protected methods

		/// <summary>
		/// With _maxRows 10 this gives "Top 10 "; the trailing space separates it from the select
		/// list. A value of 0 gives an empty string.
		/// </summary>
		protected override string BuildMaxRows()
		{
			StringBuilder sb = new StringBuilder();

			if(_maxRows != 0)
			{
				sb.AppendFormat("Top {0} ", _maxRows);
			}

			return sb.ToString();
		}

		protected override string AssembleSQL()
		{
			StringBuilder sb = new StringBuilder("SELECT ");

			// The limit sits between SELECT and the column list, for example "SELECT Top 10 "
			// followed by the columns.
			if(_sqlParts.MaxRows.Length > 0)
			{
				sb.Append(_sqlParts.MaxRows);
			}

			sb.Append(_sqlParts.Select);
			sb.Append(System.Environment.NewLine);

			sb.Append(_sqlParts.From);

			// The WHERE keyword is added here, so the Where part holds only conditions; OrderBy
			// carries its own keyword.
			if(_sqlParts.Where.Length > 0)
			{
				sb.Append(System.Environment.NewLine);
				sb.AppendFormat("WHERE {0}", _sqlParts.Where);
			}

			if(_sqlParts.OrderBy.Length > 0)
			{
				sb.Append(System.Environment.NewLine);
				sb.Append(_sqlParts.OrderBy);
			}

			return sb.ToString();
		}

		#endregion
	}

	#endregion

    #region AccessSqlBuilder

    // Access query builder, inherits and overrides the sqlserver builder
    public class AccessSqlBuilder : SqlServerSqlBuilder
    {
        /// <summary>
        /// A separate list from SqlServerSqlBuilder's, filled from the SQL Server keywords file.
        /// </summary>
        private static StringCollection _keywords = null;

        #region constructors

        /// <summary>
        /// Chains to the parameterless base, which sets no delimiters, and then overwrites the
        /// quoting with the data source's values.
        /// </summary>
        public AccessSqlBuilder(SqlDelimiters sqlDelimiters) :  base()
        {
            _beginQuoteCharacter = sqlDelimiters.StartDelimiter;
            _endQuoteCharacter = sqlDelimiters.EndDelimiter;
            _fieldDelimiter = sqlDelimiters.FieldSeparator;

            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.SQLServerKeywords;
                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.SQLServerKeywords);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                        _keywords.Add(line);

                    sr.Close();
                }
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Access syntax for literals. Strings are single-quoted with embedded quotes doubled, and
        /// dates are wrapped in # marks and formatted with the invariant culture. Other field types
        /// fall through to the base formatting.
        /// </summary>
        protected override string GetValueString(FieldInfo criteriaField, object valueObject)
        {
            string valString = string.Empty;

            // For example, the value O'Brien becomes 'O''Brien'.
            if (criteriaField.IsStringField)
                valString = string.Format(CultureInfo.InvariantCulture, "'{0}'", Convert.ToString(valueObject, CultureInfo.InvariantCulture).Replace("'", "''"));
            else if (criteriaField.IsDateField)
                valString = string.Format(CultureInfo.InvariantCulture, "#{0}#", valueObject);
            else
                valString = base.GetValueString(criteriaField, valueObject);

            return valString;
        }

        #endregion

    }

    #endregion
}
