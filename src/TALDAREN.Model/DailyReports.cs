/*
 * Daily reports: their workers, work items, machine operations, material deliveries, distortions, instructions,
 * meetings, photos and attachments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// The daily-report tables added to the same partial context; photos are reached through
        /// DailyReport.Photos.
        /// </summary>
        public virtual DbSet<DailyReport> DailyReports { get; set; }
        public virtual DbSet<WorkItem> WorkItems { get; set; }
        public virtual DbSet<DailyReportAttachment> DailyReportAttachments { get; set; }
        public virtual DbSet<Worker> Workers { get; set; }
        public virtual DbSet<MachineOperation> MachineOperations { get; set; }
        public virtual DbSet<MaterialDelivery> MaterialDeliveries { get; set; }
        public virtual DbSet<Distortion> Distortions { get; set; }
        public virtual DbSet<Instruction> Instructions { get; set; }
        public virtual DbSet<DailyReportMeeting> DailyReportMeetings { get; set; }
    }

    public partial class DailyReport
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public DateTime Day { get; set; }
        /// <summary>The report's place in the project's reports by day (renumbered when reports come and go).</summary>
        public int? Number { get; set; }
        /// <summary>
        /// Times of day held as TimeSpan, both optional.
        /// </summary>
        public TimeSpan? WorkTimeStart { get; set; }
        public TimeSpan? WorkTimeEnd { get; set; }
        public string Comments { get; set; }
        public string CommentsByClient { get; set; }
        public string InternalComments { get; set; }
        public virtual ICollection<DailyReportAttachment> Attachments { get; set; } = new HashSet<DailyReportAttachment>();
        /// <summary>
        /// Reading TotalWorkers enumerates this collection, so with lazy loading on it loads the
        /// rows first; an empty collection gives 0.
        /// </summary>
        public virtual ICollection<Worker> Workers { get; set; } = new HashSet<Worker>();
        public virtual ICollection<WorkItem> WorkItems { get; set; } = new HashSet<WorkItem>();
        public virtual ICollection<MachineOperation> MachineOperations { get; set; } = new HashSet<MachineOperation>();
        public virtual ICollection<MaterialDelivery> MaterialDeliveries { get; set; } = new HashSet<MaterialDelivery>();
        public virtual ICollection<Distortion> Distortions { get; set; } = new HashSet<Distortion>();
        public virtual ICollection<Instruction> Instructions { get; set; } = new HashSet<Instruction>();
        public virtual ICollection<DailyReportMeeting> Meetings { get; set; } = new HashSet<DailyReportMeeting>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
    }

    public partial class WorkItem
    {
        public int ID { get; set; }
        public string Location { get; set; }
        public virtual DailyReport DailyReport { get; set; }
        public string Description { get; set; }
        public virtual Company Company { get; set; }
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class DailyReportAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        /// <summary>
        /// An int key with no navigation: Entity Framework 6 pairs it with DailyReport.Attachments
        /// because the name follows the DailyReport plus ID convention, and being non-nullable it
        /// makes every attachment belong to a report.
        /// </summary>
        public int DailyReportID { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    /// <summary>
    /// The workers of a company on the day of a daily report, by kind.
    /// </summary>
    public partial class Worker
    {
        public int ID { get; set; }
        public virtual DailyReport DailyReport { get; set; }
        public virtual Company Company { get; set; }
        /// <summary>
        /// Each category is a non-nullable int, so an unset category counts as 0.
        /// </summary>
        public int SiteManagers { get; set; }
        public int Supervisors { get; set; }
        public int Foremen { get; set; }
        public int Craftsmen { get; set; }
        /// <summary>
        /// Inside Worker, Workers is this int count of ordinary workers, not a collection;
        /// TotalWorkers adds it to the seven other counts.
        /// </summary>
        public int Workers { get; set; }
        public int Helpers { get; set; }
        public int Machinists { get; set; }
        public int Others { get; set; }
    }

    /// <summary>
    /// Number machines of a kind run by a company on the day of a daily report, and their hours.
    /// </summary>
    public partial class MachineOperation
    {
        public int ID { get; set; }
        public virtual DailyReport DailyReport { get; set; }
        public virtual Company Company { get; set; }
        public virtual Machine Machine { get; set; }
        /// <summary>
        /// Number is the machine count and is required; Hours is optional.
        /// </summary>
        public int Number { get; set; }
        public double? Hours { get; set; }
    }

    public partial class MaterialDelivery
    {
        public int ID { get; set; }
        public virtual DailyReport DailyReport { get; set; }
        public virtual Company Company { get; set; }
        public string Material { get; set; }
        /// <summary>
        /// Quantity has no fixed unit: Unit holds it as text, so two deliveries can be summed only
        /// when their Unit strings agree.
        /// </summary>
        public double? Quantity { get; set; }
        public string Unit { get; set; }
    }

    public partial class Distortion
    {
        public int ID { get; set; }
        /// <summary>
        /// Distortion and Instruction keep their report as a plain key, paired with the report by
        /// the same naming convention as attachments.
        /// </summary>
        public int DailyReportID { get; set; }
    }

    public partial class Instruction
    {
        public int ID { get; set; }
        public int DailyReportID { get; set; }
        public virtual Company Company { get; set; }
        public virtual Employee Employee { get; set; }
    }

    /// <summary>
    /// A meeting held on the day of a daily report: its own text, or a copy of a project meeting (MeetingID) that
    /// DailyReportsController.GetMeetings keeps up to date.
    /// </summary>
    public partial class DailyReportMeeting
    {
        public int ID { get; set; }
        public int DailyReportID { get; set; }
        public int? MeetingID { get; set; }
        /// <summary>The name of the meeting's type.</summary>
        public string MeetingType { get; set; }
        /// <summary>
        /// Header, Location, Time and Comments are all text, Time included, so they hold whatever
        /// the copy or the user put there.
        /// </summary>
        public string Header { get; set; }
        public string Location { get; set; }
        public string Time { get; set; }
        public string Comments { get; set; }
    }

    public partial class DailyReport
    {
        /// <summary>
        /// Project and ProjectID form one relationship by Entity Framework naming convention.
        /// </summary>
        public virtual Project Project { get; set; }
        public string Weather { get; set; }
        public bool WeatherCausedDelay { get; set; }
        /// <summary>°C.</summary>
        public int? TemperatureMin { get; set; }
        public int? TemperatureMax { get; set; }
        /// <summary>mm.</summary>
        public int? Precipitation { get; set; }
        /// <summary>km/h.</summary>
        public int? WindSpeed { get; set; }

        /// <summary>All workers of all companies on the site that day.</summary>
        public int TotalWorkers => Workers.Sum(x => x.TotalWorkers);
    }

    public partial class Worker
    {
        /// <summary>
        /// Adds the eight category counts of one company's row: 1 site manager, 2 foremen, 5
        /// workers and 2 helpers give 10. DailyReport.TotalWorkers then sums these rows over all
        /// companies.
        /// </summary>
        public int TotalWorkers => SiteManagers + Supervisors + Foremen + Craftsmen + Workers + Helpers + Machinists + Others;
    }

    public partial class MaterialDelivery
    {
        public string Comment { get; set; }
    }

    public partial class Distortion
    {
        public string Activity { get; set; }
        /// <summary>
        /// Free text, unlike ConcreteDeliverySlip.Delay, which is a number of minutes.
        /// </summary>
        public string Delay { get; set; }
        public string Description { get; set; }
    }

    public partial class Instruction
    {
        public string Description { get; set; }
    }

    public partial class DailyReportMeeting
    {
        /// <summary>
        /// Paired with DailyReportID by naming convention, so both describe one relationship and
        /// must agree.
        /// </summary>
        public virtual DailyReport DailyReport { get; set; }
    }
}
