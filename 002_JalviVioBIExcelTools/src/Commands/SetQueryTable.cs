/*
 * Loads the result of a SQL query, or of a saved ADO recordset file, into a query table at Excel's
 * active cell. Execute registers each COM object it obtains with a ComReferenceHelper and refuses
 * a cell inside a pivot table. It then either creates a new query table or repoints the one
 * already under the cell, choosing between a live connection string and an ADO recordset by the
 * message's ReportDataType and EmbededDataSourceType. Before loading, CheckRowCount may ask the
 * user whether to continue when the rows will not fit, and RefreshQueryTable then applies the
 * message's parameters and runs the refresh. Finally the table gets a unique name, the columns are
 * autofitted and the COM references are released.
 */
using System;
using System.Data;
using System.Globalization;

using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

using JalviVio.BEL;
using JalviVio.BIExcelTools.Messages;
using ADODB;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Command object built around one KeyValueTextMessage; every query setting that Execute uses
	/// is read from that message.
	/// </summary>
	public class SetQueryTable : ICommand
	{
		/// <summary>
		/// Collects the COM objects obtained during Execute so the finally block can release them
		/// together; it is also exposed through ComReferences.
		/// </summary>
		private ComReferenceHelper _comReferenceHelper = new ComReferenceHelper();
		private KeyValueTextMessage _keyValueTextMessage =null;
		private Microsoft.Office.Interop.Excel.Application _application = null;
		public SetQueryTable(object application, KeyValueTextMessage keyValueTextMessage)

		{
			// The application arrives as object and is cast here, so passing anything other than
			// an Excel Application fails at construction.
			_application = (Microsoft.Office.Interop.Excel.Application) application;
			_keyValueTextMessage	= keyValueTextMessage;
		}

		/// <summary>
		/// Replaces the query table's parameters when the message carries any, then refreshes; a
		/// COM failure is rethrown as a CommandException, which Execute shows as a plain error
		/// message.
		/// </summary>
		private void RefreshQueryTable(Microsoft.Office.Interop.Excel.QueryTable queryTable)
		{
            string errorMessage;

            try 
			{
								
				// With no parameters in the message, the table's existing parameters are left as
				// they are.
				if(_keyValueTextMessage.Parameters.Length > 0)
				{
					QueryTableParameters queryTableParameters = new QueryTableParameters();
					Microsoft.Office.Interop.Excel.Parameters zParameters=queryTable.Parameters;
					_comReferenceHelper.Add(zParameters);
					// Existing parameters are removed first, so only the names parsed from the
					// message remain, each bound as a constant value.
					zParameters.Delete();
					queryTableParameters.Set(_keyValueTextMessage.Parameters);
					
					foreach(QueryTableParameter queryTableParameter in queryTableParameters.Parameters)
					{
						Microsoft.Office.Interop.Excel.Parameter zParameter=zParameters.Add(queryTableParameter.Name,ExcelFunctions.OptionalArgument);
						_comReferenceHelper.Add(zParameter);
						zParameter.SetParam(XlParameterType.xlConstant,queryTableParameter.Value);
					}
				}

                // Passing false makes the refresh synchronous, so the data is on the sheet before
                // Execute renames the table and autofits the columns.
                queryTable.Refresh(false);
			}
            catch (System.Runtime.InteropServices.COMException e)
            {
                errorMessage = "An error has occurred creating the Query Table." + Environment.NewLine +
                    "Your report will not be generated." +
                        Environment.NewLine + Environment.NewLine + "Extended Error Message: " + e.Message;
                throw new CommandException(errorMessage);
            }
		}

		/// <summary>
		/// Prompts only when the rows would run past the limit counted from the active cell. With
		/// the cell in row 10 the limit is 65536 - 10 = 65526, so 70000 rows trigger the warning
		/// and 65000 do not. Cancel throws CommandAbortException, which Execute catches silently;
		/// OK lets the load go on.
		/// </summary>
		private void CheckRowCount(Range activeCell, int dataRowCount)
		{
			int maxRows = 65536-activeCell.Row;
			if (dataRowCount > maxRows)
			{
                DialogResult dialogResult = Win32MessageBox.Show(
			                "The query will return more data than will fit on a worksheet." + Environment.NewLine + 
			                Environment.NewLine +
			                "To continue and display as much of the data as will fit, click OK." + Environment.NewLine +
			                "To cancel the query, click Cancel.",
			                "Query Table Export", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
				if (dialogResult == DialogResult.Cancel)
				{
					throw new CommandAbortException("User aborted Query Table Export.");
				}
			}
		}

		private void CheckRowCount(Range activeCell, string connectionString, string sql)
		{
			// A count of -1 from SqlUtility.CountRows skips the check, so the query runs without a
			// warning.
			int countRows = SqlUtility.CountRows(_keyValueTextMessage.ConnectionString,_keyValueTextMessage.SQLCommand);
			if (countRows != -1)
			{
				CheckRowCount(activeCell, countRows);
			}
		}
		
		private void CheckRowCount(Range activeCell, ADODB.Recordset recordSet)
		{
			// ADO reports -1 when the record count cannot be determined, and in that case no
			// warning is shown.
			if (recordSet.RecordCount != -1)
			{
				CheckRowCount(activeCell, recordSet.RecordCount);
			}
		}
		public void Execute ()
		{
            string errorMessage;
			try 
			{
				// Set before any work and cleared in the outer finally, so the flag is reset even
				// when an error or a cancel ends the command.
				CommandInfo.CommandRunning = true;
				QueryTable queryTable = null;
				PivotTable pivotTable = null;
                QueryTables queryTables;
                Worksheet activeSheet;
                Range activeCell;


                activeSheet = (Worksheet)_application.ActiveSheet;
                _comReferenceHelper.Add(activeSheet);
                activeCell = _application.ActiveCell; // active cell object
                _comReferenceHelper.Add(activeCell);
                queryTables = activeSheet.QueryTables; // query tables collection
                _comReferenceHelper.Add(queryTables);

				// A COMException from reading QueryTable is treated as no query table under the
				// cell, which leaves queryTable null so that a new table is created.
				try
				{
					queryTable = activeCell.QueryTable;
				}
                catch (System.Runtime.InteropServices.COMException)
                {
                }

				// The same treatment applies to PivotTable: a COMException leaves pivotTable null.
				try
				{
					pivotTable = activeCell.PivotTable;
				}
                catch (System.Runtime.InteropServices.COMException)
                {
                }

				// A cell inside a pivot table is rejected before anything is written, so the pivot
				// table is never overwritten.
				if (pivotTable != null)
				{
					_comReferenceHelper.Add(pivotTable);
					errorMessage = "A Pivot Table was found in the Active Cell." +						Environment.NewLine +
						"This Pivot Table cannot be overwritten with a Query Table." + Environment.NewLine +
						"If you wish to replace the Pivot Table with a Query Table, you must first delete the Pivot Table." +
						Environment.NewLine +
						"You may also select an empty Cell and re-export your query.";
					throw new CommandException(errorMessage);
				}

				// No query table is under the cell, so a new one is anchored at the active cell.
				if (queryTable == null)
				{
					if (_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData)
					{
						Recordset recordSet = null;
						ADODB.Connection connection = null;
						try
						{
							// An XmlFile source is opened straight from the saved recordset file
							// with a static cursor, and its own RecordCount drives the row check.
							// Any other source has its rows counted from the SQL before a
							// connection is opened and the query runs.
							if (_keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile)
							{
								recordSet = new ADODB.RecordsetClass();
								recordSet.Open(_keyValueTextMessage.AdoRecordSetFile, Type.Missing, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockUnspecified, System.Convert.ToInt32(CommandTypeEnum.adCmdFile, CultureInfo.InvariantCulture));
								CheckRowCount(activeCell, recordSet);
							}
							else
							{
								CheckRowCount(activeCell, _keyValueTextMessage.ConnectionString, _keyValueTextMessage.SQLCommand);
								connection = AdoUtility.OpenConnection(_keyValueTextMessage.ConnectionString);
								recordSet = AdoUtility.OpenRecordSet(connection, _keyValueTextMessage.SQLCommand);
							}
							// RefreshStyle inserts whole rows for the new data, pushing existing
							// cells down instead of overwriting them.
							queryTable = queryTables.Add(recordSet, activeCell, ExcelFunctions.OptionalArgument);
							queryTable.RefreshStyle = XlCellInsertionMode.xlInsertEntireRows;
							RefreshQueryTable(queryTable);
						}
						finally
						{
							// The recordset and connection are closed whether or not the load
							// succeeded; by this point the synchronous refresh has already copied
							// the data.
							AdoUtility.CloseRecordSet(recordSet);
							recordSet = null;
							AdoUtility.CloseConnection(connection);
							connection = null;
						}
					}
					else
					{
						CheckRowCount(activeCell, _keyValueTextMessage.ConnectionString, _keyValueTextMessage.SQLCommand);
                        queryTables = activeSheet.QueryTables; // query tables collection
                        _comReferenceHelper.Add(queryTables);
                        // The connection-string variant builds the table from the connection
                        // string and SQL text directly, with no ADO recordset.
                        queryTable = queryTables.Add(_keyValueTextMessage.ConnectionString, activeCell, _keyValueTextMessage.SQLCommand);
						queryTable.RefreshStyle = XlCellInsertionMode.xlInsertEntireRows;
						RefreshQueryTable(queryTable);
					}
				}
				else
				{
					// An existing query table under the cell is reused: only its data source
					// changes, and its anchor on the sheet stays where it is.
					if (_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData)
					{
						Recordset recordSet = null;
						ADODB.Connection connection = null;
						try
						{
							if (_keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile)
							{
								recordSet = new ADODB.RecordsetClass();
								recordSet.Open(_keyValueTextMessage.AdoRecordSetFile, Type.Missing, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockUnspecified, System.Convert.ToInt32(CommandTypeEnum.adCmdFile, CultureInfo.InvariantCulture));
								CheckRowCount(activeCell, recordSet);
							}
							else
							{
								CheckRowCount(activeCell, _keyValueTextMessage.ConnectionString, _keyValueTextMessage.SQLCommand);
								connection = AdoUtility.OpenConnection(_keyValueTextMessage.ConnectionString);
								recordSet = AdoUtility.OpenRecordSet(connection, _keyValueTextMessage.SQLCommand);
							}
							// Assigning Recordset switches the table to the embedded data before
							// the refresh.
							queryTable.Recordset = recordSet;
							RefreshQueryTable(queryTable);
						}
						finally
						{
							AdoUtility.CloseRecordSet(recordSet);
							recordSet = null;
							AdoUtility.CloseConnection(connection);
							connection = null;
						}
					}
					else
					{
						CheckRowCount(activeCell, _keyValueTextMessage.ConnectionString, _keyValueTextMessage.SQLCommand);
						// Connection, command text and command type are replaced together, so the
						// refresh runs the message's SQL against the message's connection.
						queryTable.Connection = _keyValueTextMessage.ConnectionString;
						queryTable.CommandText = _keyValueTextMessage.SQLCommand;
						queryTable.CommandType = XlCmdType.xlCmdSql;
						RefreshQueryTable(queryTable);
					}
				}

				if (queryTable != null)
				{
                    string proposedTableName = string.Empty;
					_comReferenceHelper.Add(queryTable);
					// SavePassword is cleared so the workbook does not store the password from the
					// connection string.
					queryTable.SavePassword = false;
					// With a user query file the name is built from that file; otherwise
					// GetTableName derives it from the current name alone.
					if (_keyValueTextMessage.UserQueryFile.Length > 0)
					{
						proposedTableName = TableNameBuilder.BuildTableName(queryTable.Name, _keyValueTextMessage.UserQueryFile);
					}
					else
					{
						proposedTableName = TableNameBuilder.GetTableName(queryTable.Name);
					}
					
					// Loops until the proposed name is free. When Item finds a table with that
					// name, the current name gets a counter suffix and is rebuilt: a current name
					// Q that clashes tries BuildTableName of Q_1, then Q_2, and so on. The loop
					// ends when Item raises a COMException for an unknown name or returns null.
					if (queryTable.Name != proposedTableName)
					{
                        bool goThru = true;
                        int counter = 1;
                        while (goThru == true)
                        {
                            try
                            {
                                QueryTable compQueryTable = queryTables.Item(proposedTableName);
                                if (compQueryTable == null)
                                {
                                    goThru = false;
                                }
                                else
                                {
                                    _comReferenceHelper.Add(compQueryTable);
                                    string newTableName = string.Format(CultureInfo.InvariantCulture, "{0}_{1}", queryTable.Name, counter++);
                                    proposedTableName = TableNameBuilder.BuildTableName(newTableName, _keyValueTextMessage.UserQueryFile);
                                }
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                                goThru = false;
                            }
                        }
					}
					queryTable.Name = proposedTableName;	
                    if (_keyValueTextMessage.RunReportWizard)
                    {
                        ExcelFunctions.LaunchAutoFormatDialog(_application);
                    }
                    // activeCell is reused to hold all columns of the active sheet, so AutoFit
                    // resizes every column to the new data.
                    activeCell = _application.Columns;
                    _comReferenceHelper.Add(activeCell);
                    activeCell.AutoFit();

				}
			}
			catch (CommandException e)
			{
				// CommandException covers the pivot-table refusal and refresh failures, and its
				// message is shown as it stands.
				Errors.DisplayError(e.Message);
			}
			catch (AdoUtilityException e)
			{
				Errors.DisplayException(e);
			}
			catch(CommandAbortException)
			{
			}
            catch(System.Runtime.InteropServices.COMException e)
            {
                Errors.DisplayException(e);
            }
			finally
			{
				// For an XmlFile source the recordset file is deleted whether the load succeeded,
				// failed or was cancelled.
				if (_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData && _keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile)
				{
					if (_keyValueTextMessage.AdoRecordSetFile.Length > 0 && System.IO.File.Exists(_keyValueTextMessage.AdoRecordSetFile))
					{
						System.IO.File.Delete(_keyValueTextMessage.AdoRecordSetFile);
					}
				}
				// Releases every COM object registered above, the query table included, before the
				// running flag is cleared.
				_comReferenceHelper.ReleaseAll();
				CommandInfo.CommandRunning = false;
			}
		}

		/// <summary>
		/// Gives callers access to the helper that holds this command's COM references.
		/// </summary>
		public ComReferenceHelper ComReferences
		{
			get { return _comReferenceHelper; }
		}
	}
}
