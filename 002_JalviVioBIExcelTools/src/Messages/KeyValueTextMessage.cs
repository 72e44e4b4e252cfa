/*
 * Stores report request settings in a NameValueCollection and converts them to a single text
 * message and back. The typed properties each read and write one key through GetKeyValue and
 * SetKeyValue, so every key keeps one value and a missing key reads as an empty string. The
 * Message getter builds key=value pairs joined by '&'. Each value goes through
 * Encryption.EncryptString and then URL encoding. The setter reverses this: it URL-decodes each
 * value, then calls Encryption.DecryptString. Assigning Message clears every key first, so it
 * replaces the stored fields rather than merging with them.
 */
using JalviVio.BEL;
using JalviVio.BIExcelTools.Commands;
using System;
using System.Collections.Specialized;
using System.Web;

namespace JalviVio.BIExcelTools.Messages
{
    /// <summary>
    /// Name value text message implementation for communicating with the COR Report component.
    /// </summary>
    public class KeyValueTextMessage : IMessage
    {
        #region attributes

        #region constants
        /// <summary>
        /// This is the required delimiter defined for the name value collection
        /// </summary>
        private const char NAME_VALUE_PAIR_DELIM = '&';
        /// <summary>
        /// Values are URL encoded before joining, so an '&amp;' or '=' produced by encryption
        /// becomes %26 or %3D. It therefore cannot be mistaken for one of these delimiters when the
        /// setter splits the text.
        /// </summary>
        private const char NAME_VALUE_DELIM = '=';

        /// <summary>
        /// These key names appear literally in the message text. Lookups go through
        /// NameValueCollection, whose default comparer ignores case.
        /// </summary>
        private const string KEY_USER_QUERY_FILE = "UserQueryFile";
        private const string KEY_TEMP_QUERY_FILE = "TempQueryFile";
        private const string KEY_COMMAND = "Command";
        private const string KEY_REPORT_DATA = "ReportData";

        private const string CONNECTION_STRING = "ConnectionString";
        private const string RUN_REPORT_WIZARD = "RunReportWizard";
        private const string SQL_COMMAND = "SQL";
        private const string ADO_RECORDSET_FILE = "RecordSetFile";
        private const string EMBEDED_TYPE = "EmbededType";
        private const string KEY_PARAMETERS = "Params";
        private const string FROM_CLAUSE = "FromClause";
        private const string WHERE_CLAUSE = "WhereClause";
        #endregion

        /// <summary>
        /// The Message getter emits pairs in the order in which keys were first added to this
        /// collection.
        /// </summary>
        private NameValueCollection _nameValueCollection = null;
        #endregion

        #region methods

        public KeyValueTextMessage()
        {
            _nameValueCollection = new NameValueCollection();
        }

        /// <summary>
        /// Returns an empty string when the key is absent or holds null, so string properties such
        /// as ConnectionString never return null.
        /// </summary>
        private string GetKeyValue(string key)
        {
            string strRet = string.Empty;

            if (_nameValueCollection != null)
            {
                strRet = _nameValueCollection.Get(key);

                if (strRet == null)
                {
                    strRet = string.Empty;
                }
            }

            return strRet;
        }

        /// <summary>
        /// Set, unlike Add, replaces an existing value, which keeps one value per key. The Message
        /// getter relies on this because it serializes only values[0].
        /// </summary>
        private void SetKeyValue(string key, string value)
        {
            if (_nameValueCollection != null)
            {
                _nameValueCollection.Set(key, value);
            }
        }
        #endregion

        #region Interfaces

        #region IMessage Members

        /// <summary>
        /// See BIExcelTools.Messages.KeyValueTextMessage for details on 
        /// how to build a Report Messag and its 
        /// permissible field parameters.
        /// </summary>
        public object Message
        {
            get
            {
                // A report message consists of Key/Value pairs
                // separated by the ampersand ('&') character.
                // The Key and Value are seperated by the 
                // equal sign ('=') character.
                string strMsg = string.Empty;

                // HasKeys is false for an empty collection, so a message with no fields serializes
                // to an empty string.
                if (_nameValueCollection != null && _nameValueCollection.HasKeys())
                {
                    // Convert the NameValue collection to
                    // a string using the required delimiter ('&').
                    //
                    for (int idx = 0; idx < _nameValueCollection.Count; idx++)
                    {
                        string strKey = _nameValueCollection.GetKey(idx);
                        string[] values = _nameValueCollection.GetValues(idx);

                        // Entries stored under a null key are left out of the message text.
                        if (strKey != null)
                        {
                            string keyPair = strKey + NAME_VALUE_DELIM;

                            //  Encyrpt and URL encode the value since it will 
                            //  need to be serialized
                            //
                            if (values.Length > 0)
                            {
                                // Example: a key SQL holding some text becomes "SQL=" followed by
                                // the URL-encoded output of Encryption.EncryptString for that
                                // text.
                                string strEncyrpt = Encryption.EncryptString(values[0]);
                                keyPair += HttpUtility.UrlEncode(strEncyrpt);

                                strMsg += keyPair;

                                // The '&' goes only between pairs, so two keys give "A=...&B=..."
                                // with no trailing delimiter.
                                if (idx != _nameValueCollection.Count - 1)
                                {
                                    strMsg += NAME_VALUE_PAIR_DELIM;
                                }
                            }
                        }
                    }
                }

                return strMsg;
            }
            set
            {
                //
                // Implemented to satisfy the semantics of the interface
                //
                string strMessge = (string)value;
                // Clearing first means the assigned string fully replaces earlier fields, and keys
                // absent from it read back as empty strings. A null value throws
                // NullReferenceException at Length, and a non-string value throws
                // InvalidCastException at the cast.
                _nameValueCollection.Clear();

                if (strMessge.Length > 0)
                {
                    // Break out the expected key value pairs and 
                    // add them to the Name Value collection.
                    //
                    string[] nameValues = strMessge.Split(new Char[1] { NAME_VALUE_PAIR_DELIM });

                    if (nameValues != null)
                    {
                        foreach (string nameValue in nameValues)
                        {
                            // Example: "A=xyz&B" splits into "A=xyz" and "B". The first has two
                            // parts and is decoded and decrypted; the second has one part and is
                            // stored with an empty value. A segment such as "A=b=c" splits into
                            // three parts, matches neither branch, and is dropped.
                            string[] values = nameValue.Split(new Char[1] { NAME_VALUE_DELIM });

                            if (values.Length == 2)
                            {
                                // URL decode the value
                                string decodedValue = HttpUtility.UrlDecode(values[1]);
                                // Decrypt the value
                                _nameValueCollection.Set(values[0], Encryption.DecryptString(decodedValue));
                            }
                            else if (values.Length == 1)
                            {
                                _nameValueCollection.Set(values[0], string.Empty);
                            }
                        }
                    }
                }
            }
        }

