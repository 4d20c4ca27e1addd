/*
 * Builds SQL text for one database dialect and collects it in the SQL property. Each public
 * command validates its arguments, asks a protected abstract On method of the subclass for the
 * statement, and hands the result to AddToSQL, which joins statements with line breaks. GetFilter
 * renders filters for every dialect by walking nested groups recursively and quoting identifiers
 * and values with the overridable quotation strings. GetDataType maps .NET types to column types
 * through abstract per-type methods, so a subclass supplies only its dialect's spellings. SQL
 * keeps growing until ClearSQL resets it to null.
 */
using System;
using System.Globalization;

namespace TALDAREN.DB
{
    public abstract class SQLHelper : ISQLHelper
    {
        protected SQLHelper() : base()
        {
            // Starts as the placeholder "{0}"; subclasses can replace it through the protected
            // setter.
            Database = "{0}";
        }

        public string Database
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets prefix for quotation
        /// </summary>
        public virtual string QuotationStart
        {
            get
            {
                // Empty by default, so q leaves identifiers bare unless a subclass overrides both
                // ends.
                return "";
            }
        }

        /// <summary>
        /// Gets postfix for quotation
        /// </summary>
        public virtual string QuotationEnd
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Gets prefix for text quotation
        /// </summary>
        public virtual string TextQuotationStart
        {
            get
            {
                // A single quote by default. GetFilter doubles every occurrence of
                // TextQuotationEnd inside a value, so O'Neil is written as 'O''Neil'.
                return "'";
            }
        }

        /// <summary>
        /// Gets postfix for text quotation
        /// </summary>
        public virtual string TextQuotationEnd
        {
            get
            {
                return "'";
            }
        }

        /// <summary>
        /// Null until the first AddToSQL and again after ClearSQL; only those two methods change
        /// it.
        /// </summary>
        public string SQL
        {
            get;
            private set;
        }

