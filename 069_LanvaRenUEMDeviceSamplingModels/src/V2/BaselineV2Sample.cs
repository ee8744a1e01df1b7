/*
 * Reports baselines in the BaselineModel shape and builds hash text from them: the sample type,
 * then each baseline's uuid and version, its installation fields when present, its compliance
 * fields when present, and the uuid of each non-compliant policy. SampleType is the same
 * BaselineSample value that BaselineSample returns, so the type tag alone does not tell the two
 * apart.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BaselineV2Sample : InterrogatorTypedSample
    {
        [JsonProperty("baselines")]
        [JsonPropertyName("baselines")]
        public List<BaselineModel> Baselines { get; set; }

        public override SampleTypes SampleType => SampleTypes.BaselineSample;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            if (Baselines == null)
            {
                return stringBuilder.ToString();
            }

            foreach (var baseline in Baselines)
            {
                stringBuilder.Append(baseline.Uuid);
                stringBuilder.Append(baseline.Version);

                // A null block adds nothing. A present block always adds text, because
                // ActiveUserSession and ErrorCode are not nullable: even default values add "True"
                // and "0".
                if (baseline.Installation != null)
                {
                    stringBuilder.Append(baseline.Installation.Status);
                    stringBuilder.Append(baseline.Installation.ActiveUserSession);
                    stringBuilder.Append(baseline.Installation.ErrorCode);
                    stringBuilder.Append(baseline.Installation.ErrorMessage);
                }

                if (baseline.Compliance != null)
                {
                    stringBuilder.Append(baseline.Compliance.TotalPolicyCount);
                    stringBuilder.Append(baseline.Compliance.CompliantPolicyCount);
                    stringBuilder.Append(baseline.Compliance.Level);
                    stringBuilder.Append(baseline.Compliance.Status);
                    stringBuilder.Append(baseline.Compliance.ActiveUserSession);
                    AppendNonCompliantPolicies(stringBuilder, baseline.Compliance.NonCompliantPolicies);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Null and empty lists both add nothing; uuids are appended in list order, in Guid's
        /// default hyphenated form.
        /// </summary>
        private static void AppendNonCompliantPolicies(StringBuilder stringBuilder, List<Guid> nonCompliantPolicyUUIDs)
        {
            if (nonCompliantPolicyUUIDs == null)
            {
                return;
            }

            foreach (Guid nonCompliantPolicyUUID in nonCompliantPolicyUUIDs)
            {
                stringBuilder.Append(nonCompliantPolicyUUID);
            }
        }
    }
}
