/*
 * Captures the current user, domain, machine name and first network adapter MAC address at
 * construction, and builds or checks license key strings against them. Build joins those values
 * with an order number and version as semicolon-separated KEY=value pairs; Validate splits such a
 * string back into fields and counts how many of the four identity values equal the ones captured
 * here.
 */
using System;
using System.Management;

namespace JalviVio.BEL
{
	public class LicenseKey
	{
        #region Variables

        string _strMachineName = "";
		string _strDomainName = "";
		string _strUserName = "";
		string _macAddress = "";

        // Per v5.2 feedback
        public static string VOID_ORDER = "-12345";       

		#endregion Variables

		#region Params (Section to change the Key params if ever reequired)
		private const string USER_NAME = "UN";
        private const string DOMAIN_NAME = "DN";
        private const string MACHINE_NAME = "MN";
        private const string MAC_ADDRESS = "MA";
        private const string ORDER_NUMBER = "ON";
		private const string VERSION = "V";
		private const string VERSION_1 = "1.0";
		private const string CURRENT_VERSION = "1.0";

		#endregion Params
		public LicenseKey()
		{
			#region V3 Hash key generation
			_strMachineName = System.Environment.MachineName;
			_strDomainName = System.Environment.UserDomainName;
			_strUserName = System.Environment.UserName;

			try
			{
                // GetMacAddress throws ApplicationException on any failure or when no adapter
                // reports an address; catching it here keeps construction from failing, and the
                // MAC field keeps its initial value.
                _macAddress = GetMacAddress();
			}
			catch ( ApplicationException )
			{
				// The MAC address could not be fetched; it stays empty.
			}

			#endregion V3 Hash key generation
		}

		#region Mac Addr fetch function
		private string GetMacAddress()
		{
			// Uses the WMI class ManagementObjectSearcher.
			string strReturnVal = "";

			try
			{
				ManagementObjectSearcher query = new ManagementObjectSearcher( "SELECT * FROM Win32_NetworkAdapterConfiguration" );
				ManagementObjectCollection management = query.Get();

				foreach( ManagementObject obj in management )
				{
					// Adapters without an address report null, so the loop takes the first
					// non-null one in query order.
					if( obj[ "MacAddress" ] != null )
					{
						strReturnVal = (string) obj[ "MacAddress" ];
						break;
					}
					
				}
			}
			catch( Exception e )
			{
				throw new ApplicationException("Error while fetching MAC Address.\n"+ e.Message);
			}
			
			if( strReturnVal.Length == 0 )
				throw new ApplicationException("Could not fetch MAC Address.");

			return strReturnVal;
		}

		#endregion MAC Adr method
		/// <summary>
		/// Builds a new Block Chained License Key based on the supplied order number
		/// </summary>
		/// <param name="orderNumber"></param>
		/// <returns></returns>
		public string Build(string orderNumber)
		{
			string strHashString = "";

			// Segments go in a fixed order and each ends with a semicolon, e.g.
			// UN=user;DN=domain;MN=host;MA=address;ON=order;V=1.0;
			strHashString = strHashString + USER_NAME + "=" + _strUserName.Trim() + ";";
			strHashString = strHashString + DOMAIN_NAME + "=" + _strDomainName.Trim() + ";";
			strHashString = strHashString + MACHINE_NAME + "=" + _strMachineName.Trim() + ";";
			strHashString = strHashString + MAC_ADDRESS + "=" + _macAddress.Trim() + ";";
			strHashString = strHashString + ORDER_NUMBER + "=" + orderNumber.Trim() + ";";
			strHashString = strHashString + VERSION + "=" + CURRENT_VERSION + ";";
			return strHashString;
		}


		public bool Validate(string keyToValidate)
		{
			try
			{
				string userName = "";
				string domainName = "";
				string machineName = "";
				string orderNumber = "";
				string currentVersion = "";
				string macAddress = "";
							
				string[] keyValues = keyToValidate.Split(';');
				int matchCount = 0;
				foreach(string key in keyValues)
				{
					string [] keyTokens = key.Split('=');
					// Segments that do not split into exactly two parts, such as an empty trailing
					// segment or a value containing '=', are ignored, leaving that field empty.
					if (keyTokens.Length == 2)
					{
						switch (keyTokens[0])
						{
							case USER_NAME:
								userName = keyTokens[1];
								break;
							case DOMAIN_NAME:
								domainName = keyTokens[1];
								break;
							case MACHINE_NAME:
								machineName = keyTokens[1];
								break;
							case MAC_ADDRESS:
								macAddress = keyTokens[1];
								break;
							case ORDER_NUMBER:
								orderNumber = keyTokens[1];
								break;
							case VERSION:
								currentVersion = keyTokens[1];
								break;						
							default:
								break;
						}
					}
				}

				// String CompareTo is culture-sensitive and case-sensitive, so values that differ
				// only in case count as mismatches.
				if (_strUserName.CompareTo(userName)==0)
				{
					matchCount++;
				}
				if (_strDomainName.CompareTo(domainName)==0)
				{
					matchCount++;
				}
				if (_strMachineName.CompareTo(machineName)==0)
				{
					matchCount++;
				}
				if (_macAddress.CompareTo(macAddress)==0)
				{
					matchCount++;
				}

	            // Per v5.2 feedback
	            if (orderNumber.CompareTo(LicenseKey.VOID_ORDER) == 0)
	            {
	                // An order number equal to VOID_ORDER cancels all matches, so such a key never
	                // validates.
	                matchCount = 0;
	            }

	            // Two of the four identity values suffice: a key built on this machine matches all
	            // four, a key where only user and domain differ still scores 2 and passes, and a
	            // single match fails.
	            if (matchCount >= 2)
				{
					return true;
				}
			}
			catch (Exception)
			{
				// Any exception, such as a null key string, yields false instead of propagating.
				return false;
			}
			return false;
		}

		#region Properties
		public string MachineName
		{
			get
			{
				return _strMachineName;
			}
		}

		public string DomainName
		{
			get
			{
				return _strDomainName;
			}
		}

		public string UserName
		{
			get
			{
				return _strUserName;
			}
		}

		public string MacAddress
		{
			get
			{
				return _macAddress;
			}
		}
		#endregion Properties
	}
}
