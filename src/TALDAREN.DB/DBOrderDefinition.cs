/*
 * Pairs a column name with a sort direction, fixed at construction, for the Select overloads that
 * take an order array.
 */
namespace TALDAREN.DB
{
    public class DBOrderDefinition
    {
        public DBOrderDefinition(string columnName, DBOrderDirection direction)
        {
            ColumnName = columnName;
            Direction = direction;
        }

        public string ColumnName
        {
            get;
            private set;
        }

        public DBOrderDirection Direction
        {
            get;
            private set;
        }
    }
}
