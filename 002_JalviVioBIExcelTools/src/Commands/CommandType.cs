#region Using directives


#endregion

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Command types supported by the BIExcelToolsMessagesTypesNotifier
	/// </summary>
	public enum CommandType
	{
		/// <summary>
		/// Message reciever from ExcelBookSink to start the WinForms ReportEngineCommands receiver editing the Report.
		/// </summary>
		EditReport,

		/// <summary>
		/// Message reciever from ExcelBookSink to start the WinForms ReportEngineCommands receiver editing the SQLMaker.
		/// </summary>
		EditSQL,

		/// <summary>
		/// Command used to set the NativeQueryTable defined for the agt sheet on the Excel SheetActivate Event.
		/// </summary>
		SetQueryTable,

		/// <summary>
		/// Command used to set the NativePivotTable defined for the agt sheet on the Excel SheetActivate Event.
		/// </summary>
		SetPivotTable,

		/// <summary>
		/// Command used to uninstall the BI Excel Add-In.
		/// </summary>
		Uninstall,

		/// <summary>
		/// Command used to populate the SysReadyReports dropdown on loadeing a report workbook.
		/// </summary>
        SetReadyReports
	}
}
