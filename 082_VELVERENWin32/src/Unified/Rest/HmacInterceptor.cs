using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.Unified.Rest
{
    /// <summary>
    /// Signs each request to the management server as the enrolled device, the way
    /// <see cref="AwWebClient"/> does (HMAC-SHA256 over the method, date, device id, host and path and
    /// the body's hash, keyed with the device's HMAC token). On a response it can follow the server's
    /// clock (when the server rejected a request with <see cref="RetryWithDateTimeOnStatus"/>) and
    /// hand a new server version on.
    /// </summary>
    public class HmacInterceptor : IRestInterceptor
    {
        private const string ContentTypeJson = "application/json";
        private const string ServerVersionHeader = "x-aw-version";

        private readonly IUnifiedHandler unifiedHandler;
        private readonly ILogger<HmacInterceptor> logger;
        private TimeSpan serverTimeOffset = TimeSpan.Zero;

        public HmacInterceptor(IUnifiedHandler unifiedHandler, ILogger<HmacInterceptor> logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.logger = logger;
        }

        public bool RetryWithServerDateTime { get; set; }

        public bool HandleServerUpgrade { get; set; }

        public HttpStatusCode RetryWithDateTimeOnStatus { get; set; } = HttpStatusCode.Unauthorized;

        public async Task OnRequest(HttpRequestMessage request)
        {
            var udid = await unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var hmac = await unifiedHandler.FetchHMacKeyAsync().ConfigureAwait(false);
            if (string.IsNullOrEmpty(udid) || string.IsNullOrEmpty(hmac))
            {
                logger.LogDebug("No device HMAC yet; {uri} is sent unsigned.", request.RequestUri);
                return;
            }

            var date = HmacDate(DateTime.UtcNow.Add(serverTimeOffset));
            var body = request.Content == null ? null : await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            var signature = ComputeSignature(Encoding.UTF8.GetBytes(hmac), BuildStringToSign(request, udid, date, body));

            SetHeader(request, "aw-auth-signature-version", "1");
            SetHeader(request, "aw-auth-signature-method", "HMAC-SHA256");
            SetHeader(request, "aw-auth-realm", "device");
            SetHeader(request, "aw-device-uid", udid);
            SetHeader(request, "aw-auth-group-id", unifiedHandler.GetBundleId());
            SetHeader(request, "Date", date);
            SetHeader(request, "Authorization", udid + ":" + signature);
            SetHeader(request, "Accept-Language", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        public async Task<HttpResponseMessage> OnResponse(HttpRequestMessage request, HttpResponseMessage response)
        {
            if (response == null)
            {
                return response;
            }

            if (RetryWithServerDateTime && response.StatusCode == RetryWithDateTimeOnStatus && response.Headers.Date.HasValue)
            {
                // Later requests are dated by the server's clock.
                serverTimeOffset = response.Headers.Date.Value.UtcDateTime - DateTime.UtcNow;
                logger.LogWarning("{uri} answered {status}; signing with the server's time from now on (offset {offset}).", request?.RequestUri, response.StatusCode, serverTimeOffset);
            }

            if (HandleServerUpgrade && response.Headers.TryGetValues(ServerVersionHeader, out var versions))
            {
                var serverVersion = versions.FirstOrDefault();
                var commandExecutionHelper = ServiceProviderHandle.ServiceProvider?.GetService<ICommandExecutionHelper>();
                if (!string.IsNullOrEmpty(serverVersion) && commandExecutionHelper != null)
                {
                    await commandExecutionHelper.StoreServerVersionAndHandleServerUpgradeAsync(serverVersion).ConfigureAwait(false);
                }
            }

            return response;
        }

        /// <summary>
        /// The string that is signed, laid out as <see cref="AwWebClient"/> lays it out.
        /// </summary>
        internal static string BuildStringToSign(HttpRequestMessage request, string udid, string date, byte[] body)
        {
            var builder = new StringBuilder();
            builder.Append(request.Method.Method + "\n");
            builder.Append(HeaderOrNewLine(request, "Content-Encoding"));
            builder.Append(HeaderOrNewLine(request, "Content-Language"));
            builder.Append(ContentTypeJson);
            builder.Append('\n');
            builder.Append(date + "\n");
            builder.Append(HeaderOrNewLine(request, "If-Modified-Since"));
            builder.Append(HeaderOrNewLine(request, "If-Match"));
            builder.Append(HeaderOrNewLine(request, "If-None-Match"));
            builder.Append(HeaderOrNewLine(request, "If-Unmodified-Since"));
            builder.Append(HeaderOrNewLine(request, "Range"));
            builder.Append($"aw-device-uid:{udid}\n");
            builder.Append(request.RequestUri.Host.ToLowerInvariant() + request.RequestUri.AbsolutePath.ToLowerInvariant());
            if (body?.Length > 0)
            {
                using (var sha = SHA256.Create())
                {
                    builder.Append(Convert.ToBase64String(sha.ComputeHash(body)));
                }
            }

            return builder.ToString();
        }

        internal static string ComputeSignature(byte[] key, string stringToSign)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(stringToSign)));
            }
        }

        internal static string HmacDate(DateTime dateTime) =>
            string.Format("{0}/{1}/{2} {3}:{4}:{5}", dateTime.Month, dateTime.Day, dateTime.Year, dateTime.Hour, dateTime.Minute, dateTime.Second);

        private static string HeaderOrNewLine(HttpRequestMessage request, string name)
        {
            if (request.Headers.TryGetValues(name, out var values) || (request.Content != null && request.Content.Headers.TryGetValues(name, out values)))
            {
                return string.Join(",", values);
            }

            return "\n";
        }

        private static void SetHeader(HttpRequestMessage request, string name, string value)
        {
            request.Headers.Remove(name);
            request.Headers.TryAddWithoutValidation(name, value);
        }
    }
}
