/*
 * A serializable exception type derived from ApplicationException, with constructors for no
 * arguments, a message, a message with an inner exception, and deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace JalviVio.ReportEngine.DataExporter
{
	[Serializable]
	public class DataExporterException : ApplicationException
	{
		public DataExporterException()
			: base()
		{
		}

		public DataExporterException(string message)
			: base(message)
		{
		}

		public DataExporterException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// The runtime calls this when deserializing, as the Serializable attribute expects; the
		/// base class restores the stored message and inner exception.
		/// </summary>
		protected DataExporterException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
