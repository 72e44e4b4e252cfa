/*
 * Exports the current query's results to a CSV file. Execute validates the report, builds the SQL
 * from the form with the first flag false, asks for a target file and passes the SQL and data
 * source to a CSV exporter. A validation failure is reported through ValidateReport, and an
 * exporter failure is shown in a message box. An empty SQL string or an empty file name ends the
 * command without output.
 */
using System;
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
	public class SaveReportAsCsvCommand : ICommand
	{
		private Form _form;

		public SaveReportAsCsvCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public void Execute()
		{
			// Get the interface
			DataNavigatorUserInterface ui = (DataNavigatorUserInterface)_form;

			string sql = "";

			try
			{
				ValidateReport.Validate(ui);
				sql = ui.BuildSqlStatement(false, true, true);
				if (sql.Length > 0)
				{
					try
					{
						System.Windows.Forms.SaveFileDialog saveFileDialog = new SaveFileDialog ();
						saveFileDialog.Filter = "CSV Files|*.csv";
						saveFileDialog.Title = "Export Query Results to a CSV File";
						// Only the file name, read after the dialog closes, decides whether the
						// export runs.
						saveFileDialog.ShowDialog();

						// If the file name is not an empty string open it for saving.  
						if(saveFileDialog.FileName.Length > 0) 
						{
							// Saves the Report in a file in comma delimited format
							IDataExporter dataExporter = DataExporterFactory.GetDataExporter(ui.DataSourceInfo, sql, DataExportType.CsvFile);
							dataExporter.SaveToFile( saveFileDialog.FileName);
						}
					}
					catch (DataExporterException err)
					{
						MessageBox.Show("Error while saving as a CSV file.  Error Details:" + System.Environment.NewLine + err.Message, "Export to CSV Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
			catch (ValidateReportException err)
			{
				ValidateReport.DisplayReportError(err.Message);
			}
		}
	}
}
