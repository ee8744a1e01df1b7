/*
 * Wraps a list of PolicyProductEntity values as an InterrogatorTypedSample and builds a hash input
 * string from them in list order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class PolicyProductListSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.PolicyProductListSamples;
        public List<PolicyProductEntity> PolicyProductEntries { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // A null list and an empty list both give just the sample type name after any existing
            // builder text.
            if (PolicyProductEntries != null)
            {
                foreach (var entry in PolicyProductEntries)
                {
                    // Each entry adds four values with no separator, so the list's order matters.
                    stringBuilder.Append(entry.PolicyProductId);
                    stringBuilder.Append(entry.Status);
                    stringBuilder.Append(entry.Version);
                    stringBuilder.Append(entry.Uuid);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
