/*
 * Deficiencies with their causers, history, attachments and photos; the occasions they were found on (with
 * attendees and distribution list), their types and statuses.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// The two configuration classes further down set up the relationships that EF cannot get
        /// from these entity names alone.
        /// </summary>
        public virtual DbSet<Deficiency> Deficiencies { get; set; }
        public virtual DbSet<DeficiencyAttachment> DeficiencyAttachments { get; set; }
        public virtual DbSet<DeficiencyCauser> DeficiencyCausers { get; set; }
        public virtual DbSet<DeficiencyHistoryItem> DeficiencyHistoryItems { get; set; }
        public virtual DbSet<DeficiencyOccasion> DeficiencyOccasions { get; set; }
        public virtual DbSet<DeficiencyOccasionAttendee> DeficiencyOccasionAttendees { get; set; }
        public virtual DbSet<DeficiencyOccasionDistributionItem> DeficiencyOccasionDistributionItems { get; set; }
        public virtual DbSet<DeficiencyStatus> DeficiencyStatuses { get; set; }
        public virtual DbSet<DeficiencyType> DeficiencyTypes { get; set; }
    }

    public partial class Deficiency
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// EF pairs this navigation with ProjectID by name, so setting either one links the
        /// deficiency to its project.
        /// </summary>
        public virtual Project Project { get; set; }
        /// <summary>The deficiency's number in its project.</summary>
        public int? Number { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// DeficiencyType, WBSItem and Occasion have no ID property here, so EF keeps their
        /// optional keys in columns it names itself, and code sets them only through these
        /// navigations.
        /// </summary>
        public virtual DeficiencyType DeficiencyType { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        public virtual DeficiencyOccasion Occasion { get; set; }
        public DateTime? DateEntered { get; set; }
        public string EnteredBy { get; set; }
        public bool EnteredByClient { get; set; }
        public DateTime? CreatedOn { get; set; }
        public string CreatedBy { get; set; }
        public DateTime? Deadline { get; set; }
        public decimal? EstimatedCosts { get; set; }
        public bool IsInternal { get; set; }
        public bool IsSafetyIssue { get; set; }
        /// <summary>
        /// Stored apart from Status; nothing in this model derives one from the other, so each is
        /// written on its own.
        /// </summary>
        public bool IsClosed { get; set; }
        /// <summary>
        /// This is the deficiency's own status, which EF pairs with DeficiencyStatus.Deficiencies;
        /// every causer carries a separate status, date and comment.
        /// </summary>
        public virtual DeficiencyStatus Status { get; set; }
        public DateTime? StatusDate { get; set; }
        public string StatusEnteredBy { get; set; }
        public string StatusComment { get; set; }
        /// <summary>
        /// Collections start empty rather than null, so causers, history, attachments and photos
        /// can be added to a new deficiency before it is saved.
        /// </summary>
        public virtual ICollection<DeficiencyCauser> Causers { get; set; } = new HashSet<DeficiencyCauser>();
        public virtual ICollection<DeficiencyHistoryItem> History { get; set; } = new HashSet<DeficiencyHistoryItem>();
        public virtual ICollection<DeficiencyAttachment> Attachments { get; set; } = new HashSet<DeficiencyAttachment>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
    }

    public partial class DeficiencyAttachment : IFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public int DeficiencyID { get; set; }
        public virtual Deficiency Deficiency { get; set; }
        public string Description { get; set; }
        public string FileName { get; set; }
        public DateTime? FileDate { get; set; }
        public int? FileSize { get; set; }
        public double? CRC { get; set; }
    }

    /// <summary>
    /// A company that caused a deficiency, with its own deadline and status.
    /// </summary>
    public partial class DeficiencyCauser
    {
        public int ID { get; set; }
        /// <summary>
        /// This is the non-nullable foreign key for Deficiency, matched by name, and it makes the
        /// link required; EF6's default conventions then delete causers together with their
        /// deficiency.
        /// </summary>
        public int DeficiencyID { get; set; }
        public virtual Deficiency Deficiency { get; set; }
        public int CompanyID { get; set; }
        public virtual Company Company { get; set; }
        public DateTime? Deadline { get; set; }
        /// <summary>
        /// Nullable, so a causer may have no status; EF matches this key to Status by name and
        /// pairs both with DeficiencyStatus.Causers.
        /// </summary>
        public int? StatusID { get; set; }
        public virtual DeficiencyStatus Status { get; set; }
        public DateTime? StatusDate { get; set; }
        public string StatusEnteredBy { get; set; }
        public string StatusComment { get; set; }
    }

    /// <summary>
    /// A step in a deficiency's history, kept as text (who, which company, which status); deleted with its deficiency.
    /// </summary>
    public partial class DeficiencyHistoryItem
    {
        public int ID { get; set; }
        /// <summary>
        /// There is no DeficiencyID property, so the key sits in a column EF names itself;
        /// DeficiencyConfiguration makes it required.
        /// </summary>
        public virtual Deficiency Deficiency { get; set; }
        public DateTime Date { get; set; }
        public string Employee { get; set; }
        public string Company { get; set; }
        public string Status { get; set; }
        public DateTime? Deadline { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// An occasion (inspection, acceptance, QC list) on which deficiencies were found.
    /// </summary>
    public partial class DeficiencyOccasion
    {
        public int ID { get; set; }
        /// <summary>
        /// No Project navigation goes with this ID, so EF does not treat it as a foreign key.
        /// </summary>
        public int ProjectID { get; set; }
        public string Name { get; set; }
        public DateTime? Date { get; set; }
        public bool EnteredByClient { get; set; }
        public virtual ICollection<DeficiencyOccasionAttendee> Attendees { get; set; } = new HashSet<DeficiencyOccasionAttendee>();
        public virtual ICollection<DeficiencyOccasionDistributionItem> DistributionList { get; set; } = new HashSet<DeficiencyOccasionDistributionItem>();
    }

    public partial class DeficiencyOccasionAttendee
    {
        public int ID { get; set; }
        public int OccasionID { get; set; }
        /// <summary>
        /// An optional employee link without an ID property; EF names the key column itself.
        /// </summary>
        public virtual Employee Employee { get; set; }
    }

    public partial class DeficiencyOccasionDistributionItem
    {
        public int ID { get; set; }
        public int OccasionID { get; set; }
        public virtual Employee Employee { get; set; }
    }

    internal class DeficiencyConfiguration : EntityTypeConfiguration<Deficiency>
    {
        public DeficiencyConfiguration()
        {
            // WithRequired gives every history item a mandatory deficiency, and the cascade makes
            // the database remove those rows instead of rejecting the delete on the key.
            HasMany(x => x.History).WithRequired(x => x.Deficiency).WillCascadeOnDelete(true);
        }
    }

    internal class DeficiencyOccasionConfiguration : EntityTypeConfiguration<DeficiencyOccasion>
    {
        public DeficiencyOccasionConfiguration()
        {
            // OccasionID has to be named as the key because it matches neither the principal type
            // name nor a navigation, so EF would otherwise add a key column of its own;
            // WithRequired() takes no argument because the attendee has no navigation back to the
            // occasion.
            HasMany(x => x.Attendees).WithRequired().HasForeignKey(x => x.OccasionID);
            // The distribution list uses the same OccasionID mapping.
            HasMany(x => x.DistributionList).WithRequired().HasForeignKey(x => x.OccasionID);
        }
    }

    public partial class DeficiencyStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        /// <summary>
        /// These are the inverse ends of Deficiency.Status and DeficiencyCauser.Status; each pair
        /// has one navigation per side, so EF links them without configuration.
        /// </summary>
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<DeficiencyCauser> Causers { get; set; } = new HashSet<DeficiencyCauser>();

        /// <summary>
        /// Returns NameDE, which may be null.
        /// </summary>
        public override string ToString() => NameDE;
    }

    public partial class DeficiencyType
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();

        public override string ToString() => NameDE;
    }

    public partial class DeficiencyType
    {
        /// <summary>
        /// It has no setter, so EF does not map it; it only reads NameDE.
        /// </summary>
        public string Name => NameDE;
    }

    public partial class DeficiencyStatus
    {
        public string Name => NameDE;
    }
}
