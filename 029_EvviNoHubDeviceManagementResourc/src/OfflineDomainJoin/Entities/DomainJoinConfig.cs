using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace EvviNo.Hub.DeviceManagementResources.OfflineDomainJoin.Entities
{
    /// <summary>
    /// Offline Domain Join Configuration
    /// </summary>
    public class DomainJoinConfig
    {
        /// <summary>
        /// Organization Group Uuid
        /// </summary>
        [JsonProperty("organization_group_uuid")]
        [Required]
        public Guid OrganizationGroupUuid { get; set; }

        /// <summary>
        /// Config Name
        /// </summary>
        [JsonProperty("config_name")]
        [Required]
        public string ConfigName { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        [JsonProperty("type")]
        [Required]
        public string Type { get; set; }

        /// <summary>
        /// Work Group Name
        /// </summary>
        [JsonProperty("workgroup_name")]
        public string WorkgroupName { get; set; }

        /// <summary>
        /// Machine Name Format
        /// </summary>
        [JsonProperty("machine_name_format")]
        public string MachineNameFormat { get; set; }

        /// <summary>
        /// Make Administartor
        /// </summary>
        [JsonProperty("make_administrator")]
        public bool MakeAdministrator { get; set; }

        /// <summary>
        /// Local UserName
        /// </summary>
        [JsonProperty("local_username")]
        public string LocalUsername { get; set; }

        /// <summary>
        /// Local Password
        /// </summary>
        [JsonProperty("local_user_password")]
        public string LocalUserPassword { get; set; }

        /// <summary>
        /// Server Url
        /// </summary>
        [JsonProperty("server_url")]
        public string ServerUrl { get; set; }

        /// <summary>
        /// Domain Name
        /// </summary>
        [JsonProperty("domain_name")]
        public string DomainName { get; set; }

        /// <summary>
        /// Created On
        /// </summary>
        public DateTime CreatedOn { get; set; }
    }
}
