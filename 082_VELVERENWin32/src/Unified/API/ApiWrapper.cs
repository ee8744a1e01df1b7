/*
 * Passes signed GET and POST calls through to a command-execution helper. String bodies are
 * encoded as UTF-8 bytes before they are passed on. Unsigned text downloads use a new HttpClient
 * for each call.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper;

namespace VELVEREN.Win32.Unified.API
{
    public class ApiWrapper : IApiWrapper
    {
        public const string ContentTypeJson = "application/json";
        private readonly ICommandExecutionHelper commandExecutionHelper;
        public ApiWrapper(ICommandExecutionHelper commandExecutionHelper)
        {
            this.commandExecutionHelper = commandExecutionHelper;
        }

        public Task<string> HmacGetAsync(string getUrl, string udid, string hmac, string bundleId, string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true, bool popNotificationForForbiddenResponse = false) 
            => commandExecutionHelper.HmacGetAsync(getUrl, udid, hmac, bundleId, lanvaRenAuthToken,
                canAddRequestBodyToSignature, popNotificationForForbiddenResponse);

        /// <summary>
        /// The string body is converted to UTF-8 bytes before the helper receives it. The same
        /// happens in the sensor post below.
        /// </summary>
        public Task<string> HmacPostAsync(string postUrl, string udid, string content, string hmac, string bundleId,
            string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true,
            bool popNotificationForForbiddenResponse = false)
            => commandExecutionHelper.HmacPostAsync(postUrl, udid, Encoding.UTF8.GetBytes(content), hmac, bundleId,
                lanvaRenAuthToken, canAddRequestBodyToSignature, popNotificationForForbiddenResponse);

        /// <summary>
        /// The server date and time are passed on to the helper unchanged, next to the encoded
        /// body.
        /// </summary>
        public Task<DeviceSensorResponseWrapper> DeviceSensorPostAsync(string postUrl, string udid, string content,
            string hmac, string bundleId, DateTime serverDateTime, string lanvaRenAuthToken = "",
            bool canAddRequestBodyToSignature = true)
            => commandExecutionHelper.DeviceSensorPostAsync(postUrl, udid, Encoding.UTF8.GetBytes(content), hmac,
                bundleId, serverDateTime, lanvaRenAuthToken, canAddRequestBodyToSignature);

        /// <summary>
        /// This byte-array overload has no notification option and always passes false for
        /// popNotificationForForbiddenResponse.
        /// </summary>
        public Task<string> HmacPostAsync(string postUrl, string udid, byte[] content, string hmac, string bundleId,
            string lanvaRenAuthToken = "", bool canAddRequestBodyToSignature = true) =>
            commandExecutionHelper.HmacPostAsync(postUrl, udid, content, hmac, bundleId, lanvaRenAuthToken,
                canAddRequestBodyToSignature, false);

        /// <summary>
        /// This is a plain unsigned GET with no HMAC headers. GetStringAsync throws
        /// HttpRequestException on a non-success status, and the client is disposed after each
        /// call.
        /// </summary>
        public async Task<string> GetDataAsync(string url)
        {
            using (var client = new HttpClient())
            {
                return await client.GetStringAsync(url).ConfigureAwait(false);
            }
        }
    }
}
