/*
 * Drives the program's start-up paths through their real forms. Start builds the main window, and
 * Menu, Child and Sample reach menu items and tree nodes by their visible text. Any modal dialog
 * is answered by a DialogUser, whose Messages record the texts shown. Main-window tests run inside
 * a ProgramFolder using-block and licence tests inside a LicenceStore; both restore what they
 * changed on Dispose. ShippedFiles copies files from the test output folder into the program
 * folder for one test and removes only those it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface.Forms;
using Microsoft.Win32;
using Xunit;

namespace JalviVio.Tests
{
	/// <summary>
	/// The main window as a user meets it when started from Excel (quick start, the data-source and
	/// schema trees, the Help menu), and LoadDataSources on a missing and an existing source file.
	/// </summary>
	[Collection("Program folder")]
	public class DataNavigatorStartTests
	{
		/// <summary>
		/// Builds the main window without showing it, passing null and the given arguments straight
		/// to its constructor; tests that need activation call Show themselves.
		/// </summary>
		static DataNavigatorUserInterface Start(params string[] args)
		{
			return new DataNavigatorUserInterface(null, args);
		}

		/// <summary>
		/// Single throws if the top-level menu or its item is missing or duplicated, so a renamed
		/// caption fails the test here. Captions must include the ampersand mnemonic exactly as
		/// shown, for example "&amp;File" and "E&amp;xit".
		/// </summary>
		static void Menu(Form ui, string menu, string item)
		{
			ui.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu).MenuItems.Cast<MenuItem>().Single(m => m.Text == item).PerformClick();
		}

		/// <summary>
		/// Finds the direct child with exactly this text; Single fails on none or several, so it
		/// also checks that the name is unique among siblings.
		/// </summary>
		static UltraTreeNode Child(UltraTreeNode node, string text)
		{
			return node.Nodes.Cast<UltraTreeNode>().Single(n => n.Text == text);
		}

		/// <summary>
		/// The Sample source is looked up only under the root node captioned "Access".
		/// </summary>
		static UltraTreeNode Sample(DataNavigatorUserInterface ui)
		{
			return Child(ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().Single(n => n.Text == "Access"), "Sample");
		}

		[Fact]
		public void StartFromExcelShowsQuickStartOnFirstActivationAndFileExitCloses()
		{
			using (new ProgramFolder())
			{
				// The "startedfromexcel" argument is what this test relies on to make the first
				// activation open the quick-start guide.
				DataNavigatorUserInterface ui = Start("startedfromexcel");
				ui.Show();
				// A bare X server activates no window; this plays the window manager's activation.
				typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ui, new object[] { EventArgs.Empty });
				// Single fails if activation opened no guide or more than one.
				QuickStart guide = Application.OpenForms.OfType<QuickStart>().Single();
				Assert.True(guide.Visible && guide.ShowOnStartup);
				Menu(ui, "&File", "E&xit");
				// Exit must dispose the window, not only hide it.
				Assert.True(ui.IsDisposed);
				// The guide is a separate open form that outlives the main window, so it is closed
				// here to keep it out of later tests' Application.OpenForms.
				guide.Close();
			}
		}

		[Fact]
		public void SampleSourceFillsTheSchemaTreeWhoseTablesExpandAndRefresh()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				// Of the eight provider nodes only Access is enabled; Where and Select keep the
				// tree's order.
				Assert.Equal(new[] { "Access" }, ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().Where(n => n.Enabled).Select(n => n.Text));
				Assert.Equal(8, ui.DataSourcesTreeView.Nodes.Count);
				// Selecting the Sample node is what loads its schema into SchemaTreeView.
				Sample(ui).Selected = true;

				UltraTree schema = ui.SchemaTreeView.TreeView;
				// The schema root's first child is Tables and its second is Views; later lookups
				// rely on Nodes[0].Nodes[0] being Tables.
				Assert.Equal(new[] { "Tables", "Views" }, schema.Nodes[0].Nodes.Cast<UltraTreeNode>().Select(n => n.Text));
				UltraTreeNode details = Child(schema.Nodes[0].Nodes[0], "OrderDetails");
				// Expanding a table fills its children: a "Related Tables" group first, then its
				// columns, such as Quantity.
				details.Expanded = true;
				// Sorted before comparing, so the test does not depend on the order in which
				// related tables are listed.
				Assert.Equal(new[] { "Orders", "Products" }, details.Nodes[0].Nodes.Cast<UltraTreeNode>().Select(n => n.Text).OrderBy(t => t));
				Assert.Equal("Related Tables", details.Nodes[0].Text);
				Assert.Contains(details.Nodes.Cast<UltraTreeNode>(), n => n.Text == "Quantity");

				DialogUser user;
				// Disposing the DialogUser ends dialog answering, but its Messages stay readable
				// afterwards through user.
				using (user = new DialogUser())
					Menu(ui, "&View", "&Refresh Schema");
				Assert.StartsWith("Refreshing the database schema view", user.Messages.Single());
				// A fresh lookup, because the refresh may rebuild the nodes; the expanded state of
				// OrderDetails must survive it.
				Assert.True(Child(schema.Nodes[0].Nodes[0], "OrderDetails").Expanded);

				// A refresh that cannot reach the source keeps the tree, and a later one works.
				File.Move(program.Database, program.Database + ".away");
				using (user = new DialogUser())
					Menu(ui, "&View", "&Refresh Schema");
				// Index 1: the missing-file error is the second dialog text shown during this
				// refresh.
				Assert.StartsWith("Could not find file", user.Messages[1]);
				Assert.True(Child(schema.Nodes[0].Nodes[0], "OrderDetails").Expanded);
				File.Move(program.Database + ".away", program.Database);
				using (new DialogUser())
					Menu(ui, "&View", "&Refresh Schema");
				// The third refresh, with the file back, still keeps the expansion.
				Assert.True(Child(schema.Nodes[0].Nodes[0], "OrderDetails").Expanded);
			}
		}

		[Fact]
		public void MissingSourceFileShowsTheErrorAndTheTreeStaysUsable()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				// Deleted before Start, so the sources list still names Sample but its file is
				// gone.
				File.Delete(program.Database);
				DataNavigatorUserInterface ui = Start();
				DialogUser user;
				using (user = new DialogUser())
					Sample(ui).Selected = true;
				Assert.StartsWith("Could not find file", user.Messages.Single());
				// A failed load leaves the schema tree empty rather than half filled.
				Assert.Equal(0, ui.SchemaTreeView.TreeView.Nodes.Count);

				// The file is back: clicking the source again retries, as the tree's mouse handler does.
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Samples", "BIIDataSet.mdb"), program.Database);
				// Unchecking first makes the following check a real state change, so the handler
				// runs again and reloads.
				Sample(ui).CheckedState = CheckState.Unchecked;
				Sample(ui).CheckedState = CheckState.Checked;
				// The root of the reloaded schema tree carries the source's name.
				Assert.Equal("Sample", ui.SchemaTreeView.TreeView.Nodes[0].Text);
			}
		}

		[Fact]
		public void HelpMenuOpensContentsAboutAndQuickStart()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				// Collects each dialog's caption in the order the dialogs open.
				List<string> opened = new List<string>();
				// The handler records the caption and closes the form, so the modal menu call can
				// return.
				using (new DialogUser(help => { opened.Add(help.Text); help.Close(); }))
					Menu(ui, "&Help", "&Contents");
				using (new DialogUser(about => { opened.Add(about.Text); about.Close(); }))
					Menu(ui, "&Help", "&About...");
				// No DialogUser here: the guide is checked afterwards as an open, visible form.
				Menu(ui, "&Help", "&Quick Start Guide");
				Assert.Equal(new[] { "Help Contents", "About SolmeTra" }, opened);
				Assert.True(Application.OpenForms.OfType<QuickStart>().Single().Visible);
				ui.Close();
			}
		}

		[Fact]
		public void FirstStartWritesTheSampleSourceOnTheShippedDatabase()
		{
			// ShippedFiles puts the sample database into the program folder only if it is absent,
			// so the connection string written below points at a file that exists.
			using (new ProgramFolder())
			using (new ShippedFiles(Path.Combine("Samples", "BIIDataSet.mdb")))
			{
				// With no sources file present, starting the window writes a fresh one.
				File.Delete(ProgramFolder.In("DatasourcesInfo.xml"));
				DataNavigatorUserInterface ui = Start();
				// Reads the written file back, asking for the "Access" entries; Single asserts
				// that exactly one was written.
				DataSourceInfo sample = new DataSourcesCollection(ProgramFolder.In("DatasourcesInfo.xml"), "Access", -1).Cast<DataSourceInfo>().Single();
				Assert.Equal("Sample", sample.Name);
				// The expected path is built from Application.StartupPath with backslashes, in the
				// form the stored string holds it.
				Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Application.StartupPath + @"\Samples\BIIDataSet.mdb;Persist Security Info=False;", sample.StoredConnectionString);
				DialogUser user;
				using (user = new DialogUser())
					Sample(ui).Selected = true;
				Assert.Empty(user.Messages);
				// Two children under the schema root: Tables and Views.
				Assert.Equal(2, ui.SchemaTreeView.TreeView.Nodes[0].Nodes.Count);
			}
		}

		[Fact]
		public void ExistingSourcesFileIsListedAsItIs()
		{
			using (new ProgramFolder())
			{
				// Read before Start so the test can show that the window leaves an existing
				// sources file's text unchanged.
				string written = File.ReadAllText(ProgramFolder.In("DatasourcesInfo.xml"));
				DataNavigatorUserInterface ui = Start();
				// Exactly one source across all provider nodes.
				Assert.Single(ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().SelectMany(p => p.Nodes.Cast<UltraTreeNode>()));
				Assert.NotNull(Sample(ui));
				Assert.Equal(written, File.ReadAllText(ProgramFolder.In("DatasourcesInfo.xml")));
			}
		}
	}

	/// <summary>
	/// Files shipped beside the program, put into the program's folder (the test host's) for one
	/// test; those that were not there are removed again, with a folder left empty.
	/// </summary>
	internal sealed class ShippedFiles : IDisposable
	{
		/// <summary>
		/// Holds only the names that were missing when the object was built; Dispose deletes just
		/// these, so files already present are never removed.
		/// </summary>
		readonly string[] _added;

		public ShippedFiles(params string[] names)
		{
			_added = names.Where(n => !File.Exists(ProgramFolder.In(n))).ToArray();
			foreach (string name in _added)
			{
				// Creates the subfolder for names such as Samples\BIIDataSet.mdb; this does
				// nothing when the folder exists.
				Directory.CreateDirectory(Path.GetDirectoryName(ProgramFolder.In(name)));
				// The source is the same relative name under the test output folder. File.Copy
				// without overwrite needs the target to be absent, which the filter above checks.
				File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), ProgramFolder.In(name));
			}
		}

		public void Dispose()
		{
			foreach (string name in _added)
			{
				File.Delete(ProgramFolder.In(name));
				// The folder is removed only when this delete left it empty. A Samples folder
				// holding nothing else disappears with its last file, while one holding other
				// files stays.
				if (!Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(ProgramFolder.In(name))).Any())
					Directory.Delete(Path.GetDirectoryName(ProgramFolder.In(name)));
			}
		}
	}

	/// <summary>
	/// DisableParallelization keeps this collection from running beside any other, because its
	/// tests change machine-wide registry values.
	/// </summary>
	[CollectionDefinition("Licence store", DisableParallelization = true)]
	public class LicenceStoreCollection { }

	/// <summary>
	/// The trial and serial decision the program's Main rests on. These tests empty the licence
	/// keys of the machine for a while, so they run alone.
	/// </summary>
	[Collection("Licence store")]
	public class LicenceStartTests
	{
		[Fact]
		public void PlainStartShowsTheTrialWhoseRegistrationRefusesAWrongSerial()
		{
			using (new LicenceStore())
			using (new ShippedFiles("EULA.rtf"))
			using (TrialNotification trial = new TrialNotification(new string[0]))
			{
				trial.Show();
				// An emptied store means a fresh trial with 30 days left.
				Assert.StartsWith("You have 30 day(s) left", DialogUser.Get<Label>(trial, "lblMessage").Text);
				DialogUser user;
				// The registration form is answered inside this handler: agree, enter a serial,
				// activate, then exit.
				using (user = new DialogUser(registration =>
				{
					Assert.Contains("License Agreement", DialogUser.Get<RichTextBox>(registration, "txtAgreement").Text);
					DialogUser.Get<CheckBox>(registration, "chkIAgree").Checked = true;
					// Each of the four boxes gets "0001", which validation has to refuse.
					foreach (string box in new[] { "serialNum1", "serialNum2", "serialNum3", "serialNum4" })
						DialogUser.Get<TextBox>(registration, box).Text = "0001";
					// DialogUser.Click invokes the named handler directly. Exit is clicked after
					// Activate so the modal form closes whatever activation did.
					DialogUser.Click(registration, "btnActivate_Click");
					DialogUser.Click(registration, "btnExit_Click");
				}))
					DialogUser.Click(trial, "btnActivate_Click");
				// The only message shown is the refusal.
				Assert.Equal(new[] { "The serial number entered is not valid." }, user.Messages);
				// Nothing was stored that validates as a serial.
				Assert.False(SerialNumber.Validate());
				// A refused serial must not go on to open the main window.
				Assert.Empty(Application.OpenForms.OfType<DataNavigatorUserInterface>());
			}
		}

		[Fact]
		public void SerialCheckRefusesAMissingOrWrongSerial()
		{
			using (new LicenceStore())
			{
				Assert.False(SerialNumber.Validate());
				// Even with four numbers given, the check is false against an emptied store.
				Assert.False(SerialNumber.Validate(1, 5, 7, 11));
			}
		}

		[Fact]
		public void TrialStartsWithThirtyDaysAndAnUnreadableRecordLeavesNone()
		{
			using (LicenceStore store = new LicenceStore())
			{
				// Asked twice: reading the count must not use up a day or change the record.
				Assert.Equal(30, License.GetDaysLeftInTrial());
				Assert.Equal(30, License.GetDaysLeftInTrial());
				// Overwrites the default value of DSS with text that is not a trial record.
				store.Software.CreateSubKey("DSS").SetValue(null, "not a trial record");
				// An unreadable record counts as no days left.
				Assert.Equal(0, License.GetDaysLeftInTrial());
			}
		}

		/// <summary>
		/// A machine without a trial record or serial for one test; what was there is put back.
		/// </summary>
		sealed class LicenceStore : IDisposable
		{
			/// <summary>
			/// Opened writable under HKLM, so these tests need rights to change machine-wide keys;
			/// the key is closed in Dispose.
			/// </summary>
			public readonly RegistryKey Software = Registry.LocalMachine.CreateSubKey("SOFTWARE");
			/// <summary>
			/// Default value of SOFTWARE\DSS before the test, or null when the key was absent.
			/// </summary>
			readonly object _trial;
			/// <summary>
			/// Each of S1–S4 from SOFTWARE\JalviVio, holding null where the value was missing.
			/// </summary>
			readonly Dictionary<string, object> _serial = new Dictionary<string, object>();

			public LicenceStore()
			{
				using (RegistryKey dss = Software.OpenSubKey("DSS"))
					_trial = dss == null ? null : dss.GetValue(null);
				// Passing false means no exception is thrown when DSS does not exist.
				Software.DeleteSubKeyTree("DSS", false);
				// Opened writable; the serial values are recorded and deleted only when the key
				// exists.
				using (RegistryKey key = Software.OpenSubKey("JalviVio", true))
					if (key != null)
						foreach (string name in new[] { "S1", "S2", "S3", "S4" })
						{
							_serial[name] = key.GetValue(name);
							key.DeleteValue(name, false);
						}
			}

			public void Dispose()
			{
				// Removes whatever the test wrote to DSS before restoring the saved value.
				Software.DeleteSubKeyTree("DSS", false);
				if (_trial != null)
					Software.CreateSubKey("DSS").SetValue(null, _trial);
				// Only non-null saved values are written back. If the key was absent at start,
				// _serial stays empty and the loop writes nothing.
				using (RegistryKey key = Software.OpenSubKey("JalviVio", true))
					foreach (KeyValuePair<string, object> value in _serial.Where(v => v.Value != null))
						key.SetValue(value.Key, value.Value);
				Software.Close();
			}
		}
	}
}
