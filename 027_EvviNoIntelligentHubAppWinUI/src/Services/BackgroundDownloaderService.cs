/*
 * Downloads a file over HTTP into the app's local data folder and reports the outcome only as a
 * bool. A named client from the injected factory sends a GET request. On a success status, the
 * whole response body is read into one buffer and written to a file that is created or
 * overwritten. A non-success status, or any exception (which is logged), returns false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using System.IO;
using System.IO.IsolatedStorage;
using Windows.Storage;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class BackgroundDownloaderService : IBackgroundDownloaderService
    {
        private IHttpClientFactory HttpClientFactory { get; }
        private ILogger<BackgroundDownloaderService> Logger { get; }
        public BackgroundDownloaderService(IHttpClientFactory httpClientfactory, ILogger<BackgroundDownloaderService> logger)
        {
            Validator.ValidateObject(httpClientfactory, nameof(httpClientfactory));
            Validator.ValidateObject(logger, nameof(logger));
            HttpClientFactory = httpClientfactory;
            Logger = logger;
        }

        ///<inheritdoc/>
        public async Task<bool> DownloadFileAsync(Uri source, string destinationFileName)
        {
            try
            {
                // Any configuration registered with the factory under the name "HttpClient"
                // applies to this client.
                HttpClient httpClient = HttpClientFactory.CreateClient("HttpClient");
                httpClient.DefaultRequestHeaders.Add("Accept", "*/*");
                HttpResponseMessage response = await httpClient.GetAsync(source); 
                if (response.IsSuccessStatusCode)
                {
                    // The file name is resolved relative to the app's local folder, and
                    // FileMode.Create replaces an existing file of that name.
                    string filePath = Path.Combine(ApplicationData.Current.LocalFolder.Path, destinationFileName);
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(filePath, FileMode.Create))
                    {
                        using (Stream stream = await response.Content.ReadAsStreamAsync())
                        {
                            byte[] buffer = new byte[stream.Length];
                            stream.Read(buffer, 0, (int)stream.Length);
                            fileStream.Write(buffer, 0, (int)stream.Length);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(DownloadFileAsync));
            }
            // Reached on a non-success status or after a logged exception, so callers cannot tell
            // the two apart.
            return false;
        }
    }
}
