/*
 * Builds and maintains a tree of database metadata: a data source node, then an optional Schemas
 * folder with one node per schema, then Tables and Views folders holding one node per table or
 * view. Table and view nodes start without children, and their fields are read from the Schema
 * object only when a node is first expanded. Every node gets a string key built from object names
 * and a type suffix, which lets RefreshSchema record which nodes were open, rebuild the tree from
 * freshly read metadata and reopen them. The constructor wires the tree's expand, drag and mouse
 * events, and PopulateTreeView must run before expansion or refresh do anything useful, since it
 * stores the data source and schema they read. Right-clicks set the shared context menu's text and
 * enabled items from the types of the selected nodes.
 */
#region Data Navigator - Schema UltraTree View
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Infragistics.Win;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinStatusBar;

using JalviVio.BEL;
using JalviVio.BEL.DataBaseModel;
using JalviVio.SchemaBuilder;
using JalviVio.ReportEngine;

using JalviVio.DataNavigatorInterface.Drawing;
using JalviVio.DataNavigatorInterface.Forms;
#endregion

namespace JalviVio.DataNavigatorInterface.Controls
{
    /// <summary>
    /// Wraps an existing UltraTree rather than deriving from it; all state lives in the fields
    /// below and is set by the constructor and PopulateTreeView.
    /// </summary>
    public class SchemaUltraTreeView 
    {
        #region Constants
        /// <summary>
        /// Folder captions and key suffixes; the same strings are both displayed and appended to
        /// node keys, so changing one changes the keys that RefreshSchema looks up.
        /// </summary>
        private const string RELATED_TABLES = "Related Tables";
        private const string SCHEMAS = "Schemas";
        private const string TABLES = "Tables";
        private const string VIEWS = "Views";
        /// <summary>
        /// Suffixes that keep a field's key under a table apart from the same field's key under a
        /// view.
        /// </summary>
        private const string TABLE_FIELD = "TableField";
        private const string VIEW_FIELD = "ViewField";
        #endregion

        #region Cursor State
        // This is used so many of the operations.
        private void CursorState( System.Windows.Forms.Cursor cursor )
            {
                // Delegates to the main form so every cursor change in this class goes through one
                // place.
                _mainForm.CursorState( cursor );
            }
        #endregion
         
