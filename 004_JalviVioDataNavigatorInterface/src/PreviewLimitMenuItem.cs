using System.Windows.Forms;

using JalviVio.DataNavigatorInterface.Commands;

namespace JalviVio.DataNavigatorInterface
{
	/// <summary>
	/// Summary description for PreviewLimitMenuItem.
	/// </summary>
	public class PreviewLimitMenuItem : MenuItem
	{
		/// <summary>
		/// Row limit carried by this menu item for previews; it stays zero until Limit is set.
		/// </summary>
		private int _limit;

		public PreviewLimitMenuItem()
		{
		}

		public PreviewLimitMenuItem(string name) : base (name)
		{
		}

		/// <summary>
		/// Gets/Sets the _limit
		/// </summary>
		public int Limit
		{
			get {return _limit;}
			set {_limit = value;}
		}
	}
}
