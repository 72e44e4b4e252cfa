/*
 * Command whose Execute does nothing; constructing it only stores the given form.
 */
using System.Windows.Forms;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
	public class WindowCommand : ICommand
	{
		private Form _form;

		public WindowCommand(Form form)
		{
			// Store the form
			_form = form;
		}

		public void Execute()
		{
		}
	}
}
