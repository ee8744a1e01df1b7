/*
 * Identifies one targeted system update and its deployment version by GUID, serialized under
 * snake_case JSON names.
 */
using System;
using Newtonsoft.Json;

namespace EvviNo.Hub.Win32Agent.Business.Requests.TargetedSystemUpdates
{
    public class TargetedSystemUpdateQueryInfo
    {
        [JsonProperty(PropertyName = "targeted_system_update_uuid")]
        public Guid TargetedSystemUpdateUuid { get; set; }

        [JsonProperty(PropertyName = "deployment_version_uuid")]
        public Guid DeploymentVersionUuid { get; set; }
    }
}
