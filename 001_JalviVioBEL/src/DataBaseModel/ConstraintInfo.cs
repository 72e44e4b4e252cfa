/*
 * Holds one constraint's name, text and description, which are fixed at construction, plus a
 * settable link to the table that owns it.
 */
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// ConstraintInfo class for constraints in JalviVio.BEL database model
	/// </summary>
    public class ConstraintInfo 
    { 
		private string _name;
		private string _text;
		private string _description;
		/// <summary>
		/// Stays null until a caller assigns Table, because the constructor does not set it.
		/// </summary>
		private TableInfo _tableInfo;
            
        public ConstraintInfo(string Name, string Text, string Description)
        {
            _name = Name;
			_text = Text;
			_description = Description;
        }

		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Text
		{
			get
			{
				return _text;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
		}

		public TableInfo  Table
		{
			get
			{
				return _tableInfo;
			}
			set 
			{
				_tableInfo = value;
			}
		}
		
   }
}
