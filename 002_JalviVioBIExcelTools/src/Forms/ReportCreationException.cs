/*
 * An ApplicationException subtype that callers can catch apart from other errors; all four
 * constructors pass their arguments straight to the base class and add no state.
 */
using System;
using System.Runtime.Serialization;
namespace JalviVio.BIExcelTools.Forms
{

	#region Exception definition
	#region XML Comments
	/// <summary>
	/// Exception class for Report Creation Exceptions
	/// </summary>
	#endregion
	[Serializable]
	public class ReportCreationException : ApplicationException
	{
		public ReportCreationException() : base()
		{
		}

		public ReportCreationException(string message):base(message)
		{
		}

		public ReportCreationException(string message, Exception innerException):base(message, innerException)
		{
		}

		/// <summary>
		/// Serialization constructor that pairs with [Serializable], so the exception can be
		/// rebuilt when it crosses an AppDomain or remoting boundary.
		/// </summary>
		protected ReportCreationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}

	#endregion
}
