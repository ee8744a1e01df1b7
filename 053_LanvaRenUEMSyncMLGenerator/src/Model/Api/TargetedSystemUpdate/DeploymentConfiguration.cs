/*
 * Targeted system update configuration; DeploymentVersionUuid is typed as Guid, so its JSON value
 * must parse as a GUID.
 */
using System;
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate
{
    public class DeploymentConfiguration
    {
        [JsonProperty("deployment_version_uuid")]
        public Guid DeploymentVersionUuid { get; set; }

        [JsonProperty("extended_properties")]
        public WindowsUpdateExtendedProperties ExtendedProperties { get; set; }
    }
}
