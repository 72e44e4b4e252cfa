using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using JalviVio.BEL;

namespace JalviVio.DataNavigatorInterface.Commands
{
    /// <summary>
    /// Removes the selected datasource from the tree, clears the query, and rewrites or deletes the
    /// datasource XML file.
    /// </summary>
    public class DeleteDataSourceCommand:ICommand
    {
        #region Constructor(s)

        public DeleteDataSourceCommand(JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface mainForm)
        {
            _mainForm = mainForm;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {
            //get the datasource info associated with the selected node in the datasource's treeview
            DataSourceInfo dataSourceInfo = _mainForm.DataSourceInfo;

            //if the datasource info is not null, then a row is selected
            if (dataSourceInfo != null)
            {
                //used to reference XML-specific functionality of the datasourceinfo object
                DataSourceInfoXml dataSourceInfoXml = new DataSourceInfoXml();
                //used to hold the xml version of the datasourceinfo object
                XmlDocument xmlDataSourceInfoDoc = new XmlDocument();
                //used to store the path and name of the xml file that persist the datasourceinfo objects
                string dataSourceInForFilePath = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DatasourceInfoFile;
                //will check to determine if any data was saved to it.  thi sis used so that we can delete the .xml file if all of the datasources have been deleted
                bool bIsXmlFileEmpty = true;

                //ask if they are sure the want to delete the datasource
                if (DialogResult.Yes == MessageBox.Show("Are you sure you want to delete the DataSource '" + dataSourceInfo.Name + "'?", "Confirm DataSource Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
                {
                    // SaveBeforeAction signals a cancel by throwing ApplicationException, and this
                    // flag records that cancel.
                    bool bCancelled = false;
                    if (_mainForm.Dirty == true)
                    {
                        try
                        {
                            //If the user says they want to delete the existing connection and if the report needs to be saved, they are warned that it needs to be saved
                            SaveReportCommand.SaveBeforeAction(_mainForm, "You have chosen to delete an existing DataSource.  In order to commit your changes, your query must be cleared.  Would you like to save your query?");
                        }
                        catch (ApplicationException)
                        {
                            bCancelled = true;
                        }
                    }

                    //only execute if the user does not cancel the savebeforeaction window
                    if (bCancelled == false)
                    {
                        //clear the objects on the form (e.g., schema treeview, excel params)
                        _mainForm.SchemaTreeView.ClearTreeView();
                        // The grids and schema tree are cleared before the tree is changed because
                        // the query refers to the datasource being removed.
                        _mainForm.ClearGrids();

                        //iterate through the ultratreeview control of datasource meta data.  each of the parent nodes of this tree object represent a provider.
                        foreach (Infragistics.Win.UltraWinTree.UltraTreeNode providerNode in _mainForm.DataSourcesTreeView.Nodes)
                        {
                            //check each datasource node of this provider
                            for (int i = providerNode.Nodes.Count - 1; i >= 0; i--)
                            {
                                Infragistics.Win.UltraWinTree.UltraTreeNode datasourceNode = providerNode.Nodes[i];
                                //retrieve the node-specific datasourceinfo object
                                JalviVio.DataNavigatorInterface.Controls.DataSourceNode dataSourceNode = (JalviVio.DataNavigatorInterface.Controls.DataSourceNode)datasourceNode.Tag;
                                //compare the node-specific datasourceinfo object with the object that we wish to delete
                                if (dataSourceInfo == dataSourceNode.NodeDataSourceInfo)
                                {
                                    //uncheck object to make sure buttons get disabled

                                    datasourceNode.CheckedState = CheckState.Unchecked;
                                    //remove the node to delete the datasource
                                    datasourceNode.Remove();
                                }
                            }
                        }

                        //check to determine if there are any nodes left
                        foreach (Infragistics.Win.UltraWinTree.UltraTreeNode providerNode in _mainForm.DataSourcesTreeView.Nodes)
                        {
                            //add each remaining datasource node of this provider to the xml document
                            foreach (Infragistics.Win.UltraWinTree.UltraTreeNode datasourceNode in providerNode.Nodes)
                            {
                                //retrieve the node-specific datasourceinfo object
                                JalviVio.DataNavigatorInterface.Controls.DataSourceNode dataSourceNode = (JalviVio.DataNavigatorInterface.Controls.DataSourceNode)datasourceNode.Tag;

                                //convert the datasourceinfo object to xml and place it into the xml string being used to store all datasources
                                dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, dataSourceNode.NodeDataSourceInfo);

                                //set this to False to allow for one time declare an possible save of the xml file
                                bIsXmlFileEmpty = false;
                            }
                        }

                        //if the ltratreview control is empty ,then deletet he xml file to remove the data source file
                        if (bIsXmlFileEmpty == true)
                        {
                            // When no datasource nodes remain, the file is deleted rather than
                            // written with an empty document. File.Delete does not throw if the
                            // file is already missing.
                            File.Delete(dataSourceInForFilePath);

                        }
                        else
                        {
                            //save the datasources to the xml file, which is used for persistance
                            XmlTextWriter xmlDataSourceInfoWriter = new XmlTextWriter(dataSourceInForFilePath, null);
                            // The file is rebuilt from the remaining tree nodes only. The
                            // comparison above is by reference, so every node sharing the deleted
                            // DataSourceInfo instance is removed.
                            xmlDataSourceInfoWriter.Formatting = Formatting.Indented;
                            xmlDataSourceInfoWriter.Indentation = 4;
                            xmlDataSourceInfoDoc.Save(xmlDataSourceInfoWriter);
                            xmlDataSourceInfoWriter.Close();
                            xmlDataSourceInfoWriter = null;
                        }

                        // ClearGrids runs again, after the node removal and unchecking, which may
                        // have raised tree events.
                        _mainForm.ClearGrids();
                        // Clearing the current datasource and disabling the buttons leaves the
                        // form with no datasource selected.
                        _mainForm.DataSourceNode = null;
                        _mainForm.DisableButtons();
                    }
                }
            }
            else
            {
                // Reached when no datasource is selected, so nothing is asked or saved.
                MessageBox.Show("Select a DataSource prior to attempting to delete a DataSource.", "DataSource Delete Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        #endregion

        #region Private Data

        //will be filled with a reference to the 'mainForm' object so that we can access the public methods of that object needed by this command
        JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface _mainForm = null;

        #endregion
    }
}
