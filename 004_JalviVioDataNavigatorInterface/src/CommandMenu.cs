/*
 * A Windows Forms menu item that holds one ICommand through the ICommandHolder interface.
 * SetCommand replaces any earlier command, and GetCommand returns null until a command has been
 * set.
 */
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;

using JalviVio.DataNavigatorInterface.Commands;

namespace JalviVio.DataNavigatorInterface
{
	/// <summary>
	/// Summary description for CommandMenu.
	/// </summary>
	public class CommandMenu : MenuItem, ICommandHolder
	{
		private ICommand command;

		public CommandMenu()
		{
		}

		public CommandMenu(string name) : base (name)
		{
		}
		#region ICommandHolder Members

		public void SetCommand(ICommand comd)
		{
			command = comd;
		}

		public ICommand GetCommand()
		{
			return command;
		}

		#endregion
	}
}
