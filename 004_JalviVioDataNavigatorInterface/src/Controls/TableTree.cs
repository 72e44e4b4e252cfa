/*
 * Four tree node types each wrap a table or view metadata object, so a tree control can show it by
 * name and hand the object back when a node is picked. Two derive from the WinForms TreeNode and
 * two from the Infragistics UltraTreeNode. The Ultra variants also carry an expanded flag that
 * only callers set and read.
 */
using System;
using Infragistics.Win.UltraWinTree;
using System.Windows.Forms;
using JalviVio.BEL.DataBaseModel;

namespace JalviVio.DataNavigatorInterface.Controls
{
    public class TableTreeNode : TreeNode
    {
        TableInfo _table;

        /// <summary>
        /// Node text is copied from the table name once, here, while TableName reads the name
        /// afresh on each call, so the two can differ if the name changes later. A null Table
        /// throws before the base constructor runs.
        /// </summary>
        public TableTreeNode(TableInfo Table)
            : base(Table.TableName.Name)
        {
            _table = Table;
        }

        public TableInfo Table { get { return _table; } }

        public String TableName { get { return _table.TableName.Name; } }
    }

    public class UltraTableTreeNode : UltraTreeNode
    {
        TableInfo _table;
        private bool _hasBeenExpanded = false;

        public UltraTableTreeNode(TableInfo Table)
            : base(Table.TableName.Name)
        {
            _table = Table;
        }

        public TableInfo Table { get { return _table; } }

        public String TableName { get { return _table.TableName.Name; } }

        /// <summary>
        /// Starts false, and nothing in this class sets it.
        /// </summary>
        public bool HasBeenExpanded 
        { 
            get { return _hasBeenExpanded; } 
            set { _hasBeenExpanded = value; }
        }
    }

    public class ViewTreeNode : TreeNode
    {
        ViewInfo _view;

        public ViewTreeNode(ViewInfo View)
            : base(View.ViewName.Name)
        {
            _view = View;
        }

        /// <summary>
        /// Returns the wrapped ViewInfo, despite its name.
        /// </summary>
        public ViewInfo Field { get { return _view; } }
        public String ViewName { get { return _view.ViewName.Name; } }
    }

    public class UltraViewTreeNode : UltraTreeNode
    {
        ViewInfo _view;
        private bool _hasBeenExpanded = false;

        public UltraViewTreeNode(ViewInfo View)
            : base(View.ViewName.Name)
        {
            _view = View;
        }

        public ViewInfo Field { get { return _view; } }
        public String ViewName { get { return _view.ViewName.Name; } }
        /// <summary>
        /// Like the table version, this starts false and changes only through the setter.
        /// </summary>
        public bool HasBeenExpanded
        {
            get { return _hasBeenExpanded; }
            set { _hasBeenExpanded = value; }
        }
    }
}
