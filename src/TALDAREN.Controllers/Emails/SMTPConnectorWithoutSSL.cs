using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TALDAREN.Controllers.Emails
{
    #region The Smtp Connector Class Declaration

    /// <summary>
	/// Implements the methods needed for the SMTP connector
	/// </summary>
	internal class SMTPConnectorWithoutSSL : SmtpConnectorBase
	{
		Socket _socket;

		/// <summary>
		/// Initializes a new instance of the <see cref="SMTPConnectorWithoutSSL"/> class.
		/// </summary>
		/// <param name="smtpServerAddress">The smtp server address.</param>
		/// <param name="port">The port.</param>
		public SMTPConnectorWithoutSSL(string smtpServerAddress, int port)
			: base(smtpServerAddress, port)
		{
			// Obtain SMTP server address
			var hosts = Dns.GetHostAddresses(smtpServerAddress);
			var endPoint = new IPEndPoint(hosts[0], port);

			// create a socket connection to the specified host on specified port.
			_socket = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			_socket.Connect(endPoint);
		}

        ~SMTPConnectorWithoutSSL()
        {
            try
            {
                if (_socket != null)
                {
                    _socket.Close();
                    _socket.Dispose();
                    _socket = null;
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
			// wait ~2 seconds for a response
			int timer = 0;

            while (_socket.Available == 0)
            {
                if (timer == 20)
                    return false;

                Thread.Sleep(100);
                timer++;
            }

            var receiveBuffer = new byte[1024];
            _socket.Receive(receiveBuffer, 0, _socket.Available, SocketFlags.None);

            // convert the byte array to character array and
            // get the first 3 charaters to get the response code.
            string response = Encoding.UTF8.GetString(receiveBuffer);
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
			_socket.Send(sendData, 0, sendData.Length, SocketFlags.None);
		}
	}
    #endregion
}
