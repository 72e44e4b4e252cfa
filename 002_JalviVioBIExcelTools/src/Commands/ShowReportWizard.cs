/*
 * Opens a new report wizard form as a modal dialog owned by Excel's main window and records how it
 * was closed.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Excel;

using JalviVio.BEL;
using JalviVio.BIExcelTools.Forms;

namespace JalviVio.BIExcelTools.Commands
{
	public class ShowReportWizard : ICommand
	{
		private DialogResult _dialogResult = DialogResult.None;
		private Microsoft.Office.Interop.Excel.Application _application = null;

		public ShowReportWizard(object application)
		{
			_application = (Microsoft.Office.Interop.Excel.Application) application;
		}

		public DialogResult DialogResult
		{
			get{return _dialogResult;}
		}

		public void Execute ()
		{
			// A new form is created on each Execute, unlike the shared dialogs of the other
			// commands, and its COM references are released in finally.
			frmReportWizard reportWizard = new frmReportWizard();

			try 
			{
				CommandInfo.CommandRunning = true;
				
				// Wrapping Excel's window handle makes Excel the owner, so the wizard stays above
				// Excel while it is modal.
				OwnerHandleWrapper ownerHandleWrapper = new OwnerHandleWrapper(ExcelFunctions.GetExcelWindowHandle(_application));
				reportWizard.Application = _application;
				_dialogResult = reportWizard.ShowDialog(ownerHandleWrapper);
			}
			catch (Exception e)
			{
				Errors.DisplayException(e);
			}
			finally
			{
				reportWizard.ComReferenceHelper.ReleaseAll();
				reportWizard = null;
				CommandInfo.CommandRunning = false;
			}
		}
	}
}
