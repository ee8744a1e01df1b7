using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public interface IBitsJob
    {
        /// <summary>
        /// The Id of the IBackgroundCopyJob.
        /// </summary>
        string JobId
        {
            get;
        }

        /// <summary>
        /// Retrieves the download execution status.
        /// </summary>
        /// <value>The execution download status.</value>
        ExExecStatus ExStatus
        {
            get;
            set;
        }

        /// <summary>
        /// sets the progress callback object
        /// </summary>
        /// <param name="progressCallback">Callback class that implements IDownloadProgress.</param>
        void SetProgressCallback(IDownloadProgress progressCallback);

        /// <summary>
        /// Sets the logger to use with this job.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        void SetLogger(IDeploymentLogger logger);

        void SetContentManifest(ContentManifest contentManifest);

        void SetContentManifestContentSource(ContentManifestContentSource contentManifestContentSource);

        /// <summary>
        /// Waits for completion of download.
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        Task<uint> WaitForCompletionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Cancel the job.
        /// </summary>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool Cancel();

        /// <summary>
        /// resume the job.
        /// </summary>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool Resume();

        /// <summary>
        /// complete the job.
        /// </summary>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool Complete();

        /// <summary>
        /// suspend the job.
        /// </summary>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool Suspend();

        /// <summary>
        /// sets the download source to AW.
        /// </summary>
        /// <param name="sourceType">To distinguish between sources through log messages.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool UpdateJobDownloadSourceTypes(string sourceType);

        /// <summary>
        /// Adds a file to the job.
        /// </summary>
        /// <param name="remoteUrl">The URL of the file that is to be transferred.</param>
        /// <param name="localName">The destination file.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool AddFile(string remoteUrl, string localName);

        /// <summary>
        /// Updates the job priority.
        /// </summary>
        /// <param name="downloadSize">The size of the file to download.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool UpdateJobPriority(long downloadSize);

        /// <summary>
        /// Gets the branch cache statistics for the job.
        /// </summary>
        /// <param name="bytesFromCache">Returns # of bytes obtained from the BranchCache.</param>
        /// <param name="bytesFromServer">Returns # of bytes from CMS server.</param>
        /// <param name="downloadedFromPeer">Returns <c>true</c> if any file in the job was downloaded from a peer; otherwise <c>false</c>.</param>
        /// <param name="filesWithInvalidStats">Returns # of files with invalid stats.</param>
        /// <returns>Returns <c>true</c> if the operation succeeded; otherwise <c>false</c>.</returns>
        bool GetBranchCacheStatisticsForJob(out long bytesFromCache, out long bytesFromServer, out bool downloadedFromPeer, out int filesWithInvalidStats);

        /// <summary>
        /// Obtains the job download source.
        /// </summary>
        /// <returns>bits source string.</returns>
        DownloadSourceTypes GetJobDownloadSourceTypes();

        /// <summary>
        /// Gets the number of files in this job.
        /// </summary>
        /// <returns>Returns the number of files in the job.</returns>
        int GetCount();

        /// <summary>
        /// Gets the enumerator for the files in this job.
        /// </summary>
        /// <returns>Returns a file enumerator.</returns>
        IEnumerator<BITSReference1_5.IBackgroundCopyFile> GetEnumerator();
    }
}
