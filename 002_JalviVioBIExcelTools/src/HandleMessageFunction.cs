using System;

using JalviVio.BIExcelTools.Messages;
using JalviVio.BIExcelTools.Commands;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// This class defines the function used when a worker thread is created to 
	/// run the running process concurrently with the application
	/// </summary>
	public class HandleMessageFunction
	{
		private static bool _running = false;
		private object _applicationObject = null;
		private string _message = string.Empty;

		/// <summary>
		/// implicit constructor
		/// </summary>
		public HandleMessageFunction(object applicationObject, string message)
		{
			_applicationObject = applicationObject;
			_message = message;
		}

		/// <summary>
		/// the function run by the worker thread when it starts executing
		/// </summary>
		public void ThreadFunction()
		{
			try
			{
				KeyValueTextMessage keyValueText = new KeyValueTextMessage();
				keyValueText.Message = _message;
				// Set inside the worker, so between Start and this line a second HandleMessage
				// call still sees false.
				_running = true;

				// Only key-value text messages are acted on; anything else ends the thread without
				// doing anything.
				if(keyValueText.MessageType == Messages.MessageType.KeyValueTextMessage)
				{
					switch (keyValueText.CommandType)
					{
						case Commands.CommandType.SetQueryTable:
							SetQueryTable setQueryTable = new SetQueryTable(_applicationObject, keyValueText);
							setQueryTable.Execute();
							// Each command's COM references are released right after Execute so
							// the worker does not hold Excel objects; if Execute throws, this line
							// is skipped.
							setQueryTable.ComReferences.ReleaseAll();							
							setQueryTable = null;							
							break;
						case Commands.CommandType.SetPivotTable:
							SetPivotTable setPivotTable = new SetPivotTable(_applicationObject, keyValueText);
							setPivotTable.Execute();
							setPivotTable.ComReferences.ReleaseAll();							
							setPivotTable = null;
							break;
						case Commands.CommandType.SetReadyReports:
							SetReadyReports setReadyReports = new SetReadyReports(_applicationObject, keyValueText);
							setReadyReports.Execute();
							setReadyReports.ComReferences.ReleaseAll();
							setReadyReports = null;
							break;
						// Unknown command types are ignored silently.
						default:
							break;
					}
				}
			}
			catch(Exception exception)
			{
				Errors.DisplayException(exception);
			}
			finally
			{
				// Cleared in finally so a failed export does not block all later exports.
				_running = false;
			}
		}

		/// <summary>
		/// Returns true if the ThreadFunction is running
		/// </summary>
		public static bool Running
		{
			get
			{
				return _running;
			}
		}
	}
}
