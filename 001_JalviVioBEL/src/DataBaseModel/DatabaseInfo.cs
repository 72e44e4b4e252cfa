/*
 * Describes one database as an ID, a name and its schemas, and answers table and view lookups and
 * counts by walking every schema in turn.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// DatabaseInfo class for JalviVio.BEL database model
	/// </summary>
	public class DatabaseInfo
	{
		private int _id;
		private string _name;
		/// <summary>
		/// Created empty along with the object and filled through Schemas, which has no setter.
		/// </summary>
		private SchemasCollection _schemas = new SchemasCollection();

		/// <summary>
		/// ID stays 0 when this constructor is used on its own.
		/// </summary>
		public DatabaseInfo(string Name)
		{
			_name = Name;
		}

		public DatabaseInfo(string Name, int ID): this(Name)
		{
			_id = ID;
		}


		/// <summary>
		/// Searches schemas in collection order and returns the first match, or null if no schema
		/// has the table.
		/// </summary>
		public TableInfo FindTable(TableName tableName)
		{
			foreach (SchemaInfo schema in Schemas)
			{
				TableInfo tableInfo = schema.Tables.Find(tableName);
				if (tableInfo != null)
					return tableInfo;
			}
			return null;
		}
		public ViewInfo FindView(TableName tableName)
		{
			foreach (SchemaInfo schema in Schemas)
			{
				ViewInfo viewInfo = schema.Views.Find(tableName);
				if (viewInfo != null)
					return viewInfo;
			}
			return null;
		}
		
		
		//Returns the number of Tables in the collection
		public int TableCount
		{
			get
			{
				// Recomputed on each read by summing every schema's table count, so schemas with 3
				// and 5 tables give 8.
				int tableCount = 0;
				foreach (SchemaInfo schema in Schemas)
				{
					tableCount += schema.Tables.Count;	
				}
				return tableCount;
			}
		}

		//Returns the number of Views in the collection
		public int ViewCount
		{
			get
			{
				int viewCount = 0;
				foreach (SchemaInfo schema in Schemas)
				{
					viewCount += schema.Views.Count;	
				}
				return viewCount;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public int ID
		{
			get
			{
				return _id;
			}
		}

		public SchemasCollection Schemas
		{
			get
			{
				return _schemas;
			}
		}
	}
}
