// Replaces the maker's file server: the web service that TALDAREN.Controllers' Files/WebServiceManager
// talks to. Only the routes the manager calls; each file is kept as <folder>/<GUID>.
// Usage: TALDAREN.FileService.exe <port> <folder>   (listens on http://127.0.0.1:<port>/)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TALDAREN.FileService
{
    internal static class Program
    {
        private static string folder;

        private static void Main(string[] args)
        {
            folder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(folder);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("File service on " + listener.Prefixes.First() + ", files in " + folder);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var route = path.StartsWith("/api/Files/", StringComparison.OrdinalIgnoreCase) ? path.Substring(11) : path;
            // The id comes as ?id=GUID or as the last path segment (DownloadFile/GUID).
            var slash = route.IndexOf('/');
            var id = slash >= 0 ? route.Substring(slash + 1) : request.QueryString["id"];
            if (slash >= 0)
                route = route.Substring(0, slash);

            switch (request.HttpMethod + " " + route.ToLowerInvariant())
            {
                case "GET ":
                    Reply(response, 200, "text/plain", "TALDAREN file service");
                    return;
                case "POST uploadfile":
                {
                    var guid = Guid.NewGuid();
                    using (var file = File.Create(FilePath(guid)))
                        request.InputStream.CopyTo(file);
                    Reply(response, 200, "application/json", "\"" + guid + "\"");
                    return;
                }
                case "GET downloadfile":
                {
                    var file = FilePath(id);
                    if (file == null || !File.Exists(file))
                        break;
                    response.ContentType = "application/octet-stream";
                    var bytes = File.ReadAllBytes(file);
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    return;
                }
                case "DELETE deletefile":
                {
                    var file = FilePath(id);
                    if (file == null || !File.Exists(file))
                        break;
                    File.Delete(file);
                    Reply(response, 200, "application/json", "true");
                    return;
                }
                case "GET getfilelist":
                {
                    var names = Directory.GetFiles(folder).Select(f => "\"" + Path.GetFileName(f) + "\"");
                    Reply(response, 200, "application/json", "[" + string.Join(",", names) + "]");
                    return;
                }
                case "GET copyfile":
                {
                    var file = FilePath(id);
                    if (file == null || !File.Exists(file))
                        break;
                    var guid = Guid.NewGuid();
                    File.Copy(file, FilePath(guid));
                    Reply(response, 200, "application/json", "\"" + guid + "\"");
                    return;
                }
                default:
                    Reply(response, 404, "text/plain", "No such route: " + request.HttpMethod + " " + path);
                    return;
            }
            Reply(response, 404, "text/plain", "No such file: " + id);
        }

        /// <summary>The file of a well-formed id, else null (so no path can leave the folder).</summary>
        private static string FilePath(string id)
        {
            return Guid.TryParse(id, out var guid) ? FilePath(guid) : null;
        }

        private static string FilePath(Guid guid)
        {
            return Path.Combine(folder, guid.ToString());
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
