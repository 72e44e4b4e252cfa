#region Added Reference Directives

using System;
using System.Globalization;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.SchemaBuilder;
#endregion

namespace JalviVio.ReportEngine
{
	//--------------------------------------------------------------------
	public class GenericReportDataLoadHelper: IReportDataLoadHelper
	//--------------------------------------------------------------------
	{
	
		#region Protected Member Variables
		
		protected DataSourcesCollection _dataSources = null;
		protected DataSourceInfo _dataSourceInfo = null;
		protected Schema _schema = null;

		#endregion
		
		#region Constructor / Destructor
		//--------------------------------------------------------------------
		public GenericReportDataLoadHelper()
		//--------------------------------------------------------------------
		{
		}

		#endregion
		
		#region Public Methods
		
		//--------------------------------------------------------------------
		public virtual void SetDataSourceInfo(DataSourceProvider dataSourceProvider, string dataSourceName, 
			string serverName, string databaseName)
		//--------------------------------------------------------------------
		{
			// Reset first so a failed search never leaves the previous query's data source in
			// place.
			_dataSourceInfo = null;

			// This Function will set the _dataSourceInfo Private class variable.
			// This check will attempt to find a configured datasource with the same
			//	datasource name.
			foreach (DataSourceInfo dataSourceInfo in _dataSources)
			{
				// First pass matches by configured name, ignoring case; the first match wins.
				if (string.Compare(dataSourceInfo.Name, dataSourceName, true, CultureInfo.InvariantCulture) == 0)
				{
					_dataSourceInfo = dataSourceInfo;
					break;
				}
			}

			// This check will attempt to find a configured datasource based upon its
			//	actual server and databasename.
			if (_dataSourceInfo == null)
			{
				// Second pass runs only if no name matched, and matches by server and database
				// parsed from each connection string.
				foreach (DataSourceInfo dataSourceInfo in _dataSources)
				{
					ConnectionStringParser connectionStringParser =
						new ConnectionStringParser(dataSourceInfo.ConnectionString);
					bool serverNameMatched = false;
					bool databaseNameMatched = false;

					// If the Server name is an empty string, then this must be
					//	an Access database since NO server must be specified and
					//	our dataSourceInfo.Server() handles both cases.  If this is
					//	the case, then we need to alter our test to still run
					//	correctly.
					if (serverName.Length != 0)
					{
						if (string.Compare(connectionStringParser.DataSource,
							serverName, true, CultureInfo.InvariantCulture) == 0)
						{
							serverNameMatched = true;
						}
					}
					else if (connectionStringParser.DataSource.Length == 0)
					{
						// This will probably be an Access database
						serverNameMatched = true;
					}
					
					// If the Database name is an empty string, then this must be
					//	an Access database since NO database name must be specified and
					//	our dataSourceInfo.DatabaseName() handles both cases.  If this is
					//	the case, then we need to alter our test to still run
					//	correctly.
					if (databaseName.Length != 0)
					{
						if (string.Compare(connectionStringParser.InitialCatalog,
							databaseName, true, CultureInfo.InvariantCulture) == 0)
						{
							databaseNameMatched = true;
						}
					}
					else if (connectionStringParser.InitialCatalog.Length == 0)
					{
						// This will probably be an Access database
						databaseNameMatched = true;
					}

					// Both server and database must match; the first such data source is taken.
					if (serverNameMatched == true)
					{
						if (databaseNameMatched == true)
						{
							_dataSourceInfo = dataSourceInfo;
							break;
						}
					}
				}
			}

			// If we couldn't find a configured datasource, find out why..
			if (_dataSourceInfo == null)
			{
				string exceptionText = string.Empty;
				SelectDataSource selectDataSourceForm = null;
				bool showReportDataLoadFromXmlError = true;
				
				// Build the error message to display the datasource information contained
				//	within the query file that couldn't be found.

				// If there isn't a single datasource configured, then this must be the
				//	first time the user will be configuring sources.  In this case, don't
				//	present the SelectDataSource form but rather just display a MsgBox and
				//	Exception.
				if (_dataSources.Count == 0)
				{
					MessageBox.Show("No DataSources have been configured for the " + EnumUtility.GetDescription(dataSourceProvider) +
						" DataSource provider.  The query file requires a DataSource provider of this type." +
						System.Environment.NewLine + System.Environment.NewLine +
						"To resolve this problem, create a DataSource configuration that matches the query file DataSource configuration.",
						"DataSource Configuration", MessageBoxButtons.OK, MessageBoxIcon.Error,
						MessageBoxDefaultButton.Button1);
				}
				else
				{
					DialogResult dialogResult = DialogResult.None;

					// Prompt the user that no datasource could be automatically
					//	found, yet asking if he/she would like to manually pick
					//	a datasource here.  On Yes, diplay the list of configured
					//	datasources which match the Query Files DataSourceProvider.
					dialogResult = MessageBox.Show(
						"The query file specifies a DataSource configuration that could not be matched to an existing DataSource configuration." +
						System.Environment.NewLine + System.Environment.NewLine +
						"This may occur when one of the following conditions arise:" +
						System.Environment.NewLine +
						" - The DataSource configuration store has changed since the creation of the query file." +
						System.Environment.NewLine +
						" - The DataSource configuration store contains the correct DataSource configuration, but its name does not match the name stored in the query file." +
						System.Environment.NewLine +
						" - The query file DataSource configuration has not yet been created in DataSource configuration store." +
						System.Environment.NewLine + System.Environment.NewLine +
						"Would you like to manually match the query file DataSource configuration to a DataSource configuration found in the DataSource configuration store?",
						"DataSource Configuration", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2);
					
					if (dialogResult == DialogResult.Yes)
					{
						// Create a SelectDataSource Form object, and have it display the
						//	name of the datasource found within the query file.
						selectDataSourceForm = new SelectDataSource(dataSourceProvider, dataSourceName, serverName, databaseName,
							_dataSources);
					
						// Display the SelectDataSource Form.
						dialogResult = selectDataSourceForm.ShowDialog();

						// OK was selected, and a valid datasource must have been selected.
						if ((dialogResult == DialogResult.OK) && (selectDataSourceForm.DataSourceInfo != null))
						{
							// Set the Query Files DataSourceInfo that we will use (the
							//	user selected datasource which will be copied to the
							//	Query Files DataSourceInfo).
							_dataSourceInfo = selectDataSourceForm.DataSourceInfo;

							// The user manually selected a DataSourceInfo, so don't show
							//	the Exception that should be deemed critical.
							showReportDataLoadFromXmlError = false;
						}
					}
				}

				// Display the ReportDataLoadFromXmlErrorException since the user failed
				//	to manually select a DataSourceInfo.
				if (showReportDataLoadFromXmlError == true)
				{
					// If the servername is not empty (and given there are lots of flavors of SQL
					//	Servers out there these days) and the DataSourceReference is not an empty string,
					//	display both in the error box in "servername:databasename"format.
					if ((serverName.Length != 0) && (dataSourceName.Length != 0))
					{
						exceptionText = "Datasource '" + dataSourceName + "' using '" +
							serverName + ":" + databaseName +
							"' could not be found.  The query cannot be loaded unless that datasource is configured.";
					}
					else
					{
						// Otherwise, don't display the servername in the string.
						exceptionText = "Datasource '" + dataSourceName + "' could not be found.  The query cannot be loaded unless that datasource is configured.";
					}

					exceptionText = exceptionText + 
						System.Environment.NewLine + System.Environment.NewLine +
						"Used the DataSource configuration file located at:" +
						_dataSources.DataSourcesFile;
					
					throw new ReportDataLoadFromXmlErrorException(exceptionText);
				}
			}
		}

		#endregion

		#region Public Properties

		//--------------------------------------------------------------------
		public Schema Schema
		//--------------------------------------------------------------------
		{
			get { return _schema; }
		}		

		//--------------------------------------------------------------------
		public DataSourceInfo DataSourceInfo
		//--------------------------------------------------------------------
		{
			get { return _dataSourceInfo; }
		}

		//--------------------------------------------------------------------
		public DataSourcesCollection DataSources
		//--------------------------------------------------------------------
		{
			get { return _dataSources; }
			set { _dataSources = value; }
		}
		
		#endregion
				
	}
}
