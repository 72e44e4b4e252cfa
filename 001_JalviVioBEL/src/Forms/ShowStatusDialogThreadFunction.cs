/*
 * Wraps a given StatusDialog so its ShowDialog call can run as a parameterless thread entry
 * method.
 */
namespace JalviVio.BEL.Forms
{
	public class ShowStatusDialogThreadFunction
	{
		StatusDialog _statusDialog = null;

		public ShowStatusDialogThreadFunction(StatusDialog statusDialog)
		{
			_statusDialog = statusDialog;
		}

		public void ThreadFunction()
		{
			_statusDialog.ShowDialog();
		}
	}
}
