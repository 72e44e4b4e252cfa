using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Globalization;
using System.Xml.XPath;
using Extensibility;
using Microsoft.Win32;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using BEL = JalviVio.BEL;
using JalviVio.BEL;

namespace JalviVio.BIExcelTools
{
	/// <summary>
	/// The JalviVio Excel Add-In object
	/// </summary>
	[Guid("9000F613-F903-46BA-8FCA-6D41C301F238"), ComVisible(true), ProgId("BIExcelTools.Connect")]
	public class Connect : Object, IDTExtensibility2, Messages.IMessageHandler
	{
		public const string SOLMETRA_COMMAND_BAR = "SolmeTra";
		public const string SOLMETRA_MENU_BAR = "Data&Links";

		public const string ADD_IN_NAME = "BIExcelTools.Connect";

		private object _applicationObject = null;
		private object _addInInstance = null;
		private ArrayList _buttons = null;
		private ArrayList _menuItems = null;
		private bool _uninstall = false;

		/// <summary>
		/// the interface to the Forms.MessageHandler component
		/// </summary>
		public static Forms.MessageHandler _messageHandler = null;

		/// <summary>
		/// implicit constructor
		/// </summary>
		public Connect()
		{
		}

		/// <summary>
		/// This method is called when the Add-In is loaded
		/// This method inserts a 'hook' into the calling application
		/// </summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			// Insert a hook back to this COM object into the calling application
			// only the Addin class can access the ADDIN object in the calling application
			try
			{
				// The host reads this Object property to reach this instance; a failure is shown
				// and rethrown so the load fails instead of running without the hook.
				addInInst.GetType().InvokeMember("Object", BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty
					, null, addInInst, new object[] { this }
					, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch(Exception exception)
			{
				Errors.DisplayException(exception);
				throw exception;
			}
			_applicationObject = application;
			_addInInstance = addInInst;

			// react to the connect mode - if we were loaded when the application
			// was started, then we only need to perform setup operations upon
			// the OnStartupComplete event that occurs as all of the other add-ins
			// are loaded - this means that we never have to worry about load 
			// order of Add-Ins, since we don't actually do anyting until the 
			// OS call the OnStartupComplete event.   Conversely, if we are loaded
			// after the OS has loaded, we have to go ahead and perform our setup
			// events right now
			if(connectMode != ext_ConnectMode.ext_cm_Startup)
			{
				// When loaded after host startup the host raises no startup event for this add-in,
				// so setup runs here directly.
				OnStartupComplete(ref custom);
			}
		}

		/// <summary>
		/// This method is called when the Add-In is disconnected from the calling application
		/// </summary>
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			// only perform disconnection operations if it was the application closing - if the COM
			// Add-Ins loaded by end users on an as needed basis, then we have to handle altering the 
			// menu within the OnStartupComplete method.
			if(disconnectMode != ext_DisconnectMode.ext_dm_HostShutdown)
			{
				// On host shutdown the host calls OnBeginShutdown itself, so it is only called
				// here for other disconnect modes to avoid running the teardown twice.
				OnBeginShutdown(ref custom);
			}
			// Cleared after teardown because OnBeginShutdown still needs the application object to
			// read the command bars.
			_applicationObject = null;
		}

		/// <summary>
		/// This method is called when a new add-in is completed and available to the calling appliaction
		/// </summary>
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		/// <summary>
		/// This method is called when the calling application has completed its startup sequence
		/// </summary>
		public void OnStartupComplete(ref System.Array custom)
		{
			CommandBar commandBar;
			CommandBars commandBars = (CommandBars)_applicationObject.GetType().InvokeMember("CommandBars"
				, BindingFlags.GetProperty, null, _applicationObject, null, System.Globalization.CultureInfo.InvariantCulture);

			try
			{
				// check and see if the SolmeTra CommandBar exists
				try
				{
					// The indexer throws ArgumentException when no bar has this name, which is the
					// signal to create it.
					commandBar = commandBars[SOLMETRA_COMMAND_BAR];
				}
				catch (ArgumentException)
				{
					// add the new CommandBar to the appliation
					commandBar = commandBars.Add(SOLMETRA_COMMAND_BAR
						, MsoBarPosition.msoBarTop, ExcelFunctions.OptionalArgument, ExcelFunctions.OptionalArgument);
				}

				// Buttons are kept in a field so their references live as long as the add-in.
				_buttons = CommandItemHelper.CreateButtons(commandBars, _applicationObject, commandBar);

				// make the custom toolbar visible for the current application and set the 
				// state to visible/hidden based on the last state stored in the registry
				commandBar.Enabled = true;
				// Restores the visibility saved by OnBeginShutdown.
				commandBar.Visible = RegistrySettings.GetToolbarVisible();

				CommandBarPopup solmeTraMenu = null;
				CommandBarPopup windowMenu = null;

				// add a new menu item for this Add-In
				CommandBar active_menu_bar = commandBars.ActiveMenuBar;
				CommandBarControls active_menu_controls = active_menu_bar.Controls;
				try
				{
					// Reuses the menu if it survives from an earlier session, so a second popup is
					// not added.
					solmeTraMenu = (CommandBarPopup)active_menu_controls[SOLMETRA_MENU_BAR];
				}
				catch (ArgumentException)
				{
					// Stays the missing value when there is no Window menu, which lets Add place
					// the new popup at the default position.
					var windowMenuID = ExcelFunctions.OptionalArgument;
					try
					{
						windowMenu = (CommandBarPopup)active_menu_controls["Window"];
						// Passing the Window menu's index as the Before argument puts the new menu
						// just to its left.
						windowMenuID = windowMenu.Index;
					}
					catch (ArgumentException)
					{
					}

					solmeTraMenu = (CommandBarPopup)active_menu_controls.Add(
						MsoControlType.msoControlPopup, ExcelFunctions.OptionalArgument
						, ExcelFunctions.OptionalArgument, windowMenuID, true);
					solmeTraMenu.Caption = SOLMETRA_MENU_BAR;
				}

				// Menu items are kept in a field for the same reason as the buttons.
				_menuItems = CommandItemHelper.CreateMenus(commandBars, _applicationObject, solmeTraMenu);

				// Retrieve Running Object Table
				ExcelUtility.RegisterExcelInROT(_applicationObject);
			}
			catch(Exception exception)
			{
				Errors.DisplayException(exception);
			}
		}

