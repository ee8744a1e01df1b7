/*
 * Carries the state of one baseline reported in a BaselineSample: its id and uuid, installation
 * status, version, error details, policy counts, compliance level and status, and the policies
 * that failed. Each property gives its JSON key twice, once for Newtonsoft.Json and once for
 * System.Text.Json, so both serializers use the same camelCase keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System;
using LanvaRen.UEM.Extensions.Json;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class Baseline
    {
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int BaselineID { get; set; }

        [JsonProperty("uuid")]
        [JsonPropertyName("uuid")]
        public Guid BaselineUUID { get; set; }

        [JsonProperty("status")]
        [JsonPropertyName("status")]
        public BaselineStatus Status { get; set; }

        /// <summary>
        /// Read-only view of Status as its underlying int. It has no setter, so deserializing never
        /// sets it, and it always matches Status.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int BaselineStatusId
        {
            get { return (int)Status; }
        }

        /// <summary>
        /// BaselineSample does not append this to its hash text, and ComplianceStatus is left out
        /// too, so a change to either alone leaves that text the same.
        /// </summary>
        [JsonProperty("unchanged")]
        [JsonPropertyName("unchanged")]
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? Unchanged { get; set; }

        [JsonProperty("version")]
        [JsonPropertyName("version")]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? Version { get; set; }

        [JsonProperty("errorCode")]
        [JsonPropertyName("errorCode")]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? ErrorCode { get; set; }

        [JsonProperty("errorMessage")]
        [JsonPropertyName("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("policyCount")]
        [JsonPropertyName("policyCount")]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? PolicyCount { get; set; }

        [JsonProperty("compliantPolicyCount")]
        [JsonPropertyName("compliantPolicyCount")]
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? CompliantPolicyCount { get; set; }

        [JsonProperty("complianceLevel")]
        [JsonPropertyName("complianceLevel")]
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ComplianceLevel { get; set; }

        [JsonProperty("complianceStatus")]
        [JsonPropertyName("complianceStatus")]
        public BaselineComplianceStatus ComplianceStatus { get; set; }

        /// <summary>
        /// Declared as IList, so any list implementation can be assigned. It is null when the key
        /// is missing, and BaselineSample then skips it.
        /// </summary>
        [JsonProperty("nonCompliantPolicies")]
        [JsonPropertyName("nonCompliantPolicies")]
        public IList<BaselinePolicy> NonCompliantPolicies { get; set; }
    }
}
