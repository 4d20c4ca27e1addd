/*
 * Sends mail and checks SMTP credentials using the SMTP settings of one DatabaseConnection.
 * SendMail copies an EmailConfig into a MailMessage and sends it with SmtpClient, while
 * CheckConnection passes the same settings to SMTPHelper.ValidateCredentials. GetPassword decrypts
 * the stored SMTP password just before each use. Failures become a false result plus an Error
 * event instead of being thrown.
 */
using TALDAREN.DB;
using BELVOVEX.Tools.Security;
using System;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace TALDAREN.Controllers.Emails
{
    public class SMTPManager
    {
        private readonly DatabaseConnection connection;

        public event EventHandler<ErrorEventArgs> Error;

        public SMTPManager(DatabaseConnection connection)
        {
            this.connection = connection;
        }

        #region Properties
        /// <summary>
        /// True only when the connection's User, Server and Password are all non-blank.
        /// </summary>
        public bool CanTrySendMail
        {
            get
            {
                if (string.IsNullOrWhiteSpace(connection.User) || string.IsNullOrWhiteSpace(connection.Server) || string.IsNullOrWhiteSpace(connection.Password))
                {
                    return false;
                }

                return true;
            }
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Send mail as configured in the DatabaseConnection
        /// </summary>
        /// <param name="config">EmailConfig</param>
        /// <returns>True if mail is sent</returns>
        public bool SendMail(EmailConfig config)
        {
            MailMessage message = new MailMessage();

            // Every step, from parsing addresses to sending, sits inside this try. A malformed
            // address, a null From or To, or a send failure therefore ends in OnError and false.
            try
            {
                message.From = new MailAddress(config.From.Trim());
                message.From = string.IsNullOrWhiteSpace(config.FromName)
                    ? new MailAddress(config.From.Trim())
                    : new MailAddress(config.From.Trim(), config.FromName);

                // The reply-to address reuses FromName as its display name when one is given.
                if (!string.IsNullOrWhiteSpace(config.ReplyAddress))
                {
                    if (string.IsNullOrWhiteSpace(config.FromName))
                    {
                        message.ReplyToList.Add(new MailAddress(config.ReplyAddress.Trim()));
                    }
                    else
                    {
                        message.ReplyToList.Add(new MailAddress(config.ReplyAddress.Trim(), config.FromName));
                    }
                }

                // Null or empty entries are skipped. Every other entry is parsed by
                // MailAddressCollection.Add, which throws on malformed text.
                foreach (string to in config.To)
                {
                    if (string.IsNullOrEmpty(to))
                    {
                        continue;
                    }
                    message.To.Add(to);
                }

                // Unlike To, CC and BCC may be null.
                if (config.CC != null)
                {
                    foreach (string cc in config.CC)
                    {
                        if (string.IsNullOrEmpty(cc))
                        {
                            continue;
                        }
                        message.CC.Add(cc);
                    }
                }

                if (config.BCC != null)
                {
                    foreach (string bcc in config.BCC)
                    {
                        if (string.IsNullOrEmpty(bcc))
                        {
                            continue;
                        }
                        message.Bcc.Add(bcc);
                    }
                }

                // A blank subject is left unset; any other subject is trimmed.
                if (!string.IsNullOrWhiteSpace(config.Subject))
                {
                    message.Subject = config.Subject.Trim();
                }

                message.Body = config.Body;
                message.IsBodyHtml = config.BodyIsHTML;
                message.Priority = config.Priority;
                message.DeliveryNotificationOptions = config.Options;

                if (config.Attachments != null)
                {
                    // Each attachment stream is rewound, so a stream that was read earlier is sent
                    // in full. The Attachment objects themselves are added to the message.
                    foreach (Attachment attachment in config.Attachments)
                    {
                        attachment.ContentStream.Position = 0;
                        message.Attachments.Add(attachment);
                    }
                }

                using (SmtpClient client = new SmtpClient(connection.SMTPServer))
                {
                    client.Port = connection.SMTPPort;
                    if (connection.SMTPEncryption != MailEncryptionProtocol.None)
                    {
                        // SSL and TLS alike: the client starts TLS with the protocols the system allows (none is forced
                        // on the whole process).
                        client.EnableSsl = true;
                    }

                    client.UseDefaultCredentials = false;
                    // Only the password goes through decryption; a blank stored password becomes a
                    // null password.
                    client.Credentials = new NetworkCredential(connection.SMTPUser, GetPassword(connection.SMTPPassword));
                    client.Send(message);

                    return true;
                }
            }
            catch (Exception ex)
            {
                OnError(ex);
                return false;
            }
        }

        /// <summary>
        /// Check if the connection credentials setup is valid
        /// </summary>
        /// <returns>True if we can send email</returns>
        public bool CheckConnection()
        {
            try
            {
                // The connector uses SSL for any encryption setting other than None.
                return SMTPHelper.ValidateCredentials(
                    connection.SMTPUser,
                    GetPassword(connection.SMTPPassword),
                    connection.SMTPServer,
                    connection.SMTPPort,
                    connection.SMTPEncryption != MailEncryptionProtocol.None
                    );
            }
            catch (Exception ex)
            {
                // Exceptions thrown during the check are reported with a localized prefix, and the
                // check returns false.
                OnError(new ApplicationException(ResX.TALDAREN.CheckingServerConnections + ":" + Environment.NewLine + ex.Message));
            }

            return false;
        }
        #endregion
        #region Private methods

        private void OnError(Exception ex)
        {
            Error?.Invoke(this, new ErrorEventArgs(ex));
        }

        /// <summary>
        /// Decrypt password or username
        /// </summary>
        private static string GetPassword(string encrypted)
        {
            // A blank value returns null without any decryption.
            if (string.IsNullOrWhiteSpace(encrypted))
            {
                return null;
            }

            // Decrypts with Rijndael, using the same constant salt and vector strings on every
            // call.
            Encryption encryption = new Encryption(EncryptionType.Rijndael);

            return encryption.DecryptText(encrypted, "SALT_PLACEHOLDER", "INIT_VECTOR_PLACEHOLDER");
        }
        #endregion
    }
}
