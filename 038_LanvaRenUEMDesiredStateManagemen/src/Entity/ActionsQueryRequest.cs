/*
 * Filter for an action query, read with System.Text.Json under snake_case names. Most criteria are
 * nullable so they can be left out.
 */
using System;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class ActionsQueryRequest
    {
        [JsonPropertyName("action_uuid")]
        public Guid? ActionUuid { get; set; }

        [JsonPropertyName("user_uuid")]
        public Guid? UserUuid { get; set; }

        /// <summary>
        /// Not nullable, so a request that omits device_uuid gets Guid.Empty rather than null.
        /// </summary>
        [JsonPropertyName("device_uuid")]
        public Guid DeviceUuid { get; set; }

        [JsonPropertyName("resource_uuid")]
        public Guid? ResourceUuid { get; set; }

        [JsonPropertyName("resource_type")] 
        public ResourceType? ResourceType { get; set; }

        [JsonPropertyName("action")]
        public string Action { get; set; }

        /// <summary>
        /// Not nullable, so an absent action_category takes the enum's default member instead of
        /// meaning "any".
        /// </summary>
        [JsonPropertyName("action_category")]
        public ActionCategory ActionCategory { get; set; }

        [JsonPropertyName("action_status")]
        public ActionStatus? ActionStatus { get; set; }

        [JsonPropertyName("action_status_reason")]
        public ActionStatusReason? ActionStatusReason { get; set; }
    }
}
