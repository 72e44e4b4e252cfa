// Stand-in for the Infragistics WinForms tree (UltraTree, UltraTreeNode), built on the WinForms
// TreeView and TreeNode. The tree keeps the caller's node objects. On top of the TreeView it keeps
// a (multi-)selection apart from the active node, per-node option-button and check-box states
// drawn as state images, images from per-node appearances, and an expansion indicator on
// childless nodes that raises BeforeExpand so the caller can fill them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
	public enum NodeStyle { Default, Standard, CheckBox, OptionButton, ThemedEllipsis }
	public enum SelectType { Default, None, Single, SingleAutoDrag, Extended, ExtendedAutoDrag }
	public enum ShowExpansionIndicator { Default, Always, Never, CheckOnExpand, CheckOnDisplay }
	public enum UltraTreeAction { SelectNode, ClickCheckBoxInvokeAction }

	public delegate void AfterNodeSelectEventHandler(object sender, SelectEventArgs e);
	public delegate void BeforeCheckEventHandler(object sender, BeforeCheckEventArgs e);
	public delegate void AfterNodeChangedEventHandler(object sender, NodeEventArgs e);
	public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

	public class NodeEventArgs : EventArgs
	{
		internal NodeEventArgs(UltraTreeNode node) { TreeNode = node; }
		public UltraTreeNode TreeNode { get; }
	}

	public class CancelableNodeEventArgs : CancelEventArgs
	{
		internal CancelableNodeEventArgs(UltraTreeNode node) { TreeNode = node; }
		public UltraTreeNode TreeNode { get; }
	}

	public class BeforeCheckEventArgs : CancelableNodeEventArgs
	{
		internal BeforeCheckEventArgs(UltraTreeNode node) : base(node) { }
	}

	public class SelectEventArgs : EventArgs
	{
		internal SelectEventArgs(SelectedNodesCollection newSelections) { NewSelections = newSelections; }
		public SelectedNodesCollection NewSelections { get; }
	}

	/// <summary>Node settings. NodeAppearance is made on first use.</summary>
	public class Override
	{
		readonly UltraTreeNode _node;
		Appearance _nodeAppearance;
		NodeStyle _nodeStyle;
		ShowExpansionIndicator _indicator;

		public Override() { }
		internal Override(UltraTreeNode node) { _node = node; }

		public SelectType SelectionType { get; set; }

		public Appearance NodeAppearance
		{
			get
			{
				if (_nodeAppearance == null)
				{
					_nodeAppearance = new Appearance();
					if (_node != null) _nodeAppearance.Changed += delegate { _node.ApplyImage(); };
				}
				return _nodeAppearance;
			}
			set { _nodeAppearance = value; if (_node != null) _node.ApplyImage(); }
		}

		internal Appearance NodeAppearanceIfAny { get { return _nodeAppearance; } }

		public NodeStyle NodeStyle
		{
			get { return _nodeStyle; }
			set { _nodeStyle = value; if (_node != null) _node.ApplyStateImage(); }
		}

		public ShowExpansionIndicator ShowExpansionIndicator
		{
			get { return _indicator; }
			set { _indicator = value; if (_node != null) _node.UpdatePlaceholder(); }
		}
	}

	public class UltraTree : TreeView, ISupportInitialize
	{
		readonly TreeNodesCollection _nodes;
		readonly SelectedNodesCollection _selectedNodes;
		readonly AppearancesCollection _appearances = new AppearancesCollection();
		readonly Dictionary<Image, int> _ownImageIndexes = new Dictionary<Image, int>();
		ImageList _imageList, _ownImages;
		Override _override = new Override();
		bool _activating;
		UltraTreeNode _anchor, _pendingReset;

		public UltraTree()
		{
			_nodes = new TreeNodesCollection(this, null, base.Nodes);
			_selectedNodes = new SelectedNodesCollection(this);
		}

		public event AfterNodeSelectEventHandler AfterSelect;
		public event BeforeCheckEventHandler BeforeCheck;
		public event AfterNodeChangedEventHandler AfterCheck;
		public event BeforeNodeChangedEventHandler BeforeActivate;
		public new event BeforeNodeChangedEventHandler BeforeExpand;
		public new event AfterNodeChangedEventHandler AfterExpand;
		public event EventHandler SelectionDragStart;

		public new TreeNodesCollection Nodes { get { return _nodes; } }
		public SelectedNodesCollection SelectedNodes { get { return _selectedNodes; } }
		public AppearancesCollection Appearances { get { return _appearances; } }
		public Appearance Appearance { get; set; }
		public AlphaBlendMode AlphaBlendMode { get; set; }
		public Color ImageTransparentColor { get; set; }
		public Override Override { get { return _override; } set { _override = value ?? new Override(); } }

		public new ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; base.ImageList = value ?? _ownImages; }
		}

		/// <summary>The node that has focus; setting it does not change the selection.</summary>
		public UltraTreeNode ActiveNode
		{
			get { return SelectedNode as UltraTreeNode; }
			set
			{
				_activating = true;
				try { SelectedNode = value; }
				finally { _activating = false; }
			}
		}

		bool Extended
		{
			get { return _override.SelectionType == SelectType.Extended || _override.SelectionType == SelectType.ExtendedAutoDrag; }
		}

		/// <summary>The first node with the key anywhere in the tree.</summary>
		public UltraTreeNode GetNodeByKey(string key) { return FindByKey(_nodes, key); }

		static UltraTreeNode FindByKey(TreeNodesCollection nodes, string key)
		{
			foreach (UltraTreeNode node in nodes)
			{
				if (node.Key == key) return node;
				UltraTreeNode found = FindByKey(node.Nodes, key);
				if (found != null) return found;
			}
			return null;
		}

		public UltraTreeNode GetNodeFromPoint(Point point) { return GetNodeAt(point) as UltraTreeNode; }

		public void PerformAction(UltraTreeAction action, bool shift, bool control)
		{
			UltraTreeNode node = ActiveNode;
			if (node == null) return;
			if (action == UltraTreeAction.SelectNode)
			{
				if (control && Extended) Select(node, !node.Selected, false);
				else SelectOnly(node);
			}
			else if (action == UltraTreeAction.ClickCheckBoxInvokeAction)
			{
				// A check box toggles; an option button (and any other node) is checked.
				node.CheckedState = node.Override.NodeStyle == NodeStyle.CheckBox && node.CheckedState == CheckState.Checked
					? CheckState.Unchecked : CheckState.Checked;
			}
		}

		public void BeginInit() { }
		public void EndInit() { }

		// ---- selection ----

		internal void SelectOnly(UltraTreeNode node)
		{
			bool changed = _selectedNodes.Count != 1 || !_selectedNodes.Contains(node);
			foreach (UltraTreeNode other in _selectedNodes.ToList())
				if (other != node) Select(other, false, false);
			Select(node, true, false);
			if (changed) RaiseAfterSelect();
		}

		void RaiseAfterSelect()
		{
			if (AfterSelect != null) AfterSelect(this, new SelectEventArgs(new SelectedNodesCollection(_selectedNodes.ToList())));
		}

		/// <summary>Adds or removes one node; raises AfterSelect when asked and something changed.</summary>
		internal void Select(UltraTreeNode node, bool selected, bool raise)
		{
			bool changed = _selectedNodes.Contains(node) != selected;
			if (selected && !Extended && changed)
				foreach (UltraTreeNode other in _selectedNodes.ToList()) Select(other, false, false);
			if (changed)
			{
				if (selected) _selectedNodes.AddItem(node); else _selectedNodes.RemoveItem(node);
				// Only the background shows the selection; the text keeps its colour, as Mono paints
				// the active node on the tree's own background while the tree has no focus.
				node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
				if (selected) _anchor = node;
			}
			if (raise && changed) RaiseAfterSelect();
		}

		internal void ClearSelection()
		{
			foreach (UltraTreeNode node in _selectedNodes.ToList()) Select(node, false, false);
		}

		void SelectRange(UltraTreeNode from, UltraTreeNode to)
		{
			List<UltraTreeNode> visible = new List<UltraTreeNode>();
			for (TreeNode n = base.Nodes.Count > 0 ? base.Nodes[0] : null; n != null; n = n.NextVisibleNode)
				if (n is UltraTreeNode) visible.Add((UltraTreeNode)n);
			int a = visible.IndexOf(from), b = visible.IndexOf(to);
			if (a < 0) a = b;
			ClearSelection();
			for (int i = Math.Min(a, b); i <= Math.Max(a, b); i++) Select(visible[i], true, false);
			_anchor = from;
			Select(to, true, true);
		}

		protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
		{
			base.OnBeforeSelect(e);
			UltraTreeNode node = e.Node as UltraTreeNode;
			if (e.Cancel || node == null || node == SelectedNode) return;
			if (!node.Enabled) { e.Cancel = true; return; }
			if (BeforeActivate != null)
			{
				CancelableNodeEventArgs args = new CancelableNodeEventArgs(node);
				BeforeActivate(this, args);
				e.Cancel = args.Cancel;
			}
		}

		protected override void OnAfterSelect(TreeViewEventArgs e)
		{
			base.OnAfterSelect(e);
			// Keyboard moves select the node; mouse clicks are handled in OnMouseDown.
			if (!_activating && e.Action == TreeViewAction.ByKeyboard && e.Node is UltraTreeNode)
				SelectOnly((UltraTreeNode)e.Node);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			_pendingReset = null;
			base.OnMouseDown(e);
			TreeViewHitTestInfo hit = HitTest(e.Location);
			UltraTreeNode node = hit.Node as UltraTreeNode;
			if (node == null || !node.Enabled || hit.Location == TreeViewHitTestLocations.PlusMinus) return;
			if (e.Button == MouseButtons.Left)
			{
				// A click activates the node first (BeforeActivate may refuse), then selects it.
				if (ActiveNode != node) ActiveNode = node;
				Keys modifiers = Control.ModifierKeys;
				if (Extended && (modifiers & Keys.Control) != 0) Select(node, !node.Selected, true);
				else if (Extended && (modifiers & Keys.Shift) != 0 && _anchor != null) SelectRange(_anchor, node);
				else if (node.Selected && _selectedNodes.Count > 1) _pendingReset = node;
				else SelectOnly(node);
				if (hit.Location == TreeViewHitTestLocations.StateImage && node.HasStateBox && ActiveNode == node)
					PerformAction(UltraTreeAction.ClickCheckBoxInvokeAction, false, false);
			}
			else if (e.Button == MouseButtons.Right && !node.Selected)
				SelectOnly(node);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_pendingReset != null) { UltraTreeNode node = _pendingReset; _pendingReset = null; SelectOnly(node); }
		}

		protected override void OnItemDrag(ItemDragEventArgs e)
		{
			_pendingReset = null;
			base.OnItemDrag(e);
			UltraTreeNode node = e.Item as UltraTreeNode;
			if (node != null && !node.Selected) SelectOnly(node);
			if (SelectionDragStart != null) SelectionDragStart(this, EventArgs.Empty);
		}

		// ---- expanding ----

		protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
		{
			base.OnBeforeExpand(e);
			UltraTreeNode node = e.Node as UltraTreeNode;
			if (e.Cancel || node == null) return;
			node.RemovePlaceholder();
			if (BeforeExpand != null)
			{
				CancelableNodeEventArgs args = new CancelableNodeEventArgs(node);
				BeforeExpand(this, args);
				e.Cancel = args.Cancel;
			}
			node.UpdatePlaceholder();
			if (node.Nodes.Count == 0) e.Cancel = true;
		}

		protected override void OnAfterExpand(TreeViewEventArgs e)
		{
			base.OnAfterExpand(e);
			if (AfterExpand != null && e.Node is UltraTreeNode) AfterExpand(this, new NodeEventArgs((UltraTreeNode)e.Node));
		}

		internal void RaiseBeforeCheck(BeforeCheckEventArgs e) { if (BeforeCheck != null) BeforeCheck(this, e); }
		internal void RaiseAfterCheck(UltraTreeNode node) { if (AfterCheck != null) AfterCheck(this, new NodeEventArgs(node)); }

		// ---- images ----

		/// <summary>Index of an appearance image: an int indexes ImageList; an Image goes into the
		/// tree's own list, used while no ImageList is set.</summary>
		internal int ImageIndexOf(object image)
		{
			if (image is int) return (int)image;
			Image picture = image as Image;
			if (picture == null || _imageList != null) return -1;
			int index;
			if (!_ownImageIndexes.TryGetValue(picture, out index))
			{
				if (_ownImages == null)
				{
					_ownImages = new ImageList();
					_ownImages.ColorDepth = ColorDepth.Depth32Bit;
					base.ImageList = _ownImages;
				}
				_ownImages.Images.Add(picture);
				index = _ownImages.Images.Count - 1;
				_ownImageIndexes.Add(picture, index);
			}
			return index;
		}

		/// <summary>State images, made when a node first shows a box. 0/1: option button off/on,
		/// 2/3: check box off/on.</summary>
		internal void EnsureStateImages()
		{
			if (StateImageList != null) return;
			ImageList list = new ImageList();
			list.ImageSize = new Size(16, 16);
			for (int i = 0; i < 4; i++)
			{
				Bitmap bitmap = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					ButtonState state = i % 2 == 1 ? ButtonState.Checked | ButtonState.Flat : ButtonState.Normal | ButtonState.Flat;
					if (i < 2) ControlPaint.DrawRadioButton(g, 2, 2, 12, 12, state);
					else ControlPaint.DrawCheckBox(g, 2, 2, 12, 12, state);
				}
				list.Images.Add(bitmap);
			}
			StateImageList = list;
		}
	}

	public class UltraTreeNode : TreeNode
	{
		readonly Override _override;
		readonly TreeNodesCollection _nodes;
		CheckState _checkedState;
		bool _enabled = true;
		PlaceholderNode _placeholder;

		internal UltraTreeNode() : this(null, null) { }
		/// <summary>The key is also the text until Text is set.</summary>
		public UltraTreeNode(string key) : this(key, key) { }

		public UltraTreeNode(string key, string text) : base(text ?? "")
		{
			Name = key ?? "";
			_override = new Override(this);
			_nodes = new TreeNodesCollection(null, this, base.Nodes);
		}

		public string Key { get { return Name; } set { Name = value ?? ""; } }
		public Override Override { get { return _override; } }
		public new TreeNodesCollection Nodes { get { return _nodes; } }
		internal UltraTree Tree { get { return TreeView as UltraTree; } }

		public bool Expanded
		{
			get { return IsExpanded; }
			set { if (value) Expand(); else Collapse(); }
		}

		public bool Selected
		{
			get { return Tree != null && Tree.SelectedNodes.Contains(this); }
			set
			{
				UltraTree tree = Tree;
				if (tree == null) return;
				if (value && tree.ActiveNode == null) tree.ActiveNode = this;
				tree.Select(this, value, true);
			}
		}

		public bool Enabled
		{
			get { return _enabled; }
			set { _enabled = value; ForeColor = value ? Color.Empty : SystemColors.GrayText; }
		}

		/// <summary>Setting a new state raises BeforeCheck (which may cancel) and AfterCheck.</summary>
		public CheckState CheckedState
		{
			get { return _checkedState; }
			set
			{
				if (_checkedState == value) return;
				UltraTree tree = Tree;
				if (tree != null)
				{
					BeforeCheckEventArgs args = new BeforeCheckEventArgs(this);
					tree.RaiseBeforeCheck(args);
					if (args.Cancel) return;
				}
				_checkedState = value;
				ApplyStateImage();
				if (tree != null) tree.RaiseAfterCheck(this);
			}
		}

		public void BringIntoView() { EnsureVisible(); }

		public new void Remove()
		{
			UltraTree tree = Tree;
			if (tree != null)
			{
				Deselect(this, tree);
				if (tree.SelectedNode == this) tree.ActiveNode = null;
			}
			TreeNode parent = Parent;
			base.Remove();
			if (parent is UltraTreeNode) ((UltraTreeNode)parent).UpdatePlaceholder();
		}

		internal static void Deselect(UltraTreeNode node, UltraTree tree)
		{
			tree.Select(node, false, false);
			foreach (UltraTreeNode child in node.Nodes) Deselect(child, tree);
		}

		internal bool HasStateBox
		{
			get { return _override.NodeStyle == NodeStyle.OptionButton || _override.NodeStyle == NodeStyle.CheckBox; }
		}

		internal void ApplyStateImage()
		{
			int on = _checkedState == CheckState.Checked ? 1 : 0;
			int index = _override.NodeStyle == NodeStyle.OptionButton ? on : _override.NodeStyle == NodeStyle.CheckBox ? 2 + on : -1;
			if (index >= 0 && Tree != null) Tree.EnsureStateImages();
			StateImageIndex = index;
		}

		/// <summary>Shows the node's appearance image; Image objects need the node to be in a tree.</summary>
		internal void ApplyImage()
		{
			Appearance appearance = _override.NodeAppearanceIfAny;
			if (appearance == null || appearance.Image == null) return;
			int index = appearance.Image is int ? (int)appearance.Image : Tree != null ? Tree.ImageIndexOf(appearance.Image) : -1;
			if (index >= 0) { ImageIndex = index; SelectedImageIndex = index; }
		}

		internal void OnAddedToTree()
		{
			ApplyImage();
			if (HasStateBox) ApplyStateImage();
			foreach (UltraTreeNode child in _nodes) child.OnAddedToTree();
		}

		/// <summary>A childless node with ShowExpansionIndicator.Always gets a hidden placeholder
		/// child so that it shows the expansion sign and can be expanded.</summary>
		internal void UpdatePlaceholder()
		{
			bool want = _override.ShowExpansionIndicator == ShowExpansionIndicator.Always && _nodes.Count == 0;
			if (want && _placeholder == null) { _placeholder = new PlaceholderNode(); base.Nodes.Add(_placeholder); }
			else if (!want) RemovePlaceholder();
		}

		internal void RemovePlaceholder()
		{
			if (_placeholder == null) return;
			_placeholder.Remove();
			_placeholder = null;
		}
	}

	internal class PlaceholderNode : TreeNode
	{
	}

	/// <summary>The child nodes of a tree or a node. Enumeration walks a snapshot, so nodes can be
	/// added or removed while the caller loops.</summary>
	public class TreeNodesCollection : IEnumerable
	{
		readonly UltraTree _tree;
		readonly UltraTreeNode _owner;
		readonly TreeNodeCollection _inner;

		internal TreeNodesCollection(UltraTree tree, UltraTreeNode owner, TreeNodeCollection inner) { _tree = tree; _owner = owner; _inner = inner; }

		List<UltraTreeNode> Items()
		{
			List<UltraTreeNode> items = new List<UltraTreeNode>();
			foreach (TreeNode node in _inner) if (node is UltraTreeNode) items.Add((UltraTreeNode)node);
			return items;
		}

		public int Count { get { return Items().Count; } }
		public UltraTreeNode this[int index] { get { return Items()[index]; } }

		public UltraTreeNode Add() { return Add(new UltraTreeNode()); }

		public UltraTreeNode Add(UltraTreeNode node)
		{
			if (_owner != null) _owner.RemovePlaceholder();
			_inner.Add(node);
			if (node.TreeView != null) node.OnAddedToTree();
			if (_owner != null) _owner.UpdatePlaceholder();
			return node;
		}

		public void Clear()
		{
			UltraTree tree = _tree ?? (_owner != null ? _owner.Tree : null);
			if (tree != null) foreach (UltraTreeNode node in Items()) UltraTreeNode.Deselect(node, tree);
			_inner.Clear();
			if (_owner != null) _owner.UpdatePlaceholder();
		}

		public IEnumerator GetEnumerator() { return Items().GetEnumerator(); }
	}

	/// <summary>Selected nodes. The tree's collection is live; event arguments get a copy. It is
	/// also the drag payload of a tree selection.</summary>
	public class SelectedNodesCollection : IEnumerable
	{
		readonly UltraTree _tree;
		readonly List<UltraTreeNode> _items;

		internal SelectedNodesCollection(UltraTree tree) { _tree = tree; _items = new List<UltraTreeNode>(); }
		internal SelectedNodesCollection(List<UltraTreeNode> items) { _items = items; }

		public int Count { get { return _items.Count; } }
		public UltraTreeNode this[int index] { get { return _items[index]; } }

		public void Clear()
		{
			if (_tree != null) _tree.ClearSelection(); else _items.Clear();
		}

		internal bool Contains(UltraTreeNode node) { return _items.Contains(node); }
		internal void AddItem(UltraTreeNode node) { _items.Add(node); }
		internal void RemoveItem(UltraTreeNode node) { _items.Remove(node); }
		internal List<UltraTreeNode> ToList() { return new List<UltraTreeNode>(_items); }

		public IEnumerator GetEnumerator() { return ToList().GetEnumerator(); }
	}
}
