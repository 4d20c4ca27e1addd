using TALDAREN.DB;

namespace TALDAREN.Tests.TALDARENDB
{
    /// <summary>The same schema and statements, written through each backend's ISQLHelper.</summary>
    internal static class BackendScript
    {
        public static void Schema(ISQLHelper h)
        {
            h.AddTable("Project", new PrimaryKeyDefinition("ID", typeof(int)));
            h.AddColumn("Project", "Name", typeof(string), 50, false);
            h.AddTable("Task", new PrimaryKeyDefinition("ID", typeof(int)));
            h.AddColumn("Task", "Title", typeof(string), 50);
            h.AddColumn("Task", "Note", typeof(string));
            h.AddColumn("Task", "ProjectID", typeof(int), null, false);
            h.AddForeignKey("Task", "Project_Tasks", "ProjectID", "Project", "ID", ForeignKeyUpdateType.NoAction, ForeignKeyUpdateType.Cascade);
        }

        public static void Statements(ISQLHelper h)
        {
            h.Insert("Project", new[] { "Name" }, new object[] { "Bridge" });
            h.Insert("Project", new[] { "Name" }, new object[] { "Dam" });
            h.Insert("Task", new[] { "Title", "Note", "ProjectID" }, new object[] { null, null, 1 });
            h.Update("Project", new[] { "Name" }, new object[] { "Tunnel" }, new DBColumnFilter("ID", ComparisonOperator.Equals, 1));
            h.Delete("Task", new DBColumnFilter("ProjectID", ComparisonOperator.Equals, 1));
            h.Select("Project", new[] { "ID", "Name" },
                new DBMultiFilter(FilterCombinationType.Or,
                    new DBColumnFilter("Name", ComparisonOperator.Equals, "O'Neil"),
                    new DBColumnFilter("Name", ComparisonOperator.Equals, "Dam"),
                    new DBColumnFilter("ID", ComparisonOperator.IsSmallerThanOrEqual, 1)),
                new[] { new DBOrderDefinition("Name", DBOrderDirection.Descending) });
        }
    }
}
