/*
 * Keeps FieldInfo objects in insertion order in a list, with name lookup, bounds-checked indexing
 * and an enumerator that reads the list live.
 */
using System;
using System.Collections;

namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Summary description for FieldsCollection
	/// </summary>
    public class FieldsCollection :IEnumerable 
    { 
    	ArrayList FieldCollection;
       
        public FieldsCollection()
        {
			FieldCollection = new ArrayList();
        }

		public int Count
		{
			get
			{
				return FieldCollection.Count;
			}
		}


		public void Add(FieldInfo fieldInfo)
		{		
			FieldCollection.Add(fieldInfo);
		}
		
		public FieldInfo Find(string Name)
		{
			foreach (FieldInfo field in FieldCollection)
			{
				// Compares the upper-cased forms under invariant culture, so "id" finds "ID". The
				// first match wins, and Name must not be null.
				if (field.Name.ToUpper(System.Globalization.CultureInfo.InvariantCulture) == Name.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
				{
					return field;
				}
			}
			return null;
		}                

	
		public IEnumerator GetEnumerator()
		{
			return new DatabaseEnumerator(this);
		}

		public FieldInfo this[int index]
		{
			get
			{
				// The getter checks bounds itself. The setter relies on the list, so it can only
				// replace existing slots and cannot append.
				if (index < 0 || index >= FieldCollection.Count)
				{
					throw new System.ArgumentOutOfRangeException();
				}
				return (FieldInfo)FieldCollection[index];
			}
			set
			{
				FieldCollection[index] = value;
			}
		}

		private class DatabaseEnumerator:IEnumerator 
        {
			private FieldsCollection _fields;
			private int _index; 
            
			public DatabaseEnumerator(FieldsCollection fields)
            {
				_fields = fields;
				_index = -1;
			}

			/// <summary>
			/// Count is read on every step, so items added during a loop are visited. Reading
			/// Current before the first MoveNext asks the indexer for -1, which throws.
			/// </summary>
			public bool MoveNext()
			{
				_index++;
				if (_index >= _fields.FieldCollection.Count)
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
					return (_fields[_index]);
				}
			}

		} // END NESTED CLASS DatabaseEnumerator

    }
}
