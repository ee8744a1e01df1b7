namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json.Serialization;
    using LanvaRen.UEM.Extensions.Json;
    using FluentValidation;

    /// <summary>
    /// On-device application compliance sample policy
    /// </summary>
    [Serializable]
    public class OnDeviceComplianceSamplePolicy
    {
        /// <summary>
        /// Gets or sets policy name
        /// </summary>
        public string PolicyName { get; set; }

        /// <summary>
        /// Gets or sets the policy UUID
        /// </summary>
        public Guid PolicyUuid { get; set; }

        /// <summary>
        /// Gets or sets the policy compliance state
        /// </summary>
        public DeviceComplianceStatus ComplianceStatus { get; set; }

        /// <summary>
        /// Gets or sets the reason message if not complaint
        /// </summary>
        public string ReasonForAction { get; set; }

        /// <summary>
        /// Gets or sets the policy modified on
        /// </summary>
        public DateTime PolicyModifiedOn { get; set; }

        /// <summary>
        /// Gets or sets the list of action sets for policy
        /// </summary>
        public List<OnDeviceComplianceSampleActionSet> ActionSets { get; set; }

        /// <summary>
        /// Gets or sets the policy Id
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int?>))]
        public int? PolicyId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether checker sent sample for current policy
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsCurrentPolicy { get; set; }

        /// <summary>
        /// Validator for the class
        /// </summary>
        internal sealed class Validator : AbstractValidator<OnDeviceComplianceSamplePolicy>
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Validator"/> class.
            /// </summary>
            private Validator()
            {
                // The policy's compliance status must be a defined member of
                // DeviceComplianceStatus; name, UUID, reason and dates are not validated here.
                this.RuleFor(s => s.ComplianceStatus).IsInEnum().WithName(nameof(ComplianceStatus));
                // Action sets are delegated to the action set validator, which cascades to each
                // action, so one call on a policy validates the whole tree beneath it. A null
                // ActionSets list skips the rule.
                this.RuleForEach(s => s.ActionSets).SetValidator(OnDeviceComplianceSampleActionSet.Validator.Instance).When(s => s.ActionSets != null);
            }

            /// <summary>
            /// Gets a static instance of the validator.
            /// </summary>
            internal static OnDeviceComplianceSamplePolicy.Validator Instance { get; } = new OnDeviceComplianceSamplePolicy.Validator();
        }
    }
}
