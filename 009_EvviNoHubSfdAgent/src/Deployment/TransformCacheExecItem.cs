/*
 * Transforms an existing content cache for a deployment. It looks up the content manifest id,
 * creates or reuses the cache for the deployment user, and runs the transformation only on a
 * reused cache. It then stores the new cache size in the state store. Each exit sets a
 * state-prefixed description in ExStatus and seals its timestamp.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    using EvviNo.Hub.SfdAgent.Interop.Windows;
    using EvviNo.Hub.SfdAgent.Schemas;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using EvviNo.Hub.SfdAgent.Common;
    using EvviNo.Hub.SfdAgent.Configuration;
    using EvviNo.Hub.SfdAgent.Deployment.Cache;

    public class TransformCacheExecItem : ExecutionItem
    {
        public TransformCacheExecItem(IExecutionPlan executionPlan, ExecutionRecord executionRecord)
            : base(executionPlan, executionRecord)
        {
        }

        public ICacheUtility DeploymentCacheUtility { get; set; }

        public IDeploymentObjectCache DeploymentObjectCache { get; set; }

        public IStateStore StateStore { get; set; }

        /// <summary>
        /// Returns (error code, 0, success). Every path reports ErrorCodes.Ok, so callers learn of
        /// failure only through the third element.
        /// </summary>
        public override async Task<(uint, uint, bool)> ExecuteAsync(CancellationToken cancellationToken)
        {
            DeploymentState state = this.ExecutionRecord.GetState();
            this.ExStatus.ReasonCode = EvviNo.Hub.HubApi.Apps.ExReasonCode.TransformCache;

            // A missing deployment manifest, a missing content manifest and an empty id all land
            // here. Each is treated as success with nothing to transform.
            if (!this.GetContentManifestId(out Guid cmId))
            {
                this.ExecutionLogger?.Log(0, "Warning: No content manifest associated with deployment manifest.");
                this.ExStatus.Description = $"<{state}> No content manifest associated with deployment manifest";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, true);
            }

            if (!this.GetDeploymentUser(out var deploymentUserSid))
            {
                this.ExStatus.Description = $"<{state}> Failed to get deployment user";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            if (!this.DeploymentCacheUtility.CreateCache(cmId, deploymentUserSid, out bool isNewCache))
            {
                this.ExStatus.Description = $"<{state}> Failed to cerate cache";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            // A cache created just now has no prior content to transform, so the step succeeds
            // without running the transformation.
            if (isNewCache)
            {
                this.ExStatus.Description = $"<{state}> No need to transform cache";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, true);
            }

            this.ExecutionLogger?.Log(0, "Running cache transformation action");
            if (!await this.DeploymentCacheUtility.TransformCacheAsync(cmId).SuppressContextFlow())
            {
                this.ExecutionLogger?.Log(0, "Cache transformation failed.");
                this.ExStatus.Description = $"<{state}> Failed to transform cache";
                this.ExStatus.SealTimestamp();
                return (ErrorCodes.Ok, 0, false);
            }

            this.ExecutionLogger?.Log(0, "Cache transformation complete.");

            // A negative size is treated as unknown, so the record update is skipped and the step
            // still succeeds.
            long cacheSize = await this.DeploymentCacheUtility.GetCacheSizeAsync(cmId).SuppressContextFlow();
            if (cacheSize >= 0)
            {
                if (!this.StateStore.OpenRecord("ContentManifests", cmId.AsString(), false, out IStateRecord stateRecord))
                {
                    this.ExStatus.Description = $"<{state}> Failed to open record for cmdId {cmId}";
                    this.ExStatus.SealTimestamp();
                    return (ErrorCodes.Ok, 0, false);
                }

                // The using block releases the record right after the size is stored.
                using (stateRecord)
                {
                    stateRecord.SetValue("CacheSize", cacheSize);
                }
            }

            this.ExStatus.Description = $"<{state}> TransformCache({cmId}) succeeded";
            this.ExStatus.SealTimestamp();
            return (ErrorCodes.Ok, 0, true);
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Returns false with Guid.Empty when the deployment manifest cannot be found. Otherwise it
        /// succeeds only if the manifest yields a non-empty content manifest id.
        /// </summary>
        private bool GetContentManifestId(out Guid cmId)
        {
            // Get the content manifest id from the deployment manifest object cache.
            if (!this.DeploymentObjectCache.GetDeploymentManifest(this.ExecutionRecord.ManifestId, out DeploymentManifest deploymentManifest))
            {
                cmId = Guid.Empty;
                return false;
            }

            // Because of short-circuiting, IsEmpty is checked only after a content manifest id was
            // produced, and an empty id counts as none.
            return deploymentManifest.GetContentManifestId(out cmId) && !cmId.IsEmpty();
        }
    }
}
