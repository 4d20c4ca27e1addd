/*
 * Daily reports: their work items and attachments.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<DailyReport> DailyReports { get; set; }
        public virtual DbSet<WorkItem> WorkItems { get; set; }
        public virtual DbSet<DailyReportAttachment> DailyReportAttachments { get; set; }
    }

    public partial class DailyReport
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
    }

    public partial class WorkItem
    {
        public int ID { get; set; }
        public string Location { get; set; }
        public virtual DailyReport DailyReport { get; set; }
    }

    public partial class DailyReportAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }
}
