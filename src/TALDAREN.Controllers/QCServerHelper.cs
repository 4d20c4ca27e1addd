/*
 * Reads QC trades, phases and items from a REST server behind a bearer-token login. Each fetch
 * first calls TryLogin. TryLogin reuses a valid token, or it raises RequestPassword for
 * credentials and posts a password grant to the Token endpoint. GetRequest then builds a client on
 * the api path and attaches the token. The client and token fields are shared across calls and
 * replaced as logins and requests happen. When a login fails or is cancelled, the fetch returns
 * null and the failure goes to Error. A non-OK data response throws ApplicationException instead.
 */
using TALDAREN.Controllers.DTO;
using TALDAREN.Controllers.Helpers;
using BELVOVEX.Tools.General;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;

namespace TALDAREN.Controllers
{
    public class QCServerHelper
    {
        /// <summary>
        /// Set by TryLogin to a client on the server root, then replaced by GetRequest with one on
        /// the api path before each data call.
        /// </summary>
        private RestClient client;


        /// <summary>
        /// Null until a login succeeds; cleared when the token endpoint answers with a failure.
        /// </summary>
        private BearerToken token;

        private const string TokenUrl = "Token";

        public QCServerHelper()
        {
            Server = "https://qc.server.example/";
        }

        public string Server { get; set; }

        public bool HasValidToken => token?.IsValid ?? false;

        /// <summary>
        /// Handlers supply Item as a (user name, password) pair, or set Cancel to abort the login.
        /// </summary>
        public event EventHandler<CancellableRequestItemEventArgs<Tuple<string, string>>> RequestPassword;
        public event EventHandler<MessageEventArgs> Error;

        /// <summary>
        /// Returns null when login fails or is cancelled. Otherwise any non-OK answer throws, and
        /// the list is sorted with the DTO's default comparison.
        /// </summary>
        public List<QCTradeDTO> GetTrades()
        {
            if (!TryLogin())
                return null;

            var req = GetRequest("QCTrades");
            var response = client.Execute<List<QCTradeDTO>>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var data = response.Data;
                data?.Sort();
                return data;
            }
            else
            {
                // Status 0 means no HTTP response arrived, so RestSharp's transport error message
                // is used instead of a status description.
                if(response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }

        public QCTradeDTO GetTrade(Guid id)
        {
            if (!TryLogin())
                return null;
            var req = GetRequest("QCTrades/{id}");
            req.AddUrlSegment("id", id.ToString());
            var response = client.Execute<QCTradeDTO>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            else
            {
                if (response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }

        public List<QCPhaseDTO> GetPhases()
        {
            if (!TryLogin())
                return null;

            var req = GetRequest("QCPhases");
            var response = client.Execute<List<QCPhaseDTO>>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var data = response.Data;
                data?.Sort();
                return data;
            }
            else
            {
                if (response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }

        public QCPhaseDTO GetPhase(Guid id)
        {
            if (!TryLogin())
                return null;
            var req = GetRequest("QCPhases/{id}");
            req.AddUrlSegment("id", id.ToString());
            var response = client.Execute<QCPhaseDTO>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            else
            {
                if (response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }



        public List<QCItemDTO> GetQCItems(Guid? tradeID, Guid? phaseID)
        {
            if (!TryLogin())
                return null;
            var req = GetRequest("QCItems/GetItems");
            // Both filters are always added; an absent ID is added with a null value.
            req.AddQueryParameter("tradeID", tradeID.HasValue ? tradeID.Value.ToString() : null);
            req.AddQueryParameter("phaseID", phaseID.HasValue ? phaseID.Value.ToString() : null);
            var response = client.Execute<List<QCItemDTO>>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var data = response.Data;
                data?.Sort();
                return data;
            }
            else
            {
                if (response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }

        public QCItemDTO GetQCItem(Guid id)
        {
            if (!TryLogin())
                return null;
            var req = GetRequest("QCItems/{id}");
            req.AddUrlSegment("id", id.ToString());
            var response = client.Execute<QCItemDTO>(req);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return response.Data;
            }
            else
            {
                if (response.StatusCode != 0)
                    throw new ApplicationException(response.StatusDescription);
                else
                    throw new ApplicationException(response.ErrorMessage);
            }
        }





        /// <summary>
        /// Credentials go to the Token endpoint on the server root as form fields, not under the
        /// api path used for data.
        /// </summary>
        private bool TryLogin()
        {
            if (token != null && token.IsValid)
                return true;
            CancellableRequestItemEventArgs<Tuple<string,string>> e = new CancellableRequestItemEventArgs<Tuple<string, string>>();
            RequestPassword?.Invoke(this, e);
            // A cancelled request leaves the token and client as they were and raises no Error.
            if (e.Cancel)
                return false;

            client = CreateClient(Server);

            var request = new RestRequest(TokenUrl, Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddParameter("userName", e.Item.Item1);
            request.AddParameter("password", e.Item.Item2);
            request.AddParameter("grant_type", "password");
            IRestResponse response;
            try
            {
                response = client.Execute(request);
                // Success needs a completed transfer and HTTP 200, and the parsed token must also
                // be valid. A token that has already expired returns false without raising Error.
                if (response.ResponseStatus == ResponseStatus.Completed && response.StatusCode == HttpStatusCode.OK)
                {
                    token = JsonConvert.DeserializeObject<BearerToken>(response.Content);
                    return token.IsValid;
                }
                else
                {
                    token = null;

                    string message = null;
                    if (!string.IsNullOrWhiteSpace(response.Content))
                    {
                        // Shape for reading an error body. A 400 "Bad Request" with
                        // error_description "invalid credentials" yields "Bad Request: invalid
                        // credentials".
                        var answer = new
                        { 
                            error = string.Empty,
                            error_description = string.Empty,
                        };
                        var errorContent = JsonConvert.DeserializeAnonymousType(response.Content, answer);
                        message = response.StatusDescription + ": " + errorContent.error_description;
                    }
                    else
                    {
                        // With an empty body, the transport message is used, or "Unknown Error."
                        // when there is none.
                        message = string.IsNullOrWhiteSpace(response.ErrorMessage) ? "Unknown Error." : response.ErrorMessage;
                    }
                    Error?.Invoke(this, new MessageEventArgs(message));
                    return false;
                }
            }
            catch (Exception lError)
            {
                Error?.Invoke(this, new MessageEventArgs(lError.Message));
                return false;
            }
        }

        /// <summary>
        /// Builds a fresh client on Server + "api/" on each call and reads token.AccessToken, so it
        /// must run after a successful TryLogin.
        /// </summary>
        private RestRequest GetRequest(string resource)
        {
            client = CreateClient(Server, "api");
            var req = new RestRequest(resource, Method.GET);
            req.RequestFormat = DataFormat.Json;
            req.JsonSerializer = JsonNetSerializer.Instance;
            req.AddHeader("Authorization", "Bearer " + token.AccessToken);
            return req;
        }

        /// <summary>
        /// Joins the parts by plain concatenation, so Server needs a trailing slash: Server + "api"
        /// gives Server + "api/". Json.NET is registered as the deserializer for each listed JSON
        /// content type.
        /// </summary>
        private RestClient CreateClient(string server, string baseUrl = null)
        {
            string serverUrl = server;
            if (!string.IsNullOrEmpty(baseUrl))
                serverUrl += baseUrl + "/";
            var client = new RestClient(serverUrl);
            foreach (var contentType in new string[] { "application/json", "text/json", "text/x-json", "text/javascript", "*+json" })
                client.AddHandler(contentType, () => JsonNetSerializer.Instance);
            return client;
        }

    }
}
