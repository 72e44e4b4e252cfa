/*
 * Exception raised by Server for connection, query and schema failures, carrying a message. All
 * four constructors forward to ApplicationException, including the one used for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace JalviVio.SchemaBuilder
{
	/// <summary>
	/// Summary description for ServerException.
	/// </summary>
	[Serializable]
    public class ServerException : ApplicationException 
	{
		public ServerException() : base() {}
		public ServerException(string message) : base(message) {}
		public ServerException(string message, Exception innerException) : base(message, innerException) {}
		protected ServerException(SerializationInfo info, StreamingContext context) : base (info, context) {}
	}
}
