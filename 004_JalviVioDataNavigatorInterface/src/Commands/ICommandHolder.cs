/*
 * An object that stores and returns a single ICommand.
 */
namespace JalviVio.DataNavigatorInterface.Commands
{
	public interface ICommandHolder
	{
		ICommand GetCommand();
		void SetCommand(ICommand cmd);
	}

}
