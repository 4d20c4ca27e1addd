/*
 * Deficiencies and their attachments.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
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
    }

    public partial class DeficiencyAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }

    public partial class Deficiency
    {
        public virtual DeficiencyType DeficiencyType { get; set; }
        public virtual DeficiencyStatus Status { get; set; }
        public virtual ICollection<DeficiencyAttachment> Attachments { get; set; } = new HashSet<DeficiencyAttachment>();
        public virtual ICollection<DeficiencyCauser> Causers { get; set; } = new HashSet<DeficiencyCauser>();
        public virtual ICollection<DeficiencyHistoryItem> History { get; set; } = new HashSet<DeficiencyHistoryItem>();
        public virtual WBSItem WBSItem { get; set; }
    }

    public partial class DeficiencyCauser
    {
        public int ID { get; set; }
        public virtual Company Company { get; set; }
        public virtual DeficiencyStatus Status { get; set; }
        public virtual Deficiency Deficiency { get; set; }
    }

    public partial class DeficiencyHistoryItem
    {
        public int ID { get; set; }
    }

    public partial class DeficiencyOccasion
    {
        public int ID { get; set; }
        public virtual ICollection<DeficiencyOccasionAttendee> Attendees { get; set; } = new HashSet<DeficiencyOccasionAttendee>();
        public virtual ICollection<DeficiencyOccasionDistributionItem> DistributionList { get; set; } = new HashSet<DeficiencyOccasionDistributionItem>();
    }

    public partial class DeficiencyOccasionAttendee
    {
        public int ID { get; set; }
    }

    public partial class DeficiencyOccasionDistributionItem
    {
        public int ID { get; set; }
    }

    public partial class DeficiencyStatus
    {
        public int ID { get; set; }
        public string NameDE { get; set; }
        public int Order { get; set; }
        public bool Locked { get; set; }
        public virtual ICollection<Deficiency> Deficiencies { get; set; } = new HashSet<Deficiency>();
        public virtual ICollection<DeficiencyCauser> Causers { get; set; } = new HashSet<DeficiencyCauser>();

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
}
