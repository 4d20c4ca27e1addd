/*
 * E-mails: their attachments.
 */
using System;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        public virtual DbSet<EmailAttachment> EmailAttachments { get; set; }
    }

    public partial class EmailAttachment : IAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
    }
}
