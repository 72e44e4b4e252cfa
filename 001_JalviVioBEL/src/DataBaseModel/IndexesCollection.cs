using System;
using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Summary description for IndexesCollection
	/// </summary>
    public class IndexesCollection: IEnumerable 
    {    
			//Declare the collection to manage the indexes in DataBase Model
		ArrayList IndexCollection;
       
			//Constructor
		public IndexesCollection()
        {
			IndexCollection = new ArrayList();
        }

		public IndexInfo this[int index]
		{
			get
			{
				// Only the getter validates the index; the setter leans on ArrayList's range check
				// and cannot append.
				if (index < 0 || index >= IndexCollection.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (IndexInfo)IndexCollection[index];
			}
			set
			{
				IndexCollection[index] = value;
			}
		}
		
		public int Count
		{
			get
			{
				return IndexCollection.Count;
			}
		}

		/// <summary>
		/// Case-sensitive exact match on Name; returns the first index added under that name or
		/// null.
		/// </summary>
		public IndexInfo Find(string Name)
		{
			foreach (IndexInfo index in IndexCollection)
			{
				if (index.Name == Name)
				{
					return index;
				}
			}
			return null;
		}
		
		
		public void Add(IndexInfo NewIndexInfo)
		{
			IndexCollection.Add(NewIndexInfo);
		}

		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new IndexEnumerator(this);
		}

		
		//Implement the enumerator
        private class IndexEnumerator:IEnumerator 
        {
			private IndexesCollection _indexes;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public IndexEnumerator(IndexesCollection SQLIndexes)
            {
				_indexes = SQLIndexes;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is read on every call, so the enumerator reflects changes made while
				// iterating.
				if (_index >= _indexes.IndexCollection.Count)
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
					// Goes through the checked indexer, so Current is invalid before the first
					// MoveNext and after the end.
					return (_indexes[_index]);
				}
			}

		} // END NESTED CLASS IndexEnumerator
		}

}
