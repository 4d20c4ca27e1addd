/*
 * Data access for email lists, sent emails and their attachments, run on the inherited context for
 * the current user. The Add methods only add new entities to the context and write nothing
 * themselves. Attachment contents go through the inherited UploadFile and DownloadFile, and stored
 * files of deleted emails are queued in FilesToDelete.
 */
using TALDAREN.Controllers.Configuration;
using TALDAREN.Model;
using BELVOVEX.Tools.Net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace TALDAREN.Controllers.Emails
{
    public class EmailController : GeneralController
    {
        public EmailController(ConnectionManager connectionManager, string userName) : base(connectionManager, userName)
        {
        }

        public EmailController(string userName) : base(userName)
        {
        }


        #region Email Lists
        public List<EmailList> GetEmailLists()
        {
            return GetEmailLists(null);
        }

        /// <summary>
        /// A null projectID returns only lists that have no project. A project ID returns that
        /// project's lists plus those with no project. Both cases are sorted by name, with items
        /// and project loaded.
        /// </summary>
        public List<EmailList> GetEmailLists(int? projectID)
        {
            IQueryable<EmailList> query = context.EmailLists
                .Include(x => x.Items)
                .Include(x => x.Project);

            query = projectID == null
                ? query.Where(x => x.ProjectID == null)
                : query.Where(x => x.ProjectID == projectID.Value || x.ProjectID == null);

            query = query.OrderBy(x => x.Name);

            return Executor.GetList(query);
        }

        public EmailList AddEmailList()
        {
            return AddEmailList(null);
        }

        public EmailList AddEmailList(int projectID)
        {
            return AddEmailList((int?)projectID);
        }

        /// <summary>
        /// Both public overloads end here; a null projectID creates a list with no project.
        /// </summary>
        private EmailList AddEmailList(int? projectID)
        {
            EmailList list = new EmailList() { ProjectID = projectID };

            context.EmailLists.Add(list);

            return list;
        }

        public void DeleteEmailList(EmailList item)
        {
            // Iterates a copy of the items, because deleting them may change the collection being
            // enumerated. The items are deleted before the list itself.
            foreach (EmailListItem listItem in item.Items.ToList())
            {
                DeleteEmailListItem(listItem);
            }

            DeleteItem(item, context.EmailLists);
        }

        public EmailListItem AddEmailListItem(EmailList list)
        {
            EmailListItem newItem = new EmailListItem() { List = list };

            context.EmailListItems.Add(newItem);

            return newItem;
        }

        public void DeleteEmailListItem(EmailListItem item)
        {
            DeleteItem(item, context.EmailListItems);
        }

        public void RefreshEmailListItem(EmailListItem item)
        {
            RefreshItem(item, context.EmailListItems);
        }
        #endregion

        #region Signature

        public string GetSignature()
        {
            return User?.Signature;
        }

        public void SetSignature(string s)
        {
            // With no user, the signature change is dropped silently.
            if (User == null)
            {
                return;
            }

            User.Signature = s;
        }
        #endregion

        #region User

        public string GetUserName()
        {
            return User?.FullName;
        }

        public string GetUserEmailAddress()
        {
            return User?.Email;
        }
        #endregion

        #region Email

        public List<Email> GetEmails()
        {
            // Returns only emails whose user name matches this controller's user, oldest sent
            // first, with attachments loaded.
            IOrderedQueryable<Email> query = context.Emails.Include(x => x.Attachments).Where(x => x.User.UserName == UserName).OrderBy(x => x.DateSent);
            return Executor.GetList(query);
        }

        /// <summary>
        /// User must be set, because User.ID is read directly, and attachments must not be null.
        /// Each attachment's stream is rewound and uploaded, and its size is stored in whole
        /// kilobytes.
        /// </summary>
        public Email AddEmail(string subject, string body, string from, string name, string to, string cc, string bcc, DateTime sent, IEnumerable<MailAttachment> attachments)
        {
            Email newEmail = new Email() { FromAddress = @from, FromName = name, ToAddresses = to, CCAddresses = cc, BCCAddresses = bcc, Body = body, Subject = subject, DateSent = sent, UserID = User.ID };

            context.Emails.Add(newEmail);

            foreach (MailAttachment attachment in attachments)
            {
                EmailAttachment attch = new EmailAttachment() { FileName = attachment.Name };

                Stream stream = attachment.ContentStream;
                stream.Position = 0;

                // Integer division truncates: a 1500-byte stream stores 1, and anything under 1024
                // bytes stores 0.
                attch.FileSize = Convert.ToInt32(stream.Length / 1024);
                attch.GUID = UploadFile(attachment.ContentStream);

                newEmail.Attachments.Add(attch);
            }

            return newEmail;
        }

        public void DeleteEmail(Email item)
        {
            // Attachments without a GUID are skipped; the email row itself goes through
            // DeleteItem.
            foreach (EmailAttachment attachment in item.Attachments)
            {
                if (attachment.GUID != null)
                {
                    FilesToDelete.Add(attachment.GUID.Value);
                }
            }
            DeleteItem(item, context.Emails);
        }

        public void SaveAttachment(EmailAttachment attachment, string fileName)
        {
            if (attachment?.GUID == null)
            {
                return;
            }

            // An existing file at the target path is removed first. The stored CRC is passed to
            // the download along with the GUID.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }

            DownloadFile(attachment.GUID.Value, fileName, (uint?)attachment.CRC);
        }

        /// <summary>
        /// Returns the downloaded bytes, or null when the attachment or its GUID is missing.
        /// </summary>
        public byte[] SaveAttachment(EmailAttachment attachment)
        {
            if (attachment?.GUID != null)
            {
                return DownloadFile(attachment.GUID.Value, (uint?)attachment.CRC);
            }

            return null;
        }

        #endregion
        #region Rights

        public bool CanEditEmailLists()
        {
            return HasRight(Rights.EditEmailLists);
        }
        #endregion
    }
}
