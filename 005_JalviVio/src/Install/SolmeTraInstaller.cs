/*
 * Installer run at uninstall that deletes LicenseKey.txt from the folder given by the InstallPath
 * context parameter, ignoring any error, before handing over to the base uninstall.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace JalviVio.Install
{
    [RunInstaller(true)]
    public class SolmeTraInstaller : Installer
    {
        public SolmeTraInstaller()
        {
        }

        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                //This will happen before it gets to the part inwhich .Net handles the uninstall.
                var InstallPath = Context.Parameters["InstallPath"];
                // Plain concatenation, so InstallPath must end with a separator, e.g. "C:\App\"
                // gives "C:\App\LicenseKey.txt".
                var KeyPath = InstallPath + "LicenseKey.txt";
                if (File.Exists(KeyPath))
                {
                    File.Delete(KeyPath);
                }
            }
            catch
            {
            }
            // The base uninstall runs only when saved state was passed in.
            if (savedState != null)
                base.Uninstall(savedState);
        }
    }
}
