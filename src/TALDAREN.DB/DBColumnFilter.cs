/*
 * Holds one comparison of a column with a value and cannot be changed after construction.
 * SQLHelper.GetFilter renders it, turning a null Value with Equals or IsNotEqual into IS NULL or
 * IS NOT NULL.
 */
namespace TALDAREN.DB
{
    public class DBColumnFilter : DBFilterBase
    {
        public DBColumnFilter(string columnName, ComparisonOperator o, object value) : base()
        {
            ColumnName = columnName;
            Operator = o;
            Value = value;
        }

        public string ColumnName
        {
            get;
            private set;
        }

        public ComparisonOperator Operator
        {
            get;
            private set;
        }

        public object Value
        {
            get;
            private set;
        }
    }
}
