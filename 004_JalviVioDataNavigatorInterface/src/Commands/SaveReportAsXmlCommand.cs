/*
 * Exports the current query's results to an XML file, following the same steps as the CSV export.
 * Execute validates the report, builds the SQL with the first flag false, asks for a file name and
 * hands the SQL and data source to an XML exporter. A validation failure goes to ValidateReport.
 * An exporter failure or a NotSupportedException is shown in a message box. An empty SQL string or
 * an empty file name ends the command quietly.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using ADODB;
using Infragistics.Win.UltraWinStatusBar;
using Infragistics.Win.UltraWinGrid;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.DataExporter;
using JalviVio.SchemaBuilder;

namespace JalviVio.DataNavigatorInterface.Commands
{
	public class SaveReportAsXmlCommand : ICommand
	{
		private Form _form;

		public SaveReportAsXmlCommand(Form form)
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
						saveFileDialog.Filter = "XML Files|*.xml";
						saveFileDialog.Title = "Export Query Results to an XML File";
						// Only a non-empty file name, read after the dialog closes, decides
						// whether the export runs.
						saveFileDialog.ShowDialog();

						// If the file name is not an empty string open it for saving.  
						if(saveFileDialog.FileName.Length > 0) 
						{
							// Saves the Report in a file in XML format
							IDataExporter dataExporter = DataExporterFactory.GetDataExporter(ui.DataSourceInfo, sql, DataExportType.XmlFile);
							dataExporter.SaveToFile(saveFileDialog.FileName);
						}
					}
					catch (DataExporterException err)
					{
						MessageBox.Show("Error while saving as a Xml file.  Error Details:" + System.Environment.NewLine + err.Message, "Export to Xml Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					catch (NotSupportedException err)
					{
						MessageBox.Show("Error while saving as a Xml file.  Error Details:" + System.Environment.NewLine + err.Message, "Export to Xml Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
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
