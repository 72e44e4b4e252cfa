/*
 * Describes one table by its three-part name and optional ID, and owns its fields, constraints,
 * indexes, primary and foreign keys and related tables. Every collection is created empty in the
 * constructor and exposed without a setter, so callers fill them in place.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for TableInfo
	/// </summary>
    public class TableInfo 
    { 
		private TableName _tableName;
		private int _id;
		private FieldsCollection _fields;
		private ConstraintsCollection _constraints;
		private IndexesCollection _indexes;
		/// <summary>
		/// Both key lists are KeysCollection, so nothing stops a key of either kind from going into
		/// either list.
		/// </summary>
		private KeysCollection _primaryKeys;
		private KeysCollection _foreignKeys;
		private RelatedTablesCollection _relatedTables;
		/// <summary>
		/// False until a caller sets it, since nothing in this type sets it.
		/// </summary>
		private bool _schemaLoaded = false;

        
		public TableInfo(string catalog, string schema, string Name)
        {
			_tableName = new TableName(catalog, schema, Name);
			_fields = new FieldsCollection();
			_constraints = new ConstraintsCollection();
			_indexes = new IndexesCollection();
			_primaryKeys  = new KeysCollection();
			_foreignKeys = new KeysCollection();
			_relatedTables = new RelatedTablesCollection();
        }

		/// <summary>
		/// ID is 0 when the other constructor is used.
		/// </summary>
		public TableInfo(string catalog, string schema, string Name, int ID): this(catalog, schema, Name)
		{
			_id = ID;
		}

		public TableName TableName
		{
			get
			{
				return _tableName;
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

		public ConstraintsCollection Constraints
		{
			get 
			{
				return _constraints;
			}
		}

		public IndexesCollection Indexes
		{
			get
			{
				return _indexes;
			}
		}

		public KeysCollection PrimaryKeys
		{
			get
			{
				return _primaryKeys;
			}
		}

		public KeysCollection ForeignKeys
		{
			get
			{
				return _foreignKeys;
			}
		}
		
		public RelatedTablesCollection RelatedTables
		{
			get
			{
				return _relatedTables;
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
