using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for download service which contains the required methods and properties
    /// </summary>
    public interface IDownloadService
    {
        /// <summary> Downloads a file from the URL provided. </summary>
        /// <returns> The path to the downloaded file </returns>
        Task<string> DownloadAsync(string filename, string downloadUrl, string downloadDir, CancellationToken cancellationToken);

        /// <summary>
        /// Returns whether the file was deleted.
        /// </summary>
        Task<bool> DeleteAsync(string directory, string fileName);
    }
}
