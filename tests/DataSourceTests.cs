/*
 * Drives the main window the way a user would, through menus, the toolbar, the tree's context menu
 * and the modal dialogs these open. Each test then checks the tree, the files the program writes
 * next to itself, and a freshly started window that reads those files back. ProgramFolder sets up
 * and restores those files around a test. DialogUser runs a WinForms timer that finds each new
 * modal window and hands it to the next queued step, and it answers message boxes itself. Dialog
 * controls and button handlers are private, so they are reached by field or method name through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Infragistics.Win.UltraWinTree;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;
using Xunit;

namespace JalviVio.Tests
{
	/// <summary>
	/// The program's folder (Application.StartupPath, which under the test host is the host's own
	/// folder) as at a first start with one "Sample" Access source on a private copy of the sample
	/// database. The program's files there are put back afterwards.
	/// </summary>
	internal sealed class ProgramFolder : IDisposable
	{
		/// <summary>
		/// These are the only program files a test can change. Both are moved aside at the start
		/// and put back when the test ends.
		/// </summary>
		static readonly string[] Files = { "DatasourcesInfo.xml", "UserPreferences.xml" };
		/// <summary>
		/// Holds the original bytes of each file that existed. A name with no entry here had no
		/// file, so Dispose deletes whatever the test wrote under that name.
		/// </summary>
		readonly Dictionary<string, byte[]> _saved = new Dictionary<string, byte[]>();
		/// <summary>
		/// Each ProgramFolder gets its own copy of the database, so changes made by one test are
		/// not seen by another.
		/// </summary>
		public readonly string Database = SampleDatabase.CopyToTemp();

		public ProgramFolder()
		{
			// Existing files are moved aside so that the program starts with no preferences and
			// only the source written below.
			foreach (string name in Files)
				if (File.Exists(In(name)))
				{
					_saved[name] = File.ReadAllBytes(In(name));
					File.Delete(In(name));
				}
			XmlDocument sources = new XmlDocument();
			// Writes a single "Sample" source with a typed connection string
			// (ConfigurationType.String) and the last flag false.
			new DataSourceInfoXml().SaveDataSourceInfoToXml(sources, new DataSourceInfo("Sample", DataSourceProvider.Access, SampleDatabase.ConnectionString(Database), ConfigurationType.String, false));
			sources.Save(In("DatasourcesInfo.xml"));
		}

		public static string In(string name) { return Path.Combine(Application.StartupPath, name); }

		public void Dispose()
		{
			// Puts back the bytes saved by the constructor. A file that did not exist before is
			// deleted instead, including a file the program created during the test.
			foreach (string name in Files)
				if (_saved.ContainsKey(name))
					File.WriteAllBytes(In(name), _saved[name]);
				else
					File.Delete(In(name));
		}
	}

	/// <summary>
	/// Plays the user at the modal windows the program opens: each new window is handed to the next
	/// step; message boxes are read and answered with Yes or OK.
	/// </summary>
	internal sealed class DialogUser : IDisposable
	{
		/// <summary>
		/// Steps are taken in the order in which windows first appear, not matched to any
		/// particular window type.
		/// </summary>
		readonly Queue<Action<Form>> _steps;
		/// <summary>
		/// Each window is handled once, even though it stays open across many ticks.
		/// </summary>
		readonly HashSet<Form> _seen = new HashSet<Form>();
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread from within whatever message loop is
		/// running, so it also ticks inside each modal ShowDialog.
		/// </summary>
		readonly Timer _timer = new Timer { Interval = 50 };
		/// <summary>
		/// The text of every message box, in the order the boxes appeared.
		/// </summary>
		public readonly List<string> Messages = new List<string>();
		/// <summary>The answer to a Yes/No/Cancel question, such as the save prompt.</summary>
		public DialogResult YesNoCancel = DialogResult.OK;
		/// <summary>
		/// Fires once, 60 seconds after construction, on a thread-pool thread, which is why it
		/// closes modal forms through BeginInvoke.
		/// </summary>
		readonly System.Threading.Timer _watchdog;
		/// <summary>
		/// Only the first failure is kept. Later failures are ignored.
		/// </summary>
		Exception _failure;

		public DialogUser(params Action<Form>[] steps)
		{
			_steps = new Queue<Action<Form>>(steps);
			_timer.Tick += delegate { Poll(); };
			_timer.Start();
			// A window no step closes fails the test instead of hanging it.
			_watchdog = new System.Threading.Timer(_ =>
			{
				_failure = _failure ?? new TimeoutException("a window was left open");
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
					form.BeginInvoke(new Action(form.Close));
			}, null, 60000, System.Threading.Timeout.Infinite);
		}

		/// <summary>
		/// Each answer is posted, so the timer (which does not tick inside its own handler) goes on
		/// ticking in the modal loops that a step opens.
		/// </summary>
		void Poll()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				// Skips forms owned by another thread, hidden or non-modal forms, and any form
				// already handled. HashSet.Add returns false for a form it already holds.
				if (form.InvokeRequired || !form.Visible || !form.Modal || !_seen.Add(form))
					continue;
				Form window = form;
				// A form with a private instance field named msgbox_text is treated as a message
				// box: its text is recorded and its buttons decide the answer.
				FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
				if (text != null)
				{
					Messages.Add((string)text.GetValue(form));
					MessageBoxButtons buttons = (MessageBoxButtons)form.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
					// YesNo is answered Yes, and YesNoCancel gets the YesNoCancel field. Every
					// other set of buttons gets OK, so the delete confirmation in the edit test is
					// answered Yes.
					form.BeginInvoke(new Action(() => window.DialogResult = buttons == MessageBoxButtons.YesNo ? DialogResult.Yes : buttons == MessageBoxButtons.YesNoCancel ? YesNoCancel : DialogResult.OK));
					continue;
				}
				// Once the steps run out, any further window gets a step that throws, so the
				// window is cancelled and the test fails with the window's type name.
				Action<Form> step = _steps.Count == 0 ? (f => { throw new InvalidOperationException("Unexpected window " + f.GetType().Name); }) : _steps.Dequeue();
				form.BeginInvoke(new Action(() =>
				{
					try
					{
						// The step runs later on the UI thread, after this tick returns, so
						// windows the step opens are picked up by later ticks.
						step(window);
					}
					catch (Exception e)
					{
						_failure = _failure ?? e;
						// Cancelling closes the window, so the program's ShowDialog returns and
						// the test can continue.
						window.DialogResult = DialogResult.Cancel;
					}
				}));
			}
		}

		/// <summary>Stops; fails when a step failed or was never reached.</summary>
		public void Dispose()
		{
			_timer.Dispose();
			_watchdog.Dispose();
			// A failed step is reported before any check on unused steps, so its exception is the
			// one the test shows.
			if (_failure != null)
				throw new Exception("A step failed", _failure);
			// Every queued step must have been reached.
			Assert.Empty(_steps);
		}

		public static T Get<T>(object form, string field)
		{
			// Reads a private instance field by name. An unknown name throws, because GetField
			// returns null.
			return (T)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		/// <summary>Runs the handler a button of the form calls.</summary>
		public static void Click(object form, string handler)
		{
			// The handler gets a null sender and EventArgs.Empty, as if its button had been
			// clicked.
			form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
		}
	}

	/// <summary>
	/// Tests in one xUnit collection do not run in parallel, which matters because they all share
	/// the program's folder and its files.
	/// </summary>
	[Collection("Program folder")]
	public class DataSourceTests
	{
		public DataSourceTests()
		{
			// Read before the add-in's tests load System.Web, which empties AppSettings under the test host.
			Assert.NotNull(ConfigurationManager.Instance.MenuFile);
		}

		/// <summary>
		/// Each call builds a new main window. A second call acts as a restart: it reads the files
		/// saved by the first.
		/// </summary>
		static DataNavigatorUserInterface Start()
		{
			return new DataNavigatorUserInterface(null, new string[0]);
		}

		static void Menu(DataNavigatorUserInterface ui, string menu, string item)
		{
			// Menu and item text must match exactly, & included. Single throws when there is not
			// exactly one match.
			ui.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu).MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
		}

		static UltraTreeNode Node(DataNavigatorUserInterface ui, string name)
		{
			// Searches only the second level of the tree, the children of each top node, and
			// returns the first node with that text or null.
			return ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().SelectMany(p => p.Nodes.Cast<UltraTreeNode>()).FirstOrDefault(n => n.Text == name);
		}

		/// <summary>Fills the first tab and goes to the last one with the chosen kind of string.</summary>
		static void Properties(Form wizard, string name, string provider, bool dataLink)
		{
			DialogUser.Get<TextBox>(wizard, "tbDataSourceName").Text = name;
			DialogUser.Get<ComboBox>(wizard, "cbDataSourceProvider").SelectedItem = provider;
			DialogUser.Click(wizard, "bNext_Click");
			// Chooses between the data-link wizard and a typed string before moving on to the last
			// tab.
			DialogUser.Get<RadioButton>(wizard, dataLink ? "rbUseDataLinkWizard" : "rbUserConnectionString").Checked = true;
			DialogUser.Click(wizard, "bNext_Click");
		}

		static void DataLink(Form dialog, string file)
		{
			DialogUser.Get<TextBox>(dialog, "_dataSource").Text = file;
			// Sets the file path on the data-link dialog and presses its OK button, found by its
			// caption.
			dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
		}

		[Fact]
		public void NewAccessSourcesThroughDataLinkAndTypedString()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				// A second copy of the database, so the new sources point to a file other than
				// Sample's.
				string other = SampleDatabase.CopyToTemp();
				DataNavigatorUserInterface ui = Start();
				DialogUser user;
				// The wizard's launch button opens the data-link dialog, which is handled by the
				// second step. The test-connection message box is answered without a step.
				using (user = new DialogUser(
					wizard =>
					{
						Properties(wizard, "Linked", "Access", true);
						DialogUser.Click(wizard, "bLaunchDataLinkWizard_Click");
						DialogUser.Click(wizard, "bTestConnection_Click");
						DialogUser.Click(wizard, "bFinish_Click");
					},
					dialog => DataLink(dialog, other)))
					Menu(ui, "&DataSources", "&New DataSource...");
				Assert.Equal(new[] { "Connection executed successfully." }, user.Messages);

				// The first item of the tree's context menu opens the same new-source wizard. The
				// apostrophe in the name checks that it is saved and read back correctly.
				using (user = new DialogUser(
					wizard =>
					{
						Properties(wizard, "O'Brien Typed", "Access", false);
						TextBox typed = DialogUser.Get<TextBox>(wizard, "tbConnectionString");
						// This path does not exist, so the first connection test gives the
						// "Connection Failed!" message. The valid path is set only afterwards.
						typed.Text = SampleDatabase.ConnectionString(other + ".missing");
						DialogUser.Click(wizard, "bTestConnection_Click");
						typed.Text = SampleDatabase.ConnectionString(other);
						DialogUser.Click(wizard, "bEditSqlDelimiters2_Click");
						DialogUser.Click(wizard, "bFinish_Click");
					},
					delimiters =>
					{
						// Two double quotes typed as the start delimiter end up as a single double
						// quote for both the start and the end delimiter.
						DialogUser.Get<ComboBox>(delimiters, "cbStartDelimiter").Text = "\"\"";
						DialogUser.Click(delimiters, "bOk_Click");
					}))
					ui.DataSourcesTreeView.ContextMenu.MenuItems[0].PerformClick();
				Assert.StartsWith("Connection Failed!", user.Messages.Single());

				Assert.NotNull(Node(ui, "Linked"));
				string saved = File.ReadAllText(ProgramFolder.In("DatasourcesInfo.xml"));
				Assert.Contains("name=\"O'Brien Typed\"", saved);
				// The other copy's path must not appear as plain text in the saved file.
				Assert.DoesNotContain(other, saved);

				DataNavigatorUserInterface restarted = Start();
				DataSourceInfo linked = ((DataSourceNode)Node(restarted, "Linked").Tag).NodeDataSourceInfo;
				DataSourceInfo typedInfo = ((DataSourceNode)Node(restarted, "O'Brien Typed").Tag).NodeDataSourceInfo;
				Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + other, linked.StoredConnectionString);
				Assert.Equal(ConfigurationType.DataLink, linked.ConfigType);
				Assert.Equal(ConfigurationType.String, typedInfo.ConfigType);
				Assert.Equal("\"", typedInfo.SqlDelimiters.StartDelimiter);
				Assert.Equal("\"", typedInfo.SqlDelimiters.EndDelimiter);
				// The data-link source keeps "[" as its start delimiter, because its delimiters
				// were never edited.
				Assert.Equal("[", linked.SqlDelimiters.StartDelimiter);
			}
		}

		[Fact]
		public void EmptyOrDuplicateNameIsRefused()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				DialogUser user;
				using (user = new DialogUser(wizard =>
				{
					// Next is pressed with the name still empty, which gives the first message.
					// "sample" then differs from the existing "Sample" only in case and is still
					// refused as a duplicate.
					DialogUser.Get<ComboBox>(wizard, "cbDataSourceProvider").SelectedItem = "Access";
					DialogUser.Click(wizard, "bNext_Click");
					DialogUser.Get<TextBox>(wizard, "tbDataSourceName").Text = "sample";
					DialogUser.Click(wizard, "bNext_Click");
					// After both refusals the wizard is still on the first tab.
					Assert.Equal(0, DialogUser.Get<Infragistics.Win.UltraWinTabControl.UltraTabControl>(wizard, "utcDataSourceInfo").ActiveTab.Index);
					DialogUser.Click(wizard, "bCancel_Click");
				}))
				{
					ToolBar bar = DialogUser.Get<ToolBar>(ui, "tbMain");
					ToolBarButton button = bar.Buttons[(int)DataNavigatorUserInterface.ToolbarIndex.NewDataSource];
					// Calls the toolbar's click handler with the NewDataSource button, since the
					// toolbar has no PerformClick.
					ui.GetType().GetMethod("tbMain_ButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, new object[] { bar, new ToolBarButtonClickEventArgs(button) });
				}
				Assert.Equal(new[] { "Please enter a DataSource Name.", "The DataSource name entered is a duplicate of an existing DataSource name.  Please enter a unique DataSource name." }, user.Messages);
				// Only the original Sample source is left in the tree.
				Assert.Single(ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().SelectMany(p => p.Nodes.Cast<UltraTreeNode>()));
			}
		}

		[Fact]
		public void EditRenamesAndRepointsThenDeleteRemovesTheLastSourceAndItsFile()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				string other = SampleDatabase.CopyToTemp();
				DataNavigatorUserInterface ui = Start();
				// Selecting the node makes it the current source that the Edit command works on.
				Node(ui, "Sample").Selected = true;
				Assert.Equal("Sample", ui.DataSourceInfo.Name);
				// The edit wizard is filled in directly. No Next is needed to reach the name and
				// connection-string boxes.
				using (new DialogUser(wizard =>
				{
					DialogUser.Get<TextBox>(wizard, "tbDataSourceName").Text = "Renamed";
					DialogUser.Get<TextBox>(wizard, "tbConnectionString").Text = SampleDatabase.ConnectionString(other);
					DialogUser.Click(wizard, "bFinish_Click");
				}))
					Menu(ui, "&DataSources", "&Edit DataSource...");
				Assert.Null(Node(ui, "Sample"));
				// A new window reads the saved file, which confirms that the new connection string
				// was stored.
				DataSourceInfo renamed = ((DataSourceNode)Node(Start(), "Renamed").Tag).NodeDataSourceInfo;
				Assert.Equal(SampleDatabase.ConnectionString(other), renamed.StoredConnectionString);

				Node(ui, "Renamed").Selected = true;
				DialogUser user;
				// No steps: the only window expected is the confirmation box, which is answered
				// Yes.
				using (user = new DialogUser())
					Menu(ui, "&DataSources", "&Delete DataSource");
				Assert.Equal("Are you sure you want to delete the DataSource 'Renamed'?", user.Messages.Single());
				Assert.Null(Node(ui, "Renamed"));
				// Deleting the last source removes the sources file as well.
				Assert.False(File.Exists(ProgramFolder.In("DatasourcesInfo.xml")));
			}
		}

		[Fact]
		public void OptionsAreSavedAndApplied()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				try
				{
					DataNavigatorUserInterface ui = Start();
					DialogUser user;
					using (user = new DialogUser(dialog =>
					{
						DialogUser.Get<NumericUpDown>(dialog, "nudConnetionTimeOut").Value = 17;
						DialogUser.Get<CheckBox>(dialog, "chkLimitQuerySize").Checked = true;
						NumericUpDown rowLimit = DialogUser.Get<NumericUpDown>(dialog, "nudNoOfQueries");
						// Clearing the NumericUpDown's inner text box leaves the row limit empty,
						// so the first OK shows "Invalid row limit." and the dialog stays open.
						rowLimit.Controls.OfType<TextBox>().Single().Text = "";
						DialogUser.Click(dialog, "btnOk_Click");
						rowLimit.Text = "100";
						foreach (string box in new[] { "chkShowSchemaErrors", "chkUseColumnDescriptions", "chkHoldConnectionsOpen", "chkUseANSI89", "chkImportRelatedTables" })
							DialogUser.Get<CheckBox>(dialog, box).Checked = true;
						DialogUser.Click(dialog, "btnOk_Click");
					}))
						Menu(ui, "&Tools", "&Options...");
					Assert.StartsWith("Invalid row limit.", user.Messages.Single());
					Assert.True(File.Exists(ProgramFolder.In("UserPreferences.xml")));

					DataNavigatorUserInterface restarted = Start();
					UserPreferences preferences = restarted.UserPreferences;
					Assert.Equal(17, preferences.ConnectionTimeOut);
					Assert.Equal(100, preferences.MaxNumberOfRows);
					Assert.True(preferences.ShowSchemaErrors && preferences.UseColumnDescriptions && preferences.HoldConnectionsOpen && preferences.UseANSI89 && preferences.ImportRelatedTables);
					// HoldConnectionsOpen is reflected in the static
					// AdoUtility.PreserveConnection, which the finally block resets so other tests
					// are not affected.
					Assert.True(AdoUtility.PreserveConnection);

					Node(restarted, "Sample").Selected = true;
					Assert.Equal(17, restarted.DataSourceInfo.TimeOut);
					foreach (string field in new[] { "Customers.CompanyName", "Orders.OrderDate" })
						AddField(restarted, field);
					// The row limit of 100 becomes "Top 100". The join comes from the declarative
					// relation between Customers and Orders, with names in the "[" "]" delimiters.
					string sql = restarted.BuildSqlStatement(false, false, false);
					Assert.StartsWith("SELECT Top 100 ", sql);
					Assert.Contains("FROM [Customers], [Orders] \nWHERE [Customers].[CustomerID] = [Orders].[CustomerID]", sql.Replace("\r", ""));
				}
				finally
				{
					AdoUtility.PreserveConnection = false;
				}
			}
		}

		/// <summary>
		/// For a "Table.Field" name, loads that table's details, adds the field to the selection,
		/// then updates the relationships so the join can be built.
		/// </summary>
		static void AddField(DataNavigatorUserInterface ui, string tableField)
		{
			string[] parts = tableField.Split('.');
			foreach (JalviVio.BEL.DataBaseModel.SchemaInfo schema in ui.DataSourceInfo.Database.Schemas)
				foreach (JalviVio.BEL.DataBaseModel.TableInfo table in schema.Tables)
					if (table.TableName.Name == parts[0])
					{
						ui.Schema.GetTableInfo(table);
						ui.ReportDataSet.SelectionDataTable.AddRow(table.Fields.Find(parts[1]));
						ui.ReportDataSet.RelationshipDataTable.Update(ui.ReportDataSet.SelectionDataTable, ui.DataSourceInfo.DeclarativeRelations);
					}
		}

		[Fact]
		public void OdbcProvidersUseTheOdbcWizardWhichBuildsOnTheExistingString()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				using (new DialogUser(
					wizard =>
					{
						// A Generic provider uses CustomDataLinkWizard instead of the data-link
						// dialog used for Access.
						Properties(wizard, "Odbc", "Generic", true);
						DialogUser.Click(wizard, "bLaunchDataLinkWizard_Click");
						Assert.Equal("DSN=Sales;UID=sa;", DialogUser.Get<TextBox>(wizard, "tbDataLinkConnectionString").Text);
						// The second launch starts from the existing string: the DSN is kept, and
						// Database is added after it, ahead of UID.
						DialogUser.Click(wizard, "bLaunchDataLinkWizard_Click");
						Assert.Equal("DSN=Sales;Database=Orders;UID=sa;", DialogUser.Get<TextBox>(wizard, "tbDataLinkConnectionString").Text);
						DialogUser.Click(wizard, "bCancel_Click");
					},
					odbc =>
					{
						Assert.IsType<CustomDataLinkWizard>(odbc);
						DialogUser.Get<TextBox>(odbc, "tbDsn").Text = "Sales";
						DialogUser.Get<TextBox>(odbc, "tbUserName").Text = "sa";
						DialogUser.Click(odbc, "bOK_Click");
					},
					odbc =>
					{
						Assert.Equal("Sales", DialogUser.Get<TextBox>(odbc, "tbDsn").Text);
						DialogUser.Get<TextBox>(odbc, "tbDatabase").Text = "Orders";
						DialogUser.Click(odbc, "bOK_Click");
					}))
					Menu(ui, "&DataSources", "&New DataSource...");
			}
		}
	}
}
