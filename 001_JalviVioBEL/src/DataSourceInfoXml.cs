using System;
using System.Xml;
using System.Windows.Forms;

namespace JalviVio.BEL
{
	// Summary:
	//		DataSourceInfoXml contains method/ functions that are used for performing transcation
	//		with the XML file containing information about all the DataSource
	//		( ie: DataSourcesInfoList.Xml )
	//		Reading, Writing operations are done using this class on Datasources elements which
	//		are in a Xml file.
	public class DataSourceInfoXml
	{
		// ie: <DatasourcesInfolist>
		private const string CS_XML_ELEMENT_DATASOURCESINFOLIST	= "DatasourcesInfolist";

		// ie: version
		private const string CS_XML_ATTRIBUTE_VERSION			= "version";

		// ie: <Datasourceinfo>
		private const string CS_XML_ELEMENT_DATASOURCEINFO		= "Datasourceinfo";

		// ie: servertype
		private const string CS_XML_ATTRIBUTE_SERVERTYPE		= "servertype";

		// ie: <Datasource>
		private const string CS_XML_ELEMENT_DATASOURCE			= "Datasource";

		// ie: name
		public const string CS_XML_ATTRIBUTE_NAME				= "name";

		// ie: startdelimiter
		private const string CS_XML_ATTRIBUTE_STARTDELIMITER	= "startdelimiter";

		// ie: enddelimiter
		private const string CS_XML_ATTRIBUTE_ENDDELIMITER		= "enddelimiter";

		// ie: fieldseparator
		private const string CS_XML_ATTRIBUTE_FIELDSEPARATOR		= "fieldseparator";

		// ie: <connectionstring>
		private const string CS_XML_ELEMENT_CONNECTIONSTRING	= "connectionstring";

		// ie: pureodbc
		private const string CS_XML_ATTRIBUTE_PURE_ODBC			= "pureodbc";

		// ie: <configtype>
		private const string CS_XML_ELEMENT_CONFIG_TYPE			= "configtype";

		// Summary:
		//	Default constructor.
		public DataSourceInfoXml()
		{
		}

		// Summary:
		//	Get name of the XML Element that will have information about any particular Datasource based
		//	on its provider type known to SolmeTra only. 
		public static string GetDataSourceInfoNodeName( string providerTypeName )
		{
			//	"Datasourceinfo" correpsonds to Dal/ DataSourcesInfolist.xml file.
			//	If the file name is changed to something else then this string should be changed accordingly.
			//	
			//	Example: "//Datasourceinfo[@servertype='SQLServer']"
			string strReturnValue = "//" + CS_XML_ELEMENT_DATASOURCEINFO + "[@" + CS_XML_ATTRIBUTE_SERVERTYPE + "='" + providerTypeName + "']";
			// The provider type name goes between single quotes as it is, so it must not contain
			// an apostrophe. Example: SQLServer gives //Datasourceinfo[@servertype='SQLServer'].
			return strReturnValue;
		}

		// Summary:
		//	Get name of the XML Element that will have information about any particular Datasource based
		//	on its provider type known to SolmeTra only and its name, which is unique. 
		public static string GetDataSourceNodeName( string providerTypeName, string dataSourceName )
		{
			//	"Datasourceinfo" correpsonds to Dal/ DataSourcesInfolist.xml file.
			//	If the file name is changed to something else then this string should be changed accordingly.
			//	
			//	Example: "//Datasourceinfo[@servertype='SQLServer']/Datasource[@name='DS_SQLServer']
			string strReturnValue = DataSourceInfoXml.GetDataSourceInfoNodeName( providerTypeName );
			strReturnValue +=  "/" + CS_XML_ELEMENT_DATASOURCE;
			// An empty name adds no filter, so the path selects every Datasource of the provider;
			// DataSourcesCollection relies on this to list them all. A null name throws here.
			if ( dataSourceName.Length != 0 )
			{
				strReturnValue +=  "[@" + CS_XML_ATTRIBUTE_NAME + "=" + DataSourceInfoXml.ToXPathLiteral( dataSourceName ) + "]";
			}

			return strReturnValue;
		}

