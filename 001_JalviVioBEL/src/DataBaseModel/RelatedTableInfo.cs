namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// databasemodel class for related table
	/// </summary>
	public class RelatedTableInfo 
	{   
		private TableName _tableName;
		/// <summary>
		/// Keeps only the name; nothing links back to a loaded TableInfo.
		/// </summary>
		public RelatedTableInfo(string catalog, string schema, string name)
		{
			_tableName = new TableName(catalog, schema, name);
		}

		public TableName TableName
		{
			get { return _tableName; }
		}
	}
}
