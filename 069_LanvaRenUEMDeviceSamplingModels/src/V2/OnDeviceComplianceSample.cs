namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.Extensions.Json;
    using FluentValidation;

    /// <summary>
    ///  The on-device application compliance sample to send against device UUID
    /// </summary>
    [Serializable]
    public class OnDeviceComplianceSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets the Sample Type
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.ApplicationReport;

        /// <summary>
        /// Gets or sets the application compliance status
        /// </summary>
        public DeviceComplianceStatus ApplicationComplianceStatus { get; set; }

        /// <summary>
        /// Gets or sets the reason for current status
        /// </summary>
        public string StatusReason { get; set; }

        /// <summary>
        /// Gets or sets the compliance sample type
        /// </summary>
        public ApplicationComplianceSampleType ComplianceSampleType { get; set; }

        /// <summary>
        /// Gets or sets the compliance evaluation time
        /// </summary>
        public DateTime ComplianceEvaluationTime { get; set; }

        /// <summary>
        /// Gets or sets the bundle id of compliance application
        /// </summary>
        public string BundleId { get; set; }

        /// <summary>
        /// Gets or sets the list of applied policy samples
        /// </summary>
        public List<OnDeviceComplianceSamplePolicy> PolicySamples { get; set; }

        /// <summary>
        /// Gets or sets the device UDID.
        /// </summary>
        public string DeviceUdid { get; set; }

        /// <summary>
        /// Gets or sets the organization group
        /// </summary>
        public string OrganizationGroup { get; set; }

        /// <summary>
        /// Gets or sets the error code
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets the error message
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the out-dated polcies
        /// </summary>
        public List<Guid> OutDatedPolicies { get; set; }

        /// <summary>
        /// Gets or sets the unresolved policies
        /// </summary>
        public List<Guid> UnResolvedPolicies { get; set; }

        /// <summary>
        /// Gets or sets the unresolved action sets
        /// </summary>
        public List<Guid> UnResolvedActionSets { get; set; }

        /// <summary>
        /// Gets or sets the unresolved actions
        /// </summary>
        public List<Guid> UnResolvedActions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether device has current sample state
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsCurrentSample { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether device enforced policy action sets and actions are matching device compliance state
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool ArePolicyActionSetsActionsMatching { get; set; }

        /// <summary>
        ///  This method is to get the sample value to Compute the hash
        /// </summary>
        /// <param name="stringBuilder"> contains String builder object </param>
        /// <returns> returns a string </returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Field order here defines the hash; adding, removing or moving any append changes
            // every hash computed for this sample type.
            stringBuilder.Append(this.SampleType);
            // Enums append by their names, so renaming an enum member changes the hash even when
            // the numeric value is unchanged.
            stringBuilder.Append(this.ApplicationComplianceStatus);
            stringBuilder.Append(this.StatusReason);
            stringBuilder.Append(this.ComplianceSampleType);
            // The evaluation time appends in the current culture's format without a separator.
            stringBuilder.Append(this.ComplianceEvaluationTime);
            stringBuilder.Append(this.BundleId);
            if (this.PolicySamples != null)
            {
                // Policies, their action sets and actions are walked depth first in list order, so
                // each nesting level contributes in sequence.
                foreach (var policy in this.PolicySamples)
                {
                    stringBuilder.Append(policy.PolicyName);
                    stringBuilder.Append(policy.PolicyUuid);
                    stringBuilder.Append(policy.ComplianceStatus);
                    stringBuilder.Append(policy.ReasonForAction);
                    stringBuilder.Append(policy.PolicyModifiedOn);
                    // PolicyId and IsCurrentPolicy are appended only when ActionSets is not null,
                    // so a policy whose ActionSets is null leaves both values out of the hash.
                    if (policy.ActionSets != null)
                    {
                        foreach (var actionSet in policy.ActionSets)
                        {
                            stringBuilder.Append(actionSet.ActionTakenTime);
                            stringBuilder.Append(actionSet.ActionSetUuid);
                            stringBuilder.Append(actionSet.ActionSetId);

                            // A null Actions list on an action set contributes nothing after the
                            // action set's own fields.
                            if (actionSet.Actions != null)
                            {
                                foreach (var complainceAction in actionSet.Actions)
                                {
                                    stringBuilder.Append(complainceAction.Action);
                                    stringBuilder.Append(complainceAction.ActionUuid);
                                    // A null ActionId appends nothing, so only its absence, not
                                    // any marker, shows in the string.
                                    stringBuilder.Append(complainceAction.ActionId);
                                }
                            }
                        }

                        stringBuilder.Append(policy.PolicyId);
                        stringBuilder.Append(policy.IsCurrentPolicy);
                    }
                }
            }

            stringBuilder.Append(this.DeviceUdid);
            stringBuilder.Append(this.OrganizationGroup);
            stringBuilder.Append(this.ErrorCode);
            stringBuilder.Append(this.ErrorMessage);

            // Each Guid list is appended in order with no separators or count; a null list and an
            // empty list produce the same output.
            if (this.OutDatedPolicies != null)
            {
                foreach (var outDatedPolicy in this.OutDatedPolicies)
                {
                    stringBuilder.Append(outDatedPolicy);
                }
            }

            if (this.UnResolvedPolicies != null)
            {
                foreach (var resolvedPolicy in this.UnResolvedPolicies)
                {
                    stringBuilder.Append(resolvedPolicy);
                }
            }

            if (this.UnResolvedActionSets != null)
            {
                foreach (var resolvedActionSet in this.UnResolvedActionSets)
                {
                    stringBuilder.Append(resolvedActionSet);
                }
            }

            if (this.UnResolvedActions != null)
            {
                foreach (var resolvedAction in this.UnResolvedActions)
                {
                    stringBuilder.Append(resolvedAction);
                }
            }

            // The two flags append as "True" or "False".
            stringBuilder.Append(this.IsCurrentSample);
            stringBuilder.Append(this.ArePolicyActionSetsActionsMatching);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Validator for the class
        /// </summary>
        internal sealed class Validator : AbstractValidator<OnDeviceComplianceSample>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // IsInEnum rejects numeric values that have no defined member, which deserializers
                // can otherwise produce for an enum property.
                this.RuleFor(s => s.ApplicationComplianceStatus).IsInEnum().WithName(nameof(ApplicationComplianceStatus));
                this.RuleFor(s => s.ComplianceSampleType).IsInEnum().WithName(nameof(ComplianceSampleType));
                // Each policy is checked by the shared policy validator, which in turn checks its
                // action sets and their actions; the When clause skips the rule entirely for a
                // null list.
                this.RuleForEach(s => s.PolicySamples).SetValidator(OnDeviceComplianceSamplePolicy.Validator.Instance).When(s => s.PolicySamples != null);
            }

            /// <summary>
            /// Gets a static instance of the validator.
            /// </summary>
            internal static OnDeviceComplianceSample.Validator Instance { get; } = new OnDeviceComplianceSample.Validator();
        }
    }
}
