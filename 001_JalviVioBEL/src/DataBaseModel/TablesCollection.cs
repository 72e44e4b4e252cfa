using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for TablesCollection
	/// </summary>
    public class TablesCollection :  IEnumerable 
    {    
		ArrayList TableCollection;
		//Constructor
		public TablesCollection()
        {
			TableCollection = new ArrayList();
        }


		public int Count
		{
			get
			{
				return TableCollection.Count;
			}
		}

		
		public void Add(TableInfo tableInfo)
		{		
			TableCollection.Add(tableInfo);
		}

		public void Remove(TableInfo tableInfo)
		{		
			// ArrayList.Remove uses TableInfo.Equals, which is not overridden here, so only the
			// same instance is removed.
			TableCollection.Remove(tableInfo);
		}
		
		public bool Contains(TableInfo Table)
		{		
			return TableCollection.Contains(Table);
		}

		/// <summary>
		/// Matches with TableName's == operator; unless that type overloads it, a separately built
		/// name with the same parts is not found. Returns null when nothing matches.
		/// </summary>
		public TableInfo Find(TableName tableName)
		{
			foreach (TableInfo Table in TableCollection)
			{
				if (Table.TableName == tableName)
				{
					return Table;
				}
			}
			return null;
		}	
		

		public void Clear()
		{                
			TableCollection.Clear();
		}

		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new TablesEnumerator(this);
		}

		
		//Implement the enumerator
        private class TablesEnumerator:IEnumerator 
        {
			private TablesCollection _tables;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public TablesEnumerator(TablesCollection SQLTables)
            {
				_tables = SQLTables;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is read live, so tables added during enumeration are included.
				if (_index >= _tables.TableCollection.Count)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			public void Reset()
			{
				_index = -1;
			}
			public object Current
			{
				get
				{
					// Current goes through the checked indexer and throws outside a valid
					// position.
					return (_tables[_index]);
				}
			}

		} // END NESTED CLASS TablesEnumerator


            public TableInfo this[int index]
		{
			get
			{
				if (index < 0 || index >= TableCollection.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (TableInfo) TableCollection[index];
			}
			set
			{
				TableCollection[index] = value;
			}
		}
    }
}
