/*
 * Enumerations for the criteria table's columns, each with a display description, and for the
 * kinds of condition a criterion can express.
 */
using System.ComponentModel;

namespace JalviVio.ReportEngine
{
	public enum CriteriaDataTableColumns
	{
		[Description("(")] LeftParenthesis,
		[Description("Field")] Field,
		[Description("Criteria")] Criteria,
		[Description("Value")] Value,
		[Description(")")] RightParenthesis,
		[Description("AND/OR")] AndOr,
		[Description("Parameter Id")] ParameterId
	}

	public enum CriteriaType
	{
		Comparison,
		NullComparison,
		Like,
		In,
		Between,
		Calculation
	}
}
