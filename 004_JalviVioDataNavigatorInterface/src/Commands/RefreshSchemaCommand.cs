using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Reloads the schema tree after confirmation, which also empties the query grids.
	/// </summary>
	public class RefreshSchemaCommand : ICommand
	{
		DataNavigatorUserInterface _mainUI = null;

		public RefreshSchemaCommand(Form form)
		{
			_mainUI = (DataNavigatorUserInterface)form;
		}

		/// <summary>
		/// Refresh the schema tree.
		/// </summary>
		public void Execute()
		{
			// Passing a null owner means the message box is not parented to the main form.
			DialogResult result = MessageBox.Show(null, "Refreshing the database schema view will also clear your selection, do you wish to continue?" , "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (DialogResult.Yes == result)
			{
				//Store the current status text
				string strStoredStatusBarText = _mainUI.StatusBar.Panels["Status"].Text;

				// Yes - refresh the schemas
				_mainUI.SchemaTreeView.RefreshSchema();

				// Clear the selection and relationship grids
				_mainUI.ReportDataSet.SelectionDataTable.ClearTable();
				// All three tables are cleared because the old selections may no longer match the
				// refreshed schema.
				_mainUI.ReportDataSet.RelationshipDataTable.ClearTable();
				_mainUI.ReportDataSet.CriteriaDataTable.ClearTable();

				//Restore the statusbar text
				_mainUI.StatusBar.Panels["Status"].Text = strStoredStatusBarText;
			}
		}
	}
}
