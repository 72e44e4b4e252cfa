/*
 * Adds the nodes selected in the main form's schema tree to the relationship grid through
 * RelationshipUltraGrid.AddNode. Only table, field and view nodes are passed on. A false return
 * from AddNode stops processing of the remaining selected nodes.
 */
using System.Windows.Forms;
using System.Windows;
using Infragistics.Win.UltraWinTree;

using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
    public class AddToRelationshipCommand: ICommand
    {
        #region Private Data

        private Form _form;
        private NodeSource _nodeSource;

        #endregion

        #region Constructor(s)

        public AddToRelationshipCommand(Form form, NodeSource nodeSource)
        {
            _form = form;
            _nodeSource = nodeSource;
        }

        #endregion

        #region Public Methods (Implementation of IDialogHelper)

        public void Execute()
        {
            // The cast throws if the stored form is not a DataNavigatorUserInterface.
            DataNavigatorUserInterface _mainForm = (DataNavigatorUserInterface)_form;

            // Any source other than the schema tree leaves the grid unchanged.
            switch (_nodeSource)
            {
                case NodeSource.SchemaTreeView:
                    foreach (UltraTreeNode node in _mainForm.SchemaTreeView.TreeView.SelectedNodes)
                    {
                        // AddNode is called only when the node is one of the three accepted types.
                        // Other nodes are skipped and the loop continues.
                        if ((node is UltraTableTreeNode || node is UltraFieldTreeNode || node is UltraViewTreeNode) && !RelationshipUltraGrid.AddNode(_mainForm, node))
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
