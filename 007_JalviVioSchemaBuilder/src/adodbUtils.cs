using ADODB;

namespace JalviVio.SchemaBuilder
{
	public sealed class adodbUtils
	{
		//Constructor
		private adodbUtils()
		{
		}

		/// <summary>
		/// Determines whether a valid ADODB.RecordSet contains no records
		/// </summary>
		/// <param name="recordSet">The ADODB.RecordSet</param>
		/// <returns>True if the RecordSet does not contain records</returns>
		public static bool RecordSetEmpty(ADODB.Recordset recordSet)
		{
			// A null record set counts as empty.
			bool isRecordSetEmpty = true;

			if(recordSet != null)
			{
				try 
				{
					// MoveFirst doubles as the row test: it throws a COMException when there is no
					// row to move to, which leaves the result true. On success the cursor is left
					// on the first record.
					recordSet.MoveFirst();
					isRecordSetEmpty = false;
				}
				catch(System.Runtime.InteropServices.COMException)
				{
					//All that was tested was the existence of a record
				}
			}

			return isRecordSetEmpty;
		}

		/// <summary>
		/// Searches an ADODB	RecordSet on a specified field with a value to search
		/// 
		/// Positions the cursor on the record if found or EOF if not found
		/// </summary>
		/// <param name="resetCursor">Resets the cursor to start search from the beginning</param>
		/// <param name="recordSet">The RecordSet to search</param>
		/// <param name="fieldName">The field name to seach on</param>
		/// <param name="fieldValue">The value to search for</param>
		/// <returns>True if fieldValue found in fieldName of the RecordSet</returns>
		public static bool SearchRecordSet(bool resetCursor, ADODB.Recordset recordSet, string fieldName, string fieldValue)
		{
			bool isFound = false;

			//Checking for records positions the cursor on the first record
			if((resetCursor) && (RecordSetEmpty(recordSet))) return false;

			// Without a reset the search starts from the current cursor position, so earlier rows
			// are skipped. When no match exists the loop leaves the cursor at EOF.
			while(!recordSet.EOF)
			{
				//Is this a valid record ready to be searched on
				if(recordSet.Fields[fieldName].Value.ToString() == fieldValue)
				{
					//Found it
					isFound = true;
					//Exit the loop
					break;
				}
				//Move the cursor to the next record
				recordSet.MoveNext();
			}

			return isFound;
		}
	}
}
