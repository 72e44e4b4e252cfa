/*
 * Arranges the MDI child windows of the given form in a cascade each time the command is executed.
 */
using System.Windows.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class CascadeCommand: ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor(s)

        public CascadeCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            _form.LayoutMdi(MdiLayout.Cascade);
        }

        #endregion
    }
}
