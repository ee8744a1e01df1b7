using System;

using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Loads deployment manifests and content manifests into the given user's staging area before runtime.
    /// If the noun is device (DEVICE, ALL_DEVICES, DEVICES), the user to which to stage is irrespective of targeted user.
    /// However if one of two conditions is true:
    /// 1. noun is system, and user performing the operation is system (has no profile)
    /// 2. noun is a device, and the targeted user is empty (device app with no user)
    /// then the staging area scope is "Device". All other cases result in a "User" staged operation.
    /// </summary>
    public interface IDeploymentStore
    {
        /// <summary>
        /// Imports a content manifest file into the Hub Deployment Manager file system, making it accessible to the store.
        /// Fails if a content manifest with the same ID already exists in the store.
        /// </summary>
        /// <param name="contentManifestFile">File location of the content manifest XML.</param>
        /// <returns>Returns true if the content manifest is successfully imported and the Id maps to a supported DM schema building block.</returns>
        bool AddContentManifestFile(string contentManifestFile);

        /// <summary>
        /// Imports a content manifest XML string into the Hub Deployment Manager file system, making it accessible to the store.
        /// Fails if a content manifest with the same ID already exists in the store.
        /// </summary>
        /// <param name="contentManifestXml">The XML contents generated from the ContentDefinition class.</param>
        /// <returns>True if successful.</returns>
        bool AddContentManifestXml(string contentManifestXml);

        /// <summary>
        /// Imports a deployment manifest file into the Hub Deployment Manager file system, making it accessible to the store.
        /// Fails if a deployment manifest with the same ID already exists in the store.
        /// </summary>
        /// <param name="deploymentManifestFile">File location of the deployment manifest XML.</param>
        /// <param name="deployAsUser">SID of the user for whom package work is being done (usually the intended user).</param>
        /// <returns>True if success.</returns>
        bool AddDeploymentManifestFile(string deploymentManifestFile, string deployAsUser = null);

        /// <summary>
        /// Imports a deployment manifest file into the Hub Deployment Manager file system, making it accessible to the store.
        /// Fails if a deployment manifest with the same ID already exists in the store.
        /// </summary>
        /// <param name="deploymentManifestXml">The XML contents generated from the DeploymentDefinition class.</param>
        /// <param name="deployAsUser">SID of the user for whom package work is being done (usually the intended user).</param>
        /// <returns>True if success.</returns>
        bool AddDeploymentManifestXml(string deploymentManifestXml, string deployAsUser = null);

        /// <summary>
        /// Adds a policy file to the specified deployment.  If previously existing, the exsiting one will be overwritten.
        /// Fails on error and flags special error information.
        /// </summary>
        /// <param name="dmId">ID of the deployment manifest to whose stored operation state to add the policy file</param>
        /// <param name="policyFile">Policy file location</param>
        /// <returns>Error result code from Deployment.Api.UtilsResult, or 0 if success.</returns>
        int AddPolicy(Guid dmId, string policyFile);

        /// <summary>
        /// Deletes a content manifest from file system, removing it from accessible by the store
        /// </summary>
        /// <param name="contentManifestId">Content manifest id</param>
        /// <returns>Error result code from Deployment.Api.UtilsResult</returns>
        int DeleteContentManifest(Guid contentManifestId);

        /// <summary>
        /// Deletes a deployment manifest from file system, removing it from accessible by the store
        /// </summary>
        /// <param name="deploymentManifestId">Deployment manifest id</param>
        /// <returns>Error result code from Deployment.Api.UtilsResult</returns>
        int DeleteDeploymentManifest(Guid deploymentManifestId);

        /// <summary>
        /// Deletes a policy file for the specified deployment
        /// </summary>
        /// <param name="dmId">ID of the deployment manifest whose staged-data policy file to remove</param>
        /// <returns>Error result code from Deployment.Api.UtilsResult, or 0 if success.</returns>
        int DeletePolicy(Guid dmId);

        /// <summary>
        /// Parses an existing content manifest XML blob (as is contained within the CM .cm file) into a ContentManifest object.
        /// </summary>
        /// <param name="contentManifestXml">XML string.</param>
        /// <returns>Content manifest object, or null on failure.</returns>
        ContentManifest ParseContentManifest(string contentManifestXml);

        /// <summary>
        /// Parses an existing deployment manifest XML blob into a DeploymentManifest object.
        /// </summary>
        /// <param name="deploymentManifestXml">XML string.</param>
        /// <returns>Deployment manifest object, or null on failure.</returns>
        DeploymentManifest ParseDeploymentManifest(string deploymentManifestXml);

        /// <summary>
        /// Updates a content manifest file in the Hub Deployment Manager file system.
        /// </summary>
        /// <param name="dmId">ID of the deployment manifest whose content manifest to refresh</param>
        /// <param name="contentManifestFile">Content manifest file location.</param>
        /// <returns>True if files successfully updated in staging area, else false.</returns>
        bool RefreshContentManifestFile(Guid dmId, string contentManifestFile);
    }
}
