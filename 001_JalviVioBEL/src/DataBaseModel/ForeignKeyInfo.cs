/*
 * Records one foreign key as a name, which is passed to the base key type, plus the referenced and
 * referencing table and column names, all fixed at construction.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for ForeignKeyInfo
	/// </summary>
	public class ForeignKeyInfo: KeyInfo
		{
			private string _pkTableName;
			private string _pkColumnName;
			private string _fkTableName;
			private string _fkColumnName;

		/// <summary>
		/// Stores a single column on each side of the key.
		/// </summary>
		public ForeignKeyInfo(string Name, string PKTableName, string PKColumnName, string FKTableName, string FKColumnName): base(Name)
		{
			_pkTableName = PKTableName;
			_pkColumnName = PKColumnName;
			_fkTableName = FKTableName;
			_fkColumnName = FKColumnName;
		}

		public string PKTableName
		{
			get
			{
				return _pkTableName;
			}
		}

		public string PKColumnName
		{
			get
			{
				return _pkColumnName;
			}
		}
		public string FKTableName
		{
			get
			{
				return _fkTableName;
			}
		}

		public string FKColumnName
		{
			get
			{
				return _fkColumnName;
			}
		}
		}
}
