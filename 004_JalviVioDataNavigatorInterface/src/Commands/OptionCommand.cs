/*
 * Shows the user preferences dialog modally for the stored form. Each Execute builds a new dialog,
 * and the call returns only after the user closes it.
 */
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.SchemaBuilder;
using System.Data.OleDb;
using ADODB;
using Infragistics.Win.UltraWinStatusBar;
using JalviVio.ReportEngine.DataExporter;

namespace JalviVio.DataNavigatorInterface.Commands
{
	public class OptionCommand : ICommand
	{
		private Form _form;
	
		public OptionCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public void Execute()
		{
			UserPreferencesDialog userPreferencesDialog = new UserPreferencesDialog(_form);
			userPreferencesDialog.ShowDialog();
		}
	}
}
