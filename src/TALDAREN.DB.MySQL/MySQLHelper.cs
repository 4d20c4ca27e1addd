/*
 * Builds MySQL-specific SQL text for the shared SQLHelper base. The base class calls the protected
 * On... methods and the data type hooks, and each returns a finished statement as a string.
 * Statements that touch tables qualify each table with the helper's Database value, so that value
 * has to be set before table, column, key or row statements are built. Values are written into the
 * statement text itself. DateTime, bool and number formatting is fixed to invariant forms, so the
 * output does not change with the thread culture. Filter text and column types come from the
 * base's GetFilter and GetDataType.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Text;

namespace TALDAREN.DB.MySQL {

  /// <summary>
  /// Helper class to handle SQL statements used for MySQL databases
  /// </summary>
  public class MySQLHelper : SQLHelper {

    #region Constructors

    /// <summary>
    /// Internal constructor, used for the MySQLHelper class
    /// </summary>
    internal MySQLHelper() : base() {

    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns the start quotation to be used for objects in the SQL statements of MySQL
    /// </summary>
    public override string QuotationStart {
      // MySQL encloses object names in a backtick on both sides, so the start and end quotations
      // return the same character.
      get {
        return "`";
      }
    }

    /// <summary>
    /// Returns the end quotation to be used for objects in the SQL statements of MySQL
    /// </summary>
    public override string QuotationEnd {
      get {
        return "`";
      }
    }

    /// <summary>
    /// Returns the start quotation to be used for text in the SQL statements of MySQL
    /// </summary>
    public override string TextQuotationStart {
      // Text literals use the single quote on both sides, as in standard SQL.
      get {
        return "'";
      }
    }

    /// <summary>
    /// Returns the end quotation to be used for text in the SQL statements of MySQL
    /// </summary>
    public override string TextQuotationEnd {
      get {
        return "'";
      }
    }

    #endregion

    #region Basic Functions for Handling Statements

    /// <summary>
    /// Returns the string representing the specified operator for MySQL
    /// </summary>
    /// <param name="item">Operator object to return the string for</param>
    /// <returns>Comparison operator string for MySQL</returns>
    public override string GetOperator(ComparisonOperator item) {
      // Maps each comparison to its SQL symbol; IsNotEqual uses <>, the standard form, which MySQL
      // accepts as well as !=.
      switch (item) {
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
      }
      // Any other enum value yields an empty string rather than throwing.
      return "";
    }

    /// <summary>
    /// Returns the string representing the specified filter combination type for MySQL
    /// </summary>
    /// <param name="item">Filter combination type to return the string for</param>
    /// <returns>Filter combination type string for MySQL</returns>
    public override string GetFilterCombinationType(FilterCombinationType item) {
      switch (item) {
        case FilterCombinationType.And:
          return "AND";
        case FilterCombinationType.Or:
          return "OR";
      }
      // Any value other than And or Or yields an empty string rather than throwing.
      return "";
    }

    #endregion

    #region SQL Command Helper

    /// <summary>
    /// Creates the schema named by the connection's Database. IF NOT EXISTS makes a repeated call a
    /// no-op instead of an error. A null, empty or whitespace charSet leaves out the clause, so the
    /// server default applies. A charSet of utf8mb4 appends DEFAULT CHARACTER SET utf8mb4 unquoted.
    /// </summary>
    protected override string OnCreateDB(DatabaseConnection connection, string charSet = null) {
      string DB = connection.Database;
      StringBuilder sb = new StringBuilder();
      sb.Append("CREATE DATABASE IF NOT EXISTS ");
      sb.Append(q(DB));
      if (!string.IsNullOrWhiteSpace(charSet)) {
        sb.Append(" DEFAULT CHARACTER SET ").Append(charSet);
      }
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// IF EXISTS lets this run when the schema is already gone; the name comes from the connection,
    /// not from the helper's Database.
    /// </summary>
    protected override string OnDeleteDB(DatabaseConnection connection) {
      string DB = connection.Database;
      return "DROP DATABASE IF EXISTS " + q(DB);
    }

    /// <summary>
    /// Prefixes the script with USE so that unqualified table names in it resolve inside schema
    /// name; both statements are returned in one string.
    /// </summary>
    protected override string OnProcessSQLScript(string sql, string name) {
      return "USE " + q(name) + "; " + sql;
    }

    /// <summary>
    /// The first loop writes one NOT NULL column definition per key, and the second writes the
    /// PRIMARY KEY list. For keys Id (auto-increment) and Code, the result defines Id with
    /// AUTO_INCREMENT, then Code, then PRIMARY KEY over Id and Code in that order.
    /// </summary>
    protected override string OnAddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys) {
      StringBuilder sb = new StringBuilder();
      sb.Append("CREATE TABLE ").Append(q(this.Database)).Append(".").Append(q(tableName));
      sb.Append(" (");
      foreach (PrimaryKeyDefinition item in primaryKeys) {
        if (item != primaryKeys.First())
          sb.Append(", ");
        sb.Append(q(item.ColumnName)).Append(" ");
        sb.Append(this.GetDataType(item.Type));
        sb.Append(" NOT NULL");
        if (item.AutoIncrement)
          sb.Append(" AUTO_INCREMENT");
      }
      // The comma before PRIMARY KEY is written after the column list; the key's column order
      // follows the order of primaryKeys.
      sb.Append(", ");
      sb.Append("PRIMARY KEY (");
      foreach (PrimaryKeyDefinition item in primaryKeys) {
        if (item != primaryKeys.First())
          sb.Append(", ");
        sb.Append(q(item.ColumnName));
      }
      sb.Append("));");
      return sb.ToString();
    }

    /// <summary>
    /// Plain DROP TABLE without IF EXISTS, so a missing table makes the statement fail on the
    /// server.
    /// </summary>
    protected override string OnDeleteTable(string tableName) {
      StringBuilder sb = new StringBuilder();
      sb.Append("DROP TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// max is handed to GetDataType, whose sized forms here are INT(n), BIGINT(n) and VARCHAR(n).
    /// NOT NULL is written before DEFAULT, and a null defaultValue adds no DEFAULT clause.
    /// </summary>
    protected override string OnAddColumn(string tableName, string columnName, Type type, int? max, bool isNullable, object defaultValue) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" ADD COLUMN ").Append(q(columnName)).Append(" ");
      sb.Append(this.GetDataType(type, max));
      if (!isNullable)
        sb.Append(" NOT NULL");
      if (defaultValue != null)
        sb.Append(GetDefaultValueSQL(type, defaultValue));
      sb.Append(";");
      return sb.ToString();
    }

    private string GetDefaultValueSQL(Type type, object defaultValue) {
      // The branch is chosen by the declared type, so defaultValue must be a bool when type is
      // bool or bool?, or the cast throws InvalidCastException. True gives DEFAULT 1, matching the
      // BIT(1) column type.
      if (type == typeof(bool) || type == typeof(bool?)) {
        if ((bool)defaultValue)
          return " DEFAULT 1";
        else
          return " DEFAULT 0";
      } else if (type == typeof(string) || defaultValue is Guid) {
        // Strings match on the declared type but Guids on the value. A Guid's ToString gives 36
        // characters, the width of the CHAR(36) Guid column.
        return " DEFAULT " + t(defaultValue.ToString());
      } else if (defaultValue is DateTime) {
        // DateTime uses a fixed 24-hour year-month-day pattern with the invariant culture, the
        // layout MySQL DATETIME literals accept.
        return " DEFAULT " + t(((DateTime)defaultValue).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
      } else {
        // Other values are written without passing through t; the invariant culture keeps 2.5 as
        // 2.5 rather than 2,5 under cultures with a decimal comma.
        return " DEFAULT " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
      }
    }

    /// <summary>
    /// MySQL's CHANGE COLUMN replaces the whole column definition, so the type, nullability and
    /// default are all restated here. Passing the same name as columnName and newColumnName changes
    /// only the definition.
    /// </summary>
    protected override string OnChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max, bool isNullable, object defaultValue) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" CHANGE COLUMN ").Append(q(columnName)).Append(" ").Append(q(newColumnName)).Append(" ");
      sb.Append(this.GetDataType(type, max));
      if (!isNullable)
        sb.Append(" NOT NULL");
      if (defaultValue != null)
        sb.Append(GetDefaultValueSQL(type, defaultValue));
      sb.Append(";");
      return sb.ToString();
    }

    protected override string OnDeleteColumn(string tableName, string columnName) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" DROP COLUMN ").Append(q(columnName));
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// The query returns a row only when the column exists in that table of the helper's Database
    /// schema.
    /// </summary>
    protected override string OnColumnExists(string tableName, string columnName) {
      StringBuilder sb = new StringBuilder();
      sb.Append("SELECT * FROM information_schema.COLUMNS");
      sb.Append(" WHERE TABLE_SCHEMA = ").Append(t(this.Database));
      sb.Append(" AND TABLE_NAME = ").Append(t(tableName));
      sb.Append(" AND COLUMN_NAME = ").Append(t(columnName));
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// The referencing and referenced tables are both qualified with the same Database, so the key
    /// always links tables within one schema.
    /// </summary>
    protected override string OnAddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" ADD CONSTRAINT ").Append(q(name));
      sb.Append(" FOREIGN KEY ");
      sb.Append("(").Append(q(columnName)).Append(")");
      sb.Append(" REFERENCES ").Append(q(this.Database)).Append(".");
      sb.Append(q(foreignTableName)).Append(" (").Append(q(foreignColumnName)).Append(") ");
      // ON DELETE is written before ON UPDATE. A value outside the four cases writes no clause for
      // that event, leaving only the separating space.
      switch (onDelete) {
        case ForeignKeyUpdateType.NoAction:
          sb.Append("ON DELETE NO ACTION");
          break;
        case ForeignKeyUpdateType.SetNull:
          sb.Append("ON DELETE SET NULL");
          break;
        case ForeignKeyUpdateType.SetDefault:
          sb.Append("ON DELETE SET DEFAULT");
          break;
        case ForeignKeyUpdateType.Cascade:
          sb.Append("ON DELETE CASCADE");
          break;
      }
      sb.Append(" ");
      switch (onUpdate) {
        case ForeignKeyUpdateType.NoAction:
          sb.Append("ON UPDATE NO ACTION");
          break;
        case ForeignKeyUpdateType.SetNull:
          sb.Append("ON UPDATE SET NULL");
          break;
        case ForeignKeyUpdateType.SetDefault:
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
    /// In MySQL, dropping the constraint does not drop an index created for it; OnDeleteIndex can
    /// remove that separately.
    /// </summary>
    protected override string OnDeleteForeignKey(string tableName, string name) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" DROP FOREIGN KEY ").Append(q(name));
      sb.Append(";");
      return sb.ToString();
    }

    protected override string OnDeleteIndex(string tableName, string name) {
      StringBuilder sb = new StringBuilder();
      sb.Append("ALTER TABLE ").Append(q(this.Database)).Append(".");
      sb.Append(q(tableName));
      sb.Append(" DROP INDEX ").Append(q(name));
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// Columns are listed in the given order. A null filter gives no WHERE, so all rows are
    /// selected.
    /// </summary>
    protected override string OnSelect(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order) {
      StringBuilder sb = new StringBuilder();
      sb.Append("SELECT ");
      foreach (string columnName in columns) {
        if (columnName != columns.First())
          sb.Append(", ");
        sb.Append(q(columnName));
      }
      sb.Append(" FROM ").Append(q(this.Database)).Append(".").Append(q(tableName));
      if (filter != null)
        sb.Append(" WHERE ").Append(this.GetFilter(filter));
      // A null or empty order array leaves out ORDER BY entirely.
      if (order != null && order.Length > 0) {
        sb.Append(" ORDER BY ");
        foreach (DBOrderDefinition orderDef in order) {
          // The builder still ends with " ORDER BY " only before the first entry, so that entry
          // gets no comma. For example, Name ascending then Date descending gives ORDER BY Name
          // ASC, Date DESC, with names as returned by q.
          if (!sb.ToString().EndsWith(" ORDER BY ", StringComparison.Ordinal))
            sb.Append(", ");
          sb.Append(q(orderDef.ColumnName));
          // Any direction other than Ascending becomes DESC.
          if (orderDef.Direction == DBOrderDirection.Ascending) {
            sb.Append(" ASC");
          } else {
            sb.Append(" DESC");
          }
        }
      }
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// Columns and values are paired by position, and their counts are not compared, so callers
    /// must keep both arrays the same length.
    /// </summary>
    protected override string OnInsert(string tableName, string[] columns, object[] values, DBFilterBase filter) {
      StringBuilder sb = new StringBuilder();
      sb.Append("INSERT INTO ").Append(q(this.Database)).Append(".").Append(q(tableName));
      sb.Append(" (");
      foreach (string column in columns) {
        if (column != columns.First())
          sb.Append(", ");
        sb.Append(q(column));
      }
      sb.Append(") ");
      sb.Append("VALUES");
      sb.Append(" (");
      int valueIndex = 0;
      foreach (object value in values) {
        // A counter decides the separator, so only the first value lacks a leading comma.
        if (valueIndex++ > 0)
          sb.Append(", ");
        // A null value becomes the bare NULL keyword.
        if (value == null) {
          sb.Append("NULL");
        } else if (value is DateTime) {
          sb.Append(t(((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        } else if (value is decimal) {
          // decimal and double use "G" with the invariant culture before going through t; 1234.5m
          // becomes 1234.5 with a period whatever the thread culture.
          sb.Append(t(((decimal)value).ToString("G", CultureInfo.InvariantCulture)));
        } else if (value is double) {
          sb.Append(t(((double)value).ToString("G", CultureInfo.InvariantCulture)));
        } else if (value is bool) {
          // Bools are written as 1 or 0, matching the BIT(1) column type.
          if ((bool)value) {
            sb.Append(1);
          } else {
            sb.Append(0);
          }
        } else {
          sb.Append(t(value.ToString()));
        }
      }
      sb.Append(")");
      if (filter != null)
        sb.Append(" WHERE ").Append(this.GetFilter(filter));
      sb.Append(";");
      return sb.ToString();
    }

    /// <summary>
    /// values[i] is read for each column, so values needs at least columns.Length entries; any
    /// extra values are ignored.
    /// </summary>
    protected override string OnUpdate(string tableName, string[] columns, object[] values, DBFilterBase filter) {
      StringBuilder sb = new StringBuilder();
      sb.Append("UPDATE ").Append(q(this.Database)).Append(".").Append(q(tableName));
      sb.Append(" SET ");
      for (int i = 0; i < columns.Length; i++) {
        if (i != 0)
          sb.Append(", ");
        if (values[i] == null) {
          sb.Append(q(columns[i])).Append(" = NULL");
        } else if (values[i] is DateTime) {
          sb.Append(q(columns[i])).Append(" = ").Append(t(((DateTime)values[i]).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
        } else if (values[i] is bool) {
          sb.Append(q(columns[i])).Append(" = ");
          if ((bool)values[i]) {
            sb.Append(1);
          } else {
            sb.Append(0);
          }
        } else {
          // All remaining types, decimals and doubles included, go through Convert.ToString with
          // the invariant culture, so 0.5 stays 0.5.
          sb.Append(q(columns[i])).Append(" = ").Append(t(Convert.ToString(values[i], CultureInfo.InvariantCulture)));
        }
      }
      // With a null filter no WHERE is written, and the statement updates every row of the table.
      if (filter != null)
        sb.Append(" WHERE ").Append(this.GetFilter(filter));
      sb.Append(";");
      return sb.ToString();
    }

    protected override string OnDelete(string tableName, DBFilterBase filter) {
      StringBuilder sb = new StringBuilder();
      sb.Append("DELETE FROM ").Append(q(this.Database)).Append(".").Append(q(tableName));
      // With a null filter no WHERE is written, and every row of the table is deleted.
      if (filter != null)
        sb.Append(" WHERE ").Append(this.GetFilter(filter));
      sb.Append(";");
      return sb.ToString();
    }

    #endregion

    #region Data Type Helpers

    protected override string GetBinaryDataType() {
      // LONGBLOB holds up to 4 GB, so binary values need no size argument.
      return "LONGBLOB";
    }

    protected override string GetBooleanDataType() {
      // A single bit, written and read as 1 or 0 by the insert, update and default code above.
      return "BIT(1)";
    }

    protected override string GetDateTimeDataType() {
      return "DATETIME";
    }

    protected override string GetCurrencyDataType() {
      // 18 digits in total, 2 after the point, so the largest value is 9999999999999999.99.
      return "DECIMAL(18,2)";
    }

    protected override string GetDoubleDataType() {
      return "DOUBLE";
    }

    protected override string GetGuidDataType() {
      // 36 characters fit a Guid in its hyphenated text form.
      return "CHAR(36)";
    }

    protected override string GetNumberDataType() {
      return "INT";
    }
    protected override string GetNumberDataType(int max) {
      // In MySQL the number in INT(n) is a display width, not a limit on the value range.
      return "INT(" + max.ToString() + ")";
    }

    protected override string GetLargeNumberDataType() {
      return "BIGINT";
    }

    protected override string GetLargeNumberDataType(int max) {
      // As with INT(n), the number sets the display width; the range stays that of BIGINT.
      return "BIGINT(" + max.ToString() + ")";
    }

    protected override string GetTextDataType() {
      // The unsized text type uses LONGTEXT, which holds up to 4 GB.
      return "LONGTEXT";
    }

    protected override string GetTextDataType(int max) {
      // max counts characters, so VARCHAR(50) holds at most 50 characters.
      return "VARCHAR(" + max.ToString() + ")";
    }

    #endregion

  }

}
