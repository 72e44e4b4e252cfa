/*
 * Validates the report, then shows its SQL in a modal dialog. All three build flags are false
 * here, unlike the preview command, and an empty statement opens no dialog.
 */
using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
	public class ViewSqlCommand : ICommand
	{
		private Form _form;

		public ViewSqlCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public void Execute()
		{
			try 
			{
				DataNavigatorUserInterface ui = (DataNavigatorUserInterface)_form;
				ValidateReport.Validate(ui);
				// Create the SQL string to display
				string sql = ui.BuildSqlStatement(false, false, false);
				if (sql.Length > 0)
				{
					ViewSql viewSqlDialog = new ViewSql(sql);
					viewSqlDialog.ShowDialog();
				}
			}
			catch (ValidateReportException err)
			{
				ValidateReport.DisplayReportError(err.Message);
			}
		}
	}
}
