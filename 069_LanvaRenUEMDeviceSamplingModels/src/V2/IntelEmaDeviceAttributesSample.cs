/*
 * Describes a device's Intel EMA endpoint and AMT state: support, provisioning, version, KVM and
 * RSE flags, endpoint group identity and supported power states. SampleType reports Unknown. The
 * hash text is built from SampleType and every property in declaration order. A nested validator
 * requires a non-empty organization group Guid.
 */
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class IntelEmaDeviceAttributesSample : InterrogatorTypedSample
    {
        public Guid ConfigOrganizationGroupUuid { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsAmtSupported { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsAmtProvisioned { get; set; }

        public string AmtVersion { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsKvmEnabled { get; set; }

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsRseEnabled { get; set; }

        public string EmaEndpointId { get; set; }

        public string EmaEndpointGroupId { get; set; }

        public string EmaEndpointGroupName { get; set; }

        public List<string> SupportedPowerStates { get; set; }

        public override SampleTypes SampleType => SampleTypes.Unknown;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Chained in declaration order with no separators. The Guid and the booleans always
            // add text, while null strings add nothing.
            _ = stringBuilder.Append(SampleType)
                             .Append(ConfigOrganizationGroupUuid)
                             .Append(IsAmtSupported)
                             .Append(IsAmtProvisioned)
                             .Append(AmtVersion)
                             .Append(IsKvmEnabled)
                             .Append(IsRseEnabled)
                             .Append(EmaEndpointId)
                             .Append(EmaEndpointGroupId)
                             .Append(EmaEndpointGroupName);
            // A null list is skipped. Otherwise each power state is appended in list order, and a
            // null entry adds nothing.
            SupportedPowerStates?.ForEach(ps => _ = stringBuilder.Append(ps));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// InterdependentSample's validator finds this class by the name Validator among non-public
        /// nested types and reads its non-public static Instance. Renaming either one silently
        /// drops this check for entries of this type.
        /// </summary>
        internal sealed class Validator : AbstractValidator<IntelEmaDeviceAttributesSample>
        {
            private Validator()
            {
                // NotEmpty fails for Guid.Empty, which is what an unset or missing Guid holds.
                _ = RuleFor(s => s.ConfigOrganizationGroupUuid).NotEmpty().WithName(nameof(IntelEmaDeviceAttributesSample.ConfigOrganizationGroupUuid));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
