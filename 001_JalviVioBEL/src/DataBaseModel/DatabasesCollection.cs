using System;
using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Summary description for DatabasesCollection
	/// </summary>
    public class DatabasesCollection: IEnumerable 
    {    
			//Declare the collection to manage the databases in DataBase Model
		ArrayList DatabaseCollection;
       
			//Constructor
		public DatabasesCollection()
        {
			DatabaseCollection = new ArrayList();
        }

		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new DatabaseEnumerator(this);
		}

		
		//Implement the enumerator
        private class DatabaseEnumerator:IEnumerator 
        {
			private DatabasesCollection _databases;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public DatabaseEnumerator(DatabasesCollection SQLDatabases)
            {
				_databases = SQLDatabases;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is read on every step, so items added while enumerating are also visited.
				if (_index >= _databases.DatabaseCollection.Count)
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
					// Uses the checked indexer, so Current before MoveNext or after the end throws
					// ArgumentOutOfRangeException.
					return (_databases[_index]);
				}
			}

		} // END NESTED CLASS DatabaseEnumerator

		public DatabaseInfo this[int index]
		{
			get
			{
				// Bounds are checked only in the getter; the setter relies on ArrayList's own
				// range check.
				if (index < 0 || index >= DatabaseCollection.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (DatabaseInfo)DatabaseCollection[index];
			}
			set
			{
				DatabaseCollection[index] = value;
			}
		}
		
		public int Count
		{
			get
			{
				return DatabaseCollection.Count;
			}
		}
    }
}
