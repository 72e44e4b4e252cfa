/*
 * Drives the Excel add-in end to end. Each test sets up the registry and install folder with
 * AddInInstall and starts an Excel application. It then either clicks the add-in's toolbar
 * captions or hands the add-in's message handler a KeyValueTextMessage directly. Dialogs answers
 * the modal forms those commands open from inside the Windows Forms idle loop, and MessageBoxes
 * captures standard error so message box text can be asserted. Export places a query table the way
 * an export would, and later clicks such as Edit Sql or Launch work on that table. Every test
 * quits Excel inside its AddInInstall block, whose disposal puts the registry back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using JalviVio.BEL;
using JalviVio.BIExcelTools;
using JalviVio.BIExcelTools.Commands;
using JalviVio.BIExcelTools.Forms;
using JalviVio.BIExcelTools.Messages;
using JalviVio.ReportEngine;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace JalviVio.Tests
{
	/// <summary>
	/// Each test builds its own AddInInstall, so the registry Path value and the sample folder
	/// belong to that test alone and are restored when its using block ends.
	/// </summary>
	public class ExcelAddInTests
	{
		/// <summary>
		/// What the installer leaves for the add-in: the install folder in HKLM\SOFTWARE\JalviVio\Path,
		/// holding the data-source file (the sample source) and a stand-in solmetra.exe that writes
		/// down its arguments. The registry is put back afterwards.
		/// </summary>
		sealed class AddInInstall : IDisposable
		{
			/// <summary>
			/// The sample source's folder becomes the install folder, and its Info is always the
			/// first data-source entry written.
			/// </summary>
			public readonly SampleSource Source = new SampleSource();
			/// <summary>
			/// _hadKey and _oldPath record the registry state before the constructor writes it, so
			/// Dispose can either remove the whole key or restore just the Path value.
			/// </summary>
			readonly bool _hadKey;
			readonly object _oldPath;

			public AddInInstall(params DataSourceInfo[] more)
			{
				// One data-source entry per DataSourceInfo goes into a single XML document: the
				// sample's own entry first, then any extra ones. The document is saved as
				// DatasourcesInfo.xml in the install folder.
				XmlDocument sources = new XmlDocument();
				foreach (DataSourceInfo info in new[] { Source.Info }.Concat(more))
					new DataSourceInfoXml().SaveDataSourceInfoToXml(sources, info);
				sources.Save(Source.In("DatasourcesInfo.xml"));
				// The program file is a shell script that writes all its arguments into a file
				// named arguments beside itself; the Launch test reads that file. chmod is waited
				// for so the file is executable before any test runs it.
				File.WriteAllText(Source.In("solmetra.exe"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/arguments\"\n");
				Process.Start("chmod", "+x " + Source.In("solmetra.exe")).WaitForExit();
				// Checked before CreateSubKey, which would otherwise make the key exist and hide
				// whether it was there before.
				_hadKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\JalviVio") != null;
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalviVio"))
				{
					_oldPath = key.GetValue("Path");
					key.SetValue("Path", Source.Folder + "/");
				}
			}

			/// <summary>Saves a report of these fields (table.field, optional "as alias") as the Data Navigator does.</summary>
			public string SaveReport(SampleSource source, DataSourceInfo info, string name, params string[] fields)
			{
				// Each field string is split on both dots and spaces. "Products.ProductName as
				// Name" gives Products, ProductName, as, Name, so parts[3] is the alias and
				// parts[2] is never read.
				ReportDataSet report = new ReportDataSet(source.Preferences);
				foreach (string field in fields)
				{
					string[] parts = field.Split('.', ' ');
					// Select adds table.field to the report's selection and returns the new row,
					// which is where the alias is stored.
					DataRow row = source.Select(report, parts[0], parts[1]);
					if (parts.Length > 2)
						row[(int)SelectionDataTableColumns.Alias] = parts[3];
				}
				// The report file is written into the install folder under the given name,
				// whichever source the report selects from.
				return SampleSource.SaveReport(report, info, Source.In(name));
			}

			public void Dispose()
			{
				// If the key did not exist before, the whole tree is removed, including anything
				// the add-in wrote under it during the test; otherwise only Path is put back, or
				// deleted when there was none.
				if (!_hadKey)
					Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\JalviVio", false);
				else
					using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\JalviVio"))
						if (_oldPath == null)
							key.DeleteValue("Path", false);
						else
							key.SetValue("Path", _oldPath);
				// The sample source is disposed last, after the registry no longer points at its
				// folder.
				Source.Dispose();
			}
		}

		/// <summary>
		/// Answers the add-in's dialogs as a user would, one step per dialog in order: a step runs
		/// once, on the UI thread, when its dialog is the top form. A watchdog closes what is left open
		/// after a minute, so that a dialog no step answers fails the test instead of hanging it.
		/// </summary>
		sealed class Dialogs : IDisposable
		{
			/// <summary>
			/// Steps are tried in order. A step returns null for a form it does not handle, which
			/// keeps it at the head of the queue until a matching form is on top.
			/// </summary>
			readonly Queue<Func<Form, Action>> _steps;
			readonly System.Threading.Timer _watchdog;
			/// <summary>
			/// Forms whose step is still running. An action that shows a modal dialog re-enters the
			/// idle loop, and this list keeps the outer form from being handed to the next step
			/// meanwhile.
			/// </summary>
			readonly List<Form> _acting = new List<Form>();
			bool _timedOut;
			string _leftOpen = "";
			Exception _error;

			/// <summary>
			/// Hooks Application.Idle, so steps run only while this thread pumps messages, as it
			/// does during a modal dialog opened by the clicked command.
			/// </summary>
			public Dialogs(params Func<Form, Action>[] steps)
			{
				_steps = new Queue<Func<Form, Action>>(steps);
				Application.Idle += OnIdle;
				// The thread that builds Dialogs is the UI thread. The timer callback runs on a
				// pool thread and uses this value to tell this thread's forms from others.
				Thread thread = Thread.CurrentThread;
				// The timer first fires after 60000 ms and then every 10000 ms. Each firing marks
				// a timeout and posts a close request to every open form.
				_watchdog = new System.Threading.Timer(_ =>
				{
					_timedOut = true;
					foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
						form.BeginInvoke(new Action(() =>
						{
							// BeginInvoke runs the delegate on the form's owning thread; forms
							// owned by another thread are left alone.
							if (Thread.CurrentThread != thread)
								return;
							// The title and the text of every nested control are recorded before
							// closing, so the failure message in Dispose shows what the dialog was
							// showing.
							_leftOpen += form.Text + ": " + string.Join(" ", Controls(form).Select(c => c.Text)) + "; ";
							form.Close();
						}));
				}, null, 60000, 10000);
			}

			void OnIdle(object sender, EventArgs e)
			{
				// OpenForms lists forms in opening order, so the last one this thread owns is the
				// most recent dialog.
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => !f.InvokeRequired);
				// Nothing runs when steps are used up, no form is on top, the top form is hidden,
				// or it is already being acted on. Otherwise the head step decides whether it
				// handles this form.
				Action act = _steps.Count == 0 || top == null || !top.Visible || _acting.Contains(top) ? null : _steps.Peek()(top);
				if (act == null)
					return;
				// Dequeued before running, so a dialog opened by the action is matched against the
				// following step, not the same one.
				_steps.Dequeue();
				_acting.Add(top);
				try
				{
					act();
				}
				catch (Exception error)
				{
					// Only the first error is kept and later steps still run; Dispose rethrows
					// that first error.
					_error = _error ?? error;
				}
				finally
				{
					// Removed in finally so the form can be matched again after its action, as in
					// the select-distinct test where the same form comes back for a later step.
					_acting.Remove(top);
				}
			}

			/// <summary>A step for a dialog of type T.</summary>
			public static Func<Form, Action> On<T>(Action<T> act) where T : Form
			{
				// The cast happens only when the form is a T; for any other form the step returns
				// null and waits.
				return form => form is T ? () => act((T)form) : (Action)null;
			}

			/// <summary>The file dialog: goes to the file's folder, then opens the file, by typing each into the file name box and pressing Open.</summary>
			public static Func<Form, Action> Opens(string path)
			{
				// The common file dialog's form type is nested in CommonDialog, which is how it is
				// told apart from the add-in's own forms.
				return form => form.GetType().DeclaringType != typeof(CommonDialog) ? null : (Action)(() =>
				{
					// Typing the folder and pressing Open changes directory; typing the file name
					// and pressing Open again picks the file. The editable combo box is found by
					// its DropDown style and the button by its text with ampersands stripped.
					foreach (string text in new[] { Path.GetDirectoryName(path), Path.GetFileName(path) })
					{
						Controls(form).OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = text;
						Controls(form).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
					}
				});
			}

			/// <summary>Clicks the button held in the form's field of that name.</summary>
			public static void Click(Form form, string button)
			{
				((Button)Field(form, button)).PerformClick();
			}

			public static object Field(Form form, string name)
			{
				// Reads a private instance field by reflection. If no field has that name,
				// GetField returns null and the call throws.
				return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
			}

			/// <summary>
			/// Walks depth-first, each control before its children, so controls inside panels and
			/// group boxes are found too.
			/// </summary>
			static IEnumerable<Control> Controls(Control parent)
			{
				foreach (Control child in parent.Controls)
					foreach (Control control in new[] { child }.Concat(Controls(child)))
						yield return control;
			}

			/// <summary>
			/// Unhooking and stopping the timer first keeps any step or close from running after
			/// the checks. A step error is reported ahead of a timeout, and leftover steps fail
			/// last.
			/// </summary>
			public void Dispose()
			{
				Application.Idle -= OnIdle;
				_watchdog.Dispose();
				if (_error != null)
					throw new TargetInvocationException(_error);
				Assert.False(_timedOut, "dialogs left open: " + _leftOpen);
				Assert.Empty(_steps);
			}
		}

		/// <summary>Collects what the Win32 stand-in's message boxes write to standard error.</summary>
		internal sealed class MessageBoxes : IDisposable
		{
			/// <summary>
			/// File-descriptor calls from the C library, used to point descriptor 2 (standard
			/// error) at a file and back.
			/// </summary>
			[DllImport("libc")] static extern int dup(int fd);
			[DllImport("libc")] static extern int dup2(int fd, int fd2);
			[DllImport("libc")] static extern int close(int fd);
			readonly string _file = Path.GetTempFileName();
			readonly FileStream _stream;
			/// <summary>
			/// A duplicate of the original standard error, taken when the object is built, so
			/// Dispose can restore it.
			/// </summary>
			readonly int _saved = dup(2);

			public MessageBoxes()
			{
				// ReadWrite sharing lets Text open the same file for reading while this stream
				// still holds it.
				_stream = new FileStream(_file, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				// After dup2, anything this process writes to descriptor 2 lands in the temporary
				// file.
				dup2(_stream.SafeFileHandle.DangerousGetHandle().ToInt32(), 2);
			}

			public string Text
			{
				get
				{
					// Reads the whole file each time, so the text holds everything written since
					// construction, not just since the last read; the tests therefore use
					// Contains.
					using (StreamReader reader = new StreamReader(new FileStream(_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
						return reader.ReadToEnd();
				}
			}

			public void Dispose()
			{
				// Descriptor 2 is restored before the duplicate and the file stream are closed, so
				// standard error never points at a closed descriptor.
				dup2(_saved, 2);
				close(_saved);
				_stream.Dispose();
				File.Delete(_file);
			}
		}

		/// <summary>
		/// Captions in the order the add-in adds them. The ampersands mark accelerator keys and are
		/// part of the caption text compared.
		/// </summary>
		static readonly string[] Buttons = { "Launch Data&Links...", "Edit &Sql Statement...", "Cross Database &Merge...", "Select &Distinct..." };

		/// <summary>Clicks the toolbar button as the user does in Excel.</summary>
		static void Click(Excel.Application excel, string caption)
		{
			// Execute runs the control's action as a click would; the caption must match exactly,
			// ampersand included.
			excel.CommandBars["SolmeTra"].Controls[caption].Execute();
		}

		static string Cell(Excel.Application excel, string address)
		{
			// Value2 is null for an empty cell, and Convert.ToString turns null into an empty
			// string, which the tests compare against "".
			return Convert.ToString(((Excel.Worksheet)excel.ActiveSheet).get_Range(address, Missing.Value).Value2);
		}

		/// <summary>Exports a query as the Data Navigator does: a SetQueryTable message to the add-in, linked to the source.</summary>
		static Excel.QueryTable Export(Excel.Application excel, DataSourceInfo info, string sql, string queryFile)
		{
			KeyValueTextMessage message = new KeyValueTextMessage();
			message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.SetQueryTable;
			// The connection string gets Excel's kind prefix; for example, OLE DB sources get
			// OLEDB;, as the connection-string test shows.
			message.ConnectionString = ExcelConnectionStringFactory.GetConnectionString(info.Provider, info.ConnectionString);
			message.SQLCommand = sql;
			message.UserQueryFile = queryFile;
			message.ReportDataType = ExcelUtility.ExcelReportDataType.DataSourceLink;
			message.EmbededDataSourceType = ExcelUtility.EmbededDataSourceType.Database;
			message.Parameters = string.Empty;
			// The add-in is reached through COMAddIns by its prog id, and its Object is cast to
			// IMessageHandler.
			object progId = Connect.ADD_IN_NAME;
			((IMessageHandler)excel.COMAddIns.Item(ref progId).Object).HandleMessage(message);
			Excel.QueryTables tables = ((Excel.Worksheet)excel.ActiveSheet).QueryTables;
			// The add-in works on its own thread. This polls every 50 ms for at most 600 rounds
			// (30 seconds) until a query table exists and the handler has finished, then returns
			// the first table.
			for (int wait = 0; wait < 600 && (tables.Count == 0 || HandleMessageFunction.Running); wait++)
				Thread.Sleep(50);
			return tables.Item(1);
		}

		/// <summary>
		/// The toolbar and menu get the same four captions, and the menu sits just left of Window.
		/// Toolbar visibility survives a restart through the registry, both when hidden and when
		/// shown.
		/// </summary>
		[Fact]
		public void LoadingAddsTheToolbarAndMenuAndShutdownKeepsTheToolbarVisibility()
		{
			using (new AddInInstall())
			{
				Excel.Application excel = new Excel.ApplicationClass();
				CommandBar toolbar = excel.CommandBars["SolmeTra"];
				CommandBarControls menuBar = excel.CommandBars.ActiveMenuBar.Controls;
				CommandBarPopup menu = (CommandBarPopup)menuBar["Data&Links"];
				Assert.Equal(Buttons, toolbar.Controls.Cast<CommandBarControl>().Select(c => c.Caption));
				Assert.Equal(Buttons, menu.Controls.Cast<CommandBarControl>().Select(c => c.Caption));
				Assert.Equal(menuBar["&Window"].Index - 1, menu.Index);
				Assert.True(toolbar.Visible);

				// Quit is what makes the add-in store the visibility, so the registry is read only
				// after it.
				toolbar.Visible = false;
				excel.Quit();
				Assert.False(RegistrySettings.GetToolbarVisible());
				excel = new Excel.ApplicationClass();
				Assert.False(excel.CommandBars["SolmeTra"].Visible);
				excel.CommandBars["SolmeTra"].Visible = true;
				excel.Quit();
				Assert.True(RegistrySettings.GetToolbarVisible());
			}
		}

		[Fact]
		public void SelectDistinctPutsTheFirstRowOfEachCategoryIntoTheSheet()
		{
			using (AddInInstall install = new AddInInstall())
			{
				// The report selects ProductName and Category. The steps click Browse, pick the
				// file in the file dialog, then return to the same form to set one cell of its
				// private _dataTable and create the table.
				string report = install.SaveReport(install.Source, install.Source.Info, "products.dsf", "Products.ProductName", "Products.Category");
				Excel.Application excel = new Excel.ApplicationClass();
				excel.Workbooks.Add(Missing.Value);
				using (new Dialogs(
					Dialogs.On<SelectDistinctForm>(form => Dialogs.Click(form, "btnBrowse")),
					Dialogs.Opens(report),
					Dialogs.On<SelectDistinctForm>(form =>
					{
						((DataTable)Dialogs.Field(form, "_dataTable")).Rows[1][1] = true;
						// The second row's second column of the form's private table is the only
						// choice made before creating the table.
						Dialogs.Click(form, "bCreateTable");
					})))
					Click(excel, "Select &Distinct...");

				Assert.Equal("ProductName", Cell(excel, "A1"));
				// Range(2, 7) reads A2 to A8. Six names and an empty A8 mean exactly six rows came
				// back, with Beverages beside the first.
				Assert.Equal(new[] { "Mountain Tea", "Olive Oil", "Rye Crackers", "Smoked Salmon", "Alpine Cheese", "Dark Chocolate", "" },
					Enumerable.Range(2, 7).Select(row => Cell(excel, "A" + row)));
				Assert.Equal("Beverages", Cell(excel, "B2"));
				excel.Quit();
			}
		}

		[Fact]
		public void EditSqlChangesTheQueryOfTheTableUnderTheCellAndRestoresAnInvalidOne()
		{
			using (AddInInstall install = new AddInInstall())
			using (MessageBoxes messages = new MessageBoxes())
			{
				Excel.Application excel = new Excel.ApplicationClass();
				excel.Workbooks.Add(Missing.Value);
				// Export leaves a query table at the active cell, so the later Edit Sql click
				// finds it under the selection.
				Excel.QueryTable table = Export(excel, install.Source.Info, "SELECT CompanyName FROM Customers", "");
				string shown = null;
				// The dialog shows the table's current SQL, captured in shown. The edit adds City,
				// sorted, which fills column B.
				using (new Dialogs(Dialogs.On<CreateExcelReportUsingQuery>(form =>
				{
					shown = form.SQLCommand;
					form.SQLCommand = "SELECT CompanyName, City FROM Customers ORDER BY City";
					Dialogs.Click(form, "bOK");
				})))
					Click(excel, "Edit &Sql Statement...");
				Assert.Equal("SELECT CompanyName FROM Customers", shown);
				Assert.Equal(new[] { "City", "Cork", "Innsbruck" }, new[] { "B1", "B2", "B3" }.Select(cell => Cell(excel, cell)));

				// An unknown column makes the add-in report the edit as invalid in a message box
				// and put the earlier SQL and data back.
				using (new Dialogs(Dialogs.On<CreateExcelReportUsingQuery>(form =>
				{
					form.SQLCommand = "SELECT NoSuchColumn FROM Customers";
					Dialogs.Click(form, "bOK");
				})))
					Click(excel, "Edit &Sql Statement...");
				Assert.Contains("The SQL Query modifications were invalid.  Restoring previous SQL Query.", messages.Text);
				Assert.Equal("SELECT CompanyName, City FROM Customers ORDER BY City", table.CommandText);
				Assert.Equal("Cork", Cell(excel, "B2"));

				((Excel.Worksheet)excel.ActiveSheet).get_Range("E20", Missing.Value).Select();
				Click(excel, "Edit &Sql Statement...");
				Assert.Contains("No Query or Pivot Table in current cell.", messages.Text);
				excel.Quit();
			}
		}

		[Fact]
		public void CrossDatabaseMergePutsTheRowsOfTwoReportsOnTwoSourcesIntoTheSheet()
		{
			using (SampleSource branch = new SampleSource())
			{
				// The second source is a separate SampleSource named Branch, passed to
				// AddInInstall so both sources appear in the data-source file.
				DataSourceInfo branchInfo = branch.NewInfo("Branch");
				using (AddInInstall install = new AddInInstall(branchInfo))
				{
					// Both reports alias their first field as Name, so the merge puts them in one
					// Name column while Category and Country stay apart.
					string products = install.SaveReport(install.Source, install.Source.Info, "products.dsf", "Products.ProductName as Name", "Products.Category");
					string customers = install.SaveReport(branch, branchInfo, "customers.dsf", "Customers.CompanyName as Name", "Customers.Country");
					Excel.Application excel = new Excel.ApplicationClass();
					excel.Workbooks.Add(Missing.Value);
					// Each Browse opens a file dialog, which the following Opens step answers
					// before the next step on the same DatabaseMerge form can run.
					using (new Dialogs(
						Dialogs.On<DatabaseMerge>(form => Dialogs.Click(form, "btnBrowseLeft")),
						Dialogs.Opens(products),
						Dialogs.On<DatabaseMerge>(form => Dialogs.Click(form, "btnBrowseRight")),
						Dialogs.Opens(customers),
						Dialogs.On<DatabaseMerge>(form => Dialogs.Click(form, "bMerge"))))
						Click(excel, "Cross Database &Merge...");

					Assert.Equal(new[] { "Name", "Category", "Country" }, new[] { "A1", "B1", "C1" }.Select(cell => Cell(excel, cell)));
					// Product rows come first with Country blank. Customer rows follow from row 12
					// with Category blank, and the empty A20 shows the last customer row is 19.
					Assert.Equal(new[] { "Mountain Tea", "Beverages", "" }, new[] { "A2", "B2", "C2" }.Select(cell => Cell(excel, cell)));
					Assert.Equal(new[] { "Alpine Outfitters", "", "Austria" }, new[] { "A12", "B12", "C12" }.Select(cell => Cell(excel, cell)));
					Assert.Equal(new[] { "Green Valley Co-op", "" }, new[] { "A19", "A20" }.Select(cell => Cell(excel, cell)));
					excel.Quit();
				}
			}
		}

		[Fact]
		public void LaunchDataLinksStartsTheProgramFromExcelForAnExportedTable()
		{
			using (AddInInstall install = new AddInInstall())
			using (MessageBoxes messages = new MessageBoxes())
			{
				Excel.Application excel = new Excel.ApplicationClass();
				excel.Workbooks.Add(Missing.Value);
				// Passing a query file makes the table carry it, so TableNameBuilder.GetFileName
				// reads it back from the table name.
				Excel.QueryTable table = Export(excel, install.Source.Info, "SELECT CompanyName FROM Customers", install.Source.In("customers.dsf"));
				Assert.Equal(install.Source.In("customers.dsf"), TableNameBuilder.GetFileName(table.Name));

				Click(excel, "Launch Data&Links...");

				// The program was started with the single argument startedfromexcel, as written
				// into the arguments file.
				Assert.Equal("startedfromexcel", File.ReadAllText(install.Source.In("arguments")).Trim());
				Assert.DoesNotContain("Excel Add-In Error", messages.Text);
				KeyValueTextMessage sent = new KeyValueTextMessage();
				// The sent message is read from the captured standard error line starting with
				// "[WM_COPYDATA] "; Substring(14) drops that 14-character prefix before decoding.
				sent.Message = messages.Text.Split('\n').Single(line => line.StartsWith("[WM_COPYDATA] ")).Substring(14);
				Assert.Equal(JalviVio.BIExcelTools.Commands.CommandType.EditReport, sent.CommandType);
				Assert.Equal(install.Source.In("customers.dsf"), sent.UserQueryFile);
				// The cursor is back to default once the launch is done.
				Assert.Equal(Excel.XlMousePointer.xlDefault, excel.Cursor);
				excel.Quit();
			}
		}

		[Fact]
		public void UninstallMessageRemovesTheToolbar()
		{
			using (new AddInInstall())
			{
				Excel.Application excel = new Excel.ApplicationClass();
				KeyValueTextMessage message = new KeyValueTextMessage();
				message.CommandType = JalviVio.BIExcelTools.Commands.CommandType.Uninstall;
				object progId = Connect.ADD_IN_NAME;
				((IMessageHandler)excel.COMAddIns.Item(ref progId).Object).HandleMessage(message);

				// After Uninstall, looking the toolbar up by name throws ArgumentException, while
				// the Data&Links menu is left in the menu bar.
				Assert.Throws<ArgumentException>(() => excel.CommandBars["SolmeTra"]);
				Assert.NotNull(excel.CommandBars.ActiveMenuBar.Controls["Data&Links"]);
				excel.Quit();
			}
		}
	}
}
