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
    }

    public partial class MeetingAttachment : IGeneralFileAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }
}
