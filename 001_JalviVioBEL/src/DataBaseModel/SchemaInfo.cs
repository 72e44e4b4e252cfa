/*
 * Describes one schema by catalog, name and owner and holds its tables and views. Two instances
 * count as equal when all three strings match.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for SchemaInfo
	/// </summary>
    public class SchemaInfo 
    {    
		private string _catalog = string.Empty;
		private string _name = string.Empty;
		private string _owner = string.Empty;
		private TablesCollection _tables = new TablesCollection();
		private ViewsCollection _views = new ViewsCollection();

		//Constructor
		public SchemaInfo(string catalog, string name, string owner)
		{
			_name = name;
			_catalog = catalog;
			_owner = owner;
		}

		public string Catalog
		{
			get
			{
				return _catalog;
			}
		}

		
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Owner
		{
			get
			{
				return _owner;
			}
		}
		
		public TablesCollection Tables
		{
			get
			{
				return _tables;
			}
		}

		public ViewsCollection Views
		{
			get
			{
				return _views;
			}
		}
		public override bool Equals(object o)
		{
			bool equals =false;
			if (o is SchemaInfo)
			{
				// Uses case-sensitive string Equals on each part, so _name must not be null.
				// SchemasCollection.Contains and Remove depend on this comparison.
				equals  = (
					(_name.Equals(((SchemaInfo) o)._name ))
					&&
					(_owner.Equals(((SchemaInfo) o)._owner ))
					&&
					(_catalog.Equals(((SchemaInfo) o)._catalog ))
				);
			}
			return equals;
		}
    }
}
