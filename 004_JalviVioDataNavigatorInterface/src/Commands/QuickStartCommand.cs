/*
 * Shows a quick start guide window beside the main form and lets other code minimize or restore
 * it. One static instance is shared by every command object and is recreated only when it is
 * missing or disposed. Execute shows the guide unless the command was built for a startup event
 * and the guide's ShowOnStartup flag is off.
 */
using System.Windows.Forms;
using System.Drawing;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface.Commands
{
	public class QuickStartCommand : ICommand
	{
		bool _eventOnStartup = false;
		Form _form = null;
		private static QuickStart _quickStart = null;

		public QuickStartCommand(Form form, bool eventOnStartup)
		{
			_form = form;

			// Are we processing an event on startup?
			_eventOnStartup = eventOnStartup;
		}

		/// <summary>
		/// Show the quick start guide if required
		/// </summary>
		public void Execute()
		{
			// Show the quick start guide dialogue
			if ( _quickStart == null || _quickStart.IsDisposed )
			{
				_quickStart = null;
				_quickStart = new QuickStart(_form);
			}
			if( !_eventOnStartup || _quickStart.ShowOnStartup )
			{
				// Combined width of the form, a 5-pixel gap and the guide. For example, a 700-wide
				// form and a 300-wide guide give 1005, which fits side by side on a 1280-wide
				// screen, so the form's left edge moves to 640 - 502 = 138.
				int width = (_form.Width + 5 + _quickStart.Width);

				Point tPoint = new Point();
				Point point = new Point();
				_quickStart.Owner = _form;
				_quickStart.Show();

				if ( width < SystemInformation.PrimaryMonitorSize.Width ) 
				{  // Program and QuickStart Window can be laid out Horizontally
					point.X = (SystemInformation.PrimaryMonitorSize.Width / 2) - (width / 2);
					point.Y = _form.Location.Y;
					_form.Location = point;
					tPoint.X = point.X + _form.Size.Width + 5;
					// Centres the guide vertically against the form's height, on the form's
					// current top.
					tPoint.Y = point.Y + (_form.Size.Height - _quickStart.Size.Height)/2;
					_quickStart.Location  = tPoint;
				} 
				_quickStart.Focus(); 
			}
		}

		public static void Minimize()
		{
			if ( _quickStart != null )
			{
				// Minimize and Normal change the window only while the guide is active and not
				// disposed.
				if ( _quickStart.IsActive && ! _quickStart.IsDisposed )
				{
					_quickStart.WindowState = FormWindowState.Minimized;
					_quickStart.Visible = false;
				}
			}
		}

		public static void Normal()
		{
			if ( _quickStart != null )
			{
				if ( _quickStart.IsActive && ! _quickStart.IsDisposed )
				{
					_quickStart.Visible = true;
					_quickStart.WindowState = FormWindowState.Normal;
				}
			}
		}
	}
}
