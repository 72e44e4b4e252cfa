namespace JalviVio.BEL {
	using System;
	using System.Collections;

	#region ServerInfo
	/// <summary>
	/// Summary description for ServerInfo.
	/// </summary>
	public class ServerInfo {
		#region Constructors
		public ServerInfo(string Name, int ID){
			_name = Name;
			_id = ID;
			// Each server starts with an empty database collection, never null.
			_databases = new DataBaseModel.DatabasesCollection();
		}
		#endregion

		#region Properties
		public string Name { get { return _name; } }
		public int ID { get { return _id; } }
		public DataBaseModel.DatabasesCollection Databases {
			get { return _databases; }
		}
		#endregion

		#region Protected Data Members
		private string _name;
		private int _id;
		private DataBaseModel.DatabasesCollection _databases;
		#endregion
	}
	#endregion
	#region ServersCollection
	/// <summary>
	/// Defines the collection of ServerInfo objects returned.
	/// Make this class iterable so that one can iterate through the ServerInfo objects
	/// </summary>
	public class ServersCollection : IEnumerable {
		#region Constructors
		public ServersCollection(){
			ServerCollection = new ArrayList();
		}
		#endregion

		#region Properties
		public int Count { get { return ServerCollection.Count; } }
		#endregion

		#region Private Members
		private ArrayList ServerCollection;
		#endregion

		#region IEnumerable Interface
		public IEnumerator GetEnumerator() {
            return new ServersEnumerator(this);

		}

		private class ServersEnumerator : IEnumerator {
			ServersCollection _servers;
			int _index;

			public ServersEnumerator(ServersCollection SQLServers) {
				_servers = SQLServers;
				// The enumerator starts before the first item, so MoveNext must be called before
				// Current.
				_index = -1;
			}

			public bool MoveNext() {
				_index++;
				if(_index >= _servers.ServerCollection.Count)
					return false;
				return true;
			}

			public void Reset() {
				_index = - 1;
			}

			/// <summary>
			/// This goes through the range-checked indexer, so reading Current before MoveNext or
			/// after it returns false throws ArgumentOutOfRangeException.
			/// </summary>
			public object Current { get { return _servers[_index]; } }
		}
		#endregion

		#region NativeCollection Semantics
		public ServerInfo this[int index] {
			get {
				if(index < 0 || index >= ServerCollection.Count)
					throw new ArgumentOutOfRangeException();
				return(ServerInfo) ServerCollection[index];
			}
			// The setter has no range check of its own and relies on ArrayList to reject a bad
			// index. It can only replace an existing slot, not append.
			set { ServerCollection[index] = value; }
		}
		#endregion
	}
	#endregion
	#region SqlUtility
	/// <summary>
	/// General Utility class.  Houses all methods that are not ActiveX specific/
	/// </summary>
	public sealed class SqlUtility {
		#region Constructors
			private SqlUtility()
			{
			}
		#endregion

		#region General Utility Methods
		#region isSelectStatement
		/// <summary>
		/// Determines whether the passed in sql string is a select statement
		/// </summary>
		/// <param name="sql">select statement to check</param>
		/// <returns>true if the sql statement is a select statement, else false</returns>
		public static bool IsSelectStatement(string sql){
			// default is true
			bool IsSelect = true;
			// The comparison ignores case and looks only at the first six characters, so leading
			// whitespace or a comment before SELECT gives false, and so does any string shorter
			// than six characters.
			if(String.Compare(sql,0,"SELECT",0,6,true,System.Globalization.CultureInfo.InvariantCulture) != 0) {
				IsSelect = false;
			}
			return IsSelect;
		}
		#endregion
		#region CountRows
		/// <summary>
		/// Helper method for Chooser Wizard.
		/// Really, there is no way to determine a "count" of the rows that will be returned 
		/// as a result of the given sql statement.  The DB engine will parse the sql statement
		/// and create a queryplan based on this.  Then it will exectute it and return a 
		/// resultset.
		/// So - on the Client side, there is no way to directly know how many rows will be
		/// returned in the result set.  What we can do, however is to create a SQL statement
		/// that when executed will return a result set with the row count of the rows returned
		/// from the original select statement.
		/// ie:
		///		SELECT * FROM authors WHERE au_lname LIKE 'Gre%'
		/// can be converted to:
		///		SELECT count(*) FROM authors WHERE au_lname LIKE 'Gre%'
		/// and this will return the row count of the previous sql statement.
		/// After this string manipulation, we can then execute the statement and return 
		/// the value in the first fiel.  (there is only 1)
		/// </summary>
		/// <param name="connectionString">the connection string to use when counting the rows</param>
		/// <param name="sql">the sql statement</param>
		/// <returns>count of rows that will be returned from the passed in sql</returns>
		public static int CountRows(string connectionString, string sql) {
			// -1 is the result for an empty statement, a statement without both "select" and
			// "from", or any COM or AdoUtilityException failure, since those are caught below.
			int	nCount					= -1;			
			string RowCountQuery		= String.Empty;			
			// Keyword searches run on this lowercased copy, but the substrings that are kept are
			// cut from the original sql, so their case is preserved. The indexes match only
			// because invariant lowercasing keeps each character in place.
			string LowerCaseSql			= sql.ToLower(System.Globalization.CultureInfo.InvariantCulture);			
			string WhereWithCommas;			
			int nOrderByIndex;
			int nFromIndex;
			int nSelectIndex;
			int nSelectLength;
			int nCommaIndex;
			ADODB.Recordset recordset	= null; 
			ADODB.Connection con		= null;
			
			if (sql.Length > 0) {
				try {					
					//find "from" (which will be delimiter) in sql statement
					nFromIndex = LowerCaseSql.IndexOf("from");
					
					//find "select" and "top" (if top exists)
					nSelectIndex = LowerCaseSql.IndexOf("select top");
					if (nSelectIndex != -1) {
						//A TOP exists.  We want to find the first space after the "select top n"
						int nStart = LowerCaseSql.IndexOf(" ", 11);
						nSelectLength = nStart + 1;
					}
					else {	//A TOP doesn't exist
						nSelectIndex = LowerCaseSql.IndexOf("select");
						// This is the length of "select " including the trailing space.
						nSelectLength = 7;
					}

					if ((nFromIndex != -1 ) && (nSelectIndex != -1)) {
						
						//strip out the starting SELECT to from (non inclusive)
						WhereWithCommas = sql.Substring(0, nFromIndex);
						WhereWithCommas = WhereWithCommas.Remove(0, nSelectLength);//get rid of the original "SELECT"
						//Now strip out all of the commas (only up to first one)
						nCommaIndex = WhereWithCommas.IndexOf(",");
						if (nCommaIndex != -1) {
							WhereWithCommas = WhereWithCommas.Remove(nCommaIndex, WhereWithCommas.Length - nCommaIndex);
						}
						//try to find the order by index
						nOrderByIndex  = LowerCaseSql.IndexOf("order by");
						//check for the order by				
						if(nOrderByIndex == -1){
							//create the sql which will return the row count
							RowCountQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT COUNT({0}) {1}",  "*",  sql.Substring(nFromIndex));
						}
						else{
							//create the sql which will return the row count
							RowCountQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT COUNT({0}) {1}",  "*",  sql.Substring(nFromIndex, (nOrderByIndex - nFromIndex)));
						}
						//a distinct selection must be counted over the original statement
						if (LowerCaseSql.IndexOf("select distinct") != -1) {
							RowCountQuery = string.Format(System.Globalization.CultureInfo.InvariantCulture, "SELECT COUNT({0}) FROM ({1}) RowCountSource",  "*",  (nOrderByIndex == -1) ? sql : sql.Substring(0, nOrderByIndex));
						}
						//open a recordset using the passed in connection string along with our sql for counting
						con = AdoUtility.OpenConnection(connectionString);
						// Without DISTINCT, the statement sent is "SELECT COUNT(*)" plus everything from "from"
						// onward, so WHERE, JOIN and GROUP BY clauses are kept. With GROUP BY, the
						// first field holds the count of only the first group.
						recordset = AdoUtility.OpenRecordSet(con, RowCountQuery);
						//pull the row count from the recordset
						nCount = Convert.ToInt32(recordset.Fields[0].Value, System.Globalization.CultureInfo.InvariantCulture);
					}
				}	
				catch(System.Runtime.InteropServices.COMException){
					// catch an exception 
				}
				catch(AdoUtilityException){
					//catch additional exceptions
				}
				finally {
					// This runs on every path, including when opening failed and recordset or con
					// are still null.
					AdoUtility.CloseRecordSet(recordset);
					recordset = null;
					AdoUtility.CloseConnection(con);
					con = null;
				}
			}
			//return -1 if something failed
			return nCount;
		}
		#endregion
		#endregion
	}
	#endregion

	#region UserPreferences
	/// <summary>
	/// Summary description for UserPreferences.
	/// </summary>
	[System.Xml.Serialization.XmlRoot("UserPreferences")]
	public class UserPreferences {
		[System.Xml.Serialization.XmlElement("UseColumnDescriptions", typeof(Boolean))]
		public bool UseColumnDescriptions {
			get { return _useColumnDescriptions; }
			set { _useColumnDescriptions = value; }
		}

		[System.Xml.Serialization.XmlElement("DisplayInvalidFieldsWarning", typeof(Boolean))]
		public bool DisplayInvalidFieldsWarning {
			get { return _displayInvalidFieldsWarning; }
			set { _displayInvalidFieldsWarning = value; }
		}

		[System.Xml.Serialization.XmlElement("ShowSchemaErrors", typeof(Boolean))]
		public bool ShowSchemaErrors {
			get { return _showSchemaErrors; }
			set { _showSchemaErrors = value; }
		}

		[System.Xml.Serialization.XmlElement("MaxNumberOfRows", typeof(int))]
		public int MaxNumberOfRows {
			get { return _intMaxNumberOfRows; }
			set { _intMaxNumberOfRows = value; }
		}

		[System.Xml.Serialization.XmlElement("ConnectionTimeOut", typeof(int))]
		public int ConnectionTimeOut {
			get { return _intConnectionTimeOut; }
			set { _intConnectionTimeOut = value; }
		}

		[System.Xml.Serialization.XmlElement("UserInfoVersionNumber", typeof(UserInfoVersionNumbers))]
		public UserInfoVersionNumbers UserInfoVersionNumber {
			get { return _version; }
			set { _version = value; }
		}

		[System.Xml.Serialization.XmlElement("HoldConnectionsOpen", typeof(Boolean))]
		public bool HoldConnectionsOpen {
			get { return _holdConnectionsOpen; }
			set {
				// Every assignment also sets the static AdoUtility.PreserveConnection. That
				// includes the one XmlSerializer makes when it loads saved preferences, so loading
				// a file changes connection handling for the whole process.
				AdoUtility.PreserveConnection = value;
				_holdConnectionsOpen = value;
			}
		}

		[System.Xml.Serialization.XmlElement("UseANSI89", typeof(Boolean))]
		public bool UseANSI89{
			get { return _useANSI89; }
			set { _useANSI89 = value; }
		}

		[System.Xml.Serialization.XmlElement("ImportRelatedTables", typeof(Boolean))]
		public bool ImportRelatedTables {
			get { return _importRelatedTables; }
			set { _importRelatedTables = value; }
		}

		#region Default Values
		/// <summary>
		/// These initializers are the values kept when an element is absent from the saved XML,
		/// because the serializer only calls setters for elements it finds.
		/// </summary>
		private bool _useColumnDescriptions = false;
		private bool _displayInvalidFieldsWarning = true;
		private bool _showSchemaErrors = true;
		private int _intMaxNumberOfRows = 0;
		private int _intConnectionTimeOut = 10; //default is 10 seconds
		private UserInfoVersionNumbers _version = UserInfoVersionNumbers.Version2;
		private bool _holdConnectionsOpen = DefaultHoldConnectionStringsOpen;
		private bool _useANSI89 = false;
		private bool _importRelatedTables = true;

		public static bool DefaultHoldConnectionStringsOpen { get { return false; } }
		#endregion
	}
	#endregion
}
namespace JalviVio.BEL {
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	#region OwnerHandleWrapper
	/// <summary>
	/// Summary description for OwnerHandleWrapper.
	/// </summary>
	public class OwnerHandleWrapper : IWin32Window{
		#region Constructors
		public OwnerHandleWrapper(IntPtr handle){
			_handle = handle;
		}
		#endregion

