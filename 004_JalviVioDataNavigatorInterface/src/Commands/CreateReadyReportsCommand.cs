/*
 * Validates the main form for ready reports and, if that passes, shows one shared
 * CreateReadyReportsDialog modally. A validation failure is reported as an error message instead.
 */
using System.Windows.Forms;

using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class CreateReadyReportsCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Static Data

        /// <summary>
        /// This static field is created on the first read of the property and then reused by every
        /// command instance, so the dialog object persists between showings.
        /// </summary>
        static CreateReadyReportsDialog _createReadyReportsDialog = null;

        public static CreateReadyReportsDialog theCreateReadyReportsDialog
        {
            get
            {
                if (_createReadyReportsDialog == null)
                {
                    _createReadyReportsDialog = new CreateReadyReportsDialog();
                }
                return _createReadyReportsDialog;
            }
        }

        
        #endregion

        #region Constructor(s)

        public CreateReadyReportsCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            try
            {
                // Validation runs first and throws on failure, so the dialog is neither retargeted
                // nor shown.
                ValidateReport.ValidateReadyReports((DataNavigatorUserInterface)_form);
                // The owning form is set before every showing because the shared dialog may last
                // have been used with another form.
                theCreateReadyReportsDialog.Form = _form;
                theCreateReadyReportsDialog.ShowDialog();
            }
            catch (ValidateReportException vree)
            {
                // Only ValidateReportException is caught, so other exceptions propagate to the
                // caller.
                ValidateReport.DisplayReportError(vree.Message);
            }
        }

        #endregion

        
    }
}
