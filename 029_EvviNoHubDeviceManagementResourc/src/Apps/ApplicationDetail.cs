/*
 * Holds the deployment state of a single application: identity, version, status codes, install
 * count and the last action and error.
 */
using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.DeviceManagementResources.Apps
{
    [Serializable]
    public class ApplicationDetail
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string Hash { get; set; }
        public string UpgradeCode { get; set; }
        public bool UserApp { get; set; }
        public uint Status { get; set; }
        public uint InstallCount { get; set; }
        public bool IsInstalled { get; set; }
        /// <summary>
        /// JsonIgnore makes Newtonsoft.Json skip StatusReason in both directions, so it is not part
        /// of the JSON.
        /// </summary>
        [JsonIgnore]
        public ApplicationStatusReason StatusReason { get; set; }
        public string LastAction { get; set; }
        public long? LastError { get; set; }
        public string LastErrorDesc { get; set; }
        public string AppDeploymentVersionUuid { get; set; }
    }
}
