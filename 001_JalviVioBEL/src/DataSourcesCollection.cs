/*
 * Holds DataSourceInfo objects in an ArrayList, either empty for later Add calls or filled from an
 * XML file for one server type. The loading constructor checks that the file exists, then selects
 * every Datasource node under that server type and rebuilds each one through DataSourceInfoXml by
 * its name attribute. A private enumerator walks the list through the range-checked indexer.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Xml;
using System.IO;
using System.Data.OleDb;

namespace JalviVio.BEL
{
	/// <summary>
	/// Collection for manipulating DataSourceInfo objects.
	/// </summary>
	public class DataSourcesCollection : IEnumerable
	{
		ArrayList DataSourceCollection;
		public DataSourcesCollection ( string dataSourcesFile )
		{
			_dataSourcesFile = dataSourcesFile;
			DataSourceCollection = new ArrayList();
		}

		private string _dataSourcesFile = string.Empty;

		public DataSourcesCollection( string FileName, string ServerType, int timeout )
		{
			_dataSourcesFile = FileName;

			if ( !File.Exists( FileName ) )
			{
				throw new FileNotFoundException ("Can not find the file specified",FileName);
			}
			DataSourceCollection = new ArrayList();
			MakeDataSourceCollection( FileName, ServerType, timeout );
			
		}
		//First parameter can contain location of .dtp file.
		//Second parameter can contain the Server or data Provider type.
		private void MakeDataSourceCollection( string FileName, string ServerType, int timeout )
		{
			try
			{
				DataSourceInfoXml dataSourceInfoXml = new DataSourceInfoXml();
				XmlDocument dataSourceInfoXmlDoc = new XmlDocument();
				dataSourceInfoXmlDoc.XmlResolver = null;
				dataSourceInfoXmlDoc.Load( FileName );

				//Querying all the Nodes of the selected provider type.
				string strNodeNameToProcess = DataSourceInfoXml.GetDataSourceNodeName( ServerType, string.Empty );
				// An empty name leaves the XPath without a name filter, so this selects all
				// Datasource nodes of the server type.
				XmlNodeList DataSourceNodeList = dataSourceInfoXmlDoc.SelectNodes( strNodeNameToProcess );
				// The parse ignores case; a server type that is no enum name throws
				// ArgumentException, which the catch below does not convert.
				DataSourceProvider dSP = (DataSourceProvider) Enum.Parse( typeof( DataSourceProvider ), ServerType, true );
				//Looping through the XmlNodeList and retrurning the attributes to our structures.
				foreach ( XmlNode DataSourceNode in DataSourceNodeList )
				{
					// Every Datasource node needs a name attribute; the lookup by name returns the
					// first matching node, so two nodes sharing a name both yield that first
					// node's settings.
					string name = DataSourceNode.Attributes.GetNamedItem ( "name" ).Value;
					DataSourceInfo DSInfo = dataSourceInfoXml.ExtractDataSourceInfoFromXml( dataSourceInfoXmlDoc, dSP, name, timeout );
					DataSourceCollection.Add ( DSInfo );
				}
			}
			catch ( XmlException xmEx )
			{
				// Only XML parse errors are rewrapped as NotSupportedException; other failures
				// propagate unchanged.
				throw new NotSupportedException("Error while loading the Datasources. Error: " + xmEx.Message);
			}
		}

		public int Count
		{
			get { return DataSourceCollection.Count; }
		}

		public string DataSourcesFile
		{
			get { return _dataSourcesFile; }
		}

		public void Add ( DataSourceInfo dataSourceInfo )
		{
			DataSourceCollection.Add( dataSourceInfo );
		}

		public IEnumerator GetEnumerator()
		{
			return new DataSourcesEnumerator(this);
		}

		public DataSourceInfo this[int index]
		{
			get 
			{ 
				if( index < 0 || index >= DataSourceCollection.Count )
				{
					throw new ArgumentOutOfRangeException();
				}

				return (DataSourceInfo)DataSourceCollection[index];
			}
			// The setter has no range check of its own and relies on ArrayList throwing
			// ArgumentOutOfRangeException.
			set { DataSourceCollection[index] = value; }
		}

		private class DataSourcesEnumerator : IEnumerator
		{
			DataSourcesCollection _DataSources;
			int _index;

			public DataSourcesEnumerator( DataSourcesCollection DataSourcesRecords )
			{
				_DataSources = DataSourcesRecords;
				// Starts before the first item, so the first MoveNext moves to index 0.
				_index = -1;
			}

			public bool MoveNext()
			{
				_index++;
				if( _index >= _DataSources.DataSourceCollection.Count )
					return false;
			
				return true;
			}

			public void Reset()
			{
				_index = -1;
			}

			public object Current
			{
				// Reads through the indexer, so reading Current before the first MoveNext or after
				// the end throws ArgumentOutOfRangeException.
				get { return _DataSources[_index]; }
			}
		}
	}
}
