using System;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// Raised when Excel or the add-in inside it cannot carry out a request.
	/// </summary>
	[Serializable]
	public class ExcelException : ApplicationException
	{
		public ExcelException(string message) : base(message)
		{
		}
	}
}
