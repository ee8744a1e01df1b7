using FluentValidation;
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// To hold a list of policies from Device Trust page
    /// </summary>
    [Serializable]
    public sealed class DeviceTrustPolicySample : InterrogatorTypedSample
    {

        /// <summary>
        /// This sample reports SampleTypes.Unknown, and that same value leads the hash text.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// Represents the entries from DeviceTrust page for the device at the time of enrollment
        /// If any there is change in the policy state or current version etc from the one we have on server
        /// We will notify
        /// </summary>
        public List<DeviceTrustPolicyEntry> DeviceTrustPolicyEntries { get; set; }

        /// <summary>
        /// Entries are appended in list order with no separators, so reordering the same policies
        /// changes the hash, and neighbouring values can run together.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(this.SampleType);
            // A null list hashes as the sample type alone, which matches an empty list.
            if (this.DeviceTrustPolicyEntries == null) return stringBuilder.ToString();
            foreach (var policyEntry in this.DeviceTrustPolicyEntries)
            {
                stringBuilder.Append(policyEntry.PolicyUuid);
                stringBuilder.Append(policyEntry.PolicyCurrentVersion);
                stringBuilder.Append(policyEntry.ComplianceStatus);
                stringBuilder.Append(policyEntry.PolicyName);
                stringBuilder.Append(policyEntry.PolicyType);
                stringBuilder.Append(policyEntry.LastEvaluatedOn);
                // A null NextComplianceCheckOn appends nothing, so it leaves no trace in the hash
                // text.
                stringBuilder.Append(policyEntry.NextComplianceCheckOn);
            }
            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<DeviceTrustPolicySample>
        {
            internal static readonly Validator Instance = new Validator();

            private Validator()
            {
                // Each entry goes through the entry validator; a null list skips validation
                // instead of failing.
                _ = this.RuleForEach(s => s.DeviceTrustPolicyEntries)
                       .SetValidator(DeviceTrustPolicyEntry.Validator.Instance)
                       .When(s => s.DeviceTrustPolicyEntries != null);
            }
        }
    }
}
