using System;
using System.Globalization;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
namespace JalviVio.DataNavigator
{
    /// <summary>
    /// Entry point only; the private constructor keeps it from being instantiated.
    /// </summary>
    public sealed class DataNavigatorExecutable
    {
        private DataNavigatorExecutable()
        {
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [STAThread]
        private static void Main(string[] args)
        {
            bool applicationProcessAlreadyRunning = false;

            foreach (var process in Process.GetProcesses(Environment.MachineName))
            {
                try
                {
                    // MainModule throws Win32Exception for processes this one cannot inspect,
                    // which the catch skips. The current process is excluded so the running copy
                    // never matches itself.
                    if (process != null && !process.HasExited && process.MainModule != null &&
                        process.MainModule.FileName.ToLower(CultureInfo.InvariantCulture).EndsWith(@"\solmetra.exe")
                        && process.Id != Process.GetCurrentProcess().Id)
                    {
                        // If the other copy has no main window the handle is zero and nothing is
                        // raised, but this copy still exits.
                        SetForegroundWindow(process.MainWindowHandle);
                        applicationProcessAlreadyRunning = true;
                        break;
                    }
                }
                catch (Win32Exception)
                {
                    //Some processes are not on the local machine so you cannot access details about them
                    //For example when you try to identify the owner of the process
                }
            }

            // When another copy was found, Main returns without opening any window.
            if (!applicationProcessAlreadyRunning)
            {
                // The limited edition always shows the reminder first and skips the licence check.
                if (ConfigurationManager.Instance.Ltd)
                {
                    //This is the regular windows app!
                    Nag TrialVersionNag = new Nag();
                    // Modal, so the main form opens only after the reminder is closed.
                    TrialVersionNag.ShowDialog();
                    Application.Run(new DataNavigatorUserInterface());
                }
                else
                {
                    splashScreen SplashScreen = new splashScreen();
                    // A valid key file in the startup folder opens the tool whatever the
                    // arguments.
                    if (License.ValidateLicenseKeyFile(Application.StartupPath))
                    {
                        Application.Run(new DataNavigatorUserInterface());
                    }
                    else
                    {
                        // Only the first argument is read, and the comparison is exact and
                        // case-sensitive. A trial that has run out shows the notice even when
                        // started from Excel.
                        if (args.Length > 0)
                        {
                            //This will be run if args[0]==startedfromexcel, which happens if the Excel add in successfully
                            //starts the end user interface. This provides the basis for the trial of said add in.
                            if (args[0] == "startedfromexcel" && License.GetDaysLeftInTrial() > 0)
                            {
                                Application.Run(new DataNavigatorUserInterface());
                            }
                            else
                            {
                                Application.Run(new TrialNotification());
                            }
                        }
                        else
                        {
                            Application.Run(new TrialNotification());
                        }
                    }
                }
            }
        }
    }
}
