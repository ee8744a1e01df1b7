/*
 * Checks whether the local content cache for a deployment is already complete, so that a download
 * can be skipped. ExecuteAsync looks up the deployment manifest and reads its content manifest id.
 * It then resolves the deployment user, creates or opens the cache for that id under that user,
 * and asks for the delta of the content types held in ExecutionRecord.Argument. A true result
 * comes from two cases: the manifest has no content manifest, or an existing cache has an empty
 * delta. Every exit sets a description prefixed with the CacheConsistency state and seals the
 * status timestamp.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Deployment.Cache;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Schemas;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class CacheConsistencyExecItem : ExecutionItem
    {
        public CacheConsistencyExecItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
          : base(executionPlan, executionRecord)
        {
        }

        public ICacheUtility DeploymentCacheUtility { get; set; }

        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public override async Task<(uint, uint, bool)> ExecuteAsync(
          CancellationToken cancellationToken)
        {
            // Awaiting Task.Yield hands control back to the caller before any cache work runs, so
            // the checks below run as a continuation.
            await Task.Yield();
            const DeploymentState error = DeploymentState.CacheConsistency;
            // Set before any check so that every exit path carries the Download reason code.
            ExStatus.ReasonCode = ExReasonCode.Download;
            if (!DeploymentObjectCache.GetDeploymentManifest(ExecutionRecord.ManifestId, out var m))
            {
                Logger.TraceSource.Error($"GetDeploymentManifest({ExecutionRecord.ManifestId}) failed!");
                ExStatus.Description = $"<{error}> Failed to get deployment manifest";
                ExStatus.SealTimestamp();
                // This is the only exit in this method that returns a non-zero first value.
                return (2147500037U, 0U, false);
            }
            if (!m.GetContentManifestId(out var guid))
            {
                ExecutionLogger?.Log(0, "Warning: No content manifest associated with deployment manifest.");
                ExStatus.Description = $"<{error}> No content manifest associated with deployment manifest";
                ExStatus.SealTimestamp();
                // Without a content manifest there is nothing to download, so this counts as
                // success.
                return (0U, 0U, true);
            }
            if (!GetDeploymentUser(out var sd))
            {
                Logger.TraceSource.Error($"GetDeploymentUser({ExecutionRecord.ManifestId}) failed!");
                ExStatus.Description = $"<{error}> Failed to get deployment user sid";
                ExStatus.SealTimestamp();
                return (0U, 0U, false);
            }
            // `created` is true when the cache did not exist before this call and has just been
            // made.
            if (!DeploymentCacheUtility.CreateCache(guid, sd, out var created))
            {
                Logger.TraceSource.Error($"CreateCache({guid}, {ExecutionRecord.ManifestId}) failed!");
                ExStatus.Description = $"<{error}> Failed to create cache for cmId {guid}";
                ExStatus.SealTimestamp();
                return (0U, 0U, false);
            }
            var argument = (ContentManifestContentTypes)ExecutionRecord.Argument;
            // True only for a cache that already existed, whose delta could be read and is empty.
            // Example: a freshly created cache short-circuits here without calling GetDeltaCache
            // and falls through to "not consistent". A failed GetDeltaCache also falls through.
            if (!created && DeploymentCacheUtility.GetDeltaCache(guid, argument, out var deltaCache) && !deltaCache.Any())
            {
                ExecutionLogger?.Log(0, "Cache is consistent.  Download not needed.");
                ExStatus.Description = $"<{error}> Cache consistent, download not needed";
                ExStatus.SealTimestamp();
                return (0U, 0U, true);
            }
            ExStatus.Description = $"<{error}> Cache not consistent";
            ExStatus.SealTimestamp();
            return (0U, 0U, false);
        }
    }
}
