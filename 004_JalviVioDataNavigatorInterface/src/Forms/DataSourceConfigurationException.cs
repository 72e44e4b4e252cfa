/*
 * Defines an application exception for data source configuration problems, with the usual
 * constructor set: empty, message only, message plus inner exception, and deserialization.
 */
using System;

namespace JalviVio.DataNavigatorInterface.Forms
{
	[Serializable()] 

	public class DataSourceConfigurationException : System.ApplicationException
	{
		public DataSourceConfigurationException() 
		{
		}

		public DataSourceConfigurationException(String message):  
			base(message) 
		{
		}

		public DataSourceConfigurationException(String message, Exception innerException) : 
			base(message, innerException) 
		{        
		}

		/// <summary>
		/// Called by the runtime when deserializing the exception; it works together with the
		/// Serializable attribute above.
		/// </summary>
		protected DataSourceConfigurationException(System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context ) 
			: base(info, context)
		{
		}
	}
}
