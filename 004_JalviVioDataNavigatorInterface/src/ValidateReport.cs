/*
 * Checks the main form's query tables before an action runs and reports each failure as a
 * ValidateReportException with a message for the user. Validate first commits pending edits in the
 * three grids. It then requires a visible selection row and, when criteria rows exist, runs
 * ValidateReportCriteria. ValidateReadyReports runs Validate and then adds its own requirements.
 * DisplayReportError shows such a message in a message box with a stop icon.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Globalization;

using JalviVio.BEL;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Forms;

namespace JalviVio.DataNavigatorInterface
{
	/// <summary>
	/// Summary description for ValidateReport.
	/// </summary>
	public sealed class ValidateReport
	{
		/// <summary>
		/// The constructor is private because the class only offers static methods.
		/// </summary>
		private ValidateReport()
		{
		}

		public static void DisplayReportError(string error)
		{
			MessageBox.Show(error, "Query Error", MessageBoxButtons.OK, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1);
		}

		public static void ValidateReportCriteria(DataNavigatorUserInterface mainForm)
		{
			Criterias criterias = new Criterias();

			// Parentheses are counted as characters across all rows, and only the totals are
			// compared. For example, '((' on row 1 and ')' on rows 2 and 3 give 2 and 2 and pass,
			// whatever their order.
			int countLeftParen = 0;
			int countRightParen = 0;
			for (int i = 0; i < mainForm.ReportDataSet.CriteriaDataTable.Rows.Count; i++)
			{
				DataRow dr = mainForm.ReportDataSet.CriteriaDataTable.Rows[i];
				string val = dr[Convert.ToInt32(CriteriaDataTableColumns.LeftParenthesis, CultureInfo.InvariantCulture)].ToString();
				countLeftParen += val.Length;

				val = dr[Convert.ToInt32(CriteriaDataTableColumns.RightParenthesis, CultureInfo.InvariantCulture)].ToString();
				countRightParen += val.Length;
				
				// Find may return null; an unknown criteria name is then treated as one that needs
				// a value.
				Criteria criteria = criterias.Find(dr[Convert.ToInt32(CriteriaDataTableColumns.Criteria, CultureInfo.InvariantCulture)].ToString());

				// An empty Value is accepted only for a null-comparison criteria. The error names
				// the row 1-based, so index 0 is reported as row 1.
				if (dr[Convert.ToInt32(CriteriaDataTableColumns.Value, CultureInfo.InvariantCulture)].ToString().Length == 0)
				{
					if ((criteria == null) ||(criteria.CriteriaType != CriteriaType.NullComparison))
					{
						string message = string.Format(CultureInfo.InvariantCulture, "Action cannot be performed until all Criteria rows have a value in the '{0}' column. Add a value to row {1} - '{2}' prior to using this action.", EnumUtility.GetDescription(CriteriaDataTableColumns.Value), i + 1, dr[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)]);
						throw new ValidateReportException(message);
					}
				}

				// Every row except the last must have an And/Or entry; the last row's entry is not
				// checked.
				if (i + 1 < mainForm.ReportDataSet.CriteriaDataTable.Rows.Count && dr[Convert.ToInt32(CriteriaDataTableColumns.AndOr, CultureInfo.InvariantCulture)].ToString().Length == 0)
				{
					string message = string.Format(CultureInfo.InvariantCulture, "Action cannot be performed until a condition has been added to all Criteria rows except the last row.  Add a condition to row {0} - '{1}' prior to using this action.", i + 1, dr[Convert.ToInt32(CriteriaDataTableColumns.Field, CultureInfo.InvariantCulture)]);
					throw new ValidateReportException(message);
				}
			}

			// This is checked after the loop, so any per-row error is thrown before a parenthesis
			// mismatch.
			if (countLeftParen != countRightParen)
			{
				string message = "Error building Criteria Grouping.  There are a mismatched number of parenthesis.  To resolve this make sure there are an equal number of left parenthesis and right parenthesis.";
				throw new ValidateReportException(message);
			}
		}

		/// <summary>
		/// Commits pending grid edits first so the data tables hold what the user sees, then
		/// requires at least one selection row with Visible set.
		/// </summary>
		public static void Validate(DataNavigatorUserInterface mainForm)
		{
			// Stays true until a selection row with Visible set is found.
			bool allowCriteral = true;

			mainForm.CriteriaGrid.UpdateData();
			mainForm.SelectionGrid.UpdateData();
			mainForm.RelationshipGrid.UpdateData();

			foreach (DataRow dr in mainForm.ReportDataSet.SelectionDataTable.Rows)
			{
				// The Visible cell must hold a bool; a DBNull there makes the cast throw.
				if ((bool)dr[Convert.ToInt32(SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture)])
				{
					allowCriteral = false;
				}
			}

			if (!allowCriteral)
			{
				// With no criteria rows, the criteria checks are skipped.
				if (mainForm.ReportDataSet.CriteriaDataTable.Rows.Count > 0)
				{
					ValidateReportCriteria(mainForm);
				}
			}
			else if (mainForm.ReportDataSet.SelectionDataTable.Rows.Count > 0)
			{
				// Selection rows exist, but none of them has Visible set.
				throw new ValidateReportException("Action cannot be performed until at least one row in Selection list box has been selected. Select a row in the Selection list box prior to using this action." );
			}
			else
			{
				throw new ValidateReportException("Action cannot be performed until a query has been created. Add tables or fields to the Selection list box prior to using this action." );
			}
		}

		public static void ValidateReadyReports(DataNavigatorUserInterface mainForm)
		{
			// Validate runs first, so its errors are reported before the ReadyReports ones.
			Validate(mainForm);

			bool rowByChecked = false;
			bool hasDate = false;
			bool hasAggregate = false;

			foreach (DataRow dr in mainForm.ReportDataSet.SelectionDataTable.Rows)
			{
				if ((bool)dr[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)])
				{
					rowByChecked = true;
				}

				// The three conditions may come from different rows. Date is matched by its
				// literal text, while the aggregates match the descriptions of Sum, Average and
				// Count.
				if (dr[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ToString() == "Date")
				{
					hasDate = true;
				}

				if ((dr[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ToString() == EnumUtility.GetDescription(ReadyReportsOptions.Sum)) || 
					(dr[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ToString() == EnumUtility.GetDescription(ReadyReportsOptions.Average)) || 
					(dr[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ToString() == EnumUtility.GetDescription(ReadyReportsOptions.Count)))
				{
					hasAggregate = true;
				}

				// Stops scanning once all three conditions have been seen.
				if (rowByChecked && hasDate && hasAggregate)
				{
					break;
				}
			}

			if ((!rowByChecked) || (!hasDate) || (!hasAggregate))
			{
				throw new ValidateReportException("The minimum required fields for ReadyReports are not met.  \r\nAt least one 'Report by' field checked, one Date field selected and any one aggregate value selected.");
			}
		}
	}
}
