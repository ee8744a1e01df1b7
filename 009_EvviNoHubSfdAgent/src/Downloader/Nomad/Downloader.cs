/*
 * Downloads the files listed in a content manifest through a Nomad client and reports the result
 * as a (status code, retry info) pair. The public DownloadAsync checks its inputs and resolves the
 * manifest id. It then asks the cache utility for only the contents not yet cached, and falls back
 * to every manifest content. It opens the manifest's state record and hands off to the private
 * DownloadAsync, which connects the client, queues one job per content, waits for them all, and
 * cancels the queued jobs on failure. Each failing step writes its reason into the shared
 * ExStatus.Description before returning.
 */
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

namespace EvviNo.Hub.SfdAgent.Downloader.Nomad
{
    public class Downloader : IDownloader
    {
        /// <summary>
        /// First item of the returned tuple; zero means success and the other constant covers every
        /// failure.
        /// </summary>
        private const uint SuccessCode = 0u;
        private const uint GeneralFailureCode = 0x80004005u;

        private readonly ICacheUtility cacheUtility = null;
        private readonly IStateStore stateStore = null;
        private readonly INomadClient nomadClient = null;
        /// <summary>
        /// Shared, mutable status: ReasonCode is set on each public DownloadAsync call and
        /// Description is overwritten by whichever step last sets it, so it reflects the most
        /// recent outcome.
        /// </summary>
        public ExExecStatus ExStatus { get; set; } = new ExExecStatus();

        /// <summary>
        /// Defaults are 300 seconds between retries and 3 attempts; the ShortDownloadRetry flag
        /// lowers them to 5 seconds and 1 attempt.
        /// </summary>
        public Downloader(ICacheUtility deploymentCacheUtility, IStateStore stateStore, ISfdFlags sfdFlags, INomadClient nomadClient)
        {
            DefaultRetryIntervalSeconds = 300;
            DefaultRetryCount = 3;
            this.cacheUtility = deploymentCacheUtility;
            this.stateStore = stateStore;
            this.nomadClient = nomadClient;

            if (sfdFlags.HasFlag("ShortDownloadRetry"))
            {
                DefaultRetryIntervalSeconds = 5;
                DefaultRetryCount = 1;
            }
        }

        public int DefaultRetryIntervalSeconds { get; private set; }

        public int DefaultRetryCount { get; private set; }

        /// <summary>
        /// Reports inactive rather than throwing when no client was supplied.
        /// </summary>
        public bool IsActive => nomadClient?.IsActive() ?? false;

        public bool AreAllContentsDownloaded { get; set; }

        /// <summary>
        /// The second tuple item is retry info from RetryStatus; the two earliest failures return 0
        /// there because it has not been computed yet.
        /// </summary>
        public async Task<(uint, uint)> DownloadAsync(ContentManifest contentManifest, Deployment.IServiceProvider services, CancellationToken cancellationToken, ContentManifestContentTypes contentTypes = ContentManifestContentTypes.All)
        {
            ExStatus.ReasonCode = ExReasonCode.Download;

            if (contentManifest == null || services == null)
            {
                Logger.TraceSource.Error("contentManifest or services cannot be null.");
                ExStatus.Description = "Nomad identified null content manifest or services";
                return (GeneralFailureCode, 0);
            }

            if (!services.GetService(out IDeploymentLogger logger))
            {
                Logger.TraceSource.Error("GetService<ILogger> failed.");
                ExStatus.Description = "Nomad failed to get deployment logger";
                return (GeneralFailureCode, 0);
            }

            Logger.TraceSource.Information($"Set default retry interval to {DefaultRetryIntervalSeconds} secs and {DefaultRetryCount} attempts");
            // Interval and count are narrowed to ushort and byte; the defaults (300/3 or 5/1) fit
            // both.
            var retryStatus = RetryStatus.GetRetryInfo((ushort)DefaultRetryIntervalSeconds, (byte)DefaultRetryCount);

            // A missing progress callback is only traced; the download continues with whatever the
            // out parameter holds.
            if (!services.GetService(out IDownloadProgress progressCallback))
            {
                Logger.TraceSource.Error("GetService<IDownloadProgress> failed.");
            }

            // The null-conditional keeps a manifest without Identity from throwing; the id must
            // convert to a Guid or nothing is downloaded.
            if (!(contentManifest.Identity?.Id).FromString(out Guid cmGuid))
            {
                logger.Log(0, "Unable to get CMID");
                ExStatus.Description = "Nomad failed to get CMID";
                return (GeneralFailureCode, retryStatus);
            }

            // On success an empty or null delta set means the cache already holds everything. If
            // the call fails but still leaves a non-null set, that set is downloaded anyway.
            if (cacheUtility.GetDeltaCache(cmGuid, contentTypes, out IEnumerable<ContentManifestContent> contentsToDownload))
            {
                if (contentsToDownload == null || !contentsToDownload.Any())
                {
                    logger.Log(0, "Cache is consistent.  Download not needed.");
                    ExStatus.Description = "Nomad cache consistent, download not needed";
                    return (SuccessCode, retryStatus);
                }
            }

            // With no delta set, the full content list is downloaded.
            if (contentsToDownload == null)
            {
                if (contentManifest.Contents == null)
                {
                    Logger.TraceSource.Error("ContentManifest has no contents!");
                    ExStatus.Description = "Nomad ContentManifest has no contents!";
                    return (GeneralFailureCode, retryStatus);
                }

                contentsToDownload = contentManifest.Contents;
            }

            // Opens the manifest's entry in the ContentManifests store, keyed by the Guid string;
            // the record is passed to every queue and wait call.
            if (!stateStore.OpenRecord("ContentManifests", cmGuid.AsString(false), false, out var cmRecord))
            {
                logger.Log(0, $"Unable to open CMID {cmGuid} record");
                ExStatus.Description = $"Nomad failed to open record for CMID {cmGuid}";
                return (GeneralFailureCode, retryStatus);
            }

            if (await DownloadAsync(cmGuid, cmRecord, contentsToDownload, logger, progressCallback, cancellationToken).SuppressContextFlow())
            {
                logger.Log(0, "Download completed successfully.");
                return (SuccessCode, retryStatus);
            }

            logger.Log(0, "Download failed");
            return (GeneralFailureCode, retryStatus);
        }

