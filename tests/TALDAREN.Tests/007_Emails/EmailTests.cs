using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BELVOVEX.Tools.Net;
using BELVOVEX.Tools.Security;
using TALDAREN.Controllers.Emails;
using TALDAREN.DB;
using TALDAREN.Model;
using Xunit;
using Texts = TALDAREN.ResX.TALDAREN;

namespace TALDAREN.Tests.TALDARENControllers
{
    [Collection("Core")]
    public class EmailTests : IClassFixture<LocalHosts>
    {
        private readonly CoreDatabase db;
        private readonly LocalHosts hosts;

        public EmailTests(CoreDatabase db, LocalHosts hosts)
        {
            this.db = db;
            this.hosts = hosts;
        }

        [Fact]
        public void EmailListsAndItems()
        {
            int projectID;
            using (var context = db.NewContext())
            {
                var project = context.Projects.Add(new Project { Name = "Mailing " + Guid.NewGuid() });
                context.SaveChanges();
                projectID = project.ID;
            }
            int localID;
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                Assert.True(emails.CanEditEmailLists());
                var global = emails.AddEmailList();
                global.Name = "Everyone " + Guid.NewGuid();
                var local = emails.AddEmailList(projectID);
                local.Name = "Site " + Guid.NewGuid();
                var item = emails.AddEmailListItem(local);
                emails.AddEmailListItem(local);
                Assert.True(emails.SaveChanges());
                localID = local.ID;

                Assert.Contains(global, emails.GetEmailLists());
                Assert.DoesNotContain(local, emails.GetEmailLists());
                Assert.Contains(global, emails.GetEmailLists(projectID));
                Assert.Contains(local, emails.GetEmailLists(projectID));
                Assert.Equal(2, local.Items.Count);

                emails.DeleteEmailListItem(item);
                Assert.True(emails.SaveChanges());
                Assert.Single(local.Items);
                emails.DeleteEmailList(local);
                Assert.True(emails.SaveChanges());
            }
            using (var context = db.NewContext())
            {
                Assert.Null(context.EmailLists.Find(localID));
                Assert.False(context.EmailListItems.Any(x => x.List.ID == localID));
            }
        }

        [Fact]
        public void Signature_IsKeptWithTheUser()
        {
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                emails.SetSignature("Kind regards");
                Assert.True(emails.SaveChanges());
            }
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                Assert.Equal("Kind regards", emails.GetSignature());
                Assert.Equal(TALDARENInitializer.AdminRoleName, emails.GetUserName());
            }
        }

        [Fact]
        public void MailWithAttachment_SentToTheSmtpSinkAndStored()
        {
            db.Connection.SMTPServer = "127.0.0.1";
            db.Connection.SMTPPort = hosts.SmtpPort;
            db.Connection.SMTPUser = "mailer";
            db.Connection.SMTPPassword = new Encryption(EncryptionType.Rijndael).EncryptText("secret", "SALT_PLACEHOLDER", "INIT_VECTOR_PLACEHOLDER");
            db.Connection.SMTPEncryption = MailEncryptionProtocol.None;
            var content = Encoding.ASCII.GetBytes("Concrete delivered on time.");
            var attachment = new MailAttachment(new MemoryStream(content), "report.txt");
            var manager = new SMTPManager(db.Connection);
            var errors = new List<string>();
            manager.Error += (s, e) => errors.Add(e.GetException().Message);

            Assert.True(manager.CanTrySendMail);
            Assert.True(manager.SendMail(new EmailConfig
            {
                From = "admin@example.com", FromName = "Admin", To = new[] { "site@example.com", "" }, CC = new[] { "office@example.com" },
                Subject = " Daily report ", Body = "See the attachment.", Attachments = new[] { attachment },
            }), string.Join(Environment.NewLine, errors));
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(hosts.SmtpFolder, "new")).Single());
            Assert.Contains("Subject: Daily report", mail);
            Assert.Contains("site@example.com", mail);
            Assert.Contains("office@example.com", mail);
            Assert.Contains("report.txt", mail);
            Assert.Contains(Convert.ToBase64String(content), mail);

            // The sink offers no AUTH, so the credentials are not confirmed; over SSL the plain sink fails the handshake.
            Assert.False(manager.CheckConnection());
            Assert.Empty(errors);
            db.Connection.SMTPEncryption = MailEncryptionProtocol.SSL;
            Assert.False(manager.CheckConnection());
            Assert.StartsWith(Texts.CheckingServerConnections + ":", Assert.Single(errors));
            db.Connection.SMTPEncryption = MailEncryptionProtocol.None;

            int emailID;
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                var email = emails.AddEmail("Daily report", "See the attachment.", "admin@example.com", "Admin", "site@example.com", "office@example.com", null,
                    DateTime.Now, new[] { attachment });
                Assert.True(emails.SaveChanges());
                emailID = email.ID;
            }
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                var email = emails.GetEmails().Single(x => x.ID == emailID);
                var stored = email.Attachments.Single();
                Assert.Equal("report.txt", stored.FileName);
                Assert.Equal(content, emails.SaveAttachment(stored));
                var file = Path.Combine(db.Folder, "saved-report.txt");
                emails.SaveAttachment(stored, file);
                Assert.Equal(content, File.ReadAllBytes(file));

                emails.DeleteEmail(email);
                Assert.True(emails.SaveChanges());
                Assert.Null(emails.SaveAttachment(stored));
                Assert.DoesNotContain(emails.GetEmails(), x => x.ID == emailID);
            }
        }
    }
}
