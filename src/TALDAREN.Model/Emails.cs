/*
 * E-mails sent by a user, and their attachments.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;

namespace TALDAREN.Model
{
    public partial class TALDARENContext
    {
        /// <summary>
        /// EmailAttachment has no Email property, so EF ties each attachment to its e-mail through
        /// a key column it adds for Email.Attachments.
        /// </summary>
        public virtual DbSet<EmailAttachment> EmailAttachments { get; set; }
        public virtual DbSet<Email> Emails { get; set; }
    }

    public partial class EmailAttachment : IAttachment
    {
        public int ID { get; set; }
        public Guid? GUID { get; set; }
        public string FileName { get; set; }
        /// <summary>Size in KB.</summary>
        public int FileSize { get; set; }
        public double? CRC { get; set; }
    }

    public partial class Email
    {
        public int ID { get; set; }
        /// <summary>
        /// Required, so every e-mail belongs to a user, matched through UserID.
        /// </summary>
        public int UserID { get; set; }
        public virtual User User { get; set; }
        public string FromAddress { get; set; }
        public string FromName { get; set; }
        /// <summary>
        /// The recipient lists are held as single strings, which this model neither splits nor
        /// checks.
        /// </summary>
        public string ToAddresses { get; set; }
        public string CCAddresses { get; set; }
        public string BCCAddresses { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Not nullable, unlike most dates in the model, so every stored e-mail has a send time.
        /// </summary>
        public DateTime DateSent { get; set; }
        public virtual ICollection<EmailAttachment> Attachments { get; set; } = new HashSet<EmailAttachment>();
    }
}
