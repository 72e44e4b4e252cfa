namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for PrimaryKeyInfo
	/// </summary>
    public class PrimaryKeyInfo: KeyInfo 
    {    
		private FieldsCollection _columns;
		private string _tableName;
		private string _columnName;

		//Constructor
		public PrimaryKeyInfo(string Name, string tableName, string columnName):base(Name)
        {
			_columns = new FieldsCollection();
			_tableName = tableName;
			_columnName = columnName;
        }

		//Property
		public string TableName
		{
			get
			{
				return _tableName;
			}
		}
		
		//Property
		public string ColumnName
		{
			get
			{
				return _columnName;
			}
		}
		
		//Returns the columns in the key
		public FieldsCollection Columns
		{
			get
			{
				return _columns;
			}
		}

		
    }
}
