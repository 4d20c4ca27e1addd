using System;
using System.IO;
using System.Net;
using TALDAREN.DB;
using TALDAREN.ResX;
using BELVOVEX.Tools.General;
using RestSharp;

namespace TALDAREN.Controllers.Files
{
	#region Web Service Manager

	/// <summary>
	/// The web service manager
	/// </summary>
	internal class WebServiceManager : FileManagerBase
	{
		private const string controllerPath = "api/Files/";
		readonly string server = "localhost";
		readonly int port = 8080;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebServiceManager"/> class.
		/// </summary>
		/// <param name="uri">The server URI.</param>
		/// <param name="port">The port on which it is listenning.</param>
		public WebServiceManager(string uri, int port)
		{
			server = uri;
			if (!server.StartsWith("http://"))
				server = "http://" + server;

			this.port = port;
		}

		/// <summary>
		/// Uploads the file from the specified file name.
		/// </summary>
		/// <param name="fileName">The file name.</param>
		/// <returns>The id of the uploaded file.</returns>
		public override Guid Upload(string fileName)
		{
			OnFileUploading();
			Guid retValue = Guid.Empty;

			var uriBuilder = new UriBuilder(server)
				{
					Port = port,
					Path = controllerPath + "UploadFile"
				};

			try
			{
				string boundary = "----------" + DateTime.Now.Ticks.ToString("x");

				var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
				webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
				webRequest.Method = WebRequestMethods.Http.Post;

				using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				{
					webRequest.ContentLength = fileStream.Length;

					using (Stream requestStream = webRequest.GetRequestStream())
					{
						var buffer = new byte[Math.Min(4096, (int)fileStream.Length)];

						int bytesRead = 0;
						long read = 0;

						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							requestStream.Write(buffer, 0, bytesRead);

							read += bytesRead;
							bool cancel = OnProgress(Convert.ToInt32(read * 100 / fileStream.Length));
							if (cancel)
							{
								OnFileUploaded(Guid.Empty);
								return Guid.Empty;
							}
						}
					}
				}

				WebResponse response = webRequest.GetResponse();

				using (Stream s = response.GetResponseStream())
				{
					using (var sr = new StreamReader(s))
					{
						var returnStr = sr.ReadToEnd();
						returnStr = returnStr.Replace("\"", "");
						retValue = new Guid(returnStr);
					}
				}
			}
			catch (Exception ex)
			{
				OnError(ex);
				return Guid.Empty;
			}

			OnFileUploaded(retValue);
			return retValue;
		}

		/// <summary>
		/// Uploads the specified file data.
		/// </summary>
		/// <param name="input">The input data.</param>
		/// <returns>The GUID of the uploaded file.</returns>
		public override Guid Upload(Stream input)
		{
			OnFileUploading();
			Guid retValue = Guid.Empty;

			var uriBuilder = new UriBuilder(server)
				{
					Port = port,
					Path = controllerPath + "UploadFile"
				};

			try
			{
				string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
				var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
				webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
				webRequest.Method = WebRequestMethods.Http.Post;
				webRequest.ContentLength = input.Length;

				using (Stream requestStream = webRequest.GetRequestStream())
				{
					var buffer = new byte[Math.Min(4096, (int)input.Length)];
					int bytesRead = 0;
					long read = 0;

					while ((bytesRead = input.Read(buffer, 0, buffer.Length)) != 0)
					{
						requestStream.Write(buffer, 0, bytesRead);

						read += bytesRead;
						bool cancel = OnProgress(Convert.ToInt32(read * 100 / input.Length));
						if (cancel)
						{
							OnFileUploaded(Guid.Empty);
							return Guid.Empty;
						}
					}
				}

				WebResponse response = webRequest.GetResponse();

				using (Stream s = response.GetResponseStream())
				{
					using (var sr = new StreamReader(s))
					{
						string returnStr = sr.ReadToEnd();
						returnStr = returnStr.Replace("\"", "");
						retValue = new Guid(returnStr);
					}
				}
			}
			catch (Exception ex)
			{
				OnError(ex);
				return Guid.Empty;
			}

			OnFileUploaded(retValue);
			return retValue;
		}

        /// <summary>
        /// Uploads the specified file data.
        /// </summary>
        /// <param name="bytes">The input data.</param>
        /// <returns>The GUID of the uploaded file.</returns>
        public override Guid Upload(byte[] bytes)
		{
            OnFileUploading();
            Guid retValue = Guid.Empty;

			var uriBuilder = new UriBuilder(server)
				{
					Port = port,
					Path = controllerPath + "UploadFile"
				};

			try
			{
				string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
				var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
				webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
				webRequest.Method = WebRequestMethods.Http.Post;

				using (var fileStream = new MemoryStream(bytes))
				{
					webRequest.ContentLength = fileStream.Length;

					using (Stream requestStream = webRequest.GetRequestStream())
					{
						var buffer = new byte[Math.Min(4096, (int)fileStream.Length)];

						int bytesRead = 0;
						long read = 0;

						while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
						{
							requestStream.Write(buffer, 0, bytesRead);

							read += bytesRead;
							bool cancel = OnProgress(Convert.ToInt32(read * 100 / fileStream.Length));
							if (cancel)
							{
								OnFileUploaded(Guid.Empty);
								return Guid.Empty;
							}
						}
					}
				}

				WebResponse response = webRequest.GetResponse();

				using (Stream s = response.GetResponseStream())
				{
					using (var sr = new StreamReader(s))
					{
						var returnStr = sr.ReadToEnd();
						returnStr = returnStr.Replace("\"", "");
						retValue = new Guid(returnStr);
					}
				}
			}
			catch (Exception ex)
			{
				OnError(ex);
				return Guid.Empty;
			}

			OnFileUploaded(retValue);
			return retValue;
		}

