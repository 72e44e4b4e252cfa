using System.Windows.Forms;

using Font = System.Drawing.Font;

namespace JalviVio.DataNavigatorInterface.Controls
{
	/// <summary>
	/// Used to display Field items in the tree view of the Relationship dialog.
	/// </summary>
	public class FieldTreeNode : TreeNode 
	{
		/// <summary>
		/// Set once in the constructor and never replaced, so Field and FieldName always describe
		/// the node's original field.
		/// </summary>
		private JalviVio.BEL.DataBaseModel.FieldInfo _field;

		/// <summary>
		/// Initializes a new instance of the FieldTreeNode class with the field.
		/// </summary>
		/// <param name="Field">The field that the FieldTreeNode is to represent.</param>
		public FieldTreeNode(JalviVio.BEL.DataBaseModel.FieldInfo Field) : base(Field.Name)
		{
			_field = Field;
		}

		public JalviVio.BEL.DataBaseModel.FieldInfo Field
		{
			get { return _field; }
		}

		public string FieldName
		{
			get { return _field.Name; }
		}
	}

	/// <summary>
	/// Used to display Field items in the tree view of the Relationship dialog.
	/// </summary>
	public class UltraFieldTreeNode : Infragistics.Win.UltraWinTree.UltraTreeNode
	{
		/// <summary>
		/// The tree-node variant of FieldTreeNode; the field is held here, but AddNode reads the
		/// field from Tag instead of this member.
		/// </summary>
		private JalviVio.BEL.DataBaseModel.FieldInfo _field;

		/// <summary>
		/// Initializes a new instance of the UltraFieldTreeNode class with the field.
		/// </summary>
		/// <param name="Field">The field that the UltraFieldTreeNode is to represent.</param>
		public UltraFieldTreeNode(JalviVio.BEL.DataBaseModel.FieldInfo Field) : base(Field.Name)
		{
			_field = Field;
		}

		public JalviVio.BEL.DataBaseModel.FieldInfo Field
		{
			get { return _field; }
		}

		public string FieldName
		{
			get { return _field.Name; }
		}
	}
}
