using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TALDAREN.DB.Helpers;

namespace TALDAREN.DB.MSSQL
{
    /// <summary>
    /// Microsoft SQL Helper
    /// </summary>
	public class MSSQLHelper:SQLHelper
    {
		internal MSSQLHelper()
		{
		}

		/// <summary>
		/// Quotation Start
		/// </summary>
		/// <returns>String</returns>
		public override string QuotationStart
		{
			get { return "["; }
		}

		/// <summary>
		/// Quotation End
		/// </summary>
		/// <returns>String</returns>
		public override string QuotationEnd
		{
			get { return "]"; }
		}

		/// <summary>
		/// Text Quotation Start
		/// </summary>
		/// <returns>String</returns>
		public override string TextQuotationStart
		{
			get { return "'"; }
		}

		/// <summary>
		/// Text Quotation End
		/// </summary>
		/// <returns>String</returns>
		public override string TextQuotationEnd
		{
			get { return "'"; }
		}

		/// <summary>
		/// Get Operator
		/// </summary>
		/// <param name="item">Comparison Operator</param>
		/// <returns>String</returns>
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
			}
			return "";
		}

		/// <summary>
		/// Get Filter Combination Type
		/// </summary>
		/// <param name="item">Filter Combination Type</param>
		/// <returns>String</returns>
		public override string GetFilterCombinationType(FilterCombinationType item)
		{
			switch (item)
			{
				case FilterCombinationType.And:
					return "AND";
				case FilterCombinationType.Or:
					return "OR";
			}

			return "";
		}

		/// <summary>
		/// On Create DB
		/// </summary>
		/// <param name="connection">Database Connection</param>
		/// <param name="charSet">Character Set</param>
		/// <returns></returns>
		protected override string OnCreateDB(DatabaseConnection connection, string charSet = null)
		{
			var db = connection.Database;
			var sb = new StringBuilder();
			sb.Append("IF NOT EXISTS (SELECT * FROM sys.databases WHERE name = ");
			sb.Append(this.t(db));
			sb.Append(") BEGIN EXEC('CREATE DATABASE " + this.q(db).Replace("'", "''") + "') END");
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Before Delete
		/// </summary>
		/// <param name="connection">Database Connection</param>
		/// <returns>String</returns>
		protected override string OnBeforeDeleteDB(DatabaseConnection connection)
		{
			var db = connection.Database;
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(db)).Append("; ");
			sb.Append("ALTER DATABASE ").Append(this.q(db)).Append(" SET SINGLE_USER WITH ROLLBACK IMMEDIATE ");
			sb.Append("USE master;");

			return sb.ToString();
		}

		/// <summary>
		/// On Delete DB
		/// </summary>
		/// <param name="connection">Database Connection</param>
		/// <returns>String</returns>
		protected override string OnDeleteDB(DatabaseConnection connection)
		{
			var db = connection.Database;
			var sb = new StringBuilder();
			sb.Append("IF EXISTS (SELECT * FROM sys.databases WHERE name = ").Append(this.t(db)).Append(") ");
			sb.Append("BEGIN EXEC('DROP DATABASE " + this.q(db).Replace("'", "''") + "') END").Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Process SQL Script
		/// </summary>
		/// <param name="sql">SQL Script</param>
		/// <param name="name">Database Name</param>
		/// <returns>String</returns>
		protected override string OnProcessSQLScript(string sql, string name)
		{
			sql = this.ReplaceFKNames(sql);

			return "USE " + this.q(name) + ";" + System.Environment.NewLine + sql;
		}

		/// <summary>
		/// Replace FK Names
		/// </summary>
		/// <param name="sql">SQL Commands</param>
		/// <returns>String</returns>
		private string ReplaceFKNames(string sql)
		{
			var sb = new StringBuilder();
			var lines = sql.Split(new[] {System.Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				// No Allowed
				if (line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Employee_OpportunityContractingPOC" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Employee_OpportunityTechnicalPOC" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Employee_ProjectContractingPOC" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Employee_ProjectTechnicalPOC" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Employee_TodoItemsResponsible" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Project_Photos" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Project_ConcretePlacements" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase) || line.CaseInsensitiveContains("add constraint " + this.QuotationStart + "Company_Employees" + this.QuotationEnd + " ", StringComparison.CurrentCultureIgnoreCase))
				{
					continue;
				}
				var index = line.IndexOf(" add constraint " + this.QuotationStart, StringComparison.Ordinal);
				if (index > 0 && index < line.Length - 17)
				{
					sb.AppendLine(line.Insert(index + 17, "FK_"));
				}
				else
				{
					sb.AppendLine(line);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// On Add Table
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="primaryKeys">Primary Key Definitions</param>
		/// <returns>String</returns>
		protected override string OnAddTable(string tableName, params PrimaryKeyDefinition[] primaryKeys)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("CREATE TABLE ").Append(this.q("model")).Append(".").Append(this.q(tableName));
			sb.Append(" (");
			foreach (PrimaryKeyDefinition pk in primaryKeys)
			{
				if (pk != primaryKeys.First())
				{
					sb.Append(", ");
				}
				sb.Append(this.q(pk.ColumnName)).Append(" ");
				sb.Append(this.GetDataType(pk.Type));
				sb.Append(" NOT NULL");

				if (pk.AutoIncrement && primaryKeys.Length == 1) {
					sb.Append(" IDENTITY");
				}
			}
			sb.Append(", ");
			sb.Append("PRIMARY KEY (");
			foreach (PrimaryKeyDefinition pk in primaryKeys)
			{
				if (pk != primaryKeys.First())
				{
					sb.Append(", ");
				}
				sb.Append(this.q(pk.ColumnName));
			}

			sb.Append("));");

			return sb.ToString();
		}

		/// <summary>
		/// On Delete Table
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <returns>String</returns>
		protected override string OnDeleteTable(string tableName)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("DROP TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Add Column
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columnName">Column Name</param>
		/// <param name="type">Type</param>
		/// <param name="max">Max</param>
		/// <param name="isNullable">Is Nullable</param>
		/// <param name="defaultValue">Default Value</param>
		/// <returns>String</returns>
		protected override string OnAddColumn(string tableName, string columnName, Type type, int? max, bool isNullable, object defaultValue)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("ALTER TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(" ADD ").Append(this.q(columnName)).Append(" ").Append(this.GetDataType(type, max));
      if (!isNullable)
			{
				sb.Append(" NOT NULL");
			}
			if (defaultValue != null)
			{
				sb.Append(this.getDefaultValueSQL(type, defaultValue));
			}
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Change Column
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columnName">Column Name</param>
		/// <param name="newColumnName">New Column Name</param>
		/// <param name="type">Type</param>
		/// <param name="max">Max</param>
		/// <param name="isNullable">Is Nullable</param>
		/// <param name="defaultValue">Default Value</param>
		/// <returns>String</returns>
		protected override string OnChangeColumn(string tableName, string columnName, string newColumnName, Type type, int? max, bool isNullable, object defaultValue)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("ALTER TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(" ALTER COLUMN ").Append(this.q(columnName)).Append(" ").Append(this.GetDataType(type, max));
      if (!isNullable)
			{
				sb.Append(" NOT NULL");
			}
			if (defaultValue != null)
			{
				sb.Append(this.getDefaultValueSQL(type, defaultValue));
			}
			sb.Append(";").Append(System.Environment.NewLine);
			if (columnName.ToLower() != newColumnName.ToLower())
			{
				sb.Append("EXEC sp_rename @objname = " + this.t(this.q("model") + "." + this.q(tableName) + "." + this.q(columnName)) + ", @newname = " +
				          this.t(newColumnName) + ", @objtype = 'COLUMN';");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Get Default Value SQL
		/// </summary>
		/// <param name="type">Type</param>
		/// <param name="defaultValue">Default Value</param>
		/// <returns>String</returns>
		private string getDefaultValueSQL(Type type, object defaultValue)
		{
			if (type == typeof(bool)||type==typeof(bool?))
			{
				if ((bool) defaultValue)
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
				return " DEFAULT " + this.t(defaultValue.ToString());
			}
			else if (defaultValue is DateTime || defaultValue is Guid)
			{
				return " DEFAULT " + this.GetValue(defaultValue);
			}

			return " DEFAULT " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// On Delete Colun
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columnName">Column Name</param>
		/// <returns>String</returns>
		protected override string OnDeleteColumn(string tableName, string columnName)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("ALTER TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(" DROP COLUMN ").Append(this.q(columnName));
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Column Exists
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columnName">Column Name</param>
		/// <returns>String</returns>
		protected override string OnColumnExists(string tableName, string columnName)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("SELECT * FROM sys.columns");
			sb.Append(" WHERE Name = N").Append(this.t(columnName));
			sb.Append(" AND Object_ID = Object_ID(N").Append(this.t(this.q("model") + "." + this.q(tableName))).Append(")");
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Add Foreign Key
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="name">FK Name</param>
		/// <param name="columnName">Column Name</param>
		/// <param name="foreignTableName">Foreign Table Name</param>
		/// <param name="foreignColumnName">Foreign Column Name</param>
		/// <param name="onUpdate">On Update</param>
		/// <param name="onDelete">On Delete</param>
		/// <returns>String</returns>
		protected override string OnAddForeignKey(string tableName, string name, string columnName, string foreignTableName, string foreignColumnName, ForeignKeyUpdateType onUpdate, ForeignKeyUpdateType onDelete)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("ALTER TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(" ADD CONSTRAINT ").Append(this.q(name));
			sb.Append(" FOREIGN KEY ");
			sb.Append("(").Append(this.q(columnName)).Append(")");
			sb.Append(" REFERENCES ").Append(this.q("model")).Append(".");
			sb.Append(this.q(foreignTableName)).Append("(").Append(this.q(foreignColumnName)).Append(") ");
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
		/// On Delete Foreign Key
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="name">Name</param>
		/// <returns>String</returns>
		protected override string OnDeleteForeignKey(string tableName, string name)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("ALTER TABLE ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName));
			sb.Append(" DROP CONSTRAINT ").Append(this.q(name));
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Delete Index
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="name">Name</param>
		/// <returns>String</returns>
		protected override string OnDeleteIndex(string tableName, string name)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("DROP INDEX ").Append(this.q("model")).Append(".");
			sb.Append(this.q(tableName)).Append(".").Append(this.q(name));
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Select
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columns">Columns</param>
		/// <param name="filter">Filter</param>
		/// <param name="order">Order</param>
		/// <returns>String</returns>
		protected override string OnSelect(string tableName, string[] columns, DBFilterBase filter, DBOrderDefinition[] order)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("SELECT ");
			foreach (var item in columns)
			{
				if (item != columns.First())
				{
					sb.Append(", ");
				}
				sb.Append(this.q(item));
			}
			sb.Append(" FROM ").Append(this.q("model")).Append(".").Append(this.q(tableName));
			if (filter != null)
			{
				sb.Append(" WHERE ").Append(this.GetFilter(filter));
			}

			if (order != null && order.Length > 0)
			{
				sb.Append(" ORDER BY ");
				foreach (DBOrderDefinition item in order)
				{
					if (!sb.ToString().EndsWith(" ORDER BY ", StringComparison.Ordinal))
					{
						sb.Append(", ");
					}
					sb.Append(this.q(item.ColumnName));
					if (item.Direction == DBOrderDirection.Ascending)
					{
						sb.Append(" ASC");
					}
					else
					{
						sb.Append(" DESC");
					}
				}
			}

			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Insert
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columns">Columns</param>
		/// <param name="values">Values</param>
		/// <param name="filter">Filter</param>
		/// <returns>String</returns>
		protected override string OnInsert(string tableName, string[] columns, object[] values, DBFilterBase filter)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("INSERT INTO ").Append(this.q("model")).Append(".").Append(this.q(tableName));
			sb.Append(" (");
			foreach (var item in columns)
			{
				if (item != columns.First())
				{
					sb.Append(", ");
				}
				sb.Append(this.q(item));
			}
			sb.Append(") ");
			sb.Append("VALUES");
			sb.Append(" (");
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(", ");
				}

				sb.Append(this.GetValue(values[i]));
			}
			sb.Append(")");

			if (filter != null)
			{
				sb.Append(" WHERE ").Append(this.GetFilter(filter));
			}
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Update
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="columns">Columns</param>
		/// <param name="values">Values</param>
		/// <param name="filter">Filter</param>
		/// <returns>String</returns>
		protected override string OnUpdate(string tableName, string[] columns, object[] values, DBFilterBase filter)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("UPDATE ").Append(this.q("model")).Append(".").Append(this.q(tableName));
			sb.Append(" SET ");
			for (int i = 0; i < columns.Length; i++)
			{
				if (i != 0)
				{
					sb.Append(", ");
				}
				sb.Append(this.q(columns[i])).Append("=").Append(this.GetValue(values[i]));
			}

			if (filter != null)
			{
				sb.Append(" WHERE ").Append(this.GetFilter(filter));
			}

			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// On Delete
		/// </summary>
		/// <param name="tableName">Table Name</param>
		/// <param name="filter">Filter</param>
		/// <returns>String</returns>
		protected override string OnDelete(string tableName, DBFilterBase filter)
		{
			var sb = new StringBuilder();
			sb.Append("USE ").Append(this.q(this.Database)).Append("; ");
			sb.Append("DELETE FROM ").Append(this.q("model")).Append(".").Append(this.q(tableName));
			if (filter != null)
			{
				sb.Append(" WHERE ").Append(this.GetFilter(filter));
			}
			sb.Append(";");

			return sb.ToString();
		}

		/// <summary>
		/// Get Binary Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetBinaryDataType()
		{
			return "[varbinary](max)";
		}

		/// <summary>
		/// Get Boolean Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetBooleanDataType()
		{
			return "[bit]";
		}

		/// <summary>
		/// Get Date Time Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetDateTimeDataType()
		{
			return "[datetime]";
		}

    /// <summary>
    /// Get Currency Data Type
    /// </summary>
    /// <returns>String</returns>
    protected override string GetCurrencyDataType()
    {
      return "[decimal](18,2)";
    }

    /// <summary>
    /// Get Double Data Type
    /// </summary>
    /// <returns>String</returns>
    protected override string GetDoubleDataType()
    {
      return "[float]";
    }

    /// <summary>
    /// Get Guid Data Type
    /// </summary>
    /// <returns>String</returns>
    protected override string GetGuidDataType()
    {
      return "[nchar](36)";
    }

		/// <summary>
		/// Get Number Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetNumberDataType()
		{
			return "[int]";
		}

		/// <summary>
		/// Get Number Data Type
		/// </summary>
		/// <param name="max">Max Length</param>
		/// <returns>String</returns>
		protected override string GetNumberDataType(int max)
		{
			return "[int]";
		}

		/// <summary>
		/// Get Large Number Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetLargeNumberDataType()
		{
			return "[bigint]";
		}

		/// <summary>
		/// Get Large Number Data Type
		/// </summary>
		/// <param name="max">Max Length</param>
		/// <returns>String</returns>
		protected override string GetLargeNumberDataType(int max)
		{
			return "[bigint]";
		}

		/// <summary>
		/// Get Text Data Type
		/// </summary>
		/// <returns>String</returns>
		protected override string GetTextDataType()
		{
			return "[nvarchar](max)";
		}

		/// <summary>
		/// Get Text Data Type
		/// </summary>
		/// <param name="max">Max Length</param>
		/// <returns>String</returns>
		protected override string GetTextDataType(int max)
		{
			return "[nvarchar](" + max + ")";
		}

		/// <summary>
		/// Get Value
		/// </summary>
		/// <param name="val">Value</param>
		/// <returns>String</returns>
		private string GetValue(object val)
		{
			if (val == null)
				return "NULL";

			if (val is DateTime)
			{
				return this.t(((DateTime) val).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			}
			else if (val is decimal)
			{
				return this.t(((decimal)val).ToString("G", CultureInfo.InvariantCulture));
			}
      else if (val is double)
      {
        return this.t(((double)val).ToString("G", CultureInfo.InvariantCulture));
      }
			else if (val is bool)
			{
				if (!((bool) val))
					return "0";

				return "1";
			}
			else
			{
				return this.t(val.ToString());
			}
		}
	}
}
