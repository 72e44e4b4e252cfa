// Stands in for the enumerations of the Excel and Office object libraries that the add-in uses
// (values as the object libraries define them).
namespace Microsoft.Office.Interop.Excel
{
	public enum XlMousePointer { xlDefault = -4143, xlNorthwestArrow = 1, xlWait = 2, xlIBeam = 3 }
	public enum XlPivotTableSourceType { xlPivotTable = -4148, xlDatabase = 1, xlExternal = 2, xlConsolidation = 3, xlScenario = 4 }
	public enum XlCmdType { xlCmdCube = 1, xlCmdSql = 2, xlCmdTable = 3, xlCmdDefault = 4, xlCmdList = 5 }
	/// <summary>
	/// Only versions up to 11 are defined here; the Excel library also has later ones, such as
	/// xlPivotTableVersion12 = 3.
	/// </summary>
	public enum XlPivotTableVersionList { xlPivotTableVersionCurrent = -1, xlPivotTableVersion2000 = 0, xlPivotTableVersion10 = 1, xlPivotTableVersion11 = 2 }
	public enum XlParameterType { xlPrompt = 0, xlConstant = 1, xlRange = 2 }
	public enum XlCellInsertionMode { xlOverwriteCells = 0, xlInsertDeleteCells = 1, xlInsertEntireRows = 2 }
	public enum XlPageOrientation { xlPortrait = 1, xlLandscape = 2 }
	public enum XlSheetType { xlWorksheet = -4167, xlDialogSheet = -4116, xlChart = -4109, xlExcel4MacroSheet = 3, xlExcel4IntlMacroSheet = 4 }
	public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
}

namespace Microsoft.Office.Core
{
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
	public enum MsoControlType { msoControlCustom = 0, msoControlButton = 1, msoControlEdit = 2, msoControlDropdown = 3, msoControlComboBox = 4, msoControlPopup = 10 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
}
