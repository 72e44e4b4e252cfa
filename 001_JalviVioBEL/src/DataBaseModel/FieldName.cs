/*
 * Identifies a column by table (catalog, schema, table) plus column name, with value equality and
 * two dotted display names built from the TableName it creates.
 */
using System.Globalization;

namespace JalviVio.BEL.DataBaseModel
{
    public class FieldName
    {
        private TableName _tableName;
        private string _name;

        public FieldName(string catalog, string schema, string tableName, string name)
        {
            _tableName = new TableName(catalog, schema, tableName);
            _name = name;
        }

        /// <summary>
        /// Table parts go through TableName's own ==, and the column name is compared ordinally, so
        /// two separately built instances with the same four strings are equal.
        /// </summary>
        public static bool operator == (FieldName lhs, FieldName rhs)
        {
            // Equals if same column of same table
            if (
                lhs._tableName == rhs._tableName &&
                lhs._name == rhs._name)
                return true;
            return false;
        }

        public static bool operator != (FieldName lhs, FieldName rhs)
        {
            // Not equals if different or differents tables
            return ! (lhs == rhs);
        }

        public override int GetHashCode()
        {
            // Only the name is hashed; equal instances always share a name, so hashes stay
            // consistent, while same-named columns in different tables merely collide.
            return _name == null ? 0 : _name.GetHashCode();
        }

        public override bool Equals(object o)
        {
            // A null argument or another type fails the is test and yields false.
            if (! (o is FieldName))
                return false;
            return this == (FieldName) o;
        }

        public TableName TableName
        {
            get { return _tableName; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string FullName
        {
            get
            {
                // Example: schema dbo, table Orders, name Id gives dbo.Orders.Id; ShortName gives
                // Orders.Id.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", _tableName.FullName, _name);
            }
        }
        public string ShortName
        {
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", _tableName.Name, _name);
            }
        }
    }
}
