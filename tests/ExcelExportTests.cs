/*
 * Runs the Data Navigator's Excel exports end to end. A test saves a report on the sample source,
 * opens it in a DataNavigatorUserInterface, clicks an item of its File > Export menu and lets
 * DialogUser answer the export dialogs. The add-in then works on its own thread, so WaitForAddIn
 * blocks until it has finished before the sheet is read. Hosts finds Excel applications through
 * the running-object table, tells which ones a test started and quits them afterwards. The last
 * tests check parts of the exchange on their own: WM_COPYDATA messages fed to the window, message
 * encoding, connection-string prefixes and table names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using JalviVio.BEL;
using JalviVio.BIExcelTools;
using JalviVio.BIExcelTools.Messages;
using JalviVio.DataNavigatorInterface;
using JalviVio.DataNavigatorInterface.Commands;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.ReportEngine;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace JalviVio.Tests
{
	/// <summary>File > Export to Excel from the Data Navigator, with the stand-in Excel and its add-in.</summary>
	[Collection("Program folder")]
	public class ExcelExportTests
	{
		/// <summary>
		/// The item the destination combo box shows for creating a new workbook rather than using a
		/// running one.
		/// </summary>
		const string NewWorkbook = "<New Workbook>";

		/// <summary>
		/// xUnit builds a new instance for each test, so this check runs before every test.
		/// </summary>
		public ExcelExportTests()
		{
			// Under the test host (not the program's own domain) Mono's System.Web, which the add-in's
			// messages use, empties AppSettings once loaded: the settings are read before.
			Assert.NotNull(ConfigurationManager.Instance.MenuFile);
		}

		/// <summary>The Excel hosts started while it lives (found in the running-object table, where the stand-in registers); they are quit at the end.</summary>
		sealed class Hosts : IDisposable
		{
			/// <summary>
			/// Snapshot taken when Hosts is built; anything running then is neither reported as
			/// started nor quit.
			/// </summary>
			readonly List<Excel.Application> _before = Running();

			public static List<Excel.Application> Running()
			{
				// Calls ExcelUtility's private static GetRunningWorkbooksFromROT by reflection. An
				// Excel host with no open workbook has nothing listed and so is not seen.
				ArrayList workbooks = (ArrayList)typeof(ExcelUtility).GetMethod("GetRunningWorkbooksFromROT", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				// Several workbooks of one host give one application after Distinct.
				return workbooks.Cast<Excel.Workbook>().Select(w => w.Application).Distinct().ToList();
			}

			/// <summary>
			/// Recomputed on each read, so a host the test quits drops out and a later one takes
			/// its place, which the SQL test relies on when it calls Single.
			/// </summary>
			public List<Excel.Application> Started { get { return Running().Except(_before).ToList(); } }

			public void Dispose()
			{
				foreach (Excel.Application excel in Running().Except(_before))
					excel.Quit();
			}
		}

		/// <summary>Saves a report of these fields ("Table.Field") as the Data Navigator does; edit sets the rows further.</summary>
		static string Report(SampleSource source, string[] fields, Action<ReportDataSet> edit = null)
		{
			// Every call saves to report.dsf in the source folder, so a second report in the same
			// test replaces the first.
			ReportDataSet report = new ReportDataSet(source.Preferences);
			foreach (string field in fields)
				source.Select(report, field.Split('.')[0], field.Split('.')[1]);
			// edit runs after the fields are selected, so it can change the rows the Select calls
			// added, indexed in that order.
			if (edit != null)
				edit(report);
			return SampleSource.SaveReport(report, source.Info, source.In("report.dsf"));
		}

		static DataNavigatorUserInterface Open(string report)
		{
			// Built with no owner and no arguments; the report is then opened by the command with
			// its file dialog turned off.
			DataNavigatorUserInterface ui = new DataNavigatorUserInterface(null, new string[0]);
			OpenReportCommand open = new OpenReportCommand(ui);
			open.DisplayOpenFileDialog = false;
			open.FileToOpen = report;
			open.Execute();
			return ui;
		}

		/// <summary>File > Export > item.</summary>
		static void Export(DataNavigatorUserInterface ui, string item)
		{
			// Menu texts are matched with their ampersands; Single throws if an item is missing or
			// appears twice.
			MenuItem file = ui.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&File");
			MenuItem export = file.MenuItems.Cast<MenuItem>().Single(m => m.Text == "&Export");
			export.MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
			WaitForAddIn();
		}

		/// <summary>The add-in does each command on a thread of its own.</summary>
		static void WaitForAddIn()
		{
			// First waits up to 2 s for the command to start, then up to 60 s for it to finish; if
			// it never starts, the second wait ends at once. Timeouts are not reported here, and
			// the assertions that follow fail instead.
			SpinWait.SpinUntil(() => HandleMessageFunction.Running, 2000);
			SpinWait.SpinUntil(() => !HandleMessageFunction.Running, 60000);
		}

		/// <summary>The export dialog's choices, then its Export button.</summary>
		static Action<Form> Choose(bool pivot, bool refreshable, bool wizard, string workbook)
		{
			return dialog =>
			{
				// Only one radio button is set: chkPivotSelection when pivot is true, otherwise
				// chkQueryTableSelection.
				DialogUser.Get<RadioButton>(dialog, pivot ? "chkPivotSelection" : "chkQueryTableSelection").Checked = true;
				DialogUser.Get<CheckBox>(dialog, "chkRefreshable").Checked = refreshable;
				DialogUser.Get<CheckBox>(dialog, "chkLaunchReportWizard").Checked = wizard;
				// The workbook is chosen by item text: NewWorkbook or the name of an open workbook
				// such as Sales.xls.
				DialogUser.Get<ComboBox>(dialog, "cbDestinationWorkbook").SelectedItem = workbook;
				DialogUser.Click(dialog, "btnCreateReport_Click");
			};
		}

		static Excel.Range Cell(object sheet, string address)
		{
			return ((Excel.Worksheet)sheet).get_Range(address, Missing.Value);
		}

		static string Text(object sheet, string address)
		{
			return Convert.ToString(Cell(sheet, address).Value2);
		}

		[Fact]
		public void ExcelGetsARefreshableQueryTableOnTheReportWizardsSheetOfANewWorkbook()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (SampleSource source = new SampleSource())
			using (Hosts hosts = new Hosts())
			{
				string report = Report(source, new[] { "Customers.CompanyName", "Customers.City" });
				DataNavigatorUserInterface ui = Open(report);
				// Choose answers the export dialog. The second step fills the report wizard, which
				// appears because the wizard box is checked.
				using (new DialogUser(Choose(false, true, true, NewWorkbook), wizard =>
				{
					DialogUser.Get<TextBox>(wizard, "txtReportName").Text = "Customer list";
					DialogUser.Get<CheckBox>(wizard, "chkShowGridLines").Checked = false;
					DialogUser.Get<RadioButton>(wizard, "rbLandscape").Checked = true;
					DialogUser.Get<CheckBox>(wizard, "chkRepeatHeaders").Checked = true;
					DialogUser.Click(wizard, "bFinish_Click");
				}))
					Export(ui, "E&xcel...");

				Excel.Application excel = hosts.Started.Single();
				Excel.Worksheet sheet = (Excel.Worksheet)excel.ActiveSheet;
				Excel.QueryTable table = sheet.QueryTables.Item(1);
				Assert.Equal("Customer list", sheet.Name);
				// The wizard writes the report name in bold in A1 and today's date in A2, and the
				// table starts at row 4.
				Assert.Equal(new object[] { "Customer list", true, DateTime.Today }, new object[] { Text(sheet, "A1"), Cell(sheet, "A1").Font.Bold, DateTime.Parse(Text(sheet, "A2")) });
				Assert.Equal(4, table.Destination.Row);
				Assert.Equal("OLEDB;" + ui.DataSourceInfo.ConnectionString, table.Connection);
				// The table's SQL is the report's own statement from BuildSqlStatement with the
				// same flags, and its name carries the report file after ;;.
				Assert.Equal(ui.BuildSqlStatement(false, true, true), table.CommandText);
				Assert.Equal("ExternalData_1;;" + report, table.Name);
				Assert.Equal(new[] { "CompanyName", "Alpine Outfitters", "Innsbruck" }, new[] { "A4", "A5", "B5" }.Select(a => Text(sheet, a)));
				Assert.False(excel.ActiveWindow.DisplayGridlines);
				Assert.Equal(Excel.XlPageOrientation.xlLandscape, sheet.PageSetup.Orientation);
				// Repeat headers makes row 4, the table's header row, the print title row.
				Assert.Equal("$4:$4", sheet.PageSetup.PrintTitleRows);
			}
		}

		[Fact]
		public void ExcelGetsAPivotTableAndASnapshotQueryTableInTheRunningWorkbookChosen()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (SampleSource source = new SampleSource())
			using (Hosts hosts = new Hosts())
			{
				string report = Report(source, new[] { "Customers.CompanyName", "Customers.City" });
				string book = source.In("Sales.xls");
				// The workbook file holds one sheet, Data. It is opened in a host started before
				// the export, so the export dialog lists Sales.xls as a destination.
				File.WriteAllText(book, "<workbook><sheet name=\"Data\"/></workbook>");
				Excel.Application excel = new Excel.ApplicationClass();
				Excel.Worksheet sheet = (Excel.Worksheet)excel.Workbooks.Open(book).ActiveSheet;
				DataNavigatorUserInterface ui = Open(report);

				using (new DialogUser(Choose(true, true, false, "Sales.xls")))
					Export(ui, "E&xcel...");
				// A pivot export to a running workbook lands on its active sheet, headed
				// CompanyName and City from A1.
				Excel.PivotTable pivot = ((Excel.PivotTables)sheet.PivotTables(Missing.Value)).Item(1);
				Assert.Equal("PivotTable1;;" + report, pivot.Name);
				Assert.Equal("OLEDB;" + ui.DataSourceInfo.ConnectionString, pivot.PivotCache().Connection);
				Assert.Equal(ui.BuildSqlStatement(false, true, true), pivot.PivotCache().CommandText);
				Assert.Equal(new[] { "CompanyName", "City" }, new[] { "A1", "B1" }.Select(a => Text(sheet, a)));

				// Selecting A3 places the second export there. It is not refreshable, so it keeps
				// data only: no connection, and reading its SQL throws.
				Cell(sheet, "A3").Select();
				using (new DialogUser(Choose(false, false, false, "Sales.xls")))
					Export(ui, "E&xcel...");
				Excel.QueryTable table = sheet.QueryTables.Item(1);
				Assert.Equal("ExternalData_1;;" + report, table.Name);
				Assert.Null(table.Connection);
				Assert.Throws<COMException>(() => table.CommandText);
				Assert.Equal(new[] { "CompanyName", "Alpine Outfitters" }, new[] { "A3", "A4" }.Select(a => Text(sheet, a)));
				// Both exports went to the host started here, so no other Excel was launched.
				Assert.Equal(new[] { excel }, hosts.Started);
			}
		}

		[Fact]
		public void ExcelUsingSqlRunsTheTypedSqlOnTheSelectedSource()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (Hosts hosts = new Hosts())
			using (ExcelAddInTests.MessageBoxes boxes = new ExcelAddInTests.MessageBoxes())
			{
				// No data source is selected yet, so the export stops with a message and no
				// dialog; DialogUser collects that message in Messages.
				DataNavigatorUserInterface ui = new DataNavigatorUserInterface(null, new string[0]);
				DialogUser user;
				using (user = new DialogUser())
					Export(ui, "Excel using S&QL...");
				Assert.Equal(new[] { "A datasource must be selected before query can execute.  Please select a datasource and try again." }, user.Messages);

				// The Sample node is searched among the children of the top-level nodes and
				// selected, making it the source the SQL runs on.
				ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().SelectMany(p => p.Nodes.Cast<UltraTreeNode>()).Single(n => n.Text == "Sample").Selected = true;
				// Each run fills the SQL dialog, exports and closes it, then answers the export
				// dialog that followed.
				Action<string> exportSql = sql =>
				{
					using (new DialogUser(query =>
					{
						DialogUser.Get<TextBox>(query, "txtSQL").Text = sql;
						DialogUser.Click(query, "btnExport_Click");
						query.Close();
					}, Choose(false, true, false, NewWorkbook)))
						Export(ui, "Excel using S&QL...");
				};
				exportSql("SELECT City FROM Customers ORDER BY City");
				Excel.Worksheet sheet = (Excel.Worksheet)hosts.Started.Single().ActiveSheet;
				Excel.QueryTable table = sheet.QueryTables.Item(1);
				Assert.Equal("SELECT City FROM Customers ORDER BY City", table.CommandText);
				// With no report file, the table name has no ;; part.
				Assert.Equal("ExternalData_1", table.Name);
				Assert.Equal(new[] { "City", "Cork" }, new[] { "A1", "A2" }.Select(a => Text(sheet, a)));
				// Its workbook has the same name as the next one (Book1): closed, as the running-object table finds only the first.
				sheet.Application.Quit();

				// The bad column leaves A1 empty, and the add-in's message includes the database's
				// own error text.
				exportSql("SELECT NoSuchColumn FROM Customers");
				Assert.Equal("", Text(hosts.Started.Single().ActiveSheet, "A1"));
				Assert.Contains("An error has occurred creating the Query Table.", boxes.Text);
				Assert.Contains("no such column: NoSuchColumn", boxes.Text);
			}
		}

		[Fact]
		public void QueryTableOfAReportWithParametersCarriesThemAsConstants()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (SampleSource source = new SampleSource())
			using (Hosts hosts = new Hosts())
			{
				// The Freight criterion is tied to a parameter named MinFreight with value 10 by
				// storing the id AddRow returns in the criterion's ParameterId column.
				string report = Report(source, new[] { "Customers.CompanyName", "Orders.Freight" }, r =>
				{
					DataRow freight = source.Criterion(r, "Orders", "Freight", ">", "10", "");
					freight[(int)CriteriaDataTableColumns.ParameterId] = r.ParameterDataTable.AddRow("MinFreight", "10");
				});
				using (new DialogUser(Choose(false, true, false, NewWorkbook)))
					Export(Open(report), "E&xcel...");

				Excel.QueryTable table = ((Excel.Worksheet)hosts.Started.Single().ActiveSheet).QueryTables.Item(1);
				// The value is not put into the SQL: the WHERE clause ends in a ? placeholder, and
				// the parameter is the constant "10".
				Assert.EndsWith("WHERE [Orders].[Freight] > ?", (string)table.CommandText);
				Excel.Parameter parameter = table.Parameters.Cast<Excel.Parameter>().Single();
				Assert.Equal(new object[] { "MinFreight", Excel.XlParameterType.xlConstant, "10" }, new object[] { parameter.Name, parameter.Type, parameter.Value });
			}
		}

		[Fact]
		public void ReadyReportsGetsTheReportFileConnectionAndClausesInItsPropertiesSheet()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (SampleSource source = new SampleSource())
			using (Hosts hosts = new Hosts())
			{
				string template = ProgramFolder.In("ReadyReports.xlt");
				// The template is copied from the test's base directory only when the program
				// folder lacks it, and only a copied template is deleted in finally.
				bool shipped = File.Exists(template);
				if (!shipped)
					File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReadyReports.xlt"), template);
				try
				{
					string report = Report(source, new[] { "Customers.Country", "Orders.OrderDate", "Orders.Freight" }, r =>
					{
						// Rows are indexed in selection order: Country is the report-by field,
						// OrderDate gets Date and Freight gets Sum. The criterion keeps Austria
						// only.
						r.SelectionDataTable.Rows[0][(int)SelectionDataTableColumns.ReportBy] = true;
						r.SelectionDataTable.Rows[1][(int)SelectionDataTableColumns.ReadyReportsOptions] = "Date";
						r.SelectionDataTable.Rows[2][(int)SelectionDataTableColumns.ReadyReportsOptions] = "Sum";
						source.Criterion(r, "Customers", "Country", "=", "Austria", "");
					});
					DataNavigatorUserInterface ui = Open(report);
					// ActivateReadyReports runs before the export, and the dialog's destination is
					// then asserted to read <ReadyReports>.
					new ActivateReadyReports(ui).Execute();
					using (new DialogUser(dialog =>
					{
						Assert.Equal("<ReadyReports>", DialogUser.Get<ComboBox>(dialog, "cbDestinationWorkbook").SelectedItem);
						DialogUser.Click(dialog, "btnExportSettings_Click");
					}))
						ui.contextMenu_ExportToolbarOptions.MenuItems[0].PerformClick();
					WaitForAddIn();

					Excel.Workbook workbook = hosts.Started.Single().ActiveWorkbook;
					Excel.Worksheet properties = (Excel.Worksheet)workbook.Worksheets["@Properties"];
					// The workbook made from ReadyReports.xlt is named ReadyReports1.
					Assert.Equal("ReadyReports1", workbook.Name);
					// The @Properties sheet holds the report file and connection in column A and
					// the FROM and WHERE clauses in column B, and its contents are protected.
					Assert.Equal(new[] { report, "OLEDB;" + ui.DataSourceInfo.ConnectionString, ui.BuildFormClause(), ui.BuildWhereClause() },
						new[] { "A1", "A2", "B1", "B2" }.Select(a => Text(properties, a)));
					Assert.Contains("Austria", Text(properties, "B2"));
					Assert.True(properties.ProtectContents);
				}
				finally
				{
					if (!shipped)
						File.Delete(template);
				}
			}
		}

		/// <summary>Hands the window a WM_COPYDATA message as WindowsMessage.SendMessage builds it (Windows delivers it).</summary>
		static void Receive(Form window, KeyValueTextMessage message)
		{
			// Message holds the encoded text. It is copied as ANSI into unmanaged memory that
			// lpData points to, with cbData set to its length.
			string text = (string)message.Message;
			WindowsMessage.COPYDATASTRUCT data = new WindowsMessage.COPYDATASTRUCT();
			data.lpData = Marshal.StringToHGlobalAnsi(text);
			data.cbData = text.Length;
			IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(data));
			try
			{
				Marshal.StructureToPtr(data, lParam, false);
				Message m = Message.Create(window.Handle, WindowsMessage.WM_COPYDATA, IntPtr.Zero, lParam);
				// WndProc is protected, so it is invoked by reflection with a message built for
				// this window's handle, and the message is handled at once on the test thread.
				typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { m });
			}
			finally
			{
				// Both unmanaged blocks are freed even if handling throws.
				Marshal.FreeHGlobal(data.lpData);
				Marshal.FreeHGlobal(lParam);
			}
		}

		[Fact]
		public void EditReportMessageFromTheAddInOpensTheReport()
		{
			using (ProgramFolder program = new ProgramFolder())
			using (SampleSource source = new SampleSource())
			{
				string report = Report(source, new[] { "Customers.CompanyName", "Orders.Freight" });
				DataNavigatorUserInterface ui = new DataNavigatorUserInterface(null, new string[0]);
				KeyValueTextMessage message = new KeyValueTextMessage();
				message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.EditSQL;
				message.UserQueryFile = report;
				Receive(ui, message);
				// An EditSQL message does not load the report, so the selection table stays empty.
				Assert.Equal(0, ui.ReportDataSet.SelectionDataTable.Rows.Count);

				message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.EditReport;
				Receive(ui, message);
				// EditReport opens the named file, setting its file name, its data source Sample
				// and its two selected fields.
				Assert.Equal(report, ui.QueryFileName);
				Assert.Equal("Sample", ui.DataSourceInfo.Name);
				Assert.Equal(2, ui.ReportDataSet.SelectionDataTable.Rows.Count);
			}
		}

		[Fact]
		public void MessageTextDecodesToWhatWasEncoded()
		{
			KeyValueTextMessage sent = new KeyValueTextMessage();
			sent.CommandType = JalviVio.BIExcelTools.Commands.CommandType.SetQueryTable;
			sent.SQLCommand = "SELECT [a] FROM [b] WHERE c = 'x&y=z' + 1";
			sent.UserQueryFile = @"C:\Reports\Q1 2024.dsf";
			string text = (string)sent.Message;
			// The encoded text contains no SELECT, so the SQL is not carried as plain text.
			// Decoding still restores the SQL with its brackets, quotes, & and =, and the path
			// with its backslashes and space.
			Assert.DoesNotContain("SELECT", text);
			KeyValueTextMessage received = new KeyValueTextMessage();
			received.Message = text;
			Assert.Equal(JalviVio.BIExcelTools.Commands.CommandType.SetQueryTable, received.CommandType);
			Assert.Equal(sent.SQLCommand, received.SQLCommand);
			Assert.Equal(sent.UserQueryFile, received.UserQueryFile);
			// A Parameters value that was never set decodes as an empty string.
			Assert.Equal(string.Empty, received.Parameters);
		}

		[Fact]
		public void ExcelConnectionStringsArePrefixedByTheirKind()
		{
			// Access and DB2 get OLEDB;. DB2 also gets DBALIAS= with its Database value (SALES
			// here), placed ahead of the original string. Generic gets ODBC;, whether the string
			// holds a driver or a DSN.
			Assert.Equal("OLEDB;Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb", ExcelConnectionStringFactory.GetConnectionString(DataSourceProvider.Access, "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=a.mdb"));
			Assert.Equal("OLEDB;DBALIAS=SALES;Provider=IBMDADB2;Database=SALES", ExcelConnectionStringFactory.GetConnectionString(DataSourceProvider.DB2, "Provider=IBMDADB2;Database=SALES"));
			Assert.Equal("ODBC;Driver={SQL Server};Server=s", ExcelConnectionStringFactory.GetConnectionString(DataSourceProvider.Generic, "Driver={SQL Server};Server=s"));
			Assert.Equal("ODBC;DSN=Sales", ExcelConnectionStringFactory.GetConnectionString(DataSourceProvider.Generic, "DSN=Sales"));
		}

		[Fact]
		public void TableNamesCarryTheReportFileAfterTheDelimiter()
		{
			// Names take the form base;;file. Building on a name that already has a file replaces
			// that file, and an empty file leaves the bare base. GetTableName takes what is before
			// the first ;; and GetFileName what is after the last, or the whole name when there is
			// no ;;.
			Assert.Equal("ExternalData_1;;a.dsf", TableNameBuilder.BuildTableName("ExternalData_1", "a.dsf"));
			Assert.Equal("T_1;;b.dsf", TableNameBuilder.BuildTableName("T_1;;a.dsf", "b.dsf"));
			Assert.Equal("T", TableNameBuilder.BuildTableName("T;;a.dsf", ""));
			Assert.Equal("T", TableNameBuilder.GetTableName("T;;x;;a.dsf"));
			Assert.Equal("a.dsf", TableNameBuilder.GetFileName("T;;x;;a.dsf"));
			Assert.Equal("T", TableNameBuilder.GetFileName("T"));
		}
	}
}
