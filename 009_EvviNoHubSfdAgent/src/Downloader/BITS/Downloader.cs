/*
 * Fetches the contents of one content manifest through a BITS job and reports an HRESULT together
 * with retry timing. DownloadAsync opens the manifest's state record by its id and asks the cache
 * utility which contents still differ. If no difference list is available, it falls back to the
 * whole manifest. It then gets a job from bitsJobUtils, syncs it with those contents, attaches the
 * callback, logger and manifest, and awaits completion. The result decides whether the stored job
 * reference is cleared, kept for a later call, or cleared after cancelling.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Downloader.BITS
{
    public class Downloader : IDownloader
    {
        private const uint S_OK = 0;
        private const uint S_FALSE = 1;
        private const uint E_FAIL = 0x80004005;
        private const uint E_PENDING = 0x8000000A;
        /// <summary>
        /// Record value for the BITS job. It is deleted once the job succeeds or is cancelled, and
        /// kept while the job is unfinished.
        /// </summary>
        private const string BitsJobkey = "BITSJob";

        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();
        private readonly ICacheUtility deploymentCacheUtility;
        private readonly IStateStore stateStore;
        private readonly IBitsJobUtils bitsJobUtils;

        public Downloader(ICacheUtility deploymentCacheUtility, IStateStore stateStore, ISfdFlags sfdFlags, IBitsJobUtils bitsJobUtils)
        {
            this.deploymentCacheUtility = deploymentCacheUtility;
            this.stateStore = stateStore;
            this.bitsJobUtils = bitsJobUtils;

            // The ShortDownloadRetry flag shrinks retries from 3 attempts every 300 seconds to 1
            // attempt after 5 seconds.
            if (sfdFlags.HasFlag("ShortDownloadRetry"))
            {
                DefaultRetryCount = 1;
                DefaultRetryIntervalSeconds = 5;
            }
        }

        public bool IsActive => true;

        public int DefaultRetryIntervalSeconds { get; private set; } = 300;
        public int DefaultRetryCount { get; private set; } = 3;
        public bool AreAllContentsDownloaded { get; set; }

        /// <summary>
        /// Returns (HRESULT, retry info). Failures found before the retry info is computed return 0
        /// as the second item. S_FALSE from the job becomes E_PENDING, so the caller can tell an
        /// unfinished download from a success.
        /// </summary>
        public async Task<(UInt32, UInt32)> DownloadAsync(ContentManifest contentManifest, SfdAgent.Deployment.IServiceProvider services,
            CancellationToken cancellationToken, ContentManifestContentTypes contentTypes = ContentManifestContentTypes.All)
        {
            ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.DownloadBits;
            if (contentManifest == null || services == null)
            {
                Logger.TraceSource.Error("contentManifest or services cannot be null.");
                ExStatus.Description = "Bits identified null content manifest or services";
                return (E_FAIL, 0);
            }

            if (!services.GetService(out IDeploymentLogger logger))
            {
                Logger.TraceSource.Error("GetService<ILogger> failed.");
                ExStatus.Description = "Bits failed to get deployment logger";
                return (E_FAIL, 0);
            }

            Logger.TraceSource.Information($"Set default retry interval to {DefaultRetryIntervalSeconds} secs and {DefaultRetryCount} attempts");
            // The settings are narrowed to ushort and byte before GetRetryInfo combines them into
            // one uint. The defaults of 300 and 3 fit both types.
            uint retryStatusInfo = RetryStatus.GetRetryInfo((ushort)DefaultRetryIntervalSeconds, (byte)DefaultRetryCount);

            IDownloadProgress progressCallback;
            var progress = services.GetService(out progressCallback);
            // A missing progress service is only logged. The download goes on, and
            // progressCallback is still handed to the job.
            if (!progress)
            {
                Logger.TraceSource.Error("GetService<IDownloadProgress> failed.");
            }

            Guid cmId = default;
            if (!GuidExtensions.FromString(contentManifest.Identity?.Id, out cmId))
            {
                logger.Log(0, $"Unable to get CMID");
                ExStatus.Description = "Bits failed to get CMID";
                return (E_FAIL, retryStatusInfo);
            }

            if (!stateStore.OpenRecord("ContentManifests", cmId.AsString(false), false, out var cmRecord))
            {
                logger.Log(0, $"Unable to open CMID {cmId} record");
                ExStatus.Description = $"Bits failed to open record for CMID {cmId}";
                return (E_FAIL, retryStatusInfo);
            }

            using (cmRecord)
            {
                // A true result with a null or empty unmatched list means the cache already
                // matches, so nothing is downloaded and S_OK is returned.
                if (deploymentCacheUtility.GetDeltaCache(cmId, contentTypes, out var unmatched))
                {
                    if (unmatched == null || !unmatched.Any())
                    {
                        logger.Log(0, $"Cache is consistent.  Download not needed.");
                        ExStatus.Description = "Bits cache consistent, download not needed";
                        return (S_OK, retryStatusInfo);
                    }
                }

                // Reached when the delta check failed or left unmatched null, in which case the
                // full manifest contents are downloaded. If the check returned false but still
                // filled unmatched, that list is used as is.
                if (unmatched == null)
                {
                    if (contentManifest.Contents == null)
                    {
                        Logger.TraceSource.Error("ContentManifest has no contents!");
                        ExStatus.Description = "Bits ContentManifest has no contents!";
                        return (E_FAIL, retryStatusInfo);
                    }

                    unmatched = contentManifest.Contents;
                }

                if (!bitsJobUtils.GetBitsJob(cmId, cmRecord, logger, out var bitsJob))
                {
                    Logger.TraceSource.Error($"GetBitsJob({cmId}) failed.");
                    ExStatus.Description = $"Bits failed to get job for cmdId {cmId}";
                    return (E_FAIL, retryStatusInfo);
                }
                
                if (!bitsJobUtils.SyncJobWithContent(cmId, unmatched, bitsJob, logger))
                {
                    Logger.TraceSource.Error($" failed {cmId}");
                    ExStatus.Description = $"Bits failed to sync job for cmdId {cmId}";
                    return (E_FAIL, retryStatusInfo);
                }
                
                bitsJob.SetProgressCallback(progressCallback);
                bitsJob.SetLogger(logger);
                bitsJob.SetContentManifest(contentManifest);

                var hr = await bitsJob.WaitForCompletionAsync(cancellationToken).SuppressContextFlow();
                // The job's description replaces any earlier ExStatus text, whatever the result.
                ExStatus.Description = bitsJob.ExStatus.Description;
                if (hr == S_OK)
                {
                    // A failure to save statistics is only logged and does not change the S_OK
                    // result.
                    if (!bitsJobUtils.SaveBranchCacheStatisticsForJob(bitsJob, cmId, cmRecord, logger))
                    {
                        Logger.TraceSource.Error("Failed to save BranchCache statistics.");
                    }

                    cmRecord.DeleteValue(Downloader.BitsJobkey);
                }
                else if (hr == S_FALSE)
                {
                    // S_FALSE means the job is still running, so the BITSJob value stays in the
                    // record.
                    return (E_PENDING, retryStatusInfo);
                }
                else
                {
                    // Any other code cancels the job and clears its record value, and that code is
                    // returned unchanged.
                    bitsJob.Cancel();
                    cmRecord.DeleteValue(Downloader.BitsJobkey);
                }

                return (hr, retryStatusInfo);
            }
        }

    }
}
