using System;
using System.Globalization;
using System.Reflection;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using JalviVio.BEL;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// This static class provides functions to perform tasks in Excel from the add-in
	/// </summary>
	public sealed class ExcelFunctions
	{
		/// <summary>
		/// Constructor is private to prevent construction of static classes
		/// </summary>
		private ExcelFunctions(){}

		/// <summary>
		/// The globally accessible 'optional argument'
		/// </summary>
		public static readonly object OptionalArgument = Missing.Value;
		public const string EXCEL_2000 = "9.0";
		public const string EXCEL_XP = "10.0";
		public const string EXCEL_2003 = "11.0";

		/// <summary>
		/// Runs a macro in the Excel application
		/// </summary>
		public static void Application_RunMacro(Application application, string macro, object[] parameters)
		{
			// Application.Run accepts the macro name plus up to 30 arguments, so 30 slots are
			// passed and the unused ones are Missing; more than 29 parameters overflow this array.
			int numParameters           = 30;
			object[] missingParameters = null;

			numParameters = 30;
			missingParameters = new object[numParameters];

			for(int i = 0; i < numParameters; i++)        // Set missing Parameters
			{
				missingParameters[i] = OptionalArgument;
			}
			missingParameters[0] = macro;         // Insert Macro Path and Name
			for(int i=0; i < parameters.Length; i++)
			{
				// Shifted by one because slot 0 holds the macro name.
				missingParameters[i+1] = parameters[i]; // Insert Macro Parameters after macro.
			}
			
			try
			{
				application.GetType().InvokeMember(
					"Run",
					BindingFlags.InvokeMethod,
					null,
					application,
					missingParameters);
			}
			catch(Exception exception)
			{
				string errorMessage = "Exception occurred calling Excel.Application.Run." 
					+ Environment.NewLine;

				if(exception.InnerException != null)
				{
					errorMessage = errorMessage + exception.InnerException.Message;
				}
				else
				{
					errorMessage = errorMessage + exception.Message;
				}
				
				throw new ExcelException(errorMessage);
			}
			missingParameters = null;
		}
		
		/// <summary>
		/// Opens an Excel Workbook
		/// </summary>
		public static Workbook Workbooks_OpenWorkbook(Application application, Workbooks workbooks, string workbookPath, bool readOnly)
		{
			object result					= null;
			int numParameters				= 0;
			object[] missingParameters		= null;

			// Workbooks.Open takes 13 arguments in Excel 2000 and 15 in later versions; a
			// late-bound call with the wrong count fails.
			if(application.Version == EXCEL_2000)
			{
				numParameters = 13;
			}
			else
			{
				numParameters = 15;
			}
			missingParameters = new object[numParameters];

			for(int i=0;i<numParameters;i++)		// Set missing Parameters
			{
				missingParameters[i] = OptionalArgument;
			}
			missingParameters[0]	= workbookPath;	// Insert Parameter 1
			// Index 2 is the ReadOnly argument; index 1 is UpdateLinks, which stays Missing.
			missingParameters[2]	= readOnly;		// Insert Parameter 3

			try
			{
				result = workbooks.GetType().InvokeMember(
					"Open",
					BindingFlags.InvokeMethod,
					null,
					workbooks,
					missingParameters);
			}
			catch(Exception exception)
			{
				string errorMessage = "Exception occurred calling Excel.Application.Workbooks.Open." 
					+ Environment.NewLine;

				if(exception.InnerException != null)
				{
					errorMessage = errorMessage + exception.InnerException.Message;
				}
				else
				{
					errorMessage = errorMessage + exception.Message;
				}
				
				throw new ExcelException(errorMessage);
			}

			return (Workbook)result;
		}

		/// <summary>
		/// Set the {@link Range Range} value.
		/// </summary>
		public static void Range_setValue(Range range, object[] rangeValues)
		{
			object[] missingParameters		= null;
			int numParameters				= 0;

			// Later versions take an optional RangeValueDataType argument before the value; the
			// value always goes in the last slot.
			if(range.Application.Version == EXCEL_2000)
			{
				numParameters = 1;
			}
			else
			{
				numParameters = 2;
			}

			missingParameters = new object[numParameters];
			for(int i=0;i<numParameters;i++)
			{
				missingParameters[i] = OptionalArgument;
			}
			missingParameters[numParameters - 1] = rangeValues;


			try
			{
				// Errors raised inside Excel arrive wrapped in TargetInvocationException, so the
				// inner message is preferred below.
				range.GetType().InvokeMember(
					"Value",
					BindingFlags.SetProperty,
					null,
					range,
					missingParameters);
			}
			catch(Exception exception)
			{
				string errorMessage = "Exception occurred calling Excel.Range.set_Value." 
					+ Environment.NewLine;

				if(exception.InnerException != null)
				{
					errorMessage = errorMessage + exception.InnerException.Message;
				}
				else
				{
					errorMessage = errorMessage + exception.Message;
				}
				
				throw new ExcelException(errorMessage);
			}
		}

		/// <summary>
		/// Get the {@link Range Range} by resizing the {@link Range Range}.
		/// </summary>
		public static Range Range_getResize(Range range, int rowSize, int columnSize)
		{
			// Update Range
			object[] missingParameters       = null;
			object value						= null;

			missingParameters = new object[2];
			missingParameters[0] = rowSize;
			missingParameters[1] = columnSize;

			try
			{
				value = range.GetType().InvokeMember(
					"Resize",
					BindingFlags.GetProperty,
					null,
					range,
					missingParameters);
			}
			catch(Exception exception)
			{
				string errorMessage = "Exception occurred calling Excel.Range.get_Resize." 
					+ Environment.NewLine;

				if(exception.InnerException != null)
				{
					errorMessage = errorMessage + exception.InnerException.Message;
				}
				else
				{
					errorMessage = errorMessage + exception.Message;
				}
				
				throw new ExcelException(errorMessage);
			}

			return (Range)value;
		}
		
		/// <summary>
		/// Set the {@link XlInsertShiftDirection XlInsertShiftDirection}.
		/// </summary>
		public static void Range_Insert(Range range, XlInsertShiftDirection shiftDirection)
		{
			// Update Range
			object[] missingParameters       = null;
			int numParameters				= 0;

			// Later versions add a CopyOrigin argument after Shift, left as Missing.
			if(range.Application.Version == EXCEL_2000)
			{
				numParameters = 1;
			}
			else
			{
				numParameters = 2;
			}
			missingParameters = new object[numParameters];

			for(int i=0;i<numParameters;i++)
			{
				missingParameters[i] = OptionalArgument;
			}
			missingParameters[0] = shiftDirection;

			try
			{
				range.GetType().InvokeMember(
					"Insert",
					BindingFlags.InvokeMethod,
					null,
					range,
					missingParameters);
			}
			catch(Exception exception)
			{
				string errorMessage = "Exception occurred calling Excel.Range.Insert." 
					+ Environment.NewLine;

				if(exception.InnerException != null)
				{
					errorMessage = errorMessage + exception.InnerException.Message;
				}
				else
				{
					errorMessage = errorMessage + exception.Message;
				}
				
				throw new ExcelException(errorMessage);
			}
		}

		/// <summary>
		/// Create a new {@link PivotTable PivotTable}.
		/// </summary>
		public static PivotTable PivotTables_Add(Application application, PivotTables pivotTables, PivotCache pivotCache, Range range)
		{
			object[] parameters = null;

			// Later versions take a fifth DefaultVersion argument; the current pivot version is
			// requested there. Exceptions are not wrapped here, unlike the other helpers.
			if(application.Version == EXCEL_2000)
			{
				parameters = new object[4];
				parameters[0] = pivotCache;
				parameters[1] = range;
				parameters[2] = OptionalArgument;
				parameters[3] = OptionalArgument;
			}
			else 
			{
				parameters = new object[5];
				parameters[0] = pivotCache;
				parameters[1] = range;
				parameters[2] = OptionalArgument;
				parameters[3] = OptionalArgument;
				parameters[4] = XlPivotTableVersionList.xlPivotTableVersionCurrent;
			}
			
			object result = pivotTables.GetType().InvokeMember(
				"Add",
				BindingFlags.InvokeMethod,
				null,
				pivotTables,
				parameters);

			return (PivotTable)result;
		}
		
		/// <summary>
		/// Create a new {@link PivotTable PivotTable}.
		/// </summary>
		public static PivotTable PivotCache_CreatePivotTable(Application application, PivotCache pivotCache, Range range, string pivotTableName, bool readData)
		{
			// Open the PivotTable
			object[] parameters = null;
			object pivotTableParameter;

			// An empty name is sent as Missing so Excel picks a default name instead of receiving
			// an empty string.
			if(pivotTableName.Length == 0)
			{
				pivotTableParameter = OptionalArgument;
			}
			else
			{
				pivotTableParameter = pivotTableName;
			}

			// As with PivotTables_Add, later versions take a trailing DefaultVersion argument.
			if(application.Version == EXCEL_2000)
			{
				parameters = new object[3];
				parameters[0] = range;
				parameters[1] = pivotTableParameter;
				parameters[2] = readData;
			}
			else
			{
				parameters = new object[4];
				parameters[0] = range;
				parameters[1] = pivotTableParameter;
				parameters[2] = readData;
				parameters[3] = XlPivotTableVersionList.xlPivotTableVersionCurrent;
			}

			object result = pivotCache.GetType().InvokeMember(
				"CreatePivotTable",
				BindingFlags.InvokeMethod,
				null,
				pivotCache,
				parameters);

			return (PivotTable)result;
		}

		/// <summary>
		/// Returns the handle to the Excel window
		/// </summary>
		/// <param name="application">The Excel Application</param>
		/// <returns>A handle to the Excel window</returns>
		public static IntPtr GetExcelWindowHandle(Application application)
		{
			IntPtr excelWindowHandle = IntPtr.Zero; 

			// Excel 2000 has no Hwnd property, so the window is found by its class and caption;
			// this returns zero if the caption does not match.
			if(application.Version == ExcelFunctions.EXCEL_2000)
			{
				excelWindowHandle = Win32ApiHelper.FindWindow("XLMAIN", application.Caption);
			}
			else
			{
				// Excel version XP or higher
				excelWindowHandle = new IntPtr(application.Hwnd);
			}

			return excelWindowHandle;
		}

		/// <summary>
		/// Sets the Excel application window foreground
		/// If Excel is minimized, it restores the window
		/// </summary>
		/// <param name="application">The Excel Application</param>
		public static void SetForegroundWindow(Application application)
		{
			IntPtr excelWindowHandle = GetExcelWindowHandle(application);
			if(excelWindowHandle != IntPtr.Zero)
			{ 
				// check to see if the Excel application window is minimized
				Win32ApiHelper.ManagedWindowPlacement windowPlacement = new Win32ApiHelper.ManagedWindowPlacement();
				Win32ApiHelper.GetWindowPlacement(excelWindowHandle, windowPlacement);

				if(windowPlacement.showCmd == Convert.ToInt32(Win32ApiHelper.ShowWindowConstants.SW_SHOWMINIMIZED, CultureInfo.InvariantCulture))
				{
					int windowShow;

					// Excel is minimized, restore it
					// The next section is required because of a Win32 API issue when windows are minimized, maximized using API calls
					if(windowPlacement.flags == Win32ApiHelper.PlacementFlagsConstants.WPF_RESTORETOMAXIMIZED)
					{
						windowShow = Convert.ToInt32(Win32ApiHelper.ShowWindowConstants.SW_MAXIMIZE, CultureInfo.InvariantCulture);
					}
					else
					{
						windowShow = Convert.ToInt32(Win32ApiHelper.ShowWindowConstants.SW_SHOWNORMAL, CultureInfo.InvariantCulture);
					}

					// A restored window is not also sent to SetForegroundWindow.
					Win32ApiHelper.ShowWindow(excelWindowHandle, windowShow);
				}
				else
				{
					// Excel is not minimized
					Win32ApiHelper.SetForegroundWindow(excelWindowHandle);
				}
			}
		}

		/// <summary>
		/// Open the Excel Auto Format dialog box for a particular {@link Range Range}.
		/// </summary>
		public static void LaunchAutoFormatDialog(Application application)
		{
			ComReferenceHelper comReferences = new ComReferenceHelper();
			CommandBars commandBars				= null;
			CommandBar standardCommandBar		= null;
			CommandBarPopup formatPopup		    = null;
			CommandBarControls commandBarControls = null;
			CommandBarControl formatCommandBarControl				= null;

			try
			{
				commandBars = (CommandBars)application.GetType().InvokeMember("CommandBars"
					, BindingFlags.GetProperty, null, application, null, System.Globalization.CultureInfo.InvariantCulture);
				comReferences.Add(commandBars);

				// Get the standard Excel commandbar
				standardCommandBar = commandBars.ActiveMenuBar;
				comReferences.Add(standardCommandBar);

				// Get the controls and properties for the standard commandbar
				commandBarControls = standardCommandBar.Controls;
				comReferences.Add(commandBarControls);

				// Get the Formatter button on the commandbar
				formatPopup = (CommandBarPopup)commandBarControls["F&ormat"];
				comReferences.Add(formatPopup);

				// Get the controls and properties for the formatting popup menu commandbar
				commandBarControls = formatPopup.Controls;
				comReferences.Add(commandBarControls);

				// Get the AutoFormat item on the commandbar
				formatCommandBarControl = commandBarControls["&AutoFormat..."];
				// This control is not added to comReferences, so ReleaseAll does not release it.
				formatCommandBarControl.Execute();
			}
			finally
			{
				comReferences.ReleaseAll();
			}
		}
	}
}
