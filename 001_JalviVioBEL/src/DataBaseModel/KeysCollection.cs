using System;
using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Summary description for KeysCollection
	/// </summary>
    public class KeysCollection: IEnumerable 
    {    
		ArrayList KeyCollection;

		//Constructor
		public KeysCollection()
        {
			KeyCollection = new ArrayList();
        }

		public int Count
		{
			get
			{
				return KeyCollection.Count;
			}
		}

		
		public void Add(KeyInfo NewKeyInfo)
		{		
			KeyCollection.Add(NewKeyInfo);
		}
		
		/// <summary>
		/// Case-sensitive match on Name across all key kinds stored here; returns the first match
		/// or null.
		/// </summary>
		public KeyInfo Find(string Name)
		{
			foreach (KeyInfo key in KeyCollection)
			{
				if (key.Name == Name)
				{
					return key;
				}
			}
			return null;
		}	
		
			
		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new KeyEnumerator(this);
		}


		//Implement the enumerator
        private class KeyEnumerator:IEnumerator 
        {
			private KeysCollection _keys;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public KeyEnumerator(KeysCollection SQLKeys)
            {
				_keys = SQLKeys;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				_index++;
				// Count is read live, so keys added during enumeration are included.
				if (_index >= _keys.KeyCollection.Count)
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
					// Current uses the bounds-checked indexer and throws outside a valid position.
					return (_keys[_index]);
				}
			}

		} // END NESTED CLASS KeyEnumerator


            public KeyInfo this[int index]
		{
			get
			{
				if (index < 0 || index >= KeyCollection.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (KeyInfo)KeyCollection[index];
			}
			set
			{
				KeyCollection[index] = value;
			}
		}
    }
}
