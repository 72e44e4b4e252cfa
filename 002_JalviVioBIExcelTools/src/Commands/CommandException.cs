using System;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// A command failed; the command shows the message to the user.
	/// </summary>
	[Serializable]
	public class CommandException : ApplicationException
	{
		public CommandException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The user cancelled a command; it ends without a message.
	/// </summary>
	[Serializable]
	public class CommandAbortException : ApplicationException
	{
		public CommandAbortException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The workbook is no ReadyReports workbook. It does not derive from CommandException, so
	/// SetReadyReports lets it through to its caller.
	/// </summary>
	[Serializable]
	public class ReadyReportsException : ApplicationException
	{
		public ReadyReportsException(string message) : base(message)
		{
		}
	}
}
