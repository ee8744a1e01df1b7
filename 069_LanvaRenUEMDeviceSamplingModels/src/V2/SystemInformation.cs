/*
 * Holds system-level device attributes as a serializable DeviceAttribute: a serial number, the
 * last MDM receipt time and three optional status values. Its nested validator is one shared
 * instance. It passes LastMdmReceived to a DateTimeBufferValidator and each of the three nullable
 * status properties to an EnumValidator. SerialNumber has no rule.
 */
using System;
using FluentValidation;
using FluentValidation.Validators;

using LanvaRen.UEM.DeviceSampling.Models.Enumerations;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SystemInformation : DeviceAttribute
    {
        #region -- property declarations --

        public string SerialNumber { get; set; }

        public DateTimeOffset? LastMdmReceived { get; set; }

        public OnboardingStatus? OnboardingStatus { get; set; }

        public FocusedEnrollmentStatus? FocusedEnrollmentStatus { get; set; }

        public LicenseTypeEligibility? LicenseTypeEligibility { get; set; }

        #endregion

        #region -- validator --

        /// <summary>
        /// Built once through the private constructor and reached only through Instance, so the
        /// rule set is assembled a single time and then reused for every validation.
        /// </summary>
        internal sealed class Validator : AbstractValidator<SystemInformation>
        {
            internal static Validator Instance { get; } = new Validator();

            private Validator()
            {
                RuleFor(s => s.LastMdmReceived)
                    .SetValidator(new DateTimeBufferValidator(nameof(LastMdmReceived)));

                RuleFor(s => s.OnboardingStatus)
                    .SetValidator(new EnumValidator<SystemInformation, OnboardingStatus?>());

                RuleFor(s => s.LicenseTypeEligibility)
                    .SetValidator(new EnumValidator<SystemInformation, LicenseTypeEligibility?>());

                RuleFor(s => s.FocusedEnrollmentStatus)
                    .SetValidator(new EnumValidator<SystemInformation, FocusedEnrollmentStatus?>());
            }
        }
    #endregion
    }
}
