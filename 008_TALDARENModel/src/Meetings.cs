/*
 * Meetings: their attachments.
 */
using System;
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

    /// <summary>
    /// A kind of meeting of a project.
    /// </summary>
    public partial class MeetingType
    {
        public int ID { get; set; }
        public int ProjectID { get; set; }
        public string Name { get; set; }
    }

    public partial class Meeting
    {
        public int ID { get; set; }
        public virtual MeetingType MeetingType { get; set; }
        public DateTime? Date { get; set; }
        public string Time { get; set; }
        public string Headline { get; set; }
        public string Location { get; set; }
        public string Comment { get; set; }
    }
}
