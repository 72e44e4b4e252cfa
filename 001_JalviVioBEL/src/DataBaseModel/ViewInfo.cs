/*
 * Holds one database view's three-part name, an ID and a field collection that starts empty. The
 * class never fills Fields itself; SchemaLoaded starts false and changes only through its setter.
 */
namespace JalviVio.BEL.DataBaseModel
{
	public class ViewInfo
	{
		TableName _viewName;
		int _id;
		FieldsCollection _fields;
		bool _schemaLoaded = false;

		public ViewInfo(string catalog,string schema,string name)
		{
			_viewName = new TableName(catalog,schema,name);
			_fields = new FieldsCollection();
		}
		/// <summary>
		/// The three-argument constructor leaves ID at 0.
		/// </summary>
		public ViewInfo(string catalog,string schema,string name,int ID):this(catalog,schema,name)
		{
			_id = ID;
		}
		public TableName ViewName
		{
			get
			{
				return _viewName;
			}
		}
		public int ID
		{
			get
			{
				return _id;
			}
		}
		public FieldsCollection Fields
		{
			get
			{
				return _fields;
			}
		}

		public bool SchemaLoaded
		{
			get
			{
				return _schemaLoaded;
			}
			set
			{
				_schemaLoaded = value;
			}
		}
	}
}
