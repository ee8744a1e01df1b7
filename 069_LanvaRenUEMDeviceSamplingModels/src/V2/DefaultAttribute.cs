/*
 * Carries a device's general descriptive and status attributes as a DeviceAttribute subtype. Its
 * nested FluentValidation validator checks only the NativeMdmLastSeen timestamp, and callers reach
 * it through the shared Instance because its constructor is private.
 */
using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class DefaultAttribute : DeviceAttribute
    {
        public string FriendlyName { get; set; }
        public string FriendlyNameSource { get; set; }
        public string DeviceReportedName { get; set; }

        /// <summary>
        /// CompromisedStatus, AgentInstalled, IsAadEnrolled and DeviceReportEnabled each carry this
        /// converter with bool? as the type argument, matching their nullable type.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? CompromisedStatus { get; set; }

        public string OsPlatform { get; set; }
        public string EnrollmentMode { get; set; }
        public string EnrollmentTarget { get; set; }
        public string Manufacturer { get; set; }
        public string DeviceModelName { get; set; }
        public string ModelFamilyName { get; set; }
        public int[] DeviceCompromisedStatusCodes { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? AgentInstalled { get; set; }

        public string PhoneNumber { get; set; }
        public string DisplayModel { get; set; }
        public DateTimeOffset? NativeMdmLastSeen { get; set; }
        public string VendorEnrollment { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? IsAadEnrolled { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool?>))]
        public bool? DeviceReportEnabled { get; set; }

        internal sealed class Validator : AbstractValidator<DefaultAttribute>
        {
            private Validator()
            {
                // Only NativeMdmLastSeen has a rule here, so this validator accepts whatever the
                // other properties hold, DeviceCompromisedStatusCodes included.
                RuleFor(s => s.NativeMdmLastSeen).SetValidator(new DateTimeBufferValidator(nameof(NativeMdmLastSeen)));
            }

            /// <summary>
            /// Built once when the type is first used and shared by all callers, with its rules
            /// already registered by the constructor.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
