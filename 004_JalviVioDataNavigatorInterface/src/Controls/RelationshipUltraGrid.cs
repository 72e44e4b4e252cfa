using System;
using System.Windows.Forms;
using System.Globalization;

using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinTree;

using JalviVio.ReportEngine;

using JalviVio.DataNavigatorInterface.Forms;

using ColumnStyle = Infragistics.Win.UltraWinGrid.ColumnStyle;

namespace JalviVio.DataNavigatorInterface.Controls
{
	/// <summary>
	/// Used to handle displaying the Relationship data in a grid.
	/// </summary>
	public sealed class RelationshipUltraGrid
	{
		/// <summary>
		/// Shared by every button and menu handler, so it must be set before any of them fire; grid
		/// events use FindForm instead.
		/// </summary>
		private static JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface _mainForm = null; 

		public static JalviVio.DataNavigatorInterface.Forms.DataNavigatorUserInterface MainForm
		{
			get { return _mainForm; }
			set { _mainForm = value; }
		}

		private RelationshipUltraGrid()
		{
		}

		/// <summary>
		/// Displays a warning message.
		/// </summary>
		/// <param name="warning">Message to be displayed.</param>
		private static void DisplayRelationshipWarning( string warning )
		{
			MessageBox.Show( warning, "Relationship Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}

		/// <summary>
		/// Displays an error message.
		/// </summary>
		/// <param name="error">Message to be displayed.</param>
		private static void DisplayRelationshipError( string error )
		{
			MessageBox.Show( error, "Relationship Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
		}

		/// <summary>
		/// Deletes one or more rows from the Relationship relationshipDataTable.
		/// </summary>
		/// <param name="selectedRows">The rows to delete.</param>
		/// <param name="relationshipDataTable">The Relationship relationshipDataTable to be modified.</param>
		private static void DeleteRows( SelectedRowsCollection selectedRows, RelationshipDataTable relationshipDataTable )
		{
			// An empty selection shows an error rather than silently doing nothing.
			if ( selectedRows.Count > 0 )
			{
				// Indices are taken first and removed from the highest down, so removing a bound
				// row neither changes the collection being walked nor shifts the later indices.
				foreach ( int rowIndex in SelectionUltraGrid.SelectedIndexesFromLast( selectedRows ) )
				{
					// Each row is removed on its own, so one failure shows its message and the
					// rest are still attempted.
					try
					{
						// Removal goes by the grid row's Index, so the grid rows must stay in the
						// same order as the table rows.
						relationshipDataTable.RemoveRow( rowIndex );
					}
					catch ( ReportDataException ex )
					{
						DisplayRelationshipError( ex.Message );
					}
				}
				// Clearing afterwards keeps rows that were already removed from staying selected.
				selectedRows.Clear();
			}
			else
			{
				DisplayRelationshipError( "Select a row prior to attempting to remove a row." );
			}
		}

		/// <summary>
		/// Identifies the location to drop fields in the Relationship grid.
		/// </summary>
		/// <param name="sender">The Relationship control in which the Field has been dropped.</param>
		/// <param name="e">Information about the drop.</param>
		private static void RelationshipUltraGrid_DragEnter(object sender, DragEventArgs e)
		{
			if ( e.Data.GetDataPresent( typeof( SelectedNodesCollection ) ) )
			{
				SelectedNodesCollection selectedData = (SelectedNodesCollection) e.Data.GetData( typeof( SelectedNodesCollection ) );
				// Only a single tree node may be dropped; dragging two or more shows the no-drop
				// cursor.
				if ( selectedData.Count > 1 )
				{
					e.Effect = DragDropEffects.None;
				}
				else
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			else if ( e.Data.GetDataPresent( typeof( SelectionFieldInfo ) ) )
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Handles dropping Fields into the Relationship grid.
		/// </summary>
		/// <param name="sender">The Relationship control in which the Field has been dropped.</param>
		/// <param name="e">Information about the drop.</param>
		private static void RelationshipUltraGrid_DragDrop(object sender, DragEventArgs e)
		{
			UltraGrid grid = (UltraGrid) sender;

			DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface) grid.FindForm();
			object data = null;

			if ( e.Data.GetDataPresent( typeof( SelectedNodesCollection ) ) )
			{
				SelectedNodesCollection selectedData = (SelectedNodesCollection) e.Data.GetData( typeof( SelectedNodesCollection ) );

				// Nodes are added in order and the loop stops at the first one that fails, so once
				// an error is shown it is not repeated for every node.
				foreach ( UltraTreeNode node in selectedData )
				{
					bool addOK = AddNode(mainForm, node);
					if ( addOK == false )
					{
						break;
					}
				}
			}
			else if ( e.Data.GetDataPresent( typeof( SelectionFieldInfo ) ) )
			{
				data = e.Data.GetData( typeof( SelectionFieldInfo ) );
				AddNode(mainForm, data);
			}
		}

		/// <summary>
		/// Performs the layout of the Relationship grid.
		/// </summary>
		/// <param name="sender">The Relationship grid.</param>
		/// <param name="e">Layout information.</param>
		private static void RelationshipUltraGrid_InitializeLayout(object sender, InitializeLayoutEventArgs e)
		{
			// Columns are looked up by the enum's integer value, so the enum order must match the
			// table's column order.
			UltraGrid grid = (UltraGrid) sender;

			grid.DisplayLayout.AutoFitColumns = true;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32( RelationshipDataTableColumns.PrimaryColumn, CultureInfo.InvariantCulture )].Style = ColumnStyle.Default;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32( RelationshipDataTableColumns.Operator, CultureInfo.InvariantCulture )].Style = ColumnStyle.Default;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32( RelationshipDataTableColumns.ForeignColumn, CultureInfo.InvariantCulture )].Style = ColumnStyle.Default;
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32( RelationshipDataTableColumns.JoinType, CultureInfo.InvariantCulture )].Style = ColumnStyle.Default;

			// The join type column is hidden from the user.
			grid.DisplayLayout.Bands[0].Columns[Convert.ToInt32( RelationshipDataTableColumns.JoinType, CultureInfo.InvariantCulture )].Hidden = true;
		}

