/*
 * Starts a new query on the main form. If there are unsaved changes, it first offers to save them
 * through SaveReportCommand.SaveBeforeAction. It then restores the window title and clears the
 * grids, and Reset reports whether the last run got that far.
 */
using System;
using System.Windows.Forms;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class NewCommand : ICommand
    {
        #region Private Data

        private Form _form;

        /// <summary>
        /// This flag records whether the last Execute cleared the form. It is false before any
        /// call.
        /// </summary>
        private bool bReset = false;
        #endregion

        #region Constructor(s)

        public NewCommand(Form form)
        {
            _form = form;
        }

        #endregion

        #region Public Methods (Implementation of ICommand)

        public void Execute()
        {
            DataNavigatorUserInterface userInterface = (DataNavigatorUserInterface)_form;
            bool bCancelled = false;
            // The flag is cleared at the start so that a cancelled run reads as false.
            bReset = false;

            if (userInterface.Dirty == true)
            {
                try
                {
                    // An ApplicationException from this call is treated as a cancel, which leaves
                    // the title and grids untouched.
                    SaveReportCommand.SaveBeforeAction(userInterface);
                }
                catch (ApplicationException)
                {
                    bCancelled = true;
                }
            }

            if (bCancelled == false)
            {
                ((DataNavigatorUserInterface)_form).Text = ConfigurationManager.Instance.ApplicationTitle;
                userInterface.ClearGrids();
                bReset = true;
            }
        }

        /// <summary>
        /// This is true only after an Execute that was not cancelled.
        /// </summary>
        public bool Reset
        {
            get
            {
                return bReset;
            }
        }

        #endregion

    }

}
