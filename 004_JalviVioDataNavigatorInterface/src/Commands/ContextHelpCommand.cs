/*
 * Toggles the form's cursor between the Help cursor and the default cursor on each execution.
 */
using System.Windows.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class ContextHelpCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor(s)

        public ContextHelpCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            // Any cursor other than Help, such as a wait cursor, is replaced by Help. Leaving Help
            // always goes to Default, not to the earlier cursor.
            if (_form.Cursor != Cursors.Help)
            {
                _form.Cursor = Cursors.Help;
            }
            else
            {
                _form.Cursor = Cursors.Default;
            }
        }

        #endregion
    }
}
