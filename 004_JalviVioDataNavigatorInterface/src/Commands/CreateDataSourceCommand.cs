using System.Windows.Forms;
using System.Xml;


using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    /// <summary>
    /// Runs the configuration wizard for a new datasource, then rebuilds the whole datasource XML
    /// file from the tree plus the new entry.
    /// </summary>
    public class CreateDataSourceCommand: ICommand
    {
        #region Constructor(s)

        //gets a reference to the 'mainForm' so that it can be used later to access the ultratreeview control and methods
        public CreateDataSourceCommand(DataNavigatorUserInterface mainForm)
        {
            _mainForm = mainForm;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {
            //creating an instance of the DataSourceConfiguration Wizard, passing the 'mainForm' to it
            DataSourceConfigurationWizard wizard = new DataSourceConfigurationWizard(_mainForm, (DataSourceInfo) null);

            //launch the form
            if (wizard.ShowDialog() == DialogResult.OK)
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

                    //add each existing datasource of this provider to the xml document
                    foreach (Infragistics.Win.UltraWinTree.UltraTreeNode dataSourceNode in providerNode.Nodes)
                    {
                        // Every child node of a provider must carry a DataSourceNode in its Tag,
                        // otherwise this cast throws.
                        DataSourceNode dsNode = (DataSourceNode)dataSourceNode.Tag;

                        //convert the datasourceinfo object to xml and place it into the xml string being used to store all datasources
                        dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, dsNode.NodeDataSourceInfo);
                    }

                    //compare the provider retrieved from the Tag property with the provider stored in the wizard's upatedDataSourceInfo object after the wizard completes
                    if (provider == wizard.UpdatedDataSourceInfo.Provider)
                    {
                        //add the new or edited datasourceInfo object to an xml object
                        dataSourceInfoXml.SaveDataSourceInfoToXml(xmlDataSourceInfoDoc, wizard.UpdatedDataSourceInfo);

                        //add a new node so that the datasource will be displayed in the treeview
                        Infragistics.Win.UltraWinTree.UltraTreeNode childNode = providerNode.Nodes.Add();

                        //place the name of the new datasource into the node
                        childNode.Text = wizard.UpdatedDataSourceInfo.Name;

                        //set an object to it which will contain the datasource details for that datasource when it is selected in the interface
                        childNode.Tag = new DataSourceNode(wizard.UpdatedDataSourceInfo);

                        //add the node-specific style to the node
                        childNode.Override.NodeStyle = Infragistics.Win.UltraWinTree.NodeStyle.ThemedEllipsis;

                        //add the node-specific appearance to the node
                        childNode.Override.NodeAppearance = _mainForm.DataSourcesTreeView.Appearances["DBIcon"];
                    }
                }

                //save the datasources to the xml file, which is used for persistance
                XmlTextWriter xmlDataSourceInfoWriter = new XmlTextWriter(dataSourceInForFilePath, null);
                // The whole file is rewritten from the document built above. Any entry that is not
                // in the tree at this point is lost from the file.
                xmlDataSourceInfoWriter.Formatting = Formatting.Indented;
                xmlDataSourceInfoWriter.Indentation = 4;
                xmlDataSourceInfoDoc.Save(xmlDataSourceInfoWriter);
                // The writer is closed only on success. If Save throws, the file handle stays
                // open.
                xmlDataSourceInfoWriter.Close();

                // ExpandAll makes the newly added node visible under its provider.
                _mainForm.DataSourcesTreeView.ExpandAll();
            }
        }
        #endregion

        #region Private Data

        //will be filled with a reference to the 'mainForm' object so that we can access the public methods of that object needed by this command
        JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface _mainForm = null;

        #endregion
    }
}
