using System;
using System.Collections;

namespace JalviVio.BEL
{
	/// <summary>
	/// Parses and rebuilds key=value;key=value strings such as OLE DB connection strings. Keys
	/// ignore case unless the bool constructor asks otherwise.
	/// </summary>
	public class KeyValueParser
	{
		private const char NAME_VALUE_PAIR_DELIM = ';';
		private const char NAME_VALUE_DELIM = '=';
		private const char VALUE_ESCAPE_CHARACTER = '"';

		public const string EXTENDED_PROPERTIES = "Extended Properties";
		public const string QUERY_FILE = "DNF";

		Hashtable _lookupHash = null;

		bool _caseSensitiveKeys = false;

		public KeyValueParser()
		{
		}

		public KeyValueParser( bool caseSensitiveKeys ) : this()
		{
			_caseSensitiveKeys = caseSensitiveKeys;
		}

		/// <summary>
		/// Parse takes a key/value string and populates the internal hashtable The format
		/// of the connection passed in is keyname1="value1";keyname2="value2".
		/// </summary>
		/// <param name="keyValueString"></param>
		private void Parse( string keyValueString )
		{
			// Each assignment to String discards the earlier table; nothing is merged.
			_lookupHash = null;

			if ( _caseSensitiveKeys )
				_lookupHash = new Hashtable();
			else
				_lookupHash = new Hashtable(new CaseInsensitiveHashCodeProvider(), new CaseInsensitiveComparer());

			// A null string throws here. An empty string leaves an empty table.
			if ( keyValueString.Length != 0 )
			{
				string strKey = string.Empty;

				// Nothing is trimmed: "Data Source = x" stores the key "Data Source " with the
				// value " x". A trailing key with neither = nor ; is dropped, so "a=1;b" yields
				// only a.
				for( int i = 0; i < keyValueString.Length; i++ )
				{
					if( keyValueString[ i ] == NAME_VALUE_DELIM )
					{
						// Found a Name/Value delimiter.  Get the value part.
						string strValue = string.Empty;
						int iFirstValueChar = -1;
						int iLastValueChar = -1;

						iFirstValueChar = i + 1;
						if( iFirstValueChar < keyValueString.Length )
						{
							// A value that starts with a quote runs to the next quote and keeps
							// both quotes, so a ; inside belongs to the value. Example:
							// a="x;y";b=1 gives a -> "x;y" and b -> 1.
							if( keyValueString[ iFirstValueChar ] == VALUE_ESCAPE_CHARACTER )
							{
								if( iFirstValueChar < keyValueString.Length )
								{
									// Found a quote in the value stream, find the next quote as the end character
									// of the value for this Name/Value pair.

									iLastValueChar = keyValueString.IndexOf( VALUE_ESCAPE_CHARACTER, iFirstValueChar + 1 );
									// With no closing quote, the value runs to the end of the
									// string, opening quote included.
									if( iLastValueChar != -1 )
									{
										iLastValueChar = iLastValueChar + 1;	// Need to add 1, because get a substring starting at the Escape char.
									}
								}
								else
								{
									// Error:  Ran off the end of the string looking for a quote.  We'll go into
									// the next else part to process the key.
									iFirstValueChar = -1;
								}
							}
							else
							{
								// Anything between here and the next NAME_VALUE_PAIR_DELIM is the value
								iLastValueChar = keyValueString.IndexOf( NAME_VALUE_PAIR_DELIM, iFirstValueChar );
							}

							if( iLastValueChar == -1 )
							{
								// We didn't find the NAME_VALUE_PAIR_DELIM character.  This is the last name/value pair
								// in the string, so get whatever characters are left over, minus the first
								// and last.
								iLastValueChar = keyValueString.Length;
							}

							if( iFirstValueChar != -1 )
							{
								// We know the first and last chracter of the value substring.  Subtract the first
								// from the last to get the length.
								strValue = keyValueString.Substring( iFirstValueChar, (iLastValueChar - iFirstValueChar) );
							}
						}

						// Add the keyname/value pair to the hashtable.
						if( strKey.Length != 0 )
						{
							try
							{
								_lookupHash.Add( strKey, strValue );
							}
							catch ( ArgumentException )
							{
								// We can safely eat this.  It means that they keyname is
								// already in the hashtable, and we're not going to allow
								// overwritting of existing keys.
							}
						}

						// Update the outter index counter to point at the last char in this value.
						// (When the for loop comes back around, it'll increment one more.)
						i = ( iLastValueChar == -1 ) ? keyValueString.Length : iLastValueChar;

						// Reset the localKey variable to an empty string;
						strKey = string.Empty;
					}
					else if( keyValueString[ i ] == NAME_VALUE_PAIR_DELIM )
					{
						// Found a name/value pair delimiter.  If we've got a key, it 
						// really was a name that belonged to a value that didn't have
						// a value for some reason.
						// Put the name in with an empty string value.
						if( strKey.Length != 0 )
						{
							try
							{
								_lookupHash.Add( strKey, string.Empty );
							}
							catch ( ArgumentException )
							{
								// We can safely eat this.  It means that they keyname is
								// already in the hashtable, and we're not going to allow
								// overwritting of existing keys.
							}
						}

						// Reset the localKey variable to an empty string;
						strKey = string.Empty;
					}
					else
					{
						// Dirty little trick, but to save time processing, just
						// assume that anything that wasn't either a Name/Value Delim
						// or a Name/Value Pair Delim is a key name character.
						strKey = strKey + keyValueString[ i ];
					}
				}
			}
		}

