/*
 * Drives Excel over COM for a host program. It finds a running Excel instance or workbook through
 * the running object table, or starts a new instance. It then asks a loaded COM add-in to build
 * query, pivot or ready-report tables by sending it a KeyValueTextMessage, optionally after a
 * report wizard that can abort the export. Each COM wrapper obtained along the way is released in
 * finally blocks. An installer registers the assembly for COM and tells the add-in to uninstall,
 * QueryFile loads a saved query and builds its SELECT SQL, and QueryTableParameters converts
 * parameter lists to and from strings and tables.
 */
using System;
using System.Globalization;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Configuration.Install;
using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.LegacyReportReader;
using JalviVio.SQLBuilder;
using JalviVio.SchemaBuilder;
using JalviVio.BIExcelTools.Commands;
using JalviVio.BIExcelTools.Messages;
using Excel = Microsoft.Office.Interop.Excel;
using Microsoft.Office.Core;
using CommandType = JalviVio.BIExcelTools.Commands.CommandType;

namespace JalviVio.BIExcelTools
{
	public sealed class ExcelUtility
	{
		/// <summary>
		/// Private so the class, which holds only static members and nested types, cannot be
		/// instantiated.
		/// </summary>
		private ExcelUtility() {}

		/// <summary>
		/// Walks the monikers in the running object table and returns the first whose display name
		/// equals the fixed string below, cast to an Excel application. Returns null when none
		/// matches, which OpenSavedExcelWorkbook takes as the cue to start a new instance.
		/// </summary>
		private static Excel.Application GetFirstRunningExcelApplicationFromROT()
		{
			Excel.Application excelApplication = null;

			UCOMIRunningObjectTable runningObjectTable;
			Win32ApiHelper.GetRunningObjectTable(0, out runningObjectTable);

			UCOMIEnumMoniker enumMoniker;
			runningObjectTable.EnumRunning(out enumMoniker);

			enumMoniker.Reset();
				
			int pceltFetched;
			UCOMIMoniker[] ucomiMonikers = new UCOMIMoniker[1];
			// Next returns 0 while it fetched a moniker, so the loop ends once the table is
			// exhausted.
			while(enumMoniker.Next(1, ucomiMonikers, out pceltFetched) == 0)
			{
				UCOMIMoniker ucomiMoniker = ucomiMonikers[0];

				UCOMIBindCtx bindCtx;
				Win32ApiHelper.CreateBindCtx(0, out bindCtx);

				object comObject;
				string displayName;
				ucomiMoniker.GetDisplayName(bindCtx, null, out displayName);
				// Only an exact match with this display name is bound; other entries are skipped
				// without touching their objects.
				if(displayName == "!{00024500-0000-0000-C000-000000000046}")
				{
					runningObjectTable.GetObject(ucomiMoniker, out comObject);

					excelApplication = (Excel.Application)comObject;
					break;
				}
			}

			return excelApplication;
		}

		/// <summary>
		/// Binds each entry in the running object table and keeps those that cast to a Workbook and
		/// whose name does not end in ".xla", so add-in workbooks are left out. The caller owns the
		/// returned references and must release them.
		/// </summary>
		private static ArrayList GetRunningWorkbooksFromROT()
		{
			ArrayList excelWorkbooks = new ArrayList();

			UCOMIRunningObjectTable runningObjectTable;
			Win32ApiHelper.GetRunningObjectTable(0, out runningObjectTable);

			UCOMIEnumMoniker enumMoniker;
			runningObjectTable.EnumRunning(out enumMoniker);

			enumMoniker.Reset();
				
			int pceltFetched;
			UCOMIMoniker[] ucomiMonikers = new UCOMIMoniker[1];
			while(enumMoniker.Next(1, ucomiMonikers, out pceltFetched) == 0)
			{
				UCOMIMoniker ucomiMoniker = ucomiMonikers[0];

				// Entries that are not workbooks make the cast throw; the empty catch skips them
				// so one foreign object does not stop the scan.
				try
				{

					object comObject;
					runningObjectTable.GetObject(ucomiMoniker, out comObject);
				
					/* See if the parent is one of Excel's Workbooks */
					Excel.Workbook workbook = (Excel.Workbook) comObject;

					// Lower-cased with the invariant culture, so "Tools.XLA" and "tools.xla" are
					// both excluded.
					if(!workbook.Name.ToLower(CultureInfo.InvariantCulture).EndsWith(".xla"))
					{
						excelWorkbooks.Add(workbook);
					}
				}
				catch(Exception)
				{
				}
			}

			return excelWorkbooks;
		}

