/*
 * Holds a device's managed application list and a Reset flag. Hash input is the sample type, the
 * flag, then every field but Source of each entry, sorted by bundle identifier. A nested singleton
 * validator applies ManagedApplicationEntry's validator to the entries when the list is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ManagedApplicationListSample : InterrogatorTypedSample
    {
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool Reset { get; set; }

        public List<ManagedApplicationEntry> Entries { get; set; }

        public override SampleTypes SampleType => SampleTypes.ManagedAppList;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // Reset appends as "True" or "False", so toggling it alone changes the hash input.
            stringBuilder.Append(Reset);

            if (Entries != null)
            {
                // Sorting makes the string independent of the order the device listed its apps:
                // entries "b" then "a" append a's fields first. The entry validator's non-blank
                // rule on BundleIdentifier gives each entry a sort key.
                foreach (var e in Entries.OrderBy(e => e.BundleIdentifier))
                {
                    stringBuilder.Append(e.BundleIdentifier)
                                 .Append(e.UnusedRedemptionCode)
                                 .Append(e.Flags)
                                 .Append(e.Status)
                                 .Append(e.HasFeedback)
                                 .Append(e.HasConfiguration)
                                 .Append(e.AppDeploymentVersionUuid)
                                 .Append(e.ApplicationUuid)
                                 .Append(e.Version)
                                 .Append(e.ApplicationType)
                                 .Append(e.IsDeviceScopedApp)
                                 .Append(e.IsEnriched)
                                 .Append(e.Name)
                                 .Append(e.IsSystemApp)
                                 .Append(e.IsProvisioningEnabled)
                                 .Append(e.ExternalVersionIdentifier)
                                 .Append(e.BuildVersion);

                }
            }

            return stringBuilder.ToString();
        }

        internal sealed class Validator : AbstractValidator<ManagedApplicationListSample>
        {
            internal static Validator Instance { get; } = new();

            private Validator()
            {
                // The When clause lets a null Entries list pass validation; otherwise the entries
                // are checked with the shared ManagedApplicationEntry validator.
                RuleForEach(s => s.Entries)
                    .SetValidator(ManagedApplicationEntry.Validator.Instance)
                    .When(s => s.Entries != null);
            }
        }
    }
}
