using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IntelCcsCloud
{
    /// <summary>
    /// Stand-in for the cloud service of the Intel client library, answering on localhost:
    /// the OpenID configuration, the password sign-in (for one account) and, for a bearer of an
    /// issued token, the client library settings, the module settings and the library report.
    /// </summary>
    public sealed class IntelCcsCloudStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly HashSet<string> issuedTokens = new HashSet<string>();
        private int tokenRequests;

        public IntelCcsCloudStandIn(string clientId, string userName, string password)
        {
            ClientId = clientId;
            UserName = userName;
            Password = password;

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            BaseUrl = $"http://localhost:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        public string ClientId { get; }

        public string UserName { get; }

        /// <summary>The password the sign-in accepts; change it to make sign-in fail.</summary>
        public string Password { get; set; }

        /// <summary>Ids of the modules enabled for every device.</summary>
        public List<string> EnabledModules { get; } = new List<string>();

        public int TokenRequests => tokenRequests;

        public void Dispose() => listener.Close();

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var (status, json) = Answer(context.Request);
                var body = Encoding.UTF8.GetBytes(json ?? string.Empty);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private (int, string) Answer(HttpListenerRequest request)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            if (path == "/.well-known/openid-configuration")
            {
                return (200, $"{{\"token_endpoint\":\"{BaseUrl}connect/token\"}}");
            }

            if (path == "/connect/token" && request.HttpMethod == "POST")
            {
                Interlocked.Increment(ref tokenRequests);
                var form = ReadForm(request);
                if (Get(form, "grant_type") != "password" || Get(form, "client_id") != ClientId
                    || Get(form, "username") != UserName || Get(form, "password") != Password)
                {
                    return (400, "{\"error\":\"invalid_grant\"}");
                }

                var token = Guid.NewGuid().ToString("N");
                lock (issuedTokens)
                {
                    issuedTokens.Add(token);
                }

                return (200, $"{{\"access_token\":\"{token}\",\"expires_in\":3600,\"token_type\":\"Bearer\"}}");
            }

            var authorization = request.Headers["Authorization"] ?? string.Empty;
            bool authorized;
            lock (issuedTokens)
            {
                authorized = authorization.StartsWith("Bearer ") && issuedTokens.Contains(authorization.Substring(7));
            }

            if (!authorized)
            {
                return (401, string.Empty);
            }

            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 5 && segments[0] == "api" && segments[2] == "devices" && segments[4] == "client_library_settings")
            {
                var modules = string.Join(",", EnabledModules.Select(id => $"{{\"id\":\"{id}\",\"features\":[]}}"));
                return (200, $"{{\"modules\":[{modules}],\"settings\":{{}}}}");
            }

            if (segments.Length == 6 && segments[2] == "devices" && segments[4] == "modules" && EnabledModules.Contains(segments[5]))
            {
                return (200, $"{{\"id\":\"{segments[5]}\",\"name\":\"{segments[5]}\",\"last_update\":1,\"features\":[],\"settings\":{{}}}}");
            }

            if (segments.Length == 7 && segments[4] == "client-library-info" && request.HttpMethod == "POST")
            {
                return (200, string.Empty);
            }

            return (404, string.Empty);
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd()
                    .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split(new[] { '=' }, 2))
                    .ToDictionary(
                        pair => Uri.UnescapeDataString(pair[0].Replace('+', ' ')),
                        pair => pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : string.Empty);
            }
        }

        private static string Get(Dictionary<string, string> form, string key) =>
            form.TryGetValue(key, out var value) ? value : null;
    }
}
