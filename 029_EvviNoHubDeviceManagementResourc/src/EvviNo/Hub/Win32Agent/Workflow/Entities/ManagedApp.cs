/*
 * Data holder for one managed application: identifiers, version and build, source details, install
 * state, scope, reported type and optional P2P cache statistics.
 */
using System;
using LanvaRen.UEM.SamplesDataModel.UnifiedAppSampling;
using VELVEREN.Win32.Agent.Entity.ApplicationDetails;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class ManagedApp
    {
        public string Status { get; set; }
        public string BundleIdentifier { get; set; }
        public string ProductCode { get; set; }
        public string Version { get; set; }
        public string Name { get; set; }
        public string AppDeploymentVersionUuid { get; set; }
        public string BuildVersion { get; set; }
        public string ApplicationSourceType { get; set; }
        public string Source { get; set; }
        public Guid ApplicationUuid { get; set; }
        /// <summary>
        /// Starts as true, so new instances are device scope until a caller sets it to false.
        /// </summary>
        public bool IsDeviceScope { get; set; } = true;
        public bool IsInstalled { get; set; }
        public P2PStatus P2PCacheStatistics { get; set; } = null;
        public ReportedType Type { get; set; }
    }
}
