/*
 * Holds ISQLHelper scripts that each backend's test runs before comparing the helper's accumulated
 * SQL with that backend's expected text. Schema and Statements go together, and NamesAndValues
 * sets up the Entry table that Maintenance alters. Maintenance also points a foreign key at
 * Schema's Project table, so the two blocks are meant to run in this order.
 */
using System;
using System.Globalization;
using System.Threading;
using TALDAREN.DB;

namespace TALDAREN.Tests.TALDARENDB
{
    /// <summary>The same schema and statements, written through each backend's ISQLHelper.</summary>
    internal static class BackendScript
    {
        /// <summary>
        /// The key column is written as an identity column in the SQL Server output.
        /// </summary>
        public static void Schema(ISQLHelper h)
        {
            h.AddTable("Project", new PrimaryKeyDefinition("ID", typeof(int)));
            // 50 is the length and false means not nullable, giving "[nvarchar](50) NOT NULL".
            h.AddColumn("Project", "Name", typeof(string), 50, false);
            h.AddTable("Task", new PrimaryKeyDefinition("ID", typeof(int)));
            h.AddColumn("Task", "Title", typeof(string), 50);
            // Without a length, a string column becomes "[nvarchar](max)" in the SQL Server
            // output.
            h.AddColumn("Task", "Note", typeof(string));
            // The length is null here because an int column needs none.
            h.AddColumn("Task", "ProjectID", typeof(int), null, false);
            // The delete rule is given last. SQL Server writes Cascade as ON DELETE and NoAction
            // as ON UPDATE.
            h.AddForeignKey("Task", "Project_Tasks", "ProjectID", "Project", "ID", ForeignKeyUpdateType.NoAction, ForeignKeyUpdateType.Cascade);
        }

        public static void Statements(ISQLHelper h)
        {
            h.Insert("Project", new[] { "Name" }, new object[] { "Bridge" });
            h.Insert("Project", new[] { "Name" }, new object[] { "Dam" });
            // Null values are written as NULL, and the int 1 is written quoted.
            h.Insert("Task", new[] { "Title", "Note", "ProjectID" }, new object[] { null, null, 1 });
            h.Update("Project", new[] { "Name" }, new object[] { "Tunnel" }, new DBColumnFilter("ID", ComparisonOperator.Equals, 1));
            h.Delete("Task", new DBColumnFilter("ProjectID", ComparisonOperator.Equals, 1));
            // The name containing an apostrophe checks quote escaping. The three filters are
            // OR-combined inside parentheses, and the descending order is written last.
            h.Select("Project", new[] { "ID", "Name" },
                new DBMultiFilter(FilterCombinationType.Or,
                    new DBColumnFilter("Name", ComparisonOperator.Equals, "O'Neil"),
                    new DBColumnFilter("Name", ComparisonOperator.Equals, "Dam"),
                    new DBColumnFilter("ID", ComparisonOperator.IsSmallerThanOrEqual, 1)),
                new[] { new DBOrderDefinition("Name", DBOrderDirection.Descending) });
        }

        /// <summary>Names that are reserved words or hold a space; defaults, values and filters of dates and numbers, written under de-DE.</summary>
        public static void NamesAndValues(ISQLHelper h)
        {
            // The thread's culture is saved so the finally block can restore it.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as decimal separator, so output such as 2.5 shows that numbers
            // and dates are written independent of culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                h.AddTable("Entry", new PrimaryKeyDefinition("Key", typeof(int)));
                h.AddColumn("Entry", "Order", typeof(DateTime), null, false, new DateTime(2026, 3, 1, 8, 30, 0));
                h.AddColumn("Entry", "Unit Price", typeof(double), null, false, 2.5);
                h.AddColumn("Entry", "Amount", typeof(decimal), null, false, 0.75m);
                h.AddColumn("Entry", "Code", typeof(Guid), null, true, new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"));
                // The lengths given for the int and long columns do not appear in the SQL Server
                // output.
                h.AddColumn("Entry", "Size", typeof(int), 4);
                h.AddColumn("Entry", "Total", typeof(long), 12);
                h.Insert("Entry", new[] { "Order" }, new object[] { new DateTime(2026, 3, 2, 9, 0, 0) });
                h.Insert("Entry", new[] { "Size" }, new object[] { 3 });
                h.Update("Entry", new[] { "Unit Price", "Amount" }, new object[] { 1.25, 3.5m },
                    new DBColumnFilter("Order", ComparisonOperator.IsGreaterThan, new DateTime(2026, 3, 1, 12, 0, 0)));
                h.Select("Entry", new[] { "Key", "Unit Price", "Amount", "Code", "Order" },
                    new DBColumnFilter("Unit Price", ComparisonOperator.IsSmallerThanOrEqual, 2.5),
                    new[] { new DBOrderDefinition("Order", DBOrderDirection.Ascending) });
            }
            finally
            {
                // Restoring in finally keeps a thrown exception from leaving de-DE on the thread
                // for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>Changes to the table of NamesAndValues: a column looked up, changed and renamed, a foreign key added and deleted, an index deleted.</summary>
        public static void Maintenance(ISQLHelper h)
        {
            // ColumnExists only writes a query here, and its result is not used.
            h.ColumnExists("Entry", "Size");
            // The column is both changed and renamed, which SQL Server writes as ALTER COLUMN
            // followed by sp_rename.
            h.ChangeColumn("Entry", "Size", "Length", typeof(int), 6, true);
            // Update for both rules is written by SQL Server as SET DEFAULT.
            h.AddForeignKey("Entry", "Entry_Project", "Length", "Project", "ID", ForeignKeyUpdateType.Update, ForeignKeyUpdateType.Update);
            h.DeleteForeignKey("Entry", "Entry_Project");
            h.DeleteIndex("Entry", "IX_Length");
        }
    }
}