        #region Error Display
        /// <summary>
        /// Shows a warning but does not stop the caller; the tree still shows whatever fields the
        /// table info holds.
        /// </summary>
        private void DisplayTableLoadSchemaError( string message )
        {
            string error = 
                string.Format( CultureInfo.InvariantCulture, "Error occured when reading database schema.\r\nSome or all table information will not be available.\r\n{0}", message );
            MessageBox.Show( error, "Schema Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }

        private void DisplayViewLoadSchemaError( string message )
        {
            string error = 
                string.Format( CultureInfo.InvariantCulture, "Error occured when reading database schema.\r\nSome or all view information will not be available.\r\n{0}", message );
            MessageBox.Show( error, "Schema Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }
        #endregion

        #region Schema Tree View Keys
        /// <summary>
        /// Keys follow "name-suffix", so a schema named S gets "S-Schemas" and its folders
        /// "S-Tables" and "S-Views"; the suffix keeps a schema node and its folders from sharing a
        /// key.
        /// </summary>
        private string MakeSchemaKey( SchemaInfo schemaInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", schemaInfo.Name, SCHEMAS );
        }
            
        private string MakeTablesKey( SchemaInfo schemaInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", schemaInfo.Name, TABLES );
        }
            
        private string MakeViewsKey( SchemaInfo schemaInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", schemaInfo.Name, VIEWS );
        }
            
        /// <summary>
        /// Table and view keys use the object's full name, so a table keeps the same key across a
        /// refresh as long as its name does not change.
        /// </summary>
        private string MakeTableKey( TableInfo tableInfo)
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", tableInfo.TableName.FullName, TABLES );
        }
            
        private string MakeViewKey( ViewInfo viewInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", viewInfo.ViewName.FullName, VIEWS );
        }

        /// <summary>
        /// Field keys rest on the field's own full name, so the same field shown twice under one
        /// suffix would give two nodes the same key.
        /// </summary>
        private string MakeTableFieldKey( FieldInfo fieldInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", fieldInfo.FullName, TABLE_FIELD );
        }
    
        private string MakeViewFieldKey( FieldInfo fieldInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", fieldInfo.FullName, VIEW_FIELD );
        }
            
        private string MakeRelatedTablesFolderKey( TableInfo tableInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", tableInfo.TableName.FullName, RELATED_TABLES );
        }

        /// <summary>
        /// Prefixing with the owning table's name lets the same related table appear under several
        /// tables; for tables with full names A and B the node under A gets key "A-B".
        /// </summary>
        private string MakeRelatedTableKey( TableInfo tableInfo, TableInfo relatedTableInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", tableInfo.TableName.FullName, relatedTableInfo.TableName.FullName );
        }
            
        /// <summary>
        /// Related-table field keys use the owning table's name plus the field's full name, so they
        /// differ from the "-TableField" keys of the same field shown under its own table.
        /// </summary>
        private string MakeRelatedTableFieldKey( TableInfo tableInfo, FieldInfo relatedFieldInfo )
        {
            return string.Format( CultureInfo.InvariantCulture, "{0}-{1}", tableInfo.TableName.FullName, relatedFieldInfo.FullName );
        }
        #endregion

        #region Populate Schema Tree View
        /// <summary>
        /// Fills a table node on its first expansion with a Related Tables folder, if any related
        /// table is found, and then its own fields; later expansions do nothing because of the
        /// HasBeenExpanded check.
        /// </summary>
        private void PopulateTable( UltraTableTreeNode node )
        {
            TableInfo tableInfo = (TableInfo) node.Tag;
            // Guards against adding the children twice; HasBeenExpanded is only set after the
            // children are added, so a ServerException before that point leaves the node to be
            // tried again on the next expand.
            if( !node.HasBeenExpanded )
            {
                try
                {
                    // The current status text is saved so it can be put back once the fields are
                    // loaded.
                    string statusText = _mainForm.StatusBar.Panels["Status"].Text;
                    _mainForm.StatusBar.Panels["Status"].Text = "Retrieving '" + node.Text + "' Table Schema...";
                    _mainForm.StatusBar.Update();
                    // The status bar is repainted before the wait cursor is set so the message
                    // shows while the schema call blocks.
                    CursorState( Cursors.WaitCursor );  
                    try
                    {
                        // Reads the table's fields and related tables into tableInfo itself; a
                        // schema error is reported and swallowed so the node still shows whatever
                        // fields are present.
                        _schema.GetTableInfo( tableInfo );
                    }
                    catch( SchemaErrorException schemaErrorException )
                    {
                        // Table structure unavailable.  Fields will not be displayed in tree view!
                        DisplayTableLoadSchemaError( schemaErrorException.Message );
                        // Let's igonre the error.....
                    }

                    // Add Related Tables ...
                    if( tableInfo.RelatedTables.Count > 0 )
                    {
                        // The folder is built detached and only attached later if at least one
                        // related table was found in the database.
                        UltraTreeNode relatedTablesFolder = new UltraTreeNode( MakeRelatedTablesFolderKey( tableInfo ), RELATED_TABLES );
                            relatedTablesFolder.Override.NodeAppearance.Image = (int) TreeViewImage.SchemaFolderImage;
                        foreach( RelatedTableInfo relatedTableInfo in tableInfo.RelatedTables )
                        {
                            // Related tables are looked up by name in the loaded database; a name
                            // with no match is skipped without a node.
                            TableInfo parentTable = _dataSourceInfo.Database.FindTable( relatedTableInfo.TableName );
                            if( parentTable != null )
                            {
                                //Make sure schema is populated...
                                UltraTableTreeNode parentNode = (UltraTableTreeNode)_treeView.GetNodeByKey( MakeTableKey( parentTable ) );
                                // parentNode is the related table's own node under the Tables
                                // folder, used here only for its caption.
                                _mainForm.StatusBar.Panels["Status"].Text = "Retrieving Related Table '" + parentNode.Text + "' Table Schema...";
                                _mainForm.StatusBar.Update();
                                try
                                {
                                    // Each related table is loaded in full so its fields can be
                                    // listed, even if its own node has never been expanded.
                                    _schema.GetTableInfo( parentTable );
                                }
                                catch( SchemaErrorException schemaErrorException )
                                {
                                    // Table structure unavailable.  Fields will not be displayed in tree view!
                                    DisplayTableLoadSchemaError( schemaErrorException.Message );
                                    // Let's igonre the error.....
                                }
                                // A separate node object is built for the related table, so the
                                // same table can appear both in its folder and under every table
                                // that relates to it.
                                UltraTreeNode relatedTableNode = new UltraTableTreeNode( parentTable );
                                    // Gets a key that combines both table names so it does not
                                    // clash with the related table's own node.
                                    relatedTableNode.Key = MakeRelatedTableKey( tableInfo, parentTable );
                                    relatedTableNode.Override.NodeAppearance.Image = (int)TreeViewImage.ParentTableImage;
                                    relatedTableNode.Tag = parentTable;
                                foreach(FieldInfo fieldInfo in parentTable.Fields )
                                {
                                    UltraTreeNode newNode = new UltraFieldTreeNode( fieldInfo );
                                    if( _mainForm.UserPreferences.UseColumnDescriptions )
                                    {
                                        // Drops the first two characters of the data type's name
                                        // before display; the same rule is used for the table's
                                        // own fields below.
                                        string dataType = fieldInfo.DataType.ToString().Substring(2);
                                        if( fieldInfo.Description.Length > 0 )
                                        {
                                            newNode.Text = string.Format( CultureInfo.InvariantCulture, "{0} - \"{1}\" ({2})", fieldInfo.Name, fieldInfo.Description, dataType );
                                        }
                                        else
                                        {
                                            newNode.Text = string.Format( CultureInfo.InvariantCulture, "{0} ({1})", fieldInfo.Name, dataType );
                                        }
                                    }
                                    else
                                    {
                                        newNode.Text = fieldInfo.Name;
                                    }
                                    // The key uses the owning table's name, not the related
                                    // table's, so fields of one related table shown under two
                                    // different tables still get distinct keys.
                                    newNode.Key = MakeRelatedTableFieldKey( tableInfo, fieldInfo );
                                    newNode.Tag = fieldInfo;
                                    newNode.Override.NodeAppearance.Image = (int) TreeViewImage.ColumnField;
                                    relatedTableNode.Nodes.Add( newNode );
                                }
                                relatedTablesFolder.Nodes.Add( relatedTableNode );
                            }
                        }
                        // An empty folder is left off so tables whose related tables could not be
                        // found show no Related Tables entry.
                        if( relatedTablesFolder.Nodes.Count > 0 )
                            node.Nodes.Add( relatedTablesFolder );
                    }

                    // Continue adding the selected table fields...
                    foreach( FieldInfo fieldInfo in tableInfo.Fields )
                    {
                        // The table's own fields follow the Related Tables folder, so that folder
                        // is always the first child when present.
                        UltraTreeNode newNode = new UltraFieldTreeNode( fieldInfo );
                        if( _mainForm.UserPreferences.UseColumnDescriptions )
                        {
                            string dataType = fieldInfo.DataType.ToString().Substring(2);
                            if( fieldInfo.Description.Length > 0 )
                            {
                                newNode.Text = string.Format( CultureInfo.InvariantCulture, "{0} - \"{1}\" ({2})", fieldInfo.Name, fieldInfo.Description, dataType );
                            }
                            else
                            {
                                newNode.Text = string.Format( CultureInfo.InvariantCulture, "{0} ({1})", fieldInfo.Name, dataType );
                            }
                        }
                        else
                        {
                            newNode.Text = fieldInfo.Name;
                        }
                        // Uses the plain field key; the field nodes under a related table use the
                        // table-prefixed form instead.
                        newNode.Key = MakeTableFieldKey( fieldInfo );
                        newNode.Tag = fieldInfo;
                        newNode.Override.NodeAppearance.Image = (int) TreeViewImage.ColumnField;
                        node.Nodes.Add( newNode );
                    }

                    // Marks the node as filled so BeforeExpand will not add the fields again.
                    node.HasBeenExpanded = true;
                    // Table nodes are created with the indicator forced on so they can be expanded
                    // before their children exist; here it is turned off when nothing was loaded.
                    if( node.Nodes.Count == 0 )
                    {
                        node.Override.ShowExpansionIndicator = ShowExpansionIndicator.Never;    //Stop indicator from being shown
                    }
                    else
                    {
                        node.Override.ShowExpansionIndicator = ShowExpansionIndicator.Always;
                    }

                    // Restores the status text saved before loading began.
                    _mainForm.StatusBar.Panels["Status"].Text = statusText;
                    CursorState( Cursors.Default );
                }
                catch( ServerException serverException )
                {
                    MessageBox.Show( serverException.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                }
            }
        }

        /// <summary>
        /// Fills a view node with its fields on the first expansion, in the same way as
        /// PopulateTable but without related objects or column descriptions.
        /// </summary>
        private void PopulateView( UltraViewTreeNode node )
        {
            ViewInfo viewInfo = (ViewInfo) node.Tag;
            if( !node.HasBeenExpanded )
            {
                try
                {
                    string statusText = _mainForm.StatusBar.Panels["Status"].Text;
                    _mainForm.StatusBar.Panels["Status"].Text = "Retrieving '" + node.Text + "' View Schema...";
                    try
                    {
                        // Loads the view's fields into viewInfo; a schema error is shown and then
                        // ignored so the node is still marked as expanded.
                        _schema.GetViewInfo( viewInfo );
                    }
                    catch( SchemaErrorException schemaErrorException )
                    {
                        // View structure unavailable.  Fields will not be displayed in tree view!
                        DisplayViewLoadSchemaError( schemaErrorException.Message );
                        // Let's igonre the error.....
                    }

                    // Field nodes keep the caption given by the UltraFieldTreeNode constructor;
                    // the description setting is not applied to views.
                    foreach( FieldInfo fieldInfo in viewInfo.Fields )
                    {
                        UltraTreeNode newNode = new UltraFieldTreeNode( fieldInfo );
                        newNode.Key = MakeViewFieldKey( fieldInfo );
                        newNode.Tag = fieldInfo;
                        newNode.Override.NodeAppearance.Image = (int) TreeViewImage.ColumnField;
                        node.Nodes.Add( newNode );
                    }
                    // Set after the children are added so a repeat expand does not duplicate them.
                    node.HasBeenExpanded = true;
                    if( node.Nodes.Count == 0 )
                    {
                        node.Override.ShowExpansionIndicator = ShowExpansionIndicator.Never;    //Stop indicator from being shown
                    }
                    else
                    {
                        node.Override.ShowExpansionIndicator = ShowExpansionIndicator.Always;
                    }
                    _mainForm.StatusBar.Panels["Status"].Text = statusText;
                }
                catch( ServerException serverException )
                {
                    MessageBox.Show( serverException.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                }
            }
        }
        #endregion

        #region Refresh Schema
        /// <summary>
        /// Adds the node's key to the list only when the node is currently expanded; collapsed
        /// nodes are skipped.
        /// </summary>
        private void ExpandNode( UltraTreeNode oldNode, ArrayList expandedNodes )
        {
            // Create a current node collection...
            if( oldNode.Expanded )
                expandedNodes.Add( oldNode.Key ); 
        }

        /// <summary>
        /// Walks the subtree depth-first, parent before children, so keys are recorded in top-down
        /// order and RefreshSchema reopens parents before their children.
        /// </summary>
        private void GetExpandedNodes( UltraTreeNode oldNode, ArrayList expandedNodes )
        {
            ExpandNode( oldNode, expandedNodes );
            foreach( UltraTreeNode aNode in oldNode.Nodes )
            {
                GetExpandedNodes( aNode, expandedNodes );
            }
        }
        #endregion

        #region Tree View Event Handlers
        /// <summary>
        /// Runs before any node opens; folder levels only get a wait cursor, while table and view
        /// nodes get their fields loaded on demand.
        /// </summary>
        protected virtual void BeforeExpand( object sender, CancelableNodeEventArgs e )
        {
            // TableAndViewTreeLevel is 4 with a Schemas folder (data source, Schemas, schema,
            // Tables or Views, then table) and 2 without it (data source, Tables or Views, then
            // table).
            if( e.TreeNode.Level < TableAndViewTreeLevel )
            {
                _mainForm.CursorState( Cursors.WaitCursor );
            }
            else if( e.TreeNode.Level == TableAndViewTreeLevel )
            {
                // Exact type checks, so only nodes created as UltraTableTreeNode or
                // UltraViewTreeNode are filled; field and folder nodes at this level are left
                // alone.
                if( e.TreeNode.GetType() == typeof( UltraTableTreeNode) ) 
                {
                    PopulateTable( (UltraTableTreeNode)e.TreeNode );
                }
                else if( e.TreeNode.GetType() == typeof( UltraViewTreeNode) )
                {
                    PopulateView( (UltraViewTreeNode) e.TreeNode );
                }
            }
        }

        /// <summary>
        /// Resets the cursor set in BeforeExpand for folder levels; table and view levels set and
        /// reset their own cursor inside the populate methods.
        /// </summary>
        private void AfterExpand( object sender, NodeEventArgs e )
        {
            if( e.TreeNode.Level < TableAndViewTreeLevel )
            {
                _mainForm.CursorState( Cursors.Default );
            }
        }

        // This procedure populates a DataObject for multi-nodes drag/drop into
        // selection view...  This event is raised by the control when a mouse
        // drag action is initiated...
        protected virtual void SelectionDragStart( object sender, EventArgs eArgs )
        {
            // The sender is the tree that raised the event, cast so its current selection can be
            // read.
            UltraTree tree = (UltraTree)sender;

            // Hands the whole selected node collection to the drop target as the drag data and
            // allows only a copy.
            tree.DoDragDrop( tree.SelectedNodes, DragDropEffects.Copy );
        }
        #endregion

        #region Context Menu Handlers
        /// <summary>
        /// Prepares the shared context menu on a right-click: selects the clicked node if needed,
        /// then sets menu item texts and enabled states from the selection.
        /// </summary>
        private void _treeView_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
        {
            // Mouse - Right Button Only
            if( e.Button == MouseButtons.Right )
            {
                // All three items start disabled so that only the branches below enable what fits
                // the selection.
                _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Enabled = false;
                _mainForm.SchemaTreeViewContextMenu.MenuItems[1].Enabled = false;
                _mainForm.SchemaTreeViewContextMenu.MenuItems[2].Enabled = false;
                System.Drawing.Point point = new System.Drawing.Point( e.X, e.Y );
                UltraTreeNode node = _treeView.GetNodeFromPoint( point );
                if( node != null )
                {
                    // A right-click on a node that is already selected keeps the whole
                    // multi-selection; a click on any other node replaces the selection with that
                    // node.
                    if( !node.Selected )
                    {
                        _treeView.SelectedNodes.Clear();
                        _treeView.ActiveNode = node;
                        _treeView.PerformAction( UltraTreeAction.SelectNode, false, false );
                    }
                }

                // Finally Display the Context menu...
                if( _treeView.SelectedNodes != null )
                {
                    // Setup Context Menu based on selected node type...
                    try
                    {
                        // If it's a TableNode or FieldNode...
                        foreach( UltraTreeNode uNode in _treeView.SelectedNodes )
                        {
                            // Each selected node rewrites item 0, so with a mixed selection the
                            // text comes from the last matching node in the collection.
                            if( uNode is UltraTableTreeNode )
                            {
                                if( _treeView.SelectedNodes.Count > 1 )
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected Tables to Selection Grid";
                                }
                                else
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected Table to Selection Grid";
                                }
                                _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Enabled = true;
                            }
                            else if( uNode is UltraFieldTreeNode )
                            {
                                // With several fields selected only item 0 is enabled; items 1 and
                                // 2 stay disabled.
                                if( _treeView.SelectedNodes.Count > 1 )
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected Fields to Selection Grid";
                                }
                                else
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected Field to Selection Grid";
                                    // Items 1 and 2 are enabled only when exactly one field is
                                    // selected.
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[1].Enabled = true;
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[2].Enabled = true;
                                }
                                _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Enabled = true;
                            }
                            else if( uNode is UltraViewTreeNode )
                            {
                                if( _treeView.SelectedNodes.Count > 1 )
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected Views to Selection Grid";
                                }
                                else
                                {
                                    _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Text = "Add Selected View to Selection Grid";
                                }
                                _mainForm.SchemaTreeViewContextMenu.MenuItems[0].Enabled = true;
                            }
                        }
                    }
                    catch( ServerException serverException )
                    {
                        MessageBox.Show( serverException.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                    }
                }
            }
        }            

        #endregion

        /// <summary>
        /// Set once by the constructor; the caller owns the tree and this class only adds handlers
        /// and nodes.
        /// </summary>
        UltraTree _treeView = null;
        /// <summary>
        /// Supplies the cursor, status bar, image list, user preferences and context menu that the
        /// methods use.
        /// </summary>
        DataNavigatorUserInterface _mainForm = null;
        /// <summary>
        /// Null until PopulateTreeView runs; RefreshSchema uses that null to tell that nothing has
        /// been loaded.
        /// </summary>
        DataSourceInfo _dataSourceInfo = null;
        Schema _schema = null;
        /// <summary>
        /// Tree level at which table and view nodes sit; PopulateTreeView resets it to 4 or 2 on
        /// every load.
        /// </summary>
        int TableAndViewTreeLevel = 4;

        #region Constructors
        /// <summary>
        /// Handlers are attached here, so each instance built on the same tree adds another set of
        /// handlers.
        /// </summary>
        public SchemaUltraTreeView( UltraTree treeView, Form form )
        {
            _treeView = treeView;
            _treeView.BeforeExpand += new Infragistics.Win.UltraWinTree.BeforeNodeChangedEventHandler(BeforeExpand);
            _treeView.AfterExpand += new Infragistics.Win.UltraWinTree.AfterNodeChangedEventHandler(AfterExpand);
            _treeView.SelectionDragStart += new EventHandler(SelectionDragStart);
            _treeView.MouseDown += new System.Windows.Forms.MouseEventHandler(_treeView_MouseDown);
            // The form must be a DataNavigatorUserInterface; any other form makes this cast throw
            // InvalidCastException.
            _mainForm = (DataNavigatorUserInterface)form;
        }
        #endregion

        #region Tree View Management
        /// <summary>
        /// Rebuilds the whole tree from the given data source; table and view nodes are added
        /// without fields, which are loaded later on expansion.
        /// </summary>
        public void PopulateTreeView( DataSourceInfo dataSourceInfo, Schema schema )
        {
            _dataSourceInfo = dataSourceInfo;
            _schema = schema;

            CursorState( Cursors.WaitCursor );
            // Create Root Node (Data Base Info)...
            ClearTreeView();
            // BeginUpdate and EndUpdate bracket the node building so the tree is not repainted for
            // each node added.
            _treeView.BeginUpdate();
            _treeView.ImageList = (ImageList)_mainForm.ImageList;

            // The Schemas folder and schema nodes are shown only when the database has more than
            // one schema; otherwise the Tables and Views folders hang directly under the data
            // source node.
            bool schemaEnabled;
            UltraTreeNode dataSourceNode = new UltraTreeNode( _dataSourceInfo.Name );
            UltraTreeNode schemasFolder = new UltraTreeNode( SCHEMAS, SCHEMAS );
                dataSourceNode.Tag = _dataSourceInfo;
                dataSourceNode.Key = _dataSourceInfo.Name;
                dataSourceNode.Override.NodeAppearance.Image = (int) TreeViewImage.Database;    
                schemasFolder.Override.NodeAppearance.Image = (int) TreeViewImage.SchemaFolderImage;
            _treeView.Nodes.Add( dataSourceNode );

            // With zero or one schema the level is 2, matching the layout without a Schemas
            // folder.
            if( _dataSourceInfo.Database.Schemas.Count > 1 )
            {
                schemaEnabled = true;
                // Tables & Views are on the fourth level, when schema is enabled...
                TableAndViewTreeLevel = 4;
            }
            else
            {
                schemaEnabled = false;
                // Tables & Views are on the second level, when schema is not enabled...
                TableAndViewTreeLevel = 2;
            }

            // Generate a Schema for each Schema in the Database...
            foreach( SchemaInfo schemaInfo in _dataSourceInfo.Database.Schemas )
            {
                // Schema nodes and folders are always built, but they are attached to the tree
                // only when schemaEnabled is true.
                UltraTreeNode schemaNode = new UltraTreeNode( MakeSchemaKey( schemaInfo), schemaInfo.Name );
                schemaNode.Override.NodeAppearance.Image = (int)TreeViewImage.Schema;
                UltraTreeNode tablesFolder = new UltraTreeNode( MakeTablesKey( schemaInfo), TABLES);
                tablesFolder.Override.NodeAppearance.Image = (int) TreeViewImage.SchemaFolderImage;
                UltraTreeNode viewsFolder = new UltraTreeNode( MakeViewsKey( schemaInfo ), VIEWS);
                viewsFolder.Override.NodeAppearance.Image = (int) TreeViewImage.SchemaFolderImage;

                // Add the Table Names to Tree View without Fields (to speed things up!)...
                foreach( TableInfo tableInfo in schemaInfo.Tables )
                {
                    // Tag holds the TableInfo that PopulateTable and LoadSchema later cast back.
                    UltraTreeNode tableNode = new UltraTableTreeNode( tableInfo );
                    tableNode.Tag = tableInfo;
                    tableNode.Key = MakeTableKey( tableInfo );
                    tableNode.Override.NodeAppearance.Image = (int) TreeViewImage.Table;
                    // Forces the expand indicator on so the user can open a table whose fields are
                    // not loaded yet.
                    tableNode.Override.ShowExpansionIndicator = ShowExpansionIndicator.Always;
                    tablesFolder.Nodes.Add( tableNode );
                }
                // Only add the tableFolder if it has any nodes!
                if( tablesFolder.Nodes.Count > 0 )
                {
                    // Without schemas, the folders of the one schema go straight under the data
                    // source node.
                    if( schemaEnabled )
                        schemaNode.Nodes.Add( tablesFolder );
                    else
                        dataSourceNode.Nodes.Add( tablesFolder );
                }

                // Add View names to Tree View without Fields (to speed things up!)...
                foreach( ViewInfo viewInfo in schemaInfo.Views )
                {
                    UltraViewTreeNode viewNode = new UltraViewTreeNode( viewInfo );
                    viewNode.Tag = viewInfo;
                    viewNode.Key = MakeViewKey( viewInfo );
                    viewNode.Override.NodeAppearance.Image = (int) TreeViewImage.View;
                    viewNode.Override.ShowExpansionIndicator = ShowExpansionIndicator.Always;
                    viewsFolder.Nodes.Add( (UltraTreeNode)viewNode );
                }
                // Only add the viewsFolder if it has any nodes!
                if( viewsFolder.Nodes.Count > 0 )
                {
                    if( schemaEnabled )
                        schemaNode.Nodes.Add( viewsFolder );
                    else
                        dataSourceNode.Nodes.Add( viewsFolder );
                }
                // Schema nodes are collected in the Schemas folder even when that folder is not
                // attached.
                schemasFolder.Nodes.Add( schemaNode );
            }

            // The Schemas folder reaches the tree only in the multi-schema case.
            if( schemaEnabled )
                dataSourceNode.Nodes.Add( schemasFolder );

            // Ends the batch update before the nodes are expanded below.
            _treeView.EndUpdate();

            // Make sure we have it all open right away...
            dataSourceNode.Expanded = true;
            schemasFolder.Expanded = true;
            CursorState( Cursors.Default );
        }

        /// <summary>
        /// Rereads tables and views from the database and rebuilds the tree, keeping open the nodes
        /// whose keys still exist.
        /// </summary>
        public void RefreshSchema( )
        {
            // Do nothing if nothing has been loaded yet...
            if( _dataSourceInfo != null )
            {
                // An empty tree has no root to collect expanded nodes from, so the refresh is
                // skipped.
                if( _treeView.Nodes.Count > 0 )
                {
                    try
                    {
                        // Holds the keys of expanded nodes; keys survive the rebuild because they
                        // come from object names, not node objects.
                        ArrayList expandedNodes = new ArrayList( );
                        _mainForm.CursorState( Cursors.WaitCursor );
                        // Collect the currently Expanded Nodes...
                        GetExpandedNodes(  _treeView.Nodes[0], expandedNodes );
                        // Read the new schema first, so a server error leaves the tree and the old schema in place...
                        DatabaseInfo databaseInfo = _schema.GetTablesAndViews();
                        // Remove Treeview Data...
                        ClearTreeView( );
                        // Clear old schema info...
                        _dataSourceInfo.Database.Schemas.Clear();
                        _dataSourceInfo.Database = null;
                        // Repopulate Schema and related DataSourceInfo...
                        _dataSourceInfo.Database = databaseInfo;
                        PopulateTreeView( _dataSourceInfo, _schema );
                        // Reopening a table or view node here goes through BeforeExpand, which
                        // loads its fields again from the new schema.
                        foreach( string key in expandedNodes )
                        {
                            // Objects that no longer exist, or were renamed, return no node and
                            // are skipped.
                            UltraTreeNode node = _treeView.GetNodeByKey( key );
                            if( node != null)
                                node.Expanded = true;
                        }
                    } 
                    catch( ServerException serverException )
                    {
                        MessageBox.Show( serverException.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                    }
                    catch( SchemaErrorException schemaErrorException )
                    {
                        // One object's schema was not loaded!
                        MessageBox.Show( schemaErrorException.Message, "Schema Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                    }
                    finally
                    {
                        // Reset the cursor
                        _mainForm.CursorState( Cursors.Default );
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the selection; the nodes stay in the tree.
        /// </summary>
        public void UnselectAllNodes()
        {
            _treeView.SelectedNodes.Clear();
        }

        /// <summary>
        /// Clears the selection before removing the nodes so the selection does not refer to nodes
        /// that are no longer in the tree.
        /// </summary>
        public void ClearTreeView()
        {
            _treeView.SelectedNodes.Clear();
            _treeView.Nodes.Clear();
        }
        #endregion

        #region Load Schemas
        /// <summary>
        /// Static so it can load a table's or view's full schema for dragged data without an
        /// instance of this class; it returns false only when a schema or server error was shown.
        /// </summary>
        public static bool LoadSchema( DataNavigatorUserInterface mainForm, object data )
        {
            bool success = true;
            try
            {
                // Data of any other type, including field nodes, loads nothing and returns true.
                if( data is UltraTableTreeNode )
                {
                    UltraTableTreeNode tableNode = (UltraTableTreeNode) data;
                    TableInfo tableInfo = (TableInfo) tableNode.Tag;
                    mainForm.CursorState( System.Windows.Forms.Cursors.WaitCursor );
                    mainForm.Schema.GetTableInfo( tableInfo );
                }
                else if( data is UltraViewTreeNode )
                {
                    UltraViewTreeNode viewNode = (UltraViewTreeNode) data;
                    ViewInfo viewInfo = (ViewInfo) viewNode.Tag;
                    mainForm.CursorState( System.Windows.Forms.Cursors.WaitCursor );
                    mainForm.Schema.GetViewInfo( viewInfo );
                }
            }
            catch( SchemaErrorException schemaErrorException )
            {
                // View structure unavailable.  Fields will not be displayed in tree view!
                string error = 
                    string.Format( CultureInfo.InvariantCulture, "Error occured when reading database schema.{0}Some or all view information will not be available.{1}{2}", Environment.NewLine, Environment.NewLine, schemaErrorException.Message );
                MessageBox.Show( error, "Schema Error", MessageBoxButtons.OK, MessageBoxIcon.Warning );
                // A schema error also makes the call fail, unlike PopulateTable and PopulateView,
                // which continue after showing it.
                success = false;
            }
            catch( ServerException serverException )
            {
                MessageBox.Show( serverException.Message, "Database Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Stop );
                success = false;
            }
            finally
            {
                mainForm.CursorState( Cursors.Default );
            }
            // The finally block has already reset the cursor, whichever branch ran.
            return success;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Exposes the wrapped tree so callers can use it directly.
        /// </summary>
        public UltraTree TreeView
        {
            get{ return _treeView; } 
        }
        #endregion
    }
}
