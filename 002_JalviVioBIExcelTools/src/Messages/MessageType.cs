#region Using directives


#endregion

namespace JalviVio.BIExcelTools.Messages
{
	/// <summary>
	/// Message types that are supported by this version of the Messages API.
	/// </summary>
	public enum MessageType
	{
		// Messages can contain either a KeyValueTextMessage or a WindowsMessage.
		KeyValueTextMessage,
		/// <summary>
		/// Order sets the numeric values that cross the COM boundary, so new members go at the end.
		/// </summary>
		WindowsMessage
	}
}
