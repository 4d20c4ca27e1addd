/*
 * Stores, fetches, lists, renames and deletes files on an FTP server, naming each uploaded file
 * after a new GUID at the server root. Every request builds its URI from the stored server and
 * port and carries the stored user and password. Uploads and downloads move data in 2048-byte
 * chunks and report a percentage through OnProgress, whose true result cancels the transfer;
 * downloads first ask GetFileSize for the length that percentage is based on. Errors raised inside
 * the try blocks go to OnError, and the method returns Guid.Empty, false or null. Copy is a
 * Download followed by an Upload.
 */
using System;
using System.IO;
using System.Net;
using TALDAREN.DB;
using TALDAREN.ResX;
using BELVOVEX.Tools.General;

namespace TALDAREN.Controllers.Files
{
	#region The FTP Manager

	/// <summary>
	/// The FTP server manager
	/// </summary>
	internal class FTPManager : FileManagerBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FTPManager"/> class.
		/// </summary>
		/// <param name="server">The server IP address.</param>
		/// <param name="port">The port.</param>
		/// <param name="user">The user.</param>
		/// <param name="password">The password.</param>
		public FTPManager(string server, int port, string user, string password)
		{
			// The values are kept unchecked. A blank server makes most public operations return
			// early with Guid.Empty, false or null, but Upload(Stream), Upload(byte[]) and
			// CheckConnection still build requests with it.
			this.server = server;
			this.user = user;
			this.password = password;
			this.port = port;
		}

		#endregion

		#region Upload

