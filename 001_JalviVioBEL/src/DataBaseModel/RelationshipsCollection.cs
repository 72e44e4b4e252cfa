using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// databasemodel Class for relationships
	/// </summary>
    public class RelationshipsCollection :  IEnumerable 
    {    
		private ArrayList _relationships;

        
		//Constructor
        public RelationshipsCollection()
        {
			_relationships = new ArrayList();
        }

		//Returns number of relationships in the collection
		public int Count
		{
			get
			{
				return _relationships.Count;
			}
		}

		public void Clear()
		{
			_relationships.Clear();
		}
		
		//Test a relationship
		//Goes through all the relationships in the model and returns whether or not it exists
		public bool Contains(RelationshipInfo relation)
		{
			// Uses == on RelationshipInfo; unless that type overloads the operator this is
			// reference identity, so an equal but separate relationship is reported as absent.
			bool found = false;
			foreach (RelationshipInfo rel in _relationships)
			{
				if (relation == rel)
				{
					found = true;
					break;
				}
			}
			return found;
		}

		public void Add(RelationshipInfo relation)
		{
			_relationships.Add(relation);
		}
		
		//Extract and replace relationship at position index
		public void ReplaceAt(int index, RelationshipInfo relation)
		{
			_relationships.RemoveAt(index);
			_relationships.Insert(index, relation);
		}

		//Removes relationship at position index
		public void RemoveAt(int index)
		{
			// Items after the index shift down one place, so indexes held by callers move.
			_relationships.RemoveAt(index);
		}

		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new RelationshipEnumerator(this);
		}


		//Implement the enumerator
        private class RelationshipEnumerator:IEnumerator 
        {
			private RelationshipsCollection _relations;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public RelationshipEnumerator(RelationshipsCollection relations)
            {
				_relations = relations;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is reread each step; ReplaceAt or RemoveAt during enumeration can skip or
				// repeat items.
				if (_index >= _relations._relationships.Count)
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
					return (_relations[_index]);
				}
			}

		} // END NESTED CLASS RelationshipEnumerator


            public RelationshipInfo this[int index]
		{
			get
			{
				if (index < 0 || index >= _relationships.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (RelationshipInfo)_relationships[index];
			}
			set
			{
				_relationships[index] = value;
			}
		}
    }
}
