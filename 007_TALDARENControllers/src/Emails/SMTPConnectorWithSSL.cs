using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace TALDAREN.Controllers.Emails
{
    #region The Smtp Connector Class Declaration

    /// <summary>
	/// Implements the methods needed for the SMTP connector over SSL (the connection is encrypted from the start)
	/// </summary>
	internal class SMTPConnectorWithSSL : SmtpConnectorBase
	{
		TcpClient _client;
		SslStream _stream;

		/// <summary>
		/// Initializes a new instance of the <see cref="SMTPConnectorWithSSL"/> class.
		/// </summary>
		/// <param name="smtpServerAddress">The smtp server address.</param>
		/// <param name="port">The port.</param>
		public SMTPConnectorWithSSL(string smtpServerAddress, int port)
			: base(smtpServerAddress, port)
		{
			// connect to the specified host on specified port and authenticate the server
			_client = new TcpClient(smtpServerAddress, port);
			_stream = new SslStream(_client.GetStream(), false);
			_stream.ReadTimeout = 2000;
			_stream.AuthenticateAsClient(smtpServerAddress);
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
