/*
 * Carries the mapped result for one targeted system update: its identifier, install context,
 * serialized content and deployment manifests, and optional policy data. Both manifest lists start
 * empty rather than null.
 */
using System.Collections.Generic;
using LanvaRen.UEM.SyncML.Generator.Xsd;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Hub
{
    public class TargetedSystemUpdateResponse
    {
        public string TargetedSystemUpdateIdentifier { get; set; }

        public string InstallContext { get; set; }

        public IList<string> ContentManifests { get; set; } = new List<string>();

        public IList<string> DeploymentManifests { get; set; } = new List<string>();

        public AppPolicy PolicyData { get; set; }
    }
}
