#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace JalviVio.BIExcelTools.Messages
{
	/// <summary>
	/// BIExcelTools Message Handler interface.
	/// </summary>
	[ComVisible(true)]
	public interface IMessageHandler
	{
		// Specific methods
		void HandleMessage(IMessage message);
		/// <summary>
		/// Lets callers tell whether the handler is already busy with a command.
		/// </summary>
		bool CommandRunning
		{
			get;
		}
		/// <summary>
		/// A window handle that WindowsMessage messages can be sent to.
		/// </summary>
		IntPtr MessageHandlerHandle
		{
			get;
		}
	}
}
