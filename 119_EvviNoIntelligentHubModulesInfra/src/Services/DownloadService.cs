/*
 * Downloads a file over HTTP through the named GreenBoxAuth client into the user-scoped isolated
 * store for the assembly, and deletes files from that store. DownloadAsync returns the stored
 * path, or null on a failed status, cancellation or error; DeleteAsync reports the outcome as a
 * bool.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    public class DownloadService : IDownloadService
    {
        private ILogger<DownloadService> logger { get; }

        private IHttpClientFactory HttpClientFactory { get; }

        private IWsEndpoints WsEndpoints { get; set; }

        public DownloadService(ILogger<DownloadService> logger,
                          IHttpClientFactory httpClientfactory,
                          IWsEndpoints wsEndpoints)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
            Validator.ValidateObject(httpClientfactory, nameof(httpClientfactory));
            HttpClientFactory = httpClientfactory;
            Validator.ValidateObject(wsEndpoints, nameof(wsEndpoints));
            WsEndpoints = wsEndpoints;
        }

        /// <summary>
        /// Returns null when the response status is not a success, when cancellation is seen after
        /// reading, or when any step throws. The returned path is relative to the isolated store
        /// and built from downloadDir and filename.
        /// </summary>
        public async Task<string> DownloadAsync(string filename, string downloadUrl, string downloadDir, CancellationToken cancellationToken)
        {
            string filePath = null;
            try
            {
                var client = HttpClientFactory.CreateClient("GreenBoxAuth");
                client.DefaultRequestHeaders.Add("Accept", "*/*");

                HttpResponseMessage response = await client.GetAsync(new Uri(downloadUrl), cancellationToken);

                if (response.IsSuccessStatusCode)
                {
                    // A name without an extension gets one only when the content type is a key in
                    // ContentTypeFileMapper; the extension comes from the Content-Disposition file
                    // name with quotes and backslashes trimmed. For example, report with a
                    // disposition name of report.pdf gives report.pdf, while an unmapped type
                    // leaves report unchanged.
                    if (!Path.HasExtension(filename))
                    {
                        filename = filename
                            + (response.Content?.Headers?.ContentType?.ToString() is string contentType && InfraApplicationConstants.ContentTypeFileMapper.ContainsKey(contentType) ?
                            Path.GetExtension(response.Content.Headers.ContentDisposition?.FileName)?.Trim('"', '\\') : string.Empty);
                    }
                    filePath = Path.Combine(downloadDir, filename);
                    // FileMode.Create replaces any existing file at that path in the store.
                    using var isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly();
                    using IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(filePath, FileMode.Create, isolatedStorage);
                    using Stream stream = await response.Content.ReadAsStreamAsync(cancellationToken);
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, (int)stream.Length);
                    // Cancellation is checked only after the whole body has been read; a cancelled
                    // run returns null without writing the buffer.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        fileStream.Write(buffer, 0, (int)stream.Length);
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(DownloadAsync));
                return null;
            }
            return filePath;
        }



        /// <summary>
        /// Only IsolatedStorageException is caught and reported as false; other exceptions reach
        /// the caller. The work runs synchronously and is returned as a completed task.
        /// </summary>
        public Task<bool> DeleteAsync(string directory, string fileName)
        {
            try
            {
                using var isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly();
                isolatedStorage.DeleteFile(Path.Combine(directory, fileName));
                return (Task.FromResult(true));
            }
            catch (IsolatedStorageException ex)
            {
                logger.LogError(ex, nameof(DeleteAsync));
                return Task.FromResult(false);
            }
        }
    }
}
