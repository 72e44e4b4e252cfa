using System;
using Microsoft.Win32;

namespace JalviVio.BEL
{
	/// Summary:
	///		Wraps  all the Registery Key operations. To  be implemented over a Settings class
	///		as these keys form major configuration of the product.
    public sealed class RegistryHelper
	{
		#region Constants

		// Software Key stuff
		private const string SoftwareKey = "SOFTWARE";

		// Key from which installation directory information is to be fetched
		private const string JalviVioKey = "JalviVio";

		private const string PathKey = "Path";

		private const string SettingsKey = "Settings";

        private const string PreserveConnectionKey = "PreserveConnection";

		#endregion Constants

		private RegistryHelper()
		{
		}

		// Summary:
		//	Fetches the installed directory registry value from Registry. The directory is picked up
		//	under Path key of BI_KEY
		public static string GetBIInstallDirectory()
		{
			// Empty when either key is missing. It can still be null when the Path value is
			// absent, and a non-string value makes the cast throw.
			string strInstallDirectory = String.Empty;

			RegistryKey rkeySoftware = Registry.LocalMachine.OpenSubKey( SoftwareKey );
			if ( rkeySoftware != null )
			{
				RegistryKey rkeyBI = rkeySoftware.OpenSubKey( JalviVioKey );
				if ( rkeyBI != null )
				{
					// This key contains the Installed Directory information.
					strInstallDirectory = (string) rkeyBI.GetValue( PathKey );
				}
			}
			return strInstallDirectory;
		}

        // Summary:
        //  Fetches the Registry Value from the Key Settings under JalviVio root key.
        //  No exception is being raised because this method is not really critical; if the
        //  key is missing a boolean 'false' value is returned.
        public static bool GetPreserveConnection()
        {
            bool preserveConnection = false;
            RegistryKey rkeySoftware = Registry.LocalMachine.OpenSubKey( SoftwareKey );
            if ( rkeySoftware != null )
			{
				RegistryKey rkeyBI = rkeySoftware.OpenSubKey( JalviVioKey );
				if ( rkeyBI != null )
				{
                    RegistryKey rkeySettings = rkeyBI.OpenSubKey( SettingsKey );
                    if (rkeySettings != null)
                    {
                        // A missing value gives null, and Convert.ToBoolean(null) is false. A
                        // DWORD counts as true when it is non-zero. Text other than True or False
                        // throws FormatException, which is not caught.
                        preserveConnection = Convert.ToBoolean(rkeySettings.GetValue(PreserveConnectionKey), System.Globalization.CultureInfo.InvariantCulture);
                    }
				}
            }
            
            return preserveConnection;
        }
	}
}