		/// <summary>
		/// Opens the file in the first running Excel instance, or in a new one, through
		/// ExcelFunctions.Workbooks_OpenWorkbook. Only the Workbooks collection and application
		/// wrappers are released here; the opened workbook is returned and the caller must release
		/// it.
		/// </summary>
		private static Excel.Workbook OpenSavedExcelWorkbook(string pathToWorkbook)
		{
			Excel.Workbooks workbooks = null;
			Excel.Workbook excelWorkbookRef = null;
			Excel.Application application = null;

			try
			{
				// try hook-up to Excel App in ROT
				application = GetFirstRunningExcelApplicationFromROT();
				if(application == null)
				{
					/* Create a new instance */
					application = new Excel.ApplicationClass();
				}

				workbooks = application.Workbooks;
				excelWorkbookRef = ExcelFunctions.Workbooks_OpenWorkbook(application, workbooks, pathToWorkbook, false);
			}
			finally
			{
				if(workbooks != null)
				{
					if (Marshal.IsComObject(workbooks))
						Marshal.ReleaseComObject(workbooks);
					workbooks = null;
				}

				if(application != null)
				{
					if (Marshal.IsComObject(application))
						Marshal.ReleaseComObject(application);
					application = null;
				}

				// Forces collection and finalization so the released wrappers let go of their COM
				// references now rather than at some later collection.
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
			return excelWorkbookRef;
		}

		/// <summary>
		/// Starts a new Excel instance, adds one blank workbook and activates it, so a later read
		/// of ActiveWorkbook finds it. The workbook wrappers are released, but the application is
		/// returned and releasing or quitting it is the caller's job.
		/// </summary>
		private static Excel.Application CreateNewExcelWorkbook()
		{
			Excel.Application excelApplication = new Excel.ApplicationClass();

			Excel.Workbooks workbooks = excelApplication.Workbooks;
			Excel.Workbook workbook = workbooks.Add(ExcelFunctions.OptionalArgument);
			workbook.Activate();

			if (Marshal.IsComObject(workbooks))
				Marshal.ReleaseComObject(workbooks);
			if (Marshal.IsComObject(workbook))
				Marshal.ReleaseComObject(workbook);

			return excelApplication;
		}

		/// <summary>
		/// Looks up a running workbook by exact, case-sensitive name, activates it and returns it,
		/// releasing the wrapper of each non-matching workbook. Returns null when no running
		/// workbook has that name.
		/// </summary>
		private static Excel.Workbook GetRunningExcelWorkbook(string workbookName)
		{
			Excel.Workbook activeWorkbook = null;

			ArrayList runningWorkbooks = GetRunningWorkbooksFromROT();
			foreach(Excel.Workbook workbook in runningWorkbooks)
			{
				if(workbook.Name == workbookName)
				{
					activeWorkbook = workbook;
					activeWorkbook.Activate();
				}
				else
				{
					if (Marshal.IsComObject(workbook))
						Marshal.ReleaseComObject(workbook);
				}
			}

			return activeWorkbook;
		}

		/// <summary>
		/// Delivers a message to the add-in registered under the prog id below through its
		/// IMessageHandler. It refuses when the add-in reports a command in progress. When
		/// RunReportWizard is set it first shows the wizard and throws AbortExportException unless
		/// the user confirms; the public export methods catch that to end quietly.
		/// </summary>
		private static void SendMessage(Excel.Application application, KeyValueTextMessage keyValueTextMessage)
		{
			object _progId = "BIExcelTools.Connect";

			COMAddIn addin = null;
			COMAddIns addins = null;
			IMessageHandler messageHandler = null;
			try
			{
				try
				{
					addins = application.COMAddIns;
					// Item takes its key by ref, hence the object local rather than a string
					// literal.
					addin = addins.Item(ref _progId);
					messageHandler = (IMessageHandler)addin.Object;
				}
				catch(ArgumentException)
				{
					/* Suppressed, addin does not exist */
				}
				catch(Exception err)
				{
					// Any failure other than ArgumentException is rethrown as ExcelException
					// carrying only the original message. The ArgumentException case instead
					// leaves messageHandler null and reaches the not-found error below.
					throw new ExcelException(err.Message);
				}

				if(messageHandler != null)
				{
					// A busy add-in makes this call fail rather than queue or wait.
					if(messageHandler.CommandRunning)
					{
						throw new ExcelException("SolmeTra Excel Add-In is already processing a command request.  Please complete the previous action.");
					}
					else
					{
						if(keyValueTextMessage.RunReportWizard)
						{
							/*  if the Report Wizard is shown our application 
								will block, so we must call the show as a 
								seperate command */
							ShowReportWizard showReportWizard = new ShowReportWizard(application);
							showReportWizard.Execute();
							DialogResult result = showReportWizard.DialogResult;
							// Any result other than OK, such as Cancel, aborts before the message
							// is sent, so nothing reaches the add-in.
							if(result != DialogResult.OK)
							{
								throw new AbortExportException();
							}
						}
						messageHandler.HandleMessage(keyValueTextMessage);
					}
				}
				else
				{
					throw new ExcelException("JalviVio Excel Add-In cannot be found.  This Add-In must be present to export data to Excel." + Environment.NewLine + 
						"Re-installing SolmeTra may resolve the problem.");
				}
			}
			finally
			{
				// Released in finally so the add-in wrappers go away whether the send succeeded,
				// was aborted or failed.
				if(addins != null)
				{
					if (Marshal.IsComObject(addins))
						Marshal.ReleaseComObject(addins);
					addins = null;
				}

				if(addin != null)
				{
					if (Marshal.IsComObject(addin))
						Marshal.ReleaseComObject(addin);
					addin = null;
				}

				if(messageHandler != null)
				{
					if (Marshal.IsComObject(messageHandler))
						Marshal.ReleaseComObject(messageHandler);
					messageHandler = null;
				}
			}
		}

		/// <summary>
		/// Sends a query-table request; any failure, including a cancelled wizard or a missing
		/// add-in, is passed to the caller.
		/// </summary>
		private static void CreateQueryTable(Excel.Application application, 
			string connectionString, string sql, string userQueryFile, 
			ExcelReportDataType excelReportDataType, bool runReportWizard, string parameters)
		{
				KeyValueTextMessage keyValueTextMessage = null;
				keyValueTextMessage = new KeyValueTextMessage();
				keyValueTextMessage.CommandType = CommandType.SetQueryTable;
				keyValueTextMessage.ConnectionString = connectionString;
				keyValueTextMessage.SQLCommand = sql;
				keyValueTextMessage.UserQueryFile = userQueryFile;
				keyValueTextMessage.ReportDataType = excelReportDataType;
				// The data source type is always Database here; XmlFile is never chosen by these
				// builders.
				keyValueTextMessage.EmbededDataSourceType = EmbededDataSourceType.Database;
				keyValueTextMessage.RunReportWizard = runReportWizard;
				keyValueTextMessage.Parameters = parameters;

				SendMessage(application, keyValueTextMessage);
		}

		/// <summary>
		/// Same as CreateQueryTable but requests a pivot table; failures are passed to the caller
		/// as well.
		/// </summary>
		private static void CreatePivotTable(Excel.Application application, 
			string connectionString, string sql, string userQueryFile, ExcelReportDataType excelReportDataType, 
			bool runReportWizard, string parameters)
		{
			KeyValueTextMessage keyValueTextMessage = null;
			keyValueTextMessage = new KeyValueTextMessage();
			keyValueTextMessage.CommandType = CommandType.SetPivotTable;
			keyValueTextMessage.ConnectionString = connectionString;
			keyValueTextMessage.SQLCommand = sql;
			keyValueTextMessage.UserQueryFile = userQueryFile;
			keyValueTextMessage.ReportDataType = excelReportDataType;
			keyValueTextMessage.EmbededDataSourceType = EmbededDataSourceType.Database;
			keyValueTextMessage.RunReportWizard = runReportWizard;
			keyValueTextMessage.Parameters = parameters;

			SendMessage(application, keyValueTextMessage);
		}

		/// <summary>
		/// Dispatches on table type. Only QueryTable and PivotTable send a message; Cube,
		/// ReadyReports or any other value sends nothing, yet Excel is still shown. If SendMessage
		/// throws, including AbortExportException, the lines that show Excel are skipped.
		/// </summary>
		private static void ExportQuery(Excel.Application application, 
			string connectionString, string sql, string userQueryFile, 
			ExcelTableType excelTableType, ExcelReportDataType excelReportDataType,
			bool runReportWizard,
			string parameters)
		{
			switch(excelTableType)
			{
				case ExcelTableType.QueryTable:
					CreateQueryTable(application, connectionString, sql, userQueryFile, excelReportDataType,
						runReportWizard, parameters);
					break;
				case ExcelTableType.PivotTable:
					CreatePivotTable(application, connectionString, sql, userQueryFile, excelReportDataType,
						runReportWizard, parameters);
					break;
			}

			// Visible plus UserControl hand the instance to the user, so Excel stays open after
			// this process releases its references.
			application.Visible = true;
			application.UserControl = true;
			ExcelFunctions.SetForegroundWindow(application);
		}

		/// <summary>
		/// Sends the ready-reports request, with the query-file text carried in SQLCommand; the
		/// wizard is never shown and the parameters are always empty. Failures are passed to the caller.
		/// </summary>
		private static void CreateReadyReportsQuery(string connectionString, Excel.Application application, string dsfString, 
			string userQueryFile, ExcelReportDataType excelReportDataType, string fromClause, string whereClause)
		{
			KeyValueTextMessage keyValueTextMessage = null;
			keyValueTextMessage = new KeyValueTextMessage();
			keyValueTextMessage.CommandType = CommandType.SetReadyReports;
			keyValueTextMessage.ConnectionString = connectionString;
			keyValueTextMessage.SQLCommand = dsfString;
			keyValueTextMessage.UserQueryFile = userQueryFile;
			keyValueTextMessage.ReportDataType = excelReportDataType;
			keyValueTextMessage.EmbededDataSourceType = EmbededDataSourceType.Database;
			keyValueTextMessage.RunReportWizard = false;
			keyValueTextMessage.Parameters = string.Empty;
			// The from and where clauses travel as separate fields, which the query and pivot
			// requests never set.
			keyValueTextMessage.FromClauseString = fromClause;
			keyValueTextMessage.WhereClauseString = whereClause;

			SendMessage(application, keyValueTextMessage);
		}

		/// <summary>
		/// Opens a previously saved Excel workbook using the first instance
		/// of Excel running, or a new instance if none is running.
		/// </summary>
		/// <param name="pathToWorkbook"></param>
		/// <returns>The name of the Excel Workbook.</returns>
		public static string OpenExcelWorkbook(string pathToWorkbook)
		{
			string workbookName = string.Empty;
			Excel.Workbook workbook = null;
			Excel.Application application = null;
			
			try
			{
				workbook = OpenSavedExcelWorkbook(pathToWorkbook);

				/* Bring this application to front */
				workbookName = workbook.Name;

				// Taken from the workbook because OpenSavedExcelWorkbook has already released its
				// own application wrapper.
				application = workbook.Application;
				application.Visible = true;
				application.UserControl = true;
			}
			finally
			{
				if(workbook != null)
				{
					if (Marshal.IsComObject(workbook))
						Marshal.ReleaseComObject(workbook);
					workbook = null;
				}

				if(application != null)
				{
					if (Marshal.IsComObject(application))
						Marshal.ReleaseComObject(application);
					application = null;
				}

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}

			return workbookName;
		}

		/// <summary>
		/// Returns the names of the running non-.xla workbooks in the order the running object
		/// table lists them. Each workbook wrapper is released right after its name is read. The
		/// list is empty when no workbook is found.
		/// </summary>
		public static ArrayList GetRunningWorkbookNames()
		{
			ArrayList workbookNames = new ArrayList();
			ArrayList workbooks = GetRunningWorkbooksFromROT();
			foreach(Excel.Workbook workbook in workbooks)
			{
				workbookNames.Add(workbook.Name);
				if (Marshal.IsComObject(workbook))
					Marshal.ReleaseComObject(workbook);
				GC.Collect();
				GC.WaitForPendingFinalizers();
			}

			return workbookNames;
		}

		/// <summary>
		/// Exports into an already open workbook found by name. An unknown name throws
		/// ExcelException, and a cancelled wizard ends the call quietly through the
		/// AbortExportException catch. Other failures from SendMessage reach the caller. Both
		/// wrappers are released afterwards, and the running Excel stays open.
		/// </summary>
		public static void ExportQueryToRunningWorkbook(string workbookName,
			string connectionString, string sql, string userQueryFile, ExcelTableType excelTableType, ExcelReportDataType excelReportDataType,
			bool runReportWizard, string parameters)
		{
			Excel.Workbook workbook = null;
			Excel.Application application = null;
			try
			{
				workbook = GetRunningExcelWorkbook(workbookName);
				if(workbook != null)
				{
					application = workbook.Application;

					ExportQuery(application, connectionString, sql, userQueryFile, excelTableType, excelReportDataType,
						runReportWizard, parameters);
				}
				else
				{
					throw new ExcelException("Workbook '" + workbookName + "' is not a running workbook.");
				}
			}
			catch(AbortExportException)
			{
				// No intention to export ergo no export.
			}
			finally
			{
				if(application != null)
				{
					if (Marshal.IsComObject(application))
						Marshal.ReleaseComObject(application);
					application = null;
				}

				if(workbook != null)
				{
					if (Marshal.IsComObject(workbook))
						Marshal.ReleaseComObject(workbook);
					workbook = null;
				}
			}
		}

		/// <summary>
		/// Starts a fresh Excel instance with one blank workbook, exports into it and returns that
		/// workbook's name. On success the instance stays open for the user. If the wizard is
		/// cancelled or the export throws, the finally block quits Excel without prompts, and after
		/// a cancel the returned name is empty.
		/// </summary>
		public static string ExportQueryToNewWorkbook(string connectionString, string sql, string userQueryFile, 
			ExcelTableType excelTableType, ExcelReportDataType excelReportDataType, bool runReportWizard, string parameters)
		{
			Excel.Workbook workbook = null;
			Excel.Application application = null;
			string workbookName = string.Empty;
			bool releaseApplication = true;

			try
			{
				application = CreateNewExcelWorkbook();

				if(application != null)
				{
					ExportQuery(application, connectionString, sql, userQueryFile, excelTableType, excelReportDataType,
						runReportWizard, parameters);

					/* Return the name of the workbook */
					workbook = application.ActiveWorkbook;
					workbookName = workbook.Name;

					/* The calling process now needs this object active */
					releaseApplication = false;
				}
				else
				{
					throw new ExcelException("Unable to create an Excel Workbook.");
				}
			}
			catch(AbortExportException)
			{
				// No intention to export ergo no export.
			}
			finally
			{
				if(application != null)
				{
					// Still true after an abort or an exception, so the new instance is closed.
					// DisplayAlerts off keeps Quit from asking to save the unsaved workbook.
					if(releaseApplication)
					{
						application.DisplayAlerts = false;
						application.Quit();
					}

					if (Marshal.IsComObject(application))
						Marshal.ReleaseComObject(application);
					application = null;
				}

				if(workbook != null)
				{
					if (Marshal.IsComObject(workbook))
						Marshal.ReleaseComObject(workbook);
					workbook = null;
				}
			}

			return workbookName;
		}

		/// <summary>
		/// Like ExportQueryToRunningWorkbook but sends a ready-reports request. When no running
		/// workbook has the given name it does nothing and raises no error. The
		/// AbortExportException catch matches the other exports, although this request never asks
		/// for the wizard.
		/// </summary>
		public static void ExportQueryToReadyReports(string connectionString, string workbookName, string dsfString,
			string userQueryFile, ExcelReportDataType excelReportDataType, string fromClause, string whereClause)
		{
			Excel.Workbook workbook = null;
			Excel.Application application = null;
			try
			{
				workbook = GetRunningExcelWorkbook(workbookName);
				if(workbook != null)
				{
					application = workbook.Application;

					CreateReadyReportsQuery(connectionString, application, dsfString, userQueryFile, excelReportDataType,
						fromClause, whereClause);
					
					ExcelFunctions.SetForegroundWindow(application);
				}
			}
			catch(AbortExportException)
			{
				// No intention to export ergo no export.
			}
			finally
			{
				if(workbook != null)
				{
					if (Marshal.IsComObject(workbook))
						Marshal.ReleaseComObject(workbook);
					workbook = null;
				}

				if(application != null)
				{
					if (Marshal.IsComObject(application))
						Marshal.ReleaseComObject(application);
					application = null;
				}

				GC.Collect();
				GC.WaitForPendingFinalizers();
			}
		}

		/// <summary>
		/// Wraps a window handle and text so WindowsMessage.SendMessage can run as a thread's start
		/// method. The running flag is static, so Running reports whether any instance is inside
		/// ThreadFunction, not this particular one.
		/// </summary>
		public class SendMessageFunction
		{
			private IntPtr _messageHandler = IntPtr.Zero;
			private string _message = string.Empty;

			public SendMessageFunction(IntPtr messageHandler, string message)
			{
				_messageHandler = messageHandler;
				_message = message;
			}

			public void ThreadFunction()
			{
				try
				{
					// Set before the send and cleared in finally, so Running returns to false even
					// if the send throws.
					_running = true;
					WindowsMessage.SendMessage(_message, _messageHandler, IntPtr.Zero);
				}
				finally
				{
					_running = false;
				}
			}

			public static bool Running
			{
				get { return _running; }
			}

			private static bool _running = false;
		}

		/// <summary>
		/// Thrown from SendMessage when the report wizard is not confirmed; the public export
		/// methods catch it and return normally. The protected constructor supports serialization
		/// of the exception.
		/// </summary>
		[Serializable]
		public class AbortExportException : ApplicationException
		{
			public AbortExportException() : base(){}
			public AbortExportException(string message) : base(message){}
			public AbortExportException(string message, Exception innerException) : base(message, innerException){} 
			protected AbortExportException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		}

		public enum ExcelReportDataType
		{
			EmbededData,
			DataSourceLink
		}

		public enum EmbededDataSourceType
		{
			Database,
			XmlFile
		}

		/// <summary>
		/// Values start at 1. ExportQuery acts only on QueryTable and PivotTable, and ready reports
		/// go through ExportQueryToReadyReports instead.
		/// </summary>
		public enum ExcelTableType
		{
			QueryTable = 1,
			PivotTable = 2,
			Cube = 3,
			ReadyReports = 4
		}

		/// <summary>
		/// Casts the argument to an Excel application and reads its ActiveCell, releasing the
		/// returned range. A wrong type or a failed read is ignored, so the call never throws.
		/// </summary>
		public static void RegisterExcelInROT(object app)
		{
			Excel.Application application = null;
			Excel.Range nullCell = null;

			try
			{

				application = (Excel.Application)app;
				nullCell = application.ActiveCell;
			}
			catch
			{
			}
			finally
			{
				if(nullCell != null)
				{
					if (Marshal.IsComObject(nullCell))
						Marshal.ReleaseComObject(nullCell);
				}
			}
		}
	}
	
