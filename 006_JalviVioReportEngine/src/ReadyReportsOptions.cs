/*
 * Ready-reports options that can be chosen for a field, each carrying a display description.
 */
using System.ComponentModel;

namespace JalviVio.ReportEngine
{
	public enum ReadyReportsOptions
	{
		[Description("Filter")] Filter,
		[Description("Date")] Date,
		[Description("Sum")] Sum,
		[Description("Count")] Count,
		[Description("Average")] Average
	}
}
