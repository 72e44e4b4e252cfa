using System;
using Microsoft.Win32;

namespace JalviVio.BEL
{
	/// <summary> SerialNumber class, to check for the validity of the
	/// serial provided by the user.</summary>
	public sealed class SerialNumber
	{
		/// <summary>
		/// Each of the four serial parts must be a multiple of its key, taken in order.
		/// </summary>
		const int key1 = 3;
		const int key2 = 5;
		const int key3 = 7;
		const int key4 = 11;

		// Summary:
		//	Parse a Hexadecimal String and convert it to an integer value.
		public static int Parse( string hexString )
		{
			// Up to eight hex digits are read as a 32-bit pattern, so FFFFFFFF gives -1. Longer
			// input throws OverflowException.
			int ret = Convert.ToInt32( hexString, 16 );

			return ret;
		}

		// Summary:
		//	Saves the four serial numbers in encrypted format as four different
		//	registry values.
		//	Registry Values: HK_LOCAL_MACHINE\SOFTWARE\JalviVio\S1, S2, S3, S4
		public static void Save( int s1, int s2, int s3, int s4 )
		{
			try
			{
				RegistryKey SOFTWARE = Registry.LocalMachine.OpenSubKey( "SOFTWARE", true);
				if ( SOFTWARE != null ) 
				{
					// If SOFTWARE\JalviVio is missing, nothing is written and no exception is
					// raised.
					RegistryKey BI_KEY = SOFTWARE.OpenSubKey( "JalviVio", true );
					if ( BI_KEY != null )
					{
						string sk1 = Encryption.EncryptString( s1.ToString() );
						string sk2 = Encryption.EncryptString( s2.ToString() );
						string sk3 = Encryption.EncryptString( s3.ToString() );
						string sk4 = Encryption.EncryptString( s4.ToString() );
						
						object o1 = sk1;
						object o2 = sk2;
						object o3 = sk3;
						object o4 = sk4;
						// Saves the values under the 'JalviVio' key
						BI_KEY.SetValue("S1", o1 );
						BI_KEY.SetValue("S2", o2 );
						BI_KEY.SetValue("S3", o3 );
						BI_KEY.SetValue("S4", o4 );
					}
				}
			}
			catch( Exception )
			{
				// Every failure, including refused registry access, ends up as this one message.
				throw new ApplicationException( "An exception occurred while trying to store your serial number.");
			}
		}

		// Summary:
		//	Validates the serial information, based on the registry information about
		//	the serial numbers.
		public static bool Validate()
		{
			bool bRetVal = false;
			try
			{
				RegistryKey SOFTWARE = Registry.LocalMachine.OpenSubKey( "SOFTWARE");
				int i1, i2, i3, i4;
				if ( SOFTWARE != null ) 
				{
					RegistryKey BI_KEY =  SOFTWARE.OpenSubKey( "JalviVio" );
					if ( BI_KEY != null )
					{
						object o1 = BI_KEY.GetValue("S1");
						object o2 = BI_KEY.GetValue("S2");
						object o3 = BI_KEY.GetValue("S3");
						object o4 = BI_KEY.GetValue("S4");

						// A missing value leaves its object null and throws here. The catch below
						// then makes the result false.
						string sk1 = Encryption.DecryptString( o1.ToString() );
						string sk2 = Encryption.DecryptString( o2.ToString() );
						string sk3 = Encryption.DecryptString( o3.ToString() );
						string sk4 = Encryption.DecryptString( o4.ToString() );
						
						i1 = Convert.ToInt32(sk1 ,10);
						i2 = Convert.ToInt32(sk2 ,10);
						i3 = Convert.ToInt32(sk3 ,10);
						i4 = Convert.ToInt32(sk4 ,10);
						
						// Validate the serial numbers gained from registry
						bRetVal = Validate(i1 ,i2 ,i3 ,i4 );
					}
				}
			}
			catch(Exception)
			{
				
			}
			return bRetVal;
		}

		// Summary:
		//	Defaut implementation of the Validate function, that returns whether 
		//	the serial numbers is validated or not.
		public static bool Validate( int s1, int s2, int s3, int s4 )
		{
			bool bRetVal = false;

			// Example: 9, 10, 14 and 22 pass. 0 and negative multiples pass as well, since -9 % 3
			// == 0.
			if ( s1 % key1 == 0 && s2 % key2 == 0 && s3 % key3 == 0 && s4 % key4 == 0 )
			{
				bRetVal = true;
			}
			return bRetVal;
		}
	}
}
