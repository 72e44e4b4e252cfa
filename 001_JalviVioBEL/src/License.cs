using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace JalviVio.BEL
{
	public sealed class License
	{
        // Summary:
        //  Forcing the default constructor to be 'private'. Static memebers and methods are
        //  only to be accessed.
        private License()
		{
        }

        // Summary:
        //  Common function and location for showing an error. Can be modified to pop up
        //  a MsgBox instead of a Win32 MessageBox.
        private static void DisplayLicenseError( string message )
        {
            Win32MessageBox.Show( message, "SolmeTra License Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
        }

        // Comments:
        //  This method only checks the validity of the stored key
        //  If anything goes wrong, it returns false.
        //  Kind of double check, because the installation wizard already checks for
        //  the stored key's validity.
        public static bool ValidateLicenseKeyFile(string installDirectory)
        {
			bool isValid = false;
			string licenseKey = string.Empty;

			// installDirectory is joined as it is, so it must end with a path separator unless
			// LicenseKeyFile starts with one.
			string fileName = installDirectory + ConfigurationManager.Instance.LicenseKeyFile;
			if (System.IO.File.Exists(fileName))
			{
				try 
				{
					System.IO.StreamReader sr = System.IO.File.OpenText(fileName);
					// Only the first line of the file is used.
					licenseKey = sr.ReadLine();
					sr.Close();
				}
				catch (System.SystemException e)
				{
					string msg = "Could not read stored License Key, please re-enter license information. Error: " + e.Message;
                    // After a read error the key stays empty, so the method goes on to return
                    // false.
                    DisplayLicenseError(msg);
                }
				if (licenseKey != null && licenseKey.Length != 0)
				{
					string decryptedLicenseKey = string.Empty;
					LicenseKey key = new LicenseKey();

					try
					{
						decryptedLicenseKey = Encryption.DecryptString(licenseKey);
						// The key is checked against the identity of the current machine and user,
						// taken when LicenseKey is constructed.
						if (key.Validate(decryptedLicenseKey))
						{
							isValid = true;
						}
					}
					catch (System.Exception)
					{
						// Validation failed.
					}
				}
			}
			
			return isValid;
		}

		#region Numbers of days a user has left with his trial version.

        private static int trialLimit = 30;
        
		public static int TrialLimit
		{ get { return trialLimit; } }

		public static int GetDaysLeftInTrial()
		{
			int daysLeft = TrialLimit;

			try 
			{
				RegistryKey DSS;
						
				object objectvalue = null;
				string daysLeftInTrial = "";
				string daysLeftInTrialDecrypted;
				long dfFileTime ;

				bool newUser = true;
				Int32 diffDays = -1;

				// Write access is requested here. If it is refused, the exception reaches the
				// catch below and the trial reports 0 days left.
				RegistryKey SOFTWARE = Registry.LocalMachine.OpenSubKey ( "SOFTWARE", true); 
				if ( SOFTWARE != null ) 
				{
					DSS = SOFTWARE.OpenSubKey( "DSS" );
					if ( DSS != null )
					{
						// The default (unnamed) value of the DSS key holds the encrypted start
						// time, and its presence marks a returning user.
						objectvalue = DSS.GetValue( null );	
						if( objectvalue != null)
						{
							newUser = false;
						}
					}
				}
				
				if(newUser)
				{
					//Storing current file time.
					DateTime dtCurrentDate = DateTime.Now;
					// The start time is stored as FILETIME ticks in decimal text, then encrypted.
					dfFileTime = dtCurrentDate.ToFileTime() ;
					daysLeftInTrialDecrypted	= Convert.ToString( dfFileTime, 10 ) ;
					daysLeftInTrial				= Encryption.EncryptString( daysLeftInTrialDecrypted ) ;

					objectvalue = daysLeftInTrial;				

					// Stores the 64 bit integer representing the File date time in the 'DSS' Key
					SOFTWARE		= Registry.LocalMachine.OpenSubKey( "SOFTWARE", true) ;
					DSS				= SOFTWARE.CreateSubKey( "DSS" ) ;
					DSS.SetValue(null, objectvalue );					
				}
				else
				{
					DateTime currentTime	= DateTime.Now;
					daysLeftInTrial			= objectvalue.ToString();
					daysLeftInTrialDecrypted= Encryption.DecryptString( daysLeftInTrial );
					dfFileTime				= Convert.ToInt64(  daysLeftInTrialDecrypted, System.Globalization.CultureInfo.InvariantCulture );

					DateTime dateTrial	= DateTime.FromFileTime( dfFileTime );				

					//See if the license period has expired.
					if(currentTime.Year == dateTrial.Year )
					{

						diffDays = currentTime.DayOfYear - dateTrial.DayOfYear;
					}
					else if(currentTime.Year > dateTrial.Year)
					{
						int nYearDaysCount = 365; 
						if ( DateTime.IsLeapYear( dateTrial.Year ) )
						{
							nYearDaysCount++;
						}

						// This counts across one year boundary. Example: a start on day 354 of a
						// 365-day year, with now day 5 of the next year, gives 365 - 354 + 5 = 16.
						diffDays = nYearDaysCount - dateTrial.DayOfYear + currentTime.DayOfYear;
					}

					// Keeping the remaining valid days count as a constant, in case Client system--
					// date is changed the user cannot extend the trial license period.
					if(diffDays > trialLimit || diffDays < 0)
					{
						// This is also reached when the current year is earlier than the stored
						// one, since diffDays then stays -1.
						daysLeft = 0;
					}
					else
					{
						// Example: 12 days in gives 30 - 12 = 18 days left.
						daysLeft = trialLimit - diffDays;
					}
				}
				DSS	= null ;
							
			} 
			catch ( Exception ) 
			{
				// Any failure, including a stored value that will not decrypt or parse, ends the
				// trial.
				daysLeft = 0;
			}

			return daysLeft;
		}

		#endregion Numbers of days a user has left with his trial version.
	}
}