	/// <summary>
	/// RunInstaller(true) lets installer tools find this class and run its Install, Rollback and
	/// Uninstall steps.
	/// </summary>
	[RunInstaller(true)]
	public class BIExcelTools : Installer
	{
		public BIExcelTools()
		{
		}

		/// <summary>
		/// Registers the assembly for COM with SetCodeBase, which records the assembly's file
		/// location in the registration. A failed registration throws InstallException, but the
		/// catch-all below absorbs it along with any other error, so the install step continues.
		/// </summary>
		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);

			try
			{
				/* Automatically register this class as COM-Visible */
				RegistrationServices regAsm = new RegistrationServices();
				if (!regAsm.RegisterAssembly(GetType().Assembly, AssemblyRegistrationFlags.SetCodeBase))
				{
					throw new InstallException("Failed to register component for COM interop");
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Unregisters the assembly from COM after the base step; any error is absorbed by the
		/// catch-all.
		/// </summary>
		public override void Rollback(IDictionary savedState) 
		{
			base.Uninstall(savedState);

			try
			{
				RegistrationServices regAsm = new RegistrationServices();
				if (!regAsm.UnregisterAssembly(GetType().Assembly))
				{
					throw new InstallException("Failed to register component for COM interop");
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Works only when saved state is present. It starts a separate Excel instance, asks the
		/// add-in to run its uninstall command and waits for it, then quits that instance.
		/// Afterwards it unregisters the assembly and removes the add-in registry key.
		/// </summary>
		public override void Uninstall(IDictionary savedState) 
		{
			base.Uninstall(savedState);

			if(savedState != null)
			{
				try
				{
					object progId = "BIExcelTools.Connect";

					Excel.Application application = null;
					COMAddIns addins = null;
					COMAddIn addin = null;
					IMessageHandler messageHandler = null;

					try
					{
						application = new Excel.ApplicationClass();
						addins = application.COMAddIns;
						addin = addins.Item(ref progId);
						messageHandler = (IMessageHandler)addin.Object;

						if(messageHandler != null)
						{
							KeyValueTextMessage keyValueTextMessage = new KeyValueTextMessage();
							keyValueTextMessage.CommandType = CommandType.Uninstall;
							
							messageHandler.HandleMessage(keyValueTextMessage);

							// Polls every 500 ms with no time limit, so uninstall waits as long as
							// the add-in reports a command running.
							while(messageHandler.CommandRunning)
							{
								// Wait for uninstall to complete before stopping Excel (if running)
								Thread.Sleep(500);
							}
						}
					}
					catch
					{
						// Suppressed, addin does not exist
					}
					finally
					{
						// Quit runs before the wrappers are released, with alerts off so no dialog
						// can block the uninstall.
						if(application != null)
						{
							application.DisplayAlerts = false;
							application.Quit();
						}

						if(messageHandler != null)
						{
							if (Marshal.IsComObject(messageHandler))
								Marshal.ReleaseComObject(messageHandler);
							messageHandler = null;
						}

						if(addin != null)
						{
							if (Marshal.IsComObject(addin))
								Marshal.ReleaseComObject(addin);
							addin = null;
						}

						if(addins != null)
						{
							if (Marshal.IsComObject(addins))
								Marshal.ReleaseComObject(addins);
							addins = null;
						}

						if(application != null)
						{
							if (Marshal.IsComObject(application))
								Marshal.ReleaseComObject(application);
							application = null;
						}
					}

					// Reached even when the add-in was missing, since that failure is caught
					// above. If unregistering fails, the InstallException goes to the outer catch
					// and the registry key below is not removed.
					RegistrationServices regAsm = new RegistrationServices();
					if (!regAsm.UnregisterAssembly(GetType().Assembly))
					{
						throw new InstallException("Failed to unregister component for COM interop");
					}

					/* Remove the key that SolmeTra Excel AddIn, BIExcelTools.dll, uses */
					RegistrySettings.RemoveExcelAddInKey();
				}
				catch
				{
				}
			}
		}
	}

	/// <summary>
	/// Loads a saved query file together with the user preferences and data source definitions kept
	/// under an install directory, then builds its SQL. Load must succeed before BuildSql, which
	/// checks for each piece Load produces; the three properties expose those pieces.
	/// </summary>
	public class QueryFile
	{
		public QueryFile()
		{
			// The install directory is joined to configuration file names by plain concatenation,
			// so it must already end with whatever separator those names need.
			_installDirectory = RegistryHelper.GetBIInstallDirectory();
		}

		public QueryFile(string pathToInstallDirectory)
		{
			_installDirectory = pathToInstallDirectory;
		}

		/// <summary>
		/// Loads the QueryFile (.dsf)
		/// </summary>
		public void Load(string queryFile)
		{
			Load(queryFile, null);
		}

		/// <summary>
		/// Reads user preferences if their file exists, otherwise uses defaults. It then requires
		/// the data sources file and loads the query with the given helper, or with a
		/// QueryFileReportDataLoadHelper built from those files.
		/// ReportDataLoadFromXmlErrorException and other ApplicationException errors are rethrown
		/// as QueryFileException with the inner message appended.
		/// </summary>
		public void Load(string queryFile, IReportDataLoadHelper reportDataLoadHelper)
		{
			try
			{
				/* Load data using the user's preferences and DataSource definitions from
				 * File\Configuration\Tools. */
				string userPreferencesPath = _installDirectory + JalviVio.BEL.ConfigurationManager.Instance.UserPreferencesInfoFile;
				if(!File.Exists(userPreferencesPath))
				{
					_userPreferences = new UserPreferences();
				}
				else
				{
					UiInfoSerializer uiInfoSerializer = new UiInfoSerializer();
					_userPreferences = uiInfoSerializer.DeserializeUserPreferences(userPreferencesPath);
				}

				// Preferences and the report data set are assigned before the data sources file is
				// checked, so a failed Load can leave them replaced while _dataSourceInfo keeps
				// its earlier value.
				_reportDataSet = new ReportDataSet(_userPreferences);

				string dataSourceInfoPath = _installDirectory + JalviVio.BEL.ConfigurationManager.Instance.DatasourceInfoFile;
				if(!File.Exists(dataSourceInfoPath))
				{
					throw new QueryFileException("Could not locate the DataSources configuration file." + Environment.NewLine + 
						dataSourceInfoPath);
				}

				if(reportDataLoadHelper == null)
				{
					reportDataLoadHelper = new QueryFileReportDataLoadHelper(dataSourceInfoPath, _userPreferences);
				}

				_reportDataSet.LoadFromXml(queryFile, reportDataLoadHelper);

				// Read from the helper only after LoadFromXml has used it.
				_dataSourceInfo = reportDataLoadHelper.DataSourceInfo;
			}
			catch(ReportDataLoadFromXmlErrorException err)
			{
				throw new QueryFileException("Error occurred loading Query File.  The query will not be loaded." + Environment.NewLine + 
					err.Message);
			}
			catch(ApplicationException err)
			{
				throw new QueryFileException("Error occurred loading Query File.  The query will not be loaded." + Environment.NewLine + 
					err.Message);
			}
		}

		/// <summary>
		/// Builds the SQL for the current query.
		/// </summary>
		/// <returns></returns>
		/// <exception cref="QueryFileException">Raised when the failing to build SQL statement.</exception>
		public string BuildSql()
		{
			ISqlBuilderBase sqlBuilder = null;
			string sql = string.Empty;

			// Each missing piece that Load normally fills gets its own message, so a caller can
			// tell which step did not happen.
			if(_dataSourceInfo == null)
			{
				throw new QueryFileException("No Data Source definition available.");
			}

			if(_userPreferences == null)
			{
				throw new QueryFileException("No SolmeTra User Preferences available.");
			}

			if(_reportDataSet == null)
			{
				throw new QueryFileException("No Query File available.");
			}

			sqlBuilder = SqlBuilderFactory.GetSqlBuilder(_dataSourceInfo);
			sqlBuilder.DisplayErrors = false;
			// The row limit is applied for every provider except Excel workbooks and Access; those
			// keep whatever MaxRows the builder starts with.
			if(_dataSourceInfo.Provider != DataSourceProvider.ExcelWorkbook && _dataSourceInfo.Provider != DataSourceProvider.Access)
			{
				sqlBuilder.MaxRows = _userPreferences.MaxNumberOfRows;
			}
			sqlBuilder.UseANSI89 = _userPreferences.UseANSI89;
			
			sql = sqlBuilder.BuildSQL(_reportDataSet, _dataSourceInfo);

			// An empty result is returned as is; only non-empty text that is not a SELECT is
			// rejected.
			if(sql.Length != 0 && !SqlUtility.IsSelectStatement(sql))
			{
				throw new QueryFileException("Invalid SQL statement, only a SELECT statement can be used.");
			}

			return sql;
		}

		/// <summary>
		/// A wrapper function for the FileOpen dialog box.
		/// </summary>
		/// <param name="openFileDialog"></param>
		/// <returns></returns>
		public static string BrowseForFile(OpenFileDialog openFileDialog)
		{
			// Sets the dialog's filter and title, shows it modally, and returns the chosen path,
			// or an empty string on cancel. Filter strings alternate description and pattern
			// separated by '|', so the ReportFileExtension value inserted as {1} must itself
			// supply a description|pattern pair.
			string path = string.Empty;

			string drfCaption = string.Format(CultureInfo.InvariantCulture,
				"All {0} Query Files (*.drf, *.dsf)|*.drf;*.dsf|{1}|SolmeTra 1.0 Query Files (*.drf)|*.drf",
				JalviVio.BEL.ConfigurationManager.Instance.ApplicationTitle,
				JalviVio.BEL.ConfigurationManager.Instance.ReportFileExtension);

			openFileDialog.Filter = drfCaption;
			openFileDialog.Title = string.Format(CultureInfo.InvariantCulture,
				"Open a {0} Query", JalviVio.BEL.ConfigurationManager.Instance.ApplicationTitle);

			DialogResult dialogResult = openFileDialog.ShowDialog();

			if (dialogResult == DialogResult.OK)
			{
				path = openFileDialog.FileName;
			}

			return path;

		}

		public DataSourceInfo DataSourceInfo
		{
			get { return _dataSourceInfo; }
		}

		public ReportDataSet ReportDataSet
		{
			get { return _reportDataSet; }
		}

		public UserPreferences UserPreferences
		{
			get { return _userPreferences; }
		}

		private DataSourceInfo _dataSourceInfo;
		private ReportDataSet _reportDataSet;
		private UserPreferences _userPreferences;
		private string _installDirectory = string.Empty;
	}

	/// <summary>
	/// Load helper that QueryFile.Load uses when no other helper is given; it reads data source
	/// definitions from the given file and uses the preferences' connection timeout.
	/// </summary>
	public class QueryFileReportDataLoadHelper : GenericReportDataLoadHelper
	{
		public QueryFileReportDataLoadHelper(string pathToDataSourceInfo, UserPreferences userPreferences)
		{
			_pathToDataSourceInfo = pathToDataSourceInfo;
			_userPreferences = userPreferences;
		}

		/// <summary>
		/// Builds the data sources collection for the requested provider, then delegates to the
		/// base. If the resulting DataSourceInfo has no database description, it loads tables and
		/// views through Schema. A SchemaErrorException becomes
		/// ReportDataLoadFromXmlErrorException, which QueryFile.Load turns into a
		/// QueryFileException.
		/// </summary>
		public override void SetDataSourceInfo(DataSourceProvider dataSourceProvider, string dataSourceName, string serverName, string databaseName)
		{
			_dataSources = new JalviVio.BEL.DataSourcesCollection(_pathToDataSourceInfo, dataSourceProvider.ToString(), _userPreferences.ConnectionTimeOut);
			base.SetDataSourceInfo (dataSourceProvider, dataSourceName, serverName, databaseName);
			if(DataSourceInfo.Database == null)
			{
				try
				{
					_schema = new Schema(_dataSourceInfo, null, _userPreferences);
					_dataSourceInfo.Database = _schema.GetTablesAndViews();
				}
				catch(SchemaErrorException err)
				{
					throw new ReportDataLoadFromXmlErrorException(err.Message);
				}
			}
		}

		private UserPreferences _userPreferences = null;
		private string _pathToDataSourceInfo = string.Empty;
	}

	/// <summary>
	/// Immutable name and value pair. Both fields default to empty strings, but the constructor
	/// stores its arguments as given.
	/// </summary>
	public class QueryTableParameter
	{
		public QueryTableParameter(string name, string pvalue)
		{
			_name = name;
			_value = pvalue;
		}

		public string Name
		{
			get { return _name; }
		}

		public string Value
		{
			get { return _value; }
		}

		private string _name = string.Empty;
		private string _value = string.Empty;
	}

	/// <summary>
	/// Holds QueryTableParameter items in an ArrayList and converts between a DataTable, a
	/// flattened "name,value;name,value" string and that list. Each Set call replaces the whole
	/// list.
	/// </summary>
	public class QueryTableParameters
	{
		public QueryTableParameters() 
		{
			_parameters = new ArrayList();
		}

		public void Set(DataTable dataTable) 
		{	
			_parameters.Clear();
			foreach(DataRow row in dataTable.Rows)
			{
				// Columns are found by the integer value of the ParameterDataTableColumns members,
				// not by column name, so the table's column order must match that enum. ToString
				// turns DBNull into an empty string.
				string name = row[Convert.ToInt32(ParameterDataTableColumns.ParameterName, CultureInfo.InvariantCulture)].ToString();
				string pvalue = row[Convert.ToInt32(ParameterDataTableColumns.ParameterValue, CultureInfo.InvariantCulture)].ToString();
				QueryTableParameter param = new QueryTableParameter(name, pvalue);
				_parameters.Add(param);
			}
		}

		/// <summary>
		/// Splits on ';' into pairs and each pair on ','. Empty segments are skipped, so "a,1;;b,2"
		/// yields a→1 and b→2. Each non-empty segment must contain a comma, and any third part, as
		/// in "a,1,2", is dropped.
		/// </summary>
		public void Set(string flattenedPairs)
		{
			_parameters.Clear();
			string[] queryTableParameters = flattenedPairs.Split(';');
			foreach(string tablePairs in queryTableParameters)
			{
				if(tablePairs.Length != 0)
				{
					string[] pair = tablePairs.Split(',');
					string name = pair[0];
					string pvalue = pair[1];

					QueryTableParameter queryTableParameter = new QueryTableParameter(name, pvalue);
					_parameters.Add(queryTableParameter);
				}
			}
		}

		/// <summary>
		/// Writes "name,value;" for each parameter and removes the final ';', so a→1 and b→2 give
		/// "a,1;b,2", and an empty list gives "". Set(string) reads this back only when names and
		/// values contain no ',' or ';'.
		/// </summary>
		public string FlattenToString()
		{
			string flattened = string.Empty;
			foreach(QueryTableParameter queryTableParameter in _parameters) 
			{
				flattened += queryTableParameter.Name;
				flattened += ",";
				flattened += queryTableParameter.Value;
				flattened += ";";
			}

			if(flattened.Length != 0)
			{
				flattened = flattened.Remove(flattened.Length - 1, 1);
			}

			return flattened;
		}

		/// <summary>
		/// Returns the live list, so changes made through it alter what FlattenToString produces.
		/// </summary>
		public ArrayList Parameters
		{
			get { return _parameters; }
		}

		private ArrayList _parameters = null;
	}
}