        /// <summary>
        /// Downloads the file identified by the specified id into the specified file.
        /// </summary>
        /// <param name="id">The id of the file.</param>
        /// <param name="fileName">The file name to save the file to.</param>
        /// <returns>
        /// True if the file was downloaded, false otherwise.
        /// </returns>
		public override bool Download(Guid id, string fileName, uint? crc = null)
		{
            if (string.IsNullOrWhiteSpace(server))
                return false;

            if (File.Exists(fileName))
				File.Delete(fileName);

			OnFileDownloading();

            var uriBuilder = new UriBuilder(server)
                {
                    Port = port,
                    Query = "id=" + id,
                    Path = controllerPath + "DownloadFile"
                };

			try
			{
				using (var client = new WebClient())
				{
					client.DownloadProgressChanged += (s, e) => OnProgress(e.ProgressPercentage);

					client.DownloadFile(uriBuilder.ToString(), fileName);
					OnFileDownloaded(null);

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
        /// Downloads the file identified by the specified id as an array of bytes.
        /// </summary>
        /// <param name="id">The id of the file.</param>
        /// <returns>The file as an array of bytes.</returns>
        public override byte[] Download(Guid id, uint? crc = null)
        {
            if (string.IsNullOrWhiteSpace(server))
                return null;

            OnFileDownloading();

            var uriBuilder = new UriBuilder(server)
                {
                    Port = port,
                    Path = controllerPath + "DownloadFile" + "/"
                };

            uriBuilder.Path += id;

            try
            {
                byte[] result;
                using (var client = new WebClient())
                {
                    result = client.DownloadData(uriBuilder.ToString());
                }

                OnFileDownloaded(result);

                return result;
            }
            catch (Exception ex)
            {
                OnError(ex);
                return null;
            }
        }
		/// <summary>
		/// Deletes the specified file.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <returns>True if the operation was executed successfully, False otherwise.</returns>
		public override bool Delete(Guid id)
		{
            if (string.IsNullOrWhiteSpace(server))
                return false;

            var uriBuilder = new UriBuilder(server)
                {
                    Port = port,
                    Query = "id=" + id,
                    Path = controllerPath + "DeleteFile"
                };

			try
			{
                var webRequest = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
                webRequest.Method = "DELETE";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                using (var response = (HttpWebResponse)webRequest.GetResponse())
                    if (response.StatusCode == HttpStatusCode.OK)
                        return true;
            }
			catch (Exception ex)
			{
                OnError(ex);
                return false;
            }

            return false;
		}


		/// <summary>
		/// Checks if the connection with the server can be established.
		/// </summary>
		/// <returns>True if can be established, false otherwise.</returns>
		public override bool CheckConnection()
		{
			try
			{
				var uriBuilder = new UriBuilder(server) {Port = port};

				using (var client = new WebClient())
				using (client.OpenRead(uriBuilder.Uri))
					return true;
			}
			catch (Exception ex)
			{
				OnError(new ApplicationException(ResX.TALDAREN.CheckingServerConnections + ":" + Environment.NewLine + ex.Message));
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

            try
            {
                var uriBuilder = new UriBuilder(server) { Port = port };

                var client = new RestClient(uriBuilder.Uri.ToString());
                var request = new RestRequest(controllerPath + "GetFileList", Method.GET);
                var response = client.Execute<System.Collections.Generic.List<string>>(request);

                if (response.ResponseStatus == ResponseStatus.Completed)
                    return response.Data.ToArray();

                throw new ApplicationException("Wrong response status: " + response.ResponseStatus);
            }
            catch (Exception exc)
            {
                OnError(exc);
                return null;
            }
		}

		/// <summary>
		/// Copies the specified file.
		/// </summary>
		/// <param name="id">The id of the file to copy.</param>
		/// <returns>The id of the copied file, or Guid.Empty if it cannot be copied.</returns>
		public override Guid Copy(Guid id)
		{
            OnFileCopying();
		    Guid retValue = Guid.Empty;

            if (!string.IsNullOrWhiteSpace(server))
            {
                try
                {
                    var uriBuilder = new UriBuilder(server) {Port = port};
                    var client = new RestClient(uriBuilder.Uri.ToString());
                    var request = new RestRequest(controllerPath + "CopyFile", Method.GET);
                    request.AddParameter("id", id);
                    var response = client.Execute<Guid>(request);
                    if (response.ResponseStatus == ResponseStatus.Completed)
                        retValue = response.Data;
                    else
                        throw new ApplicationException("Wrong response status: " + response.ResponseStatus);
                }
                catch (Exception exc)
                {
                    OnError(exc);
                }
            }

		    OnFileCopied(retValue);
		    return retValue;
		}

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
				return FileServerType.WebService;
			}
		}
	}
	#endregion
}
