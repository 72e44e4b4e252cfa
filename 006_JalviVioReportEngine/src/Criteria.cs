/*
 * Holds one comparison operator that report criteria can use: a display description, the SQL text
 * for it and its CriteriaType, all fixed when it is built. Criterias builds the full list of these
 * objects. SupportsDataType lets a caller check whether the operator can be applied to a column
 * with a given data type name.
 */
#region Added namespace references

using System;
using System.Globalization;
#endregion


namespace JalviVio.ReportEngine
{
	//--------------------------------------------------------------------
	public class Criteria
	//--------------------------------------------------------------------
	{
		#region Private Member Variables

		// The description and SQL for this Criteria Item.
		private string _description = null;
		private string _SQL = null;
		/// <summary>
		/// Like the two fields above, this is assigned only in the constructor and exposed through
		/// get-only properties, so a Criteria never changes after it is built.
		/// </summary>
		private CriteriaType _criteriaType;

		#endregion


		#region Public Properties

		//--------------------------------------------------------------------
		public string Description
		//--------------------------------------------------------------------
		{
			get { return _description; }
		}

		//--------------------------------------------------------------------
		public string SQL
		//--------------------------------------------------------------------
		{
			get { return _SQL; }
		}
		//--------------------------------------------------------------------
		public CriteriaType CriteriaType
		//--------------------------------------------------------------------
		{
			get { return _criteriaType; }
		}
		
		#endregion


		#region Constructor

		//--------------------------------------------------------------------
		public Criteria(string description, string SQL, CriteriaType criteriaType)
		//--------------------------------------------------------------------
		{
			_description = description;
			_SQL = SQL;
			_criteriaType = criteriaType;
		}

		#endregion


		#region Public Methods
		
		//--------------------------------------------------------------------
		public bool SupportsDataType(string mixedCaseDataType)
		//--------------------------------------------------------------------
		{
			// The type name is lowercased with the invariant culture so the switch matches
			// regardless of case; for example "Boolean" becomes "boolean". A null argument throws
			// here.
			string dataType = mixedCaseDataType.ToLower(CultureInfo.InvariantCulture);
			bool refBool = false;

			switch (dataType)
			{
				//--------------------------------------------------------------------
				case "boolean":
				//--------------------------------------------------------------------
					if ((this._SQL == "=") || (this._SQL == "<>"))
					{
						// Booleans allow only equality tests. With SQL "<>" the result is true;
						// with ">" or a LIKE pattern it stays false.
						refBool = true;
					}

					break;

				//--------------------------------------------------------------------
				case "bigint":
				case "decimal":
				case "double":
				case "integer":
				case "numeric":
				case "single":
				case "smallint":
				case "tinyint":
				case "unsignedbigint":
				case "unsignedint":
				case "unsignedsmallint":
				case "unsignedtinyint":
				case "varnumeric":
				//--------------------------------------------------------------------
					refBool = true;
					break;

				//--------------------------------------------------------------------
				default:
				//--------------------------------------------------------------------
					refBool = true;
					// Any name not listed above is accepted for every operator, the same as the
					// numeric names, so only "boolean" can return false.
					break;
			}

			return refBool;
		}

		#endregion
	}
}