		/// <summary>
		/// Handles updating forms changes.
		/// </summary>
		/// <param name="sender">The Relationship grid that sent the message.</param>
		/// <param name="e">Extra data about the event.</param>
		private static void RelationshipUltraGrid_CellChange(object sender, CellEventArgs e)
		{
			// Commits each edit at once, so the bound table changes with every keystroke and not
			// only when the row loses focus.
			e.Cell.Row.Update();
		}

		/// <summary>
		/// Handles updating before removing the row from the grid.
		/// </summary>
		/// <param name="sender">The Relationship grid that sent the message.</param>
		/// <param name="e">Extra data about the event.</param>
		private static void RelationshipUltraGrid_BeforeRowsDeleted(object sender, BeforeRowsDeletedEventArgs e)
		{
			UltraGrid grid = (UltraGrid) sender;
			DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface) grid.FindForm();

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;

			// The grid's own delete is cancelled and the rows are removed through the table, so
			// RemoveRow's checks apply and no second confirmation prompt appears.
			DeleteRows( grid.Selected.Rows, relationshipDataTable );

			e.DisplayPromptMsg = false;
			e.Cancel = true;
		}

		/// <summary>
		/// Shows the Relationship relationshipProperties dialog window with the Relationship information.
		/// </summary>
		/// <param name="sender">The grid that needs the relationshipProperties dialog window.</param>
		/// <param name="e">Extra information about the event.</param>
		private static void RelationshipUltraGrid_DoubleClick( object sender, EventArgs e )
		{
			UltraGrid grid = (UltraGrid) sender;
			DataNavigatorUserInterface mainForm = (DataNavigatorUserInterface) grid.FindForm();

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;

			if ( grid.ActiveRow != null )
			{
				int rowIndex = grid.ActiveRow.Index;
				// The active row's Index is used straight as an index into Relations, which
				// assumes the grid and the table keep the same order.
				RelationshipProperties relationshipProperties = new RelationshipProperties( mainForm, relationshipDataTable.Relations[rowIndex] );
				DialogResult result = relationshipProperties.ShowDialog();
				if ( result == DialogResult.OK )
				{
					grid.BeginUpdate();
					try
					{
						relationshipDataTable.EditRow( rowIndex, relationshipProperties.Relationship );
					}
					catch ( ReportDataRelationshipAlreadyPresentException )
					{
						DisplayRelationshipWarning( "Relationship has already been defined and will not be added a second time." );
					}
					// EndUpdate runs even after a duplicate warning, so the grid is never left
					// frozen; DataSource is then set again to refresh the view.
					grid.EndUpdate( );
					grid.DataSource = relationshipDataTable;
				}
			}
		}

