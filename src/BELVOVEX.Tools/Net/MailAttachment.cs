/*
 * A mail attachment read from a stream under a file name; it is a System.Net.Mail.Attachment, so
 * it can be added to a MailMessage as it is.
 */
using System.IO;
using System.Net.Mail;

namespace BELVOVEX.Tools.Net
{
    public class MailAttachment : Attachment
    {
        public MailAttachment(Stream contentStream, string name) : base(contentStream, name)
        {
        }
    }
}
