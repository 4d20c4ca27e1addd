/*
 * Daily reports: their work items and attachments.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<DailyReport> DailyReports { get; set; }
        public virtual DbSet<WorkItem> WorkItems { get; set; }
        public virtual DbSet<DailyReportAttachment> DailyReportAttachments { get; set; }
        public virtual DbSet<Instruction> Instructions { get; set; }
        public virtual DbSet<MachineOperation> MachineOperations { get; set; }
        public virtual DbSet<MaterialDelivery> MaterialDeliveries { get; set; }
        public virtual DbSet<Worker> Workers { get; set; }
        public virtual DbSet<Distortion> Distortions { get; set; }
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
        public virtual Company Company { get; set; }
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class DailyReportAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class DailyReport
    {
        public virtual ICollection<DailyReportAttachment> Attachments { get; set; } = new HashSet<DailyReportAttachment>();
        public virtual ICollection<Instruction> Instructions { get; set; } = new HashSet<Instruction>();
        public virtual ICollection<MachineOperation> MachineOperations { get; set; } = new HashSet<MachineOperation>();
        public virtual ICollection<MaterialDelivery> MaterialDeliveries { get; set; } = new HashSet<MaterialDelivery>();
        public virtual ICollection<Worker> Workers { get; set; } = new HashSet<Worker>();
        public virtual ICollection<WorkItem> WorkItems { get; set; } = new HashSet<WorkItem>();
        public virtual ICollection<Distortion> Distortions { get; set; } = new HashSet<Distortion>();
    }

    public partial class Instruction
    {
        public int ID { get; set; }
        public int DailyReportID { get; set; }
    }

    public partial class MachineOperation
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public virtual DailyReport DailyReport { get; set; }
    }

    public partial class MaterialDelivery
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public virtual DailyReport DailyReport { get; set; }
    }

    public partial class Worker
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public virtual DailyReport DailyReport { get; set; }
    }

    public partial class Distortion
    {
        public int ID { get; set; }
        public int DailyReportID { get; set; }
    }
}