		// Summary:
		//	Build an XPath string literal that matches the given value exactly.
		private static string ToXPathLiteral( string value )
		{
			// XPath 1.0 has no escape character inside a literal, so the quote style is chosen to
			// avoid the quotes the value contains.
			if ( value.IndexOf( '\'' ) < 0 )
			{
				return "'" + value + "'";
			}
			if ( value.IndexOf( '"' ) < 0 )
			{
				return "\"" + value + "\"";
			}
			// The value holds both quote kinds, so it is split at each apostrophe and joined with
			// concat. Example: a'b"c becomes concat('a', "'", 'b"c').
			return "concat('" + value.Replace( "'", "', \"'\", '" ) + "')";
		}

		// Summary:
		//	Get Xml document that stores information about all the Datasources.
		public XmlDocument GetXmlDocument( string pathToXmlDocument )
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities that the file
			// references.
			xmlDocument.XmlResolver = null;
			try
			{
				// A missing file is not an error. An empty document comes back, and
				// SaveDataSourceInfoToXml creates the root element the first time a source is
				// stored.
				if ( System.IO.File.Exists( pathToXmlDocument ) )
				{
					xmlDocument.Load( pathToXmlDocument );
				}
			}
			catch ( System.IO.FileNotFoundException fnfEx )
			{
				throw fnfEx;
			}
			catch ( XmlException xEx )
			{
				throw xEx;
			}
			return xmlDocument;
		} // End of function ( GetXmlDocument )

