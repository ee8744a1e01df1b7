/*
 * JSON models for baseline samples. Each BaselineSample carries one baseline's version, status,
 * error, policy counts, compliance level and non-compliant policies. Two payload classes wrap
 * lists of samples under the key baselines. BaselineSampleV2Payload also carries two UUID lists
 * that start empty rather than null.
 */
using Core.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class BaselineSample
    {
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("version")]
        public int? Version { get; set; }

        [JsonProperty("errorCode")]
        public int ErrorCode { get; set; }

        [JsonProperty("errorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("status")]
        public Status Status { get; set; }

        [JsonProperty("policyCount")]
        public int? PolicyCount { get; set; }

        [JsonProperty("compliantPolicyCount")]
        public int? CompliantPolicyCount { get; set; }

        [JsonProperty("complianceLevel")]
        public int ComplianceLevel { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("nonCompliantPolicies")]
        public List<BaselinePolicy> NonCompliantPolicies { get; set; }

        /// <summary>
        /// JsonIgnore drops this flag when writing and when reading JSON, so after a serialize and
        /// deserialize round trip it reads false.
        /// </summary>
        [JsonIgnore] // For internal use: do not use for JSON serialization
        public bool InstalledInUserSession { get; set; }

        [JsonIgnore] // For internal use: do not use for JSON serialization
        public bool ComplianceCheckedInUserSession { get; set; }
    }

    public class BaselineSamplePayload
    {
        [JsonProperty("baselines")]
        public List<BaselineSample> Baselines { get; set; }
    }

    public class BaselineSampleV2Payload
    {
        [JsonProperty("baselines")]
        public List<BaselineSample> Baselines { get; set; }

        [JsonProperty("lgpoBaselinesWithoutCustomizations")]
        public List<Guid> LgpoBaselinesWithoutCustomizations { get; set; } = new List<Guid>();

        [JsonProperty("baselinesWithOnlyUserPolicies")]
        public List<Guid> BaselinesWithOnlyUserPolicies { get; set; } = new List<Guid>();
    }
}
