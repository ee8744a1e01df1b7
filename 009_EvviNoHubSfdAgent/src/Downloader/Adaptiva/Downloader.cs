/*
 * Downloads a content manifest's files into the deployment cache through the Adaptiva P2P client,
 * then reports the outcome as an error code together with retry info. The public DownloadAsync
 * checks its inputs and gets a logger and an optional progress callback from the service provider.
 * It asks the cache utility for the contents still missing and hands them to the private
 * DownloadAsync. That method starts one Adaptiva download per content and then polls every
 * content's status until all are complete or cancellation is requested. On failure, every download
 * started so far is cancelled through Cancel, and ExStatus holds the last description written for
 * the caller to read.
 */
namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    using EvviNo.Hub.SfdAgent.Interop.Windows;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Common.Security;
    using EvviNo.Hub.SfdAgent.Configuration;
    using EvviNo.Hub.SfdAgent.Converters;
    using EvviNo.Hub.SfdAgent.Deployment;
    using EvviNo.Hub.SfdAgent.Deployment.Cache;
    using EvviNo.Hub.SfdAgent.Diagnostics;
    using EvviNo.Hub.SfdAgent.Schemas;
    using EvviNo.Hub.HubApi.Apps;
    using IServiceProvider = EvviNo.Hub.SfdAgent.Deployment.IServiceProvider;

    /// <summary>
    /// Works as an IDownloader whose downloads go through the Adaptiva client; IsActive reflects
    /// whether that client is available.
    /// </summary>
    public class Downloader : IDownloader
    {
        private readonly ICacheUtility deploymentCacheUtility;
        private readonly IAdaptivaClient adaptivaClient;

        /// <summary>
        /// Shared across calls and never reset: ReasonCode is set again at the start of each
        /// download, and Description is overwritten by whichever exit path runs.
        /// </summary>
        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        public Downloader(ICacheUtility deploymentCacheUtility, IStateStore stateStore, ISfdFlags sfdFlags, IAdaptivaClient adaptivaClient)
        {
            // Defaults are a 300 second retry interval and 3 retries; they are narrowed to ushort
            // and byte when the retry info is built, so both fit.
            this.DefaultRetryIntervalSeconds = 300;
            this.DefaultRetryCount = 3;

            this.deploymentCacheUtility = deploymentCacheUtility;
            this.adaptivaClient = adaptivaClient;

            // A null flag set keeps the defaults; the ShortDownloadRetry flag shortens them to 1
            // retry after 5 seconds.
            if (sfdFlags != null && sfdFlags.HasFlag("ShortDownloadRetry"))
            {
                this.DefaultRetryCount = 1;
                this.DefaultRetryIntervalSeconds = 5;
            }
        }

        /// <summary>
        /// Indicates if this downloader is active/usable
        /// </summary>
        public bool IsActive
        {
            // A missing client reports the downloader as inactive rather than throwing.
            get => this.adaptivaClient?.IsActive() ?? false;
        }

        public int DefaultRetryIntervalSeconds { get; private set; }

        public int DefaultRetryCount { get; private set; }

        /// <summary>
        /// Indicates if all contents are downloaded (from either P2P or regular download)
        /// </summary>
        public bool AreAllContentsDownloaded { get; set; }

        /// <summary>
        /// Download content via Adaptiva P2P
        /// </summary>
        public async Task<(uint, uint)> DownloadAsync(ContentManifest contentManifest, IServiceProvider services, CancellationToken cancellationToken, ContentManifestContentTypes contentTypes = ContentManifestContentTypes.All)
        {
            // Set before any validation so that every exit, failing or not, carries the download
            // reason code.
            this.ExStatus.ReasonCode = ExReasonCode.Download;

            if ((contentManifest == null) || (services == null))
            {
                Logger.TraceSource.Error("contentManifest or services cannot be null.");

                this.ExStatus.Description = "Adaptiva identified null content manifest or services";

                // The retry info is built only further down, so the two early failures return 0 as
                // the second tuple element instead of a retry status.
                return (ErrorCodes.Fail, 0);
            }

            if (!services.GetService<IDeploymentLogger>(out IDeploymentLogger logger))
            {
                Logger.TraceSource.Error("GetService<ILogger> Failed!");

                this.ExStatus.Description = "Adaptiva failed to get deployment logger";

                return (ErrorCodes.Fail, 0);
            }

            // Every exit after this point returns this value as the second tuple element, whether
            // the call succeeded or failed.
            var retryStatus = RetryStatus.GetRetryInfo((ushort)this.DefaultRetryIntervalSeconds, (byte)this.DefaultRetryCount);

            // The progress callback is optional: if the lookup fails it is only traced,
            // progressCallback stays null, and later calls go through it with the null-conditional
            // operator.
            if (!services.GetService<IDownloadProgress>(out IDownloadProgress progressCallback))
            {
                Logger.TraceSource.Error("GetService<IDownloadProgress> Failed!");
            }

            // A missing Identity passes a null string to FromString; any false result ends the
            // call with Fail before the cache is touched.
            if (!(contentManifest.Identity?.Id).FromString(out Guid cmId))
            {
                logger.Log(0, "Unable to get CMID");

                this.ExStatus.Description = "Adaptiva failed to get CMID";

                return (ErrorCodes.Fail, retryStatus);
            }

            // When the delta lookup succeeds and yields nothing, the cache already holds
            // everything and the call returns Ok without contacting Adaptiva.
            if (this.deploymentCacheUtility.GetDeltaCache(cmId, contentTypes, out IEnumerable<ContentManifestContent> deltaContents))
            {
                if ((deltaContents == null) || !deltaContents.Any())
                {
                    logger.Log(0, "Cache is consistent.  Download not needed.");

                    this.ExStatus.Description = "Adaptiva cache consistent, download not needed";

                    return (ErrorCodes.Ok, retryStatus);
                }
            }

            // A null delta, which can only remain here after a failed lookup, falls back to
            // downloading every content in the manifest; a non-null delta from a failed lookup is
            // still used as is.
            if (deltaContents == null)
            {
                if (contentManifest.Contents == null)
                {
                    Logger.TraceSource.Error("ContentManifest has no contents!");

                    this.ExStatus.Description = "Adaptiva ContentManifest has no contents!";

                    return (ErrorCodes.Fail, retryStatus);
                }

                deltaContents = contentManifest.Contents;
            }

            // The private method's bool result is mapped to Ok or Fail, and both carry the retry
            // status.
            if (await this.DownloadAsync(cmId, deltaContents, logger, progressCallback, cancellationToken).SuppressContextFlow())
            {
                logger.Log(0, "Download completed successfully.");

                return (ErrorCodes.Ok, retryStatus);
            }
            else
            {
                logger.Log(0, "Download failed");

                return (ErrorCodes.Fail, retryStatus);
            }
        }

        private async Task<bool> DownloadAsync(Guid cmId, IEnumerable<ContentManifestContent> contents, IDeploymentLogger logger, IDownloadProgress progressCallback, CancellationToken cancellationToken)
        {
            // Execute this method on other threads.
            return await Task.Run(() =>
            {
                try
                {
                    // Keyed by P2P content id, each entry holds the last percent logged for that
                    // id and the time it was logged. The keys are both the set polled for status
                    // and the set cancelled on failure. A content id shared by several contents
                    // collapses into one key.
                    var adaptivaContentDownload = new Dictionary<string, (int percent, DateTime timeStamp)>();

                    if (!this.deploymentCacheUtility.GetCache(cmId, out var cachePath))
                    {
                        Logger.TraceSource.Error($"GetCache {cmId} - Failed!");

                        this.ExStatus.Description = $"Adaptiva failed to get cache for cmdId {cmId}";

                        return false;
                    }

                    // TickCount is in milliseconds and elapsed time is logged in whole seconds by
                    // integer division, so 65,432 ms appears as [65].
                    var cmTickCount = Environment.TickCount;

                    ulong totalFileSize = 0;

                    foreach (var content in contents)
                    {
                        var fileName = content.LocalName;
                        var elapsedInSecond = (Environment.TickCount - cmTickCount) / 1000;

                        //--- Examine content record info

                        var sha256 = content.SHA256;

                        // A content must have a SHA256 value that decodes as Base64 and a FileSize
                        // that parses as ulong. The Base64 check only gates the content, because
                        // the original string is what gets passed to ContentDownload.
                        if (!ByteConverter.FromBase64(sha256, out byte[] sha256Bytes) || !ulong.TryParse(content.FileSize, out var fileSize))
                        {
                            logger.Log(0, $"[{elapsedInSecond}] ContentRecord::GetFileInfo failed.");

                            this.ExStatus.Description = "Adaptiva failed to get file information";

                            // Cancels the downloads already started for earlier contents in this
                            // loop.
                            this.Cancel(adaptivaContentDownload.Keys, logger);

                            return false;
                        }

                        // The sum of all declared file sizes is the denominator for overall
                        // progress and the byte target for completion.
                        totalFileSize += fileSize;

                        var urlList = new List<string>();

                        string p2pContentId = null;
                        var isP2pFound = false;
                        var p2pSourceType = DownloadSourceTypesExtensions.GetName(DownloadSourceTypes.P2P);

                        // Exactly one P2P source is required per content. Other sources that are
                        // not FTP URLs are collected and passed to the client with the download,
                        // while FTP URLs are skipped.
                        foreach (var source in content.Source)
                        {
                            var sourceType = source.Type;
                            var sourceUrl = source.Value;

                            if (string.Equals(p2pSourceType, sourceType, StringComparison.OrdinalIgnoreCase))
                            {
                                if (isP2pFound)
                                {
                                    logger.Log(0, $"%[{elapsedInSecond}] Unexpected additional P2P ContentId is present. Abort!");

                                    this.ExStatus.Description = "Adaptiva identified unexpected P2P ContentId";

                                    this.Cancel(adaptivaContentDownload.Keys, logger);

                                    return false;
                                }

                                isP2pFound = true;

                                p2pContentId = sourceUrl;

                                // The id is registered before the download is started, so a
                                // failure of ContentDownload below also cancels this id.
                                adaptivaContentDownload[p2pContentId] = (0, DateTime.MinValue);
                            }
                            else if (!ContentManifestUtils.IsFtpUrl(sourceUrl))
                            {
                                logger.Log(0, $"[{elapsedInSecond}] Add URL: {UrlSanitizer.GetDomainName(sourceUrl)}");

                                urlList.Add(sourceUrl);
                            }
                        }

                        if (!isP2pFound)
                        {
                            logger.Log(0, $"[{elapsedInSecond}] P2P ContentId is not found. Abort!");

                            this.ExStatus.Description = "Adaptiva failed to identify P2P ContentId";

                            this.Cancel(adaptivaContentDownload.Keys, logger);

                            return false;
                        }

                        logger.Log(0, $"[{elapsedInSecond}] Download starts. ContentId={p2pContentId}. FileName={fileName}");

                        // Only starts the download for this content; completion is detected later
                        // by the polling loop.
                        if (!this.adaptivaClient.ContentDownload(p2pContentId, fileName, cachePath, sha256, true, urlList, out var adaptivaContentDownloadResult))
                        {
                            logger.Log(0, $"[{elapsedInSecond}] AdaptivaContentDownload failed. ContentId={p2pContentId}.");

                            this.ExStatus.Description = $"Adaptiva failed to download content for ContentId {p2pContentId}";

                            this.Cancel(adaptivaContentDownload.Keys, logger);

                            return false;
                        }

                        // The call itself can succeed while Adaptiva reports an error in the
                        // result, so this result is checked separately.
                        if (!adaptivaContentDownloadResult.ResultBoolean)
                        {
                            logger.Log(0, $"[{elapsedInSecond}] Adaptiva download has encountered a error. ContentId={p2pContentId}. error({adaptivaContentDownloadResult.ResultWholeNumber})={adaptivaContentDownloadResult.ResultText}.");

                            this.ExStatus.Description = $"Adaptiva download encountered error, ContentId={p2pContentId}, error({adaptivaContentDownloadResult.ResultWholeNumber})={adaptivaContentDownloadResult.ResultText}";

                            this.Cancel(adaptivaContentDownload.Keys, logger);

                            return false;
                        }
                    }

                    // A do-while loop polls at least once even if cancellation was already
                    // requested; each pass rebuilds the byte and completion totals from scratch.
                    do
                    {
                        var elapsedInSecond = (Environment.TickCount - cmTickCount) / 1000;

                        ulong totalBytesReceived = 0;

                        var completeContentCount = 0;

                        // The keys are snapshotted into an array because the dictionary value is
                        // rewritten during the loop, which would invalidate an enumerator over
                        // Keys.
                        var p2pDownloadInProgressIds = adaptivaContentDownload.Keys.ToArray();

                        // Get ContentDownloadStatus one by one
                        foreach (var p2pDownloadInProgressId in p2pDownloadInProgressIds)
                        {
                            if (!this.adaptivaClient.GetContentDownloadStatus(p2pDownloadInProgressId, null, out var adaptivaContentDownloadStatus))
                            {
                                logger.Log(0, $"[{elapsedInSecond}] AdaptivaGetContentDownloadStatus failed. ContentId={p2pDownloadInProgressId}.");

                                this.ExStatus.Description = $"Adaptiva failed to get content download status, ContentId={p2pDownloadInProgressId}";

                                this.Cancel(adaptivaContentDownload.Keys, logger);

                                return false;
                            }

                            if (!adaptivaContentDownloadStatus.ResultBoolean)
                            {
                                logger.Log(0, $"[{elapsedInSecond}] AdaptivaGetContentDownloadStatus failed. " +
                                    $"ContentId={p2pDownloadInProgressId}. err({adaptivaContentDownloadStatus.ResultWholeNumber})={adaptivaContentDownloadStatus.ResultText}");

                                this.ExStatus.Description = $"Adaptiva failed to get valid content download status, ContentId={p2pDownloadInProgressId}, err({adaptivaContentDownloadStatus.ResultWholeNumber})={adaptivaContentDownloadStatus.ResultText}";

                                this.Cancel(adaptivaContentDownload.Keys, logger);

                                return false;
                            }

                            // A nonzero whole number in a successful status means this content's
                            // download failed, and the message is read from the third text slot.
                            if (adaptivaContentDownloadStatus.ResultWholeNumber != 0)
                            {
                                logger.Log(0, $"[{elapsedInSecond}] Adaptiva download failed. " +
                                    $"ContentId={p2pDownloadInProgressId}. err({adaptivaContentDownloadStatus.ResultWholeNumber})={adaptivaContentDownloadStatus.GetResultTextAt(2)}");

                                this.ExStatus.Description = $"Adaptiva download failed, ContentId={p2pDownloadInProgressId},  err({adaptivaContentDownloadStatus.ResultWholeNumber})={adaptivaContentDownloadStatus.GetResultTextAt(2)}";

                                this.Cancel(adaptivaContentDownload.Keys, logger);

                                return false;
                            }

                            // A valid status carries three whole numbers, of which index 0 is this
                            // content's total bytes and index 1 its received bytes, as the
                            // progress message shows.
                            if (adaptivaContentDownloadStatus.ResultArrayOfWholeNumbers?.Length == 3)
                            {
                                // Received bytes are added only while the running sum is below
                                // totalFileSize. For example, with contents of 100 and 50 bytes
                                // both fully received, the sum goes 0 → 100 → 150. Once the sum
                                // reaches the total, later contents add 0 in that pass.
                                totalBytesReceived += (ulong)((totalBytesReceived < totalFileSize) ? adaptivaContentDownloadStatus.GetResultWholeNumbersAt(1) : 0);

                                // A content counts as complete when boolean slot 0 is true and
                                // slot 1 is false.
                                completeContentCount += adaptivaContentDownloadStatus.GetResultBooleanAt(0) && !adaptivaContentDownloadStatus.GetResultBooleanAt(1) ? 1 : 0;

                                // The percent is that of the whole job, not of this content, so
                                // received 75 of 150 total bytes gives 50.
                                var percentNow = (int)(((double)totalBytesReceived / totalFileSize) * 100);

                                // The decision compares the current percent with the percent and
                                // time last recorded for this content id, which are updated below
                                // whenever a line is logged.
                                if (DownloadProgressUtils.IsDownloadProgressReportNeeded(percentNow, adaptivaContentDownload[p2pDownloadInProgressId]))
                                {
                                    var progressMessage =
                                        $"[{elapsedInSecond}] " +
                                        $"|--- Content download progress - {percentNow}% - {adaptivaContentDownloadStatus.GetResultWholeNumbersAt(1)} of {adaptivaContentDownloadStatus.GetResultWholeNumbersAt(0)} bytes. " +
                                        $"ContentId={p2pDownloadInProgressId}. " +
                                        $"DownloadSource=" + adaptivaContentDownloadStatus.GetResultTextAt(0) + "(" + (!string.IsNullOrEmpty(adaptivaContentDownloadStatus.GetResultTextAt(1)) ? adaptivaContentDownloadStatus.GetResultTextAt(1) : "*") + ")";

                                    logger.Log(0, progressMessage);

                                    adaptivaContentDownload[p2pDownloadInProgressId] = (percentNow, DateTime.Now);
                                }
                            }
                            else
                            {
                                logger.Log(0, $"[{elapsedInSecond}] AdaptivaGetContentDownloadStatus returned unexpected result. " +
                                    $"ContentId={p2pDownloadInProgressId}");

                                this.ExStatus.Description = $"Adaptiva returned unexpected download status, ContentId={p2pDownloadInProgressId}";

                                this.Cancel(adaptivaContentDownload.Keys, logger);

                                return false;
                            }
                        }

                        logger.Log(0, $"[{elapsedInSecond}] Download progress {totalBytesReceived} of {totalFileSize} bytes");

                        // The callback receives overall bytes for this content manifest, with all
                        // polled P2P ids joined by commas as the source description.
                        progressCallback?.OnDownloadProgress(cmId, totalBytesReceived, totalFileSize, SourceType.P2P, string.Join(",", p2pDownloadInProgressIds));

                        // The job is done only when the bytes reach the declared total and every
                        // distinct P2P id reports complete. Either condition alone keeps the loop
                        // polling.
                        if (totalBytesReceived >= totalFileSize && completeContentCount == adaptivaContentDownload.Count)
                        {
                            logger.Log(0, $"[{elapsedInSecond}] Download job completed for {completeContentCount} contents.");

                            this.ExStatus.Description = $"Adaptiva download job completed for {completeContentCount} contents";

                            return true;
                        }
                    } while (!cancellationToken.IsCancellationRequested);

                    // Reached only when cancellation is requested, in which case every started
                    // download is cancelled and the call reports failure.
                    this.Cancel(adaptivaContentDownload.Keys, logger);

                    return false;
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);

                    this.ExStatus.Description = "Adaptiva raised exception " + ex.Message;

                    return false;
                }
            }).SuppressContextFlow();
        }

        /// <summary>
        /// Attempts to cancel existing download tasks that are internal to Adaptiva.
        /// </summary>
        private void Cancel(IEnumerable<string> p2pSourceIds, IDeploymentLogger logger)
        {
            // A null logger is only traced, and the per-id logging below uses the null-conditional
            // operator, so cancellation still proceeds.
            if (logger == null)
            {
                Logger.TraceSource.Error("logger is NULL");
            }

            // A null or empty id set means no download was started, so there is nothing to cancel.
            if (p2pSourceIds?.Any() != true)
            {
                Logger.TraceSource.Information("p2pSourceIds is empty");

                return;
            }

            // Cancellation requests run in parallel. Each id catches its own exception, so one
            // failing request does not stop the others or throw out of Cancel into the failure
            // path that called it.
            Parallel.ForEach(p2pSourceIds, p2pSourceId =>
            {
                try
                {
                    if (!adaptivaClient.CancelContentDownload(p2pSourceId, null, out var adaptivaContentCancelResult))
                    {
                        logger?.Log(0, "AdaptivaCancelContentDownload failed. ContentId=" + p2pSourceId + ".");
                    }

                    // The result may be null when the call fails, so only an explicit false result
                    // is logged as an error.
                    if (adaptivaContentCancelResult?.ResultBoolean == false)
                    {
                        logger?.Log(0, $"Adaptiva download cancelling has encountered an error. ContentId={p2pSourceId}. " +
                            $"error({adaptivaContentCancelResult.ResultWholeNumber})={adaptivaContentCancelResult.ResultText}.");
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error($"ContentId={p2pSourceId} - {ex}");

                    logger?.Log(0, $"Adaptiva download cancelling has encountered an error. ContentId={p2pSourceId}. error: {ex.Message}.");
                }
            });
        }
    }
}
