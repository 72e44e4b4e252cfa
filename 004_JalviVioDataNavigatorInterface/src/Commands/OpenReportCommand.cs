using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Infragistics.Win.UltraWinGrid;
using JalviVio.ReportEngine;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;
using System.Data;

namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Menu command that loads a saved query file into the main form's grids. Any pending unsaved
	/// changes are offered for saving first.
	/// </summary>
	public class OpenReportCommand : ICommand
	{
		private Form _form;
		private bool _displayOpenFileDialog = true;
		private string _fileToOpen = string.Empty;

		public OpenReportCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		private void DisplayError(string error)
		{
			MessageBox.Show(error, "Open Query Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void Execute()
		{
			// Create a new criteria list
			Criterias criterias = new Criterias();
			// Set when the user cancels the save prompt or the save fails, so the open is
			// abandoned and the current query stays intact.
			bool bSaveCanceled = false;

			// Get the interface
			DataNavigatorUserInterface ui = (DataNavigatorUserInterface)_form;

			// If the dataset has changed since last save operation
			if (ui.Dirty)
			{
				// SaveBeforeAction signals both a Cancel answer and a failed save by throwing
				// ApplicationException.
				try
				{
					SaveReportCommand.SaveBeforeAction(ui);
				}
				catch (System.ApplicationException)
				{
					bSaveCanceled = true;
				}
			}

			if(bSaveCanceled == false)
			{
				if(this.DisplayOpenFileDialog)
				{
					// The filter string has three entries, and the middle entry comes straight
					// from ReportFileExtension, so that value must itself be a
					// "description|pattern" pair.
					string strFileFilter = string.Format(CultureInfo.InvariantCulture, "All {0} Query Files (*.drf, *.dsf)|*.drf;*.dsf|{1}|SolmeTra 1.0 Query Files (*.drf)|*.drf", ConfigurationManager.Instance.ApplicationTitle, ConfigurationManager.Instance.ReportFileExtension);
					// Create the open file browse dialogue and set it up
					OpenFileDialog openFileDialog = new OpenFileDialog();
					openFileDialog.Filter = strFileFilter;
					openFileDialog.Title = string.Format(CultureInfo.InvariantCulture, "Open a {0} Query", ConfigurationManager.Instance.ApplicationTitle);

					// User pick a file to open, display file open dialogue
					DialogResult result = openFileDialog.ShowDialog();
					// A cancelled dialog abandons the open and leaves the current query intact.
					if (result == DialogResult.OK && openFileDialog.FileName.Length > 0)
					{
						_fileToOpen = openFileDialog.FileName;
					}
					else
					{
						return;
					}
				}

				if (_fileToOpen.Length > 0)
				{
					MainFormReportDataLoadHelper load = new MainFormReportDataLoadHelper(ui);
					// Check file exists
					if (File.Exists(_fileToOpen))
					{
						// Clear out what is currently displayed
						ui.ClearGrids();

						// Show the users the work is being done
						ui.CursorState(Cursors.WaitCursor);
						try
						{
							// Load the data from an XML file
							ui.ReportDataSet.LoadFromXml(_fileToOpen, load);

							//	if this build is LTD then we want to hide the source column in the condition grid
							if(ConfigurationManager.Instance.Ltd)
							{
								//	Step through the rows in the grid
								for (int iIndex = 0; iIndex < ui.SelectionGrid.Rows.Count; iIndex++)
								{
									//	If this is the source
									UltraGridRow GridRow = ui.SelectionGrid.Rows[iIndex];
									// Column indexes come from the enum's numeric value, so the
									// enum order must match the grid's column order.
									GridRow.Cells[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].Hidden = true;
								}
							}

							// Need to go through and hide calculation combo b 
							// when field query type is calculation
							for(int i=0; i< ui.ReportDataSet.CriteriaDataTable.UniqueFields.Count; ++i)
							{
								// Assumes the criteria grid and CriteriaDataTable have at least
								// UniqueFields.Count rows, in the same order. Otherwise the
								// indexer throws.
								UltraGridRow GridRow = ui.CriteriaGrid.Rows[i]; 
								// Find the record for this criteria
								DataRow row = null;
								// criterias is a fresh, unfilled list, and Find's result is used
								// without a null check.
								Criteria criteria = null; 

								row = ui.ReportDataSet.CriteriaDataTable.Rows[i];
								criteria = criterias.Find(row[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString());

								// if criteria is calculation we need to hide the calculation combo box
								//  else show the calculation combo box and restore its normal color. 
								if(criteria.CriteriaType == CriteriaType.Calculation)
								{
									GridRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].Hidden = true;
								}
								else
								{ 
									// Cells are unhidden explicitly because a previous query could
									// have left them hidden.
									if(GridRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].Hidden)
									{
										GridRow.Cells[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].Hidden = false;
									}
								}
							}

							// Grids are rebound after the load so they show the newly loaded
							// tables.
							ui.SelectionGrid.DataSource = ui.ReportDataSet.SelectionDataTable;
							ui.CriteriaGrid.DataSource = ui.ReportDataSet.CriteriaDataTable;
							ui.RelationshipGrid.DataSource = ui.ReportDataSet.RelationshipDataTable;

							// Reset the row selection
							ui.SelectionGrid.ActiveRow = null;
							ui.CriteriaGrid.ActiveRow = null;
							ui.RelationshipGrid.ActiveRow = null;

							// Store the filename for next save
							ui.QueryFileName = _fileToOpen;

							// Correctly set the enabled state of buttons
							ui.EnableButtons();

							// Bring the active node into view
							ui.DataSourcesTreeView.ActiveNode.BringIntoView();
						}
						catch (ReportDataLoadFromXmlErrorException err)
						{
							// Grids are cleared again so a partial load is not left on screen.
							DisplayError(err.Message);
							ui.ClearGrids();
						}
						finally
						{
							// Reset the cursor state
							ui.CursorState(Cursors.Default);
						}
					}
					else
					{
						DisplayError("The file '" + _fileToOpen + "' could not be found in the specified location." + System.Environment.NewLine + "Unable to load query file.");
					}
				}
			}
		}

		// Parameter determins whether to launch the file open dialogue form a URL
		public bool DisplayOpenFileDialog
		{
			set
			{
				// Set to false together with FileToOpen to open a known file without prompting.
				_displayOpenFileDialog = value;
			}
			get
			{
				return _displayOpenFileDialog;
			}
		}

		public string FileToOpen
		{
			set
			{
				_fileToOpen = value;
			}
			get
			{
				return _fileToOpen;
			}
		}
	}
}
