/*
 * Exercises the email features against the shared database and local SMTP sink servers.
 * EmailController is checked for email lists, the signature and stored emails with attachments,
 * and SMTPManager for sending and connection checks. The "Core" collection supplies one
 * CoreDatabase to every test in it, so data persists between tests and names carry a Guid to stay
 * unique. The LocalHosts class fixture supplies the ports and the folders where the sinks drop
 * each received mail as a file. The tests change SMTP settings on the shared connection object and
 * restore them afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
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
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, and they share one instance of its
    /// fixture; that is why CoreDatabase reaches the constructor without being declared as a class
    /// fixture here.
    /// </summary>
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
            // The ID is copied out while the context is open, so later contexts and controllers
            // can use it after this one is disposed.
            int projectID;
            using (var context = db.NewContext())
            {
                var project = context.Projects.Add(new Project { Name = "Mailing " + Guid.NewGuid() });
                context.SaveChanges();
                projectID = project.ID;
            }
            int localID, globalID;
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                Assert.True(emails.CanEditEmailLists());
                // Without a project ID the list is global; with one it belongs to that project.
                // The visibility checks below rely on this split.
                var global = emails.AddEmailList();
                global.Name = "Everyone " + Guid.NewGuid();
                // Items are only attached here; the single SaveChanges below writes both lists and
                // all three items together.
                emails.AddEmailListItem(global);
                var local = emails.AddEmailList(projectID);
                local.Name = "Site " + Guid.NewGuid();
                var item = emails.AddEmailListItem(local);
                emails.AddEmailListItem(local);
                Assert.True(emails.SaveChanges());
                localID = local.ID;
                globalID = global.ID;

                // The parameterless GetEmailLists returns only global lists, while the project
                // overload returns global lists plus that project's own.
                Assert.Contains(global, emails.GetEmailLists());
                Assert.DoesNotContain(local, emails.GetEmailLists());
                Assert.Contains(global, emails.GetEmailLists(projectID));
                Assert.Contains(local, emails.GetEmailLists(projectID));
                Assert.Equal(2, local.Items.Count);

                // The local list goes from two items to one, then the list itself is deleted
                // through the same controller.
                emails.DeleteEmailListItem(item);
                Assert.True(emails.SaveChanges());
                Assert.Single(local.Items);
                emails.DeleteEmailList(local);
                Assert.True(emails.SaveChanges());
            }
            // The administration deletes a global list with its items.
            using (var admin = new TALDAREN.Controllers.Admin.AdminController(db.Manager, "admin"))
            {
                admin.DeleteEmailList(admin.GetEmailLists().Single(x => x.ID == globalID));
                Assert.True(admin.SaveChanges());
            }
            // A fresh context reads from the database, not from a controller's cache. No remaining
            // item rows may reference either list, so deleting a list removes its items too.
            using (var context = db.NewContext())
            {
                Assert.Null(context.EmailLists.Find(localID));
                Assert.Null(context.EmailLists.Find(globalID));
                Assert.False(context.EmailListItems.Any(x => x.List.ID == localID || x.List.ID == globalID));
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
            // A second controller instance must read the signature back, which shows it was stored
            // with the user rather than held in the first instance.
            using (var emails = new EmailController(db.Manager, "admin"))
            {
                Assert.Equal("Kind regards", emails.GetSignature());
                Assert.Equal(TALDARENInitializer.AdminRoleName, emails.GetUserName());
            }
        }

        [Fact]
        public void MailWithAttachment_SentToTheSmtpSinkAndStored()
        {
            // SMTPManager reads these settings from the shared connection object. Changing
            // SMTPEncryption further down therefore affects the same manager without creating a
            // new one.
            db.Connection.SMTPServer = "127.0.0.1";
            db.Connection.SMTPPort = hosts.SmtpPort;
            db.Connection.SMTPUser = "mailer";
            db.Connection.SMTPPassword = new Encryption(EncryptionType.Rijndael).EncryptText("secret", "SALT_PLACEHOLDER", "INIT_VECTOR_PLACEHOLDER");
            db.Connection.SMTPEncryption = MailEncryptionProtocol.None;
            var content = Encoding.ASCII.GetBytes("Concrete delivered on time.");
            var attachment = new MailAttachment(new MemoryStream(content), "report.txt");
            var manager = new SMTPManager(db.Connection);
            var errors = new List<string>();
            // Each Error event adds its exception message; the list becomes the failure text of
            // the asserts, and later asserts also count it.
            manager.Error += (s, e) => errors.Add(e.GetException().Message);

            Assert.True(manager.CanTrySendMail);
            // The empty recipient must not make the send fail. The subject check below only
            // matches if the padded subject arrives trimmed.
            Assert.True(manager.SendMail(new EmailConfig
            {
                From = "admin@example.com", FromName = "Admin", To = new[] { "site@example.com", "" }, CC = new[] { "office@example.com" },
                Subject = " Daily report ", Body = "See the attachment.", Attachments = new[] { attachment },
            }), string.Join(Environment.NewLine, errors));
            // The sink writes each accepted mail into its "new" subfolder, and Single requires
            // that exactly one arrived.
            var mail = File.ReadAllText(Directory.GetFiles(Path.Combine(hosts.SmtpFolder, "new")).Single());
            Assert.Contains("Subject: Daily report", mail);
            Assert.Contains("site@example.com", mail);
            Assert.Contains("office@example.com", mail);
            Assert.Contains("report.txt", mail);
            // The attachment bytes must appear base64-encoded in the raw mail.
            Assert.Contains(Convert.ToBase64String(content), mail);

            // The sink offers no AUTH, so the credentials are not confirmed; over SSL the plain sink does not start TLS.
            Assert.False(manager.CheckConnection());
            // A failed credential check on the plain connection returns false without raising
            // Error. With SSL it raises exactly one error, prefixed by the localized
            // connection-check text.
            Assert.Empty(errors);
            db.Connection.SMTPEncryption = MailEncryptionProtocol.SSL;
            Assert.False(manager.CheckConnection());
            Assert.StartsWith(Texts.CheckingServerConnections + ":", Assert.Single(errors));
            // The encryption is reset because the connection object is shared with the other
            // tests.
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
                // Without a path SaveAttachment returns the stored bytes; with a path it writes
                // them to that file.
                Assert.Equal(content, emails.SaveAttachment(stored));
                var file = Path.Combine(db.Folder, "saved-report.txt");
                emails.SaveAttachment(stored, file);
                Assert.Equal(content, File.ReadAllBytes(file));

                emails.DeleteEmail(email);
                Assert.True(emails.SaveChanges());
                // Once the email is deleted and saved, its attachment no longer yields data.
                Assert.Null(emails.SaveAttachment(stored));
                Assert.DoesNotContain(emails.GetEmails(), x => x.ID == emailID);
            }
        }

        /// <summary>
        /// Over SSL the mail goes out by STARTTLS, and the credential check goes the same way (the server's self-signed
        /// certificate trusted through ServicePointManager, as SmtpClient trusts it).
        /// </summary>
        [Fact]
        public void OverSsl_MailSentAndCredentialsCheckedByStartTls()
        {
            // This test uses its own connection object, so the wrong password set below does not
            // reach the shared one.
            var connection = new DatabaseConnection
            {
                SMTPServer = "127.0.0.1", SMTPPort = hosts.SmtpTlsPort, SMTPUser = LocalHosts.SmtpUser, SMTPEncryption = MailEncryptionProtocol.TLS,
                SMTPPassword = new Encryption(EncryptionType.Rijndael).EncryptText(LocalHosts.SmtpPassword, "SALT_PLACEHOLDER", "INIT_VECTOR_PLACEHOLDER"),
            };
            // The callback accepts only a certificate whose hash equals the sink's own. It is
            // process-wide, so the finally block clears it for the other tests.
            var certificate = new X509Certificate(Path.Combine(hosts.SmtpTlsFolder, "cert.pem")).GetCertHashString();
            ServicePointManager.ServerCertificateValidationCallback = (s, c, chain, e) => c.GetCertHashString() == certificate;
            try
            {
                // The protocols are captured before sending, so the check after both sends can
                // prove they are unchanged.
                var protocols = ServicePointManager.SecurityProtocol;
                var manager = new SMTPManager(connection);
                var errors = new List<string>();
                manager.Error += (s, e) => errors.Add(e.GetException().ToString());
                Assert.True(manager.SendMail(new EmailConfig { From = "admin@example.com", To = new[] { "site@example.com" }, Subject = "Over TLS", Body = "." }),
                    string.Join(Environment.NewLine, errors));
                Assert.Contains("Subject: Over TLS", File.ReadAllText(Directory.GetFiles(Path.Combine(hosts.SmtpTlsFolder, "mail", "new")).Single()));
                // Over SSL as well; neither setting changes the protocols of the process's other connections.
                connection.SMTPEncryption = MailEncryptionProtocol.SSL;
                Assert.True(manager.SendMail(new EmailConfig { From = "admin@example.com", To = new[] { "site@example.com" }, Subject = "Over SSL", Body = "." }),
                    string.Join(Environment.NewLine, errors));
                // One file per send: the TLS mail and the SSL mail.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(hosts.SmtpTlsFolder, "mail", "new")).Length);
                Assert.Equal(protocols, ServicePointManager.SecurityProtocol);

                // Correct credentials pass the check, and a wrong password fails it without
                // raising Error.
                Assert.True(manager.CheckConnection(), string.Join(Environment.NewLine, errors));
                connection.SMTPPassword = new Encryption(EncryptionType.Rijndael).EncryptText("wrong", "SALT_PLACEHOLDER", "INIT_VECTOR_PLACEHOLDER");
                Assert.False(manager.CheckConnection());
                Assert.Empty(errors);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }
        }
    }
}
