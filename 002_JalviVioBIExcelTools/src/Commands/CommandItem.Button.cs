using System;
using Office=Microsoft.Office.Core;

namespace JalviVio.BIExcelTools.Commands
{
	public partial class CommandItem
	{
		#region Button2 Creation Methods
		/// <summary>
		/// Adds this item's button to the command bar or popup menu given as parentControl. The
		/// button is temporary, so Excel does not keep it when it closes and the next start does
		/// not find it twice.
		/// </summary>
		private void CreateButton(Office.CommandBars commandBars,object parentControl,string name,string toolTip,string imageResource,string imageResourceMask)
		{
			Office.CommandBarControls controls=null;

			if(parentControl is Office.CommandBarPopup)
			{
				controls=((Office.CommandBarPopup)parentControl).Controls;
			}
			else
			{
				controls=((Office.CommandBar)parentControl).Controls;
			}

			_commandBarButton=(Office.CommandBarButton)controls.Add(Office.MsoControlType.msoControlButton,OptionalArgument,OptionalArgument,OptionalArgument,true);
			_commandBarButton.Caption=name;
			_commandBarButton.TooltipText=toolTip;
			// A tag of its own: the host raises Click on every button that shares a tag, and the
			// toolbar and the menu each get a button with the same caption.
			_commandBarButton.Tag=Guid.NewGuid().ToString();
			SetButtonIcon(imageResource,imageResourceMask);
			_commandBarButton.Click+=Button_Click;
		}
		#endregion
	}
}
