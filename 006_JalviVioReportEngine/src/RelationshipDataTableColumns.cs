/*
 * Columns of the relationship table: a join between a left and a right column, with its operator
 * and join type.
 */
using System.ComponentModel;

namespace JalviVio.ReportEngine
{
	public enum RelationshipDataTableColumns
	{
		[Description("Left Side Column")] PrimaryColumn,
		[Description("Operator")] Operator,
		[Description("Right Side Column")] ForeignColumn,
		[Description("Table Join Type")] JoinType
	}
}