		/// <summary>
		/// Flatten takes the internal hashtable and creates the oleDB key/value format string from it.
		/// </summary>
		/// <returns></returns>
		private string Flatten()
		{
			// Pairs come out in Hashtable order, not input order, and quotes kept by Parse are
			// written back unchanged.
			string rtnStr = string.Empty;

			if( _lookupHash != null && _lookupHash.Count != 0 )
			{
				IDictionaryEnumerator en = _lookupHash.GetEnumerator();
				while( en.MoveNext() )
				{
					string itemKey = en.Key.ToString();
					string itemValue = en.Value.ToString();

					rtnStr += itemKey + NAME_VALUE_DELIM + itemValue + NAME_VALUE_PAIR_DELIM;
				}

				if( rtnStr.Length != 0)
				{
					rtnStr.Remove( rtnStr.Length - 1, 1 );
				}
			}

			return rtnStr;
		}

		public string GetKeyValue( string keyName )
		{
			string returnStr = string.Empty;
			// _lookupHash is only created by Parse, so String must be assigned before any get, set
			// or remove. A missing key returns an empty string, not null.
			object val = _lookupHash[ keyName ];
			if( val != null )
				returnStr = val.ToString();
			return returnStr;
		}

		public void SetKeyValue( string keyName, string keyValue )
		{
			_lookupHash[ keyName ] = keyValue;
		}

		public void RemoveKey( string keyName )
		{
			_lookupHash.Remove( keyName );
		}

		#region Static helper methods for Remote workers

		/// <summary>
		/// Static helper function for remote workers.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="keyName"></param>
		/// <returns></returns>
		public static string GetExtendedPropertiesKeyValue( string connectionString, string keyName )
		{
			string rtnStr = string.Empty;

			KeyValueParser oleDbParserMain = new KeyValueParser();
			oleDbParserMain.String = connectionString;

			string extendedPropertyValue = oleDbParserMain.GetKeyValue( KeyValueParser.EXTENDED_PROPERTIES );

			if( extendedPropertyValue.Length != 0 )
			{
				// At most one quote is stripped at each end. Parse keeps the quotes around a
				// quoted value.
				if( extendedPropertyValue[ 0 ] == '"' )
				{
					// Strip off leading escape
					extendedPropertyValue = extendedPropertyValue.Remove( 0, 1 );
				}

				if( extendedPropertyValue[ extendedPropertyValue.Length - 1 ] == '"' )
				{
					// Strip off trailing escape
					extendedPropertyValue = extendedPropertyValue.Remove( extendedPropertyValue.Length - 1, 1 );
				}

				KeyValueParser oleDbParserNested = new KeyValueParser();
				oleDbParserNested.String = extendedPropertyValue;

				rtnStr = oleDbParserNested.GetKeyValue( keyName );
			}

			return rtnStr;
		}

		/// <summary>
		/// Static helper function for remote workers.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="keyName"></param>
		/// <returns></returns>
		public static string SetExtendedPropertiesKeyValue( string connectionString, string keyName, string keyValue )
		{
			KeyValueParser oleDbParserNested = new KeyValueParser();
			// The nested parser starts from an empty string so its table exists even when there is
			// no Extended Properties entry.
			oleDbParserNested.String = string.Empty;

			KeyValueParser oleDbParserMain = new KeyValueParser();
			oleDbParserMain.String = connectionString;

			string extendedPropertyValue = oleDbParserMain.GetKeyValue( KeyValueParser.EXTENDED_PROPERTIES );

			if( extendedPropertyValue.Length != 0 )
			{
				if( extendedPropertyValue[ 0 ] == '"' )
				{
					// Strip off leading escape
					extendedPropertyValue = extendedPropertyValue.Remove( 0, 1 );
				}

				if( extendedPropertyValue[ extendedPropertyValue.Length - 1 ] == '"' )
				{
					// Strip off trailing escape
					extendedPropertyValue = extendedPropertyValue.Remove( extendedPropertyValue.Length - 1, 1 );
				}

				oleDbParserNested.String = extendedPropertyValue;
			}

			oleDbParserNested.SetKeyValue( keyName, keyValue );

			extendedPropertyValue = oleDbParserNested.String;

			// The rebuilt value is wrapped in quotes so its ; separators stay inside the outer
			// Extended Properties value when it is parsed again.
			if( extendedPropertyValue[ 0 ] != '"' )
			{
				extendedPropertyValue = VALUE_ESCAPE_CHARACTER + extendedPropertyValue;
			}

			if( extendedPropertyValue[ extendedPropertyValue.Length - 1 ] != '"' )
			{
				extendedPropertyValue = extendedPropertyValue + VALUE_ESCAPE_CHARACTER;
			}

			oleDbParserMain.SetKeyValue( KeyValueParser.EXTENDED_PROPERTIES, extendedPropertyValue );

			return oleDbParserMain.String;
		}

		#endregion Static helper methods for Remote workers

		#region Properties

		public string String
		{
			get
			{
				return Flatten();
			}
			set
			{
				Parse( value );
			}
		}

		public bool CaseSensitiveKeys
		{
			get 
			{
				return _caseSensitiveKeys;
			}
		}

		#endregion Properties
	}
}
