/*
 * Builds the fixed list of comparison operators offered for criteria, each pairing a display
 * description with its SQL text and CriteriaType, and looks one up by that SQL text. Each new
 * Criterias instance builds its own list in the constructor. CriteriaDataTable.AddRow creates one
 * to check the operator stored in the previous row.
 */
#region Added namespace references

using System;
using System.Collections;
#endregion


namespace JalviVio.ReportEngine
{
	//--------------------------------------------------------------------
	public class Criterias
	//--------------------------------------------------------------------
	{
		#region Static Constant Member Variables

		//--------------------------------------------------------------------
		// To add a new Criteria to support, add a description constant here,
		//	and add a line in the constructor.
		public const string DefaultCriteria = "=";
		/// <summary>
		/// DefaultCriteria above is SQL text, not a description. It matches the "equals" entry
		/// below, and CriteriaDataTable writes it into every new row's Criteria cell.
		/// </summary>
		private const string _Equals = "equals";
		private const string _NotEquals = "does not equal";
		private const string _GreaterThan = "is greater than";
		private const string _GreaterThanEqual = "is greater than or equal to";
		private const string _LessThan = "is less than";
		private const string _LessThanEqual = "is less than or equal to";
		private const string _BeginsWith = "begins with";
		private const string _DoesNotBeginWith = "does not begin with";
		private const string _EndsWith = "ends with";
		private const string _DoesNotEndWith = "does not end with";
		private const string _Contains = "contains";
		private const string _DoesNotContain = "does not contain";
		/// <summary>
		/// The two null tests are the only operators of type NullComparison, and that type is what
		/// lets a criteria row keep an empty Value.
		/// </summary>
		private const string _IsNotNull = "is not empty (null)";
		private const string _IsNull = "is empty (null)";
		private const string _In = "is one of";
		private const string _NotIn = "is not one of";
		private const string _Between = "is between";
		private const string _NotBetween = "is not between";
		//--------------------------------------------------------------------

		#endregion

		#region Private Member Variables

		// The ArrayList of Criteria supported by our system.
		private ArrayList _criterias;

		#endregion


		#region Public Properties

		//--------------------------------------------------------------------
		public ArrayList SupportedCriterias 
		//--------------------------------------------------------------------
		{
			// Returns the list itself, so any change made through it also changes what Find
			// searches.
			get { return _criterias; }
		}

		#endregion


		#region Constructor / Destructor

		//--------------------------------------------------------------------
		public Criterias()
		//--------------------------------------------------------------------
		{
			// Initialize the Supported Criteria Items
			_criterias = new ArrayList();

			// Add the list of supported Criteria Items here.
			AddCriteria(_Equals, "=", CriteriaType.Comparison);
			AddCriteria(_NotEquals, "<>", CriteriaType.Comparison);
			AddCriteria(_GreaterThan, ">", CriteriaType.Comparison);
			AddCriteria(_GreaterThanEqual, ">=", CriteriaType.Comparison);
			AddCriteria(_LessThan, "<", CriteriaType.Comparison);
			AddCriteria(_LessThanEqual, "<=", CriteriaType.Comparison);
			// The LIKE, IN and BETWEEN entries carry a {0} placeholder in their SQL text marking
			// where the value goes. The comparison and null entries have none.
			AddCriteria(_BeginsWith, "LIKE '{0}%'", CriteriaType.Like);
			AddCriteria(_DoesNotBeginWith, "NOT LIKE '{0}%'", CriteriaType.Like);
			AddCriteria(_EndsWith, "LIKE '%{0}'", CriteriaType.Like);
			AddCriteria(_DoesNotEndWith, "NOT LIKE '%{0}'", CriteriaType.Like);
			AddCriteria(_Contains, "LIKE '%{0}%'", CriteriaType.Like);
			AddCriteria(_DoesNotContain, "NOT LIKE '%{0}%'", CriteriaType.Like);
			AddCriteria(_IsNotNull, "IS NOT NULL", CriteriaType.NullComparison);
			AddCriteria(_IsNull, "IS NULL", CriteriaType.NullComparison);
			AddCriteria(_In, "IN ({0})", CriteriaType.In);
			AddCriteria(_NotIn, "NOT IN ({0})", CriteriaType.In);
			AddCriteria(_Between, "BETWEEN {0}", CriteriaType.Between);
			AddCriteria(_NotBetween, "NOT BETWEEN {0}", CriteriaType.Between);
		}

		#endregion

		#region Public Methods

		//--------------------------------------------------------------------
		public Criteria Find(string sql)
		//--------------------------------------------------------------------
		{
			Criteria criteria = null;
			
			if (criteria == null)
			{
				// Searches in constructor order and returns the first entry whose SQL equals the
				// argument exactly (ordinal and case-sensitive), or null if none does. For
				// example, "<>" gives the "does not equal" entry, while "like '{0}%'" gives null.
				foreach (Criteria item in _criterias)
				{
					if (item.SQL == sql)
					{
						criteria = item;
						break;
					}
				}
			}

			return criteria;
		}

		#endregion

		#region Private Methods

		//--------------------------------------------------------------------
		private void AddCriteria(string description, string SQL, CriteriaType criteriaType)
		//--------------------------------------------------------------------
		{
			// Entries are appended in call order, which is the order Find searches and
			// SupportedCriterias exposes.
			Criteria criteria = new Criteria(description, SQL, criteriaType);

			_criterias.Add(criteria);
		}

		#endregion

	}
}
