/*
 * Fixed integer indexes, zero to three, for the selection, criteria, relationship and parameter
 * entries.
 */
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.ReportEngine
{
	public enum DataSetIndexes
	{
		Selection = 0,
		Criteria = 1,
		Relationship = 2,
		Parameter = 3
	};
}
