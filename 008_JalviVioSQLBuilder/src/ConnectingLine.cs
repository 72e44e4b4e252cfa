/*
 * Holds one diagram link between two movable items: the item at each end, the field on each side,
 * the comparison operator and the join text. Values are stored and read back through plain set/get
 * pairs.
 */
namespace JalviVio.SQLBuilder
{
	public class ConnectingLine
	{
		public MovableItem startItem;
		public MovableItem endItem;
		/// <summary>
		/// Join keyword text placed between the two tables, such as INNER JOIN or LEFT OUTER JOIN.
		/// </summary>
		private string joining;
		private string operation;

		private string startField;
		private string endField;

		public ConnectingLine()
		{
		}
		public void 	setOperation(string op)
		{ operation=op;}

		public void 	setJoining(string jn)
		{ joining=jn;}

		public void 	setStartField(string sf)
		{ startField=sf;}

		public void 	setEndField(string ef)
		{ endField=ef;}

		public string getOperation()
		{ return operation;} 

		public string getJoining()
		{ return joining;} 

		public string getStartField()
		{ return startField;} 

		public string getEndField()
		{ return endField;}
	} //end of class connecting line
} //end of namespace
