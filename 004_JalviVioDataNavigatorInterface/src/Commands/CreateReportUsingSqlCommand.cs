/*
 * Opens a new CreateExcelReportUsingQuery dialog for the main form when a datasource is selected.
 * Otherwise it shows an error message box.
 */
using System.Windows.Forms;

using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class CreateReportUsingSqlCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor(s)

        public CreateReportUsingSqlCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            // A null DataSourceInfo means no datasource is selected. The cast requires the form to
            // be a DataNavigatorUserInterface.
            if (((DataNavigatorUserInterface)_form).DataSourceInfo != null)
            {
                // A fresh dialog is created on each run, unlike the shared dialogs of the report
                // commands.
                CreateExcelReportUsingQuery createExcelReportUsingQuery = new CreateExcelReportUsingQuery((DataNavigatorUserInterface)_form);
                createExcelReportUsingQuery.ShowDialog();
            }
            else
            {
                MessageBox.Show("A datasource must be selected before query can execute.  Please select a datasource and try again.", "Error",  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
        
    }
}
