/*
 * Downloads a file over a request client that sends every call through an HMAC interceptor, and
 * exposes three of that interceptor's retry and upgrade switches as its own properties. The
 * constructor registers the interceptor with the base client, so the GetAsync call inside
 * GetFileAsync is handled by it. GetFileAsync first deletes the target path, then writes the
 * response body to a temporary file beside it. It moves that file onto the target only after the
 * status, the content length and the written file all check out, and returns the HTTP status code
 * in every case.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Device.Management;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.Unified.Rest
{
    public class RestClientWithHmac : RestClient, IUemSecureRestClient
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly HmacInterceptor hmacInterceptor;
        private readonly ILogger<RestClientWithHmac> logger;

        public RestClientWithHmac(IFileSystemWrapper fileSystemWrapper, HmacInterceptor hmacInterceptor, ILogger<RestClientWithHmac> logger) : base()
        {
            // The interceptor is the only argument checked here, because the three properties
            // below read and write through it.
            Enforce.NotNull(hmacInterceptor, nameof(hmacInterceptor));
            
            this.fileSystemWrapper = fileSystemWrapper;
            this.hmacInterceptor = hmacInterceptor;
            this.logger = logger;
            // Once it is added, every request the base client sends, including downloads, passes
            // through this interceptor.
            AddInterceptor(hmacInterceptor);
        }

        /// <summary>
        /// These properties keep no state of their own, so a value set here changes the interceptor
        /// for every later request on this client.
        /// </summary>
        public bool RetryWithServerDateTime
        {
            get => hmacInterceptor.RetryWithServerDateTime;
            set => hmacInterceptor.RetryWithServerDateTime = value;
        }

        public bool HandleServerVersionUpgrade
        {
            get => hmacInterceptor.HandleServerUpgrade;
            set => hmacInterceptor.HandleServerUpgrade = value;
        }
        public HttpStatusCode RetryWithDateTimeOnStatus
        {
            get => hmacInterceptor.RetryWithDateTimeOnStatus;
            set => hmacInterceptor.RetryWithDateTimeOnStatus = value;
        }

        public async Task<(bool success, HttpStatusCode statusCode)> GetFileAsync(
            string filePath,
            string requestUri,
            System.Func<HttpResponseMessage, Task> errorHandler = null,
            System.Collections.Generic.Dictionary<string, string> headers = null,
            AuthenticationLevel authenticationLevel = AuthenticationLevel.Internal)
        {
            // Deleting first means that a download which fails at any later step never leaves an
            // older copy at filePath.
            fileSystemWrapper.DeleteFile(filePath);
            
            // The temporary name adds a random suffix to the full target path, for example
            // "agent.msi" becomes something like "agent.msi.k3x9q2ab.tmz", so it sits in the same
            // folder as the target.
            var tempFilename = filePath + "." + Path.GetRandomFileName();
            
            using (var resp = await GetAsync(requestUri, errorHandler, headers, authenticationLevel)
                .ConfigureAwait(false))
            {
                // A non-success status returns before any file is created, and passes the status
                // code on to the caller.
                if (!resp.IsSuccessStatusCode)
                {
                    logger.LogWarning("Download failed. Response code: {status}", resp.StatusCode);
                    return (false, resp.StatusCode);
                }

                logger.LogDebug("Response status: {status}. Reading stream...", resp.StatusCode);

                try
                {
                    using (var contentStream = await resp.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    {
                        // An empty body is treated as a failure even when the status is a success, and
                        // no temporary file is created.
                        if (contentStream.Length == 0)
                        {
                            logger.LogDebug("Downloaded stream content is empty. Http result: {respStatusCode}",
                                resp.StatusCode);
                            return (false, resp.StatusCode);
                        }

                        using (var fileStream = fileSystemWrapper.CreateFile(tempFilename))
                        {
                            await contentStream.CopyToAsync(fileStream).ConfigureAwait(false);

                            logger.LogDebug("Download completed, length: {length}, location: {fileName}",
                                fileStream.Length, tempFilename);

                            // The file is checked while it is still open, so Length counts the bytes
                            // that the copy has just written.
                            if (!fileSystemWrapper.IsFileExists(tempFilename) || fileStream.Length == 0)
                            {
                                logger.LogError("Download stream failure. Http result: {respStatusCode}",
                                    resp.StatusCode);

                                return (false, resp.StatusCode);
                            }
                        }
                    }
                    
                    // The file's existence is checked again after the stream is closed and before the
                    // move.
                    if (!fileSystemWrapper.IsFileExists(tempFilename))
                    {
                        logger.LogError("File not found after download");
                        return (false, resp.StatusCode);
                    }
                    logger.LogDebug("Renaming temp file to: {fileName}.", filePath);

                    // The target was deleted at the start, so the move only places a complete,
                    // non-empty file at filePath.
                    fileSystemWrapper.FileMove(tempFilename, filePath);
                    return (true, resp.StatusCode);
                }
                finally
                {
                    fileSystemWrapper.DeleteFile(tempFilename);
                }
            }
        }
    }
}