        /// <summary>
        /// Maps each comparison to its SQL operator. An unlisted value yields an empty string, and
        /// GetFilter places that between the column and the value as it is.
        /// </summary>
        public virtual string GetOperator(ComparisonOperator item)
        {
            switch (item)
            {
                case ComparisonOperator.Equals:
                    return "=";
                case ComparisonOperator.IsGreaterThan:
                    return ">";
                case ComparisonOperator.IsGreaterThanOrEqual:
                    return ">=";
                case ComparisonOperator.IsSmallerThan:
                    return "<";
                case ComparisonOperator.IsSmallerThanOrEqual:
                    return "<=";
                case ComparisonOperator.IsNotEqual:
                    return "<>";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns AND or OR for joining the children of a DBMultiFilter; any other value yields an
        /// empty string.
        /// </summary>
        public virtual string GetFilterCombinationType(FilterCombinationType item)
        {
            switch (item)
            {
                case FilterCombinationType.And:
                    return "AND";
                case FilterCombinationType.Or:
                    return "OR";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Sets SQL to null rather than empty. AddToSQL treats both alike, but readers of SQL see
        /// null until the next statement is added.
        /// </summary>
        public void ClearSQL()
        {
            SQL = null;
        }

        /// <summary>
        /// charSet may be null and reaches OnCreateDB unchanged; only a null connection is
        /// rejected.
        /// </summary>
        public void CreateDB(DatabaseConnection connection, string charSet = null)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            AddToSQL(OnCreateDB(connection, charSet));
        }

        protected abstract string OnCreateDB(DatabaseConnection connection, string charSet = null);

        public void DeleteDB(DatabaseConnection connection)
        {
            if (connection == null)
                throw new ArgumentNullException("connection");

            AddToSQL(OnDeleteDB(connection));
        }

        protected abstract string OnDeleteDB(DatabaseConnection connection);

        /// <summary>
        /// The default OnBeforeDeleteDB returns an empty string, which still reaches AddToSQL; if
        /// SQL already holds text, the call adds a bare line break.
        /// </summary>
        public void BeforeDeleteDB(DatabaseConnection connection)
        {
            AddToSQL(OnBeforeDeleteDB(connection));
        }

        protected virtual string OnBeforeDeleteDB(DatabaseConnection connection)
        {
            return "";
        }

        /// <summary>
        /// Returns the script unchanged, so by default ProcessSQLScript appends the raw text; the
        /// name is available only to overrides.
        /// </summary>
        protected virtual string OnProcessSQLScript(string sql, string name)
        {
            return sql;
        }

        /// <summary>
        /// The four step hooks do nothing and report true unless they are overridden; they do not
        /// touch SQL.
        /// </summary>
        public virtual bool CreateDatabasePostSteps(DatabaseConnection connection)
        {
            return true;
        }

        public virtual bool CreateDatabasePreSteps(DatabaseConnection connection)
        {
            return true;
        }

        public virtual bool DeleteDatabasePostSteps(DatabaseConnection connection)
        {
            return true;
        }

        public virtual bool DeleteDatabasePreSteps(DatabaseConnection connection)
        {
            return true;
        }

        public void ProcessSQLScript(string sql, string name)
        {
            if (sql == null)
                throw new ArgumentNullException("sql");

            if (name == null)
                throw new ArgumentNullException("name");

            AddToSQL(OnProcessSQLScript(sql, name));
        }

        /// <summary>
        /// Because of params, callers can pass keys inline. An empty array passes the null check
        /// and reaches OnAddTable; only an explicit null array is rejected.
        /// </summary>
        public void AddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (primaryKeys == null)
                throw new ArgumentNullException("primaryKeys");

            AddToSQL(OnAddTable(tableName, primaryKeys));
        }

        protected abstract string OnAddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys);

        public void DeleteTable(string tableName)
        {
            AddToSQL(OnDeleteTable(tableName));
        }

        protected abstract string OnDeleteTable(string tableName);

        /// <summary>
        /// type, max and defaultValue reach OnAddColumn unchecked. A null type, or any type
        /// GetDataType does not map, makes GetDataType throw NotImplementedException if the
        /// override calls it.
        /// </summary>
        public void AddColumn(string tableName, string columnName, Type type, int? max = null, bool isNullable = true, object defaultValue = null)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (columnName == null)
                throw new ArgumentNullException("columnName");

            AddToSQL(OnAddColumn(tableName, columnName, type, max, isNullable, defaultValue));
        }

        protected abstract string OnAddColumn(string tableName, string columnName, Type type, int? max, bool isNullable, object defaultValue);

        /// <summary>
        /// Called on a SQLHelper reference, isNullable defaults to false; called through
        /// ISQLHelper, the interface's default of true applies instead.
        /// </summary>
        public void ChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max = null, bool isNullable = false, object defaultValue = null)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (newColumnName == null)
                throw new ArgumentNullException("newColumnName");

