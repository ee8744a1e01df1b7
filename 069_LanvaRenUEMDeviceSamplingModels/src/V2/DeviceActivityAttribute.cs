/*
 * Holds six nullable activity timestamps for a device as a DeviceAttribute subtype. Its nested
 * validator gives each of the six its own DateTimeBufferValidator, passes each one the name of the
 * property it checks, and is reached only through the shared Instance.
 */
using System;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class DeviceActivityAttribute : DeviceAttribute
    {
        public DateTimeOffset? LastEntitlementEvaluationAt { get; set; }
        public DateTimeOffset? LastCheckinAt { get; set; }
        public DateTimeOffset? HubLastSeenAt { get; set; }
        public DateTimeOffset? LastComplianceEvaluationAt { get; set; }
        public DateTimeOffset? AppSampleLastSeenAt { get; set; }
        public DateTimeOffset? BaselineSampleLastSeenAt { get; set; }

        internal sealed class Validator : AbstractValidator<DeviceActivityAttribute>
        {
            private Validator()
            {
                // A timestamp property added to this class gets no check until a matching rule is
                // added here.
                RuleFor(s => s.LastCheckinAt).SetValidator(new DateTimeBufferValidator(nameof(LastCheckinAt)));
                RuleFor(s => s.HubLastSeenAt).SetValidator(new DateTimeBufferValidator(nameof(HubLastSeenAt)));
                RuleFor(s => s.LastEntitlementEvaluationAt)
                    .SetValidator(new DateTimeBufferValidator(nameof(LastEntitlementEvaluationAt)));
                RuleFor(s => s.LastComplianceEvaluationAt)
                    .SetValidator(new DateTimeBufferValidator(nameof(LastComplianceEvaluationAt)));
                RuleFor(s => s.AppSampleLastSeenAt).SetValidator(new DateTimeBufferValidator(nameof(AppSampleLastSeenAt)));
                RuleFor(s => s.BaselineSampleLastSeenAt)
                    .SetValidator(new DateTimeBufferValidator(nameof(BaselineSampleLastSeenAt)));
            }

            /// <summary>
            /// Created once and reused, and the private constructor keeps the rule set to this
            /// single instance.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
