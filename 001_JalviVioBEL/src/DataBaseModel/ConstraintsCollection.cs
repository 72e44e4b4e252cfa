using System;
using System.Collections; 



namespace JalviVio.BEL.DataBaseModel
{

	/// <summary>
	/// Collection of constraints in the JalviVio.BEL database base model
	/// </summary>
    public class ConstraintsCollection: IEnumerable 
    {    
		ArrayList ConstraintCollection;
       
		//Constructor
		public ConstraintsCollection()
        {
			ConstraintCollection = new ArrayList();
        }

		//Add a new constraint to the collection
		public void Add(ConstraintInfo constraintInfo)
		{		
			ConstraintCollection.Add(constraintInfo);
		}
		
		
		//Returns number of constraints in collection
		public int Count
		{
			get
			{
				return ConstraintCollection.Count;
			}
		}

		
		public ConstraintInfo Find(string Name)
		{
			// Linear scan with case-sensitive ordinal string equality; the first constraint whose
			// name matches wins, so duplicates added later are never returned. Returns null when
			// nothing matches or the collection is empty.
			foreach (ConstraintInfo constraint in ConstraintCollection)
			{
				if (constraint.Name == Name)
				{
					return constraint;
				}
			}
			return null;
		}
		
			
		//Necessary to implement an enumerator for the collection
		public IEnumerator GetEnumerator()
		{
			return new ConstraintEnumerator(this);
		}

		
		//Implement the enumerator
        private class ConstraintEnumerator:IEnumerator 
        {
			private ConstraintsCollection _constraints;
			// Enumerators are positioned before the first element until the first MoveNext() call.
			private int _index; 
            
            //Constructor             
			public ConstraintEnumerator(ConstraintsCollection SQLConstraints)
            {
				_constraints = SQLConstraints;
				_index = -1;
			}

			//Implemented members of the IEnumerator interface.
			public bool MoveNext()
			{
				// Advancing past the end leaves the index beyond the last element; Current would
				// then throw through the indexer's range check until Reset is called.
				_index++;
				// Count is read live on each step, so constraints added during enumeration are
				// visited and removals can shift or skip items.
				if (_index >= _constraints.ConstraintCollection.Count)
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
					// Goes through the bounds-checked indexer, so reading Current before the first
					// MoveNext (index -1) throws ArgumentOutOfRangeException.
					return (_constraints[_index]);
				}
			}

		} // END NESTED CLASS ConstraintEnumerator

		public ConstraintInfo this[int index]
		{
			get
			{
			   // The getter checks bounds itself and throws ArgumentOutOfRangeException with no
			   // argument name.
			   if (index < 0 || index >= ConstraintCollection.Count)
			   {
					throw new System.ArgumentOutOfRangeException();
			   }
			   return (ConstraintInfo)ConstraintCollection[index];
			}
			set
			{
				// The setter has no own check; ArrayList throws on an out-of-range index, and it
				// cannot append.
				ConstraintCollection[index] = value;
			}
		}
    }
}