        /// <summary>
        /// Runs the whole sequence on the thread pool and turns any exception into false, so
        /// callers only see success or failure.
        /// </summary>
        private async Task<bool> DownloadAsync(Guid cmId, IStateRecord cmRecord, IEnumerable<ContentManifestContent> contents, IDeploymentLogger logger, IDownloadProgress progressCallback, CancellationToken cancellationToken)
        {
            return await Task.Run(async () =>
            {
                try
                {
                    if (!cacheUtility.GetCache(cmId, out var cacheRoot))
                    {
                        Logger.TraceSource.Error($"GetCache {cmId} - Failed!");
                        ExStatus.Description = $"Nomad failed to get cache for cmId {cmId}";
                        return false;
                    }

                    // Connect comes before the inner try, so Disconnect in the finally runs only
                    // after a successful connect.
                    if (!nomadClient.Connect())
                    {
                        Logger.TraceSource.Error($"NomadClient Connect failed. CmId: {cmId}");
                        ExStatus.Description = $"Nomad client connect failed for cmId {cmId}";
                        return false;
                    }

                    // Filled by QueueJobs in queue order and later used both to wait on and to
                    // cancel exactly the jobs that were attempted.
                    var p2pSources = new List<(string P2PSourceId, List<string> CdnUrls)>();

                    try
                    {
                        if (!QueueJobs(cmRecord, cacheRoot, contents, p2pSources, logger))
                        {
                            // An entry is added before its QueueJob call, so the job whose
                            // queueing failed is cancelled along with the earlier ones.
                            CancelJobs(cmId, logger, p2pSources.Select(s => s.P2PSourceId));
                            return false;
                        }

                        // Each job is waited on with its CDN URLs joined into one comma-separated
                        // string.
                        if (!await nomadClient.WaitForCompletionAsync(cmId, p2pSources.Select(s => (s.P2PSourceId, string.Join(",", s.CdnUrls))), progressCallback, cmRecord, cancellationToken).SuppressContextFlow())
                        {
                            logger.Log(0, "NomadClient download failed.");
                            ExStatus.Description = "Nomad download failed";
                            CancelJobs(cmId, logger, p2pSources.Select(s => s.P2PSourceId));
                            return false;
                        }

                        logger.Log(0, "NomadClient download completed.");
                        ExStatus.Description = "Nomad download completed";
                        return true;
                    }
                    finally
                    {
                        nomadClient.Disconnect();
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceSource.Error(ex);
                    return false;
                }
            }).SuppressContextFlow();
        }

        /// <summary>
        /// Queues one job per content and stops at the first failure, returning false. p2pSources
        /// keeps what was added up to that point so the caller can cancel it.
        /// </summary>
        private bool QueueJobs(IStateRecord cmRecord, string cacheRoot, IEnumerable<ContentManifestContent> contents, List<(string P2PSourceId, List<string> CdnUrls)> p2pSources, IDeploymentLogger logger)
        {
            try
            {
                // Start tick; tsDelta below is whole seconds since the start and prefixes each log
                // line.
                var ts = Environment.TickCount;
                foreach (var content in contents)
                {
                    var fileName = content.LocalName;
                    var tsDelta = (Environment.TickCount - ts) / 1000;
                    var sha256 = content.SHA256;

                    // The SHA256 must be valid base64 and FileSize a valid long; the base64 string
                    // itself, not the decoded bytes, is passed to the client.
                    if (!ByteConverter.FromBase64(sha256, out byte[] digest) || !long.TryParse(content.FileSize, out long fileSize))
                    {
                        logger.Log(0, $"[{tsDelta}] Content SHA256 or file size parsing failed.");
                        ExStatus.Description = "Nomad failed to parse content SHA256 or file size";
                        return false;
                    }

                    if (!GetCDNUrls(content.Source, tsDelta, logger, out var p2pSourceId, out var cdnUrls))
                    {
                        // If more than one P2P ContentId, fail!
                        logger.Log(0, $"%[{tsDelta}] Unexpected additional P2P ContentId is present. Abort!");
                        ExStatus.Description = "Nomad identified unexpected P2P ContentId";
                        return false;
                    }

                    if (string.IsNullOrEmpty(p2pSourceId))
                    {
                        // If no ContentId, use SHA256 as unique ID.
                        // Not expecting P2P transfer and Nomad will download from CDNs.
                        logger.Log(0, $"[{tsDelta}] P2P ContentId is not found. Using file digest for package unique id.");
                        p2pSourceId = sha256;
                    }

                    // Recorded before queueing, so a failed QueueJob still leaves its id here for
                    // cancellation.
                    p2pSources.Add((p2pSourceId, cdnUrls));
                    logger.Log(0, $"[{tsDelta}] Download starts. ContentId={p2pSourceId}. FileName={fileName}");

                    if (!nomadClient.QueueJob(p2pSourceId, fileName, sha256, fileSize, cacheRoot, cdnUrls, cmRecord))
                    {
                        logger.Log(0, $"[{tsDelta}] NomadClient QueueJob failed. ContentId={p2pSourceId}.");
                        ExStatus.Description = $"Nomad failed to queue job, ContentId={p2pSourceId}";
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                ExStatus.Description = $"Nomad raised exception {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Splits a content's sources into one optional P2P id and a list of download URLs. It
        /// returns false only when a second P2P source appears, and FTP URLs are skipped. A null
        /// source array throws, which QueueJobs catches.
        /// </summary>
        private bool GetCDNUrls(ContentManifestContentSource[] sources, int tickDelta, IDeploymentLogger logger, out string p2pSourceId, out List<string> cdnUrls)
        {
            p2pSourceId = null;
            cdnUrls = new List<string>();
            var p2pSourceFound = false;

            foreach (var source in sources)
            {
                var type = source.Type;
                var url = source.Value;

                // An explicit P2P source sets the id even if an earlier AW URL had already derived
                // one. After it is seen, later AW URLs no longer change the id.
                if (DownloadSourceTypes.P2P.NameEquals(type))
                {
                    if (p2pSourceFound)
                    {
                        // More than one P2P ContentId is unexpected.
                        return false;
                    }
                    p2pSourceFound = true;
                    p2pSourceId = url;
                }
                else if (ContentManifestUtils.IsFtpUrl(url))
                {
                    continue; // Not supporting FTP yet.
                }
                else
                {
                    logger.Log(0, $"[{tickDelta}] Add URL: {UrlSanitizer.GetDomainName(url)}");
                    cdnUrls.Add(url);

                    if (!p2pSourceFound && DownloadSourceTypes.AW.NameEquals(type))
                    {
                        // Hack to resolve p2pSourceId from CDN URL.
                        var pos = url.IndexOf("/publicblob/", StringComparison.OrdinalIgnoreCase);
                        // Requires the marker after the first character; a match at index 0 or no
                        // match derives nothing.
                        if (pos > 0)
                        {
                            pos += "/publicblob/".Length;
                            var lastPos = url.IndexOf("/", pos);
                            if (lastPos < 0)
                            {
                                lastPos = url.Length;
                            }
                            p2pSourceId = url.Substring(pos, lastPos - pos);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tries to cancel every id and logs each outcome; a failed cancel does not stop the rest,
        /// and a null logger is tolerated.
        /// </summary>
        private void CancelJobs(Guid cmId, IDeploymentLogger logger, IEnumerable<string> p2pSourceIds)
        {
            foreach (var p2pSourceId in p2pSourceIds)
            {
                if (!nomadClient.CancelJob(p2pSourceId))
                {
                    logger?.Log(0, $"Nomad download cancelling has encountered an error. CMId:{cmId}, P2P Source Id:{p2pSourceId}.");
                }
                else
                {
                    logger?.Log(0, $"Nomad download cancelled. CMId:{cmId}.");
                }
            }
        }
    }
}
