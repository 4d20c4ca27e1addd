/*
 * Abstract base for SMTP connectors. It keeps the server address and port for subclasses, which
 * supply CheckResponse to test a reply code and SendData to write text.
 */
namespace TALDAREN.Controllers.Emails
{
    #region Smtp Connector Base

    /// <summary>
	/// The smtp connector interface
	/// </summary>
	internal abstract class SmtpConnectorBase
	{
		public const string EOF = "\r\n";

		protected SmtpConnectorBase(string smtpServerAddress, int port)
		{
			SmtpServerAddress = smtpServerAddress;
			Port = port;
		}

		protected string SmtpServerAddress { get; set; }
		protected int Port { get; set; }

		public abstract bool CheckResponse(int expectedCode);
        public abstract void SendData(string data);
    }
    #endregion
}
