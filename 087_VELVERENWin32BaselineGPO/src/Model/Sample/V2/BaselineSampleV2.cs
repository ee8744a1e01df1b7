/*
 * JSON models for the V2 baseline sample, each pairing an installation detail with an optional
 * compliance detail under snake_case keys. BaselineSamplePayloadV2 holds the list of samples. Its
 * ComputeHash method joins the fields of every sample into one string. Because it sorts by Uuid
 * first, two payloads holding the same samples in a different list order give the same string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.BaselineGPO.Model.Sample.V2
{
    [Serializable]
    public class BaselineComplianceDetail
    {
        /// <summary>
        /// Defaults to true, so a compliance detail built without setting this reports an active
        /// user session.
        /// </summary>
        [JsonProperty("active_user_session")]
        public bool? ActiveUserSession { get; set; } = true;
        [JsonProperty("total_policy_count")]
        public int? TotalPolicyCount { get; set; }

        [JsonProperty("compliant_policy_count")]
        public int? CompliantPolicyCount { get; set; }

        [JsonProperty("level")]
        public int? Level { get; set; }

        [JsonProperty("status")]
        public ComplianceStatusV2? Status { get; set; }

        [JsonProperty("non_compliant_policies")]
        public List<Guid> NonCompliantPolicies { get; set; }
    }

    public class BaselineInstallationDetail
    {
        [JsonProperty("active_user_session")]
        public bool ActiveUserSession { get; set; } = true;
        [JsonProperty("status")]
        public BaselineStatusV2 Status { get; set; }

        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }

    public class BaselineSamplePayloadV2
    {
        [JsonProperty("baselines")]
        public List<BaselineSampleV2> Baselines { get; set; } = new List<BaselineSampleV2>();

        /// <summary>
        /// Returns the joined text itself, not a fixed-size digest, so its length grows with the
        /// number of baselines and non-compliant policies.
        /// </summary>
        public string ComputeHash()
        {
            var hashBuilder = new System.Text.StringBuilder();
            // Sorting by Uuid makes the result independent of list order; OrderBy is stable, so
            // samples that share a Uuid keep their input order.
            foreach (var baseline in Baselines.OrderBy(b => b.Uuid))
            {
                hashBuilder.Append(baseline.Uuid);
                // Append(object) calls ToString, so the Guid above adds its 36-character
                // hyphenated form and a Version of 3 adds "3".
                hashBuilder.Append(baseline.Version);
                // Installation is read without a null check, so every sample must have one or this
                // throws NullReferenceException.
                hashBuilder.Append(baseline.Installation.Status);
                hashBuilder.Append(baseline.Installation.ActiveUserSession);
                hashBuilder.Append(baseline.Installation.ErrorCode);
                // Values are appended back to back with no separator; a null ErrorMessage appends
                // nothing.
                hashBuilder.Append(baseline.Installation.ErrorMessage);

                // Compliance is optional; when it is null, none of its fields add to the string.
                if (baseline.Compliance != null)
                {
                    hashBuilder.Append(baseline.Compliance.TotalPolicyCount);
                    hashBuilder.Append(baseline.Compliance.CompliantPolicyCount);
                    hashBuilder.Append(baseline.Compliance.Level);
                    hashBuilder.Append(baseline.Compliance.Status);
                    hashBuilder.Append(baseline.Compliance.ActiveUserSession);
                    if (baseline.Compliance.NonCompliantPolicies != null)
                    {
                        // Policy GUIDs are appended in list order, so the same set in another
                        // order gives a different string.
                        foreach (var policy in baseline.Compliance.NonCompliantPolicies)
                        {
                            hashBuilder.Append(policy);
                        }
                    }
                }
            }
            return hashBuilder.ToString();
        }
    }

    public class BaselineSampleV2
    {
        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("version")]
        public int Version { get; set; }

        [JsonProperty("installation")]
        public BaselineInstallationDetail Installation { get; set; }

        [JsonProperty("compliance")]
        public BaselineComplianceDetail Compliance { get; set; }
    }
}