		// Summary:
		//	Saves Properties given in DataSourceInfo object to 
		//	XmlDocument that is passed.
		public void SaveDataSourceInfoToXml( XmlDocument dataSourceInfoXmlDoc, DataSourceInfo dataSourceInfo )
		{
			// The new Datasource element is built in full before any lookup, so the append and
			// replace branches both insert the same node.
			bool blnExistingNodeFound = false;
			try
			{
				string strProviderTypeName = dataSourceInfo.Provider.ToString();
				string strDataSourceInfoNodeName = DataSourceInfoXml.GetDataSourceInfoNodeName( strProviderTypeName );
				string strDataSourceNodeName = DataSourceInfoXml.GetDataSourceNodeName( strProviderTypeName, dataSourceInfo.Name );

				#region New Datasource node

				// If the Datasource node doesn't already exist then we append this node

				XmlNode childNode = dataSourceInfoXmlDoc.CreateElement( DataSourceInfoXml.CS_XML_ELEMENT_DATASOURCE );
			
				XmlAttribute xmlAttr = dataSourceInfoXmlDoc.CreateAttribute( DataSourceInfoXml.CS_XML_ATTRIBUTE_NAME );
				xmlAttr.Value = dataSourceInfo.Name;
				childNode.Attributes.SetNamedItem( xmlAttr );

				xmlAttr = dataSourceInfoXmlDoc.CreateAttribute( DataSourceInfoXml.CS_XML_ATTRIBUTE_STARTDELIMITER );
				xmlAttr.Value = dataSourceInfo.SqlDelimiters.StartDelimiter;
				childNode.Attributes.SetNamedItem( xmlAttr );

				xmlAttr = dataSourceInfoXmlDoc.CreateAttribute( DataSourceInfoXml.CS_XML_ATTRIBUTE_ENDDELIMITER );
				xmlAttr.Value = dataSourceInfo.SqlDelimiters.EndDelimiter;
				childNode.Attributes.SetNamedItem( xmlAttr );

				xmlAttr = dataSourceInfoXmlDoc.CreateAttribute( DataSourceInfoXml.CS_XML_ATTRIBUTE_FIELDSEPARATOR );
				xmlAttr.Value = dataSourceInfo.SqlDelimiters.FieldSeparator;
				childNode.Attributes.SetNamedItem( xmlAttr );

				// Save encrypted connection string.
				XmlElement connectionStringNode = dataSourceInfoXmlDoc.CreateElement( DataSourceInfoXml.CS_XML_ELEMENT_CONNECTIONSTRING );
				xmlAttr = dataSourceInfoXmlDoc.CreateAttribute( DataSourceInfoXml.CS_XML_ATTRIBUTE_PURE_ODBC );
				// Stored as bool.ToString(), that is "True" or "False", which Convert.ToBoolean
				// reads back in ExtractDataSourceInfoFromXml.
				xmlAttr.Value = dataSourceInfo.PureODBC.ToString();
				connectionStringNode.Attributes.SetNamedItem( xmlAttr );
				// Comments : would be throwing an exception if connectionString is null
				if ( dataSourceInfo.ConnectionString != null )
				{
					// When ConnectionString is null, the element is still written, empty but with
					// its pureodbc attribute.
					connectionStringNode.InnerText = Encryption.EncryptString( dataSourceInfo.StoredConnectionString );
				}
				childNode.AppendChild( connectionStringNode );

				// The variable is reused for the configtype element. The enum name stored here is
				// parsed back ignoring case.
				connectionStringNode = dataSourceInfoXmlDoc.CreateElement( DataSourceInfoXml.CS_XML_ELEMENT_CONFIG_TYPE );
				connectionStringNode.InnerText = dataSourceInfo.ConfigType.ToString();
				childNode.AppendChild( connectionStringNode );

				#endregion End of Datasource node creation

				// Checks if the ds of DataSourceInfo already exsists. 
				XmlNode existingDatasourceNode = dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceNodeName );
				// Entries are keyed by provider type and name together, so the same name under two
				// providers gives two separate entries.
				blnExistingNodeFound = ( existingDatasourceNode != null );

				if ( !blnExistingNodeFound )
				{
					// Selects Existing Datasource
					existingDatasourceNode = dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceInfoNodeName );
					// This is the first source of this provider, so its Datasourceinfo group is
					// created, along with the root if the document has none.
					if ( existingDatasourceNode == null )
					{
						// Creates a new node of Datasources.
						XmlNode dataSourceNode = dataSourceInfoXmlDoc.CreateNode( XmlNodeType.Element, DataSourceInfoXml.CS_XML_ELEMENT_DATASOURCEINFO, string.Empty );
						XmlAttribute attribute = dataSourceInfoXmlDoc.CreateAttribute( string.Empty, DataSourceInfoXml.CS_XML_ATTRIBUTE_SERVERTYPE, string.Empty );
						attribute.Value = strProviderTypeName;
						dataSourceNode.Attributes.SetNamedItem( attribute );
					
						// The document indexer only finds the root when it is a direct child named
						// DatasourcesInfolist.
						XmlElement dataSourceInfoList = dataSourceInfoXmlDoc[DataSourceInfoXml.CS_XML_ELEMENT_DATASOURCESINFOLIST];
						if ( dataSourceInfoList == null ) 
						{
							// "DatasourcesInfolist" node is missing, need to create it as it is required.
							dataSourceInfoList = dataSourceInfoXmlDoc.CreateElement( string.Empty, DataSourceInfoXml.CS_XML_ELEMENT_DATASOURCESINFOLIST, string.Empty );
							// If the document already has a root element with another name, this
							// second root throws.
							dataSourceInfoXmlDoc.AppendChild( dataSourceInfoList );
						}

						// Add new "Datasource" XmlNode to the root "DatasourcesInfolist"
						dataSourceInfoList.AppendChild( dataSourceNode );

						existingDatasourceNode = dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceInfoNodeName );
					}
					// adding new node of Datasource
					existingDatasourceNode.AppendChild( childNode );
				}
				else
				{
					//existingDatasourceNode is the node of DS that has to be replaced.
					XmlNode previousNode = dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceNodeName );
					// The old node is removed and the new one appended, so a replaced entry moves
					// to the end of its group. With duplicate names, only the first match is
					// replaced.
					dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceInfoNodeName ).RemoveChild( previousNode );
					dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceInfoNodeName ).AppendChild( childNode );
				}
			}
			catch ( Exception exc )
			{
				throw exc;
			}
		} // End of function ( SaveDataSourceInfoToXml )	

		// Summary:
		//	This function parses thru the XML and fetches the connection string
		//	it also decrypts the connection string.
		// Note:
		//	If the Datasource node is not found, an ApplicationException is raised.
		public DataSourceInfo ExtractDataSourceInfoFromXml( XmlDocument dataSourceInfoXmlDoc, DataSourceProvider provider, string dataSourceName, int connectionTimeOut )
		{
			string strConnectionString = null;
			DataSourceInfo dataSourceInfo = null;
			try
			{
				string strProviderTypeName = provider.ToString();
				string strDataSourceNodeName = DataSourceInfoXml.GetDataSourceNodeName( strProviderTypeName, dataSourceName );

				// DataSource XML Node that represents the datasource for which connection string is to be fetched.
				XmlNode dataSourceNode = dataSourceInfoXmlDoc.SelectSingleNode( strDataSourceNodeName );
				// These defaults apply when the configtype or connectionstring element is absent.
				ConfigurationType configType = ConfigurationType.DataLink;
				bool blnPureODBC = false;

				// This ApplicationException is not an XmlException, so it passes the catch below
				// unchanged.
				if ( dataSourceNode == null )
				{
					// Raise excepton if the node was not found.
					throw new ApplicationException( "XML Error while retrieving the Datasource list.");
				}
				else
				{
					// Children are matched by element name. Unknown elements are ignored, and a
					// later duplicate overwrites an earlier one.
					foreach ( XmlNode node in dataSourceNode.ChildNodes )
					{
						switch ( node.Name )
						{
							case CS_XML_ELEMENT_CONNECTIONSTRING:
								strConnectionString = Encryption.DecryptString( node.InnerText );
								if ( node.Attributes[CS_XML_ATTRIBUTE_PURE_ODBC] != null )
								{
									// Convert.ToBoolean accepts True or False in any case. Any
									// other text throws FormatException, which is not caught here.
									blnPureODBC = Convert.ToBoolean( node.Attributes[CS_XML_ATTRIBUTE_PURE_ODBC].Value );
								}
								break;
							case CS_XML_ELEMENT_CONFIG_TYPE:
								// Parsing ignores case. An unknown name throws ArgumentException.
								configType = (ConfigurationType)Enum.Parse( typeof( ConfigurationType ), node.InnerText, true );
								break;
						}
					}
				}

				// TimeOut is not kept in the XML; the caller supplies it each time.
				dataSourceInfo = new DataSourceInfo( dataSourceName, provider, strConnectionString, configType, blnPureODBC );
				dataSourceInfo.TimeOut = connectionTimeOut;
				// There could be some more property values that may be missing in the XML.
				// Like the sql delimiters are not supposed to be null or empty.
				if ( ( dataSourceNode.Attributes[CS_XML_ATTRIBUTE_STARTDELIMITER] != null )
					&& ( dataSourceNode.Attributes[CS_XML_ATTRIBUTE_ENDDELIMITER] != null )
					&& ( dataSourceNode.Attributes[CS_XML_ATTRIBUTE_FIELDSEPARATOR] != null ) )
				{
					// The delimiters are replaced only when all three attributes exist. If any is
					// missing, whatever DataSourceInfo holds after construction is kept.
					dataSourceInfo.SqlDelimiters = new SqlDelimiters( dataSourceNode.Attributes[CS_XML_ATTRIBUTE_STARTDELIMITER].Value.ToString(),
						dataSourceNode.Attributes[CS_XML_ATTRIBUTE_ENDDELIMITER].Value.ToString(),
						dataSourceNode.Attributes[CS_XML_ATTRIBUTE_FIELDSEPARATOR].Value.ToString() );
				}
			}
			catch ( XmlException xEx )
			{
				throw xEx;
			}
			return dataSourceInfo;
		} // ExtractDataSourceInfoFromXml ( End of function )
	}
}
