/*
 * Adds a sample subtype and a list of third-party provider entries to
 * WindowsSecurityInformationSampleV2. Its string rewrites the base fields rather than calling the
 * base method, placing the subtype right after the sample type, and then appends each entry's
 * provider and device identifier in sorted order. Its validator reuses the V2 rules and adds an
 * enum check on the subtype.
 */
using FluentValidation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class WindowsSecurityInformationSampleV3 : WindowsSecurityInformationSampleV2
    {
        public WindowsSecurityInformationSampleType WindowsSecurityInformationSampleType { get; set; }

        public List<ThirdPartyProviderInfo> ThirdPartyProviderInfo { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(WindowsSecurityInformationSampleType);
            stringBuilder.Append(DeviceGuardStatus);
            stringBuilder.Append(BiosAttestationStatus);
            stringBuilder.Append(ComputerSID);
            if (ThirdPartyProviderInfo != null)
            {
                // order by third party provider, then by third party device identifier to standardize hashing
                foreach (var value in ThirdPartyProviderInfo.OrderBy(p => p.ThirdPartyProvider ?? string.Empty).ThenBy(p => p.ThirdPartyDeviceIdentifier ?? string.Empty))
                {
                    stringBuilder.Append(value.ThirdPartyProvider);
                    stringBuilder.Append(value.ThirdPartyDeviceIdentifier);
                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<WindowsSecurityInformationSampleV3>
        {
            private Validator()
            {
                // Include brings in the V2 rule, so a BiosAttestationStatus that is present but
                // outside its enum fails here as well.
                Include(WindowsSecurityInformationSampleV2.Validator.Instance);

                RuleFor(s => s.WindowsSecurityInformationSampleType).IsInEnum().WithName(nameof(WindowsSecurityInformationSampleType));
            }

            internal static Validator Instance { get; } = new Validator();
        }
    }
}
