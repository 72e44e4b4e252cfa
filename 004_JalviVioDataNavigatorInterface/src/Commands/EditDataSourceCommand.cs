using System;
using System.Windows.Forms;
using System.Xml;


using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    /// <summary>
    /// Edits the selected datasource through the wizard and rewrites the datasource XML file from
    /// the tree. A provider change moves the node under its new provider.
    /// </summary>
    public class EditDataSourceCommand: ICommand
    {
        #region Constructor(s)

        //gets a reference to the 'mainForm' so that it can be used later to access the ultratreeview control and methods
        public EditDataSourceCommand(DataNavigatorUserInterface mainForm)
        {
            _mainForm = mainForm;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {
            //will be used to launch the datasource configuration wizard
            DataSourceConfigurationWizard wizard = null;
            //will be used to capture the node that is edited.  it is needed later to set the treeview with the node highlighted
            Infragistics.Win.UltraWinTree.UltraTreeNode nodeEdited = null;
            //the datasource details of the selected (ie, to be edited) datasource
            DataSourceInfo dataBeingEditedInfo = _mainForm.DataSourceInfo;

            //if the datasource info object is null, then no datasouce is is selected
            if (dataBeingEditedInfo != null)
            {
                //create an instance of the datasource wizard for the datasource being edited
                wizard = new DataSourceConfigurationWizard(_mainForm, dataBeingEditedInfo);

                //show dialog and make sure the user selects ok , not cancel
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    //by default, assume that the user does not cancel
                    bool bCancelled = false;
                    //check to determine that there are no errors.  wrap this in a try-catch, becasue the SaveBeforeAction method may throw an error to say that it has been cancelled. 
                    if (_mainForm.Dirty == true)
                    {
                        // Cancelling the save prompt throws ApplicationException. The grids are
                        // cleared only when the user does not cancel.
                        try
                        {
                            //If the user says they want to edit the existing connection and if the report needs to be saved, they are warned that it needs to be saved
                            SaveReportCommand.SaveBeforeAction(_mainForm, "You have chosen to edit an existing DataSource.  In order to commit your changes, your query must be cleared.  Would you like to save your query?");
                            // When the form is not dirty the grids are not cleared here, so the
                            // query stays bound to the edited datasource.
                            _mainForm.ClearGrids();
                            //bCancelled will stay false
                        }
                        catch (ApplicationException)
                        {
                            bCancelled = true;
                        }
                    }
                    //only execute if the user does not cancel the savebeforeaction window
                    if (bCancelled == false)
                    {
                        //used to reference XML-specific functionality of the datasourceinfo object
                        DataSourceInfoXml dataSourceInfoXml = new DataSourceInfoXml();
                        //used to hold the xml version of the datasourceinfo object
                        XmlDocument xmlDataSourceInfoDoc = new XmlDocument();
                        //used to store the path and name of the xml file that persist the datasourceinfo objects
                        string dataSourceInForFilePath = System.Windows.Forms.Application.StartupPath + ConfigurationManager.Instance.DatasourceInfoFile;

                        //iterate through the ultratreeview control of datasource meta data.  each of the parent nodes of this tree object represent a provider.
                        foreach (Infragistics.Win.UltraWinTree.UltraTreeNode providerNode in _mainForm.DataSourcesTreeView.Nodes)
                        {
                            // retreive the provider information from the 'Tag' property of the current provider node
                            DataSourceProvider provider = (DataSourceProvider)providerNode.Tag;

                            //node of this provider to remove once its Nodes collection is no longer being enumerated
                            Infragistics.Win.UltraWinTree.UltraTreeNode nodeToRemove = null;

                            //check each datasource node of this provider
                            foreach (Infragistics.Win.UltraWinTree.UltraTreeNode datasourceNode in providerNode.Nodes)
                            {
                                //retrieve the node-specific datasourceinfo object
                                JalviVio.DataNavigatorInterface.Controls.DataSourceNode dataSourceNode = (JalviVio.DataNavigatorInterface.Controls.DataSourceNode)datasourceNode.Tag;

                                //compare the node-specific datasourceinfo object with the object that is being edited
                                if (dataBeingEditedInfo == dataSourceNode.NodeDataSourceInfo)
                                {
                                    //if the providers are same, then update node name or condition and save
                                    if (dataBeingEditedInfo.Provider == wizard.UpdatedDataSourceInfo.Provider)
                                    {
                                        //update the tag for this node to include the new datasourceinfo object.
                                        _mainForm.DataSourceNode = new DataSourceNode(wizard.UpdatedDataSourceInfo);
                                        // Same provider: the node is updated in place, keeping its
                                        // position, and its Tag is the same object as the form's
                                        // DataSourceNode.
                                        datasourceNode.Text = wizard.UpdatedDataSourceInfo.Name;
                                        datasourceNode.Tag = _mainForm.DataSourceNode;
                                        //add the report to xml so that datasource and its details will be persisted
                                        dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, wizard.UpdatedDataSourceInfo);
                                        // The edited node is deselected and unchecked here and
                                        // reselected at the end, so selection events fire with the
                                        // updated Tag.
                                        datasourceNode.Selected = false;
                                        datasourceNode.CheckedState = CheckState.Unchecked;
                                        //caches this node for later
                                        nodeEdited = datasourceNode;
                                    }
                                    else
                                    {
                                        //remove the node
                                        datasourceNode.CheckedState = CheckState.Unchecked;
                                        // Provider changed: the old node is removed, and the node
                                        // under the new provider is added by the block below.
                                        // The node is removed after its parent's Nodes collection
                                        // has been enumerated.
                                        nodeToRemove = datasourceNode;
                                    }
                                }
                                else
                                {
                                    //add the rest of the nodes to the xml object, which will be used to save the updated info to the xml file to persist the changes
                                    dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, dataSourceNode.NodeDataSourceInfo);
                                }
                            }

                            if (nodeToRemove != null)
                            {
                                nodeToRemove.Remove();
                            }

                            //compare the provider retrieved from the Tag property with the provider stored in the wizard's upatedDataSourceInfo object after the wizard completes
                            if ((dataBeingEditedInfo.Provider != wizard.UpdatedDataSourceInfo.Provider) && (provider == wizard.UpdatedDataSourceInfo.Provider))
                            {
                                //update the tag for this node to include the new datasourceinfo object.
                                _mainForm.DataSourceNode = new JalviVio.DataNavigatorInterface.Controls.DataSourceNode(wizard.UpdatedDataSourceInfo);
                                //add the report to xml so that datasource and its details will be persisted
                                dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, wizard.UpdatedDataSourceInfo);

                                //add a new node so that the datasource will be displayed in the treeview
                                nodeEdited = providerNode.Nodes.Add();

                                //place the name of the new datasource into the node
                                nodeEdited.Text = wizard.UpdatedDataSourceInfo.Name;

                                //set an object to it which will contain the datasource details for that datasource when it is selected in the interface
                                nodeEdited.Tag = _mainForm.DataSourceNode;

                                //add the node-specific style to the node
                                nodeEdited.Override.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.ThemedEllipsis;

                                //add the node-specific appearance to the node
                                nodeEdited.Override.NodeAppearance = _mainForm.DataSourcesTreeView.Appearances["DBIcon"];
                            }
                        }

                        //save the datasources to the xml file, which is used for persistance
                        XmlTextWriter xmlDataSourceInfoWriter = new XmlTextWriter(dataSourceInForFilePath, null);
                        // This document holds every untouched datasource plus one entry for the
                        // edited datasource, written either in place or under its new provider.
                        xmlDataSourceInfoWriter.Formatting = Formatting.Indented;
                        xmlDataSourceInfoWriter.Indentation = 4;
                        xmlDataSourceInfoDoc.Save(xmlDataSourceInfoWriter);
                        // Close is reached only if Save succeeds.
                        xmlDataSourceInfoWriter.Close();

                        //expand the tree to make sure that the node is visible if this is a new daasource
                        if (nodeEdited != null)
                        {
                            // nodeEdited is null only when no tree node matched the edited info,
                            // or when the new provider has no node in the tree.
                            nodeEdited.Selected = true;
                            nodeEdited.BringIntoView();
                            // ExpandAll makes sure a node moved under another provider is visible.
                            _mainForm.DataSourcesTreeView.ExpandAll();
                        }

                    }
                }
            }
            else
            {
                // Reached when no datasource is selected. The wizard is not opened.
                MessageBox.Show("Select a DataSource prior to attempting to edit a DataSource.", "DataSource Edit Error", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }
        #endregion

        #region Private Data

        //will be filled with a reference to the 'mainForm' object so that we can access the public methods of that object needed by this command
        JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface _mainForm = null;

        #endregion
    }
}