		#region IWin32Window Interface
		public IntPtr Handle { get { return _handle; } }
		#endregion

		#region Protected Data Members
		private IntPtr _handle;
		#endregion
	}
	#endregion
	#region Win32MessageBox
	/// <summary>
	/// Summary description for Win32MessageBox.
	/// </summary>
	public sealed class Win32MessageBox {
		#region Enums/Types
		public enum DialogResultType {
			ID_ABORT    = 3,
			ID_CANCEL   = 2,
			ID_CONTINUE = 11,
			ID_IGNORE   = 5,
			ID_NO       = 7,
			ID_OK       = 1,
			ID_RETRY    = 4,
			ID_TRYAGAIN = 10,
			ID_YES      = 6
		}

		private enum MessageBoxType {
			MB_OK               = 0x00000000,
			MB_OKCANCEL         = 0x00000001,
			MB_ABORTRETRYIGNORE = 0x00000002,
			MB_YESNOCANCEL      = 0x00000003,
			MB_YESNO            = 0x00000004,
			MB_RETRYCANCEL      = 0x00000005,
			MB_ICONHAND         = 0x00000010,
			MB_ICONQUESTION     = 0x00000020,
			MB_ICONEXCLAMATION  = 0x00000030,
			MB_ICONASTERISK     = 0x00000040,
			MB_ICONWARNING      = 0x00000030,
			MB_ICONERROR        = 0x00000010,
			MB_ICONINFORMATION  = 0x00000040,
			MB_ICONSTOP         = 0x00000010,
			MB_DEFBUTTON1       = 0x00000000,
			MB_DEFBUTTON2       = 0x00000100,
			MB_DEFBUTTON3       = 0x00000200,
			MB_DEFBUTTON4       = 0x00000300,
			MB_APPLMODAL        = 0x00000000,
			MB_SETFOREGROUND    = 0x00010000
		}
		#endregion

