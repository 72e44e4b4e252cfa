/*
 * Writes the message's query file, connection string, FROM clause and WHERE clause into fixed
 * cells of the workbook's @Properties sheet. Execute scans the sheets in order, unprotects the
 * first one with that name, fills its cells and protects it again. When no such sheet exists it
 * raises ReadyReportsException. In the finally block, COM references are released and the running
 * flag is cleared.
 */
using System;

using Microsoft.Office.Interop.Excel;

using JalviVio.BEL;
using JalviVio.BIExcelTools.Messages;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Unlike the other commands, this class does not implement ICommand, though it has the same
	/// Execute and ComReferences pair.
	/// </summary>
	public class SetReadyReports
	{
		private ComReferenceHelper _comReferenceHelper = new ComReferenceHelper();
		private KeyValueTextMessage _keyValueTextMessage = null;
		private Microsoft.Office.Interop.Excel.Application _application = null;
		public SetReadyReports(object application, KeyValueTextMessage keyValueTextMessage)
		{
			_application = (Microsoft.Office.Interop.Excel.Application) application;
			_keyValueTextMessage = keyValueTextMessage;
		}

        /*  Routine will Unprotect the sheet in Excel.
            Find a sheet with a name "@Properties".
            It will then insert Properties information onto the sheet.
            It will protect the sheet once added.  
            If a sheet named "@Properties" is not found it will create a error. 
        */
        public void Execute ()
		{
			CommandInfo.CommandRunning = true;
            Boolean okToImport = false;
			try 
			{
				// Excel's Sheets collection is 1-based, so the loop runs from 1 to Count
				// inclusive; each sheet visited is registered for release, even when its name does
				// not match.
				for (int i = 1; i <= _application.Sheets.Count; i++ )
				{
                    Worksheet zeSheet = (Worksheet)_application.Sheets[i];
					_comReferenceHelper.Add(zeSheet);
					if (zeSheet.Name == "@Properties")
					{
                        // The sheet is unprotected before writing and protected again right after
                        // the four cells are set.
                        zeSheet.Unprotect(Type.Missing);

                        Range zeRange = zeSheet.get_Range("A1",Type.Missing );
						_comReferenceHelper.Add(zeRange);
                        // Layout: A1 holds the query file, A2 the connection string, B1 the FROM
                        // clause and B2 the WHERE clause; the same Range variable is reused for
                        // each cell.
                        zeRange.Value2 = _keyValueTextMessage.UserQueryFile;
                        zeRange = zeSheet.get_Range("A2", Type.Missing);
                        zeRange.Value2 = _keyValueTextMessage.ConnectionString;
                        zeRange = zeSheet.get_Range("B1", Type.Missing);
                        zeRange.Value2 = _keyValueTextMessage.FromClauseString;
                        zeRange = zeSheet.get_Range("B2", Type.Missing);
                        zeRange.Value2 = _keyValueTextMessage.WhereClauseString;
                        zeSheet.Protect(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                            Type.Missing, Type.Missing, Type.Missing,Type.Missing,Type.Missing);
                        // The break stops at the first matching sheet, so any later sheet is left
                        // unchanged.
                        okToImport = true;
                        break;
					}
				}

                if (!okToImport)
                {
                    throw new ReadyReportsException("You have selected an invalid ReadyReports Workbook.  Please, select another ReadyReports workbook and try again.");
                }
			}
			catch (CommandException e)
			{
				Errors.DisplayError(e.Message);
			}
			catch(CommandAbortException)
			{
			}
            catch (System.Runtime.InteropServices.COMException e)
            {
                Errors.DisplayException(e);
            }
			finally
			{
				_comReferenceHelper.ReleaseAll();
				CommandInfo.CommandRunning = false;
			}
		}

		public ComReferenceHelper ComReferences
		{
			get { return _comReferenceHelper; }
		}
	}
}
