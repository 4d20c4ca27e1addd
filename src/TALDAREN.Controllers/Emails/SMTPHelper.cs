/*
 * Checks SMTP credentials by speaking the protocol directly instead of sending mail. It opens a
 * plain or SSL connector and then steps through the greeting, HELO, AUTH LOGIN, user name and
 * password, checking the server's reply code after each step. The first unexpected code ends the
 * check with false.
 */
using System;
using System.Net;
using System.Text;

namespace TALDAREN.Controllers.Emails
{
    public static class SMTPHelper
    {
        /// <summary>
        /// Check for valid SMTP credentials
        /// </summary>
        /// <param name="login">Username</param>
        /// <param name="password">Password</param>
        /// <param name="server">SMTP Server</param>
        /// <param name="port">SMTP Port</param>
        /// <param name="enableSsl">SSL Flag</param>
        /// <returns>True if credentials are OK</returns>
        public static bool ValidateCredentials(string login, string password, string server, int port, bool enableSsl)
        {
            // A blank login, password or server fails at once, before any connector is created.
            if (string.IsNullOrWhiteSpace(login) || string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(server))
            {
                return false;
            }

            SmtpConnectorBase connector;
            connector = enableSsl ? new SMTPConnectorWithSSL(server, port) : new SMTPConnectorWithoutSSL(server, port);

            if (!connector.CheckResponse(220))
            {
                return false;
            }

            connector.SendData("HELO " + Dns.GetHostName() + "\r\n");

            if (!connector.CheckResponse(250))
            {
                return false;
            }

            connector.SendData("AUTH LOGIN\r\n");

            if (!connector.CheckResponse(334))
            {
                return false;
            }

            // AUTH LOGIN takes each credential as Base64 of its UTF-8 bytes, sent on its own
            // CRLF-terminated line.
            connector.SendData(Convert.ToBase64String(Encoding.UTF8.GetBytes(login ?? string.Empty)) + "\r\n");

            if (!connector.CheckResponse(334))
            {
                return false;
            }

            connector.SendData(Convert.ToBase64String(Encoding.UTF8.GetBytes(password ?? string.Empty)) + "\r\n");

            // 235 is the only reply taken as a successful login; any other code yields false.
            return connector.CheckResponse(235);
        }
    }
}