            AddToSQL(OnChangeColumn(tableName, columnName, newColumnName, type, max, isNullable, defaultValue));
        }

        protected abstract string OnChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max, bool isNullable, object defaultValue);

        public void DeleteColumn(string tableName, string columnName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (columnName == null)
                throw new ArgumentNullException("columnName");

            AddToSQL(OnDeleteColumn(tableName, columnName));
        }

        protected abstract string OnDeleteColumn(string tableName, string columnName);

        /// <summary>
        /// Appends the text from OnColumnExists like any other command; the method returns nothing,
        /// so callers get only the statement in SQL.
        /// </summary>
        public void ColumnExists(string tableName, string columnName)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (columnName == null)
                throw new ArgumentNullException("columnName");

            AddToSQL(OnColumnExists(tableName, columnName));
        }

        protected abstract string OnColumnExists(string tableName, string columnName);

        /// <summary>
        /// All five names must be non-null; the two ForeignKeyUpdateType values are passed on
        /// unchecked.
        /// </summary>
        public void AddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (name == null)
                throw new ArgumentNullException("name");

            if (columnName == null)
                throw new ArgumentNullException("columnName");

            if (foreignTableName == null)
                throw new ArgumentNullException("foreignTableName");

            if (foreignColumnName == null)
                throw new ArgumentNullException("foreignColumnName");

            AddToSQL(OnAddForeignKey(tableName, name, columnName, foreignTableName, foreignColumnName, onUpdate, onDelete));
        }

        protected abstract string OnAddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete);

        public void DeleteForeignKey(string tableName, string name)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (name == null)
                throw new ArgumentNullException("name");

            AddToSQL(OnDeleteForeignKey(tableName, name));
        }

        protected abstract string OnDeleteForeignKey(string tableName, string name);

        public void DeleteIndex(string tableName, string name)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (name == null)
                throw new ArgumentNullException("name");

            AddToSQL(OnDeleteIndex(tableName, name));
        }

        protected abstract string OnDeleteIndex(string tableName, string name);

        /// <summary>
        /// Renders a filter tree as a condition string without any WHERE keyword; the method only
        /// returns text and never appends it to SQL.
        /// </summary>
        public string GetFilter(DBFilterBase filterExpression)
        {
            if (filterExpression is DBMultiFilter dbmultiFilter)
            {
                // An empty or null Items list renders as an empty string rather than as ().
                if (dbmultiFilter.Items == null || dbmultiFilter.Items.Count == 0)
                {
                    return "";
                }
                else
                {
                    // With the default quotes, an Or group of Name Equals "O'Neil" and Age
                    // IsGreaterThan 30 renders as (Name = 'O''Neil' OR Age > '30'). Each nested
                    // group gets its own parentheses through the recursive call.
                    string exp = "(";
                    for (int i = 0; i < dbmultiFilter.Items.Count; i++)
                    {
                        if (i > 0)
                        {
                            exp += " " + GetFilterCombinationType(dbmultiFilter.CombinationType) + " ";
                        }
                        exp += GetFilter(dbmultiFilter.Items[i]);
                    }
                    exp += ")";
                    return exp;
                }
            }
            else if (filterExpression is DBColumnFilter dbcolFilt)
            {
                // A null value cannot use a normal comparison, so Equals becomes IS NULL and
                // IsNotEqual becomes IS NOT NULL; any other operator throws NotSupportedException.
                if (dbcolFilt.Value == null)
                {
                    switch (dbcolFilt.Operator)
                    {
                        case ComparisonOperator.Equals:
                            return q(dbcolFilt.ColumnName) + " IS NULL";

                        case ComparisonOperator.IsNotEqual:
                            return q(dbcolFilt.ColumnName) + " IS NOT NULL";

                        default:
                            throw new NotSupportedException("Column filter with NULL values must have equal or not equal as operator.");
                    }
                }
                // DateTime values use the fixed invariant pattern yyyy-MM-dd HH:mm:ss, which drops
                // fractions of a second. Every other value goes through Convert.ToString with the
                // invariant culture, so 1.5m becomes 1.5 in any current culture, and numbers end
                // up quoted like strings.
                string text = dbcolFilt.Value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) : Convert.ToString(dbcolFilt.Value, CultureInfo.InvariantCulture);
                // Doubles each closing text quote inside the value, the usual SQL way to write a
                // quote inside a literal. The step is skipped when TextQuotationEnd is empty,
                // because string.Replace rejects an empty search string.
                if (!string.IsNullOrEmpty(TextQuotationEnd))
                {
                    text = text.Replace(TextQuotationEnd, TextQuotationEnd + TextQuotationEnd);
                }
                // Column names go through q and values through t, with single spaces around the
                // operator.
                return q(dbcolFilt.ColumnName) + " " + GetOperator(dbcolFilt.Operator) + " " + t(text);
            }
            // Any other DBFilterBase subclass, and a null filter, render as an empty string.
            return "";
        }

        /// <summary>
        /// The shorter Select overloads forward to the four-argument one, so OnSelect receives null
        /// for whichever of filter and order is missing.
        /// </summary>
        public void Select(string tableName, string[] columns)
        {
            Select(tableName, columns, null, null);
        }

        public void Select(string tableName, string[] columns, DBFilterBase filter)
        {
            Select(tableName, columns, filter, null);
        }

        public void Select(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");
            if (columns == null)
                throw new ArgumentNullException("columns");

            AddToSQL(OnSelect(tableName, columns, filter, order));
        }

        public void Select(string tableName, string[] columns, DBOrderDefinition[] order)
        {
            Select(tableName, columns, null, order);
        }

        /// <summary>
        /// Forwards with a null filter. The lengths of columns and values are not compared in this
        /// class.
        /// </summary>
        public void Insert(string tableName, string[] columns, object[] values)
        {
            Insert(tableName, columns, values, null);
        }

        public void Insert(string tableName, string[] columns, object[] values, DBFilterBase filter)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (columns == null)
                throw new ArgumentNullException("columns");

            if (values == null)
                throw new ArgumentNullException("values");

            AddToSQL(OnInsert(tableName, columns, values, filter));
        }

        public void Update(string tableName, string[] columns, object[] values)
        {
            Update(tableName, columns, values, null);
        }

        public void Update(string tableName, string[] columns, object[] values, DBFilterBase filter)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            if (columns == null)
                throw new ArgumentNullException("columns");

            if (values == null)
                throw new ArgumentNullException("values");

            AddToSQL(OnUpdate(tableName, columns, values, filter));
        }

        /// <summary>
        /// filter may be null and is passed to OnDelete as it is; only tableName is required.
        /// </summary>
        public void Delete(string tableName, DBFilterBase filter)
        {
            if (tableName == null)
                throw new ArgumentNullException("tableName");

            AddToSQL(OnDelete(tableName, filter));
        }

        /// <summary>
        /// Maps a .NET type to the dialect's column type through the abstract Get methods, and each
        /// nullable form shares a branch with its base type. max is used only for string, int and
        /// long: GetDataType(typeof(string), 50) calls GetTextDataType(50), while decimal ignores
        /// max and calls GetCurrencyDataType. Unmapped types such as float or short, and a null
        /// type, throw NotImplementedException.
        /// </summary>
        protected string GetDataType(Type type, int? max)
        {
            if (type == typeof(bool) || type == typeof(bool?))
            {
                return GetBooleanDataType();
            }
            else if (type == typeof(string))
            {
                if (!max.HasValue)
                    return GetTextDataType();
                else
                    return GetTextDataType(max.Value);
            }
            else if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return GetDateTimeDataType();
            }
            else if (type == typeof(int) || type == typeof(int?))
            {
                if (!max.HasValue)
                    return GetNumberDataType();
                else
                    return GetNumberDataType(max.Value);
            }
            else if (type == typeof(long) || type == typeof(long?))
            {
                if (!max.HasValue)
                    return GetLargeNumberDataType();
                else
                    return GetLargeNumberDataType(max.Value);
            }
            else if (type == typeof(decimal) || type == typeof(decimal?))
            {
                return GetCurrencyDataType();
            }
            else if (type == typeof(double) || type == typeof(double?))
            {
                return GetDoubleDataType();
            }
            else if (type == typeof(Guid) || type == typeof(Guid?))
            {
                return GetGuidDataType();
            }
            else if (type == typeof(byte[]))
            {
                return GetBinaryDataType();
            }
            throw new NotImplementedException("Data type could not be found");
        }

        /// <summary>
        /// Same mapping with no maximum, so string, int and long get their default types.
        /// </summary>
        protected string GetDataType(Type type)
        {
            return GetDataType(type, null);
        }

        /// <summary>
        /// Puts the quotation strings around the text exactly as given.
        /// </summary>
        protected string getQuotedString(string s)
        {
            return QuotationStart + s + QuotationEnd;
        }

        protected string getQuotedTextString(string s)
        {
            return TextQuotationStart + s + TextQuotationEnd;
        }

        /// <summary>
        /// Short alias for getQuotedString, used by GetFilter for column names.
        /// </summary>
        protected string q(string s)
        {
            return getQuotedString(s);
        }

        /// <summary>
        /// Short alias for getQuotedTextString, used by GetFilter for values after quote doubling.
        /// </summary>
        protected string t(string s)
        {
            return getQuotedTextString(s);
        }

        /// <summary>
        /// Each of the four data methods returns one statement; filter and order may be null, since
        /// the forwarding overloads pass null for them.
        /// </summary>
        protected abstract string OnSelect(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order);

        protected abstract string OnInsert(string tableName, string[] columns, object[] values, DBFilterBase filter);

        protected abstract string OnUpdate(string tableName, string[] columns, object[] values, DBFilterBase filter);

        protected abstract string OnDelete(string tableName, DBFilterBase filter);

        /// <summary>
        /// Gets the data type for binary data
        /// </summary>
        /// <returns>The data type which indicates binary data</returns>
        protected abstract string GetBinaryDataType();

        /// <summary>
        /// Gets the data type for boolean data
        /// </summary>
        /// <returns>The data type which indicates boolean data</returns>
        protected abstract string GetBooleanDataType();

        /// <summary>
        /// Gets the default data type for text data
        /// </summary>
        /// <returns>The data type which indicates text data</returns>
        protected abstract string GetTextDataType();

        /// <summary>
        /// Gets the data type for text data with a maximum character count
        /// </summary>
        /// <param name="max">The maximum character count of the text</param>
        /// <returns>The data type which indicates text data</returns>
        protected abstract string GetTextDataType(int max);

        /// <summary>
        /// Gets the default date type for number data
        /// </summary>
        /// <returns>The data type which indicates number data</returns>
        protected abstract string GetNumberDataType();

        /// <summary>
        /// Gets the date type for number data with a maximum number of digits
        /// </summary>
        /// <param name="max">The maximim number of digits</param>
        /// <returns>The data type which indicates number data</returns>
        protected abstract string GetNumberDataType(int max);

        /// <summary>
        /// Gets the default data type for large number data
        /// </summary>
        /// <returns>The data type which indicates long number data</returns>
        protected abstract string GetLargeNumberDataType();

        /// <summary>
        /// Gets the date type for large number data with a maximum number of digits
        /// </summary>
        /// <returns>The data type which indicates long number data</returns>
        protected abstract string GetLargeNumberDataType(int max);

        /// <summary>
        /// Gets the data type for storing guid
        /// </summary>
        /// <returns>The date type which indicates a guid</returns>
        protected abstract string GetGuidDataType();

        /// <summary>
        /// Gets the data type for storing double values
        /// </summary>
        /// <returns>The data type which indicates a double</returns>
        protected abstract string GetDoubleDataType();

        /// <summary>
        /// Gets the data type for storing date and time values
        /// </summary>
        /// <returns>The data type which indicates a date time</returns>
        protected abstract string GetDateTimeDataType();

        /// <summary>
        /// Gets the data type for storing currency values
        /// </summary>
        /// <returns>The data type whch indicates a currency</returns>
        protected abstract string GetCurrencyDataType();

        /// <summary>
        /// Joins statements with Environment.NewLine: the first is added with no leading break, and
        /// each later one after a break. An empty s still adds the break. So SQL "A", then "", then
        /// "B" yields A, two line breaks, B, because the whitespace test looks at the whole text
        /// rather than its last line.
        /// </summary>
        public void AddToSQL(string s)
        {
            // Turns the null start state into an empty string, so SQL is never null once anything
            // has been added.
            if (SQL == null)
            {
                SQL = string.Empty;
            }

            // Text made only of whitespace gets no break, so the next statement is appended
            // directly after it.
            if (!string.IsNullOrWhiteSpace(SQL))
            {
                SQL += Environment.NewLine;
            }

            SQL += s;
        }
    }
}
