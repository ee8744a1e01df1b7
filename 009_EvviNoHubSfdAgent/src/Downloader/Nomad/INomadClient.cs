using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Configuration;

namespace EvviNo.Hub.SfdAgent.Downloader.Nomad
{
    /// <summary>
    /// Nomad communicates to Windows' nomaddler service.
    /// </summary>
    public interface INomadClient : IDisposable
    {
        /// <summary>
        /// Determines if the Nomad service is valid and active.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </returns>
        bool IsActive();

        /// <summary>
        /// Establishes a connection with the Windows Nomad IPC service.
        /// </summary>
        /// <returns><c>true</c> if the message was sent and response was received; otherwise <c>false</c>.</returns>
        bool Connect();

        /// <summary>
        /// Tears down the connection with the Windows Nomad IPC service.
        /// </summary>
        /// <returns><c>true</c> if the message was sent and response was received; otherwise <c>false</c>.</returns>
        bool Disconnect();

        /// <summary>
        /// Queues the job.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        /// <param name="fileName">Name of the file for hash compare.</param>
        /// <param name="sha256">The hash to compare to the file on disk. If none, use an empty string.</param>
        /// <param name="fileSize">The size of the file.</param>
        /// <param name="cacheFolder">The destination folder.</param>
        /// <param name="cdnUrls">List of CDN urls to use for fallback.</param>
        /// <param name="cmRecord">Content Manifest State Record.</param>
        bool QueueJob(string contentId, string fileName, string sha256, long fileSize, string cacheFolder, IEnumerable<string> cdnUrls, IStateRecord cmRecord);

        /// <summary>
        /// Tries to cancel the job with the given identifier.
        /// </summary>
        /// <param name="contentId">The content identifier.</param>
        bool CancelJob(string contentId);

        /// <summary>
        /// Waits for all contents to finish.
        /// </summary>
        /// <param name="contentManifestId">The Content Manifest Id.</param>
        /// <param name="contents">The list of content id and file names.</param>
        /// <param name="downloadProgressCallback">The progress callback.</param>
        /// <param name="cmRecord">Content Manifest State Record.</param>
        /// <param name="cancellationToken">Token used to indicate the operation should not continue.</param>
        Task<bool> WaitForCompletionAsync(Guid contentManifestId, IEnumerable<(string contentId, string fileName)> contents, IDownloadProgress downloadProgressCallback, IStateRecord cmRecord, CancellationToken cancellationToken);
    }
}
