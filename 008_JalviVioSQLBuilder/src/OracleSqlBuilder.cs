/*
 * Oracle dialect of Ansi92SqlBuilder. It takes its quote characters and field separator from the
 * data source delimiters, turns on the schema prefix, and fills a static keyword list from a file
 * under the startup folder. No SQL generation is overridden, so statements come out as the base
 * builder writes them.
 */
using System.IO;
using System.Collections.Specialized;
using JalviVio.BEL;
using JalviVio.ReportEngine;

namespace JalviVio.SQLBuilder
{
	#region OracleSqlBuilder

	public class OracleSqlBuilder : Ansi92SqlBuilder
	{
        private static StringCollection _keywords = null;

		#region constructors

		public OracleSqlBuilder(SqlDelimiters sqlDelimiters) : base()
		{	
			_beginQuoteCharacter = sqlDelimiters.StartDelimiter;
			_endQuoteCharacter = sqlDelimiters.EndDelimiter;
			_fieldDelimiter = sqlDelimiters.FieldSeparator;

            // Filled once for the process; a missing file leaves the list empty, and it is never
            // read again because it is no longer null.
            if (_keywords == null)
            {
                _keywords = new StringCollection();
                string fileName = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.OracleServerKeywords;

                if (File.Exists(fileName))
                {
                    StreamReader sr = File.OpenText(System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.OracleServerKeywords);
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

		#endregion	
	}

	#endregion	
}
