/*
 * Report data version numbers; LatestVersion has Version1's value of 1, so the two compare equal.
 */
namespace JalviVio.ReportEngine.LegacyReportReader
{
	public enum ReportDataVersionNumbers
	{
		Version1 = 1,
		LatestVersion = Version1
	}
}
