using System;
using System.Windows.Forms;

using JalviVio.BEL;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// This static class provides exception and error handling methods to the BIExcelTools Excel Add-In
	/// </summary>
	public sealed class Errors
	{
		/// <summary>
		/// Constructor is private to prevent construction of static classes
		/// </summary>
		private Errors(){}

		/// <summary>
		/// Displays a error message
		/// </summary>
		/// <param name="error">A error string to display</param>
		public static void DisplayError(string error)
		{
			Win32MessageBox.Show(error
				, "JalviVio Excel Add-In Error"
				, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Displays all the information contained inside an exception in debug and release mode.
		/// </summary>
		/// <param name="exception">The exception object to be handled.</param>
		public static void DisplayException(Exception exception)
		{
			// The "callstack" label is followed by Source, and the stack trace comes after it on
			// the next line.
			string exceptionInformation = "Exception caught: " + exception.GetType().ToString() + Environment.NewLine
				+ "Exception message: " + exception.Message + Environment.NewLine
				+ "Exception callstack: " + exception.Source + Environment.NewLine 
				+ exception.StackTrace;

			// Only the first inner exception is shown; deeper ones are dropped.
			if(exception.InnerException != null)
			{
				exceptionInformation = exceptionInformation + Environment.NewLine 
					+ Environment.NewLine + "Inner Exception:" + Environment.NewLine
					+ exception.InnerException.Message + Environment.NewLine
					+ exception.InnerException.Source + Environment.NewLine
					+ exception.InnerException.StackTrace;
			}

			DisplayError(exceptionInformation);
		}
	}
}
