/*
 * Gives errors a distinct exception type with the four standard constructors; the protected one
 * lets serialization rebuild an instance from SerializationInfo and StreamingContext.
 */
namespace JalviVio.BEL
{
	using System;
	using System.Runtime.Serialization;
	
	[Serializable()]
	public class AdoUtilityException : Exception
	{
		public AdoUtilityException() 
			: base()
		{
		}

		public AdoUtilityException(string message) 
			: base(message)
		{
		}

		public AdoUtilityException(String message, Exception innerException) 
			: base(message, innerException)
		{
		}

		protected AdoUtilityException(SerializationInfo info, StreamingContext context) 
			: base(info, context)
		{
		}
	}
}
