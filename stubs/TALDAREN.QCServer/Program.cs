// Replaces the maker's QC catalogue server, which TALDAREN.Controllers' QCServerHelper talks to. Only the routes
// the helper calls: POST Token (form userName, password, grant_type=password) and, with the bearer token,
// GET api/QCTrades[/{id}], api/QCPhases[/{id}], api/QCItems/{id} and api/QCItems/GetItems?tradeID=&phaseID=.
// The catalogue is read at start from a JSON file {"Trades": [...], "Phases": [...], "Items": [...]} whose
// objects carry the fields of QCTradeDTO, QCPhaseDTO and QCItemDTO (ID, Name, Order, TradeID, PhaseID, Check, ...).
// Usage: TALDAREN.QCServer.exe <port> <catalogue.json> <userName> <password>   (listens on http://127.0.0.1:<port>/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TALDAREN.QCServer
{
    internal static class Program
    {
        private static JObject catalogue;
        private static string userName, password;
        private static readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();

        private static void Main(string[] args)
        {
            catalogue = JObject.Parse(File.ReadAllText(args[1]));
            userName = args[2];
            password = args[3];
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("QC catalogue server on port " + args[0] + ", catalogue " + args[1]);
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
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            if (request.HttpMethod == "POST" && path.Length == 1 && path[0].Equals("Token", StringComparison.OrdinalIgnoreCase))
            {
                Token(request, response);
                return;
            }
            if (request.HttpMethod != "GET" || path.Length < 2 || path.Length > 3 || !path[0].Equals("api", StringComparison.OrdinalIgnoreCase))
            {
                Reply(response, 404, new JObject { ["Message"] = "No such route: " + request.HttpMethod + " " + request.Url.AbsolutePath });
                return;
            }
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out var expires) || expires < DateTime.Now)
            {
                Reply(response, 401, new JObject { ["Message"] = "Authorization has been denied for this request." });
                return;
            }

            var list = path[1].ToLowerInvariant() == "qctrades" ? "Trades" : path[1].ToLowerInvariant() == "qcphases" ? "Phases" :
                path[1].ToLowerInvariant() == "qcitems" ? "Items" : null;
            var items = list == null ? null : (JArray)catalogue[list] ?? new JArray();
            if (items == null)
                Reply(response, 404, new JObject { ["Message"] = "No such route: " + request.Url.AbsolutePath });
            else if (path.Length == 2)
                Reply(response, 200, items);
            else if (list == "Items" && path[2].Equals("GetItems", StringComparison.OrdinalIgnoreCase))
                Reply(response, 200, new JArray(items.Where(x => Matches(x, "TradeID", request.QueryString["tradeID"])
                                                            && Matches(x, "PhaseID", request.QueryString["phaseID"]))));
            else
            {
                var item = items.FirstOrDefault(x => Matches(x, "ID", path[2]));
                if (item == null)
                    Reply(response, 404, new JObject { ["Message"] = "No such entry: " + path[2] });
                else
                    Reply(response, 200, item);
            }
        }

        /// <summary>An empty filter matches everything; else the field must hold the same GUID.</summary>
        private static bool Matches(JToken item, string field, string value)
        {
            if (string.IsNullOrEmpty(value))
                return true;
            return Guid.TryParse(value, out var wanted) && Guid.TryParse((string)item[field], out var id) && id == wanted;
        }

        private static void Token(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = System.Web.HttpUtility.ParseQueryString(body);
            if (form["grant_type"] != "password")
            {
                Reply(response, 400, new JObject { ["error"] = "unsupported_grant_type", ["error_description"] = "Only grant_type=password is served." });
                return;
            }
            if (form["userName"] != userName || form["password"] != password)
            {
                Reply(response, 400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "The user name or password is incorrect." });
                return;
            }
            var token = Guid.NewGuid().ToString("N");
            var issued = DateTime.Now;
            tokens[token] = issued.AddHours(1);
            Reply(response, 200, new JObject
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["expires_in"] = 3600,
                ["userName"] = userName,
                [".issued"] = issued,
                [".expires"] = tokens[token]
            });
        }

        private static void Reply(HttpListenerResponse response, int status, JToken json)
        {
            var bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
