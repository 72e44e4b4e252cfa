/*
 * Connects an Infragistics selection grid to the SelectionDataTable of the main form's
 * ReportDataSet, so the grid's rows are the fields chosen for a report. Fields arrive when tree
 * nodes or a CriteriaFieldInfo are dropped on the grid, or when AddNode is called directly.
 * AddNode loads the schema, then AddField appends each field to the table and rebuilds the
 * relationship table and grid after every addition. Deletes and moves are carried out on the data
 * table rather than by the grid itself. All members are static: InitializeGridEvents,
 * InitializeButtonEvents and CreateContextMenu attach the handlers, and MainForm must be set
 * before the buttons, the menu items or ReadyReportsOptions editing are used.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic; 
using System.Collections.Specialized; 
using System.Data;
using System.Globalization;
using System.Windows.Forms;

using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinTree;

using JalviVio;
using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.ReportEngine;
using JalviVio.DataNavigatorInterface.Controls;
using JalviVio.DataNavigatorInterface.Forms;

using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace JalviVio.DataNavigatorInterface.Controls
{
    public sealed class SelectionUltraGrid
    {
        #region Private Constructor
        /// <summary>
        /// The class only holds static handlers and helpers, so it is never instantiated.
        /// </summary>
        private SelectionUltraGrid()
        {
}
        #endregion

        #region Private Methods
        /// <summary>
        /// Shows a modal OK box with a warning icon; used for problems that do not stop an add,
        /// such as fields skipped while adding a table or view.
        /// </summary>
        private static void DisplaySelectionWarning(String warning)
        {
             MessageBox.Show(warning, "Selection Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Shows a modal OK box with an error icon, one box per call; every ReportDataException
        /// this class catches is shown here.
        /// </summary>
        private static void DisplaySelectionError(String error)
        {
             MessageBox.Show(error, "Selection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Exceptions from AddRow pass straight to the caller, which is how AddNode learns that a
        /// field was excluded or already present; in that case the relationship table is not
        /// rebuilt for that field.
        /// </summary>
        private static void AddField(FieldInfo fieldInfo, DataNavigatorUserInterface mainForm)
        {
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;
            RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;
            RelationshipsCollection declarativeRelations = mainForm.DataSourceInfo.DeclarativeRelations;
            UltraGrid relationshipGrid = mainForm.RelationshipGrid;
            selectionDataTable.AddRow(fieldInfo);   
            // When ConfigurationManager.Instance.Ltd is true, the Field cell of the last grid row,
            // taken as the row AddRow just created, is hidden.
            if (ConfigurationManager.Instance.Ltd == true)
            {
                UltraGridRow currentRow = mainForm.SelectionGrid.Rows[mainForm.SelectionGrid.Rows.Count - 1];
                currentRow.Cells[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].Hidden = true;
            }
            // The relationship table is rebuilt from the whole selection table and the declarative
            // relations after every single field. BeginUpdate and EndUpdate suspend the
            // relationship grid's painting during the rebuild, and the DataSource is then set
            // again so the grid binds to the refreshed table.
            relationshipGrid.BeginUpdate();
            relationshipDataTable.Update(selectionDataTable, declarativeRelations);
            relationshipGrid.EndUpdate();
            relationshipGrid.DataSource = relationshipDataTable;
        }

        /// <summary>
        /// The grid indexes of the selected rows, highest first, so that removing rows by index in
        /// this order leaves the indexes still to be removed unchanged.
        /// </summary>
        internal static int[] SelectedIndexesFromLast(SelectedRowsCollection selectedRows)
        {
            int[] rowIndexes = new int[selectedRows.Count];
            for (int i = 0; i < rowIndexes.Length; i++)
                rowIndexes[i] = selectedRows[i].Index;
            // Example: selected rows at indexes 1, 4 and 2 sort to 1, 2, 4 and reverse to 4, 2, 1.
            Array.Sort(rowIndexes);
            Array.Reverse(rowIndexes);
            return rowIndexes;
        }

        private static void DeleteRows(DataNavigatorUserInterface mainForm, SelectedRowsCollection selectedRows)
        {
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;
            RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;
            RelationshipsCollection declarativeRelations = mainForm.DataSourceInfo.DeclarativeRelations;
            UltraGrid relationshipGrid = mainForm.RelationshipGrid;
            // With nothing selected, nothing is removed and the user is told to select a row
            // first.
            if (selectedRows.Count > 0)
            {
                // Each index is removed on its own. A ReportDataException for one row shows its
                // message, and the loop goes on with the next index, so one failing row does not
                // stop the rest.
                foreach (int rowIndex in SelectedIndexesFromLast(selectedRows))
                {
                    try
                    {
                        selectionDataTable.RemoveRow(rowIndex);
                    }
                    catch (ReportDataException reportDataException)
                    {
                        SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
                    }
                }
                // The grid's selection is emptied once the table rows have been removed, including
                // when some removals failed.
                selectedRows.Clear();
            }
            else
            {
                SelectionUltraGrid.DisplaySelectionError("Select a row prior to attempting to remove a row.");
            }
        }

        /// <summary>
        /// Accepts a drag only when it carries a CriteriaFieldInfo or a SelectedNodesCollection,
        /// showing the copy cursor. Anything else gets None, so WinForms does not raise DragDrop
        /// for it.
        /// </summary>
        private static void SelectionUltraGrid_DragEnter(System.Object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(CriteriaFieldInfo)) || e.Data.GetDataPresent(typeof(SelectedNodesCollection)))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private static void SelectionUltraGrid_DragDrop(System.Object sender, System.Windows.Forms.DragEventArgs e)
        {
            UltraGrid selectionUltraGrid = (UltraGrid)sender;
            // The grid must sit on a DataNavigatorUserInterface; the cast fails on any other form.
            DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface)selectionUltraGrid.FindForm();
            Object data = null;

            // Node collections are checked before CriteriaFieldInfo, so a drag carrying both adds
            // only the nodes.
            if (e.Data.GetDataPresent(typeof(SelectedNodesCollection)) == true)
            {
                SelectedNodesCollection selectedNodes = (SelectedNodesCollection)e.Data.GetData(typeof(SelectedNodesCollection));
                // Nodes are added in collection order. The first node for which AddNode returns
                // false, because the schema did not load or a ReportDataException ended the add,
                // stops the rest. Nodes added before it stay in the table.
                foreach (UltraTreeNode currentNode in selectedNodes)
                {
                    if (SelectionUltraGrid.AddNode(mainForm, currentNode) == false)
                    {
                        break;
                    }
                }
            }
            else if (e.Data.GetDataPresent(typeof(CriteriaFieldInfo)) == true)
            {
                data = e.Data.GetData(typeof(CriteriaFieldInfo));
                // The result is not checked here, since there is only one item to add.
                SelectionUltraGrid.AddNode(mainForm, data);
            }
        }

        /// <summary>
        /// Runs when the grid lays out its bound table. Columns are addressed by converting
        /// SelectionDataTableColumns members to ints, so the enum values must match the column
        /// positions of the band.
        /// </summary>
        private static void SelectionUltraGrid_InitializeLayout(System.Object sender, Infragistics.Win.UltraWinGrid.InitializeLayoutEventArgs e)
        {
            UltraGrid ultraGrid = (UltraGrid)sender;
            ultraGrid.DisplayLayout.AutoFitColumns = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Table, CultureInfo.InvariantCulture)].Style = ColumnStyle.Default;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Field, CultureInfo.InvariantCulture)].Style = ColumnStyle.Edit;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Alias, CultureInfo.InvariantCulture)].Style = ColumnStyle.Default;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownList;
            // The Sort list is built only if the layout has none yet, so repeated layouts never
            // add a second list; the column width is set only on that first pass.
            if (ultraGrid.DisplayLayout.ValueLists.Exists("Sort") == false)
            {
                ValueList listSortOptions = new ValueList();
                listSortOptions.Key = "Sort";
                Sorts supportedSorts = new Sorts();
                foreach (Sort currentSort in supportedSorts.SupportedSorts)
                {
                    ValueListItem currentListItem = new ValueListItem();
                    // Each item stores the sort's SQL as the cell value, shows its Description,
                    // and keeps the Sort object in Tag.
                    currentListItem.DataValue = currentSort.Sql;
                    currentListItem.DisplayText = currentSort.Description;
                    currentListItem.Tag = currentSort;
                    listSortOptions.ValueListItems.Add(currentListItem);
                }
                ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)].ValueList = listSortOptions;
                ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.SortType, CultureInfo.InvariantCulture)].Width = 85;
            }
            // Of the checkbox columns, only Visible stays shown; Distinct, ReportBy, QuickSum and
            // QuickFind are styled as checkboxes but hidden.
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Visible, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Distinct, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.Distinct, CultureInfo.InvariantCulture)].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReportBy, CultureInfo.InvariantCulture)].Width = 50;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].Style = ColumnStyle.DropDownList;
            // Like the Sort list, the Aggregate list and the column's width and hidden state are
            // set only when no list with that key exists yet.
            if (ultraGrid.DisplayLayout.ValueLists.Exists("Aggregate") == false)
            {
                ValueList listAggregateOptions = new ValueList();
                listAggregateOptions.Key = "Aggregate";
                // The blank first entry lets a cell hold no option. This full list is the column
                // default, which selectionGrid_BeforeEnterEditMode narrows per cell by field type.
                String[] availableRubyihs = {"", EnumUtility.GetDescription(ReadyReportsOptions.Filter), EnumUtility.GetDescription(ReadyReportsOptions.Date), EnumUtility.GetDescription(ReadyReportsOptions.Sum), EnumUtility.GetDescription(ReadyReportsOptions.Count), EnumUtility.GetDescription(ReadyReportsOptions.Average)};
                foreach (String rubyih in availableRubyihs)
                {
                    ValueListItem currentListItem = new ValueListItem();
                    currentListItem.DataValue = rubyih;
                    currentListItem.DisplayText = rubyih;
                    listAggregateOptions.ValueListItems.Add(currentListItem);
                }
                ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].ValueList = listAggregateOptions;
                ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].Width = 55;
                ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)].Hidden = true;
            }
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickSum, CultureInfo.InvariantCulture)].Width = 44;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Style = ColumnStyle.CheckBox;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Hidden = true;
            ultraGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.QuickFind, CultureInfo.InvariantCulture)].Width = 44;
        }

        /// <summary>
        /// Commits the row to its bound data on every cell change, so a checkbox click or drop-down
        /// pick reaches the SelectionDataTable at once instead of only when the user leaves the
        /// row.
        /// </summary>
        private static void SelectionUltraGrid_CellChange(object sender, Infragistics.Win.UltraWinGrid.CellEventArgs e)
        {
            e.Cell.Row.Update();
        }

        /// <summary>
        /// The grid's own deletion is replaced. The selected rows are removed through DeleteRows on
        /// the data table, then the grid's delete is cancelled and its confirmation prompt
        /// suppressed.
        /// </summary>
        private static void SelectionUltraGrid_BeforeRowsDeleted(object sender, Infragistics.Win.UltraWinGrid.BeforeRowsDeletedEventArgs e)
        {
            UltraGrid ultraGrid = (UltraGrid)sender;
            DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface)ultraGrid.FindForm();
            DeleteRows(mainForm, ultraGrid.Selected.Rows);
            e.DisplayPromptMsg = false;
            e.Cancel = true;
        }

        /// <summary>
        /// Starts a drag of only the first selected row, wrapped as a SelectionFieldInfo built from
        /// the FieldInfo at the same position in UniqueFields, so grid row order must match
        /// UniqueFields order. Nothing is dragged when no row is selected.
        /// </summary>
        private static void SelectionUltraGrid_SelectionDrag(System.Object sender, System.ComponentModel.CancelEventArgs e)
        {
            UltraGrid ultraGrid = (UltraGrid)sender;
            DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface)ultraGrid.FindForm();
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;
            SelectedRowsCollection selectedRows = ultraGrid.Selected.Rows;
            if (selectedRows.Count > 0)
            {
                UltraGridRow selectedRow = selectedRows[0];
                SelectionFieldInfo selectionFieldInfo = new SelectionFieldInfo(((FieldInfo)selectionDataTable.UniqueFields[selectedRow.Index]));
                ultraGrid.DoDragDrop(selectionFieldInfo, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Uses the static MainForm rather than sender because this handler is shared by a button
        /// and a context menu item, neither of which is the grid. It acts on the active row only,
        /// and a selection of more than one row is refused with an error.
        /// </summary>
        private static void moveSelectionRowUp_Click(object sender, EventArgs e)
        {
            DataNavigatorUserInterface mainForm = SelectionUltraGrid.MainForm;
            UltraGrid selectionGrid = mainForm.SelectionGrid;
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;
            UltraGridRow selectedRow = selectionGrid.ActiveRow;
            // -1 is the value used when there is no active row, and it is passed to MoveRowUp as
            // it is.
            int selectedIndex = -1;
            if (selectionGrid.Selected.Rows.Count > 1)
            {
                SelectionUltraGrid.DisplaySelectionError("Only a single row can be selected when moving rows.  Please select a single row and try again.");
                return;
            }
            if (selectedRow != null)
            {
                selectedIndex = selectedRow.Index;
            }
            try
            {
                // The data table moves first. If it throws a ReportDataException, its message is
                // shown and the grid's selection is left unchanged.
                selectionDataTable.MoveRowUp(selectedIndex);
                if (selectedRow.HasPrevSibling())
                {
                    // The first ToggleRowSel unselects the active row, the active row then moves
                    // to the previous sibling, and the second toggle selects it, so the highlight
                    // follows the field that moved up.
                    selectionGrid.PerformAction(UltraGridAction.ToggleRowSel);
                    selectionGrid.ActiveRow = selectedRow.GetSibling(SiblingRow.Previous);
                    selectionGrid.PerformAction(UltraGridAction.ToggleRowSel);
                }
            }
            catch (ReportDataException reportDataException)
            {
                SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
            }
        }

        /// <summary>
        /// Same steps as moveSelectionRowUp_Click, moving the active row one place down through
        /// MoveRowDown.
        /// </summary>
        private static void moveSelectionRowDown_Click(System.Object sender, System.EventArgs e)
        {
            DataNavigatorUserInterface mainForm = SelectionUltraGrid.MainForm;
            UltraGrid selectionGrid = mainForm.SelectionGrid;
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;
            UltraGridRow selectedRow = selectionGrid.ActiveRow;
            Int32 selectedIndex = -1;
            if (selectionGrid.Selected.Rows.Count > 1)
            {
                SelectionUltraGrid.DisplaySelectionError("Only a single row can be selected when moving rows.  Please select a single row and try again.");
                return;
            }
            if (selectedRow != null)
            {
                selectedIndex = selectedRow.Index;
            }
            try
            {
                selectionDataTable.MoveRowDown(selectedIndex);
                if (selectedRow.HasNextSibling())
                {
                    // Same toggle, move, toggle sequence as the move-up handler, using the next
                    // sibling so the highlight follows the field down.
                    selectionGrid.PerformAction(UltraGridAction.ToggleRowSel);
                    selectionGrid.ActiveRow = selectedRow.GetSibling(SiblingRow.Next);
                    selectionGrid.PerformAction(UltraGridAction.ToggleRowSel);
                }
            }
            catch (ReportDataException reportDataException)
            {
                SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
            }
        }

        /// <summary>
        /// Marks the active row as selected first, so a row that is active but not selected is
        /// removed too. With neither, DeleteRows reports that a row must be selected.
        /// </summary>
        private static void removeSelectionRow_Click(System.Object sender, System.EventArgs e)
        {
            DataNavigatorUserInterface mainForm = SelectionUltraGrid.MainForm;
            UltraGrid selectionGrid = mainForm.SelectionGrid;
            if ((selectionGrid.ActiveRow != null))
            {
                selectionGrid.ActiveRow.Selected = true;
            }
            DeleteRows(mainForm, selectionGrid.Selected.Rows);
        }
        #endregion

        #region Private Events
        /// <summary>
        /// Sets the context menu's state on a right-click. Items are addressed by position 0, 1 and
        /// 2, in the order CreateContextMenu adds them: move up, move down, remove.
        /// </summary>
        private static void selectionGrid_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right))
            {
                UltraGrid selectionGrid = (UltraGrid)sender;
                DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface)selectionGrid.FindForm();

		
                // All three items start disabled and the remove text is reset to singular, so the
                // state from an earlier click never carries over.
                selectionGrid.ContextMenu.MenuItems[0].Enabled = false;
                selectionGrid.ContextMenu.MenuItems[1].Enabled = false;
                selectionGrid.ContextMenu.MenuItems[2].Enabled = false;
                selectionGrid.ContextMenu.MenuItems[2].Text = "Remove Selected Row";
                // Moving needs exactly one selected row or an active row, and at least two rows in
                // the table. Example: with three rows selected and no active row, both move items
                // stay disabled while remove is enabled as "Remove Selected Rows".
                if ((selectionGrid.Selected.Rows.Count == 1) || (selectionGrid.ActiveRow != null))
                {
                    if (mainForm.ReportDataSet.SelectionDataTable.Rows.Count > 1)
                    {
                        selectionGrid.ContextMenu.MenuItems[0].Enabled = true;
                        selectionGrid.ContextMenu.MenuItems[1].Enabled = true;
                    }
                }
                if((selectionGrid.Selected.Rows.Count > 0) || (selectionGrid.ActiveRow != null))
                {
                    selectionGrid.ContextMenu.MenuItems[2].Enabled = true;
                    if(selectionGrid.Selected.Rows.Count > 1)
                    {
                        selectionGrid.ContextMenu.MenuItems[2].Text = "Remove Selected Rows";
                    }
                }
            }
        }

        /// <summary>
        /// For the ReadyReportsOptions column only, replaces the cell's list with the options that
        /// fit the field's type before editing starts. It reads the field through the static
        /// _mainForm, so MainForm must be set.
        /// </summary>
        private static void selectionGrid_BeforeEnterEditMode(object sender, CancelEventArgs e)
        {
            UltraGrid selectionGrid = (UltraGrid)sender;
            UltraGridCell currentCell = selectionGrid.ActiveCell;
            
            if(currentCell.Column == selectionGrid.DisplayLayout.Bands[0].Columns[Convert.ToInt32(SelectionDataTableColumns.ReadyReportsOptions, CultureInfo.InvariantCulture)])
            {
                String[] listItems = null;
                // The field is looked up in UniqueFields by the cell's row index. Types are
                // checked as string, then date, then numeric, so a field flagged as more than one
                // type gets the first match.
                if(((FieldInfo)_mainForm.ReportDataSet.SelectionDataTable.UniqueFields[currentCell.Row.Index]).IsStringField == true)
                {
                    listItems = new String[] {"", EnumUtility.GetDescription(ReadyReportsOptions.Filter), EnumUtility.GetDescription(ReadyReportsOptions.Count)};
                }
                else if(((FieldInfo)_mainForm.ReportDataSet.SelectionDataTable.UniqueFields[currentCell.Row.Index]).IsDateField == true)
                {
                    listItems = new String[] {"", EnumUtility.GetDescription(ReadyReportsOptions.Date), EnumUtility.GetDescription(ReadyReportsOptions.Count)};
                }
                else if(((FieldInfo)_mainForm.ReportDataSet.SelectionDataTable.UniqueFields[currentCell.Row.Index]).IsNumericField == true)
                {
                    listItems = new String[] {"", EnumUtility.GetDescription(ReadyReportsOptions.Sum), EnumUtility.GetDescription(ReadyReportsOptions.Count), EnumUtility.GetDescription(ReadyReportsOptions.Average)};
                }   
                // When no type matches, no cell list is set and the column's full list from
                // InitializeLayout applies.
                if(listItems != null)
                {
                    ValueList availableOptions = new ValueList();
                    availableOptions.Key = "Aggregate";
                    foreach(String listItem in listItems)
                    {
                        ValueListItem currentListItemListItem = new ValueListItem();
                        currentListItemListItem.DataValue = listItem;
                        currentListItemListItem.DisplayText = listItem;
                        availableOptions.ValueListItems.Add(currentListItemListItem);
                    }
                    // The list is set on this cell only and takes the place of the column list for
                    // it.
                    currentCell.ValueList = availableOptions;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds the fields behind data to the selection. It returns false when the schema could not
        /// be loaded or a ReportDataException ended the add. A table or view node adds each of its
        /// fields, and a field node or CriteriaFieldInfo adds one. Data of any other type adds
        /// nothing, yet returns true once LoadSchema succeeds.
        /// </summary>
        public static Boolean AddNode(DataNavigatorUserInterface mainForm, Object data)
        {
            Boolean valid = true;
            UltraGrid selectionGrid = mainForm.SelectionGrid;
            UserPreferences userPreferences = mainForm.UserPreferences;
            ReportDataSet reportDataSet = mainForm.ReportDataSet;
            SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;

            //load the schema to ensure it's available... declarative is not available otherwise
            if (SchemaUltraTreeView.LoadSchema(mainForm, data))
            {
                // Grid painting is suspended across all additions and resumed by the EndUpdate
                // after the branches.
                selectionGrid.BeginUpdate();
                if (data is UltraTableTreeNode)
                {
                    StringCollection warnings = new StringCollection();
                    UltraTableTreeNode ultraTableTreeNode = (UltraTableTreeNode)data;
                    TableInfo tableInfo = (TableInfo)ultraTableTreeNode.Tag;
                    try
                    {
                        // Fields that are excluded or already present are skipped, and their
                        // messages are kept only when DisplayInvalidFieldsWarning is on. Any other
                        // ReportDataException ends the loop: fields added before it stay, and
                        // later ones are not tried.
                        foreach (FieldInfo fieldInfo in tableInfo.Fields)
                        {
                            try
                            {
                                SelectionUltraGrid.AddField(fieldInfo, mainForm);
                                // Buttons are enabled after each field that was added
                                // successfully.
                                mainForm.EnableButtons();
                            }
                            catch (ReportDataExcludeFieldException reportDataExcludeFieldException)
                            {
                                 if (userPreferences.DisplayInvalidFieldsWarning == true)
                                {
                                     warnings.Add(reportDataExcludeFieldException.Message);
                                }
                            }
                            catch (ReportDataFieldAlreadyPresentException reportDataFieldAlreadyPresentException)
                            {
                                 if (userPreferences.DisplayInvalidFieldsWarning == true)
                                {
                                     warnings.Add(reportDataFieldAlreadyPresentException.Message);
                                }
                            }
                        }
                        // All collected warnings are shown in one box: a header naming the table,
                        // a blank line, then one warning per line.
                        if (warnings.Count > 0)
                        {
                            String warning = String.Format("The following warning(s) were encountered when adding fields from the table {0}:{1}{2}", tableInfo.TableName.FullName, Environment.NewLine, Environment.NewLine);
                            foreach (String currentWarning in warnings)
                            {
                                warning = String.Concat(warning, String.Format("{0}{1}", currentWarning, Environment.NewLine));
                            }
                            SelectionUltraGrid.DisplaySelectionWarning(warning);
                        }
                    }
                    catch (ReportDataException reportDataException)
                    {
                        SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
                        valid = false;
                    }
                    // The grid is rebound to the selection table whether or not an error occurred.
                    selectionGrid.DataSource = selectionDataTable;
                }
                else if (data is UltraViewTreeNode)
                {
                    // Same steps as the table branch, taking the fields from a ViewInfo and naming
                    // the view in the warning header.
                    StringCollection warnings = new StringCollection();
                    UltraViewTreeNode ultraViewTreeNode = (UltraViewTreeNode)data;
                    ViewInfo viewInfo = (ViewInfo)ultraViewTreeNode.Tag;
                    try
                    {
                        foreach (FieldInfo fieldInfo in viewInfo.Fields)
                        {
                            try
                            {
                                SelectionUltraGrid.AddField(fieldInfo, mainForm);
                                mainForm.EnableButtons();
                            }
                            catch (ReportDataExcludeFieldException reportDataExcludeFieldException)
                            {
                                if (userPreferences.DisplayInvalidFieldsWarning == true)
                                {
                                    warnings.Add(reportDataExcludeFieldException.Message);
                                }
                            }
                            catch (ReportDataFieldAlreadyPresentException reportDataFieldAlreadyPresentException)
                            {
                                if (userPreferences.DisplayInvalidFieldsWarning == true)
                                {
                                    warnings.Add(reportDataFieldAlreadyPresentException.Message);
                                }
                            }
                        }
                        if (warnings.Count > 0)
                        {
                            String warning = String.Format("The following warning(s) were encountered when adding fields from the view {0}:{1}{2}", viewInfo.ViewName.FullName, Environment.NewLine, Environment.NewLine);
                            foreach (String currentWarning in warnings)
                            {
                                warning = String.Concat(warning, String.Format("{0}{1}", currentWarning, Environment.NewLine));
                            }
                            SelectionUltraGrid.DisplaySelectionWarning(warning);
                        }
                    }
                    catch (ReportDataException reportDataException)
                    {
                        SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
                        valid = false;
                    }
                    selectionGrid.DataSource = selectionDataTable;
                }
                else if (data is UltraFieldTreeNode || data is CriteriaFieldInfo)
                {
                    FieldInfo fieldInfo = null;
                    // A tree node carries its FieldInfo in Tag, while a CriteriaFieldInfo exposes
                    // it as a property.
                    if (data is UltraFieldTreeNode)
                    {
                        UltraFieldTreeNode ultraFieldTreeNode = (UltraFieldTreeNode)data;
                        fieldInfo = (FieldInfo)ultraFieldTreeNode.Tag;
                    }
                    else
                    {
                        CriteriaFieldInfo criteriaFieldInfo = (CriteriaFieldInfo)data;
                        fieldInfo = criteriaFieldInfo.FieldInfo;
                    }
                    try
                    {
                        SelectionUltraGrid.AddField(fieldInfo, mainForm);
                        mainForm.EnableButtons();
                    }
                    catch (ReportDataExcludeFieldException reportDataExcludeFieldException)
                    {
                        if (userPreferences.DisplayInvalidFieldsWarning == true)
                        {
                            SelectionUltraGrid.DisplaySelectionWarning(reportDataExcludeFieldException.Message);
                        }
                    }
                    catch (ReportDataFieldAlreadyPresentException reportDataFieldAlreadyPresentException)
                    {
                        if (userPreferences.DisplayInvalidFieldsWarning == true)
                        {
                            SelectionUltraGrid.DisplaySelectionWarning(reportDataFieldAlreadyPresentException.Message);
                        }
                    }
                    catch (ReportDataException reportDataException)
                    {
                        SelectionUltraGrid.DisplaySelectionError(reportDataException.Message);
                        valid = false;
                    }
                    selectionGrid.DataSource = selectionDataTable;
                }
                selectionGrid.EndUpdate();
            }
            else
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Subscribes the handlers to one grid. Calling it again on the same grid adds a second
        /// subscription, and every handler would then run twice.
        /// </summary>
        public static void InitializeGridEvents(UltraGrid selectionGrid)
        {
            selectionGrid.DragEnter += new DragEventHandler(SelectionUltraGrid_DragEnter);
            selectionGrid.DragDrop += new DragEventHandler(SelectionUltraGrid_DragDrop);
            selectionGrid.InitializeLayout += new InitializeLayoutEventHandler(SelectionUltraGrid_InitializeLayout);
            selectionGrid.CellChange += new CellEventHandler(SelectionUltraGrid_CellChange);
            selectionGrid.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler(SelectionUltraGrid_BeforeRowsDeleted);
            selectionGrid.SelectionDrag += new CancelEventHandler(SelectionUltraGrid_SelectionDrag);
            selectionGrid.MouseDown += new MouseEventHandler(selectionGrid_MouseDown);
            selectionGrid.BeforeEnterEditMode +=new CancelEventHandler(selectionGrid_BeforeEnterEditMode);
        }

        /// <summary>
        /// The buttons share their handlers with the menu items from CreateContextMenu, and those
        /// handlers read MainForm, which must be set first.
        /// </summary>
        public static void InitializeButtonEvents(UltraButton moveSelectionRowUp, UltraButton moveSelectionRowDown, UltraButton removeSelectionRow)
        {
            moveSelectionRowUp.Click += new EventHandler(moveSelectionRowUp_Click);
            moveSelectionRowDown.Click += new EventHandler(moveSelectionRowDown_Click);
            removeSelectionRow.Click += new EventHandler(removeSelectionRow_Click);
        }

        /// <summary>
        /// Appends the three items in the order up, down, remove. selectionGrid_MouseDown addresses
        /// them as items 0, 1 and 2, so they must be the first items of the grid's context menu.
        /// </summary>
        public static void CreateContextMenu(ContextMenu contextMenu)
        {
            MenuItem moveSelectionRowUpMenuItem = new MenuItem("Move Row Up");
            moveSelectionRowUpMenuItem.Click += new EventHandler(moveSelectionRowUp_Click);
            MenuItem moveSelectionRowDownMenuItem = new MenuItem("Move Row Down");
            moveSelectionRowDownMenuItem.Click += new EventHandler(moveSelectionRowDown_Click);
            MenuItem removeSelectionRowMenuItem = new MenuItem("Remove Selected Row");
            removeSelectionRowMenuItem.Click += new EventHandler(removeSelectionRow_Click);
            contextMenu.MenuItems.AddRange(new MenuItem[] { moveSelectionRowUpMenuItem, moveSelectionRowDownMenuItem, removeSelectionRowMenuItem});

        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Shared by every grid this class wires up. It is read by the move and remove handlers and
        /// by selectionGrid_BeforeEnterEditMode, while the drag, drop, delete and right-click
        /// handlers find their form through FindForm instead.
        /// </summary>
        private static DataNavigatorUserInterface _mainForm = null;
        /// <summary>
        /// A plain get and set with no checks; the value is null until it is set.
        /// </summary>
        public static DataNavigatorUserInterface MainForm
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
    }
}
