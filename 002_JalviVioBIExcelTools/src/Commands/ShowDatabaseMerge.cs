/*
 * Shows the cross-database merge dialog for the Excel application, unless the limited-edition flag
 * is set or no cell is active. The dialog is created once and kept in a static field, so every
 * instance of this command shows the same form. Its COM references are released after each run.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

using JalviVio.BEL;
using JalviVio.BIExcelTools.Forms;

namespace JalviVio.BIExcelTools.Commands
{
	public class ShowDatabaseMerge : ICommand
	{
		/// <summary>
		/// Shared by all instances and created on first use by theDatabaseMergeDialog; nothing here
		/// clears it.
		/// </summary>
		private static DatabaseMerge _databaseMergeDialog = null;
		private DialogResult _dialogResult = DialogResult.None;
		private Microsoft.Office.Interop.Excel.Application _application = null;

		public ShowDatabaseMerge(object application)
		{
			_application = (Microsoft.Office.Interop.Excel.Application) application;
		}

		public DialogResult DialogResult
		{
			get{return _dialogResult;}
		}

		public void Execute ()
		{
			try 
			{
				CommandInfo.CommandRunning = true;
				if (ConfigurationManager.Instance.Ltd)
				{
					Win32MessageBox.Show("Database Merge functionality is not available in the Limited Edition of SolmeTra.",
					"SolmeTra",MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1);
				}
				else if (_application.ActiveCell == null)
				{
					// A cell should always be active and selected.
					// This is should never hapen because a cell has
					// to be active to position the menu items and
					// toolbars.
					Errors.DisplayError("Please select a cell in an Excel worksheet prior to running the Cross Database Merge.");
				}
				else
				{				
					// The current application is handed to the shared dialog on every run, because
					// the dialog may outlive the command instance that created it.
					theDatabaseMergeDialog.Application = _application;
					theDatabaseMergeDialog.ShowDialog();
				}		
			}
			catch (Exception e)
			{
				Errors.DisplayException(e);
			}
			finally
			{
				// Runs on every path, so the getter may create the dialog here even when it was
				// never shown.
				theDatabaseMergeDialog.ComReferenceHelper.ReleaseAll();
				CommandInfo.CommandRunning = false;
			}
		}

		public static DatabaseMerge theDatabaseMergeDialog
		{
			get
			{
				if (_databaseMergeDialog == null)
				{
					_databaseMergeDialog	= new DatabaseMerge();
						
				}
				return _databaseMergeDialog;
			}
		}
	}
}
