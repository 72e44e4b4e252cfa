/*
 * Holds one process-wide flag that the edit-SQL and pivot-table commands set true while running
 * and clear in their finally blocks.
 */
namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Summary description for CommandInfo.
	/// </summary>
	public class CommandInfo
	{
		#region Constructors
		private CommandInfo()
		{
		}
		#endregion

		#region Private Static Variables
		private static bool _commandRunning=false;
		#endregion

		#region Public Static Properties
		public static bool CommandRunning
		{
			get
			{
				return _commandRunning;
			}
			set
			{
				_commandRunning=value;
			}
		}
		#endregion
	}
}
