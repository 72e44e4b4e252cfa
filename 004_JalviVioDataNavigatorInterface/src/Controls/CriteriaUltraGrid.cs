/*
 * Static helper that runs the criteria grid on the main form: it attaches handlers to an
 * UltraGrid, two buttons and a context menu, builds the grid's columns with drop-down value lists,
 * and turns dropped schema tree nodes or selection fields into criteria rows. A drop goes through
 * AddNode into the ReportDataSet's CriteriaDataTable, which is then bound again as the grid's
 * DataSource. Most grid handlers find the main form through FindForm on the sender, while the
 * button and menu handlers read the static MainForm property, so that property must be set before
 * those clicks fire. Every delete path ends in DeleteRows, which also removes the parameter row
 * linked to each criteria row. The right-click handler enables menu items by position, so it
 * depends on the item order that CreateContextMenu sets.
 */
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;

using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace JalviVio.DataNavigatorInterface.Controls
{
	/// <summary>
	/// Holds nothing but static members and has a private constructor, so it is never instantiated;
	/// all state lives in _mainForm and in the form's ReportDataSet.
	/// </summary>
	public sealed class CriteriaUltraGrid
	{
		#region Members

		/// <summary>
		/// Shared by every use of the class; null until MainForm is assigned, and read directly by
		/// removeCriteriaRow_Click and cmdCriteriaGrouping_Click, which have no sender-based way to
		/// find the form.
		/// </summary>
		private static Forms.DataNavigatorUserInterface _mainForm = null;

		#endregion

		#region Public Properties

		public static Forms.DataNavigatorUserInterface MainForm
		{
			get
			{
				return _mainForm;
			}

			set
			{
				_mainForm = value;
			}
		}
		#endregion

		#region Private Constructors

		private CriteriaUltraGrid()
		{
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Warnings are used for fields that are skipped on purpose and depend on a user
		/// preference; failures go through DisplayCriteriaError instead.
		/// </summary>
		private static void DisplayCriteriaWarning(String warning)
		{
			MessageBox.Show(warning, "Criteria Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private static void DisplayCriteriaError(String error)
		{
			MessageBox.Show(error, "Criteria Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// Deletes through the data tables rather than the grid, assuming grid row indexes match
		/// CriteriaDataTable row indexes. A ReportDataException on one row shows a message and the
		/// loop goes on to the next row, so a partial delete is possible. An empty selection only
		/// shows an error.
		/// </summary>
		private static void DeleteRows(SelectedRowsCollection selectedRows, ReportEngine.CriteriaDataTable criteriaDataTable, ReportEngine.ParameterDataTable parameterDataTable)
		{
			if (selectedRows.Count > 0)
			{
				// With rows 1 and 4 selected, row 4 is handled first, so index 1 still names the
				// same data row when its turn comes.
				foreach (int rowIndex in SelectionUltraGrid.SelectedIndexesFromLast(selectedRows))
				{
					try
					{
						System.Data.DataRow d = criteriaDataTable.Rows[rowIndex];

						int parameterId = Convert.ToInt32(d[(int)ReportEngine.CriteriaDataTableColumns.ParameterId], System.Globalization.CultureInfo.InvariantCulture);

						// A ParameterId of -1 marks a row with no linked parameter; any other
						// value is removed from the ParameterDataTable before the criteria row
						// goes.
						if (parameterId != -1)
							parameterDataTable.RemoveRow(parameterId);

						// Rows are removed by index, from the highest index down. Each
						// removal can shift the indexes of the rows after it, so the order of
						// removal matters if this loop is changed.
						criteriaDataTable.RemoveRow(rowIndex);
					}
					catch (ReportEngine.ReportDataException re)
					{
						DisplayCriteriaError(re.Message);
					}
				}

				// Clears the selection so the grid holds no references to rows that were just
				// removed.
				selectedRows.Clear();
			}
			else
			{
				DisplayCriteriaError("Select a row prior to attempting to remove a row.");
			}
		}

		/// <summary>
		/// Builds the text by appending one character per pass: repeat 3 with '(' gives "(((",
		/// while 0 or a negative count returns the empty string.
		/// </summary>
		private static String CreateRepeatingString(char c, int repeat)
		{
			String value = "";

			for (int counter = 0; counter < repeat; counter++)
			{
				value = value + c;
			}

			return value;
		}
		#endregion

		#region Private Event Handlers

		/// <summary>
		/// Accepts a drag of a single tree node or of a SelectionFieldInfo, and refuses a
		/// multi-node tree selection or any other data by setting the effect to None.
		/// </summary>
		private static void CriteriaUltraGrid_DragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(SelectedNodesCollection)))
			{
				SelectedNodesCollection nodes = (SelectedNodesCollection)e.Data.GetData(typeof(SelectedNodesCollection));

				if (nodes.Count > 1)
				{
					e.Effect = DragDropEffects.None;
				}
				else
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			else if (e.Data.GetDataPresent(typeof(SelectionFieldInfo)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Tree nodes are added one at a time through AddNode; a SelectionFieldInfo is added on its
		/// own; any other data is ignored.
		/// </summary>
		private static void CriteriaUltraGrid_DragDrop(object sender, DragEventArgs e)
		{
			UltraGrid grid = (UltraGrid)sender;
			Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)grid.FindForm();
			Object displayDragDropNode = null;

			if (e.Data.GetDataPresent(typeof(SelectedNodesCollection)))
			{
				SelectedNodesCollection nodes = (SelectedNodesCollection)e.Data.GetData(typeof(SelectedNodesCollection));

				foreach (UltraTreeNode ultraTreeNode in nodes)
				{
					// Stops at the first node AddNode rejects, so one failure does not produce a
					// message for every remaining node.
					if (!AddNode(mainForm, ultraTreeNode))
						break;
				}
			}
			else if (e.Data.GetDataPresent(typeof(SelectionFieldInfo)))
			{
				displayDragDropNode = e.Data.GetData(typeof(SelectionFieldInfo));

				AddNode(mainForm, displayDragDropNode);
			}
		}

		/// <summary>
		/// Runs the shared layout and then hides the parenthesis columns in this grid; their value
		/// lists are still built and the columns stay in the data table.
		/// </summary>
		private static void CriteriaUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			UltraGrid grid = (UltraGrid)sender;
			Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)grid.FindForm();

			// Assigned before the layout call because the Value column's cell button image is set
			// there by index into this ImageList.
			grid.ImageList = mainForm.DataGridIconsImageList;

			CriteriaUltraGrid_FullInitializeLayout(sender, e);

			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.LeftParenthesis, System.Globalization.CultureInfo.InvariantCulture)].Hidden = true;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.RightParenthesis, System.Globalization.CultureInfo.InvariantCulture)].Hidden = true;
		}

		/// <summary>
		/// Reacts only to a choice in the Criteria column; a SelectedItemIndex of -1 means the list
		/// closed without a pick, and nothing changes.
		/// </summary>
		private static void CriteriaUltraGrid_AfterCellListCloseUp(object sender, CellEventArgs e)
		{
			if (e.Cell.Column.Index == Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Criteria, System.Globalization.CultureInfo.InvariantCulture))
			{
				if (e.Cell.Column.ValueList.SelectedItemIndex != -1)
				{
					UltraGrid grid = (UltraGrid)sender;
					Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)grid.FindForm();
					ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
					ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;

					ValueList valueList = (ValueList) e.Cell.Column.ValueList;
					ValueListItem valueListItem = valueList.ValueListItems[e.Cell.Column.ValueList.SelectedItemIndex];

					// The Tag holds the Criteria object that FullInitializeLayout stored on each
					// list item, giving access to its CriteriaType.
					ReportEngine.Criteria criteria = ((ReportEngine.Criteria)valueListItem.Tag);

					System.Data.DataRow dataRow = criteriaDataTable.Rows[e.Cell.Row.Index];

					// Operators of type NullComparison take no value, so the value cell is hidden. Any
					// other type shows it again if an earlier NullComparison choice hid it.
					if (criteria.CriteriaType == ReportEngine.CriteriaType.NullComparison)
					{
						e.Cell.Row.Cells[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)].Hidden = true;
					}
					else
					{
						if (e.Cell.Row.Cells[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)].Hidden)
							e.Cell.Row.Cells[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)].Hidden = false;
					}
				}
			}
		}

		/// <summary>
		/// Commits the row after each change in any column except Value, so drop-down picks reach
		/// the data table at once; Value is committed by LaunchCriteriaValueDialog through
		/// UpdateData.
		/// </summary>
		private static void CriteriaUltraGrid_CellChange(object sender, CellEventArgs e)
		{
			if (e.Cell.Column.Index != Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture))
			{
				e.Cell.Row.Update();
			}
		}

		/// <summary>
		/// Does the delete itself through DeleteRows and then cancels the grid's own deletion and
		/// prompt, so rows only leave through the data tables and linked parameter rows go with
		/// them.
		/// </summary>
		private static void CriteriaUltraGrid_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
		{
			UltraGrid grid = (UltraGrid)sender;
			Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)grid.FindForm();
			ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
			ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;
			ReportEngine.ParameterDataTable parameterDataTable = reportDataSet.ParameterDataTable;

			DeleteRows(grid.Selected.Rows, criteriaDataTable, parameterDataTable);

			e.DisplayPromptMsg = false;
			e.Cancel = true;
		}

		/// <summary>
		/// Starts a drag carrying the field of the first selected row only, even when several rows
		/// are selected; UniqueFields is indexed by the grid row index.
		/// </summary>
		private static void CriteriaUltraGrid_SelectionDrag(object sender, System.ComponentModel.CancelEventArgs e)
		{
			UltraGrid grid = (UltraGrid)sender;
			Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)grid.FindForm();
			ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
			ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;

			SelectedRowsCollection selectedRows = grid.Selected.Rows;

			if (selectedRows.Count > 0)
			{
				UltraGridRow ultraGridRow = selectedRows[0];

				CriteriaFieldInfo criteriaFieldInfo = new CriteriaFieldInfo((BEL.DataBaseModel.FieldInfo)criteriaDataTable.UniqueFields[ultraGridRow.Index]);
				grid.DoDragDrop(criteriaFieldInfo, DragDropEffects.Copy);
			}
		}

		/// <summary>
		/// Value is the only column given EditButton style in the layout, so this handler opens the
		/// value dialog for the clicked row.
		/// </summary>
		private static void criteriaGrid_ClickCellButton(object sender, CellEventArgs e)
		{
			UltraGrid criteriaGrid = (UltraGrid)sender;
			Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)criteriaGrid.FindForm();

			LaunchCriteriaValueDialog(criteriaGrid, mainForm, e.Cell.Row.Index);
		}

		/// <summary>
		/// Both items are disabled first and then enabled by rule: item 0, Criteria Grouping, needs
		/// at least one row, matching the check in cmdCriteriaGrouping_Click; item 1, Remove
		/// Selected Row, needs a selected or active row.
		/// </summary>
		private static void criteriaGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				UltraGrid criteriaGrid = (UltraGrid)sender;
				Forms.DataNavigatorUserInterface mainForm = (Forms.DataNavigatorUserInterface)criteriaGrid.FindForm();

				criteriaGrid.ContextMenu.MenuItems[0].Enabled = false;
				criteriaGrid.ContextMenu.MenuItems[1].Enabled = false;

				if (criteriaGrid.Rows.Count > 0)
				{
					criteriaGrid.ContextMenu.MenuItems[0].Enabled = true;
				}

				if (criteriaGrid.Selected.Rows.Count > 0 || criteriaGrid.ActiveRow != null)
				{
					criteriaGrid.ContextMenu.MenuItems[1].Enabled = true;
				}
			}
		}

		/// <summary>
		/// Selecting the active row first means it is removed even when the user only clicked into
		/// it; it is removed together with any rows already selected.
		/// </summary>
		private static void removeCriteriaRow_Click(object sender, System.EventArgs e)
		{
			Forms.DataNavigatorUserInterface mainForm = MainForm;
			Infragistics.Win.UltraWinGrid.UltraGrid criteriaGrid = mainForm.CriteriaGrid;
			ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
			ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;
			ReportEngine.ParameterDataTable parameterDataTable = reportDataSet.ParameterDataTable;

			if (criteriaGrid.ActiveRow != null)
			{
				criteriaGrid.ActiveRow.Selected = true;
			}
			DeleteRows(criteriaGrid.Selected.Rows, criteriaDataTable, parameterDataTable);
		}

		/// <summary>
		/// The empty-grid case throws so that it shares the message path of the catch below; any
		/// ApplicationException raised while the grouping dialog is built or shown also ends up
		/// there.
		/// </summary>
		private static void cmdCriteriaGrouping_Click(object sender, System.EventArgs e)
		{
			Forms.DataNavigatorUserInterface mainForm = MainForm;
			Infragistics.Win.UltraWinGrid.UltraGrid criteriaGrid = mainForm.CriteriaGrid;
			ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
			ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;

			try
			{
				// must have criterias on form in order to use criteria grouping
				if (criteriaGrid.Rows.Count == 0)
				{
					throw new ApplicationException("A Criteria must be added to Criteria panel before Criteria Grouping can be used.");
				}

				Forms.CriteriaGrouping criteriaGrouping = new Forms.CriteriaGrouping(mainForm);

				criteriaGrouping.ShowDialog();
			}
			catch (ApplicationException ae)
			{
				DisplayCriteriaError(ae.Message);
			}
		}
		#endregion
	
		#region Public Methods

		/// <summary>
		/// Returns false when the drop fails so callers can stop adding. A field needs a non-empty
		/// selection table and a schema that LoadSchema can load; tables and views are rejected;
		/// other data types add nothing yet still return true.
		/// </summary>
		public static bool AddNode(Forms.DataNavigatorUserInterface mainForm, Object data)
		{
			bool dragDropSuccess = true;
			UltraGrid criteriaGrid = mainForm.CriteriaGrid;
			BEL.UserPreferences userPreferences = mainForm.UserPreferences;
			ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
			ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;
			ReportEngine.SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;

			if (selectionDataTable.Rows.Count > 0)
			{
				//
				// Must load the schema related to the dragged and dropped
				// selections criteria if it does not already exist
				//
				if (SchemaUltraTreeView.LoadSchema(mainForm, data))
				{
					// Painting is suspended from here until EndUpdate below, after the row is
					// added and the grid is bound again.
					criteriaGrid.BeginUpdate();

					if (data is UltraFieldTreeNode || data is SelectionFieldInfo)
					{
						BEL.DataBaseModel.FieldInfo fieldInfo = null;

						if (data is UltraFieldTreeNode)
						{
							UltraFieldTreeNode ultraFieldTreeNode = (UltraFieldTreeNode)data;
							// A field tree node carries its FieldInfo in Tag.
							fieldInfo = (BEL.DataBaseModel.FieldInfo)ultraFieldTreeNode.Tag;
						}
						else
						{
							SelectionFieldInfo selectionFieldInfo = (SelectionFieldInfo)data;
							fieldInfo = selectionFieldInfo.FieldInfo;
						}

						try
						{
							// place an AND in the and/or column when the user adds a criteria
							System.Data.DataRow dataRow = null;
							// Gives the previous last row a connector when it has none: with row A
							// blank and field B dropped, A gets "AND" and the new row B stays
							// blank until another row follows.
							if (criteriaDataTable.Rows.Count > 0)
							{
								dataRow = criteriaDataTable.Rows[criteriaDataTable.Rows.Count - 1];
								if (dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.AndOr, System.Globalization.CultureInfo.InvariantCulture)].ToString().Length == 0)
									dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.AndOr, System.Globalization.CultureInfo.InvariantCulture)] = "AND"; 
							}

							//
							// We do not want to include physical columns since they
							// just reference a logical column which is preferred
							//
							criteriaDataTable.AddRow(fieldInfo);

							mainForm.EnableButtons();
						}
						catch (ReportEngine.ReportDataExcludeFieldException re)
						{
							if (userPreferences.DisplayInvalidFieldsWarning)
								 DisplayCriteriaWarning(re.Message);
						}
						catch (ReportEngine.ReportDataFieldAlreadyPresentException rfape)
						{
							if (userPreferences.DisplayInvalidFieldsWarning)
								 DisplayCriteriaWarning(rfape.Message);
						}
						catch (ReportEngine.ReportDataException re)
						{
							DisplayCriteriaError(re.Message);
							
							dragDropSuccess = false;
						}

						// Bound again after every attempt, including failed ones, so the grid
						// shows the table's current rows.
						criteriaGrid.DataSource = criteriaDataTable;
					}
					else if (data is UltraViewTreeNode || data is UltraTableTreeNode)
					{
						DisplayCriteriaError("Cannot add Tables or Views to Criteria panel.  Only single Fields can be added to Criteria panel.");

						dragDropSuccess = false;
					}

					criteriaGrid.EndUpdate();
				}
				else
				{
					// LoadSchema returning false fails the drop without a message from this
					// method.
					dragDropSuccess = false;
				}
			}
			else
			{
				DisplayCriteriaError("Cannot add a field to the Criteria panel until the Selection panel has been populated with at least one field.");

				dragDropSuccess = false;
			}

			return dragDropSuccess;
		}

		/// <summary>
		/// The Criteria cell holds the SQL text stored as the drop-down's DataValue, and that text
		/// is what Find receives. The dialog gets the live DataRow; only on OK are Value and
		/// ParameterId written back, and Cancel leaves the row as it was.
		/// </summary>
		public static void LaunchCriteriaValueDialog(UltraGrid criteriaGrid, Forms.DataNavigatorUserInterface mainForm, int criteriaRowIndex)
		{
				ReportEngine.ReportDataSet reportDataSet = mainForm.ReportDataSet;
				ReportEngine.CriteriaDataTable criteriaDataTable = reportDataSet.CriteriaDataTable;
				ReportEngine.Criterias criterias = new ReportEngine.Criterias();

				System.Data.DataRow dataRow = criteriaDataTable.Rows[criteriaRowIndex];

				ReportEngine.Criteria criteria = criterias.Find(dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Criteria, System.Globalization.CultureInfo.InvariantCulture)].ToString());

				BEL.DataBaseModel.FieldInfo fieldInfo = criteriaDataTable.GetFieldInfoAt(criteriaRowIndex);

				int parameterId = Convert.ToInt32(dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.ParameterId, System.Globalization.CultureInfo.InvariantCulture)], System.Globalization.CultureInfo.InvariantCulture);

				Forms.CriteriaValueDialog criteriaValueDialog = new Forms.CriteriaValueDialog(mainForm, fieldInfo, criteria, dataRow);

				DialogResult result = criteriaValueDialog.ShowDialog();

				if (result == DialogResult.OK)
				{
					dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)] = criteriaValueDialog.CriteriaValue;
					dataRow[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.ParameterId, System.Globalization.CultureInfo.InvariantCulture)] = criteriaValueDialog.ParameterId;

					// Needed because CellChange does not commit edits to the Value column, so this
					// pushes the new value into the data source.
					criteriaGrid.PerformAction(UltraGridAction.UpdateData);
				}
		}

		/// <summary>
		/// Builds four drop-down lists (left parentheses, criteria, right parentheses, AND/OR),
		/// gives the Value column an edit button and hides ParameterId. DropDownValidate limits
		/// each of those cells to items in its list.
		/// </summary>
		public static void CriteriaUltraGrid_FullInitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			UltraGrid criteriaGrid = (UltraGrid)sender;
			ValueList valueList = null;
			ValueListItem valueListItem = null;
			ReportEngine.Criterias criterias = new ReportEngine.Criterias();

			criteriaGrid.DisplayLayout.AutoFitColumns = true;

			valueList = new ValueList();
			valueList.Key = "LeftParenthesis";

			// Allow up to six left parenthesis in a group
			for (int i = 0; i < 6; i++)
			{
				// Passes i from 0 to 5, giving six items: the empty string, "(", and so on up to
				// "(((((".
				String value = CreateRepeatingString('(', i);

				valueListItem = new ValueListItem();
				valueListItem.DataValue = value;
				valueListItem.DisplayText = value;

				valueListItem.Appearance.ForeColor = System.Drawing.Color.Blue;

				valueList.ValueListItems.Add(valueListItem);
			}

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.LeftParenthesis, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownValidate;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.LeftParenthesis, System.Globalization.CultureInfo.InvariantCulture)].ValueList = valueList;
			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.LeftParenthesis, System.Globalization.CultureInfo.InvariantCulture)].CellAppearance.ForeColor = System.Drawing.Color.Blue;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Field, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.Default;

			valueList = new ValueList();
			valueList.Key = "Criteria";

			// The cell stores the criteria's SQL, the list shows its Description, and Tag keeps
			// the Criteria object for AfterCellListCloseUp.
			foreach (ReportEngine.Criteria criteria in criterias.SupportedCriterias)
			{
				valueListItem = new ValueListItem();
				valueListItem.DataValue = criteria.SQL;
				valueListItem.DisplayText = criteria.Description;
				valueListItem.Tag = criteria;

				valueList.ValueListItems.Add(valueListItem);
			}

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Criteria, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownValidate;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Criteria, System.Globalization.CultureInfo.InvariantCulture)].ValueList = valueList;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.EditButton;
			// Index 8 is taken from the grid's ImageList, which InitializeLayout sets before
			// calling this method; any other caller needs an ImageList on the grid for the image
			// to show.
			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.Value, System.Globalization.CultureInfo.InvariantCulture)].CellButtonAppearance.Image = 8;

			valueList = new ValueList();
			valueList.Key = "RightParenthesis";

			// Allow up to six right parenthesis in a group
			for (int i = 0; i < 6; i++)
			{
				// Same six items as the left list, from the empty string up to ")))))".
				String value = CreateRepeatingString(')', i);

				valueListItem = new ValueListItem();
				valueListItem.DataValue = value;
				valueListItem.DisplayText = value;

				valueListItem.Appearance.ForeColor = System.Drawing.Color.Blue;

				valueList.ValueListItems.Add(valueListItem);
			}

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.RightParenthesis, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownValidate;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.RightParenthesis, System.Globalization.CultureInfo.InvariantCulture)].ValueList = valueList;
			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.RightParenthesis, System.Globalization.CultureInfo.InvariantCulture)].CellAppearance.ForeColor = System.Drawing.Color.Blue;

			valueList = new ValueList();
			valueList.Key = "AndOr";

			// The "AND" value here matches the string AddNode writes into a blank AndOr cell.
			valueListItem = new ValueListItem();
			valueListItem.DataValue = "AND";
			valueListItem.DisplayText = "AND";

			valueList.ValueListItems.Add(valueListItem);

			valueListItem = new ValueListItem();
			valueListItem.DataValue = "OR";
			valueListItem.DisplayText = "OR";

			valueList.ValueListItems.Add(valueListItem);

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.AndOr, System.Globalization.CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownValidate;

			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.AndOr, System.Globalization.CultureInfo.InvariantCulture)].ValueList = valueList;

			//
			// This column holds the unique id for parameter values
			//
			criteriaGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(ReportEngine.CriteriaDataTableColumns.ParameterId, System.Globalization.CultureInfo.InvariantCulture)].Hidden = true;
		}
		#endregion

		#region Public Event Handlers

		/// <summary>
		/// Each call attaches the handlers again, so calling it twice on one grid would run every
		/// handler twice per event.
		/// </summary>
		public static void InitializeGridEvents(UltraGrid criteriaGrid)
		{
			criteriaGrid.DragEnter += new DragEventHandler(CriteriaUltraGrid_DragEnter);
			criteriaGrid.DragDrop += new DragEventHandler(CriteriaUltraGrid_DragDrop);
			criteriaGrid.InitializeLayout += new Infragistics.Win.UltraWinGrid.InitializeLayoutEventHandler(CriteriaUltraGrid_InitializeLayout);
			criteriaGrid.AfterCellListCloseUp += new Infragistics.Win.UltraWinGrid.CellEventHandler(CriteriaUltraGrid_AfterCellListCloseUp);
			criteriaGrid.CellChange += new Infragistics.Win.UltraWinGrid.CellEventHandler(CriteriaUltraGrid_CellChange);
			criteriaGrid.BeforeRowsDeleted += new Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventHandler(CriteriaUltraGrid_BeforeRowsDeleted);
			criteriaGrid.SelectionDrag += new System.ComponentModel.CancelEventHandler(CriteriaUltraGrid_SelectionDrag);
			criteriaGrid.ClickCellButton += new Infragistics.Win.UltraWinGrid.CellEventHandler(criteriaGrid_ClickCellButton);
			criteriaGrid.MouseDown += new MouseEventHandler(criteriaGrid_MouseDown);
		}

		/// <summary>
		/// The buttons share their handlers with the two context menu items, so both routes behave
		/// alike and both read MainForm.
		/// </summary>
		public static void InitializeButtonEvents(UltraButton removeCriteriaRow, UltraButton cmdCriteriaGrouping)
		{
			removeCriteriaRow.Click += new System.EventHandler(removeCriteriaRow_Click);
			cmdCriteriaGrouping.Click += new System.EventHandler(cmdCriteriaGrouping_Click);
		}
		#endregion

		#region Public Context Menu Methods

		/// <summary>
		/// Items are appended in this order so that Criteria Grouping sits at index 0 and Remove
		/// Selected Row at index 1, as criteriaGrid_MouseDown expects; a menu that already holds
		/// items would shift these indexes.
		/// </summary>
		public static void CreateContextMenu(ContextMenu contextMenu)
		{
			MenuItem miCriteriaGrouping = new MenuItem("Criteria Grouping...");
			miCriteriaGrouping.Click += new System.EventHandler(cmdCriteriaGrouping_Click);

			MenuItem miRemoveSelectedRow = new MenuItem("Remove Selected Row");
			miRemoveSelectedRow.Click += new System.EventHandler(removeCriteriaRow_Click);

			contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {miCriteriaGrouping, miRemoveSelectedRow});
		}		
		#endregion
	}
}
