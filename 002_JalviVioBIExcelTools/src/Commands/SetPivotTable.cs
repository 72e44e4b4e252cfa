/*
 * Builds or refreshes a pivot table at the active cell from the data described by a
 * KeyValueTextMessage. Execute refuses cells in a query table. Otherwise it picks one of four
 * paths: new or existing pivot table, fed either from an embedded ADO recordset or from a
 * connection string plus SQL stored in the pivot cache. When Application.Version is "9.0",
 * embedded recordsets are loaded through a temporary VBA macro instead of setting
 * PivotCache.Recordset directly. The table is then given a unique name and its columns are
 * autofitted. Every COM object obtained is registered with a ComReferenceHelper and released in
 * the finally block.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Data;
using Excel=Microsoft.Office.Interop.Excel;
using System.Globalization;
using System.Runtime.InteropServices;
using JalviVio.BIExcelTools.Messages;
using JalviVio.BEL;
using ADODB;
using System.IO;

namespace JalviVio.BIExcelTools.Commands
{
	/// <summary>
	/// Summary description for SetPivotTable.
	/// </summary>
	public class SetPivotTable:ICommand
	{
		#region Private Constants
		/// <summary>
		/// File name for the recordset saved as XML next to the application's startup path, for the
		/// VBA macro to reopen.
		/// </summary>
		private const string TEMP_RECORDSET_FILE="RecordSet.temp";
		#endregion
		
		#region Private Variables
		/// <summary>
		/// Collects COM objects used by Execute so the finally block can release them all in one
		/// ReleaseAll call.
		/// </summary>
		private ComReferenceHelper _comReferenceHelper= new ComReferenceHelper();
		private KeyValueTextMessage _keyValueTextMessage=null;
		private Excel.Application _application=null;
		#endregion

		#region Constructors

		public SetPivotTable(object application, KeyValueTextMessage keyValueTextMessage)
		{
			_application=(Excel.Application) application;
			_keyValueTextMessage=keyValueTextMessage;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// The macro opens the saved recordset and creates a new external pivot cache from it. It
		/// then places a pivot table at the active cell.
		/// </summary>
		private void CreateExcel2000EmbededPivotTable(Excel.Workbook workbook,Recordset recordSet)
		{
			string code="Public Sub LoadDatasetToPivotTable(recordSetFile As String)" + Environment.NewLine +
				"\t" + "Set Recordset = New ADODB.Recordset" + Environment.NewLine +
				"\t" + "Recordset.Open recordSetFile" + Environment.NewLine +
				"\t" + "Set objPivotCache = Excel.ActiveWorkbook.PivotCaches.Add(SourceType:=xlExternal)" + Environment.NewLine +
				"\t" + "Set objPivotCache.Recordset = Recordset" + Environment.NewLine +
				"\t" + "objPivotCache.CreatePivotTable TableDestination:=Excel.ActiveCell" + Environment.NewLine +
				"End Sub";

			EmbedExcel2000PivotTable(workbook,recordSet,code);
		}

		/// <summary>
		/// The macro swaps a new recordset into the pivot cache of the pivot table at the active
		/// cell, then refreshes it.
		/// </summary>
		private void RefreshExcel2000EmbededPivotTable(Excel.Workbook workbook,Recordset recordSet)
		{
			string code="Public Sub LoadDatasetToPivotTable(recordSetFile As String)" + Environment.NewLine +
				"\t" + "Set Recordset = New ADODB.Recordset" + Environment.NewLine +
				"\t" + "Recordset.Open recordSetFile" + Environment.NewLine +
				"\t" + "Set objPivotTable = Excel.ActiveCell.PivotTable" + Environment.NewLine +
				"\t" + "Set objPivotCache = objPivotTable.PivotCache" + Environment.NewLine +
				"\t" + "Set objPivotCache.Recordset = Recordset" + Environment.NewLine +
				"\t" + "objPivotCache.Refresh" + Environment.NewLine +
				"End Sub";

			EmbedExcel2000PivotTable(workbook,recordSet,code);
		}
			
		/// <summary>
		/// Saves the recordset to a temporary XML file and adds the code as a new standard module
		/// in the workbook's VBA project. It then adds a reference to the ADO library and runs
		/// LoadDatasetToPivotTable with the file path. The finally block deletes the file, removes
		/// the module and reference if they were added, and releases the COM objects. This needs
		/// programmatic access to the VBA project.
		/// </summary>
		private void EmbedExcel2000PivotTable(Excel.Workbook workbook,Recordset recordSet,string code)
		{
			Microsoft.Vbe.Interop.VBProject project=null;
			Microsoft.Vbe.Interop.VBComponents components=null;
			Microsoft.Vbe.Interop.VBComponent component=null;
			Microsoft.Vbe.Interop.CodeModule codeModule=null;
			Microsoft.Vbe.Interop.References references=null;
			Microsoft.Vbe.Interop.Reference reference=null;

			string recordSetFile=string.Empty;
			
			object[] parameters=new object[]{string.Empty};
			ComReferenceHelper comReferenceHelper=new ComReferenceHelper();

			try
			{
				string startupPath=Convert.ToString(Application.StartupPath,CultureInfo.InvariantCulture);
				recordSetFile=string.Format(CultureInfo.InvariantCulture,@"{0}\{1}",startupPath,TEMP_RECORDSET_FILE);

				// ADO's Recordset.Save does not overwrite an existing file, so a leftover file
				// from an earlier run is removed first.
				if(File.Exists(recordSetFile))
				{
					File.Delete(recordSetFile);
				}
	
				recordSet.Save(recordSetFile,PersistFormatEnum.adPersistXML);

				project=(Microsoft.Vbe.Interop.VBProject)workbook.VBProject;
				comReferenceHelper.Add(project);

				components=(Microsoft.Vbe.Interop.VBComponents)project.VBComponents;
				comReferenceHelper.Add(components);

				component=(Microsoft.Vbe.Interop.VBComponent)components.Add(Microsoft.Vbe.Interop.vbext_ComponentType.vbext_ct_StdModule);
				comReferenceHelper.Add(component);

				codeModule=(Microsoft.Vbe.Interop.CodeModule)component.CodeModule;
				comReferenceHelper.Add(codeModule);

				references=(Microsoft.Vbe.Interop.References)project.References;
				comReferenceHelper.Add(references);

				codeModule.AddFromString(code);
				// The VBA module declares ADODB.Recordset, so the ADO type library must be
				// referenced before the macro can run.
				string adoReferenceFile=string.Format(CultureInfo.InvariantCulture,@"{0}\System\ado\msado15.dll",System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonProgramFiles));
				reference=(Microsoft.Vbe.Interop.Reference)references.AddFromFile(adoReferenceFile);
				comReferenceHelper.Add(reference);
				// The single macro argument is the full path of the saved recordset file.
				parameters[0]=recordSetFile;
				ExcelFunctions.Application_RunMacro(_application,"LoadDatasetToPivotTable",parameters);
				parameters=null;
			}
			finally
			{
				if(recordSetFile.Length > 0 && File.Exists(recordSetFile))
				{
					File.Delete(recordSetFile);
				}

				// The module and reference are removed only if their creation succeeded, so a
				// failure midway still leaves the workbook's project without leftovers added here.
				if(component != null)
				{
					components.Remove(component);
				}

				if(reference != null)
				{
					references.Remove(reference);
				}

				comReferenceHelper.ReleaseAll();
			}
		}

		/// <summary>
		/// Turns a TargetInvocationException from ExcelFunctions.PivotTables_Add into a
		/// CommandException. Execute shows its message to the user.
		/// </summary>
		private Excel.PivotTable AddPivotTable(Excel.PivotTables pivotTables,Excel.PivotCache pivotCache,Excel.Range range)
		{
			Excel.PivotTable pivotTable=null;

			try
			{
				pivotTable=ExcelFunctions.PivotTables_Add(_application,pivotTables,pivotCache,range);
			}
			catch(TargetInvocationException ex)
			{
				throw new CommandException("An error has occurred creating the Pivot Table." + Environment.NewLine +				
					"Your report will not be generated." + Environment.NewLine +
					Environment.NewLine + "Extended Error Message: " + ex.Message);
			}
			
			return(pivotTable);
		}
	
		/// <summary>
		/// Refreshes the cache and turns a COMException into a CommandException with a user-facing
		/// message.
		/// </summary>
		private void RefreshPivotTable(Excel.PivotCache pivotCache)
		{
			try
			{
				pivotCache.Refresh();
			}
			catch(COMException ex)
			{
				throw new CommandException("An error has occurred updating the Pivot Table." + Environment.NewLine +				
					"Your report will not be generated." + Environment.NewLine +
					Environment.NewLine + "Extended Error Message: " + ex.Message);

			}
		}
			
		#endregion
	
		#region Public Methods
		/// <summary>
		/// Does the work for each report message. The flag and all registered COM references are
		/// reset in the finally block, whatever path was taken.
		/// </summary>
		public void Execute()
		{
			Excel.Range activeCell=null;
			Excel.PivotCaches pivotCaches=null;
			Excel.PivotCache pivotCache=null;
			Excel.PivotTables pivotTables=null;
			Excel.PivotTable pivotTable=null;
			Excel.Workbook workBook=null;
			Excel.Worksheet workSheet=null;
			Excel.QueryTable queryTable=null;
			
			try
			{
				CommandInfo.CommandRunning=true;
				workBook=_application.ActiveWorkbook;
				_comReferenceHelper.Add(workBook);
				workSheet=(Excel.Worksheet)_application.ActiveSheet;
				_comReferenceHelper.Add(workSheet);
				pivotTables=(Excel.PivotTables)workSheet.PivotTables(ExcelFunctions.OptionalArgument);
				_comReferenceHelper.Add(pivotTables);
				activeCell=_application.ActiveCell;
				_comReferenceHelper.Add(activeCell);
				
				// Each probe throws COMException when the cell is not part of such a table,
				// leaving the variable null.
				try
				{
					pivotTable=activeCell.PivotTable; 
				} 
				catch(COMException){}

				try
				{
					queryTable=activeCell.QueryTable; 
				} 
				catch(COMException){}

				// Existing query tables are never overwritten; the message tells the user to
				// delete it or choose an empty cell.
				if(queryTable != null)
				{
					_comReferenceHelper.Add(queryTable);
					
					string exceptionMessage=
						"A Query Table was found in the Active Cell." + Environment.NewLine +
						"This Query Table cannot be overwritten with a Pivot Table." + Environment.NewLine +
						"If you wish to replace the Query Table with a Pivot Table, you must first delete the Query Table." + Environment.NewLine +
						"You may also select an empty Cell and re-export your query.";
					
					throw new CommandException(exceptionMessage);
				}
				
				// No pivot table at the cell: create one. Otherwise the existing table's cache is
				// reloaded below.
				if(pivotTable == null)
				{
					if(_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData)
					{
						Recordset recordset=null;
						Connection connection=null;

						try
						{
							// XmlFile data comes from a persisted recordset file named in the
							// message. Other embedded data is queried live using the message's
							// connection string and SQL.
							if(_keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile)
							{
								recordset=new RecordsetClass();
								recordset.Open(_keyValueTextMessage.AdoRecordSetFile,Missing.Value,CursorTypeEnum.adOpenStatic,LockTypeEnum.adLockUnspecified,System.Convert.ToInt32(CommandTypeEnum.adCmdFile,CultureInfo.InvariantCulture));
							}
							else
							{
								connection=AdoUtility.OpenConnection(_keyValueTextMessage.ConnectionString);
								recordset=AdoUtility.OpenRecordSet(connection,_keyValueTextMessage.SQLCommand);
							}
					
							pivotCaches=workBook.PivotCaches();
							_comReferenceHelper.Add(pivotCaches);
							pivotCache=pivotCaches.Add(Excel.XlPivotTableSourceType.xlExternal);
							_comReferenceHelper.Add(pivotCache);

							if(_application.Version == "9.0")
							{
								CreateExcel2000EmbededPivotTable(workBook,recordset);
								// The macro created the pivot table itself, so it is read back
								// from the active cell.
								pivotTable=activeCell.PivotTable; 
							}
							else
							{
								pivotCache.Recordset=recordset;
								pivotTable=AddPivotTable(pivotTables,pivotCache,activeCell);
							}
						}
						finally
						{
							// Runs on success and failure. The recordset and connection are closed
							// once the pivot cache has received the data.
							AdoUtility.CloseRecordSet(recordset);
							recordset=null;
							AdoUtility.CloseConnection(connection);
							connection=null;
						}
					}
					else
					{
						// Connection-based reports keep the connection string and SQL in the
						// cache, so Excel queries the source itself on refresh.
						pivotCaches=workBook.PivotCaches();
						_comReferenceHelper.Add(pivotCaches);
						pivotCache=pivotCaches.Add(Excel.XlPivotTableSourceType.xlExternal);
						_comReferenceHelper.Add(pivotCache);
						pivotCache.Connection=_keyValueTextMessage.ConnectionString;
						pivotCache.CommandText=_keyValueTextMessage.SQLCommand;
						pivotCache.CommandType=Excel.XlCmdType.xlCmdSql;
						pivotTable=AddPivotTable(pivotTables,pivotCache,activeCell);
					}
				}
				else
				{
					if(_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData)
					{
						Recordset recordset=null;
						Connection connection=null;
						pivotCache=pivotTable.PivotCache();
						_comReferenceHelper.Add(pivotCache);

						try
						{
							if(_keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile)
							{
								recordset=new RecordsetClass();
								recordset.Open(_keyValueTextMessage.AdoRecordSetFile,Missing.Value,CursorTypeEnum.adOpenStatic,LockTypeEnum.adLockUnspecified,System.Convert.ToInt32(CommandTypeEnum.adCmdFile,CultureInfo.InvariantCulture));
							}
							else
							{
								connection=AdoUtility.OpenConnection(_keyValueTextMessage.ConnectionString);
								recordset=AdoUtility.OpenRecordSet(connection,_keyValueTextMessage.SQLCommand);
							}
					
							if(_application.Version=="9.0") 
							{
								RefreshExcel2000EmbededPivotTable(workBook,recordset); 
							} 
							else 
							{
								pivotCache.Recordset=recordset;
								RefreshPivotTable(pivotCache);
							}
						}
						finally
						{
							AdoUtility.CloseRecordSet(recordset);
							recordset=null;
							AdoUtility.CloseConnection(connection);
							connection=null;
						}
					}
					else
					{
						pivotCache=pivotTable.PivotCache();
						_comReferenceHelper.Add(pivotCache);
						pivotCache.Connection=_keyValueTextMessage.ConnectionString;
						pivotCache.CommandText=_keyValueTextMessage.SQLCommand;
						pivotCache.CommandType=Excel.XlCmdType.xlCmdSql;
						RefreshPivotTable(pivotCache);
					}
				}

				// Skipped when the Excel 2000 macro path produced no pivot table at the active
				// cell.
				if(pivotTable != null)
				{
					string tableName=string.Empty;
					_comReferenceHelper.Add(pivotTable);

					// With a user query file the name is built from it; otherwise it is derived
					// from the current pivot table name alone.
					if(_keyValueTextMessage.UserQueryFile.Length > 0)
					{
						tableName=TableNameBuilder.BuildTableName(pivotTable.Name,_keyValueTextMessage.UserQueryFile);
					}
					else
					{
						tableName=TableNameBuilder.GetTableName(pivotTable.Name);
					}

					// Uniqueness is checked only when the name changes, because looking up the
					// current name would find the table itself.
					if(pivotTable.Name != tableName)
					{
						bool checkName=true;
						int counter=1;
						
						while(checkName)
						{
							try
							{
								Excel.PivotTable tempPivotTable=null;
								// Item throws COMException when no pivot table has that name,
								// which ends the search with the name free.
								tempPivotTable=(Excel.PivotTable) pivotTables.Item(tableName);

								if(tempPivotTable == null) 
								{
									checkName=false;
								} 
								else 
								{
									_comReferenceHelper.Add(tempPivotTable);
									// On each collision a numbered suffix is added to the current
									// pivot name, and the counter goes up. For example,
									// "PivotTable1" gives "PivotTable1_1", then "PivotTable1_2",
									// each passed through BuildTableName before the next lookup.
									string pivotTableName=string.Format(CultureInfo.InvariantCulture,"{0}_{1}",pivotTable.Name,counter++);
									tableName=TableNameBuilder.BuildTableName(pivotTableName,_keyValueTextMessage.UserQueryFile);
								}
							}
							catch(COMException) 
							{
								checkName=false;
							}
						}
					}

					pivotTable.Name=tableName;
					
					if(_keyValueTextMessage.RunReportWizard)
					{
						ExcelFunctions.LaunchAutoFormatDialog(_application);
					}

					// Application.Columns refers to the columns of the active sheet, so every
					// column there is autofitted, not just the pivot area.
					Excel.Range columns=_application.Columns;
					_comReferenceHelper.Add(columns);
					columns.AutoFit();
				}
			} 
			catch(CommandException ex) 
			{
				Errors.DisplayError(ex.Message);
			} 
			catch (CommandAbortException) 
			{ 
			} 
			catch (AdoUtilityException ex) 
			{ 
				Errors.DisplayException(ex);
			} 
			catch(COMException ex) 
			{
				Errors.DisplayException(ex); 
			}
			finally
			{
				// The XML recordset file passed in the message is deleted after use whether or not
				// the report succeeded.
				if((_keyValueTextMessage.ReportDataType == ExcelUtility.ExcelReportDataType.EmbededData) && (_keyValueTextMessage.EmbededDataSourceType == ExcelUtility.EmbededDataSourceType.XmlFile) && (_keyValueTextMessage.AdoRecordSetFile.Length > 0) && (File.Exists(_keyValueTextMessage.AdoRecordSetFile)))
				{
					File.Delete(_keyValueTextMessage.AdoRecordSetFile);
				}
				
				_comReferenceHelper.ReleaseAll();
				CommandInfo.CommandRunning=false;
			}
		}
		#endregion
	
		#region Public Properties
		/// <summary>
		/// Gives access to the helper that Execute fills and then releases with ReleaseAll before
		/// returning.
		/// </summary>
		public ComReferenceHelper ComReferences
		{
			get
			{
				return _comReferenceHelper;
			}
		}
		#endregion
	}
}
