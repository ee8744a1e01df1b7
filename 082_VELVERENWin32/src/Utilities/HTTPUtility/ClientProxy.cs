/*
 * Wraps either an HttpWebRequest or an HttpClient with its HttpContent behind one header API, so
 * callers can read and add headers without knowing which client they hold. Reads and adds first
 * check the client type: an HttpWebRequest keeps every header in its one collection, while for
 * HttpClient the key is matched case-insensitively against the content-header list and sent to
 * Content.Headers or to DefaultRequestHeaders. The private AddHeader overloads choose between
 * validated and unvalidated adds, and the extension class turns a lookup in either collection into
 * a single string.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.HTTPUtility
{
    public class ClientProxy
    {
        private readonly ILogger<ClientProxy> logger;
        /// <summary>
        /// HttpClient keeps these names on HttpContent, not on request headers, and adding one of
        /// them to DefaultRequestHeaders with validation throws, so both lookup and add send these
        /// to Content.
        /// </summary>
        private static readonly string[] ContentHeaders =
        {
            "Content-Type",
            "Allow",
            "Content-Encoding",
            "Content-Language",
            "Content-Length",
            "Content-Location",
            "Content-MD5",
            "Content-Range",
            "Expires",
            "Last-Modified"
        };

        public ClientProxy(HttpWebRequest client, ILogger<ClientProxy> logger)
        {
            Client = client;
            this.logger = logger;
        }

        /// <summary>
        /// This constructor leaves logger null, which is why GetHeaderValue logs through a
        /// null-conditional call.
        /// </summary>
        public ClientProxy(HttpClient client, HttpContent content)
        {
            Client = client;
            Content = content;
        }

        public object Client { get; set; }

        public HttpContent Content { get; set; }

        /// <summary>
        /// Any exception, such as a null Content when a content header is asked for, is logged and
        /// turned into null, while a missing HttpClient header gives an empty string from the
        /// extension instead.
        /// </summary>
        public string GetHeaderValue(string key)
        {
            try
            {
                if (Client is HttpWebRequest)
                    return ((HttpWebRequest)Client).Headers.GetValue(key);

                if (ContentHeaders.FirstOrDefault(x => string.Equals(x, key, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    return Content.Headers.GetValue(key);
                }

                return ((HttpClient)Client).DefaultRequestHeaders.GetValue(key);
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, "Failed to featch Header value: {key}", key);
                return null;
            }
        }

        /// <summary>
        /// Unlike GetHeaderValue, exceptions thrown by the underlying Add calls are not caught
        /// here.
        /// </summary>
        public void AddHeader(string key, string value, bool validated = true)
        {
            if (Client is HttpWebRequest)
            {
                AddHeader(((HttpWebRequest)Client).Headers, key, value, validated);
                return;
            }

            if (ContentHeaders.FirstOrDefault(x => string.Equals(x, key, StringComparison.OrdinalIgnoreCase)) != null)
            {
                AddHeader(Content.Headers, key, value, validated);
                return;
            }

            AddHeader(((HttpClient)Client).DefaultRequestHeaders, key, value, validated);
        }

        private void AddHeader(WebHeaderCollection headers, string key, string value, bool validated = true)
        {
            if (validated)
            {
                headers.Add(key, value);
                return;
            }

            // Calls WebHeaderCollection's non-public AddWithoutValidate through reflection, so the
            // header is stored without the checks that Add applies.
            headers.GetType().GetMethod("AddWithoutValidate",
               System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
               .Invoke(headers, new object[] { key, value });
        }

        private void AddHeader(HttpHeaders headers, string key, string value, bool validated = true)
        {
            if (validated)
            {
                headers.Add(key, value);
                return;
            }

            headers.TryAddWithoutValidation(key, value);
        }
    }

    public static class HttpHeadersExtensions
    {
        public static string GetValue(this HttpHeaders headers, string key)
        {
            var returnValue = new System.Text.StringBuilder();
            if (headers.TryGetValues(key, out System.Collections.Generic.IEnumerable<string> values))
            {
                foreach (string value in values)
                {
                    // Multiple values are joined with "; ", so the values "a" and "b" give "a; b",
                    // and no values gives "".
                    returnValue.Append(returnValue.Length == 0 ? value : "; " + value);
                }
            }

            return returnValue.ToString();
        }

        public static string GetValue(this WebHeaderCollection headers, string key)
        {
            // The indexer returns null when the key is absent.
            return headers[key];
        }
    }
}
