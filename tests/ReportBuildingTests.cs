/*
 * Drives report building on the Sample source through the main window's own controls. Start opens
 * a window with Sample selected, and Pick and Add reach schema nodes and the tree's context menu.
 * Drop, Context and Raise call the controls' protected event methods by reflection, so the
 * handlers run as they would for mouse and drag input. Dialog answers are Action<Form> delegates
 * given to DialogUser in the order the dialogs open; FileChosen and Values fill the file and
 * value-pick dialogs. Assertions read the ReportDataSet tables, the grids, BuildSqlStatement and
 * files written next to program.Database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using JalviVio.BEL;
using JalviVio.DataNavigatorInterface;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;
using JalviVio.ReportEngine;
using JalviVio.ReportEngine.LegacyReportReader;
using Xunit;

namespace JalviVio.Tests
{
	/// <summary>
	/// Building a report in the Data Navigator on the Sample source: the selection, criteria and
	/// relationship grids, preview, SQL, report files, CSV/XML export and the ReadyReports columns.
	/// </summary>
	[Collection("Program folder")]
	public class ReportBuildingTests
	{
		/// <summary>
		/// Instance members that are not public, used to reach protected handlers and private
		/// fields.
		/// </summary>
		const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
		/// <summary>
		/// Indexes into the schema tree's context menu; index 2 is Relationship.
		/// </summary>
		const int IntoSelection = 0, IntoCriteria = 1;

		static DataNavigatorUserInterface Start(params string[] args)
		{
			DataNavigatorUserInterface ui = new DataNavigatorUserInterface(null, args);
			// Searches every provider's children, so Single fails if Sample is absent or listed
			// twice. Selecting it loads the schema tree that the other helpers walk.
			ui.DataSourcesTreeView.Nodes.Cast<UltraTreeNode>().SelectMany(p => p.Nodes.Cast<UltraTreeNode>()).Single(n => n.Text == "Sample").Selected = true;
			return ui;
		}

		static void Menu(Form ui, string menu, string item, string sub = null)
		{
			MenuItem found = ui.Menu.MenuItems.Cast<MenuItem>().Single(m => m.Text == menu).MenuItems.Cast<MenuItem>().Single(m => m.Text == item);
			(sub == null ? found : found.MenuItems.Cast<MenuItem>().Single(m => m.Text == sub)).PerformClick();
		}

		/// <summary>Selects a table ("Orders") or field ("Orders.OrderDate") node in the schema tree.</summary>
		static UltraTreeNode Pick(DataNavigatorUserInterface ui, string path)
		{
			// Only the first dot is used: "Orders.OrderDate" gives table Orders and field
			// OrderDate, and any further parts are ignored.
			string[] parts = path.Split('.');
			// Looks only under Tables, never under Views.
			UltraTreeNode node = ui.SchemaTreeView.TreeView.Nodes[0].Nodes.Cast<UltraTreeNode>().Single(n => n.Text == "Tables").Nodes.Cast<UltraTreeNode>().Single(n => n.Text == parts[0]);
			if (parts.Length > 1)
			{
				// Expanding fills the table's child nodes, which the field lookup needs.
				node.Expanded = true;
				node = node.Nodes.Cast<UltraTreeNode>().Single(n => n.Text == parts[1]);
			}
			// Clearing first makes the picked node the only selection, so a context-menu command
			// acts on it alone.
			ui.SchemaTreeView.TreeView.SelectedNodes.Clear();
			node.Selected = true;
			return node;
		}

		/// <summary>The schema tree's context menu on the picked nodes: 0 Selection, 1 Criteria, 2 Relationship.</summary>
		static void Add(DataNavigatorUserInterface ui, int grid, params string[] paths)
		{
			foreach (string path in paths)
			{
				Pick(ui, path);
				// One menu click per path, each after its own Pick.
				ui.SchemaTreeViewContextMenu.MenuItems[grid].PerformClick();
			}
		}

		static string[] Headers(UltraGrid grid)
		{
			// Hidden columns are left out, so the result is what the user sees.
			return ((DataGridView)grid).Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Select(c => c.HeaderText).ToArray();
		}

		static void Raise(Control control, string method, EventArgs e)
		{
			// The method is looked up on Control, so the call reaches the grid's own override of a
			// protected On handler, as a real event would.
			typeof(Control).GetMethod(method, Private).Invoke(control, new object[] { e });
		}

		/// <summary>Answers the file dialog: goes to the file's folder, types its name, presses Save/Open.</summary>
		static Action<Form> FileChosen(string path)
		{
			return form =>
			{
				// The form passed in is the dialog's window; its private owner field holds the
				// FileDialog it belongs to.
				object dialog = form.GetType().GetField("owner", Private).GetValue(form);
				// Private fields of FileDialog give the file view, the file-name combo box and the
				// Save/Open button.
				object view = typeof(FileDialog).GetField("mwfFileView", Private).GetValue(dialog);
				// ChangeDirectory takes a sender and a path; the sender passed here is null.
				view.GetType().GetMethod("ChangeDirectory", new[] { typeof(object), typeof(string) }).Invoke(view, new object[] { null, Path.GetDirectoryName(path) });
				// The folder is listed on a thread of the dialog's, which must be done before it closes.
				object folder = view.GetType().GetField("vfs", Private).GetValue(view);
				((System.Threading.Thread)folder.GetType().GetField("worker", Private).GetValue(folder)).Join(10000);
				// The Join above waits at most ten seconds; DoEvents then handles what the listing
				// posted before the name is typed.
				Application.DoEvents();
				((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(dialog)).Text = Path.GetFileName(path);
				((Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(dialog)).PerformClick();
			};
		}

		static Action<Form> Values(params string[] picked)
		{
			return dialog =>
			{
				// The value-pick dialog lists the field's values in lbValues.
				ListBox values = DialogUser.Get<ListBox>(dialog, "lbValues");
				foreach (string value in picked)
					values.SetSelected(values.Items.IndexOf(value), true);
				// OK is clicked through its handler, after all values are selected.
				DialogUser.Click(dialog, "cmdOk_Click");
			};
		}

		static DataRow Row(DataTable table, int index) { return table.Rows[index]; }

		/// <summary>The value behind the text a column's drop-down list shows.</summary>
		static object Choice(UltraGrid grid, int column, string text)
		{
			// The column's ValueList maps display text to a stored value, which tests write into
			// the DataRow.
			ValueList list = (ValueList)grid.DisplayLayout.Bands[0].Columns[column].ValueList;
			// Single fails unless exactly one item shows this text.
			return list.ValueListItems.Cast<ValueListItem>().Single(i => i.DisplayText == text).DataValue;
		}

		static object[] PreviewColumn(DataNavigatorUserInterface ui)
		{
			// Reads column 0 of each preview row.
			return Enumerable.Range(0, ui.PreviewGrid.Rows.Count).Select(i => ((DataGridView)ui.PreviewGrid)[0, i].Value).ToArray();
		}

		/// <summary>A drag of the payload over the grid, which its drag-over handler must accept
		/// with an effect the source allows (Copy, as the tree and the grids start it), then the drop.</summary>
		static void Drop(UltraGrid grid, object payload)
		{
			// The allowed effect is Copy and the current effect None, so the drag-enter handler
			// has to set Effect to Copy for the assert to pass.
			DragEventArgs drag = new DragEventArgs(new DataObject(payload), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
			Raise(grid, "OnDragEnter", drag);
			// Checked before the drop, so a grid that refuses the payload fails here rather than
			// silently ignoring it.
			Assert.Equal(DragDropEffects.Copy, drag.Effect);
			// The same DragEventArgs, still carrying the payload, go to the drop handler.
			Raise(grid, "OnDragDrop", drag);
		}

		/// <summary>A right click on the grid, which sets up its menu, then the menu's item.</summary>
		static void Context(UltraGrid grid, int item)
		{
			// Right button, one click, at (5,5); the menu items are read only after this handler
			// has run.
			Raise(grid, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
			// In the selection grid, item 0 moves the active row up, 1 moves it down and 2 removes
			// it, as the tests below use them.
			grid.ContextMenu.MenuItems[item].PerformClick();
		}

		/// <summary>A click on a row: it alone is active and selected.</summary>
		static void Activate(UltraGrid grid, int index)
		{
			// The active row and the selection are set separately; ClearSelection keeps an earlier
			// row from staying selected.
			grid.ActiveRow = grid.Rows[index];
			((DataGridView)grid).ClearSelection();
			grid.Rows[index].Selected = true;
		}

		[Fact]
		public void SelectionTakesTablesAndFieldsAndItsRowsMoveAndCarryAliasSortAndVisible()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				UltraTree tree = ui.SchemaTreeView.TreeView;
				// The table node alone is picked, not a field, so the drop adds all of its
				// columns.
				Pick(ui, "Customers");
				// The tree's drag hands its selected nodes to the grid's drop.
				Drop(ui.SelectionGrid, tree.SelectedNodes);
				// A field from a second table also brings a relationship row, checked below,
				// starting at Customers.CustomerID.
				Add(ui, IntoSelection, "Orders.OrderDate");
				SelectionDataTable selection = ui.ReportDataSet.SelectionDataTable;
				// The Customers columns plus OrderDate make seven rows.
				Assert.Equal(7, selection.Rows.Count);
				Assert.Equal(new[] { "Field", "Alias", "Table", "Sort Type", "Visible" }, Headers(ui.SelectionGrid));
				Assert.Equal("Customers.CustomerID", Row(ui.ReportDataSet.RelationshipDataTable, 0)[(int)RelationshipDataTableColumns.PrimaryColumn]);

				DialogUser user;
				using (user = new DialogUser())
				{
					// Row 6 is OrderDate, the last row; item 0 moves it to index 5, and item 1
					// moves it back to 6.
					Activate(ui.SelectionGrid, 6);
					Context(ui.SelectionGrid, 0);
					Assert.Equal("OrderDate", Row(selection, 5)[(int)SelectionDataTableColumns.Field]);
					Context(ui.SelectionGrid, 1);
					Assert.Equal("OrderDate", Row(selection, 6)[(int)SelectionDataTableColumns.Field]);
					Activate(ui.SelectionGrid, 0);
					// Removing row 0 leaves CompanyName first.
					Context(ui.SelectionGrid, 2);
				}
				// None of the moves or the removal showed a dialog.
				Assert.Empty(user.Messages);
				Assert.Equal("CompanyName", Row(selection, 0)[(int)SelectionDataTableColumns.Field]);

				Row(selection, 0)[(int)SelectionDataTableColumns.Alias] = "Company";
				// The stored value behind "Descending", not its text, goes into the row.
				Row(selection, 0)[(int)SelectionDataTableColumns.SortType] = Choice(ui.SelectionGrid, (int)SelectionDataTableColumns.SortType, "Descending");
				// A hidden row must drop out of the SELECT list; the assert below expects it to be
				// Phone.
				Row(selection, 4)[(int)SelectionDataTableColumns.Visible] = false;
				string sql = ui.BuildSqlStatement(false, false, false);
				Assert.StartsWith("SELECT [Customers].[CompanyName] AS [Company], ", sql);
				Assert.DoesNotContain("[Phone]", sql);
				// Trimmed first, since the statement may end in whitespace.
				Assert.EndsWith("ORDER BY [Customers].[CompanyName] DESC", sql.Trim());

				// After a save the rows can still be removed one by one, down to none.
				using (new DialogUser(FileChosen(Path.ChangeExtension(program.Database, ".dsf"))))
					Menu(ui, "&File", "&Save...");
				// Removes rows from the last one down, checking the grid's row count after each
				// removal.
				using (user = new DialogUser())
					for (int left = selection.Rows.Count; left > 0; left--)
					{
						Activate(ui.SelectionGrid, left - 1);
						Context(ui.SelectionGrid, 2);
						Assert.Equal(left - 1, ((DataGridView)ui.SelectionGrid).RowCount);
					}
				Assert.Empty(user.Messages);
				// With no rows left there is no active row.
				Assert.Null(ui.SelectionGrid.ActiveRow);
			}
		}

		[Fact]
		public void CriteriaTakeDatabaseValuesAndAreGroupedWithParenthesesAndOr()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers");
				Pick(ui, "Customers.Country");
				// The field is dragged into the criteria grid, rather than added through the
				// context menu.
				Drop(ui.CriteriaGrid, ui.SchemaTreeView.TreeView.SelectedNodes);
				CriteriaDataTable criteria = ui.ReportDataSet.CriteriaDataTable;
				// Two answers in order. The first dialog picks Germany; the second, opened on the
				// same row, must show Germany already selected and is closed unchanged.
				using (new DialogUser(Values("Germany"), again =>
				{
					Assert.Equal("Germany", DialogUser.Get<ListBox>(again, "lbValues").SelectedItem);
					again.Close();
				}))
				{
					CriteriaUltraGrid.LaunchCriteriaValueDialog(ui.CriteriaGrid, ui, 0);
					CriteriaUltraGrid.LaunchCriteriaValueDialog(ui.CriteriaGrid, ui, 0);
				}
				Add(ui, IntoCriteria, "Customers.City");
				// Adding City gave the first row an AND to join it to the new one.
				Assert.Equal("AND", Row(criteria, 0)[(int)CriteriaDataTableColumns.AndOr]);
				// "is one of" lets the dialog take several values, which become an IN list.
				Row(criteria, 1)[(int)CriteriaDataTableColumns.Criteria] = Choice(ui.CriteriaGrid, (int)CriteriaDataTableColumns.Criteria, "is one of");
				using (new DialogUser(Values("Kiel", "Lyon")))
					CriteriaUltraGrid.LaunchCriteriaValueDialog(ui.CriteriaGrid, ui, 1);
				Assert.Equal(new[] { "Field", "Criteria", "Value", "AND/OR" }, Headers(ui.CriteriaGrid));

				string preview = null;
				// The grouping dialog is the criteria grid's first menu item. The handler edits
				// the rows while it is open, then refreshes and reads its preview.
				using (new DialogUser(grouping =>
				{
					Row(criteria, 0)[(int)CriteriaDataTableColumns.LeftParenthesis] = "(";
					Row(criteria, 0)[(int)CriteriaDataTableColumns.AndOr] = "OR";
					Row(criteria, 1)[(int)CriteriaDataTableColumns.RightParenthesis] = ")";
					// Calling the exit-edit handler is what rebuilds criteriaPreview from the
					// edited rows.
					DialogUser.Click(grouping, "_criteriaGrid_AfterExitEditMode");
					preview = DialogUser.Get<RichTextBox>(grouping, "criteriaPreview").Text;
					DialogUser.Click(grouping, "cmdOk_Click");
				}))
					Context(ui.CriteriaGrid, 0);
				// The preview breaks the line after each AND/OR; the SQL below has a space in its
				// place.
				Assert.Equal("( [Customers].[Country] = 'Germany' OR\n[Customers].[City] IN ('Kiel','Lyon') )", preview.Trim());
				Assert.Contains("WHERE ( [Customers].[Country] = 'Germany' OR [Customers].[City] IN ('Kiel','Lyon') )", ui.BuildSqlStatement(false, false, false));
			}
		}

		static void RenameCustomer(ProgramFolder program, int customerId, string companyName)
		{
			// @p0 and @p1 take companyName and customerId, in that order.
			SampleDatabase.Execute(program.Database, "UPDATE Customers SET CompanyName = @p0 WHERE CustomerID = @p1", companyName, customerId);
		}

		[Fact]
		public void PickedValuesWithAQuotePreviewTheirRows()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				// An apostrophe in the value checks that the criterion's quoting still finds the
				// row.
				RenameCustomer(program, 2, "O'Brien Tools");
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName");
				Add(ui, IntoCriteria, "Customers.CompanyName");
				using (new DialogUser(Values("O'Brien Tools")))
					CriteriaUltraGrid.LaunchCriteriaValueDialog(ui.CriteriaGrid, ui, 0);
				using (new DialogUser())
					Menu(ui, "&File", "&Preview");
				// Only the renamed customer matches.
				Assert.Equal(new object[] { "O'Brien Tools" }, PreviewColumn(ui));

				DataRow criterion = Row(ui.ReportDataSet.CriteriaDataTable, 0);
				criterion[(int)CriteriaDataTableColumns.Criteria] = Choice(ui.CriteriaGrid, (int)CriteriaDataTableColumns.Criteria, "is one of");
				// Cleared before picking again, so the value holds only the two new picks.
				criterion[(int)CriteriaDataTableColumns.Value] = "";
				using (new DialogUser(Values("O'Brien Tools", "Sol y Mar")))
					CriteriaUltraGrid.LaunchCriteriaValueDialog(ui.CriteriaGrid, ui, 0);
				using (new DialogUser())
					Menu(ui, "&File", "&Preview");
				// Sorted, because the order of preview rows is not asserted.
				Assert.Equal(new object[] { "O'Brien Tools", "Sol y Mar" }, PreviewColumn(ui).OrderBy(v => v));
			}
		}

		[Fact]
		public void ValidationNamesTheCriteriaRowThatLacksAValueOrAndOrAndUnbalancedParentheses()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				// With nothing selected yet, Validate refuses.
				Assert.Contains("until a query has been created", Assert.Throws<ValidateReportException>(() => ValidateReport.Validate(ui)).Message);
				Add(ui, IntoSelection, "Customers.City");
				Add(ui, IntoCriteria, "Customers.Country");
				DataRow country = Row(ui.ReportDataSet.CriteriaDataTable, 0);
				// Rows are named 1-based with their field, so row 1 is the first criteria row.
				Assert.Equal("Action cannot be performed until all Criteria rows have a value in the 'Value' column. Add a value to row 1 - 'Country' prior to using this action.", Assert.Throws<ValidateReportException>(() => ValidateReport.Validate(ui)).Message);
				// "IS NULL" needs no value, so validation passes.
				country[(int)CriteriaDataTableColumns.Criteria] = "IS NULL";
				ValidateReport.Validate(ui);
				Add(ui, IntoCriteria, "Customers.City");
				// A blank AND/OR on a row that is followed by another row is refused.
				country[(int)CriteriaDataTableColumns.AndOr] = "";
				// Giving the new row a value leaves the blank AND/OR as the only thing left to
				// refuse.
				Row(ui.ReportDataSet.CriteriaDataTable, 1)[(int)CriteriaDataTableColumns.Value] = "Kiel";
				Assert.Contains("Add a condition to row 1 - 'Country'", Assert.Throws<ValidateReportException>(() => ValidateReport.Validate(ui)).Message);
				country[(int)CriteriaDataTableColumns.AndOr] = "AND";
				// Two opening parentheses and no closing one are unbalanced.
				country[(int)CriteriaDataTableColumns.LeftParenthesis] = "((";
				Assert.Contains("mismatched number of parenthesis", Assert.Throws<ValidateReportException>(() => ValidateReport.Validate(ui)).Message);
				// The message changes from the parenthesis one to this, so the visible-selection
				// check comes first.
				Row(ui.ReportDataSet.SelectionDataTable, 0)[(int)SelectionDataTableColumns.Visible] = false;
				Assert.Contains("at least one row in Selection", Assert.Throws<ValidateReportException>(() => ValidateReport.Validate(ui)).Message);
			}
		}

		[Fact]
		public void RelationshipsAreAddedEditedRemovedAndImportedFromForeignKeys()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName", "OrderDetails.Quantity");
				RelationshipDataTable relationships = ui.ReportDataSet.RelationshipDataTable;
				// No relationship was added for this pair of tables.
				Assert.Equal(0, relationships.Rows.Count);
				DialogUser user;
				// First answer: the properties dialog from menu item 0 joins Customers to Orders
				// on CustomerID. Second answer: the foreign-key list from item 1, from which
				// Orders.OrderID is added.
				using (user = new DialogUser(properties =>
				{
					DialogUser.Get<ComboBox>(properties, "cbLeftTable").SelectedItem = "Customers";
					DialogUser.Get<ComboBox>(properties, "cbRightTable").SelectedItem = "Orders";
					DialogUser.Get<ComboBox>(properties, "cbRightField").SelectedItem = "CustomerID";
					DialogUser.Click(properties, "cmdPropertyOk_Click");
				}, declarative =>
				{
					UltraGrid found = DialogUser.Get<UltraGrid>(declarative, "declarativeRelationships");
					// Three foreign keys are listed.
					Assert.Equal(3, found.Rows.Count);
					DataTable listed = (DataTable)found.DataSource;
					// Finds the listed row by its Left Side Column and makes it the only active
					// and selected row before Add.
					Activate(found, listed.Rows.IndexOf(listed.Select("[Left Side Column] = 'Orders.OrderID'").Single()));
					DialogUser.Click(declarative, "cmdAdd_Click");
					DialogUser.Click(declarative, "cmdExit_Click");
				}))
				{
					Context(ui.RelationshipGrid, 0);
					Context(ui.RelationshipGrid, 1);
				}
				// The message counts only the one key added from the list.
				Assert.Equal(new[] { "1 relationship(s) added." }, user.Messages);
				Assert.Equal(new[] { "Left Side Column", "Operator", "Right Side Column" }, Headers(ui.RelationshipGrid));
				Assert.Contains("INNER JOIN [OrderDetails] ON [Orders].[OrderID]=[OrderDetails].[OrderID]", ui.BuildSqlStatement(false, false, false));

				Activate(ui.RelationshipGrid, 0);
				// A double-click opens the active row's properties with its values filled in;
				// switching to left outer join changes the FROM clause.
				using (new DialogUser(properties =>
				{
					Assert.Equal("CustomerID", DialogUser.Get<ComboBox>(properties, "cbRightField").SelectedItem);
					DialogUser.Get<RadioButton>(properties, "rbLeftOuterJoin").Checked = true;
					DialogUser.Click(properties, "cmdPropertyOk_Click");
				}))
					Raise(ui.RelationshipGrid, "OnDoubleClick", EventArgs.Empty);
				Assert.Contains("[Customers] LEFT OUTER JOIN [Orders] ON [Customers].[CustomerID]=[Orders].[CustomerID]", ui.BuildSqlStatement(false, false, false));

				Activate(ui.RelationshipGrid, 1);
				// Item 3 removes the second row, the OrderDetails join, leaving the edited
				// Customers row.
				Context(ui.RelationshipGrid, 3);
				Assert.Equal("Customers.CustomerID", Row(relationships, 0)[(int)RelationshipDataTableColumns.PrimaryColumn]);
				Assert.Equal(1, relationships.Rows.Count);
			}
		}

		[Fact]
		public void PreviewShowsTheRowsUpToTheChosenLimitTheirXmlAndTheCount()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName", "Products.ProductName");
				DialogUser user;
				using (user = new DialogUser())
					Menu(ui, "&File", "&Preview");
				// With no relation between the two tables the preview warns and still runs.
				Assert.Contains("There is no relation between tables", user.Messages.Single());
				// The default limit shows 25 of the 80 rows.
				Assert.Equal(25, ui.PreviewGrid.Rows.Count);
				Assert.Equal("25 of 80 row(s) in preview", ui.StatusBar.Panels["PreviewRowCount"].Text);
				Assert.Contains("<CompanyName>Alpine Outfitters</CompanyName>", ui.XmlPreviewText);

				// Item 1 of the limit menu is the 100-row limit, checked afterwards on the preview
				// grid's own menu.
				DialogUser.Get<ContextMenu>(ui, "_previewLimitContextMenu").MenuItems[1].PerformClick();
				Assert.True(ui.PreviewGrid.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == "Limit Preview to 100 Rows").Checked);
				using (new DialogUser())
					DialogUser.Click(ui, "cmdPreviewReport_Click");
				// 80 is below the limit, so all rows appear.
				Assert.Equal(80, ui.PreviewGrid.Rows.Count);
				Assert.Equal("80 of 80 row(s) in preview", ui.StatusBar.Panels["PreviewRowCount"].Text);
			}
		}

		[Fact]
		public void ViewSqlShowsTheStatementTheReportRuns()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName", "Orders.Freight");
				string shown = null;
				// The dialog's text is read and the dialog closed, so the menu call returns.
				using (new DialogUser(view => { shown = DialogUser.Get<TextBox>(view, "txtSQL").Text; view.Close(); }))
					Menu(ui, "&View", "View &SQL");
				Assert.Equal(ui.BuildSqlStatement(false, false, false), shown);
				Assert.Contains("[Customers] INNER JOIN [Orders] ON [Customers].[CustomerID]=[Orders].[CustomerID]", shown);
			}
		}

		[Fact]
		public void ReportIsSavedAskedForOnNewAndOpenedAsDsfOrLegacyDrf()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				// Three files beside the database: two saved reports and one legacy drf.
				string first = Path.ChangeExtension(program.Database, ".first.dsf"), second = Path.ChangeExtension(program.Database, ".second.dsf"), legacy = Path.ChangeExtension(program.Database, ".drf");
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName");
				Row(ui.ReportDataSet.SelectionDataTable, 0)[(int)SelectionDataTableColumns.Alias] = "Company";
				Add(ui, IntoCriteria, "Customers.City");
				Row(ui.ReportDataSet.CriteriaDataTable, 0)[(int)CriteriaDataTableColumns.Criteria] = "IS NULL";
				DialogUser user;
				using (user = new DialogUser(FileChosen(first)))
					Menu(ui, "&File", "&Save...");
				Assert.Equal("Query " + first + " was saved successfully.", user.Messages.Single());
				// The window title ends with the saved file's name.
				Assert.EndsWith(Path.GetFileName(first), ui.Text);

				Add(ui, IntoSelection, "Orders.Freight");
				// Adding a field after the save marks the report dirty.
				Assert.True(ui.Dirty);
				ReportData old = new ReportData();
				old.SetReportFieldsInfoFromReportFields(ui.ReportDataSet, DataSourceProvider.Access, "Sample");
				// The drf is written from the current data set, Freight included, through the
				// legacy serializer, and opened at the end.
				new UiInfoSerializer().Serialize(old, legacy);
				// YesNoCancel answers the save question with Yes; FileChosen then gives the name
				// to save under.
				using (user = new DialogUser(FileChosen(second)) { YesNoCancel = DialogResult.Yes })
					Menu(ui, "&File", "&New");
				Assert.StartsWith("The current query has been changed", user.Messages[0]);
				Assert.True(File.Exists(second));
				// New cleared the Selection rows after saving.
				Assert.Equal(0, ui.ReportDataSet.SelectionDataTable.Rows.Count);

				using (new DialogUser(FileChosen(first)))
					Menu(ui, "&File", "&Open...");
				Assert.Equal("Company", Row(ui.ReportDataSet.SelectionDataTable, 0)[(int)SelectionDataTableColumns.Alias]);
				Assert.Equal("IS NULL", Row(ui.ReportDataSet.CriteriaDataTable, 0)[(int)CriteriaDataTableColumns.Criteria]);
				// The criteria cell stays visible after loading.
				Assert.False(ui.CriteriaGrid.Rows[0].Cells[(int)CriteriaDataTableColumns.Criteria].Hidden);

				using (new DialogUser(FileChosen(legacy)))
					Menu(ui, "&File", "&Open...");
				// The legacy file restores both fields and the relationship that Freight brought
				// in.
				Assert.Equal(new object[] { "CompanyName", "Freight" }, ui.ReportDataSet.SelectionDataTable.Rows.Cast<DataRow>().Select(r => r[(int)SelectionDataTableColumns.Field]));
				Assert.Equal(1, ui.ReportDataSet.RelationshipDataTable.Rows.Count);
			}
		}

		[Fact]
		public void ReportNamedOnTheCommandLineOpensAndExitAsksToSaveItsChanges()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				DataNavigatorUserInterface first = Start();
				Add(first, IntoSelection, "Customers.CompanyName", "Customers.City");
				string file = Path.ChangeExtension(program.Database, ".dsf");
				using (new DialogUser(FileChosen(file)))
					Menu(first, "&File", "&Save...");

				// The file after startedfromexcel is loaded on first activation, bringing back the
				// two saved rows.
				DataNavigatorUserInterface ui = new DataNavigatorUserInterface(null, new[] { "startedfromexcel", file });
				ui.Show();
				typeof(Form).GetMethod("OnActivated", Private).Invoke(ui, new object[] { EventArgs.Empty });
				Assert.Equal(2, ui.ReportDataSet.SelectionDataTable.Rows.Count);
				Assert.Equal(file, ui.QueryFileName);

				Add(ui, IntoSelection, "Customers.Country");
				// Deleted, so the text read below can only come from the save made on exit.
				File.Delete(file);
				DialogUser user;
				// Yes to saving the changes; the file dialog then gives the same path.
				using (user = new DialogUser(FileChosen(file)) { YesNoCancel = DialogResult.Yes })
					Menu(ui, "&File", "E&xit");
				Assert.StartsWith("The current query has been changed", user.Messages[0]);
				Assert.True(ui.IsDisposed);
				Assert.Contains("<FieldName>Country</FieldName>", File.ReadAllText(file));
				// ToArray before closing, since closing a form changes OpenForms.
				foreach (Form guide in Application.OpenForms.OfType<QuickStart>().ToArray())
					guide.Close();
			}
		}

		/// <summary>
		/// readlink returns the byte length of the link target, written without a terminator, or -1
		/// on failure.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("libc")]
		static extern int readlink(string path, byte[] buffer, int size);

		/// <summary>How many of this process's open files are the given file, as /proc lists them.</summary>
		static int OpenHandles(string file)
		{
			// One buffer is reused for every descriptor; targets longer than 4096 bytes are cut.
			byte[] target = new byte[4096];
			// Each entry in /proc/self/fd is a link to what that descriptor has open.
			return Directory.GetFiles("/proc/self/fd").Count(fd =>
			{
				int length = readlink(fd, target, target.Length);
				// Compared with the full path, since the link targets hold absolute paths.
				return length > 0 && System.Text.Encoding.UTF8.GetString(target, 0, length) == Path.GetFullPath(file);
			});
		}

		[Fact]
		public void CsvAndXmlExportsWriteTheQueryRows()
		{
			using (ProgramFolder program = new ProgramFolder())
			{
				// A name with quotes and a comma exercises CSV escaping.
				RenameCustomer(program, 2, "Harbour \"Fresh\", Foods");
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Customers.CompanyName", "Orders.Freight");
				string csv = Path.ChangeExtension(program.Database, ".csv"), xml = Path.ChangeExtension(program.Database, ".xml");
				// Handles on the database are counted before export, so the assert afterwards
				// shows that the export closed what it opened.
				int handles = OpenHandles(program.Database);
				using (new DialogUser(FileChosen(csv)))
					Menu(ui, "&File", "&Export", "&CSV...");
				Assert.Equal(handles, OpenHandles(program.Database));
				using (new DialogUser(FileChosen(xml)))
					Menu(ui, "&File", "&Export", "&XML...");
				string[] lines = File.ReadAllLines(csv);
				Assert.Equal("CompanyName,Freight", lines[0]);
				// A header plus 12 data rows, matching the 12 XML rows.
				Assert.Equal(13, lines.Length);
				// Inner quotes are doubled, and the field is wrapped in quotes because it holds a
				// comma.
				Assert.Contains(lines, line => line.StartsWith("\"Harbour \"\"Fresh\"\", Foods\","));
				System.Xml.Linq.XElement root = System.Xml.Linq.XDocument.Load(xml).Root;
				// Counts only root children that have a CompanyName element.
				Assert.Equal(12, root.Elements().Count(e => e.Element("CompanyName") != null));
				Assert.Equal("Alpine Outfitters", (string)root.Elements().First(e => e.Element("CompanyName") != null).Element("CompanyName"));
			}
		}

		[Fact]
		public void ReadyReportsToggleShowsAndHidesItsColumnsWhoseChoicesAreValidated()
		{
			using (new ProgramFolder())
			{
				DataNavigatorUserInterface ui = Start();
				Add(ui, IntoSelection, "Orders.OrderDate", "Orders.Freight", "Orders.ShipCity");
				ToolBar toolbar = DialogUser.Get<ToolBar>(ui, "tbMain");
				// The button is found by ToolbarIndex.ReadyReports; the protected OnButtonClick
				// raises the toolbar's click event as a real click would.
				ToolBarButtonClickEventArgs click = new ToolBarButtonClickEventArgs(toolbar.Buttons[(int)DataNavigatorUserInterface.ToolbarIndex.ReadyReports]);
				MethodInfo onClick = typeof(ToolBar).GetMethod("OnButtonClick", Private);
				onClick.Invoke(toolbar, new object[] { click });
				// Toggling on adds four ReadyReports columns, whose headers contain line breaks.
				Assert.Equal(new[] { "Field", "Alias", "Table", "Sort Type", "Visible", "Report\nBy", "RR\nOptions", "Quick\nSum", "Quick\nFind" }, Headers(ui.SelectionGrid));
				Assert.True(ui.contextMenu_ExportToolbarOptions.MenuItems[0].Visible);

				DataTable selection = ui.ReportDataSet.SelectionDataTable;
				// With no ReadyReports choices yet, validation refuses.
				Assert.Contains("minimum required fields for ReadyReports", Assert.Throws<ValidateReportException>(() => ValidateReport.ValidateReadyReports(ui)).Message);
				// One Report By row plus a Date option and a Sum option are enough to pass.
				Row(selection, 2)[(int)SelectionDataTableColumns.ReportBy] = true;
				Row(selection, 0)[(int)SelectionDataTableColumns.ReadyReportsOptions] = "Date";
				Row(selection, 1)[(int)SelectionDataTableColumns.ReadyReportsOptions] = "Sum";
				ValidateReport.ValidateReadyReports(ui);

				// The same click again toggles the columns off.
				onClick.Invoke(toolbar, new object[] { click });
				Assert.Equal(new[] { "Field", "Alias", "Table", "Sort Type", "Visible" }, Headers(ui.SelectionGrid));
				Assert.False(ui.contextMenu_ExportToolbarOptions.MenuItems[0].Visible);
			}
		}
	}
}
