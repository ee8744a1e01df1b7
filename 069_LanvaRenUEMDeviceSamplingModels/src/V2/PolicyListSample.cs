/*
 * Holds the device's policy entries as an InterrogatorTypedSample and builds a hash input string
 * from them, entry by entry in list order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// List of policies assigned to the device
    /// </summary>
    [Serializable]
    public class PolicyListSample : InterrogatorTypedSample
    {
        public override SampleTypes SampleType => SampleTypes.PolicyList;

        public List<PolicyEntity> PolicyEntries { get; set; }

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            // When PolicyEntries is null the loop is skipped, and only the sample type name
            // follows any text already in the builder.
            if (PolicyEntries != null)
            {
                foreach (var entry in PolicyEntries)
                {
                    // A null Logs appends nothing. Force appends True or False, and both Guids use
                    // the default hyphenated format.
                    stringBuilder.Append(entry.Logs);
                    stringBuilder.Append(entry.PolicyJobId);
                    stringBuilder.Append(entry.Status);
                    stringBuilder.Append(entry.RetryCount);
                    stringBuilder.Append(entry.Force);
                    stringBuilder.Append(entry.Uuid);
                    stringBuilder.Append(entry.ProductUuid);
                    stringBuilder.Append(entry.ProductVersion);
                }
            }
            return stringBuilder.ToString();
        }
    }
}