		/// <summary>
		/// This method is called immediately before the calling application terminates
		/// </summary>
		public void OnBeginShutdown(ref System.Array custom)
		{
			try
			{
				// After an Uninstall message the toolbar is already deleted, so its state is not
				// saved and the lists are left alone.
				if(_uninstall == false)
				{
					CommandBars commandBars = commandBars = (CommandBars)_applicationObject.GetType().InvokeMember("CommandBars"
							, BindingFlags.GetProperty, null, _applicationObject, null, System.Globalization.CultureInfo.InvariantCulture);
					// store the visible state of the Add-Ins Custom Command Bar in the registry
					try
					{
						// Reading the bar throws ArgumentException when it was removed, in which
						// case no state is saved.
						RegistrySettings.SetToolbarVisible(commandBars[SOLMETRA_COMMAND_BAR].Visible);
					}
					catch (ArgumentException)
					{
					}

					// These lists are only filled by OnStartupComplete; if startup failed before
					// that point they are null and the exception lands in the outer catch.
					_buttons.Clear();
					_buttons = null;
					_menuItems.Clear();
					_menuItems = null;

					AdoUtility.ClosePreservedConnections();
				}
			}
			catch(Exception exception)
			{
				Errors.DisplayException(exception);
			}
			finally
			{
				// Release the ExcelApplication object to indicate to Excel that
				// it is safe to close this Add-in
				if (Marshal.IsComObject(_applicationObject))
					Marshal.ReleaseComObject(_applicationObject);
			}
		}

		/// <summary>
		/// This method handles the incoming message
		/// </summary>
		public void HandleMessage(Messages.IMessage message)
		{
			HandleMessageFunction handleMessageFunction = null;
			Thread messageHandlerThread = null;
			Messages.KeyValueTextMessage keyValueText = new Messages.KeyValueTextMessage();

			// Only one export may run at a time because the worker shares the single application
			// object; the flag is set by the worker thread itself.
			if (HandleMessageFunction.Running)
			{
				throw new ExcelException(
					"SolmeTra Excel Add-In is already processing a Query export.  Please complete the previous export prior to running another export.");
			}

			keyValueText.Message = string.Copy((string)message.Message);

			// handle the uninstall message differently
			if(keyValueText.CommandType == Commands.CommandType.Uninstall)
			{
				CommandBars commandBars = null;
				CommandBar commandBar;

				try
				{
					commandBars = (CommandBars)_applicationObject.GetType().InvokeMember("CommandBars"
						, BindingFlags.GetProperty, null, _applicationObject, null, System.Globalization.CultureInfo.InvariantCulture);
					// delete the SolmeTra CommandBar if it exists
					commandBar = commandBars[SOLMETRA_COMMAND_BAR];
					commandBar.Delete();
				}
				catch (ArgumentException argumentException)
				{
					// the CommandBar wasn't found, so don't try to delete it
					MessageBox.Show(argumentException.Message);
				}
				// Set even when the bar was missing, so OnBeginShutdown skips saving toolbar
				// state.
				_uninstall = true;
				return;
			}					
			
			try
			{
				// delegate all other messages to a worker thread so the user interface won't block
				handleMessageFunction = new HandleMessageFunction(_applicationObject, string.Copy((string)message.Message));
				// The worker gets its own copy of the message text, separate from the one parsed
				// here.
				messageHandlerThread = new Thread(new ThreadStart(handleMessageFunction.ThreadFunction));
				messageHandlerThread.Start();
			}
			catch(Exception exception)
			{
				Errors.DisplayException(exception);
			}
		}
		
		/// <summary>
		/// Returns the handle to the Windows Message Queue
		/// </summary>
		public IntPtr MessageHandlerHandle
		{
			get
			{
				// Throws when _messageHandler has not been assigned.
				return _messageHandler.Handle;
			}
		}

		/// <summary>
		/// Returns true if the user has a command running
		/// </summary>
		public bool CommandRunning
		{
			get
			{
				return Commands.CommandInfo.CommandRunning;
			}
		}
	}
}
