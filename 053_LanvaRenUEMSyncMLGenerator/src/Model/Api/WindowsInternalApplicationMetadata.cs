/*
 * Bundles a Windows app's deployment and content manifests, fixed at construction, with settable
 * file type, install context, optional install mode, policy data and a tree of dependency
 * metadata.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Xsd;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api
{
    /// <summary>
    /// This is used to parse the xsd definitions in the content and deployment manifest xml.
    /// </summary>
    public class WindowsInternalApplicationMetadata
    {
        /// <summary>
        /// Both manifests are stored as given with no null check, and they have no setters, so they
        /// cannot be replaced after construction.
        /// </summary>
        public WindowsInternalApplicationMetadata(DeploymentManifest deploymentManifest, ContentManifest contentManifest)
        {
            DeploymentManifest = deploymentManifest;
            ContentManifest = contentManifest;
        }

        public string FileType { get; set; }

        public string InstallContext { get; set; }

        public int? InstallMode { get; set; }

        public DeploymentManifest DeploymentManifest { get; }

        public ContentManifest ContentManifest { get; }

        public IList<WindowsInternalApplicationMetadata> Dependencies { get; } = new List<WindowsInternalApplicationMetadata>();

        public AppPolicy PolicyData { get; set; }
    }
}
