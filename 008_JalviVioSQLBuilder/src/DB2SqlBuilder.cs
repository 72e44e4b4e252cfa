/*
 * DB2 dialect of Ansi92SqlBuilder. It takes quoting from the data source delimiters when given,
 * always turns on the schema prefix, and fills a static keyword list from a file under the startup
 * folder. Row limits are written as FETCH FIRST and placed at the very end of the statement.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Specialized;
using JalviVio.BEL;
using JalviVio.ReportEngine;
namespace JalviVio.SQLBuilder
{
	#region DB2SqlBuilder

	public class DB2SqlBuilder : Ansi92SqlBuilder
	{
        /// <summary>
        /// Shared by every DB2 builder and separate from the same-named private lists in the other
        /// builders; it stays null until the first constructor runs.
        /// </summary>
        private static StringCollection _keywords = null;

		#region constructors

		public DB2SqlBuilder(SqlDelimiters sqlDelimiters) : base()
		{	
			_beginQuoteCharacter = sqlDelimiters.StartDelimiter;
			_endQuoteCharacter = sqlDelimiters.EndDelimiter;
			_fieldDelimiter = sqlDelimiters.FieldSeparator;

			_useSchemaPrefix = true;

            // The file is read only once per process. If it is missing, the list stays empty and
            // is not retried, because it is no longer null.
            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DB2Keywords;
                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DB2Keywords);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                        _keywords.Add(line);

                    sr.Close();
                }
            }
		}

		/// <summary>
		/// Keeps the base class quote characters and field separator, since no delimiters are
		/// supplied.
		/// </summary>
		public DB2SqlBuilder() : base()
		{
			_useSchemaPrefix = true;

            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DB2Keywords;
                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DB2Keywords);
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
		/// Yields an empty string when _maxRows is 0; with 50 it yields "FETCH FIRST 50 ROWS ONLY
		/// ".
		/// </summary>
		protected override string BuildMaxRows()
		{
			StringBuilder sb = new StringBuilder();

			if(_maxRows != 0)
			{
				sb.AppendFormat("FETCH FIRST {0} ROWS ONLY ", _maxRows);
			}

			return sb.ToString();
		}

		protected override string AssembleSQL()
		{
			StringBuilder sb = new StringBuilder("SELECT ");

			sb.Append(_sqlParts.Select);
			sb.Append(System.Environment.NewLine);

			sb.Append(_sqlParts.From);

			// The WHERE keyword is added here, so the Where part holds only conditions, while
			// OrderBy is appended as is and carries its own keyword.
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

			// The row limit goes after ORDER BY, which is where DB2 takes FETCH FIRST.
			if(_sqlParts.MaxRows.Length > 0)
			{
				sb.Append(System.Environment.NewLine);
				sb.Append(_sqlParts.MaxRows);
			}

			return sb.ToString();
		}

		#endregion
	}

	#endregion
}
