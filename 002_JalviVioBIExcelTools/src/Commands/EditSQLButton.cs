/*
 * Lets the user edit the SQL text stored in the query table or pivot cache under the active cell.
 * The current CommandText is read and shown in a CreateExcelReportUsingQuery dialog. On OK, the
 * edited SQL is applied and refreshed. If Excel rejects the new SQL with a COMException, the
 * original text is written back and refreshed. CommandInfo.CommandRunning is true for the whole
 * call and cleared in the finally block.
 */
using System;
using Excel=Microsoft.Office.Interop.Excel;
using JalviVio.BIExcelTools.Forms;
using System.Windows.Forms;
using JalviVio.BEL;
using System.Runtime.InteropServices;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Summary description for EditSQLButton.
	/// </summary>
	public class EditSqlButton:ICommand
	{
		#region Private Variables
		private Excel.Application _application=null;
		#endregion

		#region Constructors
		public EditSqlButton(object application)
		{
			_application= (Excel.Application)application;
		}
		#endregion	

		#region Public Methods
		public void Execute()
		{
			try
			{
				Excel.Range activeCell=_application.ActiveCell;
				Excel.PivotTable pivotTable=null;
				Excel.QueryTable queryTable=null;
				CommandInfo.CommandRunning=true;

				// Reading QueryTable or PivotTable for a cell outside such a table throws
				// COMException, which leaves the variable null.
				if(activeCell != null)
				{
					try
					{
						queryTable=activeCell.QueryTable;
					}
					catch(COMException)
					{
					}

					try
					{
						pivotTable=activeCell.PivotTable;
					}
					catch(COMException)
					{
					}
				}

				// A query table is checked before a pivot table. If the cell has neither, the user
				// is told to pick another cell.
				if(queryTable != null)
				{
					string sqlCommand=string.Empty;

					try
					{
						// A table with no readable command text is treated like an empty one, so
						// the edit dialog is not offered.
						sqlCommand=(string)queryTable.CommandText;
					}
					catch(COMException)
					{
						sqlCommand=string.Empty;
					}

					if(sqlCommand.Length > 0)
					{
						CreateExcelReportUsingQuery editSQLCommand=new CreateExcelReportUsingQuery();
						editSQLCommand.SQLCommand=sqlCommand;

						// Cancelling the dialog leaves the query unchanged.
						if(editSQLCommand.ShowDialog() == DialogResult.OK)
						{
							string originalSqlCommand=sqlCommand;
							try
							{
								queryTable.CommandText=editSQLCommand.SQLCommand;
								// Refresh(false) runs the query synchronously, so a bad statement
								// raises its COMException here, inside this try.
								queryTable.Refresh(false);
							}
							catch(COMException)
							{
								Errors.DisplayError("The SQL Query modifications were invalid.  Restoring previous SQL Query.");
								queryTable.CommandText=originalSqlCommand;
								queryTable.Refresh(false);
							}
						}
					}
					else
					{
						Errors.DisplayError("This Query Table does not have a stored SQL statement." + Environment.NewLine + "You will not be able to edit a SQL statement.");
					}
				}
				else if(pivotTable != null)
				{
					Excel.PivotCache pivotCache=pivotTable.PivotCache();
					string sqlCommand=string.Empty;

					try
					{
						sqlCommand=(string)pivotCache.CommandText;
					}
					catch(COMException)
					{
						sqlCommand=string.Empty;
					}

					if(sqlCommand.Length > 0)
					{
						CreateExcelReportUsingQuery editSQLCommand=new CreateExcelReportUsingQuery();
						editSQLCommand.SQLCommand=sqlCommand;

						if(editSQLCommand.ShowDialog() == DialogResult.OK)
						{
							string originalSqlCommand=sqlCommand;
							try
							{
								pivotCache.CommandText=editSQLCommand.SQLCommand;
								pivotCache.Refresh();
							}
							catch(COMException)
							{
								Errors.DisplayError("The SQL Query modifications were invalid.  Restoring previous SQL Query.");
								// When Application.Version is "9.0", the original SQL is restored
								// by refreshing through the pivot table rather than the cache.
								if (_application.Version=="9.0") 
								{ 
									pivotCache.CommandText=originalSqlCommand;
									pivotTable.RefreshTable(); 
								} 
								else 
								{
									pivotCache.CommandText=originalSqlCommand;
									pivotCache.Refresh();
								}
							}
						}
					}
					else
					{
						Errors.DisplayError("This Pivot Table does not have a stored SQL statement." + Environment.NewLine + "You will not be able to edit a SQL statement.");
					}
				}
				else
				{
					Errors.DisplayError("No Query or Pivot Table in current cell.  Please select a cell that is a part of a Query or Pivot Table.");
				}
			}
			catch(COMException ex)
			{
				Errors.DisplayException(ex);
			}
			catch (Exception ex)
			{
				Errors.DisplayException(ex);
				throw ex;
			}
			finally
			{
				CommandInfo.CommandRunning=false;
			}
		}
		#endregion
	}
}
