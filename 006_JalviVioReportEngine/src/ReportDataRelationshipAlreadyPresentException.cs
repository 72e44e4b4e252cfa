using System;
using System.Runtime.Serialization;

namespace JalviVio.ReportEngine {
	/// <summary>
	/// ReportDataRelationshipAlreadyPresentException class
	/// </summary>
	[Serializable()]
	public class ReportDataRelationshipAlreadyPresentException : ApplicationException {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ReportDataRelationshipAlreadyPresentException() : base() {				
		}

		/// <summary>
		/// Constructor with message only.
		/// </summary>
		/// <param name="message">Message.</param>
		public ReportDataRelationshipAlreadyPresentException(string message) : base(message) {				
		}

		/// <summary>
		/// Constructor with message and an inner exception object.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">An inner exception object.</param>
		public ReportDataRelationshipAlreadyPresentException(string message, Exception innerException) : base (message, innerException) {
		}

		/// <summary>
		/// Constructor with SerializationInfo and StreamingContext objects.
		/// </summary>
		/// <param name="info">A SerializationInfo object.</param>
		/// <param name="context">A StreamingContext object.</param>
		protected ReportDataRelationshipAlreadyPresentException(SerializationInfo info, StreamingContext context) : base(info, context) {
		}
	}
}
