/*
 * Validates the main form's report setup and then shows one shared CreateReportDialog modally, set
 * up to use generated SQL. A validation failure is shown as an error message instead.
 */
using System.Windows;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.BIExcelTools;
using JalviVio.ReportEngine;

using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class CreateReportCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Static Data

        /// <summary>
        /// Created lazily by the property below and reused by every command instance, so property
        /// values set on it carry over between showings.
        /// </summary>
        static CreateReportDialog _createReportDialog = null;

        public static CreateReportDialog theCreateReportDialog
        {
            get
            {
                if (_createReportDialog == null)
                {
                    _createReportDialog = new CreateReportDialog();
                }
                return _createReportDialog;
            }
        }


        #endregion

        #region Constructor(s)

        public CreateReportCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            try
            {
                // This throws ValidateReportException on failure, which skips the rest of the try
                // block.
                ValidateReport.Validate((DataNavigatorUserInterface)_form);
                theCreateReportDialog.Form = _form;
                // The source and user SQL are reset on each run because the shared dialog would
                // otherwise keep values from an earlier showing, such as a user-defined query.
                theCreateReportDialog.SqlSource = SqlSource.Generated;
                theCreateReportDialog.UserDefinedSql = string.Empty;
                theCreateReportDialog.ShowDialog();
            }
            catch (ValidateReportException vree)
            {
                // Other exception types are not caught here.
                ValidateReport.DisplayReportError(vree.Message);
            }

        }
        
        #endregion


        
    }
}
