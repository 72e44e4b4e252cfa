/*
 * Marked with RunInstaller so setup tools run it. On uninstall it deletes LicenseKey.txt from the
 * InstallPath parameter, ignoring any error, then calls the base uninstall only when saved state
 * is present.
 */
using System;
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
		#region Override Methods

		public override void Uninstall(IDictionary savedState)
		{
			try
			{
				string strTargetDir = Context.Parameters["InstallPath"];
				// Plain concatenation, so InstallPath must already end with a directory separator.
				string strLicenseKeyFile = strTargetDir + "LicenseKey.txt";
				if (File.Exists(strLicenseKeyFile))
				{
					File.Delete(strLicenseKeyFile);
				}
			}
			catch(Exception)
			{
				// just ignore any uninstall exceptions
			}
			if (savedState != null)
			{
				base.Uninstall(savedState);
			}
		}

		#endregion
	}
}
