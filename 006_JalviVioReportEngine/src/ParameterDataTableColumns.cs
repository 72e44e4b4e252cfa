/*
 * Columns of the parameter table: id, name and value, each paired with a display description
 * string.
 */
using System.ComponentModel;

namespace JalviVio.ReportEngine
{
	public enum ParameterDataTableColumns
	{
		[Description("Parameter Id")] ParameterId,
		[Description("Parameter Name")] ParameterName,
		[Description("Parameter Value")] ParameterValue
	}
}
