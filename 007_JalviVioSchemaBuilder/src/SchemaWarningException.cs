/*
 * Non-fatal counterpart of SchemaErrorException. CreateWarningException formats the same data
 * source, provider, request and error details with the invariant culture. Its closing line says no
 * action is needed, because only some structure information will be missing and queries can still
 * be built. The other constructors pass straight through to ApplicationException.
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
    /// Summary description for SchemaWarningException.
    /// </summary>
    [Serializable]
    public class SchemaWarningException : ApplicationException
    {
        /// <summary>
        /// As in the error variant, only the ServerException message is copied into the text; the
        /// exception itself is dropped, so its stack trace is not carried along.
        /// </summary>
        public static SchemaWarningException CreateWarningException(DataSourceInfo dataSourceInfo, SchemaEnum schemaRequest, ServerException serverException)
        {
            SchemaWarningException schemaErrorException = null;

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat(CultureInfo.InvariantCulture, "Non-Fatal Error occured reading schema from DataSource \"{0}\" (provider: {1}){2}", dataSourceInfo.Name, dataSourceInfo.Provider.ToString(), Environment.NewLine);
            sb.AppendFormat(CultureInfo.InvariantCulture, "\tSchema Request: {0}{1}", schemaRequest.ToString(), Environment.NewLine);
            sb.AppendFormat(CultureInfo.InvariantCulture, "\tError Details: {0}{1}", serverException.Message, Environment.NewLine);
            sb.Append("\tError Resolution: No action is required.  Some information about database structures may be missing, but queries can still be built.");

            schemaErrorException = new SchemaWarningException(sb.ToString());

            return schemaErrorException;
        }

        public SchemaWarningException()
            : base()
        {
        }
        public SchemaWarningException(string message)
            : base(message)
        {
        }
        public SchemaWarningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Deserialization constructor, which lets this Serializable type be rebuilt from
        /// serialized data.
        /// </summary>
        protected SchemaWarningException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
