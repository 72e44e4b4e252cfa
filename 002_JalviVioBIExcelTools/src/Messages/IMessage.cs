#region Using directives

using System.Runtime.InteropServices;

#endregion

namespace JalviVio.BIExcelTools.Messages
{
	/// <summary>
	/// Message exchanged between COM objects, WinForms and Excel.
	/// </summary>
	[ComVisible(true)]
	public interface IMessage
	{
		// Common properties
		object Message
		{
			// The payload type depends on MessageType.
			get;
			set;
		}
		MessageType MessageType
		{
			// Read-only, so the kind of a message is fixed by whoever creates it.
			get;
		}
	}
}
