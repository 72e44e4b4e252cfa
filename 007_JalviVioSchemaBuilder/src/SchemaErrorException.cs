/*
 * Exception type for a schema request the provider cannot answer, treated as fatal.
 * CreateErrorException builds a four-line message naming the data source, its provider, the
 * SchemaEnum request and the ServerException text, then advises trying a different provider. The
 * remaining constructors forward straight to ApplicationException.
 */
using System;
using System.Text;
using System.Globalization;
using System.Runtime.Serialization;

using JalviVio.BEL;

using ADODB;

namespace JalviVio.SchemaBuilder
{
	/// <summary>
	/// Summary description for SchemaErrorException.
	/// </summary>
	[Serializable]
    public class SchemaErrorException : ApplicationException 
	{
		/// <summary>
		/// Formats with the invariant culture, so the text does not depend on the user's locale.
		/// Only the server exception's message is copied into the text; the exception object is not
		/// attached as the inner exception.
		/// </summary>
		public static SchemaErrorException CreateErrorException(DataSourceInfo dataSourceInfo, SchemaEnum schemaRequest, ServerException serverException)
		{
			SchemaErrorException schemaErrorException = null;

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat(CultureInfo.InvariantCulture,"Fatal Error occured reading schema from DataSource \"{0}\" (provider: {1}){2}", dataSourceInfo.Name, dataSourceInfo.Provider.ToString(), Environment.NewLine);
			sb.AppendFormat(CultureInfo.InvariantCulture,"\tSchema Request: {0}{1}", schemaRequest.ToString(), Environment.NewLine);
			sb.AppendFormat(CultureInfo.InvariantCulture,"\tError Details: {0}{1}", serverException.Message, Environment.NewLine);
			sb.Append("\tError Resolution: The requested schema is not supported by the database provider you are using.  You may be able to resolve the problem by using a different provider.");

			schemaErrorException = new SchemaErrorException(sb.ToString());

			return schemaErrorException;
		}
		
		public SchemaErrorException() : base() {}
		public SchemaErrorException(string message) : base(message) {}
		public SchemaErrorException(string message, Exception innerException) : base(message, innerException) {}
		protected SchemaErrorException(SerializationInfo info, StreamingContext context) : base (info, context) {}
	}
}
