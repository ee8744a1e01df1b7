using EvviNo.Hub.SfdAgent.Deployment;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Downloader
{
    public interface IDownloader
    {
        bool IsActive { get; }
        int DefaultRetryIntervalSeconds { get; }
        int DefaultRetryCount { get; }
        ExExecStatus ExStatus { get; set; }

        /// <summary>
        /// Download status flag [True if the manifest has all of its contents(or can be determined from current status of cm tracking) completely downloaded] 
        /// </summary>
        bool AreAllContentsDownloaded { get; set; }

        Task<(uint Result, uint RetryControl)> DownloadAsync(ContentManifest contentManifest, IServiceProvider services, CancellationToken cancellationToken, ContentManifestContentTypes contentTypes = ContentManifestContentTypes.All);
    }
}
