/*
 * Holds one baseline's compliance result under snake_case JSON keys: policy totals, compliance
 * level and status, and the uuids of policies that are not compliant.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselineComplianceDetail
    {
        /// <summary>
        /// Starts as true and stays true when the JSON has no such key, because deserializers leave
        /// properties they do not set at their initial value.
        /// </summary>
        [JsonProperty("active_user_session")]
        [JsonPropertyName("active_user_session")]
        public bool ActiveUserSession { get; set; } = true;

        [JsonProperty("total_policy_count")]
        [JsonPropertyName("total_policy_count")]
        public int TotalPolicyCount { get; set; }

        [JsonProperty("compliant_policy_count")]
        [JsonPropertyName("compliant_policy_count")]
        public int CompliantPolicyCount { get; set; }

        [JsonProperty("level")]
        [JsonPropertyName("level")]
        public int Level { get; set; }

        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public ComplianceStatusV2 Status { get; set; }

        [JsonProperty("non_compliant_policies")]
        [JsonPropertyName("non_compliant_policies")]
        public List<Guid> NonCompliantPolicies { get; set; }
    }
}
