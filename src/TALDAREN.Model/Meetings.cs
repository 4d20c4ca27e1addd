/*
 * Meetings: meeting types of a project, meetings with attendees, distribution list and attachments, their topics
 * and items (with history, responsible employees and photos).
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
        /// MeetingItemsBase is typed as the abstract MeetingItemBase, so rows read through it come
        /// back as concrete subclass instances such as MeetingItem, and all item kinds share this
        /// one set.
        /// </summary>
        public virtual DbSet<MeetingAttachment> MeetingAttachments { get; set; }
        public virtual DbSet<MeetingType> MeetingTypes { get; set; }
        public virtual DbSet<Meeting> Meetings { get; set; }
        public virtual DbSet<MeetingAttendee> MeetingAttendees { get; set; }
        public virtual DbSet<MeetingDistributionItem> MeetingDistributionItems { get; set; }
        public virtual DbSet<Topic> Topics { get; set; }
        public virtual DbSet<MeetingItemBase> MeetingItemsBase { get; set; }
        public virtual DbSet<MeetingHistoryItem> MeetingHistoryItems { get; set; }
        public virtual DbSet<MeetingTemplate> MeetingTemplates { get; set; }
        public virtual DbSet<MeetingTopicTemplate> MeetingTopicTemplates { get; set; }
    }

    public partial class MeetingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class MeetingType
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public virtual Project Project { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Navigation collections start as empty HashSets, so code can add meetings, attendees or
        /// topics to a new object without a null check.
        /// </summary>
        public virtual ICollection<Meeting> Meetings { get; set; } = new HashSet<Meeting>();

        public override string ToString() => Name;
    }

    public partial class Meeting
    {
        public int ID { get; set; }
        public int MeetingTypeID { get; set; }
        public virtual MeetingType MeetingType { get; set; }
        /// <summary>
        /// Only Date is a real date; Time and DateSigned are free strings, so nothing here checks
        /// or parses their form.
        /// </summary>
        public DateTime? Date { get; set; }
        public string Time { get; set; }
        public string Headline { get; set; }
        public string Location { get; set; }
        public string Comment { get; set; }
        public string PersonSigned { get; set; }
        public string DateSigned { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<MeetingAttendee> Attendees { get; set; } = new HashSet<MeetingAttendee>();
        public virtual ICollection<MeetingDistributionItem> DistributionList { get; set; } = new HashSet<MeetingDistributionItem>();
        public virtual ICollection<Topic> Topics { get; set; } = new HashSet<Topic>();
        public virtual ICollection<MeetingAttachment> Attachments { get; set; } = new HashSet<MeetingAttachment>();

        public override string ToString() => Headline;
    }

    public partial class MeetingAttendee
    {
        public int ID { get; set; }
        public int MeetingID { get; set; }
        public virtual Meeting Meeting { get; set; }
        /// <summary>
        /// EmployeeID is nullable, so an attendee or distribution row may exist without a linked
        /// employee and only hold a Comment.
        /// </summary>
        public int? EmployeeID { get; set; }
        public virtual Employee Employee { get; set; }
        public string Comment { get; set; }
    }

    public partial class MeetingDistributionItem
    {
        public int ID { get; set; }
        public int MeetingID { get; set; }
        public virtual Meeting Meeting { get; set; }
        public int? EmployeeID { get; set; }
        public virtual Employee Employee { get; set; }
        public string Comment { get; set; }
    }

    public partial class Topic
    {
        public int ID { get; set; }
        public int MeetingID { get; set; }
        public virtual Meeting Meeting { get; set; }
        /// <summary>
        /// Sort is also the number shown by FullName: Sort 3 and Name "Budget" give "3 Budget".
        /// </summary>
        public int Sort { get; set; }
        public string Name { get; set; }
        public virtual ICollection<MeetingItemBase> Items { get; set; } = new HashSet<MeetingItemBase>();

        public override string ToString() => Name;
    }

    /// <summary>
    /// An item of a meeting's topic (stored with its subclasses in one table).
    /// </summary>
    public abstract partial class MeetingItemBase
    {
        public int ID { get; set; }
        public int TopicID { get; set; }
        public virtual Topic Topic { get; set; }
        public string Structure { get; set; }
        public string Headline { get; set; }
        public string Description { get; set; }
        public string Comments { get; set; }
        public DateTime? Date { get; set; }
        public DateTime? TodoUntil { get; set; }
        /// <summary>
        /// DoneOn and IsDone are stored independently; nothing in this class keeps them in step.
        /// </summary>
        public DateTime? DoneOn { get; set; }
        public bool IsDone { get; set; }
        public bool PrintDetails { get; set; }
        public bool RunningPoint { get; set; }
        /// <summary>
        /// The foreign key for InitiatedBy is tied in MeetingItemBaseConfiguration as an optional
        /// relation, with no collection on Employee pointing back.
        /// </summary>
        public int? InitiatedByID { get; set; }
        public virtual Employee InitiatedBy { get; set; }
        public int? WBSItemID { get; set; }
        public virtual WBSItem WBSItem { get; set; }
        /// <summary>
        /// Responsibles is many-to-many through the table MeetingItemResponsibles, and its other
        /// end is Employee.MeetingItemsResponsible.
        /// </summary>
        public virtual ICollection<Employee> Responsibles { get; set; } = new HashSet<Employee>();
        public virtual ICollection<MeetingHistoryItem> History { get; set; } = new HashSet<MeetingHistoryItem>();
        public virtual ICollection<Photo> Photos { get; set; } = new HashSet<Photo>();
    }

    public partial class MeetingItem : MeetingItemBase
    {
        /// <summary>
        /// OriginalMeeting is plain text, not a reference to a Meeting.
        /// </summary>
        public string OriginalMeeting { get; set; }
    }

    public partial class MeetingHistoryItem
    {
        public int ID { get; set; }
        public int MeetingItemID { get; set; }
        /// <summary>
        /// The reference is typed as the abstract base, so history can attach to any item subclass,
        /// and the configuration makes it required.
        /// </summary>
        public virtual MeetingItemBase MeetingItem { get; set; }
        public DateTime Date { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Responsibles and InitiatedBy are text here, not links to Employee, so a history row
        /// keeps the wording it was saved with.
        /// </summary>
        public string Responsibles { get; set; }
        public string InitiatedBy { get; set; }
        public DateTime? TodoUntil { get; set; }
    }

    public partial class Employee
    {
        public virtual ICollection<MeetingItemBase> MeetingItemsResponsible { get; set; } = new HashSet<MeetingItemBase>();
    }

    /// <summary>
    /// Sets the relationships that the properties alone leave open: an inverse-less InitiatedBy,
    /// two named join tables and the history foreign key; it takes effect only once it is added to
    /// the model builder's configurations.
    /// </summary>
    internal class MeetingItemBaseConfiguration : EntityTypeConfiguration<MeetingItemBase>
    {
        public MeetingItemBaseConfiguration()
        {
            HasOptional(x => x.InitiatedBy).WithMany().HasForeignKey(x => x.InitiatedByID);
            HasMany(x => x.Responsibles).WithMany(x => x.MeetingItemsResponsible).Map(x => x.ToTable("MeetingItemResponsibles"));
            // Photos gets its own join table MeetingItemPhotos and no navigation back from Photo.
            HasMany(x => x.Photos).WithMany().Map(x => x.ToTable("MeetingItemPhotos"));
            HasMany(x => x.History).WithRequired(x => x.MeetingItem).HasForeignKey(x => x.MeetingItemID);
        }
    }

    /// <summary>
    /// A template of a meeting: its topics in order.
    /// </summary>
    public partial class MeetingTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public virtual ICollection<MeetingTopicTemplate> Topics { get; set; } = new HashSet<MeetingTopicTemplate>();

        public override string ToString() => Name;
    }

    public partial class MeetingTopicTemplate
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Topics is an unordered HashSet, so code must sort by Order to get the template's topic
        /// sequence.
        /// </summary>
        public int Order { get; set; }
        /// <summary>
        /// There is no foreign-key property, so the link to the template lives only in this
        /// navigation.
        /// </summary>
        public virtual MeetingTemplate MeetingTemplate { get; set; }
    }

    public partial class Topic
    {
        /// <summary>The topic's number (its sort order) and name.</summary>
        public string FullName => Sort + " " + Name;
    }
}
