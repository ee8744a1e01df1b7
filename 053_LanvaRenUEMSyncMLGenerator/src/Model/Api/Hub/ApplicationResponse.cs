/*
 * Holds one application's identifier, install context and mode, its content and deployment
 * manifests as strings, its policy data and its dependency apps. The two manifest lists start
 * empty rather than null, while DependencyApps starts null.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    using LanvaRen.UEM.SyncML.Generator.Xsd;
    using System.Collections.Generic;

    public partial class ApplicationResponse
    {         
        public string ApplicationIdentifier { get; set; }
        public string InstallContext { get; set; }
        public int InstallMode { get; set; }
        public IList<string> ContentManifests { get; set; } = new List<string>();
        public IList<string> DeploymentManifests { get; set; } = new List<string>();
        public AppPolicy PolicyData { get; set; }

        public List<DependencyAppDetails> DependencyApps { get; set; }
    }
}