		/// <summary>
		/// Handle the menu item popup handling.
		/// </summary>
		/// <param name="sender">The grid that sent the message.</param>
		/// <param name="e">The event arguments.</param>
		private static void relationshipGrid_MouseDown(object sender, MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Right )
			{
				UltraGrid gridControl = (UltraGrid) sender;
				DataNavigatorUserInterface mainform = (DataNavigatorUserInterface) gridControl.FindForm();

				// These indices must follow the order used in CreateContextMenu: new, import,
				// edit, remove.
				gridControl.ContextMenu.MenuItems[0].Enabled = true;			// new
				gridControl.ContextMenu.MenuItems[1].Enabled = true;			// import
				gridControl.ContextMenu.MenuItems[2].Enabled = false;			// edit
				gridControl.ContextMenu.MenuItems[3].Enabled = false;			// remove
				gridControl.ContextMenu.MenuItems[3].Text = "Remove Selected Row";

				// An active row alone is enough to allow edit and remove, because the delete
				// handler selects the active row before deleting.
				if ( ( gridControl.Selected.Rows.Count > 0 ) || ( gridControl.ActiveRow != null ) )
				{
					gridControl.ContextMenu.MenuItems[2].Enabled = true;
					gridControl.ContextMenu.MenuItems[3].Enabled = true;

					// Only the label changes; with one row or with no selection the singular label
					// set above remains.
					if ( gridControl.Selected.Rows.Count > 1 )
					{
						gridControl.ContextMenu.MenuItems[3].Text = "Remove Selected Rows";
					}
				}
			}
		}

		/// <summary>
		/// Handle the Add New Relationship button.
		/// </summary>
		/// <param name="sender">The new button.</param>
		/// <param name="e">Event arguments.</param>
		private static void btnRelationshipNew_Click( object sender, EventArgs e )
		{
			DataNavigatorUserInterface mainForm = MainForm;
			UltraGrid relationshipGrid = mainForm.RelationshipGrid;

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;

			try
			{
				// ApplicationException from building or showing the dialog is reported as an
				// error; the duplicate case inside only warns.
				RelationshipProperties relationshipProperties = new RelationshipProperties( mainForm );
				DialogResult result = relationshipProperties.ShowDialog();
				if ( result == DialogResult.OK )
				{
					relationshipGrid.BeginUpdate();
					try
					{
						relationshipDataTable.AddRow( relationshipProperties.Relationship );
						// Only runs when AddRow succeeds, so a duplicate leaves the button state
						// as it was.
						mainForm.EnableButtons( );
					}
					catch ( ReportDataRelationshipAlreadyPresentException )
					{
						DisplayRelationshipWarning( "Relationship has already been defined and will not be added a second time." );
					}
					relationshipGrid.EndUpdate( );
					relationshipGrid.DataSource = relationshipDataTable;
				}
			}
			catch ( ApplicationException ex )
			{
				DisplayRelationshipError( ex.Message );
			}
		}

		/// <summary>
		/// Handle the editing of a Relationship entry.
		/// </summary>
		/// <param name="sender">The edit relationshipProperties button.</param>
		/// <param name="e">Event arguments.</param>
		private static void btnRelationshipEdit_Click( object sender, EventArgs e )
		{
			DataNavigatorUserInterface mainForm = MainForm;
			UltraGrid relationshipGrid = mainForm.RelationshipGrid;

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;

			UltraGridRow activeRow = relationshipGrid.ActiveRow;
			int rowIndex = -1;
			if ( activeRow != null )
			{
				rowIndex = activeRow.Index;
			}

			try
			{
				// Checks both bounds because the active row may be gone from the table, or there
				// may be no active row (-1).
				if ( rowIndex < 0 || rowIndex >= relationshipDataTable.Rows.Count)
				{
					throw new ReportDataException( "Select a row prior to attempting to edit a relationship." );
				}

				RelationshipProperties relationshipProperties = new RelationshipProperties( mainForm, relationshipDataTable.Relations[rowIndex] );
				DialogResult result = relationshipProperties.ShowDialog();
				if ( result == DialogResult.OK )
				{
					relationshipGrid.BeginUpdate();
					try
					{
						relationshipDataTable.EditRow( rowIndex, relationshipProperties.Relationship );
					}
					catch ( ReportDataRelationshipAlreadyPresentException )
					{
						DisplayRelationshipWarning( "Relationship has already been defined and will not be added a second time." );
					}
					relationshipGrid.EndUpdate( );
					relationshipGrid.DataSource = relationshipDataTable;
				}
			}
			catch ( ReportDataException ex )
			{
				DisplayRelationshipError( ex.Message );
			}
		}

		/// <summary>
		/// Handle the deletion of a row form the Relationship grid.
		/// </summary>
		/// <param name="sender">The button that initiated the deletion.</param>
		/// <param name="e">Event arguments.</param>
		private static void btnRelationshipDelete_Click( object sender, EventArgs e )
		{
			DataNavigatorUserInterface mainForm = MainForm;
			UltraGrid grid = mainForm.RelationshipGrid;

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;

			if ( grid.ActiveRow != null )
			{
				// Selecting the active row makes sure it is deleted even when no rows were
				// selected explicitly.
				grid.ActiveRow.Selected = true;
			}
			DeleteRows( grid.Selected.Rows, relationshipDataTable );
		}

		/// <summary>
		/// Handle the import of declarative relationships.
		/// </summary>
		/// <param name="sender">The dialog that initiated the declarative import.</param>
		/// <param name="e">Event arguments.</param>
		private static void btnRelationshipImport_Click( object sender, EventArgs e )
		{
			DataNavigatorUserInterface mainForm = MainForm;
			try
			{
				AddDeclarativeRelationships addDeclarativeRelationships = new AddDeclarativeRelationships( mainForm );
				addDeclarativeRelationships.ShowDialog();
				// Runs whatever the dialog result is, since the import may already have changed
				// the table.
				mainForm.EnableButtons( );
			}
			catch ( ReportDataException ex )
			{
				DisplayRelationshipError( ex.Message );
			}
		}

		/// <summary>
		/// Adds the data for an Ultra Tree Node into the Relationship grid.
		/// </summary>
		/// <param name="mainForm">The main form that holds all of the System data previously entered.</param>
		/// <param name="data">The information to be added to the Relationship grid.  This can be either an Ultra Tree node or a Criteria Field. (the right click from the criteria tree)</param>
		public static bool AddNode( DataNavigatorUserInterface mainForm, object data )
		{
			bool retVal = true;

			UltraGrid relationshipGrid = mainForm.RelationshipGrid;
			JalviVio.BEL.UserPreferences userPreferences = mainForm.UserPreferences;

			ReportDataSet reportDataSet = mainForm.ReportDataSet;
			RelationshipDataTable relationshipDataTable = reportDataSet.RelationshipDataTable;
			SelectionDataTable selectionDataTable = reportDataSet.SelectionDataTable;

			// Both checks run even when the first fails, so the user can see both errors; either
			// one stops any field from being added.
			bool userNotifiedOfUnresolvableRelationships = true;

			if ( selectionDataTable.Rows.Count == 0 )
			{
				DisplayRelationshipError( "Cannot add a field to the Relationship panel until the Selection panel has been populated with at least one field." );
				userNotifiedOfUnresolvableRelationships = false;
				retVal = false;
			}

			if ( mainForm.DataSourceInfo.Database.TableCount <= 1 )
			{
				DisplayRelationshipError( "Cannot add a Relationship to a database with only one table." );
				userNotifiedOfUnresolvableRelationships = false;
				retVal = false;
			}

			if ( userNotifiedOfUnresolvableRelationships )
			{
				if ( data is JalviVio.DataNavigatorInterface.Controls.UltraFieldTreeNode || data is JalviVio.DataNavigatorInterface.Controls.CriteriaFieldInfo )
				{
					JalviVio.BEL.DataBaseModel.FieldInfo fieldInfo = null;
					JalviVio.BEL.DataBaseModel.RelationshipInfo addedRelationshipInfo = null;
					int rowIndex = -1;

					if ( data is JalviVio.DataNavigatorInterface.Controls.UltraFieldTreeNode )
					{
						JalviVio.DataNavigatorInterface.Controls.UltraFieldTreeNode ultraFieldTreeNode = (JalviVio.DataNavigatorInterface.Controls.UltraFieldTreeNode) data;
						// Reads the field from Tag instead of the node's Field property, so
						// whoever builds the node must put the FieldInfo in Tag.
						fieldInfo = (JalviVio.BEL.DataBaseModel.FieldInfo) ultraFieldTreeNode.Tag;
					}
					else
					{
						fieldInfo = ((JalviVio.DataNavigatorInterface.Controls.CriteriaFieldInfo) data).FieldInfo;
					}

					if ( fieldInfo.IsViewField )
					{
						DisplayRelationshipError( "Cannot add View fields to Relationship panel." );
						// Returns false on its own path and so skips resetting DataSource at the
						// end.
						return false;
					}

					try
					{
						// Creates a one-sided user-defined equal join from this field with an
						// empty right side, and adds it now so the properties dialog can edit it
						// in place at its row.
						addedRelationshipInfo = new JalviVio.BEL.DataBaseModel.RelationshipInfo( 
							Guid.NewGuid().ToString(),
							fieldInfo.ParentTable.TableName.Catalog,
							fieldInfo.ParentTable.TableName.Schema,
							fieldInfo.ParentTable.TableName.Name,
							fieldInfo.Name,
							"",
							"",
							"",
							"",
							JalviVio.BEL.DataBaseModel.RelationshipType.UserDefined,
							JalviVio.BEL.DataBaseModel.JoinType.InnerJoin,
							JalviVio.BEL.DataBaseModel.OperatorType.Equals );

						relationshipGrid.BeginUpdate();
						try
						{
							relationshipDataTable.AddRow( addedRelationshipInfo );
						}
						finally
						{
							relationshipGrid.EndUpdate();
						}

						// Assumes AddRow appends, so the new row is the last one.
						rowIndex = relationshipDataTable.Relations.Count - 1;

						RelationshipProperties relationshipProperties = new RelationshipProperties( mainForm, relationshipDataTable.Relations[rowIndex] );
						DialogResult result = relationshipProperties.ShowDialog();
						if ( result == DialogResult.OK )
						{
							relationshipGrid.BeginUpdate();
							try
							{
								relationshipDataTable.EditRow( rowIndex, relationshipProperties.Relationship );
							}
							finally
							{
								relationshipGrid.EndUpdate( );
							}

							mainForm.EnableButtons();
						}
						else
						{
							// On cancel, the placeholder row added above is removed again, so an
							// unfinished relationship never stays in the table.
							relationshipDataTable.RemoveRow( rowIndex );
						}
					}
					catch ( ReportDataRelationshipAlreadyPresentException )
					{
						DisplayRelationshipWarning( "Relationship has already been defined and will not be added a second time." );
						if ( rowIndex >= 0 )
						{
							relationshipDataTable.RemoveRow( rowIndex );
						}
						retVal = false;
					}
					relationshipGrid.DataSource = relationshipDataTable;
 
				}
				else if ( data is JalviVio.DataNavigatorInterface.Controls.UltraViewTreeNode || data is JalviVio.DataNavigatorInterface.Controls.UltraTableTreeNode )
				{
					DisplayRelationshipError( "Cannot add Tables or Views to Relationship panel.  Only single Fields can be added to Relationship panel." );
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Hook up the grid control and build the button to handle 
		/// the various actions on the Relationship grid.
		/// </summary>
		/// <param name="relationshipGrid">The grid to setup the button actions for.</param>
		public static void InitializeGridEvents ( UltraGrid relationshipGrid )
		{
			// Each call adds another set of handlers, so calling it twice on the same grid makes
			// every event run twice.
			relationshipGrid.DragEnter += new DragEventHandler( RelationshipUltraGrid_DragEnter );
			relationshipGrid.DragDrop += new DragEventHandler( RelationshipUltraGrid_DragDrop );

			relationshipGrid.InitializeLayout += new InitializeLayoutEventHandler( RelationshipUltraGrid_InitializeLayout );
			relationshipGrid.CellChange += new CellEventHandler( RelationshipUltraGrid_CellChange );
			relationshipGrid.BeforeRowsDeleted += new BeforeRowsDeletedEventHandler( RelationshipUltraGrid_BeforeRowsDeleted );
			relationshipGrid.DoubleClick += new EventHandler(RelationshipUltraGrid_DoubleClick);

			relationshipGrid.MouseDown += new MouseEventHandler(relationshipGrid_MouseDown);
		}

		public static void InitializeButtonEvents ( UltraButton btnRelationshipNew, UltraButton btnRelationshipEdit, UltraButton btnRelationshipDelete, UltraButton btnRelationshipImport )
		{
			btnRelationshipNew.Click += new EventHandler(btnRelationshipNew_Click);
			btnRelationshipEdit.Click += new EventHandler(btnRelationshipEdit_Click);
			btnRelationshipDelete.Click += new EventHandler(btnRelationshipDelete_Click);
			btnRelationshipImport.Click += new EventHandler(btnRelationshipImport_Click);
		}

		public static void CreateContextMenu ( ContextMenu contextMenu )
		{
			MenuItem menuItemNew = new MenuItem( "Add User Defined Relationship..." );
			menuItemNew.Click += new EventHandler( btnRelationshipNew_Click );

			MenuItem menuItemImport = new MenuItem( "Add Declarative Relationship..." );
			menuItemImport.Click += new EventHandler( btnRelationshipImport_Click );

			MenuItem menuItemEdit = new MenuItem( "Edit User Defined Relationship..." );
			menuItemEdit.Click += new EventHandler( btnRelationshipEdit_Click );

			MenuItem menuItemRemove = new MenuItem( "Remove Selected Row" );
			menuItemRemove.Click += new EventHandler( btnRelationshipDelete_Click );

			// The order here sets the indices that relationshipGrid_MouseDown enables and
			// relabels: 0 new, 1 import, 2 edit, 3 remove.
			contextMenu.MenuItems.AddRange( new MenuItem [] { menuItemNew, menuItemImport, menuItemEdit, menuItemRemove } );
		}
	}
}
