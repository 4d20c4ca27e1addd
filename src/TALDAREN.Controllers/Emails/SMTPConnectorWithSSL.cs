using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace TALDAREN.Controllers.Emails
{
    #region The Smtp Connector Class Declaration

    /// <summary>
	/// Implements the methods needed for the SMTP connector over SSL as SmtpClient sends with it: the greeting, EHLO and
	/// STARTTLS in plain text, the rest encrypted. The server's certificate is checked as SmtpClient checks it (through
	/// ServicePointManager's callback where one is set).
	/// </summary>
	internal class SMTPConnectorWithSSL : SmtpConnectorBase
	{
		TcpClient _client;
		Stream _stream;
		int _greeting;

		/// <summary>
		/// Initializes a new instance of the <see cref="SMTPConnectorWithSSL"/> class.
		/// </summary>
		/// <param name="smtpServerAddress">The smtp server address.</param>
		/// <param name="port">The port.</param>
		public SMTPConnectorWithSSL(string smtpServerAddress, int port)
			: base(smtpServerAddress, port)
		{
			// connect to the specified host on specified port, start TLS and authenticate the server;
			// the greeting is kept as the first response
			_client = new TcpClient(smtpServerAddress, port);
			_stream = _client.GetStream();
			_stream.ReadTimeout = 2000;
			_greeting = ReadPlainResponse();
			if (_greeting != 220)
				return;
			SendData("EHLO " + Dns.GetHostName() + EOF);
			ReadPlainResponse();
			SendData("STARTTLS" + EOF);
			if (ReadPlainResponse() != 220)
				throw new IOException("The server " + smtpServerAddress + " does not start TLS.");
			var sslStream = new SslStream(_stream, false, (sender, certificate, chain, errors) =>
				ServicePointManager.ServerCertificateValidationCallback?.Invoke(sender, certificate, chain, errors) ?? errors == SslPolicyErrors.None);
			sslStream.AuthenticateAsClient(smtpServerAddress);
			_stream = sslStream;
		}

		/// <summary>
		/// Reads a response in plain text up to its last line (the one without '-' after the code) and gives its code.
		/// </summary>
		int ReadPlainResponse()
		{
			var response = new StringBuilder();
			var receiveBuffer = new byte[1024];
			while (true)
			{
				int received = _stream.Read(receiveBuffer, 0, receiveBuffer.Length);
				if (received == 0)
					throw new IOException("The connection was closed.");
				response.Append(Encoding.ASCII.GetString(receiveBuffer, 0, received));
				string text = response.ToString();
				if (!text.EndsWith(EOF, StringComparison.Ordinal))
					continue;
				string[] lines = text.Substring(0, text.Length - EOF.Length).Split(new[] { EOF }, StringSplitOptions.None);
				string last = lines[lines.Length - 1];
				if (last.Length < 4 || last[3] != '-')
					return Convert.ToInt32(last.Substring(0, 3));
			}
		}

        ~SMTPConnectorWithSSL()
        {
            try
            {
                if (_client != null)
                {
                    _stream.Dispose();
                    _client.Close();
                    _stream = null;
                    _client = null;
                }
            }
            catch (Exception)
            {
            }
        }

		/// <summary>
		/// Checks the response from the mail server.
		/// </summary>
		/// <param name="expectedCode">The expected response code.</param>
		/// <returns>True if the expected response is received, false otherwise.</returns>
		public override bool CheckResponse(int expectedCode)
		{
			if (_greeting != 0)
			{
				bool greeted = _greeting == expectedCode;
				_greeting = 0;
				return greeted;
			}

			// wait ~2 seconds for a response (ReadTimeout)
			var receiveBuffer = new byte[1024];
			int received;
			try
			{
				received = _stream.Read(receiveBuffer, 0, receiveBuffer.Length);
			}
			catch (IOException)
			{
				return false;
			}

			if (received < 3)
				return false;

			// get the first 3 charaters to get the response code.
			string response = Encoding.UTF8.GetString(receiveBuffer, 0, received);
			int recvCode = Convert.ToInt32(response.Substring(0, 3));

			return recvCode == expectedCode;
		}

		/// <summary>
		/// Sends data to the mail server.
		/// </summary>
		/// <param name="data">The data to send.</param>
		public override void SendData(string data)
		{
			byte[] sendData = Encoding.UTF8.GetBytes(data);
			_stream.Write(sendData, 0, sendData.Length);
			_stream.Flush();
		}
	}
    #endregion
}
