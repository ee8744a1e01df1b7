using System;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface that defines background downloader methods
    /// </summary>
    public interface IBackgroundDownloaderService
    {
        /// <summary>
        /// Returns false instead of throwing when the download does not complete.
        /// </summary>
        Task<bool> DownloadFileAsync(Uri source, string destinationFileName);
    }
}
