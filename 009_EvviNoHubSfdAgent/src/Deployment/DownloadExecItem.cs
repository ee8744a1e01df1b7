/*
 * Runs one download step of a deployment for the execution record it wraps, and reports the
 * outcome as a (Result, RetryControl, ExecSuccessful) tuple. It reads the deployment manifest and
 * then its content manifest from DeploymentObjectCache, and runs the upstream downloader. If that
 * downloader reports every content present, the step ends. Otherwise it resolves the downstream
 * downloader and, when the content manifest's URL token has expired, refreshes app details through
 * an IRefreshAppDetails service, clears the cache and reads both manifests again. Only then does
 * it download with the downstream downloader, adopt that downloader's status, and stamp the
 * download time on OperationContext when the result is zero.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Deployment.Runtime;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Downloader;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// DownloaderResolver and DeploymentObjectCache must be assigned before ExecuteAsync runs; both
    /// are used without null checks inside the try block, so a null one ends in the catch and the
    /// generic failure tuple.
    /// </summary>
    public class DownloadExecItem : ExecutionItem
    {
        public DownloadExecItem(ExecutionPlan executionPlan, ExecutionRecord executionRecord) : base(executionPlan, executionRecord)
        {
        }

        public DownloaderResolver DownloaderResolver { get; set; }

        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public override async Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken)
        {
            // The state is read once here and used as the prefix of every early-return description
            // below.
            DeploymentState deploymentState = ExecutionRecord.GetState();
            // This reason code only lasts until UpdateExecStatus runs, which replaces ExStatus
            // with the downloader's status.
            ExStatus.ReasonCode = ExReasonCode.Download;

            try
            {
                // Need to locate the deployment manifest. Create a deploymentobject first
                // Get the content manifest for the deployment manifest.
                // Validate that the content manifest is still downloadable.
                if (!DeploymentObjectCache.GetDeploymentManifest(ExecutionRecord.ManifestId, out var deploymentManifest))
                {
                    Logger.TraceSource.Error("Failed to get deployment manifest");
                    ExStatus.Description = $"<{deploymentState}> Failed to get deployment manifest";
                    ExStatus.SealTimestamp();
                    // This failure code with zero retry control marks a hard failure that asks for
                    // no retry.
                    return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
                }

                // Get Content manifest
                Guid contentManifestId = Guid.Empty;
                // A deployment manifest without a content manifest counts as success, since there
                // is nothing to download.
                if (!deploymentManifest.GetContentManifestId(out contentManifestId))
                {
                    ExecutionLogger?.Log(0, "Warning: No content manifest associated with deployment manifest.");
                    ExStatus.Description = $"<{deploymentState}> No content manifest associated with deployment manifest";
                    ExStatus.SealTimestamp();
                    return (Result: 0, RetryControl: 0, ExecSuccessful: true);
                }

                if (!DeploymentObjectCache.GetContentManifest(contentManifestId, out var contentManifest))
                {
                    ExStatus.Description = $"<{deploymentState}> Failed to get content manifest {contentManifestId}";
                    ExStatus.SealTimestamp();
                    return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
                }

                // The upstream downloader always runs first, with ExecutionRecord.Argument cast to
                // the content-type flags that select what to fetch.
                DownloaderResolver.ResolveUpstreamDownloader(ExecutionLogger, out var upstreamDownloader);

                ExecutionLogger?.Log(0, "Download started with upstream downloader...");

                await upstreamDownloader.DownloadAsync(contentManifest, this, cancellationToken, (ContentManifestContentTypes) ExecutionRecord.Argument).SuppressContextFlow();

                UpdateExecStatus(upstreamDownloader);

                // When upstream already holds everything, downstream is skipped and
                // OperationContext.DownloadedTime is left untouched.
                if (upstreamDownloader.AreAllContentsDownloaded)
                {
                    Logger.TraceSource.Information("Upstream downloader has all contents downloaded.");
                    return (Result: 0, RetryControl: 0, ExecSuccessful: true);
                }

                DownloaderResolver.ResolveDownstreamDownloader(ExecutionLogger, out var downstreamDownloader);

                if (contentManifest.UrlTokenExpired())
                {
                    // The retry control is built from the downstream downloader's default interval
                    // and count, narrowed to ushort and byte, and has flag 32 set. Only the
                    // missing-service return below carries it.
                    var retryControl = RetryStatus.GetRetryInfo((ushort)downstreamDownloader.DefaultRetryIntervalSeconds, (byte)downstreamDownloader.DefaultRetryCount);
                    retryControl |= 32u;

                    // The service is checked here so that a missing service yields the retry-later
                    // tuple. RefreshExpiredUrlAsync checks again on its own.
                    if (!GetService<IRefreshAppDetails>(out var refreshAppDetailsService))
                    {
                        Logger.TraceSource.Error("Failed to get IRefreshAppDetails service");
                        ExStatus.Description = $"<{deploymentState}> Failed to get IRefreshAppDetails service (UrlExpired)";
                        ExStatus.SealTimestamp();
                        return (Result: 0, RetryControl: retryControl, ExecSuccessful: false);
                    }

                    var refreshResult = await RefreshExpiredUrlAsync(downstreamDownloader).ConfigureAwait(false);

                    if (!refreshResult.ExecSuccessful)
                    {
                        Logger.TraceSource.Error($"Failed to refresh expired URL for app {ExecutionRecord.ManifestId}");
                        ExStatus.Description = $"<{deploymentState}> Failed to refresh app details (UrlExpired)";
                        ExStatus.SealTimestamp();
                        // The refresh's own result and retry control are passed through, so Abort
                        // stays a hard failure and Retry stays a later retry.
                        return (refreshResult.Result, refreshResult.RetryControl, false);
                    }
                    else
                    {
                        // We have the updated expired URLs. Refresh the contentManifest from the cache.
                        DeploymentObjectCache.ClearCache();

                        // This repeats the initial lookup chain. The "(UrlExpired)" suffix tells
                        // these outcomes apart from the first pass.
                        if (!DeploymentObjectCache.GetDeploymentManifest(ExecutionRecord.ManifestId, out deploymentManifest))
                        {
                            Logger.TraceSource.Error("Failed to get deployment manifest");
                            ExStatus.Description = $"<{deploymentState}> Failed to get deployment manifest (UrlExpired)";
                            ExStatus.SealTimestamp();
                            return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
                        }

                        // Get Content manifest
                        if (!deploymentManifest.GetContentManifestId(out contentManifestId))
                        {
                            ExecutionLogger?.Log(0, "Warning: No content manifest associated with deployment manifest.");
                            ExStatus.Description = $"<{deploymentState}> No content manifest associated with deployment manifest (UrlExpired)";
                            ExStatus.SealTimestamp();
                            return (Result: 0, RetryControl: 0, ExecSuccessful: true);
                        }

                        if (!DeploymentObjectCache.GetContentManifest(contentManifestId, out contentManifest))
                        {
                            ExStatus.Description = $"<{deploymentState}> Failed to get content manifest {contentManifestId} (UrlExpired)";
                            ExStatus.SealTimestamp();
                            return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
                        }

                        Logger.TraceSource.Information("Resume downloading with new Content Manifest.");
                    }
                }

                var contentTypes = (ContentManifestContentTypes) ExecutionRecord.Argument;

                // TickCount is in milliseconds; the log below divides by 1000 with integer
                // division, so 4500 ms prints as 4.
                var start = Environment.TickCount;

                ExecutionLogger?.Log(0, $"Download started for content types {contentTypes}...");

                var result = await downstreamDownloader.DownloadAsync(contentManifest, this, cancellationToken, contentTypes).SuppressContextFlow();

                UpdateExecStatus(downstreamDownloader);

                // The result is logged in hexadecimal.
                ExecutionLogger?.Log(0, $"Download request completed in {(Environment.TickCount - start) / 1000}/sec. Result = {result.Result:X}");

                // The download time is persisted only when the downloader's Result is exactly zero
                // and an OperationContext service is available.
                if (result.Result == 0 && GetService<OperationContext>(out var o))
                {
                    o.DownloadedTime = DateTime.UtcNow;
                    o.Save();
                }

                // Result is reported as 0 here. Success is decided by ErrorCodes.Succeeded on the
                // downloader's result, and the downloader's retry control is passed through
                // unchanged.
                return (Result: 0, RetryControl: result.RetryControl, ExecSuccessful: ErrorCodes.Succeeded(result.Result));
            }
            catch (Exception e)
            {
                // Any exception, cancellation included, is logged and turned into the failure code
                // with no retry.
                Logger.TraceSource.Error(e);
                return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
            }
        }

        /// <summary>
        /// The downloader's ExStatus is assigned to this item's ExStatus. The description is
        /// prefixed with the state read at this moment, not the value captured at start, and the
        /// timestamp is sealed only when a description exists.
        /// </summary>
        private void UpdateExecStatus(IDownloader downloader)
        {
            ExStatus = downloader.ExStatus;

            if (!ExStatus.Description.IsNullOrEmpty())
            {
                ExStatus.Description = $"<{ExecutionRecord.GetState()}> " + ExStatus.Description;
                ExStatus.SealTimestamp();
            }
        }

        /// <summary>
        /// Maps RefreshAppDetailsResult to a tuple: Abort gives the failure code with no retry,
        /// Retry gives zero with the retry-later control, and any other value counts as success.
        /// </summary>
        private async Task<(uint Result, uint RetryControl, bool ExecSuccessful)> RefreshExpiredUrlAsync(IDownloader downloader)
        {
            // Default retry control to try later
            var retryControl = RetryStatus.GetRetryInfo((ushort)downloader.DefaultRetryIntervalSeconds, (byte)downloader.DefaultRetryCount);
            // Flag 32 is added to the downloader's default retry info, in the same way as the
            // expired-URL branch in ExecuteAsync.
            retryControl |= 32u;

            if (!GetService<IRefreshAppDetails>(out var refreshAppDetailsService))
            {
                Logger.TraceSource.Error("Failed to get IRefreshAppDetails service");
                return (Result: 0, RetryControl: retryControl, ExecSuccessful: false);
            }

            var retryResult = await refreshAppDetailsService.RefreshAppDetailsAsync().ConfigureAwait(false);

            if (retryResult == RefreshAppDetailsResult.Abort)
            {
                return (Result: 0x80004005u, RetryControl: 0, ExecSuccessful: false);
            }

            if (retryResult == RefreshAppDetailsResult.Retry)
            {
                return (Result: 0, RetryControl: retryControl, ExecSuccessful: false);
            }

            // Refresh was successful.
            return (Result: 0, RetryControl: 0, ExecSuccessful: true);
        }
    }
}
