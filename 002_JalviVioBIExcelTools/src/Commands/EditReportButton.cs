/*
 * Brings the external SolmeTra application to the front, or starts it, and asks it to edit the
 * report behind the active cell. Running processes are scanned for an executable path ending in
 * solmetra.exe. If none is found, the program is launched from the install directory behind a
 * splash screen. The caller then waits until the program has a main window. A query table or pivot
 * table under the active cell supplies the report file name, if its name ends in .dsf or .drf.
 * That name goes into a KeyValueTextMessage sent to the window. The Excel cursor shows busy
 * throughout and is reset in the finally block.
 */
using System;
using Excel=Microsoft.Office.Interop.Excel;
using System.Diagnostics;
using System.Threading;
using JalviVio.BEL;
using JalviVio.BEL.Forms;
using JalviVio.BIExcelTools.Messages;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Globalization;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Summary description for EditReportButton.
	/// </summary>
	public class EditReportButton:ICommand
	{
		#region Private Variables
		private Excel.Application _application=null;
		#endregion

		#region Constructors

		public EditReportButton(object application)
		{
			_application=(Excel.Application) application;
		}
		#endregion

		#region Public Methods
		public void Execute()
		{
			try
			{
				bool solmeTraRunning=false;
				Process instance=null;
				_application.Cursor=Excel.XlMousePointer.xlWait;

				// The path is lowercased before comparing. For example, "C:\Apps\SolmeTra.EXE"
				// becomes "c:\apps\solmetra.exe" and matches; "mysolmetra.exe" does not, because
				// of the leading backslash in the suffix.
				foreach (Process process in Process.GetProcesses(Environment.MachineName))
				{
					try
					{
						if(process != null && !process.HasExited)
						{
							if(process.MainModule != null)
							{
								if(process.MainModule.FileName.ToLower(CultureInfo.InvariantCulture).EndsWith("\\solmetra.exe"))
								{
									Win32ApiHelper.SetForegroundWindow(process.MainWindowHandle);
									instance=process;
									solmeTraRunning=true;
									break;
								}
							}
						}
					}
					catch(Win32Exception)
					{
					}
				}

				if(!solmeTraRunning)
				{
					SplashScreen splashScreen=new SplashScreen();
					try
					{
						splashScreen.Show();
						instance=new Process();
						instance.StartInfo.FileName=string.Format(CultureInfo.InvariantCulture,@"{0}solmetra.exe",RegistryHelper.GetBIInstallDirectory());
						instance.StartInfo.Arguments="startedfromexcel";
						instance.Start();

						// Busy loop: Sleep(0) only yields the time slice. Refresh is needed
						// because MainWindowHandle is cached on the Process object. The loop also
						// ends if the process exits first.
						while(!instance.HasExited && instance.MainWindowHandle == IntPtr.Zero)
						{
							Thread.Sleep(0);
							instance.Refresh();
						}
					}
					finally
					{
						splashScreen.Close();
					}
				}

				Excel.Range activeCell=_application.ActiveCell;
				Excel.QueryTable queryTable=null;
				Excel.PivotTable pivotTable=null;

				if(activeCell != null)
				{
					try
					{
						queryTable=activeCell.QueryTable;
					}
					catch(COMException)
					{
					}

					try
					{
						pivotTable=activeCell.PivotTable;
					}
					catch(COMException)
					{
					}
				}

				KeyValueTextMessage keyValueTextMessage=new KeyValueTextMessage();
				
				// A query table takes precedence over a pivot table. The message is an EditReport
				// command in every branch, and UserQueryFile stays unset unless a matching name is
				// found.
				if(queryTable != null)
				{
					// The suffix test is case-sensitive, unlike the executable path test above.
					if(queryTable.Name != null && queryTable.Name.Length > 0 && (queryTable.Name.EndsWith(".dsf") || queryTable.Name.EndsWith(".drf")))
					{
						keyValueTextMessage.UserQueryFile=TableNameBuilder.GetFileName(queryTable.Name);
					}
					
					keyValueTextMessage.CommandType=CommandType.EditReport;
				}
				else if(pivotTable != null)
				{
					if(pivotTable.Name != null && pivotTable.Name.Length > 0 && (pivotTable.Name.EndsWith(".dsf") || pivotTable.Name.EndsWith(".drf")))
					{
						keyValueTextMessage.UserQueryFile=TableNameBuilder.GetFileName(pivotTable.Name);
					}
					
					keyValueTextMessage.CommandType=CommandType.EditReport;
				}
				else
				{
					keyValueTextMessage.CommandType=CommandType.EditReport;
				}

				// Restores a minimised window before the message is sent, so the user sees the
				// report editor.
				Win32ApiHelper.ShowWindow(instance.MainWindowHandle, Convert.ToInt32(Win32ApiHelper.ShowWindowConstants.SW_RESTORE,CultureInfo.InvariantCulture));
				WindowsMessage.SendMessage((string)keyValueTextMessage.Message, instance.MainWindowHandle, IntPtr.Zero);
			}
			catch(COMException ex)
			{
				Errors.DisplayException(ex);
			}
			catch (Exception ex)
			{
				Errors.DisplayException(ex);
				throw ex;
			}
			finally
			{
				_application.Cursor=Excel.XlMousePointer.xlDefault;
			}
		}
		#endregion
	}
}
