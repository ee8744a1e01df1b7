using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Rest;

namespace VELVEREN.Win32.Unified.Rest
{
    /// <summary>
    /// REST client whose requests to the management server are signed (HMAC); it can retry a request
    /// rejected for a clock difference with the server's time, and follow a server upgrade.
    /// </summary>
    public interface IUemSecureRestClient : IRestClient, IDisposable
    {
        /// <summary>
        /// Retry a rejected request once with the server's date and time.
        /// </summary>
        bool RetryWithServerDateTime { get; set; }

        /// <summary>
        /// Handle the server announcing a new version.
        /// </summary>
        bool HandleServerVersionUpgrade { get; set; }

        /// <summary>
        /// The status that triggers the retry with the server's date and time.
        /// </summary>
        HttpStatusCode RetryWithDateTimeOnStatus { get; set; }

        /// <summary>
        /// Download the response body to the file; true with the status when the whole file was written.
        /// </summary>
        Task<(bool success, HttpStatusCode statusCode)> GetFileAsync(string filePath, string requestUri, Func<HttpResponseMessage, Task> errorHandler = null, Dictionary<string, string> headers = null, AuthenticationLevel authenticationLevel = AuthenticationLevel.Internal);
    }
}
