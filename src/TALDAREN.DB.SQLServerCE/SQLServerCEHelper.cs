using TALDAREN.DB.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace TALDAREN.DB.SQLServerCE
{
    /// <summary>
    /// Helper class for SQL Server CE databases
    /// </summary>
    public class SQLServerCEHelper : SQLHelper
    {
        internal SQLServerCEHelper() { }

        #region properties
        /// <summary>
        /// Centralized property indicating what the database uses as quotation start, e.g "
        /// Used by SQLHelper to complete SQL commands
        /// </summary>
        public override string QuotationStart
        {
            get { return @""""; }
        }
        /// <summary>
        /// Centralized property indicating what the database uses as quotation end, e.g "
        /// Used by SQLHelper to complete SQL commands
        /// </summary>
        public override string QuotationEnd
        {
            get { return @""""; }
        }
        /// <summary>
        /// Centralized property indicating what the database uses as quotation start for strings, e.g '
        /// Used by SQLHelper to complete SQL commands
        /// </summary>
        public override string TextQuotationStart
        {
            get { return @"'"; }
        }
        /// <summary>
        /// Centralized property indicating what the database uses as quotation end for strings, e.g '
        /// Used by SQLHelper to complete SQL commands
        /// </summary>
        public override string TextQuotationEnd
        {
            get { return @"'"; }
        }
        #endregion

        #region public functionality

        /// <summary>
        /// Utility function to translate a comparison operator into a database specific string
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override string GetOperator(ComparisonOperator item)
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
        /// Utility function to translate a filter combination type into a database specific string
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override string GetFilterCombinationType(FilterCombinationType item)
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
        #endregion

        #region SQL Commands
        /// <summary>
        /// Creates SQL command to create a new empty database
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="charSet"></param>
        /// <returns></returns>
        protected override string OnCreateDB(DatabaseConnection connection, string charSet = null)
        {
            return string.Empty;
        }
        /// <summary>
        /// Creates SQL command to run before deleting a database
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected override string OnBeforeDeleteDB(DatabaseConnection connection)
        {
            return string.Empty;
        }
        /// <summary>
        /// Creates SQL command to delete a DB
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        protected override string OnDeleteDB(DatabaseConnection connection)
        {
            return string.Empty;
        }
        /// <summary>
        /// Performs any DB specific actions before running a script file to create all tables
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public override bool CreateDatabasePreSteps(DatabaseConnection connection)
        {
            string fileName = connection.DatabaseFile;
            // Delete old file since creating new
            DeleteFile(fileName);
            if (!File.Exists(fileName)) File.WriteAllText(fileName, "");
            return File.Exists(fileName);
        }
        /// <summary>
        /// Performs any DB specific actions after running a script file to create all tables
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public override bool CreateDatabasePostSteps(DatabaseConnection connection)
        {
            return true;
        }
        /// <summary>
        /// Performs any DB specific actions before deleting a database
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public override bool DeleteDatabasePreSteps(DatabaseConnection connection)
        {
            return true;
        }
        /// <summary>
        /// Performs any DB specific actions after deleting a database
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public override bool DeleteDatabasePostSteps(DatabaseConnection connection)
        {
            string fileName = connection.DatabaseFile;
            DeleteFile(fileName);
            return !File.Exists(fileName);
        }
        /// <summary>
        /// Performs any DB specific cleanup to the full SQL script built for creating DB tables
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected override string OnProcessSQLScript(string sql, string name)
        {
            sql = ReplaceFKNames(sql);
            return sql;
        }
        /// <summary>
        /// Removes the lines adding the listed constraints and prefixes the remaining added constraint names with "FK_"
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private string ReplaceFKNames(string sql)
        {
            StringBuilder result = new StringBuilder();
            string[] lines = sql.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
            foreach (string sqlLine in lines)
            {
                if (!(sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Employee_OpportunityContractingPOC{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Employee_OpportunityTechnicalPOC{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Employee_ProjectContractingPOC{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Employee_ProjectTechnicalPOC{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Employee_TodoItemsResponsible{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Project_Photos{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Project_ConcretePlacements{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)
                    || sqlLine.CaseInsensitiveContains($@"add constraint {QuotationStart}Company_Employees{QuotationEnd} ",
                        StringComparison.CurrentCultureIgnoreCase)))
                {
                    // Prefix the constraint name with "FK_"
                    int index = sqlLine.IndexOf($" add constraint {QuotationStart}", StringComparison.Ordinal);
                    if (index > 0 && index < sqlLine.Length - 17)
                    {
                        result.AppendLine(sqlLine.Insert(index + 17, @"FK_"));
                    }
                    else result.AppendLine(sqlLine);
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// Creates SQL commands to add a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="primaryKeys"></param>
        /// <returns></returns>
        protected override string OnAddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("CREATE TABLE ").Append(q(tableName));
            sb.Append(" (");
            foreach (PrimaryKeyDefinition key in primaryKeys)
            {
                if (key != primaryKeys.First()) sb.Append(", ");
                sb.Append(q(key.ColumnName)).Append(" ");
                sb.Append(GetDataType(key.Type));
                sb.Append(" NOT NULL");
                if (key.AutoIncrement && primaryKeys.Length == 1) sb.Append(" IDENTITY");
            }
            sb.Append(", ");
            sb.Append("PRIMARY KEY (");
            foreach (PrimaryKeyDefinition key in primaryKeys)
            {
                if (key != primaryKeys.First()) sb.Append(", ");
                sb.Append(q(key.ColumnName));
            }
            sb.Append("));");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to delete a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        protected override string OnDeleteTable(string tableName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DROP TABLE ");
            sb.Append(q(tableName));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to add a column to a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="type"></param>
        /// <param name="max"></param>
        /// <param name="isNullable"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected override string OnAddColumn(string tableName, string columnName, Type type, int? max, bool isNullable, object defaultValue)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("ALTER TABLE ");
            sb.Append(q(tableName));
            sb.Append(" ADD ").Append(q(columnName)).Append(" ").Append(GetDataType(type, max));
            if (!isNullable) sb.Append(" NOT NULL");
            if(defaultValue != null) sb.Append(getDefaultValueSQL(type, defaultValue));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to change the type/nullable status of a column
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="newColumnName"></param>
        /// <param name="type"></param>
        /// <param name="max"></param>
        /// <param name="isNullable"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected override string OnChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max, bool isNullable, object defaultValue)
        {
            string tempColumn = columnName + "_temp";
            StringBuilder sb = new StringBuilder();

            sb.Append(OnAddColumn(tableName, tempColumn, type, max, isNullable, defaultValue)).Append(Environment.NewLine);
            sb.Append("UPDATE ").Append(q(tableName)).Append(" SET ").Append(q(tempColumn)).Append(" = ").Append(q(columnName)).Append(";").Append(Environment.NewLine);
            sb.Append(OnDeleteColumn(tableName, columnName)).Append(Environment.NewLine);
            sb.Append(OnAddColumn(tableName, newColumnName, type, max, isNullable, defaultValue)).Append(Environment.NewLine);
            sb.Append("UPDATE ").Append(q(tableName)).Append(" SET ").Append(q(newColumnName)).Append(" = ").Append(q(tempColumn)).Append(";").Append(Environment.NewLine);
            sb.Append(OnDeleteColumn(tableName, tempColumn));

            return sb.ToString();
        }

        private string getDefaultValueSQL(Type type, object defaultValue)
        {
            if (type == typeof(bool) || type == typeof(bool?))
            {
                if ((bool)defaultValue)
                {
                    return " DEFAULT 1";
                }
                else
                {
                    return " DEFAULT 0";
                }
            }
            else if (type == typeof(string))
            {
                return " DEFAULT " + t(defaultValue.ToString());
            }
            else if (defaultValue is DateTime || defaultValue is Guid)
            {
                return " DEFAULT " + GetValue(defaultValue);
            }
            else
            {
                return " DEFAULT " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
            }

        }

        /// <summary>
        /// Creates SQL commands to delete a column
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected override string OnDeleteColumn(string tableName, string columnName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("ALTER TABLE ");
            sb.Append(q(tableName));
            sb.Append(" DROP COLUMN ").Append(q(columnName));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to determine of a column exists
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        protected override string OnColumnExists(string tableName, string columnName)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT * FROM INFORMATION_SCHEMA.COLUMNS");
            sb.Append(" WHERE TABLE_NAME = N").Append(t(tableName));
            sb.Append(" AND COLUMN_NAME = N").Append(t(columnName));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to add a foreign key to a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="name"></param>
        /// <param name="columnName"></param>
        /// <param name="foreignTableName"></param>
        /// <param name="foreignColumnName"></param>
        /// <param name="onUpdate"></param>
        /// <param name="onDelete"></param>
        /// <returns></returns>
        protected override string OnAddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("ALTER TABLE ");
            sb.Append(q(tableName));
            sb.Append(" ADD CONSTRAINT ").Append(q(name));
            sb.Append(" FOREIGN KEY ");
            sb.Append("(").Append(q(columnName)).Append(")");
            sb.Append(" REFERENCES ");
            sb.Append(q(foreignTableName)).Append("(").Append(q(foreignColumnName)).Append(") ");
            switch (onDelete)
            {
                case ForeignKeyUpdateType.NoAction:
                    sb.Append("ON DELETE NO ACTION");
                    break;
                case ForeignKeyUpdateType.SetNull:
                    sb.Append("ON DELETE SET NULL");
                    break;
                case ForeignKeyUpdateType.Update:
                    sb.Append("ON DELETE SET DEFAULT");
                    break;
                case ForeignKeyUpdateType.Cascade:
                    sb.Append("ON DELETE CASCADE");
                    break;
            }
            sb.Append(" ");
            switch (onUpdate)
            {
                case ForeignKeyUpdateType.NoAction:
                    sb.Append("ON UPDATE NO ACTION");
                    break;
                case ForeignKeyUpdateType.SetNull:
                    sb.Append("ON UPDATE SET NULL");
                    break;
                case ForeignKeyUpdateType.Update:
                    sb.Append("ON UPDATE SET DEFAULT");
                    break;
                case ForeignKeyUpdateType.Cascade:
                    sb.Append("ON UPDATE CASCADE");
                    break;
            }

            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to delete a foreign key
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected override string OnDeleteForeignKey(string tableName, string name)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("ALTER TABLE ");
            sb.Append(q(tableName));
            sb.Append(" DROP CONSTRAINT ").Append(q(name));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to delete an index
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        protected override string OnDeleteIndex(string tableName, string name)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("DROP INDEX ");
            sb.Append(q(tableName)).Append(".").Append(q(name));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to select from a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columns"></param>
        /// <param name="filter"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        protected override string OnSelect(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order)
        {
            StringBuilder sb = new StringBuilder();

            // SELECT column [, ...] FROM table [WHERE filter] [ORDER BY [ASC|DESC] column [, ...]];
            sb.Append("SELECT ");
            foreach (string col in columns)
            {
                if (col != columns.First()) sb.Append(", ");
                sb.Append(q(col));
            }
            sb.Append(" FROM ").Append(q(tableName));
            if (filter != null) sb.Append(" WHERE ").Append(GetFilter(filter));
            if (order != null && order.Length > 0)
            {
                sb.Append(" ORDER BY ");
                foreach (DBOrderDefinition item in order)
                {
                    if (!sb.ToString().EndsWith(" ORDER BY ", StringComparison.Ordinal)) sb.Append(", "); // Append comma, unless we just added the "ORDER BY "
                    sb.Append(q(item.ColumnName));
                    if (item.Direction == DBOrderDirection.Ascending) sb.Append(" ASC");
                    else sb.Append(" DESC");
                }
            }
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to insert a record into a table.  If a filter is specified, the query creates a DB value and updates it based on the filter (used for identity columns)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string OnInsert(string tableName, string[] columns, object[] values, DBFilterBase filter)
        {
            StringBuilder sb = new StringBuilder();

            // INSERT INTO table ( column [, ...] ) VALUES ( value [, ...] ) [WHERE filter];
            sb.Append("INSERT INTO ").Append(q(tableName));
            sb.Append(" (");
            foreach (string col in columns)
            {
                if (col != columns.First()) sb.Append(", ");
                sb.Append(q(col));
            }
            sb.Append(") ");

            sb.Append("VALUES");
            sb.Append(" (");
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(GetValue(values[i]));
            }
            sb.Append(")");
            if (filter != null) sb.Append(" WHERE ").Append(GetFilter(filter));

            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to update a record in a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string OnUpdate(string tableName, string[] columns, object[] values, DBFilterBase filter)
        {
            StringBuilder sb = new StringBuilder();

            // UPDATE table SET column = value [, ...] [WHERE filter];
            sb.Append("UPDATE ").Append(q(tableName));
            sb.Append(" SET ");
            for (int i = 0; i < columns.Length; i++)
            {
                if (i != 0) sb.Append(", ");
                sb.Append(q(columns[i]));
                sb.Append("=").Append(GetValue(values[i]));
            }
            if (filter != null) sb.Append(" WHERE ").Append(GetFilter(filter));
            sb.Append(";");

            return sb.ToString();
        }
        /// <summary>
        /// Creates SQL commands to delete a record from a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        protected override string OnDelete(string tableName, DBFilterBase filter)
        {
            StringBuilder sb = new StringBuilder();

            // DELETE FROM table [WHERE filter];
            sb.Append("DELETE FROM ").Append(q(tableName));
            if (filter != null) sb.Append(" WHERE ").Append(GetFilter(filter));
            sb.Append(";");

            return sb.ToString();
        }
        #endregion

        #region private data types
        /// <summary>
        /// Gets the SQL data type for a binary (bit) column
        /// </summary>
        /// <returns></returns>
        protected override string GetBinaryDataType()
        {
            return "[image]";
        }
        /// <summary>
        /// Gets the SQL data type for a boolean column
        /// </summary>
        /// <returns></returns>
        protected override string GetBooleanDataType()
        {
            return "[bit]";
        }
        /// <summary>
        /// Gets the SQL data type for a datetime column
        /// </summary>
        /// <returns></returns>
        protected override string GetDateTimeDataType()
        {
            return "[datetime]";
        }
        /// <summary>
        /// Gets the SQL data type for a currency/decimal column
        /// </summary>
        /// <returns></returns>
        protected override string GetCurrencyDataType()
        {
            // NOTE: This implementation is required because we will lose accuracy using a float type (but float is needed if db has varying accuracy requirements)
            return "[decimal](18,2)";
        }
        /// <summary>
        /// Gets the SQL data type for a double column
        /// </summary>
        /// <returns></returns>
        protected override string GetDoubleDataType()
        {
            return "[float]";
        }
        /// <summary>
        /// Gets the SQL data type for a Guid column
        /// </summary>
        /// <returns></returns>
        protected override string GetGuidDataType()
        {
            return "[nchar](36)";
        }
        /// <summary>
        /// Gets the SQL data type for an integer column - regular length, maximum length
        /// </summary>
        /// <returns></returns>
        protected override string GetNumberDataType()
        {
            return "[int]";
        }
        protected override string GetNumberDataType(int max)
        {
            return "[int]";
        }
        /// <summary>
        /// Gets the SQL data type for a long integer column - regular length, maximum length
        /// </summary>
        /// <returns></returns>
        protected override string GetLargeNumberDataType()
        {
            return "[bigint]";
        }
        protected override string GetLargeNumberDataType(int max)
        {
            return "[bigint]";
        }
        /// <summary>
        /// Gets the SQL data type for a string column - regular length, maximum length
        /// </summary>
        /// <returns></returns>
        protected override string GetTextDataType()
        {
            return "[ntext]";
        }
        protected override string GetTextDataType(int max)
        {
            return "[nvarchar](" + max + ")";
        }
        #endregion

        #region private functions
        /// <summary>
        /// Gets the string value version of a .NET value object for SQL statements
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string GetValue(object val)
        {
            if (val == null)
            {
                return @"NULL";
            }
            if (val is DateTime)
            {
                return t(((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }
            if (val is decimal)
            {
                // Keep full decimal accuracy (when provided)
                return t(((decimal)val).ToString("G", CultureInfo.InvariantCulture));
            }
            if (val is double)
            {
                // Keep full floating point accuracy (when provided)
                return t(((double)val).ToString("G", CultureInfo.InvariantCulture));
            }
            if (val is bool)
            {
                return (((bool)val) == false ? "0" : "1");
            }

            return t(val.ToString());
        }

        /// <summary>
        /// Utility to delete a DB file (SQL Server CE really locks files and doesn't release them immediately) 
        /// </summary>
        /// <param name="fileName"></param>
        private static void DeleteFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                // The file may still be locked, so retry a few times with a pause in between
                for (int i = 5; File.Exists(fileName) && i > 0; i--)
                {
                    try
                    {
                        Thread.Sleep(1000);
                        File.Delete(fileName);
                    }
                    catch (Exception) { }
                }
            }
        }

        #endregion
    }
}
