/*
 * Describes one index by its name, its primary, unique and clustered flags, and the fields it
 * covers.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for IndexInfo
	/// </summary>
    public class IndexInfo 
    { 
		private string _name;
		/// <summary>
		/// These three flags default to false until set.
		/// </summary>
		private bool  _isPrimary;
		private bool  _isUnique;
		private bool _isClustered;
		private FieldsCollection _indexedColumns;

		public IndexInfo(string Name)
		{
			_name = Name;
			// Starts empty. Callers add columns in order through IndexedColumns, which has no
			// setter.
			_indexedColumns = new FieldsCollection();
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return _isPrimary;
			}
			set 
			{
				_isPrimary = value;
			}
		}

		public bool IsUnique
		{
			get
			{
				return _isUnique;
			}
			set 
			{
				_isUnique = value;
			}
		}

		public bool IsClustered
		{
			get
			{
				return _isClustered;
			}
			set 
			{
				_isClustered = value;
			}
		}

        public FieldsCollection IndexedColumns
        {
            get
            {
                return _indexedColumns;
            }
        }
    }
}