		#region Protected Win32APIImports
		[DllImport("User32.DLL")]
		private static extern int MessageBox(uint hWnd, string lpText, string lpCaption, uint uType);
		#endregion

		#region Constructor (private)
		private Win32MessageBox() {}
		#endregion

		#region General Static Methods
		public static DialogResult Show(string text) {
			return Win32MessageBox.Show(text, String.Empty);
		}

		public static DialogResult Show(string text, string caption) {
			return Win32MessageBox.Show(text, caption, MessageBoxButtons.OK);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons messageBoxButtons) {
			return Win32MessageBox.Show(text, caption, messageBoxButtons, MessageBoxIcon.None);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon) {
			return Win32MessageBox.Show(text, caption, messageBoxButtons, messageBoxIcon, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult Show(string text, string caption, MessageBoxButtons messageBoxButtons, MessageBoxIcon messageBoxIcon, MessageBoxDefaultButton messageBoxDefaultButton) {
			uint   buttonType = 0;
			uint   icon       = 0;
			uint   defButton  = 0;
			// MB_SETFOREGROUND is always ORed in, so the box is brought to the foreground whatever
			// the caller passes.
			uint   msgBoxType = Convert.ToUInt32(MessageBoxType.MB_SETFOREGROUND, CultureInfo.InvariantCulture);
			int    iRetval    = 0;

			// The Windows Forms button, icon and default-button enums use the same numbers as the
			// Win32 MB_ flags, so their raw values are ORed together directly.
			buttonType  = Convert.ToUInt32(messageBoxButtons,       CultureInfo.InvariantCulture);
			icon        = Convert.ToUInt32(messageBoxIcon,          CultureInfo.InvariantCulture);
			defButton   = Convert.ToUInt32(messageBoxDefaultButton, CultureInfo.InvariantCulture);
			// The owner is the current foreground window taken from Win32ApiHelper, not a window
			// supplied by the caller.
			iRetval = Win32MessageBox.MessageBox(Win32ApiHelper.GetForegroundWindow(), text, caption, (buttonType|icon|defButton|msgBoxType));

			// The Win32 return code is mapped by number onto DialogResult, whose values 1 to 7
			// equal the ID_ codes above.
			return (DialogResult) Enum.Parse(typeof(DialogResult), iRetval.ToString(CultureInfo.InvariantCulture));
		}
		#endregion
	}
	#endregion
}
/// <summary>
/// The table has no initializer here, so it stays null until some code assigns it.
/// </summary>
internal class SharedCache {
    internal static System.Collections.Hashtable Table;
}
namespace JalviVio.BEL                                        {
    using System;

