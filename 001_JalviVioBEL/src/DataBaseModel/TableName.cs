/*
 * Names a table by optional catalog and schema plus table name. It gives value equality over all
 * three parts and a dotted full name that leaves out empty parts. FieldName and RelationshipInfo
 * rely on its == for their own equality.
 */
using System.Text;

namespace JalviVio.BEL.DataBaseModel
{
    public class TableName
    {
        private string _catalog;
        private string _schema;
        private string _name;

        public TableName(string catalog, string schema, string name)
        {
            _catalog = catalog;
            _schema = schema;
            _name = name;
        }

        /// <summary>
        /// Reads the three parts from tableInfo.TableName into a new instance.
        /// </summary>
        public TableName(TableInfo tableInfo)
        {
            _catalog = tableInfo.TableName.Catalog;
            _schema = tableInfo.TableName.Schema;
            _name = tableInfo.TableName.Name;
        }

        public static bool operator == (TableName lhs, TableName rhs)
        {
            // Each part is compared ordinally and case-sensitively; null equals only null, so a
            // null schema differs from an empty one even though FullName renders both the same
            // way.
            if (lhs._catalog == rhs._catalog &&
                lhs._schema == rhs._schema &&
                lhs._name == rhs._name)
                return true;
            return false;
        }

        public static bool operator != (TableName lhs, TableName rhs)
        {
            return ! (lhs == rhs);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The running value is multiplied by 31 before each part is added, null parts
                // count as 0, and unchecked keeps overflow wrapping instead of throwing.
                int h = 17;
                h = h * 31 + (_catalog == null ? 0 : _catalog.GetHashCode());
                h = h * 31 + (_schema == null ? 0 : _schema.GetHashCode());
                h = h * 31 + (_name == null ? 0 : _name.GetHashCode());
                return h;
            }
        }

        public override bool Equals(object o)
        {
            if (! (o is TableName))
                return false;
            return this == (TableName) o;
        }

        public string Catalog
        {
            get { return _catalog; }
        }

        public string Schema
        {
            get { return _schema; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string FullName
        {
            get
            {
                // This string could have formed like catalog.schema.table or
                // just catalog.table, or schema.table or only table (without
                // catalog and schema)

                StringBuilder sb = new StringBuilder();

                // Example: a null catalog with schema dbo and name Orders gives dbo.Orders; with
                // catalog Sales it gives Sales.dbo.Orders; with both empty it gives just Orders.
                if (_catalog != null && _catalog.Length > 0)
                    sb.AppendFormat("{0}.", _catalog);

                if (_schema != null && _schema.Length > 0)
                    sb.AppendFormat("{0}.", _schema);

                sb.Append(_name);

                return sb.ToString();
            }
        }

    }
}
