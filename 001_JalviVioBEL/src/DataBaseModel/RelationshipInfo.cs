/*
 * Describes a link between a primary column and a foreign column, each built as a FieldName from
 * raw strings, together with its relationship, join and operator kinds. Instances compare by
 * value: the two columns, the join type and the operator type decide equality, while the name and
 * relationship type are ignored, so two differently named links over the same columns count as
 * equal.
 */
namespace JalviVio.BEL.DataBaseModel
{
    public class RelationshipInfo
    {
        private string _name;
        private FieldName _primaryColumn;
        private FieldName _foreignColumn;
        private RelationshipType _relationshipType;
        private JoinType _joinType;
        private OperatorType _operatorType;

        public RelationshipInfo(
            string name,
            string primaryCatalog, string primarySchema, string primaryTable, string primaryColumn,
            string foreignCatalog, string foreignSchema, string foreignTable, string foreignColumn,
            RelationshipType relationshipType, JoinType joinType, OperatorType operatorType)
        {
            _name = name;
            _primaryColumn = new FieldName(primaryCatalog, primarySchema, primaryTable, primaryColumn);
            _foreignColumn = new FieldName(foreignCatalog, foreignSchema, foreignTable, foreignColumn);
            _relationshipType = relationshipType;
            _joinType = joinType;
            _operatorType = operatorType;
        }

        public static bool operator == (RelationshipInfo lhs, RelationshipInfo rhs)
        {
            // Column checks delegate to FieldName ==, which compares full table identity and
            // column name.
            if ( lhs._primaryColumn == rhs._primaryColumn &&
                 lhs._foreignColumn == rhs._foreignColumn &&
                 lhs._joinType == rhs._joinType &&
                 lhs._operatorType == rhs._operatorType)
                return true;
            return false;
        }

        public static bool operator != (RelationshipInfo lhs, RelationshipInfo rhs)
        {
            return ! (lhs == rhs);
        }

        public override int GetHashCode()
        {
            // Only the join and operator types feed the hash; both also take part in ==, so equal
            // instances always hash alike, though links differing only in columns collide.
            return (_joinType.GetHashCode() * 397) ^ _operatorType.GetHashCode();
        }

        public override bool Equals(object o)
        {
            // A null argument or any other type fails the is test and yields false.
            if (! (o is RelationshipInfo))
                return false;
            return this == (RelationshipInfo) o;
        }

        public string Name
        {
            get { return _name; }
        }

        public FieldName PrimaryColumn
        {
            get { return _primaryColumn; }
        }
        
        public FieldName ForeignColumn
        {
            get { return _foreignColumn; }
        }
        
        public RelationshipType RelationshipType
        {
            get { return _relationshipType; }
        }
        
        public JoinType JoinType
        {
            get { return _joinType; }
        }
        
        public OperatorType OperatorType
        {
            get { return _operatorType; }
        }

    }
}
