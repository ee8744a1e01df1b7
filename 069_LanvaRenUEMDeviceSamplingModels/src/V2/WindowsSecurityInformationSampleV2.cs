/*
 * Extends the Device Guard flag with an optional BIOS attestation status and a computer SID, and
 * appends the sample type, flag, status name and SID in that order. A shared validator checks the
 * status. It reports the same SampleType as WindowsSecurityInformationSample, so both strings
 * begin with the same type name.
 */
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsSecurityInformationSampleV2 : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.WindowsSecurityInformationSample;

        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool DeviceGuardStatus { get; set; }

        public BiosAttestationStatus? BiosAttestationStatus { get; set; }

        public string ComputerSID { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(DeviceGuardStatus);
            stringBuilder.Append(BiosAttestationStatus);
            stringBuilder.Append(ComputerSID);

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<WindowsSecurityInformationSampleV2>
        {
            private Validator()
            {
                // The IsInEnum check runs only when a status is present, so a null status passes
                // validation and also appends nothing to the string.
                When(s => s.BiosAttestationStatus.HasValue, () =>
                    RuleFor(s => s.BiosAttestationStatus).IsInEnum().WithName(nameof(BiosAttestationStatus)));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
