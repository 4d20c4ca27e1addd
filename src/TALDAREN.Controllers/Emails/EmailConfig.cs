/*
 * Plain data that SMTPManager.SendMail copies into a MailMessage. CC, BCC and Attachments may be
 * null there, but To must be set, and null or empty recipient entries are skipped.
 */
using System.Collections.Generic;
using System.Net.Mail;
using BELVOVEX.Tools.Net;

namespace TALDAREN.Controllers.Emails
{
    public class EmailConfig
    {
        public string From;
        public string FromName;
        public string ReplyAddress;
        public string[] To;
        public string[] CC;
        public string[] BCC;
        public string Subject;
        public string Body;
        public bool BodyIsHTML;
        public MailPriority Priority = MailPriority.Normal;
        public DeliveryNotificationOptions Options = DeliveryNotificationOptions.None;
        public IEnumerable<MailAttachment> Attachments = new List<MailAttachment>();
    }
}
