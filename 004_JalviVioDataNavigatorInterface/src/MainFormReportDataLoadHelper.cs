/*
 * Resolves a saved query's data source against the main form's data sources tree and makes it
 * current. SelectDataSource finds the top-level node whose Tag matches the provider, fills the
 * inherited collection from that node's children, and lets the base SetDataSourceInfo pick an
 * entry. It then loads, checks and stores the child node holding that entry. The override below
 * runs this search and turns a miss into ReportDataLoadFromXmlErrorException.
 */
using System;
using System.Windows.Forms;

using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.SchemaBuilder;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface
{
	/// <summary>
	/// Summary description for MainFormReportDataLoadHelper.
	/// </summary>
	public class MainFormReportDataLoadHelper : GenericReportDataLoadHelper
	{
		private DataNavigatorUserInterface _mainForm = null;

		public MainFormReportDataLoadHelper(DataNavigatorUserInterface mainForm) : base()
		{
			_mainForm = mainForm;
		}

		public bool SelectDataSource(DataSourceProvider provider, string dataSourceName, string serverName, string databaseName)
		{
			string message = string.Empty;
			bool ret = false;

			try
			{
				// Every top-level node's Tag must be a DataSourceProvider and every child's Tag a
				// DataSourceNode, or the casts throw InvalidCastException.
				foreach(Infragistics.Win.UltraWinTree.UltraTreeNode uNode in _mainForm.DataSourcesTreeView.Nodes)
				{
					DataSourceProvider providerInfo = (DataSourceProvider)uNode.Tag;
					if(providerInfo == provider)
					{
							// The collection starts empty (the file name only names it in error
							// messages) and is filled with this provider's child nodes, so the
							// lookup can only return one of these nodes' sources.
							this._dataSources = new DataSourcesCollection(Application.StartupPath + ConfigurationManager.Instance.DatasourceInfoFile);

							foreach(Infragistics.Win.UltraWinTree.UltraTreeNode cNode in uNode.Nodes)
							{
								DataSourceNode sNode = (DataSourceNode)cNode.Tag;
								_dataSources.Add(sNode.NodeDataSourceInfo);
							}

							// Calls the base implementation directly, so the override below, which
							// itself calls this method, does not recurse.
							base.SetDataSourceInfo(provider, dataSourceName, serverName, databaseName);

							foreach(Infragistics.Win.UltraWinTree.UltraTreeNode cNode in uNode.Nodes)
							{
								DataSourceNode sNode = (DataSourceNode)cNode.Tag;
								if(sNode.NodeDataSourceInfo == this.DataSourceInfo)
								{
									message = cNode.Text;
									_mainForm.DataSourceNode = sNode;

									// The schema is built only the first time; later selections
									// reuse the node's stored NodeSchema and Database.
									if (sNode.NodeDataSourceInfo.Database == null)
									{
										sNode.NodeSchema = new Schema(sNode.NodeDataSourceInfo, _mainForm.StatusBar, _mainForm.UserPreferences);
										sNode.NodeDataSourceInfo.Database =	sNode.NodeSchema.GetTablesAndViews();	
									}

									// The node ends up Checked; a node that is already checked is
									// left unchanged.
									if(cNode.CheckedState == System.Windows.Forms.CheckState.Unchecked)
									{
										cNode.CheckedState = System.Windows.Forms.CheckState.Unchecked;
										cNode.CheckedState = System.Windows.Forms.CheckState.Checked;
									}

									this._dataSourceInfo = sNode.NodeDataSourceInfo;
									this._schema = sNode.NodeSchema;
									ret = true;
									break;
								}
							}

							// Stops after the matching provider even when none of its children
							// matched, which leaves ret false.
							break;
					}
				}
			}
			catch (ServerException serverException)
			{
				// Both catch blocks write a short form of the error to the status bar and rethrow
				// the full text as ReportDataLoadFromXmlErrorException; other exceptions pass
				// through unchanged.
				string errorMessage = "Error Connecting to '" + message + "'." + Environment.NewLine + Environment.NewLine + serverException.Message;
				_mainForm.StatusBar.Panels["Status"].Text = "Error Connecting to '" + message + "'";

				throw new ReportDataLoadFromXmlErrorException(errorMessage);
			}
			catch (SchemaErrorException schemaException)
			{
				string errorMessage = "Error retrieving Schema for '" + message + "'." + Environment.NewLine + Environment.NewLine + schemaException.Message;
				_mainForm.StatusBar.Panels["Status"].Text = "Error retrieving Schema for '" + message + "'";
				
				throw new ReportDataLoadFromXmlErrorException(errorMessage);
			}

			return ret;
		}

		public override void SetDataSourceInfo(DataSourceProvider dataSourceProvider, string dataSourceName, string serverName, string databaseName)
		{
			bool dataSourceFound = SelectDataSource(dataSourceProvider, dataSourceName, serverName, databaseName);
			_mainForm.CursorState(System.Windows.Forms.Cursors.WaitCursor);

			if (!dataSourceFound)
			{
				string message;
				// The server and database appear in the message only when both the server and data
				// source names are non-empty; both names must be non-null.
				if (serverName.Length > 0 && dataSourceName.Length > 0)
					message = "Datasource '" + dataSourceName + "' using '" + serverName + ":" + databaseName + "' could not be found.  The query cannot be loaded unless that datasource is configured." ;
				else
					message = "Datasource '" + dataSourceName + "' could not be found.  The query cannot be loaded unless that datasource is configured.";

				throw new ReportDataLoadFromXmlErrorException(message);
			}
		}
		
	}
}
