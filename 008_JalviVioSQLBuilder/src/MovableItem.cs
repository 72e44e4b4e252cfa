/*
 * Diagram item carrying a table name; SqlBuilder matches items by reference.
 */
namespace JalviVio.SQLBuilder
{
public class MovableItem
	{
		public string tableName;

		public MovableItem()
		{
		}
	}
}
