namespace JalviVio.BIExcelTools.Forms
{
	/// <summary>
	/// The hidden window whose handle the add-in hands out as the target of window messages.
	/// </summary>
	public class MessageHandler : System.Windows.Forms.Form
	{
	}
}
