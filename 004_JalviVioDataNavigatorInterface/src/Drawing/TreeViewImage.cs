namespace JalviVio.DataNavigatorInterface.Drawing
{
	/// <summary>
	/// Indexes of the schema tree's images in the main form's image list (imgList); the list must
	/// hold at least as many images as there are members here.
	/// </summary>
	public enum TreeViewImage
	{
		Database = 0,
		Schema = 1,
		SchemaFolderImage = 2,
		Table = 3,
		View = 4,
		ColumnField = 5,
		ParentTableImage = 6
	}
}
