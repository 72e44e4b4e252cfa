namespace JalviVio.DataNavigatorInterface.Commands
{
	/// <summary>
	/// Summary description for NodeSource.
	/// </summary>
	public enum NodeSource
	{
		/// <summary>
		/// Marks a node as coming from the schema tree view.
		/// </summary>
		SchemaTreeView
	}
}
