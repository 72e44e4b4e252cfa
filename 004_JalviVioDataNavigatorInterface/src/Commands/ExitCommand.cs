/*
 * Closes the form handed to the constructor when the command is executed.
 */
using System.Windows.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class ExitCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor(s)

        public ExitCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {
            // Close raises the form's closing events, and a handler can still cancel the close.
            _form.Close();
        }

        #endregion
    }
}
