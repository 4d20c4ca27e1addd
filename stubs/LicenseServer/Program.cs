// Stand-in for the maker's licence server (License/LicenseController: api/LicenseAPI/Activate,
// api/LicenseAPI/GetTrial, api/SyncAPI/Synchronize). It refuses every request with 403 Forbidden and
// a JSON body {"Message": "..."}, which the controller shows. No licence is ever made.
// Usage: LicenseServer.exe <port>   (listens on http://127.0.0.1:<port>/)
using System;
using System.Net;
using System.Text;

namespace LicenseServer
{
    internal static class Program
    {
        private const string Message = "This licence server stand-in grants no licences.";

        private static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("Licence server stand-in on port " + args[0] + ": every request is refused.");
            var body = Encoding.UTF8.GetBytes("{\"Message\":\"" + Message + "\"}");
            while (true)
            {
                var context = listener.GetContext();
                Console.WriteLine("Refused: " + context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery);
                context.Response.StatusCode = 403;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
