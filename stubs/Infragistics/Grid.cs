// Stand-in for the Infragistics WinForms grid (UltraGrid), built on the WinForms DataGridView in
// virtual mode over a DataTable: grid row i is always table row i (no sorting, filtering or
// new-row placeholder), edits are written to the DataRow, and the DataTable's events keep the rows
// in step. Column and per-cell state live in the layout and row objects and survive re-binding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinGrid
{
	/// <summary>
	/// Binds a DataTable to a virtual-mode DataGridView, so the grid holds no cell values of its
	/// own. Cell values are read from and written to the DataRow only when the base grid asks, and
	/// cells with a ValueList are translated between display text and data value on the way.
	/// Settings on the layout, band, column and header objects call back into the grid, which
	/// restyles a column or rebuilds it when its Style or ValueList changes. Row and cell objects
	/// are made only on first request and are cached per DataRow and column, which is what lets
	/// per-cell state outlive re-binding. The library UltraGrid is not a DataGridView, so members
	/// inherited from DataGridView here, such as RowCount, Columns, CurrentCell and SelectedRows,
	/// have no counterpart on it.
	/// </summary>
	public enum AllowColMoving { Default, NotAllowed, WithinBand, WithinGroup }
	public enum AllowColSwapping { Default, NotAllowed, WithinBand, WithinGroup }
	public enum ColumnStyle { Default, Edit, CheckBox, DropDown, DropDownList, DropDownValidate, EditButton }
	public enum RowLayoutSizing { Default, None, Horizontal, Vertical, Both }
	public enum SelectType { Default, None, Single, SingleAutoDrag, Extended, ExtendedAutoDrag }
	public enum SiblingRow { First, Last, Next, Previous }
	public enum UltraGridAction { ToggleRowSel, UpdateData }

	public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
	public delegate void CellEventHandler(object sender, CellEventArgs e);
	public delegate void BeforeRowsDeletedEventHandler(object sender, BeforeRowsDeletedEventArgs e);

	public class InitializeLayoutEventArgs : EventArgs
	{
	}

	public class CellEventArgs : EventArgs
	{
		internal CellEventArgs(UltraGridCell cell) { Cell = cell; }
		public UltraGridCell Cell { get; }
	}

	public class BeforeRowsDeletedEventArgs : CancelEventArgs
	{
		internal BeforeRowsDeletedEventArgs() { DisplayPromptMsg = true; }
		public bool DisplayPromptMsg { get; set; }
	}

	public class UltraGrid : DataGridView
	{
		readonly UltraGridLayout _layout = new UltraGridLayout();
		readonly LayoutsCollection _layouts = new LayoutsCollection();
		readonly RowsCollection _rows;
		readonly Selected _selected;
		readonly Dictionary<DataRow, UltraGridRow> _rowObjects = new Dictionary<DataRow, UltraGridRow>();
		object _dataSource;
		DataTable _table, _lastTable;
		int _updateDepth;
		bool _refreshPending;
		Control _editingControl;
		bool _listDropped, _clickedCurrent;
		Point _dragStart = Point.Empty;
		bool _dragArmed;

		public UltraGrid()
		{
			_layout.Grid = this;
			_rows = new RowsCollection(this);
			_selected = new Selected(this);
			VirtualMode = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			RowHeadersWidth = 24;
			EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
			// An own binding context: Mono re-binds (ending the edit) when an inherited one appears.
			BindingContext = new BindingContext();
		}

		public event InitializeLayoutEventHandler InitializeLayout;
		public event CellEventHandler CellChange;
		public event CellEventHandler AfterCellUpdate;
		public event CellEventHandler AfterCellListCloseUp;
		public event CellEventHandler ClickCellButton;
		public event BeforeRowsDeletedEventHandler BeforeRowsDeleted;
		public event CancelEventHandler BeforeEnterEditMode;
		public event EventHandler AfterExitEditMode;
		public event CancelEventHandler SelectionDrag;

		public UltraGridLayout DisplayLayout { get { return _layout; } }
		public LayoutsCollection Layouts { get { return _layouts; } }
		public new RowsCollection Rows { get { return _rows; } }
		public Selected Selected { get { return _selected; } }
		/// <summary>
		/// Nothing in this grid reads ImageList or SupportThemes; they are only stored. In the
		/// library grid these settings affect how the grid is drawn.
		/// </summary>
		public ImageList ImageList { get; set; }
		public bool SupportThemes { get; set; }
		internal DataTable Table { get { return _table; } }

		/// <summary>A DataTable (or a DataView, shown through its table). Every non-null assignment
		/// rebuilds the columns and raises InitializeLayout, even for the table already shown.</summary>
		public new object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (IsCurrentCellInEditMode) EndEdit();
				DataTable table = value is DataView ? ((DataView)value).Table : value as DataTable;
				if (_table != table)
				{
					Unhook();
					if (table != null && table != _lastTable) _rowObjects.Clear();
					if (table != null)
					{
						table.RowChanged += Table_RowChanged;
						table.RowDeleted += Table_RowDeleted;
						table.TableCleared += Table_Cleared;
					}
				}
				_dataSource = value;
				_table = table;
				if (table != null) _lastTable = table;
				base.RowCount = 0;
				Columns.Clear();
				if (_table == null) return;
				foreach (DataColumn dataColumn in _table.Columns)
					Columns.Add(CreateColumn(dataColumn.Ordinal));
				RefreshRows();
				if (InitializeLayout != null) InitializeLayout(this, new InitializeLayoutEventArgs());
				ApplyLayout();
			}
		}

		void Unhook()
		{
			if (_table == null) return;
			_table.RowChanged -= Table_RowChanged;
			_table.RowDeleted -= Table_RowDeleted;
			_table.TableCleared -= Table_Cleared;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) { Unhook(); _table = null; }
			base.Dispose(disposing);
		}

		public void BeginUpdate() { _updateDepth++; }

		public void EndUpdate()
		{
			if (_updateDepth > 0) _updateDepth--;
			if (_updateDepth == 0 && _refreshPending) RefreshRows();
		}

		/// <summary>Commits the cell being edited to the data source.</summary>
		public void UpdateData()
		{
			if (IsCurrentCellInEditMode) EndEdit();
			Invalidate();
		}

		public void PerformAction(UltraGridAction action)
		{
			switch (action)
			{
				case UltraGridAction.ToggleRowSel:
					UltraGridRow row = ActiveRow;
					if (row != null) row.Selected = !row.Selected;
					break;
				case UltraGridAction.UpdateData:
					UpdateData();
					break;
			}
		}

		public UltraGridRow ActiveRow
		{
			get { return CurrentCell == null || _table == null ? null : GetRow(CurrentCell.RowIndex); }
			set
			{
				// Activating a row leaves the selection as it was (the grid would select it).
				List<int> selected = SelectedIndexes();
				if (value == null) CurrentCell = null;
				else
				{
					DataGridViewCell first = null;
					foreach (DataGridViewCell cell in base.Rows[value.Index].Cells)
						if (cell.Visible) { first = cell; break; }
					CurrentCell = first;
				}
				ClearSelection();
				foreach (int index in selected)
					if (index < base.Rows.Count) base.Rows[index].Selected = true;
			}
		}

		public UltraGridCell ActiveCell
		{
			get { return CurrentCell == null || _table == null ? null : GetRow(CurrentCell.RowIndex).Cells[CurrentCell.ColumnIndex]; }
		}

		internal List<int> SelectedIndexes()
		{
			List<int> indexes = new List<int>();
			foreach (DataGridViewRow row in SelectedRows) indexes.Add(row.Index);
			indexes.Sort();
			indexes.Reverse();
			return indexes;
		}

		internal UltraGridRow GetRow(int index)
		{
			DataRow dataRow = _table.Rows[index];
			UltraGridRow row;
			if (!_rowObjects.TryGetValue(dataRow, out row))
			{
				row = new UltraGridRow(this, dataRow);
				_rowObjects.Add(dataRow, row);
			}
			return row;
		}

		/// <summary>The row object of a row, if one was made (painting makes none).</summary>
		UltraGridRow FindRow(int index)
		{
			UltraGridRow row;
			return _rowObjects.TryGetValue(_table.Rows[index], out row) ? row : null;
		}

		UltraGridCell FindCell(int rowIndex, int columnIndex)
		{
			UltraGridRow row = FindRow(rowIndex);
			return row == null ? null : row.FindCell(columnIndex);
		}

		internal UltraGridColumn LayoutColumn(int index) { return _layout.Bands[0].Columns[index]; }

		void RefreshRows()
		{
			if (_updateDepth > 0) { _refreshPending = true; return; }
			_refreshPending = false;
			if (_table == null) return;
			int count = _table.Rows.Count;
			if (base.RowCount != count)
			{
				if (IsCurrentCellInEditMode) CancelEdit();
				base.RowCount = count;
			}
			Invalidate();
		}

		void Table_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (e.Action == DataRowAction.Add || e.Action == DataRowAction.Rollback || e.Action == DataRowAction.Commit) RefreshRows();
			else if (_updateDepth == 0) Invalidate();
			else _refreshPending = true;
		}

		void Table_RowDeleted(object sender, DataRowChangeEventArgs e)
		{
			_rowObjects.Remove(e.Row);
			RefreshRows();
		}

		void Table_Cleared(object sender, DataTableClearEventArgs e)
		{
			_rowObjects.Clear();
			RefreshRows();
		}

		// ---- columns ----

		DataGridViewColumn CreateColumn(int index)
		{
			UltraGridColumn layoutColumn = LayoutColumn(index);
			DataColumn dataColumn = _table.Columns[index];
			ColumnStyle style = layoutColumn.Style;
			DataGridViewColumn column;
			if (style == ColumnStyle.CheckBox || (style == ColumnStyle.Default && layoutColumn.ValueList == null && dataColumn.DataType == typeof(bool)))
				column = new DataGridViewCheckBoxColumn();
			else if (style == ColumnStyle.EditButton)
				column = new DataGridViewButtonColumn();
			else if (style == ColumnStyle.DropDown || style == ColumnStyle.DropDownList || style == ColumnStyle.DropDownValidate
				|| (style == ColumnStyle.Default && layoutColumn.ValueList != null))
			{
				DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
				combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.DropDownButton;
				combo.FlatStyle = FlatStyle.Flat;
				combo.Items.AddRange(DisplayTexts(layoutColumn.ValueList as ValueList));
				column = combo;
			}
			else
				column = new DataGridViewTextBoxColumn();
			column.Name = dataColumn.ColumnName;
			column.HeaderText = dataColumn.Caption;
			column.SortMode = DataGridViewColumnSortMode.NotSortable;
			column.ReadOnly = dataColumn.ReadOnly;
			column.ValueType = column is DataGridViewCheckBoxColumn ? typeof(bool)
				: column is DataGridViewTextBoxColumn ? dataColumn.DataType : typeof(string);
			return column;
		}

		static object[] DisplayTexts(ValueList list)
		{
			List<object> texts = new List<object>();
			if (list != null)
				foreach (ValueListItem item in list.ValueListItems)
					if (!texts.Contains(item.ToString())) texts.Add(item.ToString());
			return texts.ToArray();
		}

		/// <summary>Rebuilds one column after its Style or ValueList changed.</summary>
		internal void ReplaceColumn(int index)
		{
			if (_table == null || index >= Columns.Count) return;
			if (IsCurrentCellInEditMode) EndEdit();
			DataGridViewColumn column = CreateColumn(index);
			if (column.GetType() == Columns[index].GetType() && !(column is DataGridViewComboBoxColumn)) return;
			Columns.RemoveAt(index);
			Columns.Insert(index, column);
			ApplyColumn(index);
		}

		internal void ApplyColumn(int index)
		{
			if (_table == null || index >= Columns.Count) return;
			UltraGridColumn layoutColumn = LayoutColumn(index);
			DataGridViewColumn column = Columns[index];
			column.Visible = !layoutColumn.Hidden;
			if (layoutColumn.Width > 0) column.Width = layoutColumn.Width;
			column.AutoSizeMode = _layout.AutoFitColumns ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.NotSet;
			column.Frozen = _layout.UseFixedHeaders && layoutColumn.Header.Fixed;
			if (!layoutColumn.CellAppearance.ForeColor.IsEmpty) column.DefaultCellStyle.ForeColor = layoutColumn.CellAppearance.ForeColor;
			if (!layoutColumn.CellAppearance.BackColor.IsEmpty) column.DefaultCellStyle.BackColor = layoutColumn.CellAppearance.BackColor;
		}

		internal void ApplyLayout()
		{
			UltraGridOverride o = _layout.Override;
			MultiSelect = o.MaxSelectedRows != 1 && (o.SelectTypeRow == SelectType.Default || o.SelectTypeRow == SelectType.Extended || o.SelectTypeRow == SelectType.ExtendedAutoDrag);
			AllowUserToOrderColumns = o.AllowColMoving != AllowColMoving.NotAllowed;
			if (o.RowAlternateAppearance != null && !o.RowAlternateAppearance.BackColor.IsEmpty)
				AlternatingRowsDefaultCellStyle.BackColor = o.RowAlternateAppearance.BackColor;
			if (_layout.Appearance != null && !_layout.Appearance.BackColor.IsEmpty)
				BackgroundColor = _layout.Appearance.BackColor;
			int lines = Math.Max(1, _layout.Bands[0].ColHeaderLines);
			ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			ColumnHeadersHeight = lines * (Font.Height + 2) + 6;
			for (int i = 0; i < Columns.Count; i++) ApplyColumn(i);
			// Columns fitted to the width leave nothing to scroll to: show them from the first.
			if (_layout.AutoFitColumns && HorizontalScrollBar.Value != 0) { HorizontalScrollBar.Value = 0; OnResize(EventArgs.Empty); }
		}

		// ---- values ----

		IValueList EffectiveList(int rowIndex, int columnIndex)
		{
			UltraGridCell cell = FindCell(rowIndex, columnIndex);
			return cell != null && cell.ValueList != null ? cell.ValueList : LayoutColumn(columnIndex).ValueList;
		}

		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValueNeeded(e);
			if (_table == null || e.RowIndex >= _table.Rows.Count || e.ColumnIndex >= _table.Columns.Count) return;
			object value = _table.Rows[e.RowIndex][e.ColumnIndex];
			if (value == DBNull.Value) value = null;
			DataGridViewColumn column = Columns[e.ColumnIndex];
			if (column is DataGridViewCheckBoxColumn) value = value is bool ? value : false;
			else if (!(column is DataGridViewTextBoxColumn))
			{
				ValueList list = EffectiveList(e.RowIndex, e.ColumnIndex) as ValueList;
				ValueListItem item = list == null ? null : list.Find(value);
				value = item != null ? item.ToString() : Convert.ToString(value);
			}
			e.Value = value;
		}

		protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
		{
			base.OnCellValuePushed(e);
			if (_table == null || e.RowIndex >= _table.Rows.Count) return;
			object value = e.Value;
			if (Columns[e.ColumnIndex] is DataGridViewComboBoxColumn)
			{
				ValueList list = EffectiveList(e.RowIndex, e.ColumnIndex) as ValueList;
				ValueListItem item = list == null ? null : list.FindByText(Convert.ToString(value));
				if (item != null) value = item.DataValue;
			}
			DataRow dataRow = _table.Rows[e.RowIndex];
			object newValue = value == null ? DBNull.Value : value;
			if (object.Equals(dataRow[e.ColumnIndex], newValue)) return;
			try
			{
				dataRow[e.ColumnIndex] = newValue;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Data Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (AfterCellUpdate != null) AfterCellUpdate(this, new CellEventArgs(GetRow(e.RowIndex).Cells[e.ColumnIndex]));
		}

		protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
		{
			// A stored value that is not in a drop-down list is shown blank, as it has no display text.
			e.ThrowException = false;
		}

		protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
		{
			base.OnCellPainting(e);
			if (e.Handled || e.RowIndex < 0 || e.ColumnIndex < 0 || _table == null || e.RowIndex >= _table.Rows.Count) return;
			UltraGridCell cell = FindCell(e.RowIndex, e.ColumnIndex);
			if (cell != null && cell.Hidden)
			{
				e.PaintBackground(e.ClipBounds, (e.State & DataGridViewElementStates.Selected) != 0);
				e.Handled = true;
			}
		}

		// ---- editing events ----

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			base.OnCellBeginEdit(e);
			if (e.Cancel || _table == null) return;
			UltraGridCell cell = FindCell(e.RowIndex, e.ColumnIndex);
			if (cell != null && cell.Hidden) { e.Cancel = true; return; }
			if (BeforeEnterEditMode != null)
			{
				CancelEventArgs args = new CancelEventArgs();
				BeforeEnterEditMode(this, args);
				if (args.Cancel) { e.Cancel = true; return; }
			}
			cell = FindCell(e.RowIndex, e.ColumnIndex);
			if (cell != null && cell.ValueList != null && CurrentCell is DataGridViewComboBoxCell)
			{
				DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)CurrentCell;
				comboCell.Items.Clear();
				comboCell.Items.AddRange(DisplayTexts(cell.ValueList as ValueList));
			}
		}

		protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
		{
			base.OnEditingControlShowing(e);
			DetachEditingControl();
			_editingControl = e.Control;
			if (_editingControl is ComboBox)
			{
				ComboBox combo = (ComboBox)_editingControl;
				combo.DropDown += Combo_DropDown;
				combo.SelectionChangeCommitted += Combo_SelectionChangeCommitted;
				combo.DropDownClosed += Combo_DropDownClosed;
			}
			else if (_editingControl != null)
				_editingControl.TextChanged += Editor_TextChanged;
		}

		void DetachEditingControl()
		{
			if (_editingControl is ComboBox)
			{
				ComboBox combo = (ComboBox)_editingControl;
				combo.DropDown -= Combo_DropDown;
				combo.SelectionChangeCommitted -= Combo_SelectionChangeCommitted;
				combo.DropDownClosed -= Combo_DropDownClosed;
			}
			else if (_editingControl != null)
				_editingControl.TextChanged -= Editor_TextChanged;
			_editingControl = null;
		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			DetachEditingControl();
			base.OnCellEndEdit(e);
			if (AfterExitEditMode != null) AfterExitEditMode(this, EventArgs.Empty);
		}

		void RaiseCellChange()
		{
			if (CellChange != null && CurrentCell != null && IsCurrentCellInEditMode)
				CellChange(this, new CellEventArgs(ActiveCell));
		}

		void Editor_TextChanged(object sender, EventArgs e)
		{
			if (!IsCurrentCellInEditMode) return;
			NotifyCurrentCellDirty(true);
			RaiseCellChange();
		}

		void Combo_DropDown(object sender, EventArgs e)
		{
			_listDropped = true;
			ValueList list = CurrentCell == null ? null : EffectiveList(CurrentCell.RowIndex, CurrentCell.ColumnIndex) as ValueList;
			if (list != null) list.SelectedItemIndex = -1;
		}

		void Combo_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (CurrentCell == null) return;
			ComboBox combo = (ComboBox)sender;
			ValueList list = EffectiveList(CurrentCell.RowIndex, CurrentCell.ColumnIndex) as ValueList;
			if (list != null)
			{
				ValueListItem item = list.FindByText(Convert.ToString(combo.SelectedItem));
				list.SelectedItemIndex = item == null ? -1 : list.ValueListItems.IndexOf(item);
			}
			NotifyCurrentCellDirty(true);
			RaiseCellChange();
			if (!_listDropped) RaiseListCloseUp();
		}

		void Combo_DropDownClosed(object sender, EventArgs e)
		{
			_listDropped = false;
			RaiseListCloseUp();
		}

		void RaiseListCloseUp()
		{
			if (AfterCellListCloseUp != null && CurrentCell != null)
				AfterCellListCloseUp(this, new CellEventArgs(ActiveCell));
		}

		protected override void OnCellContentClick(DataGridViewCellEventArgs e)
		{
			base.OnCellContentClick(e);
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || _table == null) return;
			// A check box cell has toggled its editing value by now.
			if (Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn) { RaiseCellChange(); return; }
			if (!(Columns[e.ColumnIndex] is DataGridViewButtonColumn)) return;
			UltraGridCell cell = GetRow(e.RowIndex).Cells[e.ColumnIndex];
			if (!cell.Hidden && ClickCellButton != null) ClickCellButton(this, new CellEventArgs(cell));
		}

		protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
		{
			_clickedCurrent = CurrentCell != null && CurrentCell.RowIndex == e.RowIndex && CurrentCell.ColumnIndex == e.ColumnIndex;
			base.OnCellMouseDown(e);
		}

		/// <summary>A click on a drop-down cell, or a second click on a text cell, starts editing.</summary>
		protected override void OnCellClick(DataGridViewCellEventArgs e)
		{
			base.OnCellClick(e);
			if (e.RowIndex < 0 || e.ColumnIndex < 0 || IsCurrentCellInEditMode || CurrentCell == null
				|| CurrentCell.RowIndex != e.RowIndex || CurrentCell.ColumnIndex != e.ColumnIndex) return;
			DataGridViewColumn column = Columns[e.ColumnIndex];
			if (column.ReadOnly || column is DataGridViewCheckBoxColumn || column is DataGridViewButtonColumn) return;
			if (column is DataGridViewComboBoxColumn || _clickedCurrent) BeginEdit(true);
		}

		/// <summary>Commits the edit of the current cell when it is in the given row.</summary>
		internal void CommitRow(int rowIndex)
		{
			if (CurrentCell != null && CurrentCell.RowIndex == rowIndex && (IsCurrentCellDirty || IsCurrentCellInEditMode))
				CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		// ---- deleting and dragging ----

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && !IsCurrentCellInEditMode && _table != null && SelectedRows.Count > 0)
			{
				e.Handled = true;
				BeforeRowsDeletedEventArgs args = new BeforeRowsDeletedEventArgs();
				if (BeforeRowsDeleted != null) BeforeRowsDeleted(this, args);
				if (args.Cancel) return;
				if (args.DisplayPromptMsg && MessageBox.Show(this, "Delete the selected rows?", "Delete Rows", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
				foreach (int index in SelectedIndexes()) _table.Rows.RemoveAt(index);
				return;
			}
			base.OnKeyDown(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			HitTestInfo hit = HitTest(e.X, e.Y);
			_dragArmed = e.Button == MouseButtons.Left && hit.RowIndex >= 0 && (hit.Type == DataGridViewHitTestType.Cell || hit.Type == DataGridViewHitTestType.RowHeader)
				&& base.Rows[hit.RowIndex].Selected;
			_dragStart = e.Location;
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && !_dragArmed && hit.RowIndex >= 0 && hit.RowIndex < base.Rows.Count)
				_dragArmed = base.Rows[hit.RowIndex].Selected;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!_dragArmed || (e.Button & MouseButtons.Left) == 0 || IsCurrentCellInEditMode) return;
			Size drag = SystemInformation.DragSize;
			if (Math.Abs(e.X - _dragStart.X) < drag.Width && Math.Abs(e.Y - _dragStart.Y) < drag.Height) return;
			_dragArmed = false;
			if (SelectionDrag != null && SelectedRows.Count > 0) SelectionDrag(this, new CancelEventArgs());
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			_dragArmed = false;
			base.OnMouseUp(e);
		}
	}

	public class UltraGridLayout
	{
		readonly BandsCollection _bands;
		readonly UltraGridOverride _override = new UltraGridOverride();
		readonly ValueListsCollection _valueLists = new ValueListsCollection();
		bool _autoFit, _fixedHeaders;

		public UltraGridLayout() { _bands = new BandsCollection(this); }

		internal UltraGrid Grid { get; set; }
		public Appearance Appearance { get; set; }
		public BandsCollection Bands { get { return _bands; } }
		public UltraGridOverride Override { get { return _override; } }
		public ValueListsCollection ValueLists { get { return _valueLists; } }
		/// <summary>
		/// Both scroll region limits are only stored, and the grid always shows a single scrolling
		/// area. The library grid uses these limits to let the user split the view into several
		/// column and row scroll regions.
		/// </summary>
		public int MaxColScrollRegions { get; set; }
		public int MaxRowScrollRegions { get; set; }
		public bool AutoFitColumns { get { return _autoFit; } set { _autoFit = value; Apply(); } }
		public bool UseFixedHeaders { get { return _fixedHeaders; } set { _fixedHeaders = value; Apply(); } }

		internal void Apply() { if (Grid != null) Grid.ApplyLayout(); }
	}

	/// <summary>
	/// None of these setters calls Apply, unlike the setters on the layout, band and column
	/// objects. A change made here therefore shows only at the next ApplyLayout, which runs when
	/// DataSource is assigned or when AutoFitColumns, UseFixedHeaders or ColHeaderLines is set,
	/// while the library grid applies override changes at once. AllowColSwapping and
	/// AllowRowLayoutCellSizing are never read.
	/// </summary>
	public class UltraGridOverride
	{
		public AllowColMoving AllowColMoving { get; set; }
		public AllowColSwapping AllowColSwapping { get; set; }
		public RowLayoutSizing AllowRowLayoutCellSizing { get; set; }
		public int MaxSelectedRows { get; set; }
		public Appearance RowAlternateAppearance { get; set; }
		public SelectType SelectTypeRow { get; set; }
	}

	/// <summary>Lists kept by key in a layout (the code only asks whether one exists).</summary>
	public class ValueListsCollection
	{
		/// <summary>
		/// Nothing can add to this list, so Exists always returns false in this stub. The library
		/// collection has Add, and lists added there are found by their key.
		/// </summary>
		readonly List<ValueList> _items = new List<ValueList>();
		public bool Exists(string key) { return _items.Exists(v => v.Key == key); }
	}

	/// <summary>Saved layouts of a grid.</summary>
	public class LayoutsCollection
	{
		readonly List<UltraGridLayout> _items = new List<UltraGridLayout>();
		public UltraGridLayout Add(UltraGridLayout layout) { _items.Add(layout); return layout; }
	}

	public class BandsCollection
	{
		readonly UltraGridBand _band;
		internal BandsCollection(UltraGridLayout layout) { _band = new UltraGridBand(layout); }
		/// <summary>The grids show flat tables: there is one band.</summary>
		public UltraGridBand this[int index]
		{
			// Any index other than 0 throws here. The library grid creates further bands for child
			// tables when it shows hierarchical data.
			get { if (index != 0) throw new ArgumentOutOfRangeException("index"); return _band; }
		}
	}

	public class UltraGridBand
	{
		readonly UltraGridLayout _layout;
		readonly ColumnsCollection _columns;
		int _colHeaderLines = 1;

		internal UltraGridBand(UltraGridLayout layout) { _layout = layout; _columns = new ColumnsCollection(layout); }

		public ColumnsCollection Columns { get { return _columns; } }
		public int ColHeaderLines { get { return _colHeaderLines; } set { _colHeaderLines = value; _layout.Apply(); } }
	}

	/// <summary>Columns by ordinal; a column object is made on first use and kept across bindings.</summary>
	public class ColumnsCollection
	{
		readonly UltraGridLayout _layout;
		readonly List<UltraGridColumn> _items = new List<UltraGridColumn>();

		internal ColumnsCollection(UltraGridLayout layout) { _layout = layout; }

		public UltraGridColumn this[int index]
		{
			get
			{
				if (index < 0) throw new ArgumentOutOfRangeException("index");
				while (_items.Count <= index) _items.Add(new UltraGridColumn(_layout, _items.Count));
				return _items[index];
			}
		}
	}

	public class UltraGridColumn
	{
		readonly UltraGridLayout _layout;
		readonly ColumnHeader _header;
		readonly Appearance _cellAppearance = new Appearance();
		readonly Appearance _cellButtonAppearance = new Appearance();
		bool _hidden;
		int _width;
		ColumnStyle _style;
		IValueList _valueList;

		internal UltraGridColumn(UltraGridLayout layout, int index)
		{
			_layout = layout;
			Index = index;
			_header = new ColumnHeader(this);
		}

		public int Index { get; }
		public ColumnHeader Header { get { return _header; } }
		public Appearance CellAppearance { get { return _cellAppearance; } }
		/// <summary>
		/// The grid never applies this appearance to button columns; only CellAppearance's
		/// ForeColor and BackColor reach the column style in ApplyColumn.
		/// </summary>
		public Appearance CellButtonAppearance { get { return _cellButtonAppearance; } }
		public bool Hidden { get { return _hidden; } set { _hidden = value; Apply(); } }
		public int Width { get { return _width; } set { _width = value; Apply(); } }

		public ColumnStyle Style
		{
			get { return _style; }
			set { bool changed = _style != value; _style = value; if (changed && _layout.Grid != null) _layout.Grid.ReplaceColumn(Index); }
		}

		public IValueList ValueList
		{
			get { return _valueList; }
			set { _valueList = value; if (_layout.Grid != null) _layout.Grid.ReplaceColumn(Index); }
		}

		internal void Apply() { if (_layout.Grid != null) _layout.Grid.ApplyColumn(Index); }
	}

	public class ColumnHeader
	{
		readonly UltraGridColumn _column;
		bool _fixed;
		internal ColumnHeader(UltraGridColumn column) { _column = column; }
		public bool Fixed { get { return _fixed; } set { _fixed = value; _column.Apply(); } }
	}

	public class RowsCollection
	{
		readonly UltraGrid _grid;
		internal RowsCollection(UltraGrid grid) { _grid = grid; }

		public int Count { get { return _grid.Table == null ? 0 : _grid.Table.Rows.Count; } }

		public UltraGridRow this[int index]
		{
			get
			{
				if (index < 0 || index >= Count) throw new ArgumentOutOfRangeException("index");
				return _grid.GetRow(index);
			}
		}
	}

	/// <summary>A grid row: the table row it shows, and the per-cell state.</summary>
	public class UltraGridRow
	{
		readonly UltraGrid _grid;
		readonly DataRow _dataRow;
		readonly CellsCollection _cells;
		internal readonly Dictionary<int, UltraGridCell> CellObjects = new Dictionary<int, UltraGridCell>();

		internal UltraGridRow(UltraGrid grid, DataRow dataRow)
		{
			_grid = grid;
			_dataRow = dataRow;
			_cells = new CellsCollection(this);
		}

		internal UltraGrid Grid { get { return _grid; } }

		/// <summary>Position of the row's DataRow in its table (-1 once removed).</summary>
		public int Index { get { return _dataRow.Table.Rows.IndexOf(_dataRow); } }
		public CellsCollection Cells { get { return _cells; } }

		public bool Selected
		{
			get { int i = Index; return i >= 0 && i < _grid.RowCount && ((DataGridView)_grid).Rows[i].Selected; }
			set { int i = Index; if (i >= 0 && i < _grid.RowCount) ((DataGridView)_grid).Rows[i].Selected = value; }
		}

		public bool HasPrevSibling() { return Index > 0; }
		public bool HasNextSibling() { int i = Index; return i >= 0 && i < _grid.Rows.Count - 1; }

		public UltraGridRow GetSibling(SiblingRow sibling)
		{
			int count = _grid.Rows.Count;
			int target = sibling == SiblingRow.First ? 0 : sibling == SiblingRow.Last ? count - 1
				: sibling == SiblingRow.Next ? Index + 1 : Index - 1;
			return target >= 0 && target < count ? _grid.Rows[target] : null;
		}

		/// <summary>Writes the pending edit of this row to the data source.</summary>
		public void Update() { _grid.CommitRow(Index); }

		internal UltraGridCell FindCell(int column)
		{
			UltraGridCell cell;
			return CellObjects.TryGetValue(column, out cell) ? cell : null;
		}
	}

	public class CellsCollection
	{
		readonly UltraGridRow _row;
		internal CellsCollection(UltraGridRow row) { _row = row; }

		public UltraGridCell this[int index]
		{
			get
			{
				UltraGridCell cell = _row.FindCell(index);
				if (cell == null)
				{
					cell = new UltraGridCell(_row, index);
					_row.CellObjects.Add(index, cell);
				}
				return cell;
			}
		}
	}

	public class UltraGridCell
	{
		readonly int _column;
		bool _hidden;

		internal UltraGridCell(UltraGridRow row, int column) { Row = row; _column = column; }

		public UltraGridRow Row { get; }
		public UltraGridColumn Column { get { return Row.Grid.LayoutColumn(_column); } }
		/// <summary>A list for this cell only; it takes precedence over the column's.</summary>
		public IValueList ValueList { get; set; }

		/// <summary>A hidden cell shows nothing and cannot be edited.</summary>
		public bool Hidden
		{
			get { return _hidden; }
			set
			{
				_hidden = value;
				int row = Row.Index;
				if (row >= 0 && row < Row.Grid.RowCount && _column < Row.Grid.ColumnCount) Row.Grid.InvalidateCell(_column, row);
			}
		}
	}

	public class Selected
	{
		readonly UltraGrid _grid;
		internal Selected(UltraGrid grid) { _grid = grid; }
		/// <summary>The selected rows now, highest index first.</summary>
		public SelectedRowsCollection Rows { get { return new SelectedRowsCollection(_grid); } }
	}

	/// <summary>A snapshot of the selected rows, highest index first, so rows can be removed by
	/// index while it is walked.</summary>
	public class SelectedRowsCollection : IEnumerable
	{
		readonly UltraGrid _grid;
		readonly List<UltraGridRow> _rows = new List<UltraGridRow>();

		internal SelectedRowsCollection(UltraGrid grid)
		{
			_grid = grid;
			if (grid.Table != null)
				foreach (int index in grid.SelectedIndexes())
					if (index < grid.Table.Rows.Count) _rows.Add(grid.GetRow(index));
		}

		public int Count { get { return _rows.Count; } }
		public UltraGridRow this[int index] { get { return _rows[index]; } }
		public void Clear() { _rows.Clear(); _grid.ClearSelection(); }
		public IEnumerator GetEnumerator() { return new List<UltraGridRow>(_rows).GetEnumerator(); }
	}
}
