// Stand-in for the Infragistics WinForms tree (UltraTree), built on the WinForms TreeView.
namespace Infragistics.Win.UltraWinTree
{
	public enum NodeStyle { Default, Standard, CheckBox, OptionButton, ThemedEllipsis }
}
