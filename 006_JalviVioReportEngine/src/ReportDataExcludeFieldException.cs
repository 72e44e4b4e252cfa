using System;
using System.Runtime.Serialization;

namespace JalviVio.ReportEngine {
	/// <summary>
	/// ReportDataExcludeFieldException class
	/// </summary>
	[Serializable()]
	public class ReportDataExcludeFieldException : ApplicationException {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ReportDataExcludeFieldException() : base() {				
		}

		/// <summary>
		/// Constructor with message only.
		/// </summary>
		/// <param name="message">Message.</param>
		public ReportDataExcludeFieldException(string message) : base(message) {				
		}

		/// <summary>
		/// Constructor with message and an inner exception object.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">An inner exception object.</param>
		public ReportDataExcludeFieldException(string message, Exception innerException) : base (message, innerException) {
		}

		/// <summary>
		/// Constructor with SerializationInfo and StreamingContext objects.
		/// </summary>
		/// <param name="info">A SerializationInfo object.</param>
		/// <param name="context">A StreamingContext object.</param>
		protected ReportDataExcludeFieldException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
