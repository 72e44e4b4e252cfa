/*
 * A separate ApplicationException type that callers can catch on its own; each constructor
 * forwards its arguments to the base class without adding any fields.
 */
using System;
using System.Runtime.Serialization;
namespace JalviVio.BIExcelTools.Forms
{

	/// <summary>
	/// Summary description for ReportWizardException.
	/// </summary>
	/// 
	#region Exception definition
	#region XML Comments
	/// <summary>
	/// Define the exception.
	/// </summary>
	#endregion
	[Serializable]
	public class ReportWizardException : ApplicationException
	{
		public ReportWizardException() : base()
		{
		}

		public ReportWizardException(string message):base(message)
		{
		}

		public ReportWizardException(string message, Exception innerException):base(message, innerException)
		{
		}

		/// <summary>
		/// Lets the runtime rebuild the exception from serialized data, which the [Serializable]
		/// attribute needs for the type to cross AppDomain boundaries.
		/// </summary>
		protected ReportWizardException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
	#endregion
}
