/*
 * Two kinds of SQL source: user defined or generated.
 */
using System.Windows.Forms;

namespace JalviVio.DataNavigatorInterface
{
	public enum SqlSource
	{
		UserDefined,
		Generated
	}
}
