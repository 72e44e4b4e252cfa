using System;
using System.Collections;
namespace JalviVio.BEL.DataBaseModel
{
	/// <summary>
	/// Untyped list of ViewInfo; duplicates are allowed and nothing checks for them.
	/// </summary>
	public class ViewsCollection:IEnumerable
	{
		ArrayList ViewCollection;

		//**********************************************************************
		/// <summary>
		/// ViewsCollection contructor.
		/// </summary>
        public ViewsCollection()
		{
			ViewCollection = new ArrayList();
		}
		//**********************************************************************
		/// <summary>
		/// Count property.
		/// </summary>
		public int Count
		{
			get
			{
				return ViewCollection.Count;
			}
		}

		//**********************************************************************
		/// <summary>
		/// Add method.
		/// </summary>
		/// <param name="viewInfo"></param>
		public void Add(ViewInfo viewInfo)
		{
			ViewCollection.Add(viewInfo);
		}

		//**********************************************************************
		/// <summary>
		/// Remove method.
		/// </summary>
		/// <param name="viewInfo"></param>
		public void Remove(ViewInfo viewInfo)
		{
			ViewCollection.Remove(viewInfo);
		}

		//**********************************************************************
		/// <summary>
		/// GetEnumerator method.
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator ()
		{
			return new ViewsEnumerator(this);
		}

		//**********************************************************************
		/// <summary>
		/// Indexer.
		/// </summary>
		/// <param name="index">View index</param>
		/// <returns>View</returns>
		public ViewInfo this[int index]
		{
			get
			{
				// The getter checks range and throws ArgumentOutOfRangeException; the setter
				// relies on ArrayList's own check.
				if (index < 0 || index >= ViewCollection.Count)
					throw new System.ArgumentOutOfRangeException();
				return (ViewInfo)ViewCollection[index];
			}

            set
            {
                ViewCollection[index] = value;
            }
		}

		//**********************************************************************
		/// <summary>
		/// This method returns true if this coollection already contains spcified view.
		/// </summary>
		/// <param name="view">SQL view</param>
		/// <returns>True if the view is contained.</returns>
		public bool Contains(ViewInfo view)
		{
			// Uses ViewInfo equality, which compares references unless ViewInfo overrides Equals.
			return ViewCollection.Contains(view);
		}

		//**********************************************************************
		/// <summary>
		/// This method clear the collection.
		/// </summary>
		public void Clear()
		{
			this.ViewCollection.Clear();
		}

		//**********************************************************************
		/// <summary>
		/// Find a view, based on view name.
		/// </summary>
		/// <returns>View (null if not found).</returns>
		public ViewInfo Find(TableName name )
		{
			foreach (ViewInfo view in ViewCollection)
			{
				// Uses TableName's == operator; returns the first match, or null when none
				// matches.
				if (view.ViewName == name)
                    return view;
			}
			return null;
		}
		//**********************************************************************
		/// <summary>
		/// This private nested class implements methods of IEnumerator interface.
		/// </summary>
		private class ViewsEnumerator:IEnumerator
		{
			private ViewsCollection _views;
            private int _index;
			public ViewsEnumerator(ViewsCollection SQLViews)
			{
				_views = SQLViews;
                _index = -1;
			}
			public bool MoveNext()
			{
				_index++;
				if (_index >= _views.ViewCollection.Count )
					return false;
				return true;
			}
			public void Reset()
			{
				_index = -1;
			}
			public object Current
			{
				get
				{
					// Before the first MoveNext or after the end, the indexer throws
					// ArgumentOutOfRangeException.
					return _views[_index];
				}
			}
		}
	}
}
