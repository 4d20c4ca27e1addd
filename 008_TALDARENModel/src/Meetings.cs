/*
 * Meetings: their attachments.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<MeetingAttachment> MeetingAttachments { get; set; }
        public virtual DbSet<MeetingType> MeetingTypes { get; set; }
        public virtual DbSet<Meeting> Meetings { get; set; }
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
        public virtual ICollection<Meeting> Meetings { get; set; } = new HashSet<Meeting>();
    }

    public partial class Meeting
    {
        public int ID { get; set; }
    }
}
