/*
 * Reports a device's baselines as a list of Baseline and builds the text to hash from them. The
 * text is the sample type, then each baseline's ids, status, version, error details, counts and
 * level, followed by the uuid and error code of each of its non-compliant policies.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselineSample : InterrogatorTypedSample
    {
        [JsonProperty("baselines")]
        [JsonPropertyName("baselines")]
        public List<Baseline> Baselines { get; set; }

        public override SampleTypes SampleType => SampleTypes.BaselineSample;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // With no list, only the sample type is appended, which is the same text an empty list
            // gives.
            if (Baselines == null)
            {
                return stringBuilder.ToString();
            }

            foreach (var baseline in Baselines)
            {
                // Baselines are written in list order, so reordering the same baselines changes
                // the text.
                stringBuilder.Append(baseline.BaselineID);
                stringBuilder.Append(baseline.BaselineUUID);
                stringBuilder.Append(baseline.Status);
                stringBuilder.Append(baseline.Version);
                stringBuilder.Append(baseline.ErrorCode);
                stringBuilder.Append(baseline.ErrorMessage);
                stringBuilder.Append(baseline.PolicyCount);
                stringBuilder.Append(baseline.CompliantPolicyCount);
                stringBuilder.Append(baseline.ComplianceLevel);
                

                // A null policy list adds nothing, the same as an empty one.
                if (baseline.NonCompliantPolicies == null)
                {
                    continue;
                }

                foreach (BaselinePolicy baselinePolicy in baseline.NonCompliantPolicies)
                {
                    stringBuilder.Append(baselinePolicy.PolicyUUID);
                    stringBuilder.Append(baselinePolicy.ErrorCode);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
