using System;
using System.Runtime.Serialization;

namespace JalviVio.ReportEngine {
	/// <summary>
	/// ReportDataFieldAlreadyPresentException class
	/// </summary>
	[Serializable()]
	public class ReportDataFieldAlreadyPresentException : ApplicationException {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ReportDataFieldAlreadyPresentException() : base() {				
		}

		/// <summary>
		/// Constructor with message only.
		/// </summary>
		/// <param name="message">Message.</param>
		public ReportDataFieldAlreadyPresentException(string message) : base(message) {				
		}

		/// <summary>
		/// Constructor with message and an inner exception object.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">An inner exception object.</param>
		public ReportDataFieldAlreadyPresentException(string message, Exception innerException) : base (message, innerException) {
		}

		/// <summary>
		/// Constructor with SerializationInfo and StreamingContext objects.
		/// </summary>
		/// <param name="info">A SerializationInfo object.</param>
		/// <param name="context">A StreamingContext object.</param>
		protected ReportDataFieldAlreadyPresentException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
