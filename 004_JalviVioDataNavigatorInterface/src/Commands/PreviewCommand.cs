using System;
using System.Windows.Forms;
using System.Globalization;
using Infragistics.Win.UltraWinGrid;
using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.SchemaBuilder;
using System.Data.OleDb;
using ADODB;
using Infragistics.Win.UltraWinStatusBar;
using JalviVio.ReportEngine.DataExporter;

namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Runs the current query and fills the preview grid, the row-count status panel and the XML
	/// preview text.
	/// </summary>
	public class PreviewCommand : ICommand
	{
		private Form _form;
		private string _XmlFile="";
		public PreviewCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public string XmlFile
		{
			get{return _XmlFile;}
			set{_XmlFile = value;}
		}

		public void Execute()
		{
			DataNavigatorUserInterface ui = (DataNavigatorUserInterface)_form;

			string sql = "";

			// Show the users the work is being done
			try
			{
				ui.CursorState(Cursors.WaitCursor);
				ValidateReport.Validate(ui);
				// The flags passed here differ from the export commands (false, true, true) and
				// from View SQL (false, false, false).
				sql = ui.BuildSqlStatement(true, true, true);
				if (sql.Length > 0)
				{
					JalviVio.SchemaBuilder.Server server = new Server(ui.DataSourceInfo);
					OleDbDataAdapter dataAdapter = new OleDbDataAdapter();
					_Recordset recordset = null;

					// Create the data set and populate it
					System.Data.DataSet dbDataSet = new System.Data.DataSet("Xml");
					dbDataSet.Locale = CultureInfo.InvariantCulture;
					// Adds an unnamed table at index 0, which the adapter fills and every later
					// step reads.
					dbDataSet.Tables.Add();

					try
					{
						// Open the recordset object with the SQL statement
						server.Connect();
						recordset = server.OpenRecordSet(sql);

						// Fill the dataset table with data from the recordset
						dataAdapter.Fill(dbDataSet.Tables[0], recordset);

						// Columns are made read-only so the preview grid cannot be edited.
						foreach (System.Data.DataColumn dataColumn in dbDataSet.Tables[0].Columns)
						{
							dataColumn.ReadOnly = true;
						}
						// Populate the preview grid with data from the dataset table and update
						ui.PreviewGrid.DataSource = null;
						ui.PreviewGrid.DataSource = dbDataSet.Tables[0];
						ui.PreviewGrid.Update();

						// Determine total number of rows returned from the query
						int rows = SqlUtility.CountRows(ui.DataSourceInfo.ConnectionString, sql);
						// A count of -1 or 0 is treated as unknown, and only the preview count is
						// shown. Example: 100 of 5000 row(s) when 5000 is known.
						if (rows != -1 && rows!=0)
						{
							ui.StatusBar.Panels["PreviewRowCount"].Text = string.Format(CultureInfo.InvariantCulture, "{0} of {1} row(s) in preview", dbDataSet.Tables[0].Rows.Count, rows);
						}
						else
						{
							ui.StatusBar.Panels["PreviewRowCount"].Text = string.Format(CultureInfo.InvariantCulture, "{0} row(s) in preview", dbDataSet.Tables[0].Rows.Count);
						}

						ui.XmlPreviewText=dbDataSet.GetXml();
					}
					catch (ServerException err)
					{
						MessageBox.Show("Error executing SQL statement. Error details:" + System.Environment.NewLine + err.Message, "Preview Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					catch (Exception err)
					{
						MessageBox.Show("Error executing SQL statement. Error details:" + System.Environment.NewLine + err.Message, "Preview Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally 
					{
						// Close the recordset object
						if (recordset != null)
						{
							// The finally block runs on failure as well, so the recordset is
							// closed and the server disconnected even when the query throws.
							recordset.Close();
						}
						// Disconnect from the server
						if (server != null)
						{
							server.Disconnect();
						}

					}
				}
			}
			catch (ValidateReportException err)
			{
				ValidateReport.DisplayReportError(err.Message);
			}
			finally
			{
				// Reset the cursor state
				ui.CursorState(Cursors.Default);
			}
		}
	}
}