        public MessageType MessageType
        {
            get
            {
                return MessageType.KeyValueTextMessage;
            }
        }

        public IntPtr GetMessageHandlerHandle
        {
            get
            {
                // This message type carries no handler handle, so the property returns
                // IntPtr.Zero.
                return IntPtr.Zero;
            }
        }
        #endregion
        #endregion

        #region properties
        public string AdoRecordSetFile
        {
            get
            {
                return GetKeyValue(KeyValueTextMessage.ADO_RECORDSET_FILE);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.ADO_RECORDSET_FILE, value);
            }
        }

        public string UserQueryFile
        {
            get
            {
                return GetKeyValue(KEY_USER_QUERY_FILE);
            }
            set
            {
                SetKeyValue(KEY_USER_QUERY_FILE, value);
            }
        }

        public string TempQueryFile
        {
            get
            {
                return GetKeyValue(KEY_TEMP_QUERY_FILE);
            }
            set
            {
                SetKeyValue(KEY_TEMP_QUERY_FILE, value);
            }
        }

        public string Parameters
        {
            get
            {
                return GetKeyValue(KEY_PARAMETERS);
            }
            set
            {
                SetKeyValue(KEY_PARAMETERS, value);
            }
        }

        public CommandType CommandType
        {
            get
            {
                // Parsing ignores case. If no command is stored, GetKeyValue yields an empty
                // string and Enum.Parse throws ArgumentException, so the command must be set
                // before it is read. The setter writes the enum name, which this parse accepts
                // back.
                return (CommandType)Enum.Parse(typeof(CommandType), GetKeyValue(KEY_COMMAND), true);
            }
            set
            {
                SetKeyValue(KEY_COMMAND, value.ToString());
            }
        }

        public ExcelUtility.EmbededDataSourceType EmbededDataSourceType
        {
            get
            {
                // Follows the same parse rule as CommandType: reading this while the key is unset
                // throws ArgumentException.
                return (ExcelUtility.EmbededDataSourceType)Enum.Parse(typeof(ExcelUtility.EmbededDataSourceType), GetKeyValue(KeyValueTextMessage.EMBEDED_TYPE), true);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.EMBEDED_TYPE, value.ToString());
            }
        }

        public ExcelUtility.ExcelReportDataType ReportDataType
        {
            get
            {
                // Follows the same parse rule as CommandType: reading this while the key is unset
                // throws ArgumentException.
                return (ExcelUtility.ExcelReportDataType)Enum.Parse(typeof(ExcelUtility.ExcelReportDataType), GetKeyValue(KEY_REPORT_DATA), true);
            }
            set
            {
                SetKeyValue(KEY_REPORT_DATA, value.ToString());
            }

        }

        public string ConnectionString
        {
            get
            {
                return GetKeyValue(KeyValueTextMessage.CONNECTION_STRING);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.CONNECTION_STRING, value);
            }
        }
        public string SQLCommand
        {
            get
            {
                return GetKeyValue(KeyValueTextMessage.SQL_COMMAND);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.SQL_COMMAND, value);
            }
        }

        public bool RunReportWizard
        {
            get
            {
                // A missing or empty value counts as false. Otherwise the text must be "True" or
                // "False" in any case, as the setter writes through bool.ToString, or
                // Convert.ToBoolean throws FormatException.
                string runWizard = GetKeyValue(KeyValueTextMessage.RUN_REPORT_WIZARD);
                bool strReturn = false;

                if (runWizard.Length != 0)
                {
                    strReturn = Convert.ToBoolean(GetKeyValue(KeyValueTextMessage.RUN_REPORT_WIZARD), System.Globalization.CultureInfo.InvariantCulture);
                }
                return strReturn;
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.RUN_REPORT_WIZARD, value.ToString());
            }
        }

        public string FromClauseString
        {
            get
            {
                return GetKeyValue(KeyValueTextMessage.FROM_CLAUSE);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.FROM_CLAUSE, value);
            }
        }

        public string WhereClauseString
        {
            get
            {
                return GetKeyValue(KeyValueTextMessage.WHERE_CLAUSE);
            }
            set
            {
                SetKeyValue(KeyValueTextMessage.WHERE_CLAUSE, value);
            }
        }
        #endregion
    }
}
