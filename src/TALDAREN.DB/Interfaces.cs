/*
 * Declares the two services a database kind supplies: IDBConfig yields a provider factory and
 * connection strings, and ISQLHelper accumulates SQL text. Callers issue schema and data commands
 * on an ISQLHelper, each appending a statement to SQL. They then read SQL and call ClearSQL before
 * starting the next batch. The Get methods turn filters, operators and combination types into SQL
 * fragments and return them instead of appending.
 */
using System;
using System.Data.Common;

namespace TALDAREN.DB
{
    public interface IDBConfig
    {
        DbProviderFactory GetFactory();

        /// <summary>
        /// usePooling defaults to true for calls made through this interface; DBConfig declares the
        /// same default.
        /// </summary>
        String GetConnectionString(DatabaseConnection connection, bool hasDB, bool usePooling = true);
    }

    public interface ISQLHelper
    {
        string QuotationStart { get; }

        string QuotationEnd { get; }

        string TextQuotationStart { get; }

        string TextQuotationEnd { get; }

        string SQL { get; }

        /// <summary>
        /// A null characterSet is allowed and passed on. SQLHelper names this parameter charSet,
        /// which matters only for named arguments, because those bind to the name on the type the
        /// call is made through.
        /// </summary>
        void CreateDB(DatabaseConnection connection, string characterSet = null);

        void DeleteDB(DatabaseConnection connection);

        void BeforeDeleteDB(DatabaseConnection connection);

        bool CreateDatabasePostSteps(DatabaseConnection connection);

        bool CreateDatabasePreSteps(DatabaseConnection connection);

        bool DeleteDatabasePostSteps(DatabaseConnection connection);

        bool DeleteDatabasePreSteps(DatabaseConnection connection);

        void ProcessSQLScript(string sql, string name);

        void AddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys);

        void DeleteTable(string tableName);

        void AddColumn(string tableName, string columnName, Type type, int? max = null, bool isNullable = true, object defaultValue = null);

        /// <summary>
        /// isNullable defaults to true here but to false on SQLHelper; which default applies
        /// depends on the static type the call is made through.
        /// </summary>
        void ChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max = null, bool isNullable = true, object defaultValue = null);

        void DeleteColumn(string tableName, string columnName);

        void ColumnExists(string tableName, string columnName);

        void AddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete);

        void DeleteForeignKey(string tableName, string name);

        void DeleteIndex(string tableName, string name);

        string GetFilter(DBFilterBase filterExpression);

        string GetOperator(ComparisonOperator item);

        string GetFilterCombinationType(FilterCombinationType item);

        void AddToSQL(string s);

        void Select(string tableName, string[] columns);

        void Select(string tableName, string[] columns, DBFilterBase filter);

        void Select(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order);

        void Select(string tableName, string[] columns, DBOrderDefinition[] order);

        void Insert(string tableName, string[] columns, object[] values);

        void Insert(string tableName, string[] columns, object[] values, DBFilterBase filter);

        void Update(string tableName, string[] columns, object[] values);

        void Update(string tableName, string[] columns, object[] values, DBFilterBase filter);

        void Delete(string tableName, DBFilterBase filter);

        void ClearSQL();
    }

}
