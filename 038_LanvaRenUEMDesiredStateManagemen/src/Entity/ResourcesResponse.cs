using System;
using System.Collections.Generic;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;
using LanvaRen.UEM.DesiredStateManagement.Entity.GlobalOverride;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class ResourcesResponse
    {
        [JsonProperty("resources")]
        public List<Resource> Resources { get; set; }
        [JsonProperty("actions")]
        public List<ResourceAction> ResourceActions { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("supported_types")]
        public List<ResourceType> SupportedTypes { get; set; }

        /// <summary>
        /// fetches the seeded resources assigned to user required for sync probe
        /// </summary>
        [JsonProperty("seeded_resources")]
        public Dictionary<ResourceType, List<SeededResource>> SeededResources { get; set; }

        [JsonProperty("overrides")]
        public IEnumerable<OverrideModel> Overrides { get; set; }

        [JsonProperty("overridesv2")]
        public IEnumerable<OverridesV2Model> OverridesV2 { get; set; }

        [JsonProperty("global_overrides")]
        public List<GlobalOverrideEntity> GlobalOverrides { get; set; }

        [JsonProperty("metadata")]
        public Dictionary<string, string> MetaData { get; set; }

        [JsonProperty("server_supported_resource_types")]
        public List<ResourceType> ServerSupportedResourceTypes { get; set; }

        /// <summary>
        /// List of resource types for which explict actions are created instead of being overrides.
        /// User should not be allowed to remove actions for these resource types
        /// </summary>
        [JsonProperty("block_remove_action_resource_types")]
        public List<ResourceType> BlockRemoveActionResourceTypes { get; set; }

        [JsonProperty("customer_uuid")]
        public Guid? CustomerUuid { get; set; }

        /// <summary>
        /// For overall action
        /// </summary>
        public ActionDefinition ActionDefinition { get; set; }
    }
}
