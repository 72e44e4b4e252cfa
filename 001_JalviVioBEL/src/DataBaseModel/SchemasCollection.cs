/*
 * Keeps SchemaInfo objects in insertion order with add, remove, clear, lookup and indexed access,
 * plus an enumerator over the live list. Contains and Remove match by SchemaInfo.Equals on
 * catalog, name and owner, while Find matches by name alone.
 */
using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Summary description for SchemasCollection
	/// </summary>
    public class SchemasCollection: IEnumerable 
    {    
		ArrayList SchemaCollection;
		//Constructor
		public SchemasCollection()
        {
			SchemaCollection = new ArrayList();
        }


		public int Count
		{
			get
			{
				return SchemaCollection.Count;
			}
		}

		
		public void Add(SchemaInfo schemaInfo)
		{		
			SchemaCollection.Add(schemaInfo);
		}

		public void Remove(SchemaInfo schemaInfo)
		{		
			// Removes only the first entry equal to the argument, which may be a different
			// instance holding the same three values. Nothing happens if no entry matches.
			SchemaCollection.Remove(schemaInfo);
		}
		
		public bool Contains(SchemaInfo schemaInfo)
		{		
			return SchemaCollection.Contains(schemaInfo);
		}

		/// <summary>
		/// The match is case-sensitive and ignores catalog and owner, so two schemas with the same
		/// name in different catalogs resolve to the earlier one.
		/// </summary>
		public SchemaInfo Find(string schemaName)
		{
			foreach (SchemaInfo schemaInfo in SchemaCollection)
			{
				if (schemaInfo.Name == schemaName)
				{
					return schemaInfo;
				}
			}
			return null;
		}	
		

		public void Clear()
		{                
			SchemaCollection.Clear();
		}

		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new SchemasEnumerator(this);
		}

			
		//Implement the enumerator
        private class SchemasEnumerator:IEnumerator 
        {
			private SchemasCollection _schemas;
			private int _index; 
            
			public SchemasEnumerator(SchemasCollection schemaCollection)
            {
				_schemas = schemaCollection;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				// Count is reread on each step, so a Clear during a loop ends the loop at the next
				// MoveNext.
				_index++;
				if (_index >= _schemas.SchemaCollection.Count)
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
					return (_schemas[_index]);
				}
			}

		} // END NESTED CLASS SchemasEnumerator


            public SchemaInfo this[int index]
		{
			get
			{
			   if (index < 0 || index >= SchemaCollection.Count)
			   {
					throw new System.ArgumentOutOfRangeException();
			   }
			   return (SchemaInfo) SchemaCollection[index];
			}
			set
			{
				SchemaCollection[index] = value;
			}
		}
    }
}
