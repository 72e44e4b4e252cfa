/*
 * Ties one ICommand to an Office command bar button: the constructor stores the command and then
 * calls CreateButton, which sets _commandBarButton. SetButtonIcon loads the button face from
 * bitmaps embedded in this assembly. Button_Click gates every execution behind a licensing check.
 * Errors from the command are shown to the user and then thrown again to the caller.
 */
using System;
using System.Reflection;
using JalviVio.BEL;
using System.Collections;
using stdole;
using Excel=Microsoft.Office.Interop.Excel;
using Office=Microsoft.Office.Core;
using System.Windows.Forms;

namespace JalviVio.BIExcelTools.Commands
{
	public partial class CommandItem
	{
		#region Private Constants
		/// <summary>
		/// Prefix for manifest resource names, so an imageResource such as "Edit.bmp" is looked up
		/// as "JalviVio.BIExcelTools.Resources.Edit.bmp".
		/// </summary>
		private const string _iconNamespace="JalviVio.BIExcelTools.Resources.";
		#endregion
		
		#region Private Variables
		private ICommand _command=null;
		private Office.CommandBarButton _commandBarButton=null;
		#endregion

		#region Static Variables
		/// <summary>
		/// Keys are hashed and compared without regard to case.
		/// </summary>
		private static Hashtable _eventNames=new Hashtable(new CaseInsensitiveHashCodeProvider(),new CaseInsensitiveComparer());
		/// <summary>
		/// Missing.Value is what COM interop expects for an omitted optional argument.
		/// </summary>
		public static object OptionalArgument= Missing.Value;
		#endregion
		
		#region Constructors
		public CommandItem(ICommand command,Office.CommandBars commandBars,object parentControl, string imageResource,string imageResourceMask, string name,string toolTip)
		{
			_command=command;
			CreateButton(commandBars,parentControl,name,toolTip,imageResource,imageResourceMask);
		}
		#endregion

		#region Button2 Icon Methods
		/// <summary>
		/// Tries the Picture and Mask properties first. If any exception occurs, it falls back to
		/// putting the bitmap on the clipboard and calling PasteFace, which replaces whatever the
		/// clipboard held.
		/// </summary>
		private void SetButtonIcon(string imageResource,string imageResourceMask)
		{
			System.IO.Stream resourceStream=null;
			Assembly currentAssembly=Assembly.GetExecutingAssembly();

			try
			{
				resourceStream=currentAssembly.GetManifestResourceStream(_iconNamespace + imageResource);
				System.Drawing.Bitmap bitmap=new System.Drawing.Bitmap(resourceStream);
				((Office._CommandBarButton)_commandBarButton).Picture=ImageToPictureConverter.Convert(bitmap);

				// The mask is optional; an empty imageResourceMask leaves the picture without
				// transparency.
				if(imageResourceMask.Length > 0)
				{
					resourceStream=currentAssembly.GetManifestResourceStream(_iconNamespace + imageResourceMask); 
					System.Drawing.Bitmap maskBitmap=new System.Drawing.Bitmap(resourceStream);
					((Office._CommandBarButton)_commandBarButton).Mask=ImageToPictureConverter.Convert(maskBitmap);
				}
			}
			catch(Exception)
			{
				resourceStream=currentAssembly.GetManifestResourceStream(_iconNamespace + imageResource);
				System.Drawing.Bitmap bitmap=new System.Drawing.Bitmap(resourceStream);
				Clipboard.SetDataObject(bitmap);
				((Office._CommandBarButton)_commandBarButton).PasteFace();
			}
		}
		#endregion

		#region Button2 Event Handler Methods
		/// <summary>
		/// The conditions are checked left to right and stop at the first true one. The Ltd setting
		/// skips the serial check, a valid serial skips the trial check, and otherwise the trial
		/// must have at least one day left.
		/// </summary>
		private void Button_Click(Office.CommandBarButton _commandBarButton, ref bool cancel)
		{
			try
			{
				if(ConfigurationManager.Instance.Ltd || SerialNumber.Validate() || License.GetDaysLeftInTrial() > 0)
				{
					_command.Execute();
				}
				else
				{
					Win32MessageBox.Show("Your trial of SolmeTra has expired.  Please activate SolmeTra to continue to use functionality." + System.Environment.NewLine + "To activate SolmeTra, launch SolmeTra and follow instructions.",
						"Trial Expired",
						MessageBoxButtons.OK,
						MessageBoxIcon.Error,
						MessageBoxDefaultButton.Button1);
				}
			}
			catch(Exception ex)
			{
				Errors.DisplayException(ex);
				throw ex;
			}
		}
		#endregion

		#region Public Properties
		public ICommand  Command
		{
			get
			{
				return _command;
			}
		}

		public Office.CommandBarButton CommandBarButton
		{
			get
			{
				return _commandBarButton;
			}
		}
		#endregion
	}
}
