/*
 * Shows the select distinct form for the Excel application, refusing in the limited edition or
 * when no cell is active. One form is kept in a static field and reused by every instance of this
 * command. Its COM references are released after each run, whether it was shown or not.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

using JalviVio.BEL;
using JalviVio.BIExcelTools.Forms;

namespace JalviVio.BIExcelTools.Commands
{
	public class ShowSelectDistinct : ICommand
	{
		/// <summary>
		/// Created lazily by theShowSelectDistinct and kept once created; nothing here clears it.
		/// </summary>
		private static SelectDistinctForm _selectDistinctForm = null;

		private DialogResult _dialogResult = DialogResult.None;
		private Microsoft.Office.Interop.Excel.Application _application = null;

		public ShowSelectDistinct(object application)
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
					Win32MessageBox.Show("Select Distinct functionality is not available in the Limited Edition of SolmeTra.",
						"SolmeTra",MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1);

				}
				else if (_application.ActiveCell == null)
				{
					// A cell should always be active and selected.
					// This is should never hapen because a cell has
					// to be active to position the menu items and
					// toolbars.
					Errors.DisplayError("Please select a cell in an Excel worksheet prior to running Select Distinct.");
				}
				else
				{				

					theShowSelectDistinct.Application = _application;
					// ShowDialog is called without an owner here, unlike the report wizard, which
					// passes Excel's window.
					theShowSelectDistinct.ShowDialog();
				}
			}
			catch (Exception e)
			{
				Errors.DisplayException(e);
			}
			finally
			{
				// Reading the property may create the form only to release its references when it
				// was never shown.
				theShowSelectDistinct.ComReferenceHelper.ReleaseAll();
				CommandInfo.CommandRunning = false;
			}
		}

		public static SelectDistinctForm theShowSelectDistinct
		{
			get
			{
				if (_selectDistinctForm == null)
				{
					_selectDistinctForm	=  new SelectDistinctForm();
				}
				return _selectDistinctForm;
			}
		}
	}
}
