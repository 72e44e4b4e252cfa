using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// datbasemodel Class for related tables
	/// </summary>
    public class RelatedTablesCollection :  IEnumerable 
    {    
		private ArrayList _relatedTables;

        //Constructor
        public RelatedTablesCollection()
        {
			_relatedTables = new ArrayList();
        }

		public int Count
		{
			get
			{
				return _relatedTables.Count;
			}
		}

		public void Add(RelatedTableInfo relatedTable)
		{		
			_relatedTables.Add(relatedTable);
		}
		
		/// <summary>
		/// Uses TableName's == operator; unless that type overloads it, this is reference
		/// comparison, so an equal name built separately does not match.
		/// </summary>
		public RelatedTableInfo Find(TableName name)
		{
			foreach (RelatedTableInfo tableinfo in _relatedTables)
			{
				if (tableinfo.TableName == name)
				{
					return tableinfo;
				}
			}
			return null;
		}	
		
			
		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new RelatedTableEnumerator(this);
		}


		//Implement the enumerator
        private class RelatedTableEnumerator:IEnumerator 
        {
			private RelatedTablesCollection _tables;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public RelatedTableEnumerator(RelatedTablesCollection tables)
            {
				_tables = tables;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is read live on each step, so the collection may change while iterating.
				if (_index >= _tables._relatedTables.Count)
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
					// The checked indexer makes Current throw before the first MoveNext and after
					// the end.
					return (_tables[_index]);
				}
			}

		} // END NESTED CLASS RelatedTableEnumerator


            public RelatedTableInfo this[int index]
		{
			get
			{
				// Only the getter checks the range; assignment relies on ArrayList's own check.
				if (index < 0 || index >= _relatedTables.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (RelatedTableInfo)_relatedTables[index];
			}
			set
			{
				_relatedTables[index] = value;
			}
		}
    }
}
