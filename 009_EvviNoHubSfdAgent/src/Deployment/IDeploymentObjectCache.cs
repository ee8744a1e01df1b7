using System;

using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Provides access to the content manifests and deployment manifests stored in the local Hub content store.
    /// </summary>
    public interface IDeploymentObjectCache
    {
        /// <summary>
        /// Read a local deployment manifest.
        /// </summary>
        /// <param name="manifestId">The ID of the deployment manifest sought.</param>
        /// <param name="deploymentManifest">Additional info for DM.</param>
        /// <returns>True if the deployment manifest was found.</returns>
        bool GetDeploymentManifest(Guid manifestId, out DeploymentManifest deploymentManifest);

        /// <summary>
        /// Read a local content manifest.
        /// </summary>
        /// <param name="manifestId">The ID of the content manifest sought.</param>
        /// <param name="contentManifest">The self defined object referencing a content manifest.</param>
        /// <returns>True if the content manifest was found.</returns>
        bool GetContentManifest(Guid manifestId, out ContentManifest contentManifest);

        /// <summary>
        /// Get the content manifest Id insofar as is tracked by this cache instance.
        /// </summary>
        /// <param name="deploymentManifestId">Id of the deployment manifest.</param>
        /// <param name="cmId">The content manifest Id.</param>
        /// <returns>True if the Id was found.</returns>
        bool GetContentManifestId(Guid deploymentManifestId, out Guid cmId);

        /// <summary>
        /// Remove all read objects from cache.
        /// </summary>
        void ClearCache();

        /// <summary>
        /// Write a deployment manifest file to file system.
        /// </summary>
        /// <param name="targetedUserSid">SID of the user for whom package work is being done (usually the intended user).</param>
        /// <param name="isDeviceContext">Is deployment for device context.</param>
        /// <param name="record">The staging area information for the package.</param>
        /// <param name="deploymentManifestXml">XML contents of the deployment manifest file.</param>
        /// <returns>True if successful.</returns>
        bool WriteDeploymentManifest(string targetedUserSid, bool isDeviceContext, IStateRecord record, string deploymentManifestXml);

        /// <summary>
        /// Queries if a deployment manifest in the store is a patch.
        /// </summary>
        /// <param name="deploymentManifestId">Id of the deployment manifest.</param>
        /// <returns>True if th DM is a patch.</returns>
        bool IsPatch(Guid deploymentManifestId);
    }
}