    #region ConfigurationType
	/// <summary>
	/// Summary description for ConfigurationType.
	/// </summary>
	public enum ConfigurationType { DataLink, String }
	#endregion

	#region ConnectionStringType
	public enum ConnectionStringType {
		Unknown,
		Odbc,
		OleDb
	}
	#endregion

	#region DataSourceProvider
	/// <summary>
	/// Summary description for DataSourceProvider.
	/// </summary>
	public enum DataSourceProvider : int {
		/// <summary>
		/// The underlying numbers start at 1 and are explicit, so 0 is no valid provider. Changing
		/// the numbers would alter any stored value. The Description text is what gets shown for
		/// each member.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("SQL Server")]
		SQLServer	= 1,

		[System.ComponentModel.DescriptionAttribute("Access")]
		Access		= 2,

		[System.ComponentModel.DescriptionAttribute("Oracle")]
		Oracle		= 3,

		[System.ComponentModel.DescriptionAttribute("MySQL")]
		MySQL		= 4,

		[System.ComponentModel.DescriptionAttribute("AS/400")]
		AS400		= 5,

		[System.ComponentModel.DescriptionAttribute("DB2")]
		DB2			= 6,
		
		[System.ComponentModel.DescriptionAttribute("CSV Files")]
		CsvFiles	= 7,

