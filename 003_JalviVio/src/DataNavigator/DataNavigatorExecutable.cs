/*
 * Launches the application as a single instance. It scans running processes for another one whose
 * executable path ends in solmetra.exe, and if it finds one it brings that window to the front and
 * returns without opening anything. Otherwise it picks the form to run from the configuration's
 * Ltd flag, the serial number check, a "startedfromexcel" first argument and the trial days left.
 * When that form closes, or an exception leaves it, the finally block closes preserved ADO
 * connections and kills windowless Excel processes.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Globalization;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigator
{
	/// <summary>
	/// Main class for launching Data Navigator
	/// </summary>
	public sealed class DataNavigatorExecutable
	{
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);

		private DataNavigatorExecutable()
		{
		}

		[STAThread]
		static void Main(string[] args)
		{
			bool exeInUse = false;
			bool startedFromExcel = false;
            // Scans every process for another solmetra.exe so only one copy runs.
            Process[] rtaProcessList = Process.GetProcesses(Environment.MachineName);
            foreach (Process p in rtaProcessList)
            {
                try
                {
                    // Reading MainModule can throw Win32Exception for processes this one may not
                    // inspect; the catch below skips those. The id check stops the current process
                    // from matching itself.
                    if (p != null && !p.HasExited && p.MainModule != null &&
                        p.MainModule.FileName.ToLower(CultureInfo.InvariantCulture)
                        .EndsWith("\\solmetra.exe") &&
                        p.Id != Process.GetCurrentProcess().Id)
                    {
                        SetForegroundWindow(p.MainWindowHandle);
                        exeInUse = true;
                        break;
                    }
                }
                catch (Win32Exception){} // access denied
            }
            if (!exeInUse)
            {
				try
				{
					if (JalviVio.BEL.ConfigurationManager.Instance.Ltd)
					{
						Nag nag = new Nag();
						nag.ShowDialog();
						Application.Run(new DataNavigatorUserInterface(null, args));
					}
					else
					{
						// The match is exact and case-sensitive, and the flag only affects the
						// non-Ltd path: it skips the splash screen and allows the trial fallback
						// below.
						if (args.Length > 0 && args[0] == "startedfromexcel")
						{
							startedFromExcel = true;
						}
						if (JalviVio.BEL.SerialNumber.Validate())
						{
							if (!startedFromExcel)
							{
								DataNavigatorUserInterface.SplashScreen.Show();
							}
							Application.Run(new DataNavigatorUserInterface(null, args));
						}
						else
						{
							// With no valid serial, a launch from Excel still opens the main form
							// while more than zero trial days remain; otherwise only the trial
							// notification form runs.
							if (startedFromExcel && JalviVio.BEL.License.GetDaysLeftInTrial() > 0)
							{
								// show solmetra
								Application.Run(new DataNavigatorUserInterface(null, args));
							}
							else
							{
								Application.Run(
									new TrialNotification(
									args));
							}
						}
					}
				}
				finally
				{
					JalviVio.BEL.AdoUtility.ClosePreservedConnections();
					// Close Excel processes that have no main window.
					Process[] excelProcess = Process.GetProcessesByName("Excel");
					if (excelProcess.Length > 0)
					{
						foreach (Process p in excelProcess)
						{
							// Every Excel process whose MainWindowHandle is zero is killed,
							// whether or not this program started it.
							if (p.MainWindowHandle == System.IntPtr.Zero)
							{
								p.Kill();
							}
						}
					}
				}
			}
		}
	}
}
