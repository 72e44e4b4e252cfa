#region Using directives

using Excel = Microsoft.Office.Interop.Excel;

#endregion

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Interface implemented by BI Excel Tools COM commands.
	/// </summary>
	public interface ICommand
	{
		// Operate
		void Execute();
	}
}