		[System.ComponentModel.DescriptionAttribute("Excel Workbook")]
		ExcelWorkbook=8,

		[System.ComponentModel.DescriptionAttribute("Generic")]
		Generic		= 9,

		[System.ComponentModel.DescriptionAttribute("WebTrends")]
		WebTrends	= 10
	}
	#endregion

	#region UserInfoVersionNumbers
	public enum UserInfoVersionNumbers : int {
		Version1 = 1,
		Version2,
		/// <summary>
		/// LatestVersion is an alias whose value is 2. Adding a version means moving this alias,
		/// and code comparing against LatestVersion then follows it.
		/// </summary>
		LatestVersion = Version2
	}
	#endregion
}
namespace JalviVio.BEL.DataBaseModel {
    using System;

	#region JoinType
	/// <summary>
	/// Summary description for JoinType.
	/// </summary>
	[Serializable]
	public enum JoinType {
		/// <summary>
		/// The Description text is the SQL keyword emitted for each member, so it must stay valid
		/// join syntax.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("INNER JOIN")]
		InnerJoin,

		[System.ComponentModel.DescriptionAttribute("LEFT OUTER JOIN")]
		LeftOuterJoin,
		
		[System.ComponentModel.DescriptionAttribute("RIGHT OUTER JOIN")]
		RightOuterJoin,

		[System.ComponentModel.DescriptionAttribute("FULL OUTER JOIN")]
		FullOuterJoin
	}
	#endregion

	#region OperatorType
	/// <summary>
	/// Summary description for OperatorType.
	/// </summary>
	public enum OperatorType {
		/// <summary>
		/// The Description is the literal SQL comparison operator for each member.
		/// </summary>
		[System.ComponentModel.DescriptionAttribute("=")]
		Equals,

		[System.ComponentModel.DescriptionAttribute(">=")]
		GreaterThanEqualTo,

		[System.ComponentModel.DescriptionAttribute("<=")]
		LessThanEqualTo,
		
		[System.ComponentModel.DescriptionAttribute("<>")]
		NotEquals,

		[System.ComponentModel.DescriptionAttribute(">")]
		GreaterThan,
		
		[System.ComponentModel.DescriptionAttribute("<")]
		LessThan
	}
	#endregion

	#region RelationshipType
	public enum RelationshipType {
		[System.ComponentModel.DescriptionAttribute("Declarative")]
		Declarative,

		[System.ComponentModel.DescriptionAttribute("User Defined")]
		UserDefined,

		[System.ComponentModel.DescriptionAttribute("Data Dictionary")]
		DataDictionary
	}
	#endregion
}
namespace JalviVio.BEL.Forms {
    #region StatusDialogType
	/// <summary>
	/// Summary description for StatusDialogType.
	/// </summary>
	public enum StatusDialogType { ElementCount, Continuous }
	#endregion
}
