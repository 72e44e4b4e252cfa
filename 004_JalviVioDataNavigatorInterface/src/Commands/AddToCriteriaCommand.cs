/*
 * Adds the nodes selected in the main form's schema tree to the criteria grid. Only table, field
 * and view nodes are passed to CriteriaUltraGrid.AddNode. The first false return ends the loop, so
 * any later selected nodes are not added.
 */
using System.Windows.Forms;
using System.Windows;
using Infragistics.Win.UltraWinTree;

using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class AddToCriteriaCommand: ICommand
    {
        #region Private Data

        private Form _form;
        private NodeSource _nodeSource;

        #endregion

        #region Constructor(s)

        public AddToCriteriaCommand(Form form, NodeSource nodeSource)
        {
            _form = form;
            _nodeSource = nodeSource;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            // The cast throws if the form given to the constructor is not a
            // DataNavigatorUserInterface.
            DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface)_form;

            // Only the schema tree is handled as a source. Any other NodeSource value does
            // nothing.
            switch (_nodeSource)
            {
                case NodeSource.SchemaTreeView:
                    foreach (UltraTreeNode node in mainForm.SchemaTreeView.TreeView.SelectedNodes)
                    {
                        // Short-circuit evaluation means AddNode runs only for the three node
                        // types, and other node types are skipped without stopping the loop.
                        if ((node is UltraTableTreeNode || node is UltraFieldTreeNode || node is UltraViewTreeNode) && !CriteriaUltraGrid.AddNode(mainForm, node))
                        {
                            break;
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
