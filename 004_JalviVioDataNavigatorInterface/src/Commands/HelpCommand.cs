/*
 * Holds two commands that each open a fresh modal window: HelpCommand shows frmHelp and
 * AboutCommand shows About.
 */
using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class HelpCommand :ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor

        public HelpCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute() 
        {         
            // A new help window is created on each call. ShowDialog blocks until the user closes
            // it.
            frmHelp helpForm = new frmHelp();
            helpForm.ShowDialog();          
        }

        #endregion
    }

    public class AboutCommand : ICommand
    {
        #region Private Data

        private Form _form;

        #endregion

        #region Constructor(s)

        public AboutCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {

            // A new About window is created on each call and shown modally, so execution waits
            // here until it closes.
            About aboutForm = new About();
            aboutForm.ShowDialog();


        }

        #endregion
    }
}