		/// <summary>
        /// Uploads the specified file data.
        /// </summary>
        /// <param name="input">The input data.</param>
        /// <returns>The GUID of the uploaded file.</returns>
        public override Guid Upload(Stream input)
        {
            // OnFileUploading fires before anything else. A finished or cancelled upload ends with
            // OnFileUploaded, while an exception inside the try ends with OnError only.
            OnFileUploading();
            var guidFileName = Guid.NewGuid();
            // The remote name is the GUID's default string form, the same form Download and Delete
            // use to find the file again; GetUploadRequest adds the port.
            string ftpfullpath = "ftp://" + server + "/" + guidFileName;
            FtpWebRequest request = GetUploadRequest(ftpfullpath, input.Length);
            const int bufferLength = 2048;
            byte[] buff = new byte[bufferLength];

            // size is the stream's whole Length and is the divisor for progress, so the stream
            // must support Length; an empty stream skips the loop, so the division is never
            // reached.
            long size = input.Length;
            long uploadedSize = 0;

            try
            {
                using (var requestStream = request.GetRequestStream())
                {
                    // Each pass writes the chunk already read and then reads the next one, and
                    // uploadedSize grows by that next chunk. For a 5000-byte input the reports are
                    // 2048*100/5000 = 40, then 4096*100/5000 = 81, then 81 again when the final
                    // zero-length read ends the loop.
                    int contentLength = input.Read(buff, 0, bufferLength);
                    while (contentLength != 0)
                    {
                        requestStream.Write(buff, 0, contentLength);
                        contentLength = input.Read(buff, 0, bufferLength);
                        uploadedSize += contentLength;

                        // A true result cancels: OnFileUploaded gets Guid.Empty, the method
                        // returns it, and the using block closes the request stream.
                        bool cancel = OnProgress(Convert.ToInt32(uploadedSize * 100 / size));
                        if (cancel)
                        {
                            OnFileUploaded(Guid.Empty);
                            return Guid.Empty;
                        }
                    }
                }

                // Reached only after the request stream has been disposed, so the success event
                // follows the end of the written data.
                OnFileUploaded(guidFileName);
                return guidFileName;
            }
            catch (Exception exc)
            {
                // No OnFileUploaded is raised on this path, so listeners see OnFileUploading
                // followed only by the error.
                OnError(exc);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Uploads the specified file data.
        /// </summary>
        /// <param name="buffer">The file data buffer.</param>
        /// <returns>The GUID of the uploaded file.</returns>
        public override Guid Upload(byte[] buffer)
        {
            // Same chunked copy as the Stream overload, over a MemoryStream that wraps the array.
            // A null array throws at buffer.Length before the try, so that exception reaches the
            // caller rather than OnError.
            OnFileUploading();
            var guidFileName = Guid.NewGuid();
            string ftpfullpath = "ftp://" + server + "/" + guidFileName;
            FtpWebRequest request = GetUploadRequest(ftpfullpath, buffer.Length);

            const int bufferLength = 2048;
            byte[] buff = new byte[bufferLength];

            long size = buffer.Length;
            long uploadedSize = 0;

            try
            {
                using (var input = new MemoryStream(buffer))
                {
                    using (var requestStream = request.GetRequestStream())
                    {
                        int contentLength = input.Read(buff, 0, bufferLength);
                        while (contentLength != 0)
                        {
                            requestStream.Write(buff, 0, contentLength);
                            contentLength = input.Read(buff, 0, bufferLength);
                            uploadedSize += contentLength;

                            // Progress uses the same count as the Stream overload, where the chunk
                            // just read is added after the previous one is written.
                            bool cancel = OnProgress(Convert.ToInt32(uploadedSize * 100 / size));
                            if (cancel)
                            {
                                OnFileUploaded(Guid.Empty);
                                return Guid.Empty;
                            }
                        }
                    }
                }

                OnFileUploaded(guidFileName);
                return guidFileName;
            }
            catch (Exception exc)
            {
                OnError(exc);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Uploads the specified file data.
        /// </summary>
        /// <param name="fileName">The file path.</param>
        /// <returns>The GUID of the uploaded file.</returns>
        public override Guid Upload(string fileName)
        {
            // Unlike the other two overloads, this one checks the server first and returns
            // Guid.Empty without raising any event.
            if (string.IsNullOrWhiteSpace(server))
                return Guid.Empty;

            OnFileUploading();
            var fileInfo = new FileInfo(fileName);
            var guidFileName = Guid.NewGuid();
            string ftpfullpath = "ftp://" + server + "/" + guidFileName;
            // FileInfo.Length throws for a missing file, and because this runs before the try,
            // that exception reaches the caller.
            FtpWebRequest ftp = GetUploadRequest(ftpfullpath, fileInfo.Length);
            const int bufferLength = 2048;
            byte[] buff = new byte[bufferLength];

            long size = fileInfo.Length;
            long uploadedSize = 0;

            try
            {
                // The local file is opened inside the try, so a failure to open it goes to
                // OnError.
                using (var file = fileInfo.OpenRead())
                {
                    using (var requestStream = ftp.GetRequestStream())
                    {
                        int contentLength = file.Read(buff, 0, bufferLength);
                        while (contentLength != 0)
                        {
                            requestStream.Write(buff, 0, contentLength);
                            contentLength = file.Read(buff, 0, bufferLength);
                            uploadedSize += contentLength;

                            bool cancel = OnProgress(Convert.ToInt32(uploadedSize * 100 / size));
                            if (cancel)
                            {
                                OnFileUploaded(Guid.Empty);
                                return Guid.Empty;
                            }
                        }
                    }
                }

                OnFileUploaded(guidFileName);
                return guidFileName;
            }
            catch (Exception exc)
            {
                OnError(exc);
                return Guid.Empty;
            }
        }
		#endregion

		#region Download

		/// <summary>
		/// Downloads the file identified by the specified id into the specified file.
		/// </summary>
		/// <param name="id">The id of the file.</param>
        /// <param name="fileName">The file name to save the download.</param>
		/// <returns>
		/// True if the file was downloaded, false otherwise.
		/// </returns>
		public override bool Download(Guid id, string fileName, uint? crc = null)
		{
			// The target file is deleted before the server check, so an existing file is removed
			// even when the method then returns false.
			if (File.Exists(fileName))
				File.Delete(fileName);

            if (string.IsNullOrWhiteSpace(server))
                return false;

            OnFileDownloading();
			string filename = id.ToString();
			// GetFileSize returns 0 for an empty file or a failed request, which it has already
			// passed to OnError. Each such case returns false here with no OnFileDownloaded, even
			// though OnFileDownloading has fired.
			long size = GetFileSize(filename);

            if (size == 0)
                return false;

			long downloadedSize = 0;

			try
			{
				// FileMode.Create creates or truncates the target. After a cancel, the bytes
				// written so far stay in the file.
				using (var outputStream = new FileStream(fileName, FileMode.Create))
				{
					string ftpfullpath = "ftp://" + server + "/" + id;
					FtpWebRequest request = GetDownloadRequest(ftpfullpath);

					using (var response = (FtpWebResponse)request.GetResponse())
					{
                        using (Stream stream = response.GetResponseStream())
                        {
                            long responseLength = response.ContentLength;
                            const int bufferSize = 2048;
                            var buffer = new byte[bufferSize];
                            int bytesRead = stream.Read(buffer, 0, bufferSize);

                            while (bytesRead > 0)
                            {
                                outputStream.Write(buffer, 0, bytesRead);
                                bytesRead = stream.Read(buffer, 0, bufferSize);
                                downloadedSize += bytesRead;
                                // The divisor is the size from GetFileSize; for example, 4096
                                // bytes counted of an 8192-byte file reports 50.
                                bool cancel = OnProgress(Convert.ToInt32(downloadedSize * 100 / size));
                                if (cancel)
                                {
                                    OnFileDownloaded(null);
                                    return false;
                                }
                            }
                        }
					}
				}
			}
			catch (Exception exc)
			{
				OnError(exc);
				return false;
			}

			// This variant passes null to OnFileDownloaded because the data went to disk.
			OnFileDownloaded(null);
			return true;
		}

        /// <summary>
        /// In-memory variant of the file download, with the same size check and chunk loop. The
        /// bytes are gathered in a MemoryStream and returned, and null stands for a blank server,
        /// zero size, cancellation or error.
        /// </summary>
        public override byte[] Download(Guid id, uint? crc = null)
        {
            if (string.IsNullOrWhiteSpace(server))
                return null;

            OnFileDownloading();
            string filename = id.ToString();
            long size = GetFileSize(filename);

            if (size == 0)
                return null;

            long downloadedSize = 0;

            try
            {
                using (var outputStream = new MemoryStream())
                {
                    string ftpfullpath = "ftp://" + server + "/" + filename;
                    var request = GetDownloadRequest(ftpfullpath);
                    request.Method = "RETR";
                    request.UseBinary = true;
                    request.Credentials = new NetworkCredential(user, password);

                    byte[] result;
                    using (var response = (FtpWebResponse)request.GetResponse())
                    {
                        using (var stream = response.GetResponseStream())
                        {
                            long responseLength = response.ContentLength;
                            const int bufferSize = 2048;
                            var buffer = new byte[bufferSize];
                            int bytesRead = stream.Read(buffer, 0, bufferSize);

                            while (bytesRead > 0)
                            {
                                outputStream.Write(buffer, 0, bytesRead);
                                bytesRead = stream.Read(buffer, 0, bufferSize);
                                downloadedSize += bytesRead;
                                bool cancel = OnProgress(Convert.ToInt32(downloadedSize * 100 / size));
                                if (cancel)
                                {
                                    OnFileDownloaded(null);
                                    return null;
                                }
                            }
                        }
                    }

                    // ToArray copies the buffered bytes into an exact-length array, which both
                    // OnFileDownloaded and the caller receive.
                    result = outputStream.ToArray();
                    OnFileDownloaded(result);
                    return result;
                }
            }
            catch (Exception exc)
            {
                OnError(exc);
                return null;
            }
        }
		#endregion

		#region Delete

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns>True if the operation was executed successfully, False otherwise.</returns>
		public override bool Delete(Guid id)
		{
            if (string.IsNullOrWhiteSpace(server))
                return false;

            try
            {
                // The FTP DELE command for the GUID-named file, with the stored port set through
                // UriBuilder.
                const string method = WebRequestMethods.Ftp.DeleteFile;
                string filename = id.ToString();
                const string scheme = "ftp://";
                string path = scheme + server + "/" + filename;
                var uriBuilder = new UriBuilder(path)
                    {
                        Port = port
                    };

                var reqFtp = (FtpWebRequest)WebRequest.Create(uriBuilder.Uri);
                reqFtp.Credentials = new NetworkCredential(user, password);
                reqFtp.KeepAlive = true;
                reqFtp.Method = method;
                string result = string.Empty;
                // A failing FTP reply makes GetResponse throw a WebException, so reaching the
                // return below means the server accepted the delete.
                using (var response = (FtpWebResponse)reqFtp.GetResponse())
                {
                    long size = response.ContentLength;
                    using (var datastream = response.GetResponseStream())
                    {
                        var sr = new StreamReader(datastream);
                        result = sr.ReadToEnd();
                        sr.Close();
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                OnError(exc);
                return false;
            }
		}
		#endregion

		#region FTP Informations

		/// <summary>
		/// Checks if the connection with the server can be established.
		/// </summary>
		/// <returns>
		/// True if can be established, false otherwise.
		/// </returns>
		public override bool CheckConnection()
		{
			try
			{
                // Lists the root directory; success means a response arrived without an exception.
                string ftpfullpath = "ftp://" + server + "/";
                var uriBuilder = new UriBuilder(ftpfullpath)
                    {
                        Port = port
                    };

                var reqFtp = (FtpWebRequest)WebRequest.Create(uriBuilder.Uri);
				reqFtp.Credentials = new NetworkCredential(user, password);
				reqFtp.Method = WebRequestMethods.Ftp.ListDirectory;
				reqFtp.UseBinary = true;

                using (var response = reqFtp.GetResponse())
                {
                    if (response == null)
                        return false;

                    using (var reader = new StreamReader(response.GetResponseStream()))
                        return reader != null;
                }
            }
			catch (Exception exc)
			{
				// Only the original message is kept, prefixed with the localized
				// CheckingServerConnections text and a newline; the inner exception itself is not
				// attached.
				OnError(new ApplicationException(ResX.TALDAREN.CheckingServerConnections + ":" + Environment.NewLine + exc.Message));
			}

			return false;
		}

		/// <summary>
		/// Gets the file list.
		/// </summary>
		/// <returns>The file list.</returns>
		public override string[] GetFileList()
		{
            if (string.IsNullOrWhiteSpace(server))
                return null;

            var result = new System.Text.StringBuilder();

			try
			{
                var reqFtp = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp://" + server + "/") { Port = port }.Uri);
				reqFtp.UseBinary = true;
				reqFtp.Credentials = new NetworkCredential(user, password);
				reqFtp.Method = WebRequestMethods.Ftp.ListDirectory;

                using (var response = reqFtp.GetResponse())
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // Lines are joined with '\n', the trailing '\n' is removed and the text is
                        // split again. For example, lines "a" and "b" give "a\nb" and then ["a",
                        // "b"], and an empty listing gives an empty array.
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            result.Append(line);
                            result.Append("\n");
                            line = reader.ReadLine();
                        }

                        if (result.Length != 0)
                            result.Remove(result.ToString().LastIndexOf('\n'), 1);
                    }
                }

                return result.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
			}
			catch (Exception ex)
			{
				OnError(ex);
				return null;
			}
		}
		/// <summary>
		/// Sends an FTP SIZE request and returns the reported length. It returns 0 for a blank
		/// server or any error, which is also passed to OnError, and both Download overloads treat
		/// 0 as nothing to fetch.
		/// </summary>
		private long GetFileSize(string filename)
		{
            if (string.IsNullOrWhiteSpace(server))
                return 0;

            long fileSize = 0;

			try
			{
                var reqFTP = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp://" + server + "/" + filename) { Port = port }.Uri);
				reqFTP.Method = WebRequestMethods.Ftp.GetFileSize;
				reqFTP.UseBinary = true;
				reqFTP.Credentials = new NetworkCredential(user, password);

                using (var response = reqFTP.GetResponse())
                {
                    // The length comes from the response's ContentLength; the stream is only
                    // opened and disposed.
                    using (Stream stream = response.GetResponseStream())
                        fileSize = response.ContentLength;
                }
			}
			catch (Exception exc)
			{
				OnError(exc);
			}

			return fileSize;
		}

		#endregion

		#region Rename-MKDir methods

		/// <summary>
		/// Rename a file
		/// </summary>
		/// <param name="currentFilename">File to be renamed</param>
		/// <param name="newFilename">New name</param>
		public bool Rename(string currentFilename, string newFilename)
		{
			if (string.IsNullOrWhiteSpace(server))
				return false;

			try
			{
                // newFilename is passed to RenameTo unchanged, and success requires the 250
                // FileActionOK status.
                var reqFTP = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp://" + server + "/" + currentFilename) { Port = port }.Uri);
				reqFTP.Method = WebRequestMethods.Ftp.Rename;
				reqFTP.RenameTo = newFilename;
				reqFTP.UseBinary = true;
				reqFTP.Credentials = new NetworkCredential(user, password);

				using (var response = (FtpWebResponse)reqFTP.GetResponse())
					return response.StatusCode == FtpStatusCode.FileActionOK;
			}
			catch (Exception exc)
			{
				OnError(exc);
				return false;
			}
		}
		
		/// <summary>
		/// Make Directory.
		/// </summary>
		/// <param name="dirName">Name of the directory.</param>
		public bool MakeDir(string dirName)
		{
			if (string.IsNullOrWhiteSpace(server))
				return false;

			try
			{
				var reqFTP = (FtpWebRequest)WebRequest.Create(new UriBuilder("ftp://" + server + "/" + dirName) { Port = port }.Uri);
				reqFTP.Method = WebRequestMethods.Ftp.MakeDirectory;
				reqFTP.UseBinary = true;
				reqFTP.Credentials = new NetworkCredential(user, password);

				// Success requires the 257 PathnameCreated status; error replies arrive as
				// exceptions and go to OnError.
				using (var response = (FtpWebResponse)reqFTP.GetResponse())
					return response.StatusCode == FtpStatusCode.PathnameCreated;
			}
			catch (Exception exc)
			{
				OnError(exc);
				return false;
			}
		}
		#endregion

		#region Copy

		/// <summary>
		/// Copies the specified file.
		/// </summary>
		/// <param name="id">The id of the file to copy.</param>
		/// <returns>The id of the copied file, or Guid.Empty if it cannot be copied.</returns>
		public override Guid Copy(Guid id)
		{
			// OnFileCopying fires first. If the download yields null, the method returns
			// Guid.Empty without OnFileCopied.
			OnFileCopying();
			var file = Download(id);
			if (file == null)
				return Guid.Empty;

			// The temporary handler forwards the id from OnFileUploaded to OnFileCopied. The copy
			// event therefore carries the new GUID, or Guid.Empty after a cancelled upload, while
			// an upload error raises only OnError.
			EventHandler<ItemEventArgs<Guid>> copied = (sender, e) => OnFileCopied(e.Item);
			FileUploaded += copied;
			var copy = Upload(file);
			// Unsubscribing right after the upload keeps later plain uploads from raising copy
			// events.
			FileUploaded -= copied;
			return copy;
		}
		#endregion

		#region File Server Type

		/// <summary>
		/// Gets the type of the file server.
		/// </summary>
		/// <value>
		/// The type of the file server.
		/// </value>
		public override FileServerType FileServerType
		{
			get
			{
				return FileServerType.FTP;
			}
		}
		#endregion

		/// <summary>
		/// Builds a binary STOR request for the given URI with the stored port and credentials.
		/// length becomes ContentLength, so callers pass the exact byte count they will write;
		/// KeepAlive keeps the control connection open afterwards.
		/// </summary>
		private FtpWebRequest GetUploadRequest(string uri, long length)
		{
            const string method = WebRequestMethods.Ftp.UploadFile;
			var uriBuilder = new UriBuilder(uri)
                {
                    Port = port
                };

            var request = (FtpWebRequest)WebRequest.Create(uriBuilder.Uri);
			request.Credentials = new NetworkCredential(user, password);
			request.KeepAlive = true;
			request.Method = method;
			request.UseBinary = true;
            request.ContentLength = length;

			return request;
		}

		/// <summary>
		/// Builds a binary RETR request with the stored port and credentials; unlike the upload
		/// request, it leaves KeepAlive at its default.
		/// </summary>
		private FtpWebRequest GetDownloadRequest(string uri)
		{
            const string method = WebRequestMethods.Ftp.DownloadFile;
			var uriBuilder = new UriBuilder(uri)
			{
				Port = port
			};

			var request = (FtpWebRequest)WebRequest.Create(uriBuilder.Uri);
			request.Method = method;
			request.UseBinary = true;
			request.Credentials = new NetworkCredential(user, password);

			return request;
		}

		/// <summary>
		/// Set once in the constructor. Every request turns user and password into a
		/// NetworkCredential and applies port through UriBuilder, which overrides any port written
		/// into server.
		/// </summary>
		private readonly string server;
		private readonly int port;
		private readonly string user;
		private readonly string password;
	}
	#endregion
}
