namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Summary description for ICommand.
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Runs the action that a menu item or other holder is bound to.
		/// </summary>
		void Execute();
	}

	
}
