using Newtonsoft.Json;
using System;

namespace EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin
{
    /// <summary>
    /// DomainJoinBlobRequest
    /// </summary>
    public class OfflineDomainJoinBlobRequest
    {
        /// <summary>
        /// DomainJoin Config UUID
        /// </summary>
        [JsonProperty("domain_join_config_uuid")]
        public Guid DomainJoinConfigUuid { get; set; }

        /// <summary>
        /// DomainJoin Config Name
        /// </summary>
        [JsonProperty("domain_join_config_name")]
        public string DomainJoinConfigName { get; set; }

        /// <summary>
        /// DomainName
        /// </summary>
        [JsonProperty("domain_name")]

        public string DomainName { get; set; }

        /// <summary>
        /// Machine Naming Format
        /// </summary>
        [JsonProperty("machine_name_format")]
        public string MachineNameFormat { get; set; }

        /// <summary>
        /// Organization Unit
        /// </summary>
        [JsonProperty("organization_unit")]
        public string OrganizationUnit { get; set; }

        /// <summary>
        /// Organization Group Uuid
        /// </summary>
        [JsonProperty("organization_group_uuid")]
        public Guid OrganizationGroupUuid { get; set; }
 
        /// <summary>
        /// Uem Access Token
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}
