/*
 * Lists the ANSI SQL standards a builder can target; Default aliases Ansi89.
 */
using JalviVio.BEL;
using JalviVio.ReportEngine;

namespace JalviVio.SQLBuilder
{
	#region AnsiStandard

	public enum AnsiStandard {Ansi89, Ansi92, Default = Ansi89}

	#endregion
}
