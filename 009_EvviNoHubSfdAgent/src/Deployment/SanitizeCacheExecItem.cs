/*
 * Prepares the content cache for a deployment. It resolves the deployment manifest to its content
 * manifest id and creates or reuses the cache for the deployment user. A reused cache is then
 * sanitized, and the resulting cache size is recorded in the state store. Every exit fills
 * ExStatus with a state-prefixed description and a sealed timestamp. The dependency properties
 * must be set before ExecuteAsync runs.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using EvviNo.Hub.SfdAgent.Interop.Windows;
    using EvviNo.Hub.SfdAgent.Schemas;
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Principal;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Configuration;
    using EvviNo.Hub.SfdAgent.Deployment.Cache;

    public class SanitizeCacheExecItem : ExecutionItem
    {
        public SanitizeCacheExecItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
            : base(executionPlan, executionRecord)
        {
        }

        public ICacheUtility DeploymentCacheUtility { get; set; }

        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public IStateStore StateStore { get; set; }

        /// <summary>
        /// The tuple is (error code, 0, success). Only a missing deployment manifest yields
        /// ErrorCodes.Fail; later failures return Ok with success false, and a manifest without
        /// content counts as success.
        /// </summary>
        public override async Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken)
        {
            DeploymentState state = this.ExecutionRecord.GetState();
            this.ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.SanitizeCache;

            DeploymentManifest deploymentManifest;
            if (!this.DeploymentObjectCache.GetDeploymentManifest(this.ExecutionRecord.ManifestId, out deploymentManifest))
            {
                this.ExStatus.Description = $"<{state}> Failed to get deployment manifest";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Fail, 0, false);
            }

            Guid cmId;
            // With no content manifest there is nothing to cache, so this is reported as success
            // rather than failure.
            if (!deploymentManifest.GetContentManifestId(out cmId))
            {
                this.ExecutionLogger?.Log(0, "Warning: No content manifest associated with deployment manifest.");
                this.ExStatus.Description = $"<{state}> No content manifest associated with deployment manifest";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, true);
            }

            SecurityIdentifier deploymentUserSid;
            if (!this.GetDeploymentUser(out deploymentUserSid))
            {
                this.ExStatus.Description = $"<{state}> Failed to get deployment user sid";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            // isNewCache tells whether the cache was just created, which decides below whether
            // sanitizing is needed.
            if (!this.DeploymentCacheUtility.CreateCache(cmId, deploymentUserSid, out bool isNewCache))
            {
                this.ExStatus.Description = $"<{state}> Failed to create cache for cmId {cmId}";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            // Sanitizing runs only on a reused cache. Short-circuit evaluation skips the await
            // entirely when isNewCache is true, so a fresh cache goes straight to the size step.
            if (!isNewCache && !await this.DeploymentCacheUtility.SanitizeCacheAsync(cmId, true).SuppressContextFlow())
            {
                this.ExStatus.Description = $"<{state}> Failed to sanitize cache for cmId {cmId}";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            long cacheSize = await this.DeploymentCacheUtility.GetCacheSizeAsync(cmId).SuppressContextFlow();
            // A negative size is taken as unknown. The record is left untouched and the step still
            // succeeds.
            if (cacheSize >= 0)
            {
                IStateRecord stateRecord;
                if (!this.StateStore.OpenRecord("ContentManifests", cmId.AsString(), false, true, out stateRecord))
                {
                    this.ExStatus.Description = $"<{state}> Failed to open record for cmdId {cmId}";
                    this.ExStatus.SealTimestamp();
                    return (ErrorCodes.Ok, 0, false);
                }

                // The using block disposes the record right after the size is written, even if
                // SetValue throws.
                using (stateRecord)
                {
                    stateRecord.SetValue("CacheSize", cacheSize);
                }
            }

            this.ExStatus.Description = $"<{state}> SanitizeCache({cmId}) succeeded";
            this.ExStatus.SealTimestamp();
            return (ErrorCodes.Ok, 0, true);
        }

        public override void Cancel()
        {
        }
    }
}
