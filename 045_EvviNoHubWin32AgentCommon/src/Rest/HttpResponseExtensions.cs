/*
 * Helpers that read an HttpResponseMessage: the body as JSON, one header value, an error object
 * built from status and body, and the server's Date header. Each reads the response as it stands
 * and none of them disposes it.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Error;
using System.Linq;
using System.Globalization;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    public static class HttpResponseExtensions
    {
        public static async Task<T> ReadAsJsonAsync<T>(this HttpResponseMessage response)
        {
            var contentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var serializer = new JsonSerializer();
            // An empty body gives default(T), such as null for a class or 0 for int, rather than
            // passing "" to the deserializer.
            return !string.IsNullOrEmpty(contentString) ? serializer.Deserialize<T>(contentString) : default(T);
        }

        public static string GetResponseHeader(this HttpResponseMessage response, string key)
        {
            var headerExist = response.Headers.TryGetValues(key, out var headerValues);
            // Only the first value of a multi-valued header is returned, and a missing header
            // gives null. Content headers such as Content-Type live on response.Content.Headers,
            // so asking for them here also gives null.
            return headerExist ? headerValues.First() : null;
        }

        public static async Task<HubErrorResponse> GetFriendlyError(this HttpResponseMessage response, string location = "")
        {
            var contentString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The status goes in as its number, e.g. 404, with the raw body as detail and the same
            // server error code whatever the status.
            return HubErrorResponse.Create((int)response.StatusCode, ErrorCode.ERR_Server_Error.ToString(), location, contentString, "");
        }

        public static DateTime GetServerDateTime(this HttpResponseMessage responseMessage)
        {
            var responseDateIsPresent = responseMessage.Headers.TryGetValues("Date", out var values);
            if (responseDateIsPresent && !string.IsNullOrWhiteSpace(values.First()))
            {
                // Accepts RFC 1123 text such as "Sun, 06 Nov 1994 08:49:37 GMT" ("r"), plus the
                // round-trip, sortable and universal patterns, parsed with the invariant culture.
                var supportedFormatters = new[] { "r", "o", "s", "u" };
                var isValidFormat = DateTime.TryParseExact(
                                            values.First(),
                                            supportedFormatters,
                                            CultureInfo.InvariantCulture,
                                            DateTimeStyles.None,
                                            out var formattedDateTime);

                if (isValidFormat)
                {
                    return formattedDateTime;
                }
            }

            // A missing, blank or unparsable header ends here, and callers get DateTime.MinValue
            // as the sign that no server time is known.
            Log.Logger.LogError("Server Response does not contain a valid Date");
            return DateTime.MinValue;
        }
    }
}
